/*
 * Holds the single application model that views bind to, and is created by initializeDataModel,
 * which assigns the instance and then runs init to build every collection, lock and sub-object
 * before pushing the first licence notifications. Most properties raise OnPropertyChanged from
 * their setters. The update* methods only raise notifications, so other code changes the
 * underlying data in place and then calls them to refresh bound views. User positions and race
 * rankings are shared across threads and each pair is guarded by a reader/writer lock that callers
 * get through a property. The selected heart rate belt is driven by a 100 ms timer that runs under
 * a monitor lock. Platform must be set before initializeDataModel, because init and loadVoiceTable
 * call it directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using GARVATRO.CourseManager;
using GARVATRO.Database;
using GARVATRO.Device;
using EvvoVan.RLV;
using PELLERIX.CommonPCL;
using WMGeo;
using static GARVATRO.Device.Common;

namespace GARVATRO.DataModel
{
    /// <summary>
    /// The program's model: who trains on which device, what the training shows (values,
    /// positions, cameras), the settings of the training, the portal (Services) and the race server
    /// (OnlineClient), the licence, the keys and the voice. There is one, made by
    /// initializeDataModel after Platform is set; Instance is null before.
    /// </summary>
    public class GARVATRODataModel : PropertyNotifyBase
    {
        /// <summary>
        /// Assigned on every initializeDataModel call, so a second call replaces the earlier model
        /// and its sub-objects.
        /// </summary>
        private static GARVATRODataModel _instance;

        public static GARVATRODataModel Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Read by init, loadVoiceTable, getSR, the heart rate timer and updateMemoryStatus; it is
        /// never null-checked here, so it must be assigned first.
        /// </summary>
        public static IPlatform Platform { get; set; }

        public static bool ActivateRemoteControl { get; set; }
        public static bool EventVersion { get; set; }
        public static bool IsWindows10 { get; set; }
        public static bool ActivateHeartRateDevices { get; set; }

        /// <summary>
        /// True unless the software is activated and the activation has not expired.
        /// </summary>
        public static bool DemoVersion
        {
            get
            {
                // Before initialization there is no licence to check, so the program counts as a
                // demo.
                if (_instance == null)
                    return true;
                LicenseConfiguration lc = _instance.LicenseConfiguration;
                // Example: SoftwareActive true with SoftwareExpiration yesterday gives true;
                // SoftwareActive true with expiration next month gives false.
                return !lc.SoftwareActive || lc.SoftwareExpiration < DateTime.Now;
            }
        }

        /// <summary>
        /// Makes the model. folder is the common application data folder; the voice strings are
        /// read from its ELNERIO\TourConcept\VoiceStrings.xml when present.
        /// </summary>
        public static void initializeDataModel(string folder)
        {
            // The field is set before init runs, so Instance already refers to the model while
            // init is still filling its fields.
            _instance = new GARVATRODataModel();
            _instance.init(folder);
        }

        /// <summary>
        /// Private so that instances only come from initializeDataModel.
        /// </summary>
        private GARVATRODataModel()
        {
        }

        /// <summary>
        /// Order matters at the end: _licenseConfiguration must exist before updateLicenseBindings
        /// reads its DemoExpiration. SyncService needs its init call right after construction,
        /// before anything else uses it.
        /// </summary>
        private void init(string folder)
        {
            _userPositions = new List<UserPosition>();
            // Both reader/writer locks come from the platform, so Platform must already be set.
            _userPositionsMutex = Platform.CreateReaderWriterLock();
            _studioUsers = new UserToDeviceList();
            _deviceList = new List<DeviceBase>();
            _singleUserTrainingData = new List<TrainingData>();
            _singleCoolDownData = new List<TrainingCoolDown>();
            _comparePulseCurve = new List<Point2D>();
            _ipn = new IPNResult();
            _pwc = new PWCResult();
            _recovery = new RecoveryData();
            _panelConfiguration = new PanelConfiguration();
            _raceRankings = new List<RaceRanking>();
            _raceResultRankings = new List<RaceRanking>();
            _raceRankingsMutex = Platform.CreateReaderWriterLock();
            _licenseConfiguration = new LicenseConfiguration();
            _dataFolder = "";
            _configFolder = "";
            // Playback speed factor starts at 1.0; UseRLVSpeedFactor starts false.
            _rlvSpeedFactor = 1.0;

            _trainingValues = new TrainingValueList();
            _settings = new TrainingSettings();
            _keyPanelMapper = new KeyMapper();
            _services = new ServiceModel();
            _syncService = new SyncService();
            _syncService.init();
            _syncManager = new SyncManager();
            _onlineClient = new GARVATRO.OnlineClient.Client();
            _autoLogout = new AutoLogout();
            _voice = new VoiceOutput();
            // Example: folder "C:\ProgramData" gives
            // "C:\ProgramData\ELNERIO\TourConcept\VoiceStrings.xml" with Windows separators.
            _voiceTable = loadVoiceTable(Path.Combine(Path.Combine(folder, "ELNERIO"), "TourConcept", "VoiceStrings.xml"));
            updateLicenseBindings();
        }

        /// <summary>
        /// Returns null both when the file is absent and when opening or deserializing throws. The
        /// exception message is only traced, so a broken file silently leaves VoiceTable null.
        /// </summary>
        private static VoiceStringTable loadVoiceTable(string filename)
        {
            try
            {
                if (Platform.FileExists(filename))
                {
                    // The using block disposes the stream even when Deserialize throws.
                    using (Stream s = Platform.OpenFileForReading(filename))
                    {
                        XmlSerializer xmls = new XmlSerializer(typeof(ElnerioVoiceStrings));
                        return new VoiceStringTable((ElnerioVoiceStrings)xmls.Deserialize(s));
                    }
                }
            }
            catch (Exception ex)
            {
                Platform.TraceWriteLine("GARVATRODataModel.loadVoiceTable: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// A text of the program's resources.
        /// </summary>
        public string getSR(string key)
        {
            // Passes the key straight to the platform; any lookup or fallback behaviour lies
            // there.
            return Platform.GetResourceString(key);
        }

        #region parts

        private TrainingValueList _trainingValues;
        public TrainingValueList TrainingValues { get { return _trainingValues; } }

        private TrainingSettings _settings;
        public TrainingSettings Settings { get { return _settings; } }

        private KeyMapper _keyPanelMapper;
        public KeyMapper KeyPanelMapper { get { return _keyPanelMapper; } }

        private ServiceModel _services;
        public ServiceModel Services { get { return _services; } }

        private SyncService _syncService;
        public SyncService SyncService { get { return _syncService; } }

        private SyncManager _syncManager;
        public SyncManager SyncManager { get { return _syncManager; } }

        private PanelConfiguration _panelConfiguration;
        /// <summary>
        /// Loaded by App from the panel config file of the config folder.
        /// </summary>
        public PanelConfiguration PanelConfiguration { get { return _panelConfiguration; } }

        private GARVATRO.OnlineClient.Client _onlineClient;
        public GARVATRO.OnlineClient.Client OnlineClient { get { return _onlineClient; } }

        private AutoLogout _autoLogout;
        public AutoLogout AutoLogoutObject { get { return _autoLogout; } }

        private VoiceOutput _voice;
        public VoiceOutput Voice { get { return _voice; } }

        private VoiceStringTable _voiceTable;
        /// <summary>
        /// Null when no voice strings were found.
        /// </summary>
        public VoiceStringTable VoiceTable { get { return _voiceTable; } }

        /// <summary>
        /// Forwards to the DownloadManager singleton each time instead of keeping a field.
        /// </summary>
        public DownloadManager DownloadManager { get { return DownloadManager.Instance; } }

        private IPNResult _ipn;
        public IPNResult IPN { get { return _ipn; } }

        /// <summary>
        /// IPN has no setter, so the IPNResult made in init is filled in place; this raises the
        /// notification that makes views re-read it.
        /// </summary>
        public void updateIPNResult()
        {
            OnPropertyChanged("IPN");
        }

        private PWCResult _pwc;
        public PWCResult PWC { get { return _pwc; } }

        private RecoveryData _recovery;
        public RecoveryData Recovery { get { return _recovery; } }

        private string _dataFolder;
        public string DataFolder
        {
            get { return _dataFolder; }
            set { _dataFolder = value; }
        }

        private string _configFolder;
        public string ConfigFolder
        {
            get { return _configFolder; }
            set { _configFolder = value; }
        }

        #endregion

        #region licence

        private LicenseConfiguration _licenseConfiguration;
        public LicenseConfiguration LicenseConfiguration { get { return _licenseConfiguration; } }

        /// <summary>
        /// A copy taken by updateLicenseBindings, so later changes to LicenseConfiguration do not
        /// show until that method runs again.
        /// </summary>
        private DateTime _demoExpiration;
        /// <summary>
        /// End of the demo as of the last updateLicenseBindings.
        /// </summary>
        public DateTime DemoExpiration { get { return _demoExpiration; } }

        /// <summary>
        /// Neither the software nor a demo has been activated yet.
        /// </summary>
        public bool NeedDemoActivation
        {
            // Example: SoftwareActive false and DemoActive false gives true; either flag true
            // gives false.
            get { return !_licenseConfiguration.SoftwareActive && !_licenseConfiguration.DemoActive; }
        }

        public bool IsBingLicenseValid
        {
            // Compared with the current time on every read; an expiration equal to the current
            // moment still counts as valid because the test is >=.
            get { return _licenseConfiguration.BingActive && _licenseConfiguration.BingExpiration >= DateTime.Now; }
        }

        /// <summary>
        /// Coaching plans belong to a user.
        /// </summary>
        public bool CanCoaching
        {
            // Depends only on whether a user is set, so both userHasChanged and
            // updateLicenseBindings raise its notification.
            get { return _currentUser != null; }
        }

        /// <summary>
        /// Call this after LicenseConfiguration changes; the computed licence properties have no
        /// setters and refresh only through these notifications.
        /// </summary>
        public void updateLicenseBindings()
        {
            _demoExpiration = _licenseConfiguration.DemoExpiration;
            OnPropertyChanged("DemoExpiration");
            OnPropertyChanged("NeedDemoActivation");
            OnPropertyChanged("IsBingLicenseValid");
            OnPropertyChanged("CanCoaching");
        }

        #endregion

        #region user and device

        private User _currentUser;
        /// <summary>
        /// Setting the user logs the program into the portal with the user's portal account and
        /// loads the user's training settings.
        /// </summary>
        public User CurrentUser
        {
            get { return _currentUser; }
            set
            {
                // Runs userHasChanged even when the same user is assigned again, which
                // re-initializes the settings and logs in to the portal again.
                _currentUser = value;
                userHasChanged();
            }
        }

        /// <summary>
        /// The data of the current user changed (or the user itself).
        /// </summary>
        public void userHasChanged()
        {
            // Settings are re-initialized before the portal login. _currentUser may be null here
            // and is passed on unchanged.
            _settings.init();
            _services.loginUser(_currentUser);
            OnPropertyChanged("CurrentUser");
            OnPropertyChanged("CanCoaching");
        }

        public void updateHasUsers()
        {
            // Only raises the notification; the value itself is produced elsewhere.
            OnPropertyChanged("HasUsers");
        }

        private UserStatistic _userStatistic;
        public UserStatistic UserStatistic { get { return _userStatistic; } }

        public void updateUserStatistic()
        {
            // Builds a new statistic from the current user, or null without one. CurrentUser's
            // setter does not call this, so UserStatistic keeps describing the earlier user until
            // this runs.
            _userStatistic = _currentUser != null ? new UserStatistic(_currentUser) : null;
            OnPropertyChanged("UserStatistic");
        }

        private DeviceBase _currentDevice;
        public DeviceBase CurrentDevice
        {
            get { return _currentDevice; }
            set
            {
                // Raises notifications for every computed property that reads _currentDevice; a
                // new property derived from the device must be added to this list or views will
                // show stale values.
                _currentDevice = value;
                OnPropertyChanged("CurrentDevice");
                OnPropertyChanged("CurrentDeviceName");
                OnPropertyChanged("IsErgometer");
                OnPropertyChanged("IsCrossErgometer");
                OnPropertyChanged("DevicePanelType");
            }
        }

        public string CurrentDeviceName
        {
            get { return _currentDevice != null ? _currentDevice.Name : ""; }
        }

        public bool IsErgometer
        {
            get { return _currentDevice != null && _currentDevice.IsErgometer; }
        }

        public bool IsCrossErgometer
        {
            get { return _currentDevice != null && _currentDevice.IsCrossErgometer; }
        }

        public PanelType DevicePanelType
        {
            // Without a device, the panel type falls back to the keyboard.
            get { return _currentDevice != null ? _currentDevice.DevicePanelType : PanelType.ptKeyboard; }
        }

        public DeviceBase getDevice(int handle)
        {
            // Forwards the lookup to DeviceFactory; what an unknown handle returns is decided
            // there.
            return DeviceFactory.Instance.getDeviceByHandle(handle);
        }

        public string getDeviceType(DeviceBase device)
        {
            // Dereferences device, so a null argument throws.
            return DeviceFactory.Instance.getTypeName(device.getDeviceID());
        }

        private List<DeviceBase> _deviceList;
        public List<DeviceBase> DeviceList { get { return _deviceList; } }

        /// <summary>
        /// Takes the devices DeviceFactory knows now.
        /// </summary>
        public void UpdateDeviceList()
        {
            // Takes a snapshot copy, so devices the factory gains later appear only after the next
            // call. Code still holding the old list keeps the old contents.
            _deviceList = new List<DeviceBase>(DeviceFactory.Instance.Devices);
            OnPropertyChanged("DeviceList");
        }

        /// <summary>
        /// Replaced as a whole by updateHeartRateSensors, never edited in place here.
        /// </summary>
        private List<HeartRateInfo> _heartRateSensors = new List<HeartRateInfo>();
        /// <summary>
        /// The heart rate belts of the settings (named like HeartRateTracker names a belt found).
        /// </summary>
        public List<HeartRateInfo> HeartRateSensors { get { return _heartRateSensors; } }

        private HeartRateInfo _selectedHeartRateSensor;
        /// <summary>
        /// Selecting a belt connects to it (CurrentHeartRate); null ends the connection.
        /// </summary>
        public HeartRateInfo SelectedHeartRateSensor
        {
            get { return _selectedHeartRateSensor; }
            set
            {
                // The field and its notification change before the connection is switched, so a
                // reader may briefly see the new sensor with the old CurrentHeartRate.
                _selectedHeartRateSensor = value;
                OnPropertyChanged("SelectedHeartRateSensor");
                // The lock is shared with heartRateTick, so DoWork never runs on a detail that is
                // being closed or replaced.
                lock (_heartRateLock)
                {
                    if (_currentHeartRate != null)
                        _currentHeartRate.Close(true);
                    _currentHeartRate = value != null ? new HeartRateDetail(value.ID) : null;
                    // HeartRateDetail connects and keeps the link as long as DoWork is called
                    if (_currentHeartRate != null && _heartRateTimer == null)
                        _heartRateTimer = Platform.CreateTimer(heartRateTick, null, 100, 100);
                }
                OnPropertyChanged("CurrentHeartRate");
            }
        }

        private readonly object _heartRateLock = new object();
        private ITimer _heartRateTimer;
        private HeartRateDetail _currentHeartRate;
        /// <summary>
        /// The heart rate belt in use (the selected sensor), or null.
        /// </summary>
        public HeartRateDetail CurrentHeartRate { get { return _currentHeartRate; } }

        /// <summary>
        /// Timer callback that advances the current belt's connection by one DoWork step per tick.
        /// </summary>
        private void heartRateTick(object state)
        {
            // TryEnter instead of lock: when the setter is switching belts, or an earlier tick is
            // still running, this tick is skipped rather than queued behind it.
            if (!System.Threading.Monitor.TryEnter(_heartRateLock))
                return;
            try
            {
                if (_currentHeartRate != null)
                    _currentHeartRate.DoWork();
            }
            catch (Exception ex)
            {
                // Exceptions are traced and swallowed so a failing belt does not throw out of the
                // timer callback; the next tick tries again.
                Platform.TraceWriteLine("GARVATRODataModel.heartRateTick: " + ex.Message);
            }
            finally
            {
                // Reached only after a successful TryEnter, so Exit always matches an Enter.
                System.Threading.Monitor.Exit(_heartRateLock);
            }
        }

        public void updateHeartRateSensors()
        {
            List<HeartRateInfo> sensors = new List<HeartRateInfo>();
            // Rebuilds the list from Config on each call and includes only ANT+ belts. Example:
            // DeviceNumber 12345 gives ID "ANT_12345" and HardwareID "12345".
            foreach (ANTPlusHeartRateConfig conf in Config.Instance.AntPlusHeartRate)
            {
                HeartRateInfo info = new HeartRateInfo();
                info.ID = "ANT_" + conf.DeviceNumber.ToString();
                info.Name = conf.DeviceName;
                info.HardwareID = conf.DeviceNumber.ToString();
                info.DeviceType = HeartRateDeviceType.AntPlus;
                sensors.Add(info);
            }
            // SelectedHeartRateSensor is left as it is, even if its belt is no longer in the new
            // list.
            _heartRateSensors = sensors;
            OnPropertyChanged("HeartRateSensors");
        }

        #endregion

        #region modes

        private bool _studioModus;
        /// <summary>
        /// Read when SelectedCourseType builds a course tree; changing the mode afterwards does not
        /// rebuild the current tree.
        /// </summary>
        public bool StudioModus
        {
            get { return _studioModus; }
            set { _studioModus = value; OnPropertyChanged("StudioModus"); }
        }

        private bool _onlineModus;
        public bool OnlineModus
        {
            get { return _onlineModus; }
            set { _onlineModus = value; OnPropertyChanged("OnlineModus"); }
        }

        private bool _viewIsInTraining;
        public bool ViewIsInTraining
        {
            get { return _viewIsInTraining; }
            set { _viewIsInTraining = value; OnPropertyChanged("ViewIsInTraining"); }
        }

        private bool _inFullscreen;
        public bool InFullscreen
        {
            get { return _inFullscreen; }
            set { _inFullscreen = value; OnPropertyChanged("InFullscreen"); }
        }

        private DeviceType _studioDeviceType;
        public DeviceType StudioDeviceType
        {
            get { return _studioDeviceType; }
            set { _studioDeviceType = value; OnPropertyChanged("StudioDeviceType"); }
        }

        private UserToDeviceList _studioUsers;
        /// <summary>
        /// Who trains on which device in studio mode.
        /// </summary>
        public UserToDeviceList StudioUsers { get { return _studioUsers; } }

        #endregion

        #region course

        private CourseTree _currentCourseTree;
        public CourseTree CurrentCourseTree
        {
            get { return _currentCourseTree; }
            // SelectedCourse is derived from the tree, so replacing the tree also notifies it.
            set { _currentCourseTree = value; OnPropertyChanged("CurrentCourseTree"); OnPropertyChanged("SelectedCourse"); }
        }

        private GARVATRO.Database.Common.CourseType _selectedCourseType = GARVATRO.Database.Common.CourseType.ctUnknown;
        /// <summary>
        /// Setting the course type (also to the type it already has) builds the course tree of
        /// that type for the current user and device; ctUnknown means none is selected.
        /// </summary>
        public GARVATRO.Database.Common.CourseType SelectedCourseType
        {
            get { return _selectedCourseType; }
            set
            {
                // Set and notified even when the value is unchanged.
                _selectedCourseType = value;
                OnPropertyChanged("SelectedCourseType");
                // A new tree is built only for a known type while the database exists. Setting
                // ctUnknown leaves the previous tree in place. Without a user the tree is built
                // for user ID -1, with pulse type ptByNone, and with the cross-trainer, rower and
                // treadmill flags of the current device.
                if (value != GARVATRO.Database.Common.CourseType.ctUnknown && DB.Instance != null)
                    CurrentCourseTree = new CourseTree(_currentUser != null ? _currentUser.ID : -1, value, GARVATRO.Database.Common.PulseType.ptByNone,
                        IsCrossErgometer, _currentDevice != null && _currentDevice.IsRower, _currentDevice != null && _currentDevice.IsTreadmill,
                        true, _studioModus);
            }
        }

        /// <summary>
        /// The course selected in the current course tree.
        /// </summary>
        public CourseHeader SelectedCourse
        {
            get
            {
                // Null when there is no tree or nothing is selected in it. Selection changes
                // inside the tree raise no notification here; UpdateBindings does that.
                if (_currentCourseTree == null || _currentCourseTree.SelectedItem == null)
                    return null;
                return _currentCourseTree.SelectedItem.Item;
            }
        }

        private double _selectedCourseWarning;
        public double SelectedCourseWarning
        {
            get { return _selectedCourseWarning; }
            set { _selectedCourseWarning = value; OnPropertyChanged("SelectedCourseWarning"); }
        }

        /// <summary>
        /// Call this after the tree's contents or selection change in place, since its properties
        /// have no other way to notify views.
        /// </summary>
        public void UpdateBindings()
        {
            OnPropertyChanged("CurrentCourseTree");
            OnPropertyChanged("SelectedCourse");
            OnPropertyChanged("SelectedCourseType");
        }

        private bool _trainingCourseChanged;
        /// <summary>
        /// A plain flag that raises no notification, unlike the other training properties.
        /// </summary>
        public bool TrainingCourseChanged
        {
            get { return _trainingCourseChanged; }
            set { _trainingCourseChanged = value; }
        }

        private RLVItem _rlvDownloadItem;
        public RLVItem RLVDownloadItem
        {
            get { return _rlvDownloadItem; }
            set { _rlvDownloadItem = value; OnPropertyChanged("RLVDownloadItem"); }
        }

        /// <summary>
        /// Auto-property without notification; bound views do not refresh when it changes.
        /// </summary>
        public string RLVDownloadVideoFilename { get; set; }

        private bool _hasVideo;
        public bool HasVideo
        {
            get { return _hasVideo; }
            set { _hasVideo = value; OnPropertyChanged("HasVideo"); }
        }

        private bool _useRLVSpeedFactor;
        public bool UseRLVSpeedFactor
        {
            get { return _useRLVSpeedFactor; }
            set { _useRLVSpeedFactor = value; OnPropertyChanged("UseRLVSpeedFactor"); }
        }

        private double _rlvSpeedFactor;
        public double RLVSpeedFactor
        {
            get { return _rlvSpeedFactor; }
            set { _rlvSpeedFactor = value; OnPropertyChanged("RLVSpeedFactor"); }
        }

        #endregion

        #region training

        private List<UserPosition> _userPositions;
        /// <summary>
        /// Where each participant is on the course; guarded by UserPositionsMutex.
        /// </summary>
        public List<UserPosition> UserPositions { get { return _userPositions; } }

        private IReaderWriterLock _userPositionsMutex;
        public IReaderWriterLock UserPositionsMutex { get { return _userPositionsMutex; } }

        /// <summary>
        /// Matches on UserIndex rather than list position and returns the first match, or null when
        /// there is none. A timeout of -1 waits for the lock, and the finally block releases it
        /// even on the early return from inside the loop.
        /// </summary>
        public UserPosition getByUserIndex(int userIndex)
        {
            _userPositionsMutex.AcquireReaderLock(-1);
            try
            {
                foreach (UserPosition pos in _userPositions)
                {
                    if (pos.UserIndex == userIndex)
                        return pos;
                }
                return null;
            }
            finally
            {
                _userPositionsMutex.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The position of the user the camera follows.
        /// </summary>
        public UserPosition SingleUserPosition
        {
            get
            {
                _userPositionsMutex.AcquireReaderLock(-1);
                try
                {
                    // Example: with three positions and CurrentCameraPlayer 5, the index is out of
                    // range, so element 0 is returned. With no positions the result is null. The
                    // returned object is used after the lock is released.
                    if (_currentCameraPlayer >= 0 && _currentCameraPlayer < _userPositions.Count)
                        return _userPositions[_currentCameraPlayer];
                    return _userPositions.Count > 0 ? _userPositions[0] : null;
                }
                finally
                {
                    _userPositionsMutex.ReleaseReaderLock();
                }
            }
        }

        /// <summary>
        /// Call this after writers change the positions under the writer lock; the list is edited
        /// in place, so no setter raises these notifications.
        /// </summary>
        public void UpdatePositionBindings()
        {
            OnPropertyChanged("UserPositions");
            OnPropertyChanged("SingleUserPosition");
        }

        public void UpdateUserDataBindings()
        {
            OnPropertyChanged("SingleUserTrainingData");
            OnPropertyChanged("SingleCoolDownData");
        }

        private List<TrainingData> _singleUserTrainingData;
        /// <summary>
        /// Both lists can be replaced without notification; UpdateUserDataBindings raises it for
        /// both.
        /// </summary>
        public List<TrainingData> SingleUserTrainingData { get { return _singleUserTrainingData; } set { _singleUserTrainingData = value; } }

        private List<TrainingCoolDown> _singleCoolDownData;
        public List<TrainingCoolDown> SingleCoolDownData { get { return _singleCoolDownData; } set { _singleCoolDownData = value; } }

        private List<RaceRanking> _raceRankings;
        /// <summary>
        /// The ranking of the race (online or studio) by place; RaceResultRankings holds those of
        /// them who finished. Both are guarded by RaceRankingsMutex.
        /// </summary>
        public List<RaceRanking> RaceRankings { get { return _raceRankings; } }

        private List<RaceRanking> _raceResultRankings;
        public List<RaceRanking> RaceResultRankings { get { return _raceResultRankings; } }

        private IReaderWriterLock _raceRankingsMutex;
        /// <summary>
        /// Readers and writers of RaceRankings and RaceResultRankings must hold this lock, because
        /// the lists are shared across threads.
        /// </summary>
        public IReaderWriterLock RaceRankingsMutex { get { return _raceRankingsMutex; } }

        /// <summary>
        /// The rankings were rebuilt.
        /// </summary>
        public void raceRankingsUpdated()
        {
            // Only notifies; the rebuild itself happens elsewhere under RaceRankingsMutex.
            OnPropertyChanged("RaceRankings");
            OnPropertyChanged("RaceResultRankings");
        }

        private List<Point2D> _comparePulseCurve;
        /// <summary>
        /// Pulse of an earlier training (time, pulse) shown for comparison.
        /// </summary>
        public List<Point2D> ComparePulseCurve { get { return _comparePulseCurve; } }

        private bool _showComparePulseCurve;
        public bool ShowComparePulseCurve
        {
            get { return _showComparePulseCurve; }
            set { _showComparePulseCurve = value; OnPropertyChanged("ShowComparePulseCurve"); }
        }

        private Training _trainingResult;
        public Training TrainingResult
        {
            get { return _trainingResult; }
            set { _trainingResult = value; OnPropertyChanged("TrainingResult"); }
        }

        private bool _trainingEnd;
        public bool TrainingEnd
        {
            get { return _trainingEnd; }
            set { _trainingEnd = value; OnPropertyChanged("TrainingEnd"); }
        }

        private string _rangeText = "";
        public string RangeText
        {
            get { return _rangeText; }
            set { _rangeText = value; OnPropertyChanged("RangeText"); }
        }

        private string _deviceText = "";
        public string DeviceText
        {
            get { return _deviceText; }
            set { _deviceText = value; OnPropertyChanged("DeviceText"); }
        }

        private int _graphViewScale;
        public int GraphViewScale
        {
            get { return _graphViewScale; }
            set { _graphViewScale = value; OnPropertyChanged("GraphViewScale"); }
        }

        private int _currentCamera;
        public int CurrentCamera
        {
            get { return _currentCamera; }
            set { _currentCamera = value; OnPropertyChanged("CurrentCamera"); }
        }

        private int _currentCameraPlayer;
        /// <summary>
        /// Index in UserPositions of the participant the camera follows.
        /// </summary>
        public int CurrentCameraPlayer
        {
            get { return _currentCameraPlayer; }
            // SingleUserPosition depends on this index, so it is notified as well.
            set { _currentCameraPlayer = value; OnPropertyChanged("CurrentCameraPlayer"); OnPropertyChanged("SingleUserPosition"); }
        }

        /// <summary>
        /// The camera positions of the settings by index.
        /// </summary>
        public Dictionary<int, string> Cameras
        {
            get
            {
                // Builds a new dictionary on every read, keyed by the position's index in
                // Config.CameraPositions, so Config changes show up on the next read.
                Dictionary<int, string> cameras = new Dictionary<int, string>();
                for (int i = 0; i < Config.Instance.CameraPositions.Count; i++)
                    cameras[i] = Config.Instance.CameraPositions[i].Name;
                return cameras;
            }
        }

        private DateTime _currentTime;
        public DateTime CurrentTime { get { return _currentTime; } }

        public void updateCurrentTime()
        {
            // A snapshot that changes only when this method is called; CurrentTime does not read
            // the clock itself.
            _currentTime = DateTime.Now;
            OnPropertyChanged("CurrentTime");
        }

        /// <summary>
        /// Reports the memory the program uses (metric "WorkingSet").
        /// </summary>
        public void updateMemoryStatus()
        {
            // Sends the platform's current working-set value under the metric name "WorkingSet" on
            // each call.
            Platform.MetricSetValue("WorkingSet", Platform.Environment.WorkingSet);
        }

        #endregion
    }
}
