/*
 * Runs the client side of a UDP remote-control link through one shared instance that Initialize
 * creates and that wraps a UDPService listening on port 9008. Each outgoing command is a
 * BinMsgIOV4 that starts with a message type and this client's ID. Discovery goes to every
 * broadcast address; the other commands go to RemoteIP. Incoming datagrams reach
 * receivedUDPMessage, which switches on the message type to raise the matching event or to fill
 * the bindable properties that mirror the remote side's status, menu, cameras, gears and training
 * values. LoggedIn changes only on incoming login or logout replies or on the ping timeout in
 * timerCallback, and most commands are dropped while it is false.
 */
using System;
using System.Collections.Generic;
using PELLERIX.CommonPCL;
using PELLERIX.BinaryPCL;
using GARVATRO.Device;
using static GARVATRO.Device.Common;
using static GARVATRO.Database.Common;
using GARVATRO.OnlineClient;

namespace GARVATRO.DataModel
{
    public class RemoteControlClient : PropertyNotifyBase
    {
        /// <summary>
        /// Builds one discovery message and sends the same byte buffer to every broadcast address
        /// the platform reports, always on port 9007. Answers arrive as mtDiscovery messages in
        /// receivedUDPMessage and raise OnDiscovery.
        /// </summary>
        public void Discovery()
        {
            BinMsgIOV4 msg = new BinMsgIOV4();
            msg.initWriter();
            msg.writeMessageType((short)RemoteMessageTypes.mtDiscovery);
            msg.writeStringValue(myID);
            byte[] buff = null;

            // The message takes the service's cryptor so that getBuffer can encrypt the buffer.
            // Its last argument asks for encryption only when a cryptor exists, so with a null
            // cryptor the buffer goes out unencrypted.
            msg.Cryptor = srv.Cryptor;
            msg.getBuffer(out buff, true, srv.Cryptor != null);
            // The buffer has already been copied out by getBuffer, so the message object can be
            // released before the send loop. Only the byte array is reused for each address.
            msg.Dispose();

            // The buffer is sent to each broadcast address in turn. If the platform returns no
            // addresses, nothing is sent and no error is raised.
            foreach (IIPAddress ip in GARVATRODataModel.Platform.GetBroadcastIPAddresses())
            {
                srv.Send(GARVATRODataModel.Platform.CreateIPEndPoint(ip, 9007), buff);
            }
        }

        /// <summary>
        /// Sends a discovery message to a single known address on port 9007 instead of
        /// broadcasting. Here the message object itself goes to srv.Send, not a prebuilt buffer.
        /// </summary>
        public void Discovery(IIPAddress ip)
        {
            BinMsgIOV4 msg = new BinMsgIOV4();
            msg.initWriter();
            msg.writeMessageType((short)RemoteMessageTypes.mtDiscovery);
            msg.writeStringValue(myID);
            srv.Send(GARVATRODataModel.Platform.CreateIPEndPoint(ip, 9007), msg);
        }

        /// <summary>
        /// Asks the device at RemoteIP to accept this client. The message carries this client's ID,
        /// a readable device name and the OS value, in that order. The reply comes back as
        /// mtAccepted, mtReject or mtConnectError. Unlike the command methods, Connect is not gated
        /// on LoggedIn, because it runs before any login.
        /// </summary>
        public void Connect()
        {
            BinMsgIOV4 msg = new BinMsgIOV4();
            msg.initWriter();
            msg.writeMessageType((short)RemoteMessageTypes.mtConnect);
            msg.writeStringValue(MyID);
            string tName = GARVATRODataModel.Platform.GetDeviceName();
            // When the platform gives no device name, manufacturer and model are joined with a
            // space. For example, manufacturer "Acme" and model "X1" give "Acme X1".
            if (tName == null)
            {
                tName = GARVATRODataModel.Platform.GetDeviceManufacturer() + " " + GARVATRODataModel.Platform.GetDeviceModel();
            }

            msg.writeStringValue(tName);
            // The OS enum goes on the wire as its int value. Set the OS property before calling
            // Connect.
            msg.writeIntValue((int)os);
            srv.Send(remoteIP, msg);
        }

        /// <summary>
        /// Sends a login request to RemoteIP with this client's ID followed by a fixed int value.
        /// LoggedIn is not set here; it becomes true only when an mtLogin reply arrives, and an
        /// mtLoginError reply makes it false.
        /// </summary>
        public void Login()
        {
            BinMsgIOV4 msg = new BinMsgIOV4();
            msg.initWriter();
            msg.writeMessageType((short)RemoteMessageTypes.mtLogin);
            msg.writeStringValue(MyID);
            msg.writeIntValue(10409);
            srv.Send(remoteIP, msg);
        }

        /// <summary>
        /// Sends a logout request to RemoteIP. LoggedIn is not cleared here; the mtLogout or
        /// mtLogoutError reply clears it and raises OnLogout.
        /// </summary>
        public void Logout()
        {
            BinMsgIOV4 msg = new BinMsgIOV4();
            msg.initWriter();
            msg.writeMessageType((short)RemoteMessageTypes.mtLogout);
            msg.writeStringValue(MyID);
            srv.Send(remoteIP, msg);
        }

        /// <summary>
        /// Forwards a menu action to the remote side. The call is silently ignored while not logged
        /// in, as are UserAction, PanelCommand, Ping and SendChatMessage.
        /// </summary>
        public void ExecuteMenu(MenuItemTypes menuAction)
        {
            if (!LoggedIn)
                return;
            BinMsgIOV4 msg = new BinMsgIOV4();
            msg.initWriter();
            msg.writeMessageType((short)RemoteMessageTypes.mtExecuteMenu);
            msg.writeStringValue(MyID);
            // The menu action enum is written as a 64-bit value, while UserAction and PanelCommand
            // write their enums as 32-bit ints. The receiver has to read each one at the matching
            // width.
            msg.writeInt64Value((long)menuAction);
            srv.Send(remoteIP, msg);
        }

