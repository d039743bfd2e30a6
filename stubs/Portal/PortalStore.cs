// Stand-in for the online portal's data (users, sessions, messages, tracks, sync data, groups, teams, races,
// sent trainings) kept in memory, and for its videos (the files of RLVFolder) and countries (the system's region
// and time zone tables). Each handled operation works on what the requests sent; operations the program does not
// call answer ResultCode -1. The activation portal always refuses (ResultCode -2): no licence is ever granted here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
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

        private class Membership
        {
            public long ID;
            public Account User;
            public DateTime JoinDate;
            public bool Agreed;
        }

        private class Note
        {
            public long ID;
            public Account Author;
            public DateTime Date;
            public string Text;
        }

        /// <summary>A group, or a team (Title is then the team's name, Creator its owner).</summary>
        private class Club
        {
            public long ID;
            public Account Creator;
            public DateTime CreationDate;
            public string Title, ShortName, Description;
            public bool RequireAgreement;
            public List<Membership> Members = new List<Membership>();
            public List<Note> Pinboard = new List<Note>();
        }

        private class SentTraining
        {
            public long ID;
            public Account From, To;
            public ulong CourseID;
            public byte[] Data;
            public bool Downloaded;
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
        private readonly Dictionary<long, List<Account>> announcements = new Dictionary<long, List<Account>>();
        private readonly List<Club> teams = new List<Club>();
        private readonly List<SentTraining> trainings = new List<SentTraining>();
        private long syncVersion;
        private long nextID;

        /// <summary>
        /// Folder of the videos that GetRLVList lists and the server hands out (see VideoFiles); each file is
        /// named after the GUID of its course, e.g. 3f2a...c1.avi. Null: no videos.
        /// </summary>
        public string RLVFolder { get; set; }

        /// <summary>Address the videos are downloaded from (set by PortalServer.Start).</summary>
        public string VideoAddress { get; set; }

        /// <summary>
        /// The account of a user name (ID, name, password), for the race server's logins; null when unknown.
        /// </summary>
        public Tuple<long, string, string> FindAccount(string username)
        {
            lock (sync)
            {
                Account a = accounts.FirstOrDefault(x => string.Equals(x.Username, username, StringComparison.OrdinalIgnoreCase));
                return a == null ? null : Tuple.Create((long)a.ID, a.Username, a.Password);
            }
        }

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
                    code = User(req, resp, me) ?? Message(req, resp, me) ?? Track(req, resp) ?? Sync(req, resp) ?? Group(req, resp, me) ?? Team(req, resp, me)
                        ?? Race(req, resp, me) ?? Training(req, resp, me) ?? RLV(req, resp) ?? -1;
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
                    if (string.IsNullOrEmpty(q.Username))
                        return -1;
                    if (accounts.Any(a => a.Username == q.Username))
                        return -11;     // user name in use
                    if (q.Password == null || q.Password.Length < 6)
                        return -10;     // password too short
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
                    return accounts.Any(a => a.Email == q.Email) ? 1 : -23;     // -23: unknown address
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
                case EvvoVan.Track.GetCountriesRequest:
                    resp.Countries = Regions().Select((r, i) => new EvvoVan.Track.CountryInfo
                    {
                        uid = i + 1,
                        cn_iso_2 = r.TwoLetterISORegionName,
                        cn_iso_3 = r.ThreeLetterISORegionName,
                        cn_short_en = r.EnglishName,
                        cn_short_de = r.EnglishName     // the system has no German names
                    }).ToArray();
                    return 1;
                case EvvoVan.Track.GetCountryRequest q:
                    string iso = NearestZoneCountry(q.Latitude, q.Longitude);
                    if (iso == null)
                        return -1;
                    RegionInfo region = Regions().FirstOrDefault(r => r.TwoLetterISORegionName == iso);
                    resp.Country = new EvvoVan.Track.Country { Valid = true, ISO2 = iso, ISO = region?.ThreeLetterISORegionName, NameEN = region?.EnglishName, NameLocal = region?.NativeName };
                    return 1;
            }
            return null;
        }

        /// <summary>The countries the system knows (its cultures' regions), by English name.</summary>
        private static List<RegionInfo> Regions()
        {
            return CultureInfo.GetCultures(CultureTypes.SpecificCultures).Select(c =>
            {
                try
                {
                    return new RegionInfo(c.Name);
                }
                catch (ArgumentException)
                {
                    return null;
                }
            }).Where(r => r != null && r.TwoLetterISORegionName.All(char.IsLetter)).GroupBy(r => r.TwoLetterISORegionName)
                .Select(g => g.First()).OrderBy(r => r.EnglishName).ToList();
        }

        /// <summary>The system's time zone table (tzdata): a country code and the position of each zone's main city.</summary>
        private const string ZoneTable = "/usr/share/zoneinfo/zone.tab";

        /// <summary>
        /// The country of the zone whose main city lies nearest to the position (an approximation near borders);
        /// null without the zone table.
        /// </summary>
        private static string NearestZoneCountry(double latitude, double longitude)
        {
            if (!File.Exists(ZoneTable))
                return null;
            string best = null;
            double bestDistance = double.MaxValue;
            foreach (string line in File.ReadLines(ZoneTable))
            {
                string[] f = line.Split('\t');
                if (line.StartsWith("#") || f.Length < 3)
                    continue;
                // the position is written +DDMM+DDDMM or +DDMMSS+DDDMMSS
                int split = f[1].IndexOfAny(new[] { '+', '-' }, 1);
                double dLat = Degrees(f[1].Substring(0, split), 2) - latitude;
                double dLon = (Degrees(f[1].Substring(split), 3) - longitude) * Math.Cos(latitude * Math.PI / 180);
                if (dLat * dLat + dLon * dLon < bestDistance)
                {
                    bestDistance = dLat * dLat + dLon * dLon;
                    best = f[0];
                }
            }
            return best;
        }

        private static double Degrees(string s, int degreeDigits)
        {
            double value = int.Parse(s.Substring(1, degreeDigits)) + int.Parse(s.Substring(1 + degreeDigits, 2)) / 60.0;
            if (s.Length > 3 + degreeDigits)
                value += int.Parse(s.Substring(3 + degreeDigits, 2)) / 3600.0;
            return s[0] == '-' ? -value : value;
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
                    resp.CurrentSize = syncUsers.Values.Concat(syncTrainings.Values).Concat(syncTracks.Values).Sum(b => (long)b.Data.Length);
                    resp.StorageSize = 100L * 1024 * 1024;
                    resp.ExpireDate = DateTime.UtcNow.Date.AddYears(1);
                    return 1;
            }
            return null;
        }

        /// <summary>The team of a user (as member, agreed or not), or null.</summary>
        private Club TeamOf(Account a)
        {
            return teams.FirstOrDefault(t => t.Members.Any(m => m.User == a));
        }

        private static bool Agreed(Club c, Account a)
        {
            return c.Members.Any(m => m.User == a && m.Agreed);
        }

        private EvvoVan.Group.UserObject GroupUser(Account a)
        {
            Club team = TeamOf(a);
            return new EvvoVan.Group.UserObject { ID = a.ID, Username = a.Username, Avatar = a.Avatar, Name = a.Name, TeamID = team?.ID ?? -1, TeamShortName = team?.ShortName };
        }

        private EvvoVan.Group.GroupObject GroupObject(Club g, Account me)
        {
            return new EvvoVan.Group.GroupObject
            {
                ID = g.ID,
                Creator = GroupUser(g.Creator),
                CreationDate = g.CreationDate,
                Title = g.Title,
                Description = g.Description,
                RequireAgreement = g.RequireAgreement,
                Members = g.Members.Select(m => new EvvoVan.Group.GroupMember { MemberID = m.ID, User = GroupUser(m.User), JoinDate = m.JoinDate, MembershipAgreed = m.Agreed }).ToArray(),
                PinboardMessageCount = g.Pinboard.Count,
                MemberCount = g.Members.Count(m => m.Agreed),
                CurrentUserIsGroupMember = Agreed(g, me)
            };
        }

        private void Join(Club c, Account a, bool agreed)
        {
            c.Members.Add(new Membership { ID = ++nextID, User = a, JoinDate = DateTime.UtcNow, Agreed = agreed });
        }

        /// <summary>The creator (owner) agrees to a pending membership, or refuses it (the member is removed).</summary>
        private static int Agree(List<Club> clubs, long memberID, bool agree, Account me)
        {
            Club club = clubs.FirstOrDefault(c => c.Members.Any(m => m.ID == memberID));
            if (club == null || club.Creator != me)
                return -1;
            if (agree)
                club.Members.First(m => m.ID == memberID).Agreed = true;
            else
                club.Members.RemoveAll(m => m.ID == memberID);
            return 1;
        }

        /// <summary>One page (from 0) of a pinboard, the newest message first.</summary>
        private static IEnumerable<Note> Page(Club c, int page, int pageSize)
        {
            return Enumerable.Reverse(c.Pinboard).Skip(page * pageSize).Take(pageSize);
        }

        private int Post(Club c, Account me, string text)
        {
            if (c == null || !Agreed(c, me) || string.IsNullOrEmpty(text))
                return -1;
            c.Pinboard.Add(new Note { ID = ++nextID, Author = me, Date = DateTime.UtcNow, Text = text });
            return 1;
        }

        /// <summary>The agreed members, those announced for the most of the counted races first.</summary>
        private List<Account> Ranking(Club c, Func<EvvoVan.Race.RaceObject, bool> counted)
        {
            return c.Members.Where(m => m.Agreed).Select(m => m.User).OrderByDescending(a => RaceCount(a, counted)).ToList();
        }

        private int RaceCount(Account a, Func<EvvoVan.Race.RaceObject, bool> counted)
        {
            return races.Count(r => counted(r) && Announced(r.ID).Contains(a));
        }

        private int? Group(object req, dynamic resp, Account me)
        {
            Club club;
            switch (req)
            {
                case EvvoVan.Group.CreateGroupRequest q:
                    if (me == null || q.Group == null || string.IsNullOrEmpty(q.Group.Title))
                        return -1;
                    club = new Club { ID = groups.Count + 1, Creator = me, CreationDate = DateTime.UtcNow, Title = q.Group.Title, Description = q.Group.Description, RequireAgreement = q.Group.RequireAgreement };
                    Join(club, me, true);
                    groups.Add(club);
                    resp.GroupID = club.ID;
                    return 1;
                case EvvoVan.Group.GetMyGroupsRequest:
                    if (me == null)
                        return -1;
                    resp.Groups = groups.Where(g => g.Members.Any(m => m.User == me)).Select(g => GroupObject(g, me)).ToArray();
                    return 1;
                case EvvoVan.Group.GetAllGroupsRequest:
                    resp.Groups = groups.Select(g => GroupObject(g, me)).ToArray();
                    return 1;
                case EvvoVan.Group.JoinGroupRequest q:
                    club = groups.FirstOrDefault(g => g.ID == q.GroupID);
                    if (me == null || club == null || club.Members.Any(m => m.User == me))
                        return -1;
                    Join(club, me, !club.RequireAgreement);
                    return 1;
                case EvvoVan.Group.LeaveGroupRequest q:
                    club = groups.FirstOrDefault(g => g.ID == q.GroupID);
                    if (club == null || club.Creator == me)
                        return -1;
                    return club.Members.RemoveAll(m => m.User == me) > 0 ? 1 : -1;
                case EvvoVan.Group.UpdateGroupRequest q:
                    club = q.Group == null ? null : groups.FirstOrDefault(g => g.ID == q.Group.ID);
                    if (club == null || club.Creator != me || string.IsNullOrEmpty(q.Group.Title))
                        return -1;
                    club.Title = q.Group.Title;
                    club.Description = q.Group.Description;
                    club.RequireAgreement = q.Group.RequireAgreement;
                    return 1;
                case EvvoVan.Group.AgreeMembershipRequest q:
                    return Agree(groups, q.MemberID, q.Agree, me);
                case EvvoVan.Group.GroupMessagesRequest q:
                    club = groups.FirstOrDefault(g => g.ID == q.GroupID);
                    if (club == null)
                        return -1;
                    resp.Messages = Page(club, q.Page, q.PageSize)
                        .Select(n => new EvvoVan.Group.PinboardMessage { ID = n.ID, GroupID = club.ID, Author = GroupUser(n.Author), PublishDate = n.Date, Message = n.Text }).ToArray();
                    return 1;
                case EvvoVan.Group.AddGroupMessageRequest q:
                    return Post(groups.FirstOrDefault(g => g.ID == q.GroupID), me, q.Message);
                case EvvoVan.Group.GetGroupHighscoreRequest q:
                    club = groups.FirstOrDefault(g => g.ID == q.GroupID);
                    if (club == null)
                        return -1;
                    Func<EvvoVan.Race.RaceObject, bool> ofGroup = r => r.GroupID == club.ID;
                    resp.Highscore = Ranking(club, ofGroup)
                        .Select((a, i) => new EvvoVan.Group.GroupHighScore { Member = GroupUser(a), RaceCount = RaceCount(a, ofGroup), Rank = i + 1 }).ToArray();
                    return 1;
            }
            return null;
        }

        private static EvvoVan.Team.UserObject TeamUser(Account a)
        {
            return new EvvoVan.Team.UserObject { ID = a.ID, Username = a.Username, Avatar = a.Avatar, Name = a.Name };
        }

        private static EvvoVan.Team.TeamObject TeamObject(Club t)
        {
            return new EvvoVan.Team.TeamObject
            {
                ID = t.ID,
                Name = t.Title,
                ShortName = t.ShortName,
                Description = t.Description,
                RequireAgreement = t.RequireAgreement,
                CreationDate = t.CreationDate,
                Owner = TeamUser(t.Creator),
                Members = t.Members.Select(m => new EvvoVan.Team.TeamMember { ID = m.ID, User = TeamUser(m.User), JoinDate = m.JoinDate, MembershipAgreed = m.Agreed }).ToArray(),
                PinboardMessageCount = t.Pinboard.Count
            };
        }

        /// <summary>Teams: a user is in one team at most.</summary>
        private int? Team(object req, dynamic resp, Account me)
        {
            Club team;
            switch (req)
            {
                case EvvoVan.Team.CreateTeamRequest q:
                    if (me == null || q.Team == null || string.IsNullOrEmpty(q.Team.Name) || TeamOf(me) != null)
                        return -1;
                    team = new Club { ID = ++nextID, Creator = me, CreationDate = DateTime.UtcNow, Title = q.Team.Name, ShortName = q.Team.ShortName, Description = q.Team.Description, RequireAgreement = q.Team.RequireAgreement };
                    Join(team, me, true);
                    teams.Add(team);
                    resp.TeamID = team.ID;
                    return 1;
                case EvvoVan.Team.GetAllTeamsRequest:
                    resp.Teams = teams.Select(TeamObject).ToArray();
                    return 1;
                case EvvoVan.Team.GetMyTeamRequest:
                    if (me == null)
                        return -1;
                    team = TeamOf(me);
                    resp.Team = team == null ? null : TeamObject(team);
                    return 1;
                case EvvoVan.Team.JoinTeamRequest q:
                    team = teams.FirstOrDefault(t => t.ID == q.TeamID);
                    if (me == null || team == null || TeamOf(me) != null)
                        return -1;
                    Join(team, me, !team.RequireAgreement);
                    return 1;
                case EvvoVan.Team.LeaveTeamRequest q:
                    team = teams.FirstOrDefault(t => t.ID == q.TeamID);
                    if (team == null || team.Creator == me)
                        return -1;
                    return team.Members.RemoveAll(m => m.User == me) > 0 ? 1 : -1;
                case EvvoVan.Team.UpdateTeamRequest q:
                    team = q.Team == null ? null : teams.FirstOrDefault(t => t.ID == q.Team.ID);
                    if (team == null || team.Creator != me || string.IsNullOrEmpty(q.Team.Name))
                        return -1;
                    team.Title = q.Team.Name;
                    team.ShortName = q.Team.ShortName;
                    team.Description = q.Team.Description;
                    team.RequireAgreement = q.Team.RequireAgreement;
                    return 1;
                case EvvoVan.Team.DeleteTeamRequest q:
                    team = teams.FirstOrDefault(t => t.ID == q.TeamID);
                    if (team == null || team.Creator != me)
                        return -1;
                    teams.Remove(team);
                    return 1;
                case EvvoVan.Team.AgreeTeamMembershipRequest q:
                    return Agree(teams, q.MemberID, q.Agree, me);
                case EvvoVan.Team.TeamMessagesRequest q:
                    team = teams.FirstOrDefault(t => t.ID == q.TeamID);
                    if (team == null)
                        return -1;
                    resp.Messages = Page(team, q.Page, q.PageSize)
                        .Select(n => new EvvoVan.Team.TeamPinboardMessage { ID = n.ID, TeamID = team.ID, Author = TeamUser(n.Author), PublishDate = n.Date, Message = n.Text }).ToArray();
                    return 1;
                case EvvoVan.Team.AddTeamMessageRequest q:
                    return Post(teams.FirstOrDefault(t => t.ID == q.TeamID), me, q.Message);
                case EvvoVan.Team.GetTeamHighscoreRequest q:
                    team = teams.FirstOrDefault(t => t.ID == q.TeamID);
                    if (team == null)
                        return -1;
                    resp.Highscore = Ranking(team, r => true).Select(a => new EvvoVan.Team.TeamHighScore { Member = TeamUser(a) }).ToArray();
                    return 1;
            }
            return null;
        }

        private List<Account> Announced(long raceID)
        {
            if (!announcements.TryGetValue(raceID, out List<Account> users))
                announcements[raceID] = users = new List<Account>();
            return users;
        }

        private EvvoVan.Race.UserObject RaceUser(Account a)
        {
            Club team = TeamOf(a);
            return new EvvoVan.Race.UserObject { ID = a.ID, Username = a.Username, Avatar = a.Avatar, TeamID = team?.ID ?? -1, TeamShortName = team?.ShortName };
        }

        /// <summary>A copy of a race as the user sees it (announced or not).</summary>
        private EvvoVan.Race.RaceObject RaceView(EvvoVan.Race.RaceObject r, Account me)
        {
            EvvoVan.Race.RaceObject view = new EvvoVan.Race.RaceObject();
            foreach (System.Reflection.PropertyInfo p in typeof(EvvoVan.Race.RaceObject).GetProperties())
                p.SetValue(view, p.GetValue(r));
            view.AnnouncementCount = Announced(r.ID).Count;
            view.IsAnnounced = Announced(r.ID).Contains(me);
            return view;
        }

        private int? Race(object req, dynamic resp, Account me)
        {
            EvvoVan.Race.RaceObject race;
            switch (req)
            {
                case EvvoVan.Race.CreateRaceRequest q:
                    Club club = q.Race == null ? null : groups.FirstOrDefault(g => g.ID == q.Race.GroupID);
                    if (me == null || club == null)
                        return -1;
                    q.Race.ID = races.Count == 0 ? 1 : races.Max(r => r.ID) + 1;
                    q.Race.Author = RaceUser(me);
                    q.Race.Group = club.Title;
                    races.Add(q.Race);
                    resp.RaceID = q.Race.ID;
                    return 1;
                case EvvoVan.Race.GetGroupRacesRequest q:
                    resp.Races = races.Where(r => r.GroupID == q.GroupID).Select(r => RaceView(r, me)).ToArray();
                    return 1;
                case EvvoVan.Race.GetNextRacesRequest:
                    // the races still to come of the user's groups and those the user announced for
                    if (me == null)
                        return -1;
                    resp.Races = races.Where(r => r.StartTime.ToUniversalTime() > DateTime.UtcNow && (Announced(r.ID).Contains(me) || groups.Any(g => g.ID == r.GroupID && Agreed(g, me))))
                        .OrderBy(r => r.StartTime.ToUniversalTime()).Select(r => RaceView(r, me)).ToArray();
                    return 1;
                case EvvoVan.Race.DeleteRaceRequest q:
                    race = races.FirstOrDefault(r => r.ID == q.RaceID);
                    if (me == null || race == null || race.Author.ID != me.ID)
                        return -1;
                    races.Remove(race);
                    announcements.Remove(race.ID);
                    return 1;
                case EvvoVan.Race.AddAnnouncementRequest q:
                    if (me == null || !races.Any(r => r.ID == q.RaceID) || Announced(q.RaceID).Contains(me))
                        return -1;
                    Announced(q.RaceID).Add(me);
                    return 1;
                case EvvoVan.Race.RemoveAnnouncementRequest q:
                    return me != null && Announced(q.RaceID).Remove(me) ? 1 : -1;
                case EvvoVan.Race.GetAnnouncementsRequest q:
                    resp.Users = Announced(q.RaceID).Select(RaceUser).ToArray();
                    return 1;
                case EvvoVan.Race.GetRaceMembersRequest q:
                    // before the race its members are the riders announced for it
                    if (!races.Any(r => r.ID == q.RaceID))
                        return -1;
                    resp.Members = Announced(q.RaceID).Select(a => new EvvoVan.Race.RaceMemberObject { Person = RaceUser(a) }).ToArray();
                    return 1;
            }
            return null;
        }

        /// <summary>Trainings sent from user to user; they also ride along as bots on their course.</summary>
        private int? Training(object req, dynamic resp, Account me)
        {
            switch (req)
            {
                case EvvoVan.UserTraining.SendUserTrainingRequest q:
                    Account to = accounts.FirstOrDefault(a => a.Username == q.ToUser);
                    if (me == null || to == null || q.Data == null || q.Data.Length == 0)
                        return -1;
                    trainings.Add(new SentTraining { ID = ++nextID, From = me, To = to, CourseID = q.CourseID, Data = q.Data });
                    // subject and text reach the recipient as a message
                    mails.Add(new Mail { UID = mails.Count + 1, From = me.ID, To = to.ID, Subject = q.Subject, Text = q.Message });
                    return 1;
                case EvvoVan.UserTraining.GetUserTrainingsRequest:
                    if (me == null)
                        return -1;
                    resp.Trainings = trainings.Where(t => t.To == me).Select(t => new EvvoVan.UserTraining.UserTrainingObject { ID = t.ID, CourseID = t.CourseID, Downloaded = t.Downloaded }).ToArray();
                    return 1;
                case EvvoVan.UserTraining.GetUserTrainingRequest q:
                    SentTraining training = trainings.FirstOrDefault(t => t.ID == q.ID && t.To == me);
                    if (training == null)
                        return -1;
                    training.Downloaded = true;
                    resp.Data = training.Data;
                    return 1;
                case EvvoVan.RaceData.GetPossibleBotsRequest q:
                    resp.Bots = trainings.Where(t => t.CourseID == q.CourseID).Select(t => new EvvoVan.RaceData.PossibleBotObject { ID = t.ID }).ToArray();
                    return 1;
            }
            return null;
        }

        /// <summary>The videos: the files of RLVFolder, by name.</summary>
        private List<EvvoVan.RLV.RLVItem> Videos()
        {
            if (string.IsNullOrEmpty(RLVFolder) || !Directory.Exists(RLVFolder))
                return new List<EvvoVan.RLV.RLVItem>();
            return Directory.GetFiles(RLVFolder).OrderBy(f => f, StringComparer.Ordinal).Select((f, i) => new EvvoVan.RLV.RLVItem
            {
                ID = i + 1,
                GUID = Path.GetFileNameWithoutExtension(f).ToLower(),
                Name = Path.GetFileNameWithoutExtension(f),
                NameEN = Path.GetFileNameWithoutExtension(f),
                VideoFile = VideoAddress + Uri.EscapeDataString(Path.GetFileName(f)),
                FileSize = (ulong)new FileInfo(f).Length,
                State = EvvoVan.RLV.RLVItemState.risOk
            }).ToList();
        }

        private int? RLV(object req, dynamic resp)
        {
            switch (req)
            {
                case EvvoVan.RLV.GetRLVListRequest:
                    resp.Items = Videos().ToArray();
                    return 1;
                case EvvoVan.RLV.DownloadRLVRequest q:
                    return Videos().Any(v => v.ID == q.ID) ? 1 : -1;
            }
            return null;
        }
    }
}
