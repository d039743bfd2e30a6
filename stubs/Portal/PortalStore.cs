// Stand-in for the online portal's data (users, sessions, messages, tracks, sync data, groups, races) kept in memory.
// Each handled operation works on what the requests sent; operations no test needs answer ResultCode -1.
// The activation portal always refuses (ResultCode -2): no licence is ever granted here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Stubs.Portal
{
    public class PortalStore
    {
        private class Account
        {
            public int ID;
            public string Username, Password, Name, Email, Birth, Avatar;
        }

        private class Mail
        {
            public int UID;
            public int From, To;
            public string Subject, Text;
            public bool Read, Archived, DeletedByRecipient;
        }

        private class Blob
        {
            public string UserGUID;
            public byte[] Data;
            public long Version;
            public DateTime FileDate;
        }

        private class Club
        {
            public long ID;
            public Account Creator;
            public DateTime CreationDate;
            public string Title, Description;
            public bool RequireAgreement;
            public List<Account> Members = new List<Account>();
        }

        private readonly object sync = new object();
        private readonly List<Account> accounts = new List<Account>();
        private readonly Dictionary<Guid, Account> sessions = new Dictionary<Guid, Account>();
        private readonly List<Mail> mails = new List<Mail>();
        private readonly Dictionary<ulong, byte[]> tracks = new Dictionary<ulong, byte[]>();
        private readonly Dictionary<string, Blob> syncUsers = new Dictionary<string, Blob>();
        private readonly Dictionary<string, Blob> syncTrainings = new Dictionary<string, Blob>();
        private readonly Dictionary<string, Blob> syncTracks = new Dictionary<string, Blob>();
        private readonly HashSet<string> lockedUsers = new HashSet<string>();
        private readonly List<Club> groups = new List<Club>();
        private readonly List<EvvoVan.Race.RaceObject> races = new List<EvvoVan.Race.RaceObject>();
        private long syncVersion;

        public object Handle(string portal, string op, object req, Type responseType)
        {
            dynamic resp = Activator.CreateInstance(responseType);
            lock (sync)
            {
                int code;
                if (portal == "ActivationPortalSoap")
                {
                    code = -2;
                    resp.ErrorMessage = "activation refused";
                }
                else
                {
                    Account me = null;
                    dynamic r = req;
                    if (req != null)
                        sessions.TryGetValue((Guid)r.SessionID, out me);
                    code = User(req, resp, me) ?? Message(req, resp, me) ?? Track(req, resp) ?? Sync(req, resp) ?? Group(req, resp, me) ?? Race(req, resp, me) ?? -1;
                }
                resp.ResultCode = code;
            }
            return resp;
        }

        private int? User(object req, dynamic resp, Account me)
        {
            switch (req)
            {
                case EvvoVan.User.RegisterUserRequest q:
                    if (string.IsNullOrEmpty(q.Username) || accounts.Any(a => a.Username == q.Username))
                        return -1;
                    Account acc = new Account { ID = accounts.Count + 1, Username = q.Username, Password = q.Password, Name = q.Name, Email = q.Email };
                    accounts.Add(acc);
                    resp.UserID = acc.ID;
                    return 1;
                case EvvoVan.User.LoginRequest q:
                    Account user = accounts.FirstOrDefault(a => a.Username == q.Username && a.Password == q.Password);
                    if (user == null)
                        return -1;
                    Guid session = Guid.NewGuid();
                    sessions[session] = user;
                    resp.SessionID = session;
                    resp.User = UserObject(user);
                    return 1;
                case EvvoVan.User.GetUserNamesRequest:
                    resp.UserNames = accounts.Select(a => a.Username).ToArray();
                    return 1;
                case EvvoVan.User.GetUserRequest q:
                    Account other = accounts.FirstOrDefault(a => a.ID == q.UserID);
                    if (other == null)
                        return -1;
                    resp.User = UserObject(other);
                    return 1;
                case EvvoVan.User.ChangePasswordRequest q:
                    if (me == null || me.Password != q.OldPassword)
                        return -1;
                    me.Password = q.NewPassword;
                    return 1;
                case EvvoVan.User.ForgotPasswordRequest q:
                    return accounts.Any(a => a.Email == q.Email) ? 1 : -1;
                case EvvoVan.User.GetUserProfileRequest q:
                    Account p = accounts.FirstOrDefault(a => a.ID == q.UserID);
                    if (p == null)
                        return -1;
                    resp.Profile = new EvvoVan.User.UserProfileObject { Name = p.Name, Email = p.Email, Birth = p.Birth, Avatar = p.Avatar };
                    return 1;
                case EvvoVan.User.UpdateUserProfileRequest q:
                    if (me == null || q.Profile == null)
                        return -1;
                    me.Name = q.Profile.Name;
                    me.Email = q.Profile.Email;
                    me.Birth = q.Profile.Birth;
                    return 1;
                case EvvoVan.User.UploadAvatarRequest q:
                    if (me == null || q.Data == null)
                        return -1;
                    me.Avatar = "avatar" + me.ID + ".png";
                    resp.Avatar = me.Avatar;
                    return 1;
                case EvvoVan.User.ClearAvatarRequest:
                    if (me == null)
                        return -1;
                    me.Avatar = null;
                    return 1;
            }
            return null;
        }

        private static EvvoVan.User.UserObject UserObject(Account a)
        {
            return new EvvoVan.User.UserObject { ID = a.ID, Username = a.Username, Avatar = a.Avatar };
        }

        private EvvoVan.Message.MessageObject MessageObject(Mail m, Account me)
        {
            int partner = m.To == me.ID ? m.From : m.To;
            return new EvvoVan.Message.MessageObject
            {
                UID = m.UID,
                Username = accounts.First(a => a.ID == partner).Username,
                Subject = m.Subject,
                Message = m.Text,
                Read = m.Read
            };
        }

        private int? Message(object req, dynamic resp, Account me)
        {
            if (!(req is EvvoVan.Message.RequestBase))
                return null;
            if (me == null)
                return -3;
            Mail mine(int uid) => mails.FirstOrDefault(m => m.UID == uid && (m.To == me.ID || m.From == me.ID));
            switch (req)
            {
                case EvvoVan.Message.SendMessageRequest q:
                    Account to = q.Message == null ? null : accounts.FirstOrDefault(a => a.Username == q.Message.Username);
                    if (to == null)
                        return -1;
                    mails.Add(new Mail { UID = mails.Count + 1, From = me.ID, To = to.ID, Subject = q.Message.Subject, Text = q.Message.Message });
                    return 1;
                case EvvoVan.Message.GetMessagesRequest q:
                    // Type 0: inbox, 1: sent, 2: archive
                    IEnumerable<Mail> list = q.Type == 1 ? mails.Where(m => m.From == me.ID)
                        : mails.Where(m => m.To == me.ID && !m.DeletedByRecipient && m.Archived == (q.Type == 2));
                    resp.Messages = list.Select(m => MessageObject(m, me)).ToArray();
                    return 1;
                case EvvoVan.Message.GetMessageRequest q:
                    Mail mail = mine(q.UID);
                    if (mail == null)
                        return -1;
                    resp.Message = MessageObject(mail, me);
                    return 1;
                case EvvoVan.Message.GetUnreadMessageCountRequest:
                    resp.Count = mails.Count(m => m.To == me.ID && !m.Read && !m.DeletedByRecipient);
                    return 1;
                case EvvoVan.Message.SetMessageReadRequest q:
                    if (mine(q.UID) == null)
                        return -1;
                    mine(q.UID).Read = true;
                    return 1;
                case EvvoVan.Message.MoveToArchiveRequest q:
                    if (mine(q.UID) == null)
                        return -1;
                    mine(q.UID).Archived = true;
                    return 1;
                case EvvoVan.Message.DeleteMessageRequest q:
                    if (mine(q.UID) == null)
                        return -1;
                    mine(q.UID).DeletedByRecipient = true;
                    return 1;
            }
            return null;
        }

        private int? Track(object req, dynamic resp)
        {
            switch (req)
            {
                case EvvoVan.Track.UploadTrackRequest q:
                    if (q.Data == null || q.Data.Length == 0)
                        return -1;
                    tracks[q.TrackID] = q.Data;
                    return 1;
                case EvvoVan.Track.HasTrackRequest q:
                    resp.HasTrack = tracks.ContainsKey(q.TrackID);
                    return 1;
                case EvvoVan.Track.GetTrackDataRequest q:
                    if (!tracks.TryGetValue(q.TrackID, out byte[] data))
                        return -1;
                    resp.Data = data;
                    return 1;
                case EvvoVan.Track.HideTrackRequest q:
                    return tracks.Remove(q.TrackID) ? 1 : -1;
            }
            return null;
        }

        private static int Store(Dictionary<string, Blob> store, string guid, string userGuid, byte[] data, DateTime fileDate, ref long version, out long newVersion)
        {
            newVersion = 0;
            if (string.IsNullOrEmpty(guid) || data == null)
                return -1;
            newVersion = ++version;
            store[guid] = new Blob { UserGUID = userGuid, Data = data, Version = newVersion, FileDate = fileDate };
            return 1;
        }

        private int? Sync(object req, dynamic resp)
        {
            Blob blob;
            long v;
            int rc;
            switch (req)
            {
                case EvvoVan.Sync.SetUserDataRequest q:
                    if (lockedUsers.Contains(q.GUID))
                        return -4;
                    rc = Store(syncUsers, q.GUID, q.GUID, q.Data, DateTime.UtcNow, ref syncVersion, out v);
                    resp.Version = v;
                    return rc;
                case EvvoVan.Sync.GetUserDataRequest q:
                    if (!syncUsers.TryGetValue(q.GUID ?? "", out blob))
                        return 0;
                    resp.Data = blob.Data;
                    resp.Version = blob.Version;
                    return 1;
                case EvvoVan.Sync.GetUsersRequest:
                    resp.Users = syncUsers.Keys.Select(g => new EvvoVan.Sync.SyncUser { GUID = g }).ToArray();
                    return 1;
                case EvvoVan.Sync.UserSyncStatusRequest q:
                    if (!syncUsers.TryGetValue(q.GUID ?? "", out blob))
                        return 0;
                    resp.CurrentSyncVersion = blob.Version;
                    resp.ChangedTrainingCount = (long)syncTrainings.Values.Count(b => b.UserGUID == q.GUID && b.Version > q.LastSyncVersion);
                    resp.ChangedTrackCount = (long)syncTracks.Values.Count(b => b.UserGUID == q.GUID && b.Version > q.LastSyncVersion);
                    return 1;
                case EvvoVan.Sync.SetTrainingDataRequest q:
                    rc = Store(syncTrainings, q.GUID, q.UserGUID, q.Data, DateTime.UtcNow, ref syncVersion, out v);
                    resp.Version = v;
                    return rc;
                case EvvoVan.Sync.GetTrainingDataRequest q:
                    if (!syncTrainings.TryGetValue(q.GUID ?? "", out blob))
                        return 0;
                    resp.Data = blob.Data;
                    resp.Version = blob.Version;
                    return 1;
                case EvvoVan.Sync.TrainingSyncStatusRequest q:
                    resp.TrainingData = syncTrainings.Where(p => p.Value.UserGUID == q.UserGUID)
                        .Select(p => new EvvoVan.Sync.TrainingSyncStatus { GUID = p.Key, Version = p.Value.Version }).ToArray();
                    return 1;
                case EvvoVan.Sync.DeleteTrainingRequest q:
                    return syncTrainings.Remove(q.GUID ?? "") ? 1 : 0;
                case EvvoVan.Sync.SetTrackDataRequest q:
                    rc = Store(syncTracks, q.GUID, q.UserGUID, q.Data, q.FileDate, ref syncVersion, out v);
                    resp.Version = v;
                    return rc;
                case EvvoVan.Sync.GetSyncTrackRequest q:
                    if (!syncTracks.TryGetValue(q.GUID ?? "", out blob))
                        return 0;
                    resp.Data = blob.Data;
                    resp.Version = blob.Version;
                    resp.FileDate = blob.FileDate;
                    return 1;
                case EvvoVan.Sync.TrackSyncStatusRequest q:
                    resp.TrackData = syncTracks.Where(p => p.Value.UserGUID == q.UserGUID)
                        .Select(p => new EvvoVan.Sync.TrackSyncStatus { GUID = p.Key, Version = p.Value.Version }).ToArray();
                    return 1;
                case EvvoVan.Sync.DeleteTrackRequest q:
                    return syncTracks.Remove(q.GUID ?? "") ? 1 : 0;
                case EvvoVan.Sync.LockUserRequest q:
                    return lockedUsers.Add(q.GUID ?? "") ? 1 : -4;
                case EvvoVan.Sync.UnlockUserRequest q:
                    return lockedUsers.Remove(q.GUID ?? "") ? 1 : 0;
                case EvvoVan.Sync.IncreaseVersionRequest q:
                    resp.NewVersion = ++syncVersion;
                    return 1;
                case EvvoVan.Sync.GetStorageSizeRequest:
                    resp.CurrentSize = (long)syncUsers.Values.Concat(syncTrainings.Values).Concat(syncTracks.Values).Sum(b => (long)b.Data.Length);
                    resp.StorageSize = 100L * 1024 * 1024;
                    resp.ExpireDate = DateTime.UtcNow.Date.AddYears(1);
                    return 1;
            }
            return null;
        }
            private static EvvoVan.Group.UserObject GroupUser(Account a)
        {
            return new EvvoVan.Group.UserObject { ID = a.ID, Username = a.Username, Avatar = a.Avatar, Name = a.Name };
        }

        private static EvvoVan.Group.GroupObject GroupObject(Club g, Account me)
        {
            return new EvvoVan.Group.GroupObject
            {
                ID = g.ID,
                Creator = GroupUser(g.Creator),
                CreationDate = g.CreationDate,
                Title = g.Title,
                Description = g.Description,
                RequireAgreement = g.RequireAgreement,
                Members = g.Members.Select(m => new EvvoVan.Group.GroupMember { MemberID = m.ID, User = GroupUser(m), JoinDate = g.CreationDate, MembershipAgreed = true }).ToArray(),
                MemberCount = g.Members.Count,
                CurrentUserIsGroupMember = g.Members.Contains(me)
            };
        }

        private int? Group(object req, dynamic resp, Account me)
        {
            switch (req)
            {
                case EvvoVan.Group.CreateGroupRequest q:
                    if (me == null || q.Group == null || string.IsNullOrEmpty(q.Group.Title))
                        return -1;
                    Club club = new Club { ID = groups.Count + 1, Creator = me, CreationDate = DateTime.UtcNow, Title = q.Group.Title, Description = q.Group.Description, RequireAgreement = q.Group.RequireAgreement };
                    club.Members.Add(me);
                    groups.Add(club);
                    resp.GroupID = club.ID;
                    return 1;
                case EvvoVan.Group.GetMyGroupsRequest:
                    if (me == null)
                        return -1;
                    resp.Groups = groups.Where(g => g.Members.Contains(me)).Select(g => GroupObject(g, me)).ToArray();
                    return 1;
            }
            return null;
        }

        private int? Race(object req, dynamic resp, Account me)
        {
            switch (req)
            {
                case EvvoVan.Race.CreateRaceRequest q:
                    Club club = q.Race == null ? null : groups.FirstOrDefault(g => g.ID == q.Race.GroupID);
                    if (me == null || club == null)
                        return -1;
                    q.Race.ID = races.Count + 1;
                    q.Race.Author = new EvvoVan.Race.UserObject { ID = me.ID, Username = me.Username, Avatar = me.Avatar };
                    q.Race.Group = club.Title;
                    races.Add(q.Race);
                    resp.RaceID = q.Race.ID;
                    return 1;
                case EvvoVan.Race.GetGroupRacesRequest q:
                    resp.Races = races.Where(r => r.GroupID == q.GroupID).ToArray();
                    return 1;
            }
            return null;
        }
    }
}