        public void UserAction(UserActions action)
        {
            if (!LoggedIn)
                return;
            BinMsgIOV4 msg = new BinMsgIOV4();
            msg.initWriter();
            msg.writeMessageType((short)RemoteMessageTypes.mtUserAction);
            msg.writeStringValue(MyID);
            msg.writeIntValue((int)action);
            srv.Send(remoteIP, msg);
        }

        /// <summary>
        /// Sends a panel button event. Callers send press=true when a button goes down and
        /// press=false when it comes up, so a full click takes two calls.
        /// </summary>
        public void PanelCommand(RemotePanelCommands cmd, bool press)
        {
            if (!LoggedIn)
                return;
            BinMsgIOV4 msg = new BinMsgIOV4();
            msg.initWriter();
            msg.writeMessageType((short)RemoteMessageTypes.mtPanelCommand);
            msg.writeStringValue(myID);
            msg.writeIntValue((int)cmd);
            msg.writeBoolValue(press);
            srv.Send(remoteIP, msg);
        }

        /// <summary>
        /// Keep-alive sent by timerCallback on each tick, and only while logged in. The remote
        /// side's mtPing replies refresh lastPing, and lastPing drives the 30-second timeout.
        /// </summary>
        private void Ping()
        {
            if (!LoggedIn)
                return;
            BinMsgIOV4 msg = new BinMsgIOV4();
            msg.initWriter();
            msg.writeMessageType((short)RemoteMessageTypes.mtPing);
            msg.writeStringValue(myID);
            srv.Send(remoteIP, msg);
        }

        /// <summary>
        /// Sends a chat line as type, sender ID, target type byte, 64-bit target ID and then the
        /// text. Incoming chat lines, including echoes flagged as sent by this client, arrive as
        /// mtChatMessage.
        /// </summary>
        public void SendChatMessage(byte targetType, long targetID, string message)
        {
            if (!LoggedIn)
                return;
            BinMsgIOV4 msg = new BinMsgIOV4();
            msg.initWriter();
            msg.writeMessageType((short)RemoteMessageTypes.mtChatMessage);
            msg.writeStringValue(myID);
            msg.writeByteValue(targetType);
            msg.writeInt64Value(targetID);
            msg.writeStringValue(message);
            srv.Send(remoteIP, msg);
        }

        /// <summary>
        /// UDP transport created in the constructor. Every send, the byte counters, the cryptor and
        /// the incoming-message callback go through it.
        /// </summary>
        private UDPService srv;

        /// <summary>
        /// The single instance. It stays null until Initialize runs, and Instance, GetInstance,
        /// Start and Stop all read it.
        /// </summary>
        private static RemoteControlClient instance;

        private string remoteID;
        private string myID;
        private string myChatUsername;
        private RemoteClientOS os;

        /// <summary>
        /// Written only through the LoggedIn property. Incoming login and logout messages and the
        /// ping timeout change it; nothing on the sending side does.
        /// </summary>
        private bool loggedIn;
        /// <summary>
        /// UTC time of the last mtLogin or mtPing received. timerCallback compares it with the
        /// current time to detect a silent remote side.
        /// </summary>
        private DateTime lastPing;

        /// <summary>
        /// Destination for every command except Discovery. Set it through RemoteIP, usually from
        /// the endpoint reported by OnDiscovery, before calling Connect.
        /// </summary>
        private IIPEndPoint remoteIP;
        private string remoteName;
        /// <summary>
        /// Private delegate fields behind the public events. receivedUDPMessage checks them for
        /// null and invokes them through Helper.CallDelegateOnMainThread.
        /// </summary>
        private DiscoveryEvent onDiscovery;
        private ConnectErrorEvent onConnectError;
        private AcceptEvent onAccept;
        private RejectEvent onReject;
        private LoginEvent onLogin;
        private LogoutEvent onLogout;
        private StatusEvent onStatus;
        private ChatEvent onChat;
        private StatusEvent onClearChats;

        /// <summary>
        /// The menu items from the last status message. It stays null until the first status
        /// arrives.
        /// </summary>
        private MenuItemTypes[] currentMenuItems;

        /// <summary>
        /// The explicit add and remove accessors store handlers in the private delegate fields, so
        /// receivedUDPMessage can test and pass those fields directly.
        /// </summary>
        public event DiscoveryEvent OnDiscovery
        {
            add { onDiscovery += value; }
            remove { onDiscovery -= value; }
        }

        public event ConnectErrorEvent OnConnectError
        {
            add { onConnectError += value; }
            remove { onConnectError -= value; }
        }

        public event AcceptEvent OnAccept
        {
            add { onAccept += value; }
            remove { onAccept -= value; }
        }

        public event RejectEvent OnReject
        {
            add { onReject += value; }
            remove { onReject -= value; }
        }

        public event LoginEvent OnLogin
        {
            add { onLogin += value; }
            remove { onLogin -= value; }
        }

        public event LogoutEvent OnLogout
        {
            add { onLogout += value; }
            remove { onLogout -= value; }
        }

        public event StatusEvent OnStatus
        {
            add { onStatus += value; }
            remove { onStatus -= value; }
        }

        public event ChatEvent OnChat
        {
            add { onChat += value; }
            remove { onChat -= value; }
        }

        public event StatusEvent OnClearChats
        {
            add { onClearChats += value; }
            remove { onClearChats -= value; }
        }

        /// <summary>
        /// Returns null until Initialize has been called once.
        /// </summary>
        public static RemoteControlClient Instance
        {
            get { return instance; }
        }

        public static RemoteControlClient GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Creates the instance on the first call only. Later calls, even with a different cryptor,
        /// keep the first instance and its cryptor.
        /// </summary>
        public static void Initialize(ICryptor cryptor)
        {
            if (instance == null)
            {
                instance = new RemoteControlClient(cryptor);
            }
        }

