using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARVATRO.CourseManager;
using GARVATRO.Database;
using EvvoVan.Sync;
using PELLERIX.CommonPCL;
using static GARVATRO.Database.Common;

namespace GARVATRO.DataModel
{
    /// <summary>
    /// What the user profile shows about the sync of CurrentUser (SyncManager.Status).
    /// </summary>
    public enum SyncManagerState
    {
        /// <summary>no user</summary>
        NoUser,
        /// <summary>the user is synchronised</summary>
        Active,
        /// <summary>the user has no portal login data, which the online user needs</summary>
        NoPortalUser,
        /// <summary>the sync account cannot log in at the portal</summary>
        NotPossible,
        /// <summary>sync can be activated, for a new online user or one of AvailableUsers</summary>
        CanActivate
    }

    /// <summary>
    /// Keeps a user's data (profile, trainings, own tracks) the same here and at the portal's
    /// storage, through the SyncService, for users whose sync is activated (User.SyncUser). A
    /// version of 0 (SyncVersion) marks what was changed here; the portal's newer versions are
    /// taken over; LastSyncVersion is the newest version seen by the last sync. The sync runs in
    /// the background and waits while a training runs.
    /// </summary>
    public class SyncManager : PropertyNotifyBase, IDisposable
    {
        private readonly object _lock = new object();
        private User _currentUser;
        private bool _trainingControllerIsRunning;
        private bool _syncPending;
        private bool _disposed;
        private Task _running;
        private SyncManagerState _status = SyncManagerState.NoUser;
        private List<SyncUser> _availableUsers = new List<SyncUser>();

        private static SyncService Sync
        {
            get { return GARVATRODataModel.Instance.SyncService; }
        }

        /// <summary>
        /// The user the profile screen and the sync work on.
        /// </summary>
        public User CurrentUser
        {
            get { return _currentUser; }
            set { _currentUser = value; OnPropertyChanged("CurrentUser"); }
        }

        /// <summary>
        /// Set by the training controller: while a training runs no sync starts; one asked for
        /// meanwhile starts when the training has ended.
        /// </summary>
        public bool TrainingControllerIsRunning
        {
            get { return _trainingControllerIsRunning; }
            set
            {
                bool start;
                lock (_lock)
                {
                    _trainingControllerIsRunning = value;
                    start = !value && _syncPending;
                }
                if (start)
                    DoSync();
            }
        }

        public SyncManagerState Status
        {
            get { return _status; }
        }

        /// <summary>
        /// The online users that no user here is linked to (after UpdateStatus).
        /// </summary>
        public List<SyncUser> AvailableUsers
        {
            get { return _availableUsers; }
        }

        /// <summary>
        /// True while a sync runs.
        /// </summary>
        public bool IsSyncing
        {
            get { lock (_lock) return _running != null && !_running.IsCompleted; }
        }

        private static bool login()
        {
            ServiceModel services = GARVATRODataModel.Instance.Services;
            if (services.SyncSessionID == Guid.Empty)
                services.loginSyncUser();
            return services.SyncSessionID != Guid.Empty;
        }

        /// <summary>
        /// Works out Status (and AvailableUsers) for CurrentUser.
        /// </summary>
        public void UpdateStatus()
        {
            User user = _currentUser;
            List<SyncUser> available = new List<SyncUser>();
            SyncManagerState status;
            if (user == null)
                status = SyncManagerState.NoUser;
            else if (user.SyncUser)
                status = SyncManagerState.Active;
            else if (string.IsNullOrEmpty(user.PortalUsername))
                status = SyncManagerState.NoPortalUser;
            else if (!login())
                status = SyncManagerState.NotPossible;
            else
            {
                HashSet<string> local = new HashSet<string>(DB.Instance.getAllUsers().Select(u => u.GUID));
                foreach (SyncUser su in Sync.GetUsers())
                {
                    if (!string.IsNullOrEmpty(su.GUID) && !local.Contains(su.GUID))
                        available.Add(su);
                }
                status = SyncManagerState.CanActivate;
            }
            _availableUsers = available;
            _status = status;
            OnPropertyChanged("AvailableUsers");
            OnPropertyChanged("Status");
        }

