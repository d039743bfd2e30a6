/*
 * Connects the program to its online portals and keeps the lists that its online views bind to.
 * Every public operation builds a request carrying the API key and the current session, then hands
 * it to call or load; both queue it for one background worker thread, which starts the matching
 * async client method by reflection. The client's Completed event comes back into
 * serviceCompleted, which fills the waiting ServiceUserState. call blocks until that state is set.
 * load waits on a pool thread and gives the answer to a setter lambda, whose property setter
 * raises PropertyChanged. Login stores the session ID first, and only then starts the list loads
 * that read it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GARVATRO.CourseManager;
using GARVATRO.Database;
using EvvoVan.Activation;
using EvvoVan.Group;
using EvvoVan.Message;
using EvvoVan.Race;
using EvvoVan.RaceData;
using EvvoVan.RLV;
using EvvoVan.Sync;
using EvvoVan.Team;
using EvvoVan.Track;
using EvvoVan.User;
using EvvoVan.UserTraining;
using PELLERIX.CommonPCL;
using WMGeo;
using UserObject = EvvoVan.User.UserObject;
using RaceUserObject = EvvoVan.Race.UserObject;

namespace GARVATRO.DataModel
{
    /// <summary>
    /// The program's side of the online portals (the SOAP clients of EvvoVan): logs the user in,
    /// and keeps what the online views show (groups, teams, races, messages, ...). Every portal
    /// call goes through addServiceRequest: it is queued as a ServiceRequest and a worker thread
    /// invokes the client's method by name, so the answers arrive on a pool thread and a caller may
    /// wait for them (ServiceUserState) even on the UI thread. The load* and update* methods
    /// return at once and announce the new list through PropertyChanged; the other methods wait
    /// for the answer.
    /// The portals are the clients' own addresses unless Config.PortalAddress names a host.
    /// </summary>
    public class ServiceModel : PropertyNotifyBase, IDisposable
    {
        /// <summary>
        /// API key sent with every request.
        /// </summary>
        public const string KEY = "<api-key>";

        /// <summary>
        /// Holds the pending portal calls in arrival order; the single consumer is the worker
        /// thread started in the constructor, so the portal methods are started one at a time, in
        /// the order they were queued.
        /// </summary>
        private BlockingCollection<ServiceRequest> _requests = new BlockingCollection<ServiceRequest>();
        /// <summary>
        /// Background thread, so a request still queued or running does not keep the process alive
        /// at exit.
        /// </summary>
        private Thread _worker;

        private UserPortalSoapClient _userClient;
        private MessagePortalSoapClient _messageClient;
        private GroupPortalSoapClient _groupClient;
        private TeamPortalSoapClient _teamClient;
        private RacePortalSoapClient _raceClient;
        private RaceDataPortalSoapClient _raceDataClient;
        private TrackPortalSoapClient _trackClient;
        private SyncPortalSoapClient _syncClient;
        private ActivationPortalSoapClient _activationClient;
        private RLVPortalSoapClient _rlvClient;
        private TrainingPortalSoapClient _trainingClient;

        /// <summary>
        /// Session of the logged-in portal user, copied into each request when it is built;
        /// Guid.Empty while nobody is logged in.
        /// </summary>
        private Guid _sessionID = Guid.Empty;
        /// <summary>
        /// Separate session of the training data sync account, kept apart from the user's session
        /// so that logging either one out leaves the other valid.
        /// </summary>
        private Guid _syncSessionID = Guid.Empty;
        private UserObject _ownUser;

        private SyncStatus _onSyncStatus;
        private UploadTrackHandler _trackUploaded;

        public ServiceModel()
        {
            // Default port of the race server; callers may change it through the setter.
            GARVATROServerPort = 9009;

            _userClient = new UserPortalSoapClient();
            _messageClient = new MessagePortalSoapClient();
            _groupClient = new GroupPortalSoapClient();
            _teamClient = new TeamPortalSoapClient();
            _raceClient = new RacePortalSoapClient();
            _raceDataClient = new RaceDataPortalSoapClient();
            _trackClient = new TrackPortalSoapClient();
            _syncClient = new SyncPortalSoapClient();
            _activationClient = new ActivationPortalSoapClient();
            _rlvClient = new RLVPortalSoapClient();
            _trainingClient = new TrainingPortalSoapClient();

            // The sync client's answers are taken by the SyncService, all others here.
            foreach (object client in new object[] { _userClient, _messageClient, _groupClient, _teamClient, _raceClient, _raceDataClient, _trackClient, _activationClient, _rlvClient, _trainingClient })
            {
                subscribe(client);
            }
            // Holds all eleven endpoints, including the sync client's, so that the user agent and
            // any address from the settings also reach the sync portal, whose answers are not
            // subscribed here.
            _endpoints = new ServiceEndpoint[] { _userClient.Endpoint, _messageClient.Endpoint, _groupClient.Endpoint, _teamClient.Endpoint, _raceClient.Endpoint, _raceDataClient.Endpoint, _trackClient.Endpoint, _syncClient.Endpoint, _activationClient.Endpoint, _rlvClient.Endpoint, _trainingClient.Endpoint };
            foreach (ServiceEndpoint ep in _endpoints)
            {
                // The behaviour is added before any call is made, so the first request already
                // carries the user agent.
                ep.EndpointBehaviors.Add(new UserAgentBehavior());
            }

            // The worker starts in the constructor, but the settings are read only when it takes
            // its first request, inside execute.
            _worker = new Thread(execute);
            _worker.IsBackground = true;
            _worker.Name = "ServiceModel";
            _worker.Start();
        }

        public void Dispose()
        {
            // Ends the queue: the worker still runs the requests already queued and then leaves
            // its loop; any later addServiceRequest throws and fails at once. The portal clients
            // themselves are not closed here.
            _requests.CompleteAdding();
        }

        #region portal addresses

        private ServiceEndpoint[] _endpoints;
        private bool _addressesSet;

        /// <summary>
        /// The settings are loaded after the model is made, so the portal host of the settings is
        /// put into the clients before the first call: each portal keeps its file name.
        /// </summary>
        private void setPortalAddresses()
        {
            // Set before the settings are read, so the rewrite is attempted only once, on the
            // worker thread, even when it throws; with no portal host in the settings, the clients
            // keep their own addresses.
            _addressesSet = true;
            if (string.IsNullOrEmpty(Config.Instance.PortalAddress))
                return;
            foreach (ServiceEndpoint ep in _endpoints)
            {
                // The last segment of the configured address is the portal's file name, which is
                // kept when the host is replaced.
                string[] segments = ep.Address.Uri.Segments;
                // A new binding is built, because the security mode has to follow the scheme of
                // the new host and not the one of the old address.
                ep.Binding = binding();
                // The endpoint address is the settings' host, given a trailing slash when it lacks
                // one, followed by the kept file name; the path of the old address before that
                // file name is dropped.
                ep.Address = endpoint(segments[segments.Length - 1]);
            }
        }

        private static Binding binding()
        {
            // Transport security only for an https host; any other scheme gets an unsecured
            // binding, and a secured binding on plain http would fail the first call.
            BasicHttpBinding result = new BasicHttpBinding(Config.Instance.PortalAddress.StartsWith("https:", StringComparison.OrdinalIgnoreCase) ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
            // Both size limits are raised to the maximum so that large answers such as zipped
            // track data or video lists are not rejected by the binding's default limits.
            result.MaxBufferSize = int.MaxValue;
            result.MaxReceivedMessageSize = int.MaxValue;
            return result;
        }

        private static EndpointAddress endpoint(string file)
        {
            string address = Config.Instance.PortalAddress;
            // A host without a trailing slash would otherwise run straight into the file name.
            if (!address.EndsWith("/"))
                address += "/";
            return new EndpointAddress(address + file);
        }

        /// <summary>
        /// Puts the program's user agent into every portal request.
        /// </summary>
        private class UserAgentBehavior : IEndpointBehavior
        {
            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
            /// <summary>
            /// Only the client side matters here: the inspector is put into the client runtime, so
            /// that each outgoing message passes through it; the other three members are left
            /// empty.
            /// </summary>
            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { clientRuntime.ClientMessageInspectors.Add(new UserAgentMessageInspector()); }
            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }
            public void Validate(ServiceEndpoint endpoint) { }
        }

        /// <summary>
        /// Host of the race server (GARVATRO.OnlineClient), as set in the settings.
        /// </summary>
        public string GARVATROServer
        {
            get { return Config.Instance.OnlineServerAddress; }
        }

        public int GARVATROServerPort { get; set; }

        #endregion

        #region request queue

        /// <summary>
        /// Queues a call of client.method(request, state), e.g. ("GetUsersAsync", GetUsersRequest).
        /// When the call cannot be made, a ServiceUserState gets the error and is set.
        /// </summary>
        public void addServiceRequest(object client, string method, object request, object state)
        {
            ServiceRequest r = new ServiceRequest();
            r.client = client;
            r.method = method;
            r.request = request;
            r.state = state;
            try
            {
                // After Dispose the collection no longer takes requests and Add throws
                // InvalidOperationException.
                _requests.Add(r);
            }
            catch (InvalidOperationException ex)
            {
                // Failing the request at once sets its ServiceUserState, so a call() waiting on it
                // returns with an error instead of blocking for good.
                failed(r, ex);
            }
        }

        private void execute()
        {
            // Blocks while the queue is empty and ends only after CompleteAdding once the queue
            // has been drained, which lets Dispose stop the thread.
            foreach (ServiceRequest r in _requests.GetConsumingEnumerable())
            {
                try
                {
                    // First request only: moves the clients to the host of the settings, which are
                    // not yet loaded when the constructor runs.
                    if (!_addressesSet)
                        setPortalAddresses();
                    // The method is looked up by name and by the exact parameter types (the
                    // request's runtime type, then object for the user state), e.g.
                    // UserPortalSoapClient.loginAsync(LoginRequest, object); when the name does
                    // not match, mi is null and the next line throws, and that error reaches
                    // failed.
                    MethodInfo mi = r.client.GetType().GetMethod(r.method, new Type[] { r.request.GetType(), typeof(object) });
                    // Only starts the async call; its answer arrives later through the client's
                    // Completed event in serviceCompleted, so the worker is free for the next
                    // request at once.
                    mi.Invoke(r.client, new object[] { r.request, r.state });
                }
                catch (Exception ex)
                {
                    // Reflection wraps an exception thrown by the invoked method in
                    // TargetInvocationException; the inner one is passed on, so that the state's
                    // Error and the trace show the portal client's own error.
                    failed(r, ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex);
                }
            }
        }

        private void failed(ServiceRequest r, Exception ex)
        {
            GARVATRODataModel.Platform.TraceWriteLine("ServiceModel." + r.method + ": " + ex.Message);
            // Only ServiceUserState callers wait on an answer; with any other state the error is
            // only traced.
            ServiceUserState state = r.state as ServiceUserState;
            if (state != null)
            {
                state.Error = ex;
                state.Set();
            }
        }

        private void subscribe(object client)
        {
            // serviceCompleted is private, hence the NonPublic lookup; one MethodInfo serves every
            // event of every client.
            MethodInfo handler = typeof(ServiceModel).GetMethod("serviceCompleted", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (EventInfo ev in client.GetType().GetEvents())
            {
                // OpenCompleted and CloseCompleted report the channel's opening and closing, not a
                // portal answer, and have no Result property for serviceCompleted to read; each
                // other ...Completed event is bound to serviceCompleted, with a delegate of the
                // event's own handler type.
                if (ev.Name.EndsWith("Completed") && ev.Name != "OpenCompleted" && ev.Name != "CloseCompleted")
                    ev.AddEventHandler(client, Delegate.CreateDelegate(ev.EventHandlerType, this, handler));
            }
        }

        private void serviceCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The user state given to the async method comes back here, so each answer finds the
            // exact state its caller is waiting on; any other user state is ignored.
            ServiceUserState state = e.UserState as ServiceUserState;
            if (state != null)
            {
                state.Error = e.Error;
                // Reading Result of a failed AsyncCompletedEventArgs throws, so the result is read
                // only when there is no error.
                if (e.Error == null)
                {
                    // Each generated event argument type has its own typed Result property; it is
                    // read by reflection so that one handler serves all portals.
                    state.Result = e.GetType().GetProperty("Result").GetValue(e);
                }
                // Set in both cases, so the caller waiting in call() wakes with either a result or
                // an error.
                state.Set();
            }
        }

        /// <summary>
        /// Calls the portal and waits for the answer; null when the call failed (error is then
        /// set) or brought no answer.
        /// </summary>
        private object call(object client, string method, object request, out Exception error)
        {
            // A new state for each call, so answers of calls running side by side cannot mix.
            ServiceUserState state = new ServiceUserState();
            addServiceRequest(client, method, request, state);
            // Blocks the calling thread until serviceCompleted or failed sets the state.
            state.WaitFor();
            // Error and Result are copied out before the state is disposed.
            error = state.Error;
            object result = state.Result;
            state.Dispose();
            // A failure is traced here and turned into null, so callers test only the answer;
            // code(null) gives -99, which every success check of the form code(...) > 0 treats as
            // failure.
            if (error != null)
            {
                GARVATRODataModel.Platform.TraceWriteLine("ServiceModel." + method + ": " + error.Message);
                return null;
            }
            return result;
        }

        private object call(object client, string method, object request)
        {
            Exception error;
            return call(client, method, request, out error);
        }

        /// <summary>
        /// The ResultCode of an answer (every portal has its own ResponseBase); -99 for none.
        /// </summary>
        private static int code(object response)
        {
            // -99 stands for no answer at all, below any code a portal returns in the checks here,
            // so a call that failed or returned nothing is never a success.
            if (response == null)
                return -99;
            // The unboxing cast needs ResultCode to be an int property; each response type is read
            // the same way, without a shared base type.
            return (int)response.GetType().GetProperty("ResultCode").GetValue(response);
        }

        // The newest request of each list (its done), so that an older answer arriving later is dropped.
        private Dictionary<MethodInfo, long> _newest = new Dictionary<MethodInfo, long>();
        /// <summary>
        /// Shared counter over all lists, so the numbers only grow and a later request always gets
        /// a higher number than an earlier one of the same list.
        /// </summary>
        private long _requestCount;

        private long newest(Action<object> done)
        {
            // Each lambda written in the code is its own method, so every list (even the inbox,
            // outbox and archive, which call the same portal method) has its own entry; e.g.
            // loadGroupRaces(5) stores 7, then loadGroupRaces(6) stores 8 for the same lambda.
            lock (_newest)
                return _newest[done.Method] = ++_requestCount;
        }

        /// <summary>
        /// Calls the portal in the background and hands a successful answer to done, when it
        /// answers the newest request of that list.
        /// </summary>
        private void load(object client, string method, object request, Action<object> done)
        {
            // Numbered on the caller's thread before the background work starts, so the order of
            // the numbers follows the order of the calls.
            long number = newest(done);
            // The blocking call runs on a pool thread, so the load methods return at once.
            Task.Run(() =>
            {
                object response = call(client, method, request);
                // Comparing and handing over under the lock keeps a newer request from being
                // numbered between the check and done; done, and the PropertyChanged its setter
                // raises, runs on this pool thread.
                lock (_newest)
                {
                    // With numbers 7 and 8 stored for one list, the answer for 7 arriving after 8
                    // was numbered finds 8 and is dropped, so an older answer never overwrites a
                    // newer one; a failed answer leaves the list as it was.
                    if (code(response) > 0 && _newest[done.Method] == number)
                    {
                        done(response);
                    }
                }
            });
        }

        /// <summary>
        /// Like load, but sets the named loading flag while the call runs and calls done also
        /// when it failed (with null).
        /// </summary>
        private void load(object client, string method, object request, string loadingProperty, Action<object> done)
        {
            // Numbered before the flag is set, so this request already counts as the newest when
            // the flag shows loading.
            long number = newest(done);
            // The flag property is set by reflection from its name and raises its own
            // PropertyChanged; its setter has to be public for this lookup.
            GetType().GetProperty(loadingProperty).SetValue(this, true);
            Task.Run(() =>
            {
                object response = call(client, method, request);
                lock (_newest)
                {
                    // Only the newest request clears the flag; an older one that finishes first
                    // leaves it set, since the newer call is still running.
                    if (_newest[done.Method] == number)
                    {
                        // A failed or missing answer reaches done as null, so these lists can be
                        // emptied or kept as each done decides, while the loading flag is still
                        // cleared.
                        done(code(response) > 0 ? response : null);
                        GetType().GetProperty(loadingProperty).SetValue(this, false);
                    }
                }
            });
        }

        private static List<T> list<T>(T[] items)
        {
            // A null array from the portal becomes an empty list, so the bound lists are never
            // null.
            return items != null ? new List<T>(items) : new List<T>();
        }

        #endregion

        #region login

        public Guid SyncSessionID
        {
            get { return _syncSessionID; }
        }

        public SyncPortalSoapClient SyncClient
        {
            get { return _syncClient; }
        }

        public UserObject OwnUser
        {
            get { return _ownUser; }
            private set
            {
                _ownUser = value;
                OnPropertyChanged("OwnUser");
                OnPropertyChanged("UserID");
                OnPropertyChanged("IsLoggedIn");
            }
        }

        public int UserID
        {
            // -1 while nobody is logged in.
            get { return _ownUser != null ? _ownUser.ID : -1; }
        }

        public bool IsLoggedIn
        {
            // Both the user and the session are needed; loginUser stores the session before
            // OwnUser raises IsLoggedIn, so listeners already see true.
            get { return _ownUser != null && _sessionID != Guid.Empty; }
        }

        private LoginResponse login(string username, string password)
        {
            LoginRequest request = new LoginRequest { API_KEY = KEY, Username = username, Password = password };
            return call(_userClient, "loginAsync", request) as LoginResponse;
        }

        /// <summary>
        /// Checks a user name and password at the portal, without logging in.
        /// </summary>
        public bool tryLogin(string username, string password)
        {
            // Only the result code is checked; the session of the answer is dropped, so the
            // program's login state is left as it is.
            return code(login(username, password)) > 0;
        }

        private static string portalPassword(User user)
        {
            // The plain password is used only when no encrypted one is stored; the encrypted one
            // takes precedence.
            string pw = user.PortalPassword;
            if (user.PortalPassword2 != null)
            {
                // The encrypted password is decrypted through the platform and read back as UTF-8
                // text.
                byte[] pwd = GARVATRODataModel.Platform.Decrypt(user.PortalPassword2);
                pw = Encoding.UTF8.GetString(pwd, 0, pwd.Length);
            }
            return pw;
        }

        /// <summary>
        /// Logs the program into the portal with the portal account of the user (null or no
        /// account: logs out) and loads the user's lists.
        /// </summary>
        internal void loginUser(User user)
        {
            // No user or no portal account: a synchronous logout, so the views see the logged-out
            // state as soon as this returns.
            if (user == null || string.IsNullOrEmpty(user.PortalUsername))
            {
                _sessionID = Guid.Empty;
                OwnUser = null;
                return;
            }
            // The account is read on the caller's thread, before the background login starts.
            string username = user.PortalUsername;
            string password = portalPassword(user);
            // The login blocks on call(), so it runs on a pool thread and loginUser returns before
            // the answer arrives.
            Task.Run(() =>
            {
                LoginResponse response = login(username, password);
                if (code(response) > 0)
                {
                    // Stored before OwnUser and the list loads, because each request copies
                    // _sessionID when it is built; loading first would send the old or empty
                    // session.
                    _sessionID = response.SessionID;
                    OwnUser = response.User;
                    // Runs on the login's pool thread; each update only queues its request and
                    // returns.
                    loadUserLists();
                }
                else
                {
                    // A failed login also logs out any earlier user, as IsLoggedIn then turns
                    // false.
                    _sessionID = Guid.Empty;
                    OwnUser = null;
                }
            });
        }

        /// <summary>
        /// In studio mode the portal account of the first studio user is used.
        /// </summary>
        public void loginStudioUser()
        {
            // With no studio users the first user is null, which logs out through loginUser.
            List<UserToDevice> users = GARVATRODataModel.Instance.StudioUsers;
            loginUser(users.Count > 0 ? users[0].UserData : null);
        }

        private void loadUserLists()
        {
            // The seven lists are queued one after the other and load in parallel; each one raises
            // its own PropertyChanged when its answer arrives.
            updateUserNames();
            updateNextRaces();
            updateUserGroups();
            updateMyTeam();
            updateUserTrainings();
            updateCountries();
            updateRLVList();
        }

        /// <summary>
        /// Logs in the account of the training data synchronisation (settings).
        /// </summary>
        public void loginSyncUser()
        {
            // A synchronous call on the caller's thread; it waits for the portal's answer.
            LoginResponse response = login(Config.Instance.SyncUserAccount, Config.Instance.GetSyncPassword());
            // Any failure, including no answer (-99), leaves the sync session empty.
            _syncSessionID = code(response) > 0 ? response.SessionID : Guid.Empty;
            OnPropertyChanged("SyncSessionID");
        }

        public void logoutSyncUser()
        {
            _syncSessionID = Guid.Empty;
            OnPropertyChanged("SyncSessionID");
        }

        public event SyncStatus OnSyncStatus
        {
            add { _onSyncStatus += value; }
            remove { _onSyncStatus -= value; }
        }

        /// <summary>
        /// Logs in a sync account and reports its storage through OnSyncStatus (result code,
        /// expiry, used and total size).
        /// </summary>
        public void getSyncStatus(string username, string password)
        {
            Task.Run(() =>
            {
                // Blocks on the pool thread, not on the caller's.
                LoginResponse response = login(username, password);
                int result = code(response);
                long currentStorageSize = 0;
                long storageSize = 0;
                DateTime expire = DateTime.MinValue;
                // On a failed login the login's code is reported, with size 0 and
                // DateTime.MinValue as expiry.
                if (result > 0)
                {
                    // The sync session is stored before GetStorageSize is asked, and the result
                    // reported is then the one GetStorageSize gives.
                    _syncSessionID = response.SessionID;
                    result = GARVATRODataModel.Instance.SyncService.GetStorageSize(ref currentStorageSize, ref storageSize, ref expire);
                }
                // The event is raised on the main thread, so its handlers may touch the UI.
                Helper.CallDelegateOnMainThread(_onSyncStatus, result, expire, currentStorageSize, storageSize);
            });
        }

        public int registerNewUser(string username, string password, string name, string email)
        {
            RegisterUserRequest request = new RegisterUserRequest { API_KEY = KEY, Username = username, Password = password, Name = name, Email = email };
            // The portal's result code is returned as is, or -99 when nothing came back.
            return code(call(_userClient, "registerUserAsync", request));
        }

        public int forgotPassword(string email)
        {
            ForgotPasswordRequest request = new ForgotPasswordRequest { API_KEY = KEY, Email = email };
            return code(call(_userClient, "forgotPasswordAsync", request));
        }

        public bool changePassword(string oldPassword, string newPassword)
        {
            ChangePasswordRequest request = new ChangePasswordRequest { API_KEY = KEY, SessionID = _sessionID, OldPassword = oldPassword, NewPassword = newPassword };
            // Uses the logged-in user's session, so without a login the portal decides with an
            // empty session.
            return code(call(_userClient, "ChangePasswordAsync", request)) > 0;
        }

        #endregion

        #region activation

        /// <summary>
        /// The activations answer the portal's result code (1: activated, -1: server error, -2:
        /// invalid key), -10 when the portal could not be reached and -11 when it gave no answer.
        /// </summary>
        private int activate(string method, object request, ref DateTime expiration)
        {
            Exception error;
            // The error out-parameter is what tells an unreachable portal (-10) from an empty
            // answer (-11); both would be null from call alone.
            object response = call(_activationClient, method, request, out error);
            // e.g. a connection failure sets error and gives -10, before any result code is looked
            // at.
            if (error != null)
                return -10;
            // No error but no answer either gives -11.
            if (response == null)
                return -11;
            int result = code(response);
            // The expiration is read only for code 1; for any other code the caller's expiration
            // is left untouched.
            if (result == 1)
                expiration = (DateTime)response.GetType().GetProperty("Expiration").GetValue(response);
            return result;
        }

        public int activateSoftware(byte[] hwid, string key, string version, ref DateTime expiration)
        {
            // Each activation sends the hardware ID, the serial key and the program version; only
            // the portal method differs between them.
            ActivateSoftwareRequest request = new ActivateSoftwareRequest { API_KEY = KEY, HWID = hwid, SerialNumber = key, Version = version };
            return activate("ActivateSoftwareAsync", request, ref expiration);
        }

        /// <summary>
        /// The map licence is an extension of the licence of this computer.
        /// </summary>
        public int activateBing(byte[] hwid, string key, string version, ref DateTime expiration)
        {
            ExtendLicenseRequest request = new ExtendLicenseRequest { API_KEY = KEY, HWID = hwid, SerialNumber = key, Version = version };
            return activate("ExtendLicenseAsync", request, ref expiration);
        }

        public int activateDemo(byte[] hwid, string version, ref DateTime expiration)
        {
            ActivateDemoRequest request = new ActivateDemoRequest { API_KEY = KEY, HWID = hwid, Version = version };
            return activate("ActivateDemoAsync", request, ref expiration);
        }

        public int extendDemo(byte[] hwid, string key, string version, ref DateTime expiration)
        {
            ExtendDemoRequest request = new ExtendDemoRequest { API_KEY = KEY, HWID = hwid, SerialNumber = key, Version = version };
            return activate("ExtendDemoAsync", request, ref expiration);
        }

        #endregion

        #region user

        private List<string> _userNames = new List<string>();
        public List<string> UserNames
        {
            get { return _userNames; }
            private set { _userNames = value; OnPropertyChanged("UserNames"); }
        }

        private void updateUserNames()
        {
            // Each load here follows the same pattern: the request copies the current session, and
            // a successful answer replaces the whole list.
            load(_userClient, "getUsernamesAsync", new GetUserNamesRequest { API_KEY = KEY, SessionID = _sessionID },
                r => UserNames = list(((GetUserNamesResponse)r).UserNames));
        }

        private UserProfileObject _userProfile;
        public UserProfileObject UserProfile
        {
            get { return _userProfile; }
            private set { _userProfile = value; OnPropertyChanged("UserProfile"); }
        }

        private bool _userProfileLoading;
        public bool UserProfileLoading
        {
            get { return _userProfileLoading; }
            set { _userProfileLoading = value; OnPropertyChanged("UserProfileLoading"); }
        }

        public void loadUserProfile(int userID)
        {
            // A failed profile load keeps the shown profile, and only the loading flag is cleared.
            load(_userClient, "GetUserProfileAsync", new GetUserProfileRequest { API_KEY = KEY, SessionID = _sessionID, UserID = userID }, "UserProfileLoading",
                r => { if (r != null) UserProfile = ((GetUserProfileResponse)r).Profile; });
        }

        public bool updateUserProfile(UserProfileObject profile)
        {
            UpdateUserProfileRequest request = new UpdateUserProfileRequest { API_KEY = KEY, SessionID = _sessionID, Profile = profile };
            // The profile is taken over locally only after the portal has accepted it.
            if (code(call(_userClient, "UpdateUserProfileAsync", request)) > 0)
            {
                UserProfile = profile;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uploads the picture file as the user's avatar.
        /// </summary>
        public bool uploadAvatar(string filename)
        {
            byte[] data;
            try
            {
                // Any error reading the file is traced and returns false before the portal is
                // called.
                data = File.ReadAllBytes(filename);
            }
            catch (Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("ServiceModel.uploadAvatar: " + ex.Message);
                return false;
            }
            UploadAvatarResponse response = call(_userClient, "UploadAvatarAsync", new UploadAvatarRequest { API_KEY = KEY, SessionID = _sessionID, Data = data }) as UploadAvatarResponse;
            // The file bytes are sent as they are; the answer gives the new avatar name.
            if (code(response) > 0)
            {
                // The user object is changed in place, so OwnUser is announced again to refresh
                // views bound to it.
                if (_ownUser != null)
                    _ownUser.Avatar = response.Avatar;
                // Raised after a successful upload even when no user is logged in.
                OnPropertyChanged("OwnUser");
                return true;
            }
            return false;
        }

        public void clearAvatar()
        {
            // The avatar is emptied locally only once the portal has confirmed it.
            if (code(call(_userClient, "ClearAvatarAsync", new ClearAvatarRequest { API_KEY = KEY, SessionID = _sessionID })) > 0)
            {
                if (_ownUser != null)
                    _ownUser.Avatar = "";
                OnPropertyChanged("OwnUser");
            }
        }

        /// <summary>
        /// Fetches the avatar picture (the portal's file name, or an address) in the background
        /// and hands it to callback(obj, picture).
        /// </summary>
        public void getAvatar(object obj, int userID, int width, int height, string avatar, AvatarImage callback)
        {
            // Nothing is fetched and the callback is not called when there is no avatar or no
            // callback.
            if (string.IsNullOrEmpty(avatar) || callback == null)
                return;
            AvatarRequest request = new AvatarRequest { Obj = obj, UserID = userID, Width = width, Height = height, Callback = callback, Filename = avatar };
            Task.Run(() =>
            {
                try
                {
                    Uri uri;
                    // A full address is used as it is; a bare file name is resolved against the
                    // user portal's address, so the file name of that address is replaced by the
                    // relative path avatars/ plus the name.
                    if (!Uri.TryCreate(request.Filename, UriKind.Absolute, out uri))
                        uri = new Uri(_userClient.Endpoint.Address.Uri, "avatars/" + request.Filename);
                    // A new HttpClient is made for each fetch and disposed afterwards; it carries
                    // the same user agent as the SOAP requests.
                    using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
                    {
                        http.DefaultRequestHeaders.UserAgent.ParseAdd(GARVATRODataModel.Platform.UserAgent());
                        // Waits synchronously for the download on this pool thread.
                        byte[] data = http.GetByteArrayAsync(uri).Result;
                        // The callback runs on the main thread and gets a stream over the
                        // downloaded bytes, which is left open for it to read.
                        Helper.CallDelegateOnMainThread(request.Callback, request.Obj, new MemoryStream(data));
                    }
                }
                catch (Exception ex)
                {
                    // On any failure the callback is not called and the error is only traced.
                    GARVATRODataModel.Platform.TraceWriteLine("ServiceModel.getAvatar: " + ex.Message);
                }
            });
        }

        #endregion

        #region messages

        private List<MessageObject> _inbox = new List<MessageObject>();
        public List<MessageObject> Inbox
        {
            get { return _inbox; }
            private set { _inbox = value; OnPropertyChanged("Inbox"); }
        }

        private List<MessageObject> _outbox = new List<MessageObject>();
        public List<MessageObject> Outbox
        {
            get { return _outbox; }
            private set { _outbox = value; OnPropertyChanged("Outbox"); }
        }

        private List<MessageObject> _archive = new List<MessageObject>();
        public List<MessageObject> Archive
        {
            get { return _archive; }
            private set { _archive = value; OnPropertyChanged("Archive"); }
        }

        /// <summary>
        /// Message type 0 is the inbox, 1 the sent messages, 2 the archive.
        /// </summary>
        public void updateInbox()
        {
            // The three boxes have separate lambdas and so separate newest numbers, so loading one
            // box does not drop the answer of another.
            load(_messageClient, "GetMessagesAsync", new GetMessagesRequest { API_KEY = KEY, SessionID = _sessionID, Type = 0 },
                r => Inbox = list(((GetMessagesResponse)r).Messages));
        }

        public void updateOutbox()
        {
            load(_messageClient, "GetMessagesAsync", new GetMessagesRequest { API_KEY = KEY, SessionID = _sessionID, Type = 1 },
                r => Outbox = list(((GetMessagesResponse)r).Messages));
        }

        public void updateArchive()
        {
            load(_messageClient, "GetMessagesAsync", new GetMessagesRequest { API_KEY = KEY, SessionID = _sessionID, Type = 2 },
                r => Archive = list(((GetMessagesResponse)r).Messages));
        }

        public bool sendMessage(MessageObject message)
        {
            return code(call(_messageClient, "SendMessageAsync", new SendMessageRequest { API_KEY = KEY, SessionID = _sessionID, Message = message })) > 0;
        }

        public MessageObject getMessage(int uid)
        {
            GetMessageResponse response = call(_messageClient, "GetMessageAsync", new GetMessageRequest { API_KEY = KEY, SessionID = _sessionID, UID = uid }) as GetMessageResponse;
            return code(response) > 0 ? response.Message : null;
        }

        public void setMessageRead(int uid)
        {
            call(_messageClient, "SetMessageReadAsync", new SetMessageReadRequest { API_KEY = KEY, SessionID = _sessionID, UID = uid });
        }

        public void deleteMessage(int uid)
        {
            call(_messageClient, "DeleteMessageAsync", new DeleteMessageRequest { API_KEY = KEY, SessionID = _sessionID, UID = uid });
        }

        public void archiveMessage(int uid)
        {
            call(_messageClient, "MoveToArchiveAsync", new MoveToArchiveRequest { API_KEY = KEY, SessionID = _sessionID, UID = uid });
        }

        #endregion

        #region tracks and trainings

        private Course _loadedCourse;
        public Course LoadedCourse
        {
            get { return _loadedCourse; }
            private set { _loadedCourse = value; OnPropertyChanged("LoadedCourse"); }
        }

        private static Course courseFromData(byte[] data, ulong trackID)
        {
            // Track data is zipped XML: it is unzipped, decoded as UTF-8 and parsed, with the
            // track ID in the name given to the loader.
            byte[] bytes = CourseLoader.unzip(data);
            // The text passed as second argument names the source of the course as ServiceModel
            // and the track ID.
            return CourseLoader.loadPathFromXMLString(Encoding.UTF8.GetString(bytes, 0, bytes.Length), "ServiceModel (" + trackID + ")");
        }

        /// <summary>
        /// Loads a track of the portal in the background into LoadedCourse.
        /// </summary>
        public void loadCourse(ulong trackID)
        {
            // The course is parsed on the pool thread inside done, before LoadedCourse is
            // replaced.
            load(_trackClient, "GetTrackDataAsync", new EvvoVan.Track.GetTrackDataRequest { API_KEY = KEY, SessionID = _sessionID, TrackID = trackID },
                r => LoadedCourse = courseFromData(((GetTrackDataResponse)r).Data, trackID));
        }

        public Course loadCourseSync(ulong trackID)
        {
            // Blocks until the answer; null when the call fails or the portal reports no success.
            GetTrackDataResponse response = call(_trackClient, "GetTrackDataAsync", new EvvoVan.Track.GetTrackDataRequest { API_KEY = KEY, SessionID = _sessionID, TrackID = trackID }) as GetTrackDataResponse;
            return code(response) > 0 ? courseFromData(response.Data, trackID) : null;
        }

        public bool hasTrack(ulong trackID)
        {
            HasTrackResponse response = call(_trackClient, "HasTrackAsync", new HasTrackRequest { API_KEY = KEY, SessionID = _sessionID, TrackID = trackID }) as HasTrackResponse;
            // A failed call counts as not having the track.
            return code(response) > 0 && response.HasTrack;
        }

        public bool uploadTrack(Course course)
        {
            // The reverse of courseFromData: the course is written as XML, encoded as UTF-8 and
            // zipped.
            string xml = CourseLoader.savePathToXMLString(course);
            // The course's ID is cast to the portal's unsigned track ID.
            UploadTrackRequest request = new UploadTrackRequest { API_KEY = KEY, SessionID = _sessionID, TrackID = (ulong)course.ID, Data = CourseLoader.zip(Encoding.UTF8.GetBytes(xml)) };
            return code(call(_trackClient, "UploadTrackAsync", request)) > 0;
        }

        public event UploadTrackHandler TrackUploaded
        {
            add { _trackUploaded += value; }
            remove { _trackUploaded -= value; }
        }

        /// <summary>
        /// Uploads in the background and reports through TrackUploaded.
        /// </summary>
        public void uploadTrackAsync(Course course)
        {
            Task.Run(() =>
            {
                bool success = uploadTrack(course);
                // The upload's result is reported on the main thread to TrackUploaded's handlers.
                Helper.CallDelegateOnMainThread(_trackUploaded, success);
            });
        }

        public Country GetCountry(Point2D position)
        {
            // The point's Y is sent as latitude and its X as longitude.
            GetCountryResponse response = call(_trackClient, "GetCountryAsync", new GetCountryRequest { API_KEY = KEY, SessionID = _sessionID, Latitude = position.Y, Longitude = position.X }) as GetCountryResponse;
            return code(response) > 0 ? response.Country : null;
        }

        private List<CountryInfo> _countries = new List<CountryInfo>();
        public List<CountryInfo> Countries
        {
            get { return _countries; }
            private set { _countries = value; OnPropertyChanged("Countries"); }
        }

        private bool _countriesLoading;
        public bool CountriesLoading
        {
            get { return _countriesLoading; }
            set { _countriesLoading = value; OnPropertyChanged("CountriesLoading"); }
        }

        private List<CountryInfo> _allCountries = new List<CountryInfo>();
        public List<CountryInfo> AllCountries
        {
            get { return _allCountries; }
            private set { _allCountries = value; OnPropertyChanged("AllCountries"); }
        }

        private bool _allCountriesLoading;
        public bool AllCountriesLoading
        {
            get { return _allCountriesLoading; }
            set { _allCountriesLoading = value; OnPropertyChanged("AllCountriesLoading"); }
        }

        /// <summary>
        /// The portal's countries; the same list serves as the countries of the portal's tracks.
        /// </summary>
        private void updateCountries()
        {
            // CountriesLoading is handled by hand while load handles AllCountriesLoading, so both
            // flags show loading during this one request.
            CountriesLoading = true;
            // The flag variant of load is used so that done is called on failure too and can clear
            // CountriesLoading.
            load(_trackClient, "GetCountriesAsync", new GetCountriesRequest { API_KEY = KEY, SessionID = _sessionID }, "AllCountriesLoading",
                r =>
                {
                    // On failure both country lists keep their old contents.
                    if (r != null)
                    {
                        AllCountries = list(((GetCountriesResponse)r).Countries);
                        Countries = AllCountries;
                    }
                    // Cleared on success and on failure, but only by the newest request, since
                    // done is called only for that one.
                    CountriesLoading = false;
                });
        }

        private List<UserTrainingObject> _userTrainings = new List<UserTrainingObject>();
        public List<UserTrainingObject> UserTrainings
        {
            get { return _userTrainings; }
            private set { _userTrainings = value; OnPropertyChanged("UserTrainings"); }
        }

        private void updateUserTrainings()
        {
            // Loaded at login together with the other user lists.
            load(_trainingClient, "GetUserTrainingsAsync", new GetUserTrainingsRequest { API_KEY = KEY, SessionID = _sessionID },
                r => UserTrainings = list(((GetUserTrainingsResponse)r).Trainings));
        }

        public byte[] loadUserTrainingSync(long id)
        {
            GetUserTrainingResponse response = call(_trainingClient, "GetUserTrainingAsync", new GetUserTrainingRequest { API_KEY = KEY, SessionID = _sessionID, ID = id }) as GetUserTrainingResponse;
            // Returns the training's raw data, or null when the call fails.
            return code(response) > 0 ? response.Data : null;
        }

        public bool sendUserTraining(string toUser, string subject, string message, ulong courseID, byte[] data)
        {
            SendUserTrainingRequest request = new SendUserTrainingRequest { API_KEY = KEY, SessionID = _sessionID, ToUser = toUser, Subject = subject, Message = message, CourseID = courseID, Data = data };
            return code(call(_trainingClient, "SendUserTrainingAsync", request)) > 0;
        }

        #endregion

        #region videos (RLV)

        private List<RLVItem> _rlvList = new List<RLVItem>();
        public List<RLVItem> RLVList
        {
            get { return _rlvList; }
            private set { _rlvList = value; OnPropertyChanged("RLVList"); }
        }

        private bool _rlvListLoading;
        public bool RLVListLoading
        {
            get { return _rlvListLoading; }
            set { _rlvListLoading = value; OnPropertyChanged("RLVListLoading"); }
        }

        private void updateRLVList()
        {
            // On failure the loaded video list is kept; only the flag is cleared.
            load(_rlvClient, "GetRLVListAsync", new GetRLVListRequest { API_KEY = KEY, SessionID = _sessionID }, "RLVListLoading",
                r => { if (r != null) RLVList = list(((GetRLVListResponse)r).Items); });
        }

        /// <summary>
        /// Asks the portal for the download of a video; true when it may be downloaded.
        /// </summary>
        public bool DownloadRLV(long id)
        {
            return code(call(_rlvClient, "DownloadRLVAsync", new DownloadRLVRequest { API_KEY = KEY, SessionID = _sessionID, ID = id })) > 0;
        }

        #endregion

        #region races

        private List<RaceObject> _nextRaces = new List<RaceObject>();
        public List<RaceObject> NextRaces
        {
            get { return _nextRaces; }
            private set { _nextRaces = value; OnPropertyChanged("NextRaces"); }
        }

        private void updateNextRaces()
        {
            // Reloaded after creating, deleting and announcing a race, so the list follows each
            // change.
            load(_raceClient, "GetNextRacesAsync", new GetNextRacesRequest { API_KEY = KEY, SessionID = _sessionID },
                r => NextRaces = list(((GetNextRacesResponse)r).Races));
        }

        private List<RaceObject> _groupRaces = new List<RaceObject>();
        public List<RaceObject> GroupRaces
        {
            get { return _groupRaces; }
            private set { _groupRaces = value; OnPropertyChanged("GroupRaces"); }
        }

        public void loadGroupRaces(long groupID)
        {
            // Views of different groups share one GroupRaces list; the newest request wins.
            load(_raceClient, "GetGroupRacesAsync", new GetGroupRacesRequest { API_KEY = KEY, SessionID = _sessionID, GroupID = groupID },
                r => GroupRaces = list(((GetGroupRacesResponse)r).Races));
        }

        public bool createGroupRace(RaceObject race)
        {
            bool ok = code(call(_raceClient, "CreateRaceAsync", new CreateRaceRequest { API_KEY = KEY, SessionID = _sessionID, Race = race })) > 0;
            // The list of next races is reloaded only after the portal accepted the race.
            if (ok)
                updateNextRaces();
            return ok;
        }

        public void deleteRace(RaceObject race)
        {
            if (code(call(_raceClient, "DeleteRaceAsync", new DeleteRaceRequest { API_KEY = KEY, SessionID = _sessionID, RaceID = race.ID })) > 0)
            {
                // Both lists are reloaded in the background; this method returns before their
                // answers.
                loadGroupRaces(race.GroupID);
                updateNextRaces();
            }
        }

        public void addAnnouncement(RaceObject race)
        {
            if (code(call(_raceClient, "AddAnnouncementAsync", new AddAnnouncementRequest { API_KEY = KEY, SessionID = _sessionID, RaceID = race.ID })) > 0)
            {
                // The race object is marked at once, before the lists reload from the portal.
                race.IsAnnounced = true;
                loadRaceAnnouncements(race.ID);
                updateNextRaces();
            }
        }

        public void removeAnnouncement(RaceObject race)
        {
            if (code(call(_raceClient, "RemoveAnnouncementAsync", new RemoveAnnouncementRequest { API_KEY = KEY, SessionID = _sessionID, RaceID = race.ID })) > 0)
            {
                // The local mark is cleared only after the portal has removed the announcement.
                race.IsAnnounced = false;
                loadRaceAnnouncements(race.ID);
                updateNextRaces();
            }
        }

        private List<RaceMemberObject> _raceMembers = new List<RaceMemberObject>();
        public List<RaceMemberObject> RaceMembers
        {
            get { return _raceMembers; }
            private set { _raceMembers = value; OnPropertyChanged("RaceMembers"); }
        }

        public void loadRaceMembers(long raceID)
        {
            load(_raceClient, "GetRaceMembersAsync", new GetRaceMembersRequest { API_KEY = KEY, SessionID = _sessionID, RaceID = raceID },
                r => RaceMembers = list(((GetRaceMembersResponse)r).Members));
        }

        private List<RaceUserObject> _raceAnnouncements = new List<RaceUserObject>();
        public List<RaceUserObject> RaceAnnouncements
        {
            get { return _raceAnnouncements; }
            private set { _raceAnnouncements = value; OnPropertyChanged("RaceAnnouncements"); }
        }

        public void loadRaceAnnouncements(long raceID)
        {
            load(_raceClient, "GetAnnouncementsAsync", new GetAnnouncementsRequest { API_KEY = KEY, SessionID = _sessionID, RaceID = raceID },
                r => RaceAnnouncements = list(((GetAnnouncementsResponse)r).Users));
        }

        private List<PossibleBotObject> _possibleBots = new List<PossibleBotObject>();
        public List<PossibleBotObject> PossibleBots
        {
            get { return _possibleBots; }
            private set { _possibleBots = value; OnPropertyChanged("PossibleBots"); }
        }

        private bool _possibleBotsLoading;
        public bool PossibleBotsLoading
        {
            get { return _possibleBotsLoading; }
            set { _possibleBotsLoading = value; OnPropertyChanged("PossibleBotsLoading"); }
        }

        /// <summary>
        /// The race the bots were last loaded for.
        /// </summary>
        public ulong LastPossibleBotsCourseID { get; private set; }
        public int LastPossibleBotsDeviceType { get; private set; }
        public int LastPossibleBotsReality { get; private set; }
        public double LastPossibleBotsStartDistance { get; private set; }
        public double LastPossibleBotsTargetDistance { get; private set; }

        /// <summary>
        /// Loads the recorded rides that can ride along (bots) for a race.
        /// </summary>
        public void LoadPossibleBots(ulong courseID, int deviceType, int reality, double startDistance, double targetDistance)
        {
            // The parameters are stored before the request, so a view can tell which race the
            // current PossibleBots list belongs to, even while it is still loading.
            LastPossibleBotsCourseID = courseID;
            LastPossibleBotsDeviceType = deviceType;
            LastPossibleBotsReality = reality;
            LastPossibleBotsStartDistance = startDistance;
            LastPossibleBotsTargetDistance = targetDistance;
            GetPossibleBotsRequest request = new GetPossibleBotsRequest { API_KEY = KEY, SessionID = _sessionID, CourseID = courseID, DeviceType = deviceType, RealityFactor = reality, StartDistance = startDistance, TargetDistance = targetDistance };
            // A failed request leaves an empty bot list, not the bots of an earlier race.
            load(_raceDataClient, "GetPossibleBotsAsync", request, "PossibleBotsLoading",
                r => PossibleBots = r != null ? list(((GetPossibleBotsResponse)r).Bots) : new List<PossibleBotObject>());
        }

        #endregion

        #region groups

        private List<GroupObject> _userGroups = new List<GroupObject>();
        public List<GroupObject> UserGroups
        {
            get { return _userGroups; }
            private set { _userGroups = value; OnPropertyChanged("UserGroups"); }
        }

        private void updateUserGroups()
        {
            load(_groupClient, "GetMyGroupsAsync", new GetMyGroupsRequest { API_KEY = KEY, SessionID = _sessionID },
                r => UserGroups = list(((GetMyGroupsResponse)r).Groups));
        }

        private List<GroupObject> _allGroups = new List<GroupObject>();
        public List<GroupObject> AllGroups
        {
            get { return _allGroups; }
            private set { _allGroups = value; OnPropertyChanged("AllGroups"); }
        }

        public void updateAllGroups()
        {
            load(_groupClient, "GetAllGroupsAsync", new GetAllGroupsRequest { API_KEY = KEY, SessionID = _sessionID },
                r => AllGroups = list(((GetAllGroupsResponse)r).Groups));
        }

        public bool isGroupJoined(long groupID)
        {
            // Checks the list loaded at login or after the last change; until its answer arrives,
            // every group counts as not joined.
            foreach (GroupObject g in _userGroups)
            {
                if (g.ID == groupID)
                    return true;
            }
            return false;
        }

        public void joinGroup(GroupObject group)
        {
            // The group list is reloaded only after a successful join; a failure leaves it as it
            // is.
            if (code(call(_groupClient, "JoinGroupAsync", new JoinGroupRequest { API_KEY = KEY, SessionID = _sessionID, GroupID = group.ID })) > 0)
                updateUserGroups();
        }

        public void leaveGroup(GroupObject group)
        {
            if (code(call(_groupClient, "LeaveGroupAsync", new LeaveGroupRequest { API_KEY = KEY, SessionID = _sessionID, GroupID = group.ID })) > 0)
                updateUserGroups();
        }

        public bool createGroup(GroupObject group)
        {
            bool ok = code(call(_groupClient, "CreateGroupAsync", new CreateGroupRequest { API_KEY = KEY, SessionID = _sessionID, Group = group })) > 0;
            if (ok)
                updateUserGroups();
            return ok;
        }

        public bool updateGroup(GroupObject group)
        {
            bool ok = code(call(_groupClient, "UpdateGroupAsync", new UpdateGroupRequest { API_KEY = KEY, SessionID = _sessionID, Group = group })) > 0;
            if (ok)
                updateUserGroups();
            return ok;
        }

        public void agreeMembership(long memberID, bool agree)
        {
            // The result of the call is not checked.
            call(_groupClient, "AgreeMembershipAsync", new AgreeMembershipRequest { API_KEY = KEY, SessionID = _sessionID, MemberID = memberID, Agree = agree });
            // The groups are reloaded after any answer, successful or not.
            updateUserGroups();
        }

        private List<PinboardMessage> _pinboardMessages = new List<PinboardMessage>();
        public List<PinboardMessage> PinboardMessages
        {
            get { return _pinboardMessages; }
            private set { _pinboardMessages = value; OnPropertyChanged("PinboardMessages"); }
        }

        public void loadPinboard(long groupID, int page, int pageSize)
        {
            // Only the page asked last is shown; an older page arriving later is dropped.
            load(_groupClient, "GroupMessagesAsync", new GroupMessagesRequest { API_KEY = KEY, SessionID = _sessionID, GroupID = groupID, Page = page, PageSize = pageSize },
                r => PinboardMessages = list(((GroupMessagesResponse)r).Messages));
        }

        public bool addPinboardMessage(GroupObject group, string message)
        {
            return code(call(_groupClient, "AddGroupMessageAsync", new AddGroupMessageRequest { API_KEY = KEY, SessionID = _sessionID, GroupID = group.ID, Message = message })) > 0;
        }

        private List<GroupHighScore> _groupHighscore = new List<GroupHighScore>();
        public List<GroupHighScore> GroupHighscore
        {
            get { return _groupHighscore; }
            private set { _groupHighscore = value; OnPropertyChanged("GroupHighscore"); }
        }

        public void loadGroupHighscore(long groupID)
        {
            load(_groupClient, "GetGroupHighscoreAsync", new GetGroupHighscoreRequest { API_KEY = KEY, SessionID = _sessionID, GroupID = groupID },
                r => GroupHighscore = list(((GetGroupHighscoreResponse)r).Highscore));
        }

        #endregion

        #region teams

        private TeamObject _userTeam;
        public TeamObject UserTeam
        {
            get { return _userTeam; }
            private set { _userTeam = value; OnPropertyChanged("UserTeam"); }
        }

        public void updateMyTeam()
        {
            // A successful answer may still hold no team, which sets UserTeam to null.
            load(_teamClient, "GetMyTeamAsync", new GetMyTeamRequest { API_KEY = KEY, SessionID = _sessionID },
                r => UserTeam = ((GetMyTeamResponse)r).Team);
        }

        private List<TeamObject> _allTeams = new List<TeamObject>();
        public List<TeamObject> AllTeams
        {
            get { return _allTeams; }
            private set { _allTeams = value; OnPropertyChanged("AllTeams"); }
        }

        public void updateAllTeams()
        {
            load(_teamClient, "GetAllTeamsAsync", new GetAllTeamsRequest { API_KEY = KEY, SessionID = _sessionID },
                r => AllTeams = list(((GetAllTeamsResponse)r).Teams));
        }

        public bool isTeamJoined(long teamID)
        {
            // Compares with the team loaded last; false while no team is loaded.
            return _userTeam != null && _userTeam.ID == teamID;
        }

        public void joinTeam(TeamObject team)
        {
            if (code(call(_teamClient, "JoinTeamAsync", new JoinTeamRequest { API_KEY = KEY, SessionID = _sessionID, TeamID = team.ID })) > 0)
                updateMyTeam();
        }

        public void leaveTeam(TeamObject team)
        {
            // Leaving clears the team locally without reloading it from the portal.
            if (code(call(_teamClient, "LeaveTeamAsync", new LeaveTeamRequest { API_KEY = KEY, SessionID = _sessionID, TeamID = team.ID })) > 0)
                UserTeam = null;
        }

        public bool createTeam(TeamObject team)
        {
            bool ok = code(call(_teamClient, "CreateTeamAsync", new CreateTeamRequest { API_KEY = KEY, SessionID = _sessionID, Team = team })) > 0;
            if (ok)
                updateMyTeam();
            return ok;
        }

        public bool updateTeam(TeamObject team)
        {
            bool ok = code(call(_teamClient, "UpdateTeamAsync", new UpdateTeamRequest { API_KEY = KEY, SessionID = _sessionID, Team = team })) > 0;
            if (ok)
                updateMyTeam();
            return ok;
        }

        public void deleteTeam(TeamObject team)
        {
            if (code(call(_teamClient, "DeleteTeamAsync", new DeleteTeamRequest { API_KEY = KEY, SessionID = _sessionID, TeamID = team.ID })) > 0)
                UserTeam = null;
        }

        public void agreeTeamMembership(long memberID, bool agree)
        {
            // Like agreeMembership for groups, the team is reloaded after any answer.
            call(_teamClient, "AgreeMembershipAsync", new AgreeTeamMembershipRequest { API_KEY = KEY, SessionID = _sessionID, MemberID = memberID, Agree = agree });
            updateMyTeam();
        }

        private List<TeamPinboardMessage> _teamPinboardMessages = new List<TeamPinboardMessage>();
        public List<TeamPinboardMessage> TeamPinboardMessages
        {
            get { return _teamPinboardMessages; }
            private set { _teamPinboardMessages = value; OnPropertyChanged("TeamPinboardMessages"); }
        }

        public void loadTeamPinboard(long teamID, int page, int pageSize)
        {
            // As with the group pinboard, only the newest page request replaces the list.
            load(_teamClient, "TeamMessagesAsync", new TeamMessagesRequest { API_KEY = KEY, SessionID = _sessionID, TeamID = teamID, Page = page, PageSize = pageSize },
                r => TeamPinboardMessages = list(((TeamMessagesResponse)r).Messages));
        }

        public bool addTeamPinboardMessage(TeamObject team, string message)
        {
            return code(call(_teamClient, "AddTeamMessageAsync", new AddTeamMessageRequest { API_KEY = KEY, SessionID = _sessionID, TeamID = team.ID, Message = message })) > 0;
        }

        private List<TeamHighScore> _teamHighscore = new List<TeamHighScore>();
        public List<TeamHighScore> TeamHighscore
        {
            get { return _teamHighscore; }
            private set { _teamHighscore = value; OnPropertyChanged("TeamHighscore"); }
        }

        public void loadTeamHighscore(long teamID)
        {
            load(_teamClient, "GetTeamHighscoreAsync", new GetTeamHighscoreRequest { API_KEY = KEY, SessionID = _sessionID, TeamID = teamID },
                r => TeamHighscore = list(((GetTeamHighscoreResponse)r).Highscore));
        }

        #endregion
    }
}