        /// <summary>
        /// Stops the UDP service of the existing instance. Before Initialize it does nothing.
        /// </summary>
        public static void Stop()
        {
            if (instance != null)
            {
                instance.srv.Stop();
            }
        }

        /// <summary>
        /// Starts the UDP service. Before Initialize it does nothing, so call Initialize first.
        /// </summary>
        public static void Start()
        {
            if (instance != null)
            {
                instance.srv.Start();
            }
        }

        /// <summary>
        /// Like most properties below, the setter raises OnPropertyChanged only when the value
        /// actually changes. Repeating a status message therefore produces no notifications for
        /// unchanged fields.
        /// </summary>
        public RemoteClientOS OS
        {
            get { return os; }
            set
            {
                if (os != value)
                {
                    os = value;
                    OnPropertyChanged("OS");
                }
            }
        }

        public string RemoteID
        {
            get { return remoteID; }
            set
            {
                if (remoteID != value)
                {
                    remoteID = value;
                    OnPropertyChanged("RemoteID");
                }
            }
        }

        public string MyID
        {
            get { return myID; }
            set
            {
                if (myID != value)
                {
                    myID = value;
                    OnPropertyChanged("MyID");
                }
            }
        }

        /// <summary>
        /// Public to read but private to write. Only this class flips it, from received messages or
        /// the ping timeout.
        /// </summary>
        public bool LoggedIn
        {
            get { return loggedIn; }
            private set
            {
                if (loggedIn != value)
                {
                    loggedIn = value;
                    OnPropertyChanged("LoggedIn");
                }
            }
        }

        public string RemoteName
        {
            get { return remoteName; }
            private set
            {
                if (remoteName != value)
                {
                    remoteName = value;
                    OnPropertyChanged("RemoteName");
                }
            }
        }

        public string MyChatUsername
        {
            get { return myChatUsername; }
            private set
            {
                if (myChatUsername != value)
                {
                    myChatUsername = value;
                    OnPropertyChanged("MyChatUsername");
                }
            }
        }

        private List<RaceUser> raceUsers = null;
        /// <summary>
        /// The setter always notifies without comparing values, because each mtRaceUsers message
        /// supplies a new list. mtClearChats sets it to null.
        /// </summary>
        public List<RaceUser> RaceUsers
        {
            get { return raceUsers; }
            private set
            {
                raceUsers = value;
                OnPropertyChanged("RaceUsers");
            }
        }

        private bool hasTeam = false;

        public bool HasTeam
        {
            get { return hasTeam; }
            private set
            {
                if (hasTeam != value)
                {
                    hasTeam = value;
                    OnPropertyChanged("HasTeam");
                }
            }
        }

        public IIPEndPoint RemoteIP
        {
            get { return remoteIP; }
            set
            {
                if (remoteIP != value)
                {
                    remoteIP = value;
                    OnPropertyChanged("RemoteIP");
                }
            }
        }

        /// <summary>
        /// Changes are detected element by element, so an equal but new array from a repeated
        /// status message does not notify. For example, old [A,B] and new [A,C] differ at index 1
        /// and notify, while old [A,B] and new [A,B] do not.
        /// </summary>
        public MenuItemTypes[] CurrentMenuItems
        {
            get { return currentMenuItems; }
            private set 
            {
                // The first assignment, made while nothing is stored yet, always counts as a
                // change.
                bool changed = currentMenuItems == null;

                if (currentMenuItems != null)
                {
                    // A different length is a change without comparing items. Equal lengths are
                    // compared position by position, and the loop stops at the first difference.
                    if (currentMenuItems.Length != value.Length)
                        changed = true;
                    else
                    {
                        for (int i = 0; i < currentMenuItems.Length; i++)
                        {
                            if (currentMenuItems[i] != value[i])
                            {
                                changed = true;
                                break;
                            }
                        }
                    }
                }
                // The array is replaced only on change, so an unchanged status keeps the existing
                // array instance.
                if (changed)
                {
                    currentMenuItems = value;
                    OnPropertyChanged("CurrentMenuItems");
                }
            }
        }

        private bool onlineModus;

        public bool OnlineModus
        {
            get { return onlineModus; }
            private set
            {
                if (onlineModus != value)
                {
                    onlineModus = value;
                    OnPropertyChanged("OnlineModus");
                }
            }
        }

        private bool studioModus;

        public bool StudioModus
        {
            get { return studioModus; }
            private set
            {
                if (studioModus != value)
                {
                    studioModus = value;
                    OnPropertyChanged("StudioModus");
                }
            }
        }

        private string deviceName;

        public string DeviceName
        {
            get { return deviceName; }
            private set
            {
                if (deviceName != value)
                {
                    deviceName = value;
                    OnPropertyChanged("DeviceName");
                }
            }
        }

        private string userName;

