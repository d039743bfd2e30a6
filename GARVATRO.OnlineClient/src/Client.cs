/*
 * Keeps one connection to a race server through a TCPClient, turns each request into a BinMsgIO
 * binary message and sends it through sendMsg. It caches the lobby race, user and group lists,
 * each guarded by its own reader-writer lock. It also tracks the joined race, the race this client
 * created, and the login data for the main user and any studio users. Incoming race-progress
 * messages are applied to members of the joined race and then passed on through the
 * RunningRaceMessage event. The static Platform must be assigned before a Client is constructed.
 * Messages built while the socket is not connected are discarded, so connect comes before login,
 * list requests and race commands.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using PELLERIX.BinaryPCL;
using PELLERIX.CommonPCL;
using GARVATRO.Database;

namespace GARVATRO.OnlineClient
{
    /// <summary>
    /// Derives from PropertyNotifyBase so that changes to JoinedRace and Connected reach listeners
    /// through OnPropertyChanged. Dispose closes the socket first and then the dispatcher.
    /// </summary>
    public class Client : PropertyNotifyBase, IDisposable
    {
        /// <summary>
        /// Sent by sendVersion as the first int of its message, ahead of the caller's software
        /// version.
        /// </summary>
        public const int PROTOCOL_VERSION = 2100;

        /// <summary>
        /// Static, so every Client instance shares it. The constructor calls
        /// Platform.CreateReaderWriterLock three times, so it throws a NullReferenceException if
        /// this is still null when a Client is created.
        /// </summary>
        private static IPlatform _platform;
        public static IPlatform Platform
        {
            get { return _platform; }
            set { _platform = value; }
        }

        /// <summary>
        /// Created in the constructor, linked back to this client through setParent and handed to
        /// the TCPClient. Dispose closes it.
        /// </summary>
        internal MessageDispatcher dispatcher;
        /// <summary>
        /// Holds DateTime.Now.Ticks from the first reconnect attempt made while in a race. It stays
        /// 0 until then, so getReconnectTime returns ticks since year 1 before any reconnect.
        /// </summary>
        internal long ReconnectStartTick;
        Race _joinedRace;
        Race createdRace;
        /// <summary>
        /// True from the first reconnect attempt inside a race until connect() clears it. Only
        /// while it is true does reconnect() open the socket again.
        /// </summary>
        bool doReconnect;
        /// <summary>
        /// ID of the race that was joined when reconnecting began, captured before JoinedRace is
        /// cleared.
        /// </summary>
        int reconnectToRace;
        /// <summary>
        /// Written by both createRace and joinRace, so it holds the password of whichever of the
        /// two ran last.
        /// </summary>
        string racePWforReconnect;

        /// <summary>
        /// Explicit backing delegates for the three events, so the post methods can test them for
        /// null and pass the combined delegate to Helper.CallDelegateOnMainThread.
        /// </summary>
        ClientMessageEvent _mainMessageEvent;
        ClientMessageEvent _raceMessageEvent;
        ClientMessageEvent _runningRaceMessageEvent;

        /// <summary>
        /// Adding to a null delegate creates it, and removing the last handler turns it back to
        /// null, which postMainMessage checks before dispatching. RaceMessage and
        /// RunningRaceMessage work the same way.
        /// </summary>
        public event ClientMessageEvent MainMessage
        {
            add
            {
                this._mainMessageEvent += value;
            }
            remove
            {
                this._mainMessageEvent -= value;
            }
        }

        public event ClientMessageEvent RaceMessage
        {
            add
            {
                this._raceMessageEvent += value;
            }
            remove
            {
                this._raceMessageEvent -= value;
            }
        }

        public event ClientMessageEvent RunningRaceMessage
        {
            add
            {
                this._runningRaceMessageEvent += value;
            }
            remove
            {
                this._runningRaceMessageEvent -= value;
            }
        }

        internal TCPClient tcpClient;
        internal string currentServer;
        internal int currentServerPort;
        /// <summary>
        /// Set when a race user list request is sent, and blocks further requests while true. No
        /// code in this class resets it.
        /// </summary>
        internal bool waitForRaceUserList;
        /// <summary>
        /// Each list flag starts true, so canGetRaceList, canGetUserList and canGetGroupList report
        /// true before any request. The refresh methods for races and users set their flag to
        /// false.
        /// </summary>
        internal bool raceListFinished;
        internal List<Race> raceList;
        /// <summary>
        /// Each cached list has its own lock. Readers in this class take reader locks and deleters
        /// take writer locks, always with Timeout.Infinite, so a call waits for as long as a writer
        /// holds the lock.
        /// </summary>
        internal IReaderWriterLock raceListMutex;
        internal bool userListFinished;
        internal List<RaceUser> userList;
        internal IReaderWriterLock userListMutex;
        internal bool groupListFinished;
        internal List<UserGroup> groupList;
        internal IReaderWriterLock groupListMutex;

        /// <summary>
        /// Returns the cached list itself, not a snapshot. Callers that enumerate it should hold
        /// LobbyUserListMutex, the same lock that getUser and deleteUser take.
        /// </summary>
        public List<RaceUser> LobbyUserList
        {
            get
            {
                return userList;
            }
        }

        public IReaderWriterLock LobbyUserListMutex
        {
            get
            {
                return userListMutex;
            }
        }

        /// <summary>
        /// Returns the live cached list. Hold RaceListMutex while reading it, as getRace and
        /// deleteRace do.
        /// </summary>
        public List<Race> RaceList
        {
            get
            {
                return raceList;
            }
        }

        public IReaderWriterLock RaceListMutex
        {
            get
            {
                return raceListMutex;
            }
        }

        /// <summary>
        /// Computed from the socket on each read. updateConnectedState raises the change
        /// notification, since there is no field behind this value.
        /// </summary>
        public Boolean Connected
        {
            get
            {
                return isConnected();
            }
        }

        public Race JoinedRace
        {
            get
            {
                return _joinedRace;
            }
            // Raises a JoinedRace change on every assignment, even when the value does not change.
            // connect and reconnect therefore assign null only when a race is set.
            internal set
            {
                _joinedRace = value;
                OnPropertyChanged("JoinedRace");
            }
        }

        internal void updateConnectedState()
        {
            OnPropertyChanged("Connected");
        }

        /// <summary>
        /// Does nothing when no handler is attached. Otherwise the combined delegate and the args
        /// go to Helper.CallDelegateOnMainThread.
        /// </summary>
        internal void postMainMessage(ClientEventArgs e)
        {
            if (_mainMessageEvent != null)
                Helper.CallDelegateOnMainThread(_mainMessageEvent, e);
        }

        internal void postRaceMessage(ClientEventArgs e)
        {
            if (_raceMessageEvent != null)
                Helper.CallDelegateOnMainThread(_raceMessageEvent, e);
        }

        internal void postRunningRaceMessage(ClientEventArgs e)
        {
            if (_runningRaceMessageEvent != null)
                Helper.CallDelegateOnMainThread(_runningRaceMessageEvent, e);
        }

        /// <summary>
        /// Non-null from a successful createRace call until login or resetCreatedRace clears it.
        /// While it is set, createRace sends nothing.
        /// </summary>
        internal Race CreatedRace
        {
            get
            {
                return createdRace;
            }
            set
            {
                createdRace = value;
            }
        }

        /// <summary>
        /// Holds the account data for the main user or for one studio user. Username and Password
        /// are set by the login methods here, and ID is not set in this class.
        /// </summary>
        public class LoginData
        {
            public long ID;
            public string Username;
            public string Password;
            public string TeamShortName;
            public string Avatar;
            public long TeamID;

            public LoginData()
            {
                // -1 marks an ID that has not been assigned yet. getLoginUserIDByUsername also
                // returns -1 when a name is not found, so callers cannot tell those two cases
                // apart.
                ID = -1;
            }
        }

        /// <summary>
        /// Studio logins that have been sent, appended in the order loginStudioUser was called.
        /// Nothing in this class removes entries from it.
        /// </summary>
        internal List<LoginData> WaitingStudioLogins
        {
            get
            {
                return waitingStudioLogins;
            }
        }

        /// <summary>
        /// The studio users searched by getLoginUserIDByUsername, getUsernameByID and
        /// hasStudioUser. In this class it is only ever cleared.
        /// </summary>
        internal List<LoginData> StudioLoginData
        {
            get
            {
                return studioLoginData;
            }
        }

        internal LoginData SingleLoginData
        {
            get
            {
                return singleLoginData;
            }
        }

        internal bool DoReconnect
        {
            get
            {
                return doReconnect;
            }
            set
            {
                doReconnect = value;
            }
        }

        internal int ReconnectToRace
        {
            get
            {
                return reconnectToRace;
            }
            set
            {
                reconnectToRace = value;
            }
        }

        internal string RacePWforReconnect
        {
            get
            {
                return racePWforReconnect;
            }
            set
            {
                racePWforReconnect = value;
            }
        }

        LoginData singleLoginData;
        List<LoginData> studioLoginData;
        List<LoginData> waitingStudioLogins;

        /// <summary>
        /// Sets every flag to its idle state first, then creates the lists and locks through the
        /// static Platform.
        /// </summary>
        public Client()
        {
            _joinedRace = null;
            createdRace = null;
            doReconnect = false;
            raceListFinished = true;
            userListFinished = true;
            groupListFinished = true;
            waitForRaceUserList = false;
            singleLoginData = new LoginData();
            waitingStudioLogins = new List<LoginData>();
            studioLoginData = new List<LoginData>();
            groupList = new List<UserGroup>();
            groupListMutex = Platform.CreateReaderWriterLock();
            raceList = new List<Race>();
            raceListMutex = Platform.CreateReaderWriterLock();
            userList = new List<RaceUser>();
            userListMutex = Platform.CreateReaderWriterLock();
            // The dispatcher is created and linked to this client before the TCPClient receives
            // it, so it is ready before the socket exists.
            dispatcher = new MessageDispatcher();
            dispatcher.setParent(this);
            tcpClient = new TCPClient(dispatcher);
        }

        /// <summary>
        /// Closes the socket before the dispatcher.
        /// </summary>
        public void Dispose()
        {
            disconnect();
            dispatcher.closeDispatcher();
        }

        /// <summary>
        /// Does nothing if already connected. A plain connect cancels any pending reconnect and
        /// forgets the joined race.
        /// </summary>
        public void connect(string server, int port)
        {
            if (!tcpClient.Connected)
            {
                doReconnect = false;
                if (JoinedRace != null)
                    JoinedRace = null;
                tcpClient.connect(server, port);
                // Stored only after tcpClient.connect returns. These are the values reconnect()
                // reuses, and setCurrentServer can overwrite the host.
                currentServer = server;
                currentServerPort = port;
            }
        }

        /// <summary>
        /// The first call while in a race and not yet reconnecting records the start time and the
        /// race ID, then clears JoinedRace. Later calls skip that setup and only retry the socket.
        /// With no race joined and no reconnect pending, the call does nothing.
        /// </summary>
        public void reconnect()
        {
            if (!tcpClient.Connected)
            {
                if (!doReconnect && JoinedRace != null)
                {
                    ReconnectStartTick = DateTime.Now.Ticks;
                    doReconnect = true;
                    reconnectToRace = JoinedRace.ID;
                    if ((JoinedRace != null))
                        JoinedRace = null;
                }
                // Uses the server and port stored by connect or setCurrentServer.
                if (doReconnect)
                    tcpClient.connect(currentServer, currentServerPort);
            }
        }

        public void disconnect()
        {
            tcpClient.close();
        }

        public bool isConnected()
        {
            return tcpClient.Connected;
        }

        /// <summary>
        /// True while the socket is connected or still connecting, and false only when neither is
        /// the case.
        /// </summary>
        public bool connectionState()
        {
            bool b = false;
            if (tcpClient.Connected || tcpClient.Connecting)
                b = true;
            return b;
        }

        public bool isReconnecting()
        {
            return doReconnect;
        }

        /// <summary>
        /// Elapsed time in DateTime ticks of 100 ns. For example, 2.5 s after reconnecting began it
        /// returns 25,000,000.
        /// </summary>
        public long getReconnectTime()
        {
            return DateTime.Now.Ticks - ReconnectStartTick;
        }

        public void sendVersion(int softwareVersion)
        {
            BinMsgIO msg = new BinMsgIO();

            msg.initWriter();
            msg.writeMessageType(39);
            msg.writeIntValue(PROTOCOL_VERSION); // protocolVersion
            msg.writeIntValue(softwareVersion);
            sendMsg(msg);
        }

        /// <summary>
        /// Clears createdRace so that a new race can be created after logging in. It stores the
        /// plain username and password but does not change the ID.
        /// </summary>
        public void login(String user, String password)
        {
            String user_lower;
            String passwordString;

            createdRace = null;
            singleLoginData.Username = user;
            singleLoginData.Password = password;
            user_lower = user.ToLower();
            // The hashed text is the password, an underscore, the password again, a hyphen and the
            // lower-cased username, encoded as UTF-16. For user "Bob" and password "pw", that text
            // is "pw_pw-bob". A null user throws at ToLower.
            passwordString = MD5.GetHashString(password + "_" + password + "-" + user_lower, System.Text.Encoding.Unicode);
            BinMsgIO msg = new BinMsgIO();
            msg.initWriter();
            msg.writeMessageType(1);    // USER_LOGIN
            msg.writeStringValue(user);
            msg.writeStringValue(passwordString);
            sendMsg(msg);
        }

        /// <summary>
        /// Uses the same hash as login. The pending entry is queued before sending, and it stays
        /// queued even when sendMsg drops the message because the socket is closed.
        /// </summary>
        public void loginStudioUser(String user, String password)
        {
            String user_lower;
            String passwordString;

            LoginData ud = new LoginData();
            ud.Username = user;
            ud.Password = password;
            waitingStudioLogins.Add(ud);
            user_lower = user.ToLower();
            passwordString = MD5.GetHashString(password + "_" + password + "-" + user_lower, System.Text.Encoding.Unicode);
            BinMsgIO msg = new BinMsgIO();
            msg.initWriter();
            msg.writeMessageType(61);  // USER_STUDIOLOGIN
            msg.writeStringValue(user);
            msg.writeStringValue(passwordString);
            sendMsg(msg);
        }

        /// <summary>
        /// Carries the caller's own time value, so a reply can be matched against it.
        /// </summary>
        public void sendPing(long internTime)
        {
            BinMsgIO msg = new BinMsgIO();
            msg.initWriter();
            msg.writeMessageType(50);    // CLIENT_PING
            msg.writeInt64Value(internTime);
            sendMsg(msg);
        }

        // userID -1 bedeutet default user
        public void sendDeviceInfo(int devType, string name, int trainerID, long userID)
        {
            // Fields go on the wire as type, name, trainer ID, then a 64-bit user ID. The overload
            // without userID passes -1.
            BinMsgIO msg = new BinMsgIO();
            msg.initWriter();
            msg.writeMessageType(57);
            msg.writeIntValue(devType);
            msg.writeStringValue(name);
            msg.writeIntValue(trainerID);
            msg.writeInt64Value(userID);
            sendMsg(msg);
        }

        public void sendDeviceInfo(int devType, string name, int trainerID)
        {
            sendDeviceInfo(devType, name, trainerID, -1);
        }

        // userID -1 bedeutet default user
        public void sendUserData(long birth, double height, double weight, bool gender, long userID)
        {
            // The wire order is birth, gender, height, weight, user ID, which differs from the
            // parameter order. Keep this order when changing the method.
            BinMsgIO msg = new BinMsgIO();
            msg.initWriter();
            msg.writeMessageType(58);    // CLIENT_USER_DATA
            msg.writeInt64Value(birth);   // birthday
            msg.writeBoolValue(gender);      // gender 
            msg.writeDoubleValue(height);
            msg.writeDoubleValue(weight);
            msg.writeInt64Value(userID);
            sendMsg(msg);
        }

        public void sendUserData(long birth, double height, double weight, bool gender)
        {
            sendUserData(birth, height, weight, gender, -1);
        }

        // userID -1 bedeutet default user
        public void sendRaceUserData(OnlineGearSet gs, OnlineAutomatic a, long userID, int ftp, int maxPulse)
        {
            // The enums are written as ints. ftp and maxPulse are cut to 16 bits.
            BinMsgIO msg = new BinMsgIO();
            msg.initWriter();
            msg.writeMessageType(59);    // CLIENT_USER_GEAR_DATA
            msg.writeIntValue((int)gs);     // gear
            msg.writeIntValue((int)a);      // automatic
            msg.writeInt64Value(userID);
            // In C#'s default unchecked context, a value above 32767 wraps. For example, 40000 is
            // sent as -25536.
            msg.writeShortValue((short)ftp);      // ftp
            msg.writeShortValue((short)maxPulse);
            sendMsg(msg);
        }

        public void sendRaceUserData(OnlineGearSet gs, OnlineAutomatic a, int ftp, int maxPulse)
        {
            sendRaceUserData(gs, a, -1, ftp, maxPulse);
        }

        public void resetCreatedRace()
        {
            createdRace = null;
        }

        /// <summary>
        /// Builds the local Race first and then sends the same values in parameter order. The
        /// creator ID and name come from singleLoginData, so log in first.
        /// </summary>
        public void createRace(String title, RaceTypeEnum rtype, OnlineDeviceType dtype, UInt64 courseID,
            int maxUsers, String desc, String pass, int reality, OnlineGearSet gs, OnlineAutomatic automatic, int tp, long groupID, bool ftp, 
            float startDistance, float targetDistance, int routeStartPointID, int routeEndPointID, 
            float headwindDirection, float headwindSpeed, bool disableWindShadow)
        {
            // If a race was already created and not reset, the whole call is silently ignored,
            // including the message.
            if (createdRace == null)
            {
                createdRace = new Race(singleLoginData.ID, title, rtype, dtype, courseID, maxUsers);
                createdRace.Description = desc;
                createdRace.Reality = reality;
                // HasPW is derived from the password text itself. The password is also kept in
                // RacePWforReconnect.
                createdRace.HasPW = pass != "";
                RacePWforReconnect = pass;
                createdRace.GearSet = gs;
                createdRace.Automatic = automatic;
                createdRace.TargetPulse = tp;
                createdRace.CreatorName = singleLoginData.Username;
                createdRace.GroupID = groupID;
                createdRace.FixTargetPulse = ftp;
                createdRace.StartDistance = startDistance;
                createdRace.TargetDistance = targetDistance;
                createdRace.RouteStartPointID = routeStartPointID;
                createdRace.RouteEndPointID = routeEndPointID;
                createdRace.HeadwindDirection = headwindDirection;
                createdRace.HeadwindSpeed = headwindSpeed;
                createdRace.DisableWindShadow = disableWindShadow;
                BinMsgIO msg = new BinMsgIO();
                msg.initWriter();
                msg.writeMessageType(5);    // RACE_CREATE
                msg.writeStringValue(title);
                msg.writeIntValue((int)rtype);
                msg.writeIntValue((int)dtype);
                msg.writeUInt64Value(courseID);
                msg.writeIntValue(maxUsers);
                msg.writeStringValue(desc);
                msg.writeStringValue(pass);
                msg.writeIntValue(reality);
                msg.writeIntValue((int)gs);
                msg.writeIntValue((int)automatic);
                msg.writeIntValue(tp);
                msg.writeInt64Value(groupID);
                msg.writeBoolValue(ftp);
                msg.writeFloatValue(startDistance);
                msg.writeFloatValue(targetDistance);
                msg.writeIntValue(routeStartPointID);
                msg.writeIntValue(routeEndPointID);
                msg.writeFloatValue(headwindDirection);
                msg.writeFloatValue(headwindSpeed);
                msg.writeBoolValue(disableWindShadow);
                sendMsg(msg);
            }
        }

        /// <summary>
        /// canGetRaceList reports false from here on. No code in this class sets raceListFinished
        /// back to true.
        /// </summary>
        public void refreshRaceList()
        {
            raceListFinished = false;
            BinMsgIO msg = new BinMsgIO();
            msg.initWriter();
            msg.writeMessageType(31);    // REQUEST_RACELIST
            sendMsg(msg);
        }

        /// <summary>
        /// Only one request may be outstanding. Repeated calls send nothing until
        /// waitForRaceUserList is cleared outside this method.
        /// </summary>
        public void refreshRaceUserList()
        {
            if (!waitForRaceUserList)
            {
                waitForRaceUserList = true;
                BinMsgIO msg = new BinMsgIO();
                msg.initWriter();
                msg.writeMessageType(35);    // REQUEST_RACEUSERLIST
                sendMsg(msg);
            }
        }

        /// <summary>
        /// Like refreshRaceList, this clears userListFinished, so canGetUserList returns false
        /// until the flag is set again.
        /// </summary>
        public void refreshUserList()
        {
            userListFinished = false;
            BinMsgIO msg = new BinMsgIO();
            msg.initWriter();
            msg.writeMessageType(44);    // REQUEST_USERLIST
            sendMsg(msg);
        }

        /// <summary>
        /// Unlike the other refresh methods, this leaves groupListFinished unchanged.
        /// </summary>
        public void refreshGroupList()
        {
            BinMsgIO msg = new BinMsgIO();
            msg.initWriter();
            msg.writeMessageType(3);    // CLIENT_GROUP_LIST
            sendMsg(msg);
        }

        /// <summary>
        /// Saves the password for a later reconnect before sending. JoinedRace is not set here.
        /// </summary>
        public void joinRace(int raceID, String pw)
        {
            racePWforReconnect = pw;
            BinMsgIO msg = new BinMsgIO();
            msg.initWriter();
            msg.writeMessageType(7);    // CLIENT_RACE_JOIN
            msg.writeIntValue(raceID);
            msg.writeStringValue(pw);
            sendMsg(msg);
        }

        public void leaveRace()
        {
            BinMsgIO msg = new BinMsgIO();
            msg.initWriter();
            msg.writeMessageType(9);    // CLIENT_RACE_LEAVE
            sendMsg(msg);
        }

        public void sendChatMessage(String str)
        {
            BinMsgIO msg = new BinMsgIO();
            msg.initWriter();
            msg.writeMessageType(15);
            msg.writeStringValue(str);
            sendMsg(msg);
        }

        public void sendChatMessageV2(sbyte targetType, long targetID, String message)
        {
            BinMsgIO msg = new BinMsgIO();
            msg.initWriter();
            msg.writeMessageType(70);
            msg.writeByteValue((byte)targetType);
            msg.writeInt64Value(targetID);
            msg.writeStringValue(message);
            sendMsg(msg);
        }

        public void kickRaceUser(long userID)
        {
            BinMsgIO msg = new BinMsgIO();
            msg.initWriter();
            msg.writeMessageType(13);
            msg.writeInt64Value(userID);
            sendMsg(msg);
        }

        /// <summary>
        /// Sends the current values of JoinedRace, so set its properties first and then call this.
        /// Nothing is sent when no race is joined.
        /// </summary>
        public void updateRace()
        {
            if (JoinedRace != null)
            {
                BinMsgIO msg = new BinMsgIO();
                msg.initWriter();
                msg.writeMessageType(11);
                msg.writeStringValue(JoinedRace.Title);
                msg.writeStringValue(JoinedRace.Description);
                msg.writeIntValue(JoinedRace.MaxUsers);
                msg.writeUInt64Value(JoinedRace.CourseID);
                msg.writeIntValue(JoinedRace.Reality);
                msg.writeIntValue((int)JoinedRace.GearSet);
                msg.writeIntValue((int)JoinedRace.Automatic);
                msg.writeIntValue(JoinedRace.TargetPulse);
                msg.writeBoolValue(JoinedRace.FixTargetPulse);
                msg.writeInt64Value(JoinedRace.GroupID);
                // Here the race type follows the group ID, unlike createRace, where it follows the
                // title. Each message keeps its own field order.
                msg.writeIntValue((int)JoinedRace.RaceType);
                msg.writeFloatValue(JoinedRace.HeadwindDirection);
                msg.writeFloatValue(JoinedRace.HeadwindSpeed);
                msg.writeBoolValue(JoinedRace.DisableWindShadow);
                sendMsg(msg);
            }
        }

        /// <summary>
        /// The level is written before botType, the reverse of the parameter order.
        /// </summary>
        public void callBot(string botType, int level, long dataID)
        {
            BinMsgIO msg = new BinMsgIO();
            msg.initWriter();
            msg.writeMessageType(60);
            msg.writeIntValue(level);
            msg.writeStringValue(botType);
            msg.writeInt64Value(dataID);
            sendMsg(msg);
        }

        /// <summary>
        /// startRace, startCountDown and readyForRace send nothing unless a race is joined.
        /// </summary>
        public void startRace()
        {
            if (JoinedRace != null)
            {
                BinMsgIO msg = new BinMsgIO();
                msg.initWriter();
                msg.writeMessageType(19);
                sendMsg(msg);
            }
        }

        /// <summary>
        /// Start Countdown 3,2,1 without starting the race
        /// </summary>
        public void startCountDown()
        {
            if (JoinedRace != null)
            {
                BinMsgIO msg = new BinMsgIO();
                msg.initWriter();
                msg.writeMessageType(69);
                sendMsg(msg);
            }
        }
        
        /// <summary>
        /// Set client state to client is ready for the race
        /// </summary>
        public void readyForRace()
        {
            if (JoinedRace != null)
            {
                BinMsgIO msg = new BinMsgIO();
                msg.initWriter();
                msg.writeMessageType(49);       // isReadyForRace
                sendMsg(msg);
            }
        }

        /// <summary>
        /// Looks up the main user in JoinedRace by the login ID. Nothing is sent if there is no
        /// race or the user is not a member.
        /// </summary>
        public void sendMyRaceData2()
        {
            RaceUser user;

            if (JoinedRace != null)
            {
                user = getMyRaceUser();
                if (user != null)
                {
                    BinMsgIO msg = new BinMsgIO();
                    msg.initWriter();
                    msg.writeMessageType(65);
                    // Flags are sent as bytes 1 or 0, not through writeBoolValue.
                    msg.writeByteValue((byte)(user.isRunning ? 1 : 0));
                    msg.writeByteValue((byte)(user.average ? 1 : 0));
                    msg.writeIntValue(user.devTime);
                    msg.writeFloatValue((float)user.Distance);
                    msg.writeFloatValue((float)user.speed);
                    // Values are narrowed before writing: doubles become floats, counters become
                    // 16-bit, and gear becomes a byte. For example, a gear of 300 would be sent as
                    // 44.
                    msg.writeShortValue((short)user.power);
                    msg.writeShortValue((short)user.energy);
                    msg.writeFloatValue((float)user.grade);
                    msg.writeShortValue((short)user.rpm);
                    msg.writeShortValue((short)user.pulse);
                    msg.writeByteValue((byte)user.gear);
                    msg.writeFloatValue((float)user.pulsePercent);
                    msg.writeDoubleValue(user.xpos);
                    msg.writeDoubleValue(user.ypos);
                    msg.writeByteValue((byte)(user.inShadow ? 1 : 0));
                    msg.writeShortValue((short)user.rangeType);
                    sendMsg(msg);
                }
            }
        }

        /// <summary>
        /// Same layout as sendMyRaceData2, but under a different type and preceded by the studio
        /// user's ID, which is also used for the member lookup.
        /// </summary>
        public void sendStudioRaceData2(long userID)
        {
            RaceUser user;

            if (JoinedRace != null)
            {
                user = JoinedRace.getMemberByID(userID);
                if (user != null)
                {
                    BinMsgIO msg = new BinMsgIO();
                    msg.initWriter();
                    msg.writeMessageType(66);
                    msg.writeInt64Value(userID);
                    msg.writeByteValue((byte)(user.isRunning ? 1 : 0));
                    msg.writeByteValue((byte)(user.average ? 1 : 0));
                    msg.writeIntValue(user.devTime);
                    msg.writeFloatValue((float)user.Distance);
                    msg.writeFloatValue((float)user.speed);
                    msg.writeShortValue((short)user.power);
                    msg.writeShortValue((short)user.energy);
                    msg.writeFloatValue((float)user.grade);
                    msg.writeShortValue((short)user.rpm);
                    msg.writeShortValue((short)user.pulse);
                    msg.writeByteValue((byte)user.gear);
                    msg.writeFloatValue((float)user.pulsePercent);
                    msg.writeDoubleValue(user.xpos);
                    msg.writeDoubleValue(user.ypos);
                    msg.writeByteValue((byte)(user.inShadow ? 1 : 0));
                    msg.writeShortValue((short)user.rangeType);
                    sendMsg(msg);
                }
            }

        }

        /// <summary>
        /// The rower layout replaces power, grade, rpm and gear with average and maximum power,
        /// strokes per minute, brake level and stroke count, and it sends no shadow flag.
        /// </summary>
        public void sendMyRaceDataRower()
        {
            RaceUser user;

            if (JoinedRace != null)
            {
                user = getMyRaceUser();
                if (user != null)
                {
                    BinMsgIO msg = new BinMsgIO();
                    msg.initWriter();
                    msg.writeMessageType(67);
                    msg.writeByteValue((byte)(user.isRunning ? 1 : 0));
                    msg.writeIntValue(user.devTime);
                    msg.writeFloatValue((float)user.Distance);
                    msg.writeFloatValue((float)user.speed);
                    msg.writeShortValue((short)user.avPower);
                    msg.writeShortValue((short)user.maxPower);
                    msg.writeShortValue((short)user.spm);
                    msg.writeByteValue((byte)user.brakeLevel);
                    msg.writeShortValue((short)user.strokes);
                    msg.writeShortValue((short)user.energy);
                    msg.writeShortValue((short)user.pulse);
                    msg.writeFloatValue((float)user.pulsePercent);
                    msg.writeDoubleValue(user.xpos);
                    msg.writeDoubleValue(user.ypos);
                    msg.writeShortValue((short)user.rangeType);
                    sendMsg(msg);
                }
            }
        }

        /// <summary>
        /// Rower layout for a studio user, with the user ID written first.
        /// </summary>
        public void sendStudioRaceDataRower(long userID)
        {
            RaceUser user;

            if (JoinedRace != null)
            {
                user = JoinedRace.getMemberByID(userID);
                if (user != null)
                {
                    BinMsgIO msg = new BinMsgIO();
                    msg.initWriter();
                    msg.writeMessageType(68);
                    msg.writeInt64Value(userID);
                    msg.writeByteValue((byte)(user.isRunning ? 1 : 0));
                    msg.writeIntValue(user.devTime);
                    msg.writeFloatValue((float)user.Distance);
                    msg.writeFloatValue((float)user.speed);
                    msg.writeShortValue((short)user.avPower);
                    msg.writeShortValue((short)user.maxPower);
                    msg.writeShortValue((short)user.spm);
                    msg.writeByteValue((byte)user.brakeLevel);
                    msg.writeShortValue((short)user.strokes);
                    msg.writeShortValue((short)user.energy);
                    msg.writeShortValue((short)user.pulse);
                    msg.writeFloatValue((float)user.pulsePercent);
                    msg.writeDoubleValue(user.xpos);
                    msg.writeDoubleValue(user.ypos);
                    msg.writeShortValue((short)user.rangeType);
                    sendMsg(msg);
                }
            }

        }

        /// <summary>
        /// Sent only while in a race. The parameterless overload passes -1.
        /// </summary>
        public void sendRaceFinished(long userID)
        {
            if (JoinedRace != null)
            {
                BinMsgIO msg = new BinMsgIO();
                msg.initWriter();
                msg.writeMessageType(23);   // CLIENT_RACE_FINISHED
                msg.writeInt64Value(userID);    // userID
                sendMsg(msg);
            }
        }

        public void sendRaceFinished()
        {
            sendRaceFinished(-1);
        }

        public void setCurrentServer(String server)
        {
            currentServer = server;
        }

        public long getMyID()
        {
            return singleLoginData.ID;
        }

        public String getMyUsername()
        {
            return singleLoginData.Username;
        }

        /// <summary>
        /// Matching ignores case through ToLower, and the main login is checked before the studio
        /// users. It returns -1 if no name matches. Until login has set a username,
        /// singleLoginData.Username is null and this throws.
        /// </summary>
        public long getLoginUserIDByUsername(String username)
        {
            long userID = -1;
            String un2 = username.ToLower();
            String un1 = singleLoginData.Username.ToLower();
            if (un2 == un1)
            {
                userID = singleLoginData.ID;
            }
            else
            {
                for (int i = 0; i < studioLoginData.Count; i++)
                {
                    un1 = studioLoginData[i].Username.ToLower();
                    if (un2 == un1)
                    {
                        userID = studioLoginData[i].ID;
                        break;
                    }
                }
            }
            return userID;
        }

        /// <summary>
        /// Searches only the studio users, not the main login, and returns an empty string when no
        /// ID matches.
        /// </summary>
        public string getUsernameByID(long id)
        {
            string username = "";
            for (int i = 0; i < studioLoginData.Count; i++)
            {
                if (studioLoginData[i].ID == id)
                {
                    username = studioLoginData[i].Username;
                    break;
                }
            }
            return username;
        }

        /// <summary>
        /// Checks only studio users. The main login ID is never counted.
        /// </summary>
        public bool hasStudioUser(long id)
        {
            bool idExists = false;
            for (int i = 0; i < studioLoginData.Count; i++)
            {
                if (studioLoginData[i].ID == id)
                {
                    idExists = true;
                    break;
                }
            }
            return idExists;
        }

        public void clearStudioLoginData()
        {
            studioLoginData.Clear();
        }

        public bool canGetRaceList()
        {
            return raceListFinished;
        }

        /// <summary>
        /// The count is read under the lock but may be stale once the lock is released, so indexing
        /// with it can still miss. getRace returns null in that case.
        /// </summary>
        public UInt32 getRaceCount()
        {
            UInt32 count;
            raceListMutex.AcquireReaderLock(Timeout.Infinite);
            count = (UInt32)raceList.Count;
            raceListMutex.ReleaseReaderLock();
            return count;
        }

        /// <summary>
        /// Because the index is unsigned, a negative value cannot occur. Any index at or beyond the
        /// count yields null.
        /// </summary>
        public Race getRace(UInt32 index)
        {
            Race race;
            raceListMutex.AcquireReaderLock(Timeout.Infinite);
            race = null;
            if (index < raceList.Count)
                race = raceList[(int)index];
            raceListMutex.ReleaseReaderLock();
            return race;
        }

        public Race getRaceByID(int raceID)
        {
            Race race;
            raceListMutex.AcquireReaderLock(Timeout.Infinite);
            race = null;
            for (int i = 0; i < raceList.Count; i++)
            {
                if (raceID == raceList[i].ID)
                {
                    race = raceList[i];
                    break;
                }
            }
            raceListMutex.ReleaseReaderLock();
            return race;
        }

        public bool isInRace()
        {
            bool b = JoinedRace != null;
            return b;
        }

        /// <summary>
        /// Takes the writer lock and removes the first race with a matching ID. An unknown ID
        /// leaves the list unchanged.
        /// </summary>
        public void deleteRace(int raceID)
        {
            raceListMutex.AcquireWriterLock(Timeout.Infinite);
            for (int i = 0; i < raceList.Count; i++)
            {
                if (raceID == raceList[i].ID)
                {
                    raceList.RemoveAt(i);
                    break;
                }
            }
            raceListMutex.ReleaseWriterLock();
        }

        public bool canGetUserList()
        {
            return userListFinished;
        }

        /// <summary>
        /// Returns null for an out-of-range index, checked under the reader lock.
        /// </summary>
        public RaceUser getUser(UInt32 index)
        {
            RaceUser user = null;
            userListMutex.AcquireReaderLock(Timeout.Infinite);
            if (index < userList.Count)
                user = userList[(int)index];
            userListMutex.ReleaseReaderLock();
            return user;
        }

        public RaceUser getUserByID(long userID)
        {
            RaceUser user;
            userListMutex.AcquireReaderLock(Timeout.Infinite);
            user = null;
            for (int i = 0; i < userList.Count; i++)
            {
                if (userList[i].id == userID)
                {
                    user = userList[i];
                    break;
                }
            }
            userListMutex.ReleaseReaderLock();
            return user;
        }

        /// <summary>
        /// Looks up the main user among the members of the joined race, or returns null outside a
        /// race.
        /// </summary>
        public RaceUser getMyRaceUser()
        {
            if (JoinedRace != null)
                return JoinedRace.getMemberByID(singleLoginData.ID);
            else
                return null;
        }

        public RaceUser getStudioRaceUser(long userID)
        {
            if (JoinedRace != null)
                return JoinedRace.getMemberByID(userID);
            else
                return null;
        }

        /// <summary>
        /// Removes the first user with a matching ID under the writer lock.
        /// </summary>
        internal void deleteUser(long userID)
        {
            userListMutex.AcquireWriterLock(Timeout.Infinite);
            for (int i = 0; i < userList.Count; i++)
            {
                if (userID == userList[i].id)
                {
                    userList.RemoveAt(i);
                    break;
                }
            }
            userListMutex.ReleaseWriterLock();
        }

        public UInt32 getUserCount()
        {
            UInt32 count;
            userListMutex.AcquireReaderLock(Timeout.Infinite);
            count = (UInt32)userList.Count;
            userListMutex.ReleaseReaderLock();
            return count;
        }

        public bool canGetGroupList()
        {
            return groupListFinished;
        }

        public UInt32 getGroupCount()
        {
            UInt32 count;
            groupListMutex.AcquireReaderLock(Timeout.Infinite);
            count = (UInt32)groupList.Count;
            groupListMutex.ReleaseReaderLock();
            return count;
        }

        public UserGroup getUserGroup(int index)
        {
            UserGroup g;

            groupListMutex.AcquireReaderLock(Timeout.Infinite);
            g = null;
            // The index is signed here, so negative values are also rejected and yield null.
            if ((index >= 0) && (index < groupList.Count))
                g = groupList[index];
            groupListMutex.ReleaseReaderLock();
            return g;
        }

        public UserGroup getUserGroupByID(long groupID)
        {
            UserGroup g;
            groupListMutex.AcquireReaderLock(Timeout.Infinite);
            g = null;
            for (int i = 0; i < groupList.Count; i++)
            {
                if (groupList[i].getGroupID() == groupID)
                {
                    g = groupList[i];
                    break;
                }
            }
            groupListMutex.ReleaseReaderLock();
            return g;
        }

        /// <summary>
        /// Every send in this class passes through here. The buffer is built and the message is
        /// disposed whether or not the socket is connected.
        /// </summary>
        internal void sendMsg(BinMsgIO msg)
        {
            byte[] Buf = null;
            int len = msg.getBuffer(out Buf, true);
            // While disconnected, the message is silently discarded and no error reaches the
            // caller.
            if (tcpClient.Connected)
                tcpClient.sendBuf(Buf, len);
            msg.Dispose();
        }

        /// <summary>
        /// Reads one race-data message in its fixed wire order. If no race is joined or the user is
        /// not a member, only the ID is read and no event is posted.
        /// </summary>
        public void updateRaceUserData(ClientMessage cmsg)
        {
            long userID;
            RaceUser user;
            BinMsgIO msg = cmsg.Message;
            // The user ID is read first, because it decides which member the rest of the fields
            // update.
            userID = msg.getInt64Value();       // userid
            if (JoinedRace != null)
            {
                user = JoinedRace.getMemberByID(userID);
                if (user != null)
                {
                    // Saves the running state from before this update. A time and distance sample
                    // is recorded only if the user was already running. For example, the message
                    // that switches isRunning from false to true adds no sample, and the next one
                    // does.
                    bool before = user.isRunning;
                    user.isRunning = msg.getBoolValue();
                    user.average = msg.getBoolValue();
                    user.raceLeaved = msg.getBoolValue();
                    user.finished = msg.getBoolValue();
                    user.devTime = msg.getIntValue();
                    user.Distance = msg.getDoubleValue();
                    user.speed = msg.getDoubleValue();
                    user.power = msg.getIntValue();
                    user.energy = msg.getIntValue();
                    user.grade = msg.getDoubleValue();
                    user.rpm = msg.getIntValue();
                    user.pulse = msg.getIntValue();
                    user.gear = msg.getIntValue();
                    user.pulsePercent = msg.getDoubleValue();
                    user.xpos = msg.getDoubleValue();
                    user.ypos = msg.getDoubleValue();
                    // These six doubles and one int are read and discarded, so that the reads
                    // after them line up with inShadow and the later fields.
                    msg.getDoubleValue();
                    msg.getDoubleValue();
                    msg.getDoubleValue();
                    msg.getDoubleValue();
                    msg.getDoubleValue();
                    msg.getDoubleValue();
                    msg.getIntValue();
                    user.inShadow = msg.getBoolValue();
                    user.serverDataAge = msg.getIntValue();
                    user.raceTimeMS = msg.getIntValue();
                    user.incomingTime = cmsg.Incoming;
                    RaceUserTimeDist timeDist;
                    if (before)
                    {
                        timeDist.distance = user.RecalculatedDistance;
                        timeDist.Time = DateTime.UtcNow;
                        user.timeDist.Add(timeDist);
                    }
                    // The event carries the same BinMsgIO that was just read, with the arrival
                    // time of the message.
                    ClientEventArgs ev = new ClientEventArgs(ClientMessageType.mtRaceData, msg, cmsg.Incoming);
                    postRunningRaceMessage(ev);
                }
            }
        }

        /// <summary>
        /// The shorter race-data layout has no average, power, rpm, pulse or gear fields. It shares
        /// the sampling rule and event path of updateRaceUserData.
        /// </summary>
        public void updateRaceUserData2(ClientMessage cmsg)
        {
            BinMsgIO msg = cmsg.Message;
            long userID = msg.getInt64Value();       // userid
            if (JoinedRace != null)
            {
                RaceUser user = JoinedRace.getMemberByID(userID);
                if (user != null)
                {
                    bool before = user.isRunning;
                    user.isRunning = msg.getBoolValue();
                    user.raceLeaved = msg.getBoolValue();
                    user.finished = msg.getBoolValue();
                    user.Distance = msg.getDoubleValue();
                    user.speed = msg.getDoubleValue();
                    user.xpos = msg.getDoubleValue();
                    user.ypos = msg.getDoubleValue();
                    // One int is read and discarded to reach inShadow.
                    msg.getIntValue();
                    user.inShadow = msg.getBoolValue();
                    user.serverDataAge = msg.getIntValue();
                    user.raceTimeMS = msg.getIntValue();
                    user.incomingTime = cmsg.Incoming;
                    RaceUserTimeDist timeDist;
                    if (before)
                    {
                        timeDist.distance = user.RecalculatedDistance;
                        timeDist.Time = DateTime.UtcNow;
                        user.timeDist.Add(timeDist);
                    }
                    ClientEventArgs ev = new ClientEventArgs(ClientMessageType.mtRaceData2, msg, cmsg.Incoming);
                    postRunningRaceMessage(ev);
                }
            }
        }

        /// <summary>
        /// The rower layout is the same as updateRaceUserData2 without the shadow flag.
        /// </summary>
        public void updateRaceUserDataRower(ClientMessage cmsg)
        {
            BinMsgIO msg = cmsg.Message;
            long userID = msg.getInt64Value();       // userid
            if (JoinedRace != null)
            {
                RaceUser user = JoinedRace.getMemberByID(userID);
                if (user != null)
                {
                    bool before = user.isRunning;
                    user.isRunning = msg.getBoolValue();
                    user.raceLeaved = msg.getBoolValue();
                    user.finished = msg.getBoolValue();
                    user.Distance = msg.getDoubleValue();
                    user.speed = msg.getDoubleValue();
                    user.xpos = msg.getDoubleValue();
                    user.ypos = msg.getDoubleValue();
                    // This discarded int keeps serverDataAge and raceTimeMS aligned.
                    msg.getIntValue();
                    user.serverDataAge = msg.getIntValue();
                    user.raceTimeMS = msg.getIntValue();
                    user.incomingTime = cmsg.Incoming;
                    RaceUserTimeDist timeDist;
                    if (before)
                    {
                        timeDist.distance = user.RecalculatedDistance;
                        timeDist.Time = DateTime.UtcNow;
                        user.timeDist.Add(timeDist);
                    }
                    ClientEventArgs ev = new ClientEventArgs(ClientMessageType.mtRaceDataRower, msg, cmsg.Incoming);
                    postRunningRaceMessage(ev);
                }
            }
        }

        /// <summary>
        /// Exposes the dispatcher created in the constructor, the same one the TCPClient uses.
        /// </summary>
        public MessageDispatcher getDispatcher()
        {
            return dispatcher;
        }
    }
}