        /// <summary>
        /// Activates the sync of CurrentUser: with guid null as a new online user (its data is
        /// uploaded by the sync), otherwise linked to the online user guid, whose data replaces the
        /// profile here at once. Then the sync starts.
        /// </summary>
        public void ActivateSync(string guid)
        {
            User user = _currentUser;
            if (user == null)
                return;
            if (guid == null)
            {
                user.SyncUser = true;
                user.SyncVersion = 0;
                user.LastSyncVersion = 0;
                user.update();
            }
            else
            {
                if (!login())
                    return;
                user.GUID = guid;
                user.SyncUser = true;
                user.LastSyncVersion = 0;
                if (Sync.UpdateLocalUser(user) <= 0)
                {
                    user.SyncVersion = 0;
                    user.update();
                }
            }
            UpdateStatus();
            DoSync();
        }

        /// <summary>
        /// Ends the sync of CurrentUser and forgets what was synchronised (a later activation
        /// uploads everything again).
        /// </summary>
        public void DeactivateSync()
        {
            User user = _currentUser;
            if (user == null)
                return;
            DB.Instance.clearSyncStatus(user.ID);
            user.SyncUser = false;
            user.SyncVersion = 0;
            user.LastSyncVersion = 0;
            UpdateStatus();
        }

        /// <summary>
        /// Starts a sync of CurrentUser in the background when its sync is activated; while a
        /// training runs or a sync is running it is started afterwards. The task returned ends
        /// with the sync (or at once when none starts).
        /// </summary>
        public Task DoSync()
        {
            User user = _currentUser;
            lock (_lock)
            {
                if (_disposed || user == null || !user.SyncUser)
                    return Task.CompletedTask;
                if (_trainingControllerIsRunning || (_running != null && !_running.IsCompleted))
                {
                    _syncPending = true;
                    return _running ?? Task.CompletedTask;
                }
                _syncPending = false;
                _running = Task.Run(() =>
                {
                    bool again = true;
                    while (again)
                    {
                        syncUser(user);
                        // a sync asked for meanwhile runs now (for the user of then)
                        lock (_lock)
                        {
                            user = _currentUser;
                            again = _syncPending && !_trainingControllerIsRunning && !_disposed && user != null && user.SyncUser;
                            if (again)
                                _syncPending = false;
                        }
                    }
                });
                return _running;
            }
        }

        private void syncUser(User user)
        {
            try
            {
                if (!login())
                    return;
                int trainingCount, trackCount;
                long version;
                int status = Sync.GetUserSyncStatus(user, out trainingCount, out version, out trackCount);
                if (status < 0)
                    return;
                long newest = user.LastSyncVersion;

                // the profile: unknown at the portal or changed here goes up, newer there comes down
                if (status == 0 || user.SyncVersion <= 0)
                    Sync.UploadUser(user);
                else if (version > user.SyncVersion)
                    Sync.UpdateLocalUser(user);
                newest = Math.Max(newest, user.SyncVersion);

                newest = Math.Max(newest, syncTrainings(user));
                newest = Math.Max(newest, syncTracks(user));

                user.LastSyncVersion = newest;
                user.update();
            }
            catch (Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("SyncManager.syncUser: " + ex.Message);
            }
        }

        /// <summary>
        /// Deletes at the portal what was deleted here, uploads what changed here, takes over what
        /// is new or newer there. Returns the newest version met.
        /// </summary>
        private long syncTrainings(User user)
        {
            long newest = 0;
            foreach (string guid in DB.Instance.getDeletedTrainings(user.ID))
            {
                if (Sync.DeleteTraining(user, guid) >= 0)
                    DB.Instance.removeDeletedTraining(guid);
            }
            foreach (Training t in DB.Instance.getChangedUserTrainings(user.ID))
            {
                Sync.UploadTraining(t);
                newest = Math.Max(newest, t.SyncVersion);
            }
            List<TrainingSyncStatus> online = Sync.GetTrainingSyncStatus(user);
            if (online == null)
                return newest;
            foreach (TrainingSyncStatus s in online)
            {
                Training local = DB.Instance.getTrainingByGUID(s.GUID);
                if (local == null)
                    Sync.UpdateLocalTraining(user, new Training { GUID = s.GUID });
                else if (local.SyncVersion < s.Version)
                    Sync.UpdateLocalTraining(user, local);
                newest = Math.Max(newest, s.Version);
            }
            return newest;
        }