        public string UserName
        {
            get { return userName; }
            private set
            {
                if (userName != value)
                {
                    userName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }

        private bool viewIsInTraining;

        public bool ViewIsInTraining
        {
            get { return viewIsInTraining; }
            private set
            {
                if (viewIsInTraining != value)
                {
                    viewIsInTraining = value;
                    OnPropertyChanged("ViewIsInTraining");
                }
            }
        }

        private bool inTraining;

        public bool InTraining
        {
            get { return inTraining; }
            private set
            {
                if (inTraining != value)
                {
                    inTraining = value;
                    OnPropertyChanged("InTraining");
                }
            }
        }

        private int graphViewScale;

        public int GraphViewScale
        {
            get { return graphViewScale; }
            private set
            {
                if (graphViewScale != value)
                {
                    graphViewScale = value;
                    OnPropertyChanged("GraphViewScale");
                }
            }
        }

        private int maxGraphViewScale;

        public int MaxGraphViewScale
        {
            get { return maxGraphViewScale; }
            private set
            {
                if (maxGraphViewScale != value)
                {
                    maxGraphViewScale = value;
                    OnPropertyChanged("MaxGraphViewScale");
                }
            }
        }

        /// <summary>
        /// Starts as true, so the value reads as time based until a status message sets it.
        /// </summary>
        private bool courseIsTimeBased = true;

        public bool CourseIsTimeBased
        {
            get { return courseIsTimeBased; }
            private set
            {
                if (courseIsTimeBased != value)
                {
                    courseIsTimeBased = value;
                    OnPropertyChanged("CourseIsTimeBased");
                }
            }
        }


        private bool canChangeCamera;

        public bool CanChangeCamera
        {
            get { return canChangeCamera; }
            private set
            {
                if (canChangeCamera != value)
                {
                    canChangeCamera = value;
                    OnPropertyChanged("CanChangeCamera");
                }
            }
        }

        private int currentCamera;

        /// <summary>
        /// The setter also notifies CameraName, because that name is looked up from this index.
        /// </summary>
        public int CurrentCamera
        {
            get { return currentCamera; }
            private set
            {
                if (currentCamera != value)
                {
                    currentCamera = value;
                    OnPropertyChanged("CurrentCamera");
                    OnPropertyChanged("CameraName");
                }
            }
        }

        /// <summary>
        /// Looks up the name of the current camera in Cameras. It returns an empty string when no
        /// camera list has arrived or when the index is not a key. For example, with
        /// {0:"Front",1:"Rear"} and CurrentCamera 2 it returns "".
        /// </summary>
        public string CameraName
        {
            get
            {
                if ((cameras != null) && (cameras.ContainsKey(CurrentCamera)))
                {
                    return cameras[CurrentCamera];
                }
                return "";
            }
        }


        private Dictionary<int, string> cameras = null;

        /// <summary>
        /// Always notifies, because each status message builds a new dictionary. Status handling
        /// assigns it before CurrentCamera so that the CameraName notification sees the new names.
        /// </summary>
        public Dictionary<int, string> Cameras
        {
            get { return cameras; }
            private set
            {
                cameras = value;
                OnPropertyChanged("Cameras");
            }
        }

        private bool canSetGear;

        public bool CanSetGear
        {
            get { return canSetGear; }
            private set
            {
                if (canSetGear != value)
                {
                    canSetGear = value;
                    OnPropertyChanged("CanSetGear");
                }
            }
        }

        private int minGear;

        public int MinGear
        {
            get { return minGear; }
            private set
            {
                if (minGear != value)
                {
                    minGear = value;
                    OnPropertyChanged("MinGear");
                }
            }
        }

        private int maxGear;

        public int MaxGear
        {
            get { return maxGear; }
            private set
            {
                if (maxGear != value)
                {
                    maxGear = value;
                    OnPropertyChanged("MaxGear");
                }
            }
        }

        private int curGear;

        /// <summary>
        /// Front and back gears are derived from this combined value, so one change also notifies
        /// CurFrontGear and CurBackGear.
        /// </summary>
        public int CurGear
        {
            get { return curGear; }
            private set
            {
                if (curGear != value)
                {
                    curGear = value;
                    OnPropertyChanged("CurGear");
                    OnPropertyChanged("CurFrontGear");
                    OnPropertyChanged("CurBackGear");
                }
            }
        }

        /// <summary>
        /// Not stored. Each read computes it from curGear through DeviceErgoMeter, as CurBackGear
        /// does.
        /// </summary>
        public int CurFrontGear
        {
            get { return DeviceErgoMeter.GetFrontGear(curGear); }
        }

        public int CurBackGear
        {
            get { return DeviceErgoMeter.GetBackGear(curGear); }
        }

        private bool hasGearPanels;

        public bool HasGearPanels
        {
            get { return hasGearPanels; }
            private set
            {
                if (hasGearPanels != value)
                {
                    hasGearPanels = value;
                    OnPropertyChanged("HasGearPanels");
                }
            }
        }

        private bool canSetAutoGear;

        public bool CanSetAutoGear
        {
            get { return canSetAutoGear; }
            private set
            {
                if (canSetAutoGear != value)
                {
                    canSetAutoGear = value;
                    OnPropertyChanged("CanSetAutoGear");
                }
            }
        }

        private int minAutoGear;

        public int MinAutoGear
        {
            get { return minAutoGear; }
            private set
            {
                if (minAutoGear != value)
                {
                    minAutoGear = value;
                    OnPropertyChanged("MinAutoGear");
                }
            }
        }

        private int maxAutoGear;

        public int MaxAutoGear
        {
            get { return maxAutoGear; }
            private set
            {
                if (maxAutoGear != value)
                {
                    maxAutoGear = value;
                    OnPropertyChanged("MaxAutoGear");
                }
            }
        }

        private int curAutoGear;

        public int CurAutoGear
        {
            get { return curAutoGear; }
            private set
            {
                if (curAutoGear != value)
                {
                    curAutoGear = value;
                    OnPropertyChanged("CurAutoGear");
                }
            }
        }

        private bool canSetBrakeLevel;

        public bool CanSetBrakeLevel
        {
            get { return canSetBrakeLevel; }
            private set
            {
                if (canSetBrakeLevel != value)
                {
                    canSetBrakeLevel = value;
                    OnPropertyChanged("CanSetBrakeLevel");
                }
            }
        }

        private int minBrakeLevel;

        public int MinBrakeLevel
        {
            get { return minBrakeLevel; }
            private set
            {
                if (minBrakeLevel != value)
                {
                    minBrakeLevel = value;
                    OnPropertyChanged("MinBrakeLevel");
                }
            }
        }

        private int maxBrakeLevel;

        public int MaxBrakeLevel
        {
            get { return maxBrakeLevel; }
            private set
            {
                if (maxBrakeLevel != value)
                {
                    maxBrakeLevel = value;
                    OnPropertyChanged("MaxBrakeLevel");
                }
            }
        }

        private int curBrakeLevel;
        public int CurBrakeLevel
        {
            get { return curBrakeLevel; }
            private set
            {
                if (curBrakeLevel != value)
                {
                    curBrakeLevel = value;
                    OnPropertyChanged("CurBrakeLevel");
                }
            }
        }

        private bool canSetSpeed;

        public bool CanSetSpeed
        {
            get { return canSetSpeed; }
            private set
            {
                if (canSetSpeed != value)
                {
                    canSetSpeed = value;
                    OnPropertyChanged("CanSetSpeed");
                }
            }
        }

        private double minSpeed;

        public double MinSpeed
        {
            get { return minSpeed; }
            private set
            {
                if (minSpeed != value)
                {
                    minSpeed = value;
                    OnPropertyChanged("MinSpeed");
                }
            }
        }

        private double maxSpeed;

        public double MaxSpeed
        {
            get { return maxSpeed; }
            private set
            {
                if (maxSpeed != value)
                {
                    maxSpeed = value;
                    OnPropertyChanged("MaxSpeed");
                }
            }
        }

        private double curSpeed;

        public double CurSpeed
        {
            get { return curSpeed; }
            private set
            {
                if (curSpeed != value)
                {
                    curSpeed = value;
                    OnPropertyChanged("CurSpeed");
                }
            }
        }

        private bool canChangeProgramValue1;

        public bool CanChangeProgramValue1
        {
            get { return canChangeProgramValue1; }
            private set
            {
                if (canChangeProgramValue1 != value)
                {
                    canChangeProgramValue1 = value;
                    OnPropertyChanged("CanChangeProgramValue1");
                }
            }
        }

        private ValueKey programValueKey1;

        public ValueKey ProgramValueKey1
        {
            get { return programValueKey1; }
            private set
            {
                if (programValueKey1 != value)
                {
                    programValueKey1 = value;
                    OnPropertyChanged("ProgramValueKey1");
                }
            }
        }

        private bool canChangeProgramValue2;

        public bool CanChangeProgramValue2
        {
            get { return canChangeProgramValue2; }
            private set
            {
                if (canChangeProgramValue2 != value)
                {
                    canChangeProgramValue2 = value;
                    OnPropertyChanged("CanChangeProgramValue2");
                }
            }
        }

        private ValueKey programValueKey2;

        public ValueKey ProgramValueKey2
        {
            get { return programValueKey2; }
            private set
            {
                if (programValueKey2 != value)
                {
                    programValueKey2 = value;
                    OnPropertyChanged("ProgramValueKey2");
                }
            }
        }

        private KeySymbols symbolLeft;

        public KeySymbols SymbolLeft
        {
            get { return symbolLeft; }
            private set
            {
                if (symbolLeft != value)
                {
                    symbolLeft = value;
                    OnPropertyChanged("SymbolLeft");
                }
            }
        }

        private KeySymbols symbolRight;

        public KeySymbols SymbolRight
        {
            get { return symbolRight; }
            private set
            {
                if (symbolRight != value)
                {
                    symbolRight = value;
                    OnPropertyChanged("SymbolRight");
                }
            }
        }

        private KeySymbols symbolUp;

        public KeySymbols SymbolUp
        {
            get { return symbolUp; }
            private set
            {
                if (symbolUp != value)
                {
                    symbolUp = value;
                    OnPropertyChanged("SymbolUp");
                }
            }
        }

        private KeySymbols symbolDown;

        public KeySymbols SymbolDown
        {
            get { return symbolDown; }
            private set
            {
                if (symbolDown != value)
                {
                    symbolDown = value;
                    OnPropertyChanged("SymbolDown");
                }
            }
        }

        private bool minusActive;

        public bool MinusActive
        {
            get { return minusActive; }
            private set
            {
                if (minusActive != value)
                {
                    minusActive = value;
                    OnPropertyChanged("MinusActive");
                }
            }
        }

        private bool plusActive;

        public bool PlusActive
        {
            get { return plusActive; }
            private set
            {
                if (plusActive != value)
                {
                    plusActive = value;
                    OnPropertyChanged("PlusActive");
                }
            }
        }

        private PanelType devicePanelType;

        public PanelType DevicePanelType
        {
            get { return devicePanelType; }
            private set
            {
                if (devicePanelType != value)
                {
                    devicePanelType = value;
                    OnPropertyChanged("DevicePanelType");
                }
            }
        }

        /// <summary>
        /// Filled in place by mtTrainingValues and exposed without a setter, so the list reference
        /// never changes. This class only adds entries; when a later message carries fewer values,
        /// the extra entries from earlier messages stay in the list unchanged.
        /// </summary>
        private List<RemoteTrainingValue> trainingValues = new List<RemoteTrainingValue>();

        public List<RemoteTrainingValue> TrainingValues
        {
            get { return trainingValues; }
        }

        /// <summary>
        /// Linear search that returns the first entry with the key. It returns null when that key
        /// has not been received yet, and only the first entry counts if a key appears twice.
        /// </summary>
        public RemoteTrainingValue GetValue(ValueKey key)
        {
            foreach (RemoteTrainingValue val in trainingValues)
            {
                if (val.Key == key)
                    return val;
            }
            return null;
        }

        /// <summary>
        /// Re-sorts the list by Order when any entry's Order differs from its index, then notifies
        /// TrainingValues once. An already ordered list causes no notification.
        /// </summary>
        private void CheckValueOrder()
        {
            bool correctOrder = true;
            for (int i = 0; i < trainingValues.Count; i++)
            {
                if (trainingValues[i].Order != i)
                {
                    correctOrder = false;
                    break;
                }
            }
            if (!correctOrder)
            {
                trainingValues.Sort(delegate(RemoteTrainingValue a, RemoteTrainingValue b)
                    {
                        // Ascending by Order. For example, orders 2 and 0 give 2, so the entry
                        // with order 2 sorts after the one with order 0.
                        return a.Order - b.Order;
                    });
                OnPropertyChanged("TrainingValues");
            }
        }

        /// <summary>
        /// Each of these shortcut properties wraps GetValue for one key and returns null until that
        /// key has arrived in a training values message.
        /// </summary>
        public RemoteTrainingValue NameValue
        {
            get { return GetValue(ValueKey.vkName); }
        }

        public RemoteTrainingValue TimeValue
        {
            get { return GetValue(ValueKey.vkTime); }
        }

        public RemoteTrainingValue DistanceValue
        {
            get { return GetValue(ValueKey.vkDistance); }
        }

        public RemoteTrainingValue PowerValue
        {
            get { return GetValue(ValueKey.vkPower); }
        }

        public RemoteTrainingValue EnergyValue
        {
            get { return GetValue(ValueKey.vkEnergy); }
        }

        public RemoteTrainingValue RPMValue
        {
            get { return GetValue(ValueKey.vkRPM); }
        }

        public RemoteTrainingValue PulseValue
        {
            get { return GetValue(ValueKey.vkPulse); }
        }

        public RemoteTrainingValue PitchValue
        {
            get { return GetValue(ValueKey.vkPitch); }
        }

        public RemoteTrainingValue GearValue
        {
            get { return GetValue(ValueKey.vkGear); }
        }

        public RemoteTrainingValue StrokesValue
        {
            get { return GetValue(ValueKey.vkStrokes); }
        }

        public RemoteTrainingValue AvPowerValue
        {
            get { return GetValue(ValueKey.vkAvPower); }
        }

        public RemoteTrainingValue MaxPowerValue
        {
            get { return GetValue(ValueKey.vkMaxPower); }
        }

        public RemoteTrainingValue PulsePercentValue
        {
            get { return GetValue(ValueKey.vkPulsePercent); }
        }

        public RemoteTrainingValue PlacementValue
        {
            get { return GetValue(ValueKey.vkPlacement); }
        }

        public RemoteTrainingValue AutoGearPowerValue
        {
            get { return GetValue(ValueKey.vkAutoGearPower); }
        }

        public RemoteTrainingValue HeightValue
        {
            get { return GetValue(ValueKey.vkHeight); }
        }

        public RemoteTrainingValue CurrentTimeValue
        {
            get { return GetValue(ValueKey.vkCurrentTime); }
        }

        public RemoteTrainingValue CurrentPowerValue
        {
            get { return GetValue(ValueKey.vkCurrentPower); }
        }

        public RemoteTrainingValue HeightUpValue
        {
            get { return GetValue(ValueKey.vkHeightUp); }
        }

        public RemoteTrainingValue CurrentSpeedValue
        {
            get { return GetValue(ValueKey.vkCurrentSpeed); }
        }

        public RemoteTrainingValue CurrentPitchValue
        {
            get { return GetValue(ValueKey.vkCurrentPitch); }
        }

        public RemoteTrainingValue StrokesPerMinuteValue
        {
            get { return GetValue(ValueKey.vkStrokesPerMinute); }
        }

        public RemoteTrainingValue BrakeLevelValue
        {
            get { return GetValue(ValueKey.vkBrakeLevel); }
        }

        public RemoteTrainingValue RLVSpeedValue
        {
            get { return GetValue(ValueKey.vkRLVSpeed); }
        }

        /// <summary>
        /// Passes through the service's counter. timerCallback raises change notifications for it
        /// and SentBytes on every tick so bound views refresh.
        /// </summary>
        public long RecievedBytes
        {
            get { return srv.RecievedBytes; }
        }

        public long SentBytes
        {
            get { return srv.SentBytes; }
        }

        /// <summary>
        /// Raises notifications for the panel symbols and the plus/minus state without changing
        /// them, which makes bound views re-read the current values.
        /// </summary>
        public void UpdatePanel()
        {
            OnPropertyChanged("SymbolLeft");
            OnPropertyChanged("SymbolRight");
            OnPropertyChanged("SymbolUp");
            OnPropertyChanged("SymbolDown");
            OnPropertyChanged("MinusActive");
            OnPropertyChanged("PlusActive");
        }

        private RemoteControlClient(ICryptor cryptor)
        {
            // Binds the local UDP service to port 9008 with the given cryptor. Its incoming
            // messages are routed to receivedUDPMessage.
            srv = new UDPService(9008, cryptor);
            srv.OnRecievedMessage += new RecievedUDPMessage(receivedUDPMessage);
            // A platform timer drives timerCallback for pings, the login timeout and receive
            // checks. The timer is created together with the instance, so it exists before Start
            // is called.
            timer = GARVATRODataModel.Platform.CreateTimer(new TimerCallback(timerCallback), null, 10000, 10000);
        }

        private ITimer timer;

        /// <summary>
        /// Periodic housekeeping. It sends a ping when logged in, ends the session after more than
        /// 30 seconds without a ping or login reply, checks the receiver, and refreshes the byte
        /// counters.
        /// </summary>
        private void timerCallback(object state)
        {
            // Ping returns at once when not logged in, so the timer sends nothing before login.
            Ping();
            if (LoggedIn)
            {
                // For example, if the last ping arrived 31 seconds ago, TotalSeconds is 31, which
                // is more than 30. LoggedIn becomes false and OnLogout fires for remoteIP with
                // false, which separates a timeout from a confirmed logout.
                TimeSpan ts = DateTime.UtcNow - lastPing;
                if (ts.TotalSeconds > 30)
                {
                    LoggedIn = false;
                    Helper.CallDelegateOnMainThread(onLogout, remoteIP, false);
                }
            }
            // Runs on every tick, whether or not the client is logged in.
            srv.CheckRecieving();
            OnPropertyChanged("RecievedBytes");
            OnPropertyChanged("SentBytes");
        }

        /// <summary>
        /// Decodes one incoming datagram. Fields must be read in exactly the order the sender wrote
        /// them, because each get call advances through the message. Any exception, such as a
        /// negative menu count or a short message, is caught and traced. Properties assigned before
        /// the failure keep their new values, and the rest of that message is dropped.
        /// </summary>
        private void receivedUDPMessage(UDPService sender, IIPEndPoint endpoint, BinMsgIOV4 msg)
        {
            try
            {
                // Moves the read position back to the start before reading the type.
                msg.reset();
                RemoteMessageTypes mt = (RemoteMessageTypes)msg.getMessageType();

                switch (mt)
                {
                    // A discovery answer carries the device ID and the device name.
                    case RemoteMessageTypes.mtDiscovery:
                        string devID = msg.getStringValue();
                        string devName = msg.getStringValue();
                        // Without a name, the sender's displayable IP is shown instead.
                        if (devName == null)
                            devName = endpoint.Address.DisplayIP;
                        if (onDiscovery != null)
                        {
                            Helper.CallDelegateOnMainThread(onDiscovery, endpoint, devID, devName);
                        }
                        break;
                    case RemoteMessageTypes.mtConnectError:
                        string msgErr = msg.getStringValue();
                        if (onConnectError != null)
                        {
                            Helper.CallDelegateOnMainThread(onConnectError, endpoint, msgErr);
                        }
                        break;
                    case RemoteMessageTypes.mtAccepted:
                        string msgID = msg.getStringValue();
                        if (onAccept != null)
                        {
                            Helper.CallDelegateOnMainThread(onAccept, endpoint, msgID);
                        }
                        break;
                    case RemoteMessageTypes.mtReject:
                        msgID = msg.getStringValue();
                        if (onReject != null)
                        {
                            Helper.CallDelegateOnMainThread(onReject, endpoint, msgID);
                        }
                        break;
                    // A successful login reply also resets lastPing, so the 30-second timeout
                    // window starts from the moment of login.
                    case RemoteMessageTypes.mtLogin:
                        LoggedIn = true;
                        lastPing = DateTime.UtcNow;
                        if (onLogin != null)
                        {
                            Helper.CallDelegateOnMainThread(onLogin, endpoint, true);
                        }
                        break;
                    case RemoteMessageTypes.mtLoginError:
                        LoggedIn = false;
                        if (onLogin != null)
                        {
                            Helper.CallDelegateOnMainThread(onLogin, endpoint, false);
                        }
                        break;
                    case RemoteMessageTypes.mtLogout:
                        LoggedIn = false;
                        if (onLogout != null)
                        {
                            Helper.CallDelegateOnMainThread(onLogout, endpoint, true);
                        }
                        break;
                    // Both the logout reply and the logout error clear LoggedIn. The flag passed
                    // to OnLogout (true for mtLogout, false for mtLogoutError) is the only way to
                    // tell them apart.
                    case RemoteMessageTypes.mtLogoutError:
                        LoggedIn = false;
                        if (onLogout != null)
                        {
                            Helper.CallDelegateOnMainThread(onLogout, endpoint, false);
                        }
                        break;
                    // A status message is a fixed sequence of fields: modes, names and training
                    // flags, a counted menu list, graph scale, a counted camera table, gear, auto
                    // gear, brake and speed ranges, two program value slots, four key symbols, the
                    // plus and minus state, the panel type and the course type. Two optional
                    // fields may follow at the end.
                    case RemoteMessageTypes.mtStatus:
                        OnlineModus = msg.getBoolValue();
                        StudioModus = msg.getBoolValue();
                        DeviceName = msg.getStringValue();
                        UserName = msg.getStringValue();
                        ViewIsInTraining = msg.getBoolValue();
                        InTraining = msg.getBoolValue();
                        // A negative count aborts the whole status update through the exception
                        // handler. A count of zero yields an empty menu array.
                        int cnt = msg.getIntValue();
                        if (cnt < 0)
                            throw new InvalidOperationException("Invalid menu item count: " + cnt);
                        List<MenuItemTypes> mnus = new List<MenuItemTypes>();
                        for (int i = 0; i < cnt; i++)
                        {
                            mnus.Add((MenuItemTypes)(msg.getIntValue()));
                        }
                        // An array with the same items as before keeps the old array and raises no
                        // notification, as CurrentMenuItems compares item by item.
                        CurrentMenuItems = mnus.ToArray();
                        GraphViewScale = msg.getIntValue();
                        MaxGraphViewScale = msg.getIntValue();

                        CanChangeCamera = msg.getBoolValue();
                        int curC = msg.getIntValue();
                        int countC = msg.getIntValue();
                        Dictionary<int, string> camDics = new Dictionary<int, string>();
                        // A repeated camera key overwrites the earlier name, so the last name sent
                        // for an index wins. A non-positive count leaves the dictionary empty.
                        for (int i = 0; i < countC; i++)
                        {
                            int key = msg.getIntValue();
                            string val = msg.getStringValue();
                            camDics[key] = val;
                        }
                        // Cameras is assigned before CurrentCamera so that the CameraName
                        // notification raised by CurrentCamera resolves against the new table.
                        Cameras = camDics;
                        CurrentCamera = curC;

                        CanSetGear = msg.getBoolValue();
                        MinGear = msg.getIntValue();
                        MaxGear = msg.getIntValue();
                        // The gear arrives as one combined int. CurFrontGear and CurBackGear split
                        // it through DeviceErgoMeter.
                        CurGear = msg.getIntValue();
                        HasGearPanels = msg.getBoolValue();

                        CanSetAutoGear = msg.getBoolValue();
                        MinAutoGear = msg.getIntValue();
                        MaxAutoGear = msg.getIntValue();
                        CurAutoGear = msg.getIntValue();

                        CanSetBrakeLevel = msg.getBoolValue();
                        MinBrakeLevel = msg.getIntValue();
                        MaxBrakeLevel = msg.getIntValue();
                        CurBrakeLevel = msg.getIntValue();

                        CanSetSpeed = msg.getBoolValue();
                        MinSpeed = msg.getDoubleValue();
                        MaxSpeed = msg.getDoubleValue();
                        CurSpeed = msg.getDoubleValue();

                        CanChangeProgramValue1 = msg.getBoolValue();
                        ProgramValueKey1 = (ValueKey)msg.getIntValue();
                        CanChangeProgramValue2 = msg.getBoolValue();
                        ProgramValueKey2 = (ValueKey)msg.getIntValue();

                        SymbolLeft = (KeySymbols)msg.getIntValue();
                        SymbolRight = (KeySymbols)msg.getIntValue();
                        SymbolUp = (KeySymbols)msg.getIntValue();
                        SymbolDown = (KeySymbols)msg.getIntValue();

                        MinusActive = msg.getBoolValue();
                        PlusActive = msg.getBoolValue();

                        DevicePanelType = (PanelType)msg.getIntValue();

                        CourseIsTimeBased = msg.getBoolValue();
                        // The chat username and team flag are optional trailing fields. When the
                        // message ends after the course flag, both keep their earlier values.
                        if (!msg.eof())
                        {
                            MyChatUsername = msg.getStringValue();
                            HasTeam = msg.getBoolValue();
                        }

                        if (onStatus != null)
                        {
                            Helper.CallDelegateOnMainThread(onStatus, endpoint);
                        }

                        break;
                    // A ping reply only refreshes lastPing. It raises no event and does not change
                    // LoggedIn.
                    case RemoteMessageTypes.mtPing:
                        lastPing = DateTime.UtcNow;
                        break;
                    // Chat lines carry a flag that marks lines this client sent itself, followed
                    // by target type, target ID, username and text. All six values are passed to
                    // OnChat.
                    case RemoteMessageTypes.mtChatMessage:
                        bool sndByMe = msg.getBoolValue();
                        byte targetType = msg.getByteValue();
                        long targetID = msg.getInt64Value();
                        string uName = msg.getStringValue();
                        string chatMsg = msg.getStringValue();
                        if (onChat != null)
                        {
                            Helper.CallDelegateOnMainThread(onChat, endpoint, sndByMe, targetType, targetID, uName, chatMsg);
                        }
                        break;
                    // Rebuilds the full race user list from a count followed by ID and username
                    // pairs. A non-positive count gives an empty list rather than null.
                    case RemoteMessageTypes.mtRaceUsers:
                        int usrCnt = msg.getIntValue();
                        List<RaceUser> tusers = new List<RaceUser>();
                        for (int i = 0; i < usrCnt; i++)
                        {
                            RaceUser tu = new RaceUser();
                            tu.id = msg.getInt64Value();
                            tu.Username = msg.getStringValue();
                            tusers.Add(tu);
                        }
                        RaceUsers = tusers;
                        break;
                    // Clears the race user list to null before raising OnClearChats.
                    case RemoteMessageTypes.mtClearChats:
                        RaceUsers = null;
                        if (onClearChats != null)
                            Helper.CallDelegateOnMainThread(onClearChats, endpoint);
                        break;
                    // Each value is a nested message that starts with its key. Entries are updated
                    // in place by position, so entry i always holds the i-th value of the latest
                    // message.
                    case RemoteMessageTypes.mtTrainingValues:
                        int cntVal = msg.getIntValue();
                        for (int i = 0; i < cntVal; i++)
                        {
                            // The nested message is reset so its own fields are read from the
                            // start, and it is disposed at the end of each pass.
                            BinMsgIOV4 vMsg = msg.getBinMsgIOValue();
                            vMsg.reset();
                            ValueKey key = (ValueKey)vMsg.getIntValue();

                            RemoteTrainingValue val = null;
                            // The list grows by at most one entry per pass, so index i is always
                            // valid on the next line. For example, with 2 stored entries and 4
                            // incoming values, passes 0 and 1 reuse entries, and passes 2 and 3
                            // each append one.
                            if (i >= trainingValues.Count)
                            {
                                val = new RemoteTrainingValue();
                                TrainingValues.Add(val);
                            }
                            val = trainingValues[i];

                            val.Key = key;
                            val.Caption = vMsg.getStringValue();
                            // The three current-value keys are hidden, and no Visible flag is read
                            // for them. For these keys StartValue is read right after Caption; for
                            // all other keys the visibility flag is read first.
                            if ((key == ValueKey.vkCurrentPitch)
                                || (key == ValueKey.vkCurrentPower)
                                || (key == ValueKey.vkCurrentSpeed)
                                )
                                val.Visible = false;
                            else
                                val.Visible = vMsg.getBoolValue();
                            val.StartValue = vMsg.getStringValue();
                            val.Value = vMsg.getStringValue();
                            val.Average = vMsg.getStringValue();
                            val.DoubleValue = vMsg.getDoubleValue();
                            val.DoubleValue2 = vMsg.getDoubleValue();
                            val.Automatic = vMsg.getBoolValue();
                            val.HasGearView = vMsg.getBoolValue();
                            val.BackgroundWarning = vMsg.getIntValue();
                            val.OverMaxLimit = vMsg.getBoolValue();
                            val.UnderMinLimit = vMsg.getBoolValue();
                            // Order is set to the position in this message, so after an update the
                            // list already satisfies the check in CheckValueOrder.
                            val.Order = i;
                            vMsg.Dispose();
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // Errors are only traced with message and stack trace. The caller never sees them,
                // and no event signals a bad datagram.
                GARVATRODataModel.Platform.TraceWriteLine("RemoteControlClient::receivedUDPMessage: " + e.Message);
                GARVATRODataModel.Platform.TraceWriteLine(e.StackTrace);
            }
        }
    }
}