        /// <summary>
        /// The user's own tracks, kept per track in TrackSync (version, file date, deleted).
        /// Returns the newest version met.
        /// </summary>
        private long syncTracks(User user)
        {
            long newest = 0;
            List<TrackSync> known = DB.Instance.getTrackSync(user.ID);
            foreach (TrackSync ts in known.Where(t => t.Deleted).ToList())
            {
                if (Sync.DeleteTrack(user, ts.GUID) >= 0)
                {
                    DB.Instance.deleteTrackSync(ts);
                    known.Remove(ts);
                }
            }

            foreach (CourseType ct in Enum.GetValues(typeof(CourseType)).Cast<CourseType>().Distinct())
            {
                foreach (CourseHeader h in Manager.Instance.getUserCourses(ct, user, PulseType.ptByNone))
                {
                    Course course = Manager.Instance.getCourse(h.CourseID);
                    if (course == null)
                        continue;
                    DateTime fileDate = GARVATRODataModel.Platform.GetFileInfo(h.Filename).LastWriteTimeUtc;
                    TrackSync ts = known.FirstOrDefault(t => t.GUID == course.GUID.ToString());
                    // the stored date keeps whole seconds
                    if (ts != null && (ts.Deleted || (fileDate - ts.Modified).TotalSeconds < 1))
                        continue;
                    course.Filename = h.Filename;
                    long version;
                    if (Sync.UploadTrack(user, course, out version) <= 0)
                        continue;
                    newest = Math.Max(newest, version);
                    if (ts == null)
                    {
                        ts = new TrackSync { PID = user.ID, CourseID = h.CourseID, GUID = course.GUID.ToString() };
                        ts.Version = version;
                        ts.Modified = fileDate;
                        DB.Instance.addTrackSync(ts);
                    }
                    else
                    {
                        ts.Version = version;
                        ts.Modified = fileDate;
                        DB.Instance.updateTrackSync(ts);
                    }
                }
            }

            List<TrackSyncStatus> online = Sync.GetTrackSyncStatus(user);
            if (online == null)
                return newest;
            known = DB.Instance.getTrackSync(user.ID);
            foreach (TrackSyncStatus s in online)
            {
                newest = Math.Max(newest, s.Version);
                TrackSync ts = known.FirstOrDefault(t => t.GUID == s.GUID);
                if (ts != null && (ts.Deleted || ts.Version >= s.Version))
                    continue;
                DateTime fileDate;
                long version;
                Course course = Sync.GetTrack(s.GUID, out fileDate, out version);
                if (course == null)
                    continue;
                if (ts == null)
                {
                    Manager.Instance.SaveUserCourse(course, user);
                    Manager.Instance.UpdateUserCourse(course, fileDate);
                    ts = new TrackSync { PID = user.ID, CourseID = (ulong)course.ID, GUID = s.GUID, Version = version, Modified = fileDate };
                    DB.Instance.addTrackSync(ts);
                }
                else
                {
                    Manager.Instance.UpdateUserCourse(course, fileDate);
                    ts.Version = version;
                    ts.Modified = fileDate;
                    DB.Instance.updateTrackSync(ts);
                }
            }
            return newest;
        }

        /// <summary>
        /// No sync starts any more; a running one is waited for.
        /// </summary>
        public void Dispose()
        {
            Task running;
            lock (_lock)
            {
                _disposed = true;
                running = _running;
            }
            if (running != null)
                running.Wait();
        }
    }
}
