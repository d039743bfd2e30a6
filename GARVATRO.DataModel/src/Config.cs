/*
 * Holds the application's persistent settings as one shared instance that is read from and written
 * to an XML file with XmlSerializer. loadConfig must run before the parameterless saveConfig,
 * because it records the file path that saveConfig reuses. It swaps in the deserialized object, or
 * a default-constructed one when reading fails, and then patches the result: it takes VideoFolder
 * from an older GARVATROConfig.xml beside the file, replaces null RemoteID values with empty
 * strings, and adds five camera positions when none were loaded. saveConfig writes VideoFolder
 * back into that older file when the value differs, then serializes the instance. The admin
 * password is kept only as an MD5 hash of the tripled text, and the sync password as Base64 of
 * bytes encrypted through Manager.NativeImplementation.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;
using System.Xml;
using System.ServiceModel;
using PELLERIX.CommonPCL;
using GARVATRO.CourseManager;
using static GARVATRO.DataModel.GARVATRODataModel;

namespace GARVATRO.DataModel
{
    /// <summary>
    /// Derives from PropertyNotifyBase so bindings can observe changes. Only VideoFolder,
    /// ShowARVideoContent, ShowARVideoContentOnlineRace and HasAdminPassword raise PropertyChanged;
    /// every other setter changes its field silently.
    /// </summary>
    public class Config
        : PropertyNotifyBase
    {
        // implementation of the singleton pattern
        private static Config _Instance;

        /// <summary>
        /// Sets the defaults a fresh installation gets. XmlSerializer also creates the object
        /// through its parameterless constructor before filling in the elements found in the file,
        /// so any setting absent from the XML keeps the value assigned here.
        /// </summary>
        private Config()
        {
            _AutoLogout = false;
            _UserDesign = false;
            _UserDesignRower = false;
            _UserDesignTreadmill = false;

            _AutoLogoutTime = 5;
            _ExitNeedsAdmin = false;
            _GlobalDataFolder = "";
            _VideoFolder = "";
            _ManageUserNeedsAdmin = false;
            _StudioModusNeedsAdmin = false;
            _MinimumPassword = 6;
            _PasswordRequired = false;
            // The hash of the EMPTY_CONFIG_PASSWORD marker stands for "no admin password", and
            // hasAdminPassword tests for exactly this value.
            _AdminPassword = Platform.createMD5(EMPTY_CONFIG_PASSWORD);
            _LastUsedDevice = 0;
            _MaxPulseSoundFile = "";
            _LastUsedMapStyle = 0;
            _OnlineServerAddress = "onlineserver.example";
            _VEDontAskActivation = false;
            _VEExpireWarning = false;
            _showAdvertisement = true;
            _FullScreenIndex = 0;
            _Language = "en";
            _LastExportType = 0;
            _ShowBuildings = true;
            _ShowTrees = false;
            _UseAnisotropicFiltering = true;
            _ShowMiniMap = true;
            _ShowAtmosphere = false;
            _ShowShadows = false;
            _ShowSigns = true;
            _ShowDriverNames = true;
            _ShowARVideoContent = true;
            _ShowARVideoContentOnlineRace = true;
            _ShowHeightProfile = true;
            _ShowUserList = true;
            _ShowTrainingUserStatusInFullscreen = true;
            _ShowVideoOverMap = false;
            _ShowBingOverVideo = false;

            _Voice = "";
            _StudioDeviceType = 0;
            _StudioRealisticCalculation = false;
            _StudioPowerFactor = 20;
            _StudioMinPower = 25;
            _StudioGearSet = 0;
            _StudioStartBrakeLevel = 1;

            _autoLogin = false;
            _lastUserID = -1;

            // StudioUsers, CameraPositions, ZoneConfigs and TableConfigs have only getters, so
            // XmlSerializer fills these lists in place. They must therefore exist before
            // deserialization, and they start empty here.
            _CameraPositions = new List<CameraPosition>();
            _StudioUsers = new List<StudioDeviceUser>();

            _studioSetCamToFirstUser = false;

            _ZoneConfig = new List<ZoneConfig>();

            _TableConfigs = new List<TableConfig>();

            _RecordingUserID = -1;
            _DevicePort = "";

            _fontSizeFactor = 1.0;
            _fullscreenFontSizeFactor = 1.0;
            _DetectionProblems = false;
            _betaKey = "";

            _EnableBingMaps2D = true;
            _EnableBingMaps3D = true;
            _renderQuality = 2;

            _videoPlayer = VideoPlayer.vpVideoLAN;

            // Evaluation and Keyboard start as fresh objects; because both properties have
            // setters, the objects read from the XML replace them.
            _evaluation = new EvaluationConfig();
            _keyboardConfig = new KeyboardConfig();

            // syncPassword holds the Base64 text that SetSyncPassword produces, not the password
            // as typed.
            syncPassword = "";
            syncUserAccount = "";

            _antPlusHeartRate = new List<ANTPlusHeartRateConfig>();
        }

        /// <summary>
        /// Creates a default instance lazily on first access. loadConfig later replaces _Instance
        /// with the deserialized object, so a reference obtained before loading keeps pointing to
        /// the discarded defaults.
        /// </summary>
        public static Config Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new Config();
                }
                return _Instance;
            }

        }
        /// <summary>
        /// Marker text whose MD5 means that no admin password is set. The constructor and
        /// setAdminPassword("") store this hash, and hasAdminPassword compares against it.
        /// </summary>
        internal static string EMPTY_CONFIG_PASSWORD = "emptyConfigPassword";
        /// <summary>
        /// Path given to the last loadConfig call. The parameterless saveConfig writes back to it,
        /// and it stays null until loadConfig runs.
        /// </summary>
        private static string _ConfigFilename = null;

        /// <summary>
        /// Becomes true only when deserialization succeeds; a fallback to defaults leaves it false.
        /// </summary>
        private static bool _Loaded = false;

        /// <summary>
        /// Reads the settings from filename, then applies fixes that must run after the instance is
        /// final: migrating VideoFolder, normalising StudioUsers and seeding cameras. The path is
        /// stored before the read is attempted, so even after a failed read the parameterless
        /// saveConfig targets the same file.
        /// </summary>
        public static void loadConfig(string filename)
        {
            _ConfigFilename = filename;

            System.IO.Stream s = null;
            try
            {
                s = Platform.OpenFileForReading(filename);

                // The deserialized object replaces the singleton entirely; values are not copied
                // into the existing instance.
                XmlSerializer xmls = new XmlSerializer(typeof(Config));
                _Instance = (Config)xmls.Deserialize(s);
                _Loaded = true;

				// Guarantees a non-null AntPlusHeartRate list after a successful read, whatever
				// the file contained.
				if (_Instance.AntPlusHeartRate == null)
				{
					_Instance.AntPlusHeartRate = new List<ANTPlusHeartRateConfig>();
				}
            }
            catch (Exception ex)
            {
                // Any failure to open or parse falls back to a default-constructed instance and is
                // logged through Platform.TraceWriteLine. The steps below still run on this
                // fallback, so the defaults also receive the default camera set.
                _Instance = new Config();
                Platform.TraceWriteLine("Config.loadConfig: " + ex.Message);
            }
            finally
            {
                if (s != null)
                    s.Dispose();
            }

            // Previouly VideoFolder was saved in the config file in the main folder not in the given config file
            // This code is to move the path from the old server config.
            string _VideoFolderFromOldConfig = null;
            // Looks for GARVATROConfig.xml in the same directory as filename and reads its
            // VideoFolder value with a forward-only XmlReader. Errors in this step are only
            // logged, so a missing or malformed old file does not stop loading.
            try
            {
                IFileInfo fi = Platform.GetFileInfo(filename);
                string oldConfigFile = System.IO.Path.Combine(fi.DirectoryName, "GARVATROConfig.xml");
                if (Platform.FileExists(oldConfigFile))
                {
                    System.IO.Stream st = null;
                    try
                    {
                        st = Platform.OpenFileForReading(oldConfigFile);
                        using (XmlReader reader = XmlReader.Create(st))
                        {
                            // Every element named VideoFolder overwrites the variable, so when
                            // several exist the last one in the document wins.
                            // ReadElementContentAsString consumes the element's end tag, and the
                            // loop then continues after it.
                            while (reader.Read())
                            {
                                if (reader.Name == "VideoFolder")
                                {
                                    _VideoFolderFromOldConfig = reader.ReadElementContentAsString();
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (st != null)
                            st.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Platform.TraceWriteLine("Config.loadConfig(old config): " + ex.Message);
            }
            // The old value only fills an empty VideoFolder; a folder already set in the current
            // file takes precedence. Assigning through the property raises the VideoFolder change
            // notification.
            if ((String.IsNullOrEmpty(Instance.VideoFolder)) &&
                (!String.IsNullOrEmpty(_VideoFolderFromOldConfig)))
            {
                Instance.VideoFolder = _VideoFolderFromOldConfig;
            }

            // Replaces null RemoteID values with empty strings. Each element is read, changed and
            // stored back by index, which keeps the change in the list even if StudioDeviceUser is
            // a value type.
            for (int i = 0; i < Instance._StudioUsers.Count; i++)
            {
                StudioDeviceUser stud = Instance._StudioUsers[i];
                if (stud.RemoteID == null)
                    stud.RemoteID = "";
                Instance._StudioUsers[i] = stud;
            }

            // When no camera positions were loaded, five defaults are added: four set by angle,
            // distance and height, and an Ego position with IsEgo set and a pitch of -10. Ego sets
            // no Distance, so it keeps whatever CameraPosition starts with. The check runs on
            // every load, so a file saved with an empty list comes back with these five again.
            if (_Instance._CameraPositions.Count == 0)
            {
                CameraPosition cam = new CameraPosition();
                cam.Name = "Cam 1";
                cam.Angle = 0.0;
                cam.Distance = 300.0;
                cam.Height = 100.0;
                _Instance._CameraPositions.Add(cam);

                cam = new CameraPosition();
                cam.Name = "Cam 2";
                cam.Angle = 270.0;
                cam.Distance = 300.0;
                cam.Height = 100.0;
                _Instance._CameraPositions.Add(cam);

                cam = new CameraPosition();
                cam.Name = "Cam 3";
                cam.Angle = 45.0;
                cam.Distance = 1000.0;
                cam.Height = 700.0;
                _Instance._CameraPositions.Add(cam);

                cam = new CameraPosition();
                cam.Name = "Cam 4";
                cam.Angle = 0.0;
                cam.Distance = 70.0;
                cam.Height = 20.0;
                _Instance._CameraPositions.Add(cam);

                cam = new CameraPosition();
                cam.Name = "Ego";
                cam.IsEgo = true;
                cam.Angle = 0.0;
                cam.Height = 8.0;
                cam.Pitch = -10.0;
                _Instance._CameraPositions.Add(cam);
            }
        }

        /// <summary>
        /// Writes to the path remembered by loadConfig. Call loadConfig first; before that the
        /// remembered path is null.
        /// </summary>
        public static void saveConfig()
        {
            saveConfig(_ConfigFilename);
        }

        /// <summary>
        /// Mirrors VideoFolder into the older GARVATROConfig.xml beside filename, but only when
        /// VideoFolder is non-empty and that file already exists. It then serializes the current
        /// instance to filename. A failure in the first step is logged and does not prevent the
        /// second.
        /// </summary>
        public static void saveConfig(string filename)
        {

            if (!String.IsNullOrEmpty(Instance.VideoFolder))
            {
                try
                {
                    IFileInfo fi = Platform.GetFileInfo(filename);
                    string oldConfigFile = System.IO.Path.Combine(fi.DirectoryName, "GARVATROConfig.xml");
                    if (Platform.FileExists(oldConfigFile))
                    {
                        // The read stream is disposed right after loading, before the same file is
                        // opened again for writing.
                        System.IO.Stream st = Platform.OpenFileForReading(oldConfigFile);
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(st);
                        st.Dispose();
                        
                        // Expects a root Config element with a VideoFolder child. If either is
                        // missing, the resulting exception is caught below, logged, and the old
                        // file is left unchanged.
                        System.Xml.Linq.XElement element = doc.Element("Config").Element("VideoFolder");

                        // The old file is rewritten only when its value differs, so repeated saves
                        // with the same folder leave it untouched.
                        if (element.Value != Instance.VideoFolder)
                        {
                            element.Value = Instance.VideoFolder;
                            System.IO.Stream st2 = Platform.OpenFileForWriting(oldConfigFile);
                            doc.Save(st2);
                            st2.Dispose();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Platform.TraceWriteLine("Config::saveConfig: " + ex.Message);
                }
            }

            System.IO.Stream s = null;
            try
            {
                // Serializes _Instance with the same XmlSerializer type used for reading. An
                // exception while opening or writing is caught without logging, and the stream is
                // still disposed in finally.
                s = Platform.OpenFileForWriting(filename);

                XmlSerializer xmls = new XmlSerializer(typeof(Config));
                xmls.Serialize(s, _Instance);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (s != null)
                    s.Dispose();
            }

        }

        /// <summary>
        /// Hashes the candidate the same way setAdminPassword stores a new password (the text
        /// repeated three times) and compares the result with the stored hash. For example, "abc"
        /// matches only if _AdminPassword equals createMD5("abcabcabc").
        /// </summary>
        public bool compareAdminPassword(string password)
        {
            if (_AdminPassword == Platform.createMD5(password + password + password))
                return true;
            return false;
        }

        /// <summary> return if admin password is set</summary>
        public bool HasAdminPassword
        {
            // Property form of hasAdminPassword for bindings; setAdminPassword raises its change
            // notification.
            get
            {
                return hasAdminPassword();
            }
        }

        public bool hasAdminPassword()
        {
            // Reports a password as set whenever the stored hash differs from the marker hash,
            // including when AdminPassword was assigned some other value directly.
            if (_AdminPassword == Platform.createMD5(EMPTY_CONFIG_PASSWORD))
                return false;
            return true;
        }

        /// <summary> Setzte neuen AdminPasswort, wobei man den Code fuer ein MD5 erzeugt</summary>
        public void setAdminPassword(string newPassword)
        {
            // An empty string clears the password by storing the marker hash. Any other text is
            // stored as the MD5 of itself tripled, which matches what compareAdminPassword
            // computes.
            if (newPassword == "")
                _AdminPassword = Platform.createMD5(EMPTY_CONFIG_PASSWORD);
            else
                _AdminPassword = Platform.createMD5(newPassword + newPassword + newPassword);
            OnPropertyChanged("HasAdminPassword");
        }

        /// <summary>
        /// Returns the first entry whose TableName equals tableName, using ordinal case-sensitive
        /// string comparison, or null when none matches.
        /// </summary>
        public TableConfig? GetTableConfig(string tableName)
        {
            TableConfig? rt = null;
            foreach (TableConfig config in _TableConfigs)
            {
                if (tableName == config.TableName)
                {
                    rt = config;
                    break;
                }
            }

            return rt;
        }

        /// <summary>
        /// Replaces the first entry with the same TableName in place, keeping its position, or
        /// appends config when none exists. Names therefore stay unique as long as entries are
        /// added only through this method.
        /// </summary>
        public void SetTableConfig(TableConfig config)
        {
            for (int i = 0; i < _TableConfigs.Count; i++)
            {
                if (_TableConfigs[i].TableName == config.TableName)
                {
                    _TableConfigs[i] = config;
                    return;
                }
            }
            _TableConfigs.Add(config);
        }

        public static bool Loaded
        {
            get
            {
                return _Loaded;
            }
        }

        /// <summary>
        /// Backed by _useBetaServer, which the constructor does not set, so it starts false unless
        /// the XML supplies a value.
        /// </summary>
        public bool UseBetaServer
        {
            get
            {
                return _useBetaServer;
            }
            set
            {
                _useBetaServer = value;
            }
        }

        #region ConfigData

        private bool _AutoLogout;
        public bool AutoLogout
        {
            get
            {
                return _AutoLogout;
            }
            set
            {
                _AutoLogout = value;
            }
        }
        
        private int _AutoLogoutTime;
        public int AutoLogoutTime
        {
            get
            {
                return _AutoLogoutTime;
            }
            set
            {
                _AutoLogoutTime = value;
            }
        }

        private bool _ExitNeedsAdmin;
        public bool ExitNeedsAdmin
        {
            get
            {
                return _ExitNeedsAdmin;
            }
            set
            {
                _ExitNeedsAdmin = value;
            }
        }

        private string _GlobalDataFolder;
        public string GlobalDataFolder
        {
            get
            {
                return _GlobalDataFolder;
            }
            set
            {

                _GlobalDataFolder = value;
            }
        }

        /// <summary> ATTENTION: Shouldn't be set directly!! </summary>
        private string _VideoFolder;
        /// <summary>
        /// One of the few settings that raise a change notification; loadConfig assigns the
        /// migrated old value through this setter.
        /// </summary>
        public string VideoFolder
        {
            get
            {
                return _VideoFolder;
            }
            set
            {
                _VideoFolder = value;
                OnPropertyChanged("VideoFolder");
            }
        }

        private bool _ManageUserNeedsAdmin;
        public bool ManageUserNeedsAdmin
        {
            get
            {
                return _ManageUserNeedsAdmin;
            }
            set
            {
                _ManageUserNeedsAdmin = value;
            }
        }

        private bool _StudioModusNeedsAdmin;
        public bool StudioModusNeedsAdmin
        {
            get
            {
                return _StudioModusNeedsAdmin;
            }
            set
            {
                _StudioModusNeedsAdmin = value;
            }
        }

        private int _MinimumPassword;
        public int MinimumPassword
        {
            get
            {
                return _MinimumPassword;
            }
            set
            {
                _MinimumPassword = value;
            }
        }

        private bool _PasswordRequired;
        public bool PasswordRequired
        {
            get
            {
                return _PasswordRequired;
            }
            set
            {
                _PasswordRequired = value;
            }
        }

        /// <summary>
        /// Holds the MD5 hash rather than the password, so it can be serialized. Assigning it
        /// directly skips the tripling done by setAdminPassword and raises no HasAdminPassword
        /// notification.
        /// </summary>
        private string _AdminPassword;
        public string AdminPassword
        {
            get { return _AdminPassword; }
            set { _AdminPassword = value; }
        }

        /// <summary> Das zuletzt verwendete USB Device </summary>
        private int _LastUsedDevice;
        public int LastUsedDevice
        {
            get
            {
                return _LastUsedDevice;
            }
            set
            {
                _LastUsedDevice = value;
            }
        }

        private bool _autoLogin;
        public bool AutoLogin
        {
            get
            {
                return _autoLogin;
            }
            set
            {
                _autoLogin = value;
            }
        }

        private int _lastUserID;
        public int LastUserID
        {
            get
            {
                return _lastUserID;
            }
            set
            {
                _lastUserID = value;
            }
        }

        /// <summary> Die zu verwendende Sound Datei bei Erreichen des Max Pulses </summary>
        private string _MaxPulseSoundFile;
        public string MaxPulseSoundFile
        {
            get
            {
                return _MaxPulseSoundFile;
            }
            set
            {
                _MaxPulseSoundFile = value;
            }
        }

        private int _LastUsedMapStyle;
        public int LastUsedMapStyle
        {
            get
            {
                return _LastUsedMapStyle;
            }
            set
            {
                _LastUsedMapStyle = value;
            }
        }

        /// <summary>
        /// Gets no default in the constructor, so it is null unless the XML supplies a value.
        /// </summary>
        private string _editorMapStyle;
        public string EditorMapStyle
        {
            get
            {
                return _editorMapStyle;
            }
            set
            {
                _editorMapStyle = value;
            }
        }

        private string _OnlineServerAddress;
        public string OnlineServerAddress
        {
            get
            {
                return _OnlineServerAddress;
            }
            set
            {
                _OnlineServerAddress = value;
            }
        }

        /// <summary>
        /// Host of the online portals (e.g. "http://127.0.0.1:8080/"); empty: the portals' own
        /// addresses.
        /// </summary>
        private string _PortalAddress = "";
        /// <summary>
        /// Initialised by its field initializer rather than in the constructor; the same applies to
        /// _UpdateAddress. Field initializers run before the constructor body, including when
        /// XmlSerializer creates the object.
        /// </summary>
        public string PortalAddress
        {
            get { return _PortalAddress; }
            set { _PortalAddress = value; }
        }

        /// <summary>
        /// Address the updater asks for a newer program version (e.g. "http://127.0.0.1:8080/update");
        /// empty: no update check.
        /// </summary>
        private string _UpdateAddress = "";
        public string UpdateAddress
        {
            get { return _UpdateAddress; }
            set { _UpdateAddress = value; }
        }

		private bool _useBetaServer;

        private bool _VEDontAskActivation;
        public bool VEDontAskActivation
        {
            get
            {
                return _VEDontAskActivation;
            }
            set
            {
                _VEDontAskActivation = value;
            }
        }

        private bool _VEExpireWarning;
        public bool VEExpireWarning
        {
            get
            {
                return _VEExpireWarning;
            }
            set
            {
                _VEExpireWarning = value;
            }
        }

        private bool _showAdvertisement;
        public bool ShowAdvertisement
        {
            get
            {
                return _showAdvertisement;
            }
            set
            {
                _showAdvertisement = value;
            }
        }

        private int _FullScreenIndex;
        public int FullScreenIndex
        {
            get
            {
                return _FullScreenIndex;
            }
            set
            {
                _FullScreenIndex = value;
            }
        }

        private bool _UserDesign;
        public bool UserDesign
        {
            get
            {
                return _UserDesign;
            }
            set
            {
                _UserDesign = value;
            }
        }

        private bool _UserDesignTreadmill;
        public bool UserDesignTreadmill
        {
            get
            {
                return _UserDesignTreadmill;
            }
            set
            {
                _UserDesignTreadmill = value;
            }
        }

        private bool _UserDesignRower;
        public bool UserDesignRower
        {
            get
            {
                return _UserDesignRower;
            }
            set
            {
                _UserDesignRower = value;
            }
        }

        private string _Language;
        public string Language
        {
            get
            {
                return _Language;
            }
            set
            {
                _Language = value;
            }
        }

        private int _LastExportType;
        public int LastExportType
        {
            get
            {
                return _LastExportType;
            }
            set
            {
                _LastExportType = value;
            }
        }

        /// <summary>
        /// Not set in the constructor, so it starts at 0 unless the XML supplies a value.
        /// </summary>
        private double _ExportLaps;
        /// <summary>
        /// Lap length (km) the export screen last used; 0: no laps.
        /// </summary>
        public double ExportLaps
        {
            get
            {
                return _ExportLaps;
            }
            set
            {
                _ExportLaps = value;
            }
        }

        private bool _EnableBingMaps3D;
        public bool EnableBingMaps3D
        {
            get
            {
                return _EnableBingMaps3D;
            }
            set
            {
                _EnableBingMaps3D = value;
            }
        }

        private bool _EnableBingMaps2D;
        public bool EnableBingMaps2D
        {
            get
            {
                return _EnableBingMaps2D;
            }
            set
            {
                _EnableBingMaps2D = value;
            }
        }

        private int _renderQuality;
        public int RenderQuality
        {
            get
            {
                return _renderQuality;
            }
            set
            {
                _renderQuality = value;
            }
        }

        private bool _ShowBuildings;
        public bool ShowBuildings
        {
            get
            {
                return _ShowBuildings;
            }
            set
            {
                _ShowBuildings = value;
            }
        }

        private bool _ShowTrees;
        public bool ShowTrees
        {
            get
            {
                return _ShowTrees;
            }
            set
            {
                _ShowTrees = value;
            }
        }

        private bool _UseAnisotropicFiltering;
        public bool UseAnisotropicFiltering
        {
            get
            {
                return _UseAnisotropicFiltering;
            }
            set
            {
                _UseAnisotropicFiltering = value;
            }
        }

        private bool _ShowMiniMap;
        public bool ShowMiniMap
        {
            get
            {
                return _ShowMiniMap;
            }
            set
            {
                _ShowMiniMap = value;
            }
        }

        private bool _ShowAtmosphere;
        public bool ShowAtmosphere
        {
            get
            {
                return _ShowAtmosphere;
            }
            set
            {
                _ShowAtmosphere = value;
            }
        }

        private bool _ShowShadows;
        public bool ShowShadows
        {
            get
            {
                return _ShowShadows;
            }
            set
            {
                _ShowShadows = value;
            }
        }

        private bool _ShowSigns;
        public bool ShowSigns
        {
            get
            {
                return _ShowSigns;
            }
            set
            {
                _ShowSigns = value;

            }
        }

        private bool _ShowDriverNames;
        public bool ShowDriverNames
        {
            get
            {
                return _ShowDriverNames;
            }
            set
            {
                _ShowDriverNames = value;
            }
        }

        

        private bool _ShowARVideoContent;
        public bool ShowARVideoContent
        {
            get
            {
                return _ShowARVideoContent;
            }
            set
            {
                _ShowARVideoContent = value;
                // Raises a change notification, as ShowARVideoContentOnlineRace does; the other
                // display flags in this region stay silent.
                OnPropertyChanged("ShowARVideoContent");
            }
        }

        private bool _ShowARVideoContentOnlineRace;
        public bool ShowARVideoContentOnlineRace
        {
            get
            {
                return _ShowARVideoContentOnlineRace;
            }
            set
            {
                _ShowARVideoContentOnlineRace = value;
                OnPropertyChanged("ShowARVideoContentOnlineRace");
            }
        }

        private bool _ShowHeightProfile;
        public bool ShowHeightProfile
        {
            get
            {
                return _ShowHeightProfile;
            }
            set
            {
                _ShowHeightProfile = value;
            }
        }

        private bool _ShowUserList;
        public bool ShowUserList
        {
            get
            {
                return _ShowUserList;
            }
            set
            {
                _ShowUserList = value;
            }
        }

        private bool _ShowTrainingUserStatusInFullscreen;
        public bool ShowTrainingUserStatusInFullscreen
        {
            get
            {
                return _ShowTrainingUserStatusInFullscreen;
            }
            set
            {
                _ShowTrainingUserStatusInFullscreen = value;
            }
        }

        private bool _ShowVideoOverMap;
        public bool ShowVideoOverMap
        {
            get
            {
                return _ShowVideoOverMap;
            }
            set
            {
                _ShowVideoOverMap = value;
            }
        }

        private bool _ShowBingOverVideo;
        public bool ShowBingOverVideo
        {
            get
            {
                return _ShowBingOverVideo;
            }
            set
            {
                _ShowBingOverVideo = value;
            }
        }

        //Zoomstaerke
        private double _fontSizeFactor;
        public double FontSizeFactor
        {
            get
            {
                return _fontSizeFactor;
            }
            set
            {
                _fontSizeFactor = value;
            }
        }

        private double _fullscreenFontSizeFactor;
        public double FullscreenFontSizeFactor
        {
            get
            {
                return _fullscreenFontSizeFactor;
            }
            set
            {
                _fullscreenFontSizeFactor = value;
            }
        }

        private string _Voice;
        public string Voice
        {
            get
            {
                return _Voice;
            }
            set
            {
                _Voice = value;
            }
        }

        /// <summary>
        /// Not set in the constructor, so speech starts inactive unless the XML enables it.
        /// </summary>
        private bool _speechActive;
        public bool SpeechActive
        {
            get
            {
                return _speechActive;
            }
            set
            {
                _speechActive = value;
            }
        }

        private int _StudioDeviceType;
        public int StudioDeviceType
        {
            get
            {
                return _StudioDeviceType;
            }
            set
            {
                _StudioDeviceType = value;
            }
        }

        private bool _StudioRealisticCalculation;
        public bool StudioRealisticCalculation
        {
            get
            {
                return _StudioRealisticCalculation;
            }
            set
            {
                _StudioRealisticCalculation = value;
            }
        }

        private int _StudioPowerFactor;
        public int StudioPowerFactor
        {
            get
            {
                return _StudioPowerFactor;
            }
            set
            {
                _StudioPowerFactor = value;
            }
        }

        private int _StudioMinPower;
        public int StudioMinPower
        {
            get
            {
                return _StudioMinPower;
            }
            set
            {
                _StudioMinPower = value;
            }
        }

        private int _StudioGearSet;
        public int StudioGearSet
        {
            get
            {
                return _StudioGearSet;
            }
            set
            {
                _StudioGearSet = value;
            }
        }

        private int _StudioStartBrakeLevel;
        public int StudioStartBrakeLevel
        {
            get
            {
                return _StudioStartBrakeLevel;
            }
            set
            {
                _StudioStartBrakeLevel = value;
            }
        }



        /// <summary>
        /// Exposed without a setter, so callers and XmlSerializer can change the list's contents
        /// but cannot replace the list itself; loadConfig edits its items by index.
        /// </summary>
        private List<StudioDeviceUser> _StudioUsers;
        public List<StudioDeviceUser> StudioUsers
        {
            get
            {
                return _StudioUsers;
            }
        }

        private bool _studioSetCamToFirstUser;
        public bool StudioSetCamToFirstUser
        {
            get
            {
                return _studioSetCamToFirstUser;
            }
            set
            {
                _studioSetCamToFirstUser = value;
            }
        }

        private List<CameraPosition> _CameraPositions;
        public List<CameraPosition> CameraPositions
        {
            get
            {
                return _CameraPositions;
            }
        }

        /// <summary>
        /// Returns true as soon as one camera has UseMap2D set. With an empty list, both this
        /// method and Has3DCamera return false.
        /// </summary>
        public bool Has2DCamera()
        {
            foreach (CameraPosition cam in _CameraPositions)
            {
                if (cam.UseMap2D)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when at least one camera does not use the 2D map; a mixed list makes both
        /// this method and Has2DCamera true.
        /// </summary>
        public bool Has3DCamera()
        {
            foreach (CameraPosition cam in _CameraPositions)
            {
                if (!cam.UseMap2D)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Getter-only like the other lists, so deserialization adds zone entries to the list
        /// created in the constructor.
        /// </summary>
        private List<ZoneConfig> _ZoneConfig;
        public List<ZoneConfig> ZoneConfigs
        {
            get
            {
                return _ZoneConfig;
            }
        }

        private bool _ZoneGeneralShow;
        public bool ZoneGeneralShow
        {
            get
            {
                return _ZoneGeneralShow;
            }
            set
            {
                _ZoneGeneralShow = value;
            }
        }

      

        /// <summary>
        /// Not set in the constructor, so it holds ViewState's default value until the XML or a
        /// caller assigns one; the same applies to _chatState.
        /// </summary>
        private ViewState _viewState;
        public ViewState MainViewState 
        {
            get
            {
                return _viewState;
            }
            set
            {
                _viewState = value;
            }
        }

        private ChatWindowState _chatState;
        public ChatWindowState ChatState
        {
            get
            {
                return _chatState;
            }
            set
            {
                _chatState = value;
            }
        }

       

        private int _RecordingUserID;
        public int RecordingUserID
        {
            get
            {
                return _RecordingUserID;
            }
            set
            {
                _RecordingUserID = value;
            }
        }

        private bool _DetectionProblems;
        public bool DetectionProblems
        {
            get
            {
                return _DetectionProblems;
            }
            set
            {
                _DetectionProblems = value;
            }
        }

        private string _DevicePort;
        public string DevicePort
        {
            get
            {
                return _DevicePort;
            }
            set
            {
                _DevicePort = value;
            }
        }


        private VideoPlayer _videoPlayer;
        public VideoPlayer MediaPlayer
        {
            get
            {
                return _videoPlayer;
            }
            set
            {
                _videoPlayer = value;
            }
        }

        private string _betaKey;
        public string BetaKey
        {
            get
            {
                return _betaKey;
            }
            set
            {
                _betaKey = value;
            }
        }

        /// <summary>
        /// GetTableConfig and SetTableConfig search this list by TableName; the getter also lets
        /// XmlSerializer fill it.
        /// </summary>
        private List<TableConfig> _TableConfigs;
        public List<TableConfig> TableConfigs
        {
            get
            {
                return _TableConfigs;
            }
        }

        private EvaluationConfig _evaluation;
        public EvaluationConfig Evaluation
        {
            get
            {
                return _evaluation;
            }
            set
            {
                _evaluation = value;
            }
        }

        private KeyboardConfig _keyboardConfig;
        public KeyboardConfig Keyboard
        {
            get
            {
                return _keyboardConfig;
            }
            set
            {
                _keyboardConfig = value;
            }
        }

        private List<ANTPlusHeartRateConfig> _antPlusHeartRate;

		/// <summary>
		/// Serializes each list entry as an HRDevice element; renaming it would stop existing files
		/// from being read into this list.
		/// </summary>
		[XmlArrayItem(ElementName = "HRDevice")]
		public List<ANTPlusHeartRateConfig> AntPlusHeartRate
		{
            get
            {
                return _antPlusHeartRate;
            }
            set
            {
                _antPlusHeartRate = value;
            }
        }

        private string syncUserAccount;
        public string SyncUserAccount
        {
            get
            {
                return syncUserAccount;
            }
            set
            {
                syncUserAccount = value;
            }
        }

        private string syncPassword;
        /// <summary>
        /// Exposes the stored Base64 ciphertext so XmlSerializer can save it; SetSyncPassword and
        /// GetSyncPassword convert to and from the plain text.
        /// </summary>
        public string SyncPassword
        {
            get
            {
                return syncPassword;
            }
            set
            {
                syncPassword = value;
            }
        }

        #region SyncPassword Implementation

        /// <summary>
        /// Prepends a fixed 17-character prefix to pw, encrypts the UTF-8 bytes through the native
        /// coder registered under the name "syncpw", and stores the result as Base64. The coder is
        /// initialised just before and released just after, with the same byte array passed as both
        /// of initCoder's byte arguments. GetSyncPassword repeats exactly this setup to read the
        /// value back.
        /// </summary>
        public void SetSyncPassword(string pw)
        {
            string temp = "SALT_PLACEHOLDER_" + pw;
            byte[] data = System.Text.Encoding.UTF8.GetBytes (temp);
            byte[] initial = System.Text.Encoding.UTF8.GetBytes ("SYNC_KEY_PLACEHOLDER");
            Manager.NativeImplementation.initCoder("syncpw", initial, initial);
            byte[] ret = Manager.NativeImplementation.encrypt("syncpw", data, 0, data.Length);
            syncPassword = Convert.ToBase64String(ret);
            Manager.NativeImplementation.uninitCoder("syncpw");
        }

        /// <summary>
        /// Reverses SetSyncPassword: it decodes the Base64, decrypts with a coder set up the same
        /// way, and releases the coder before turning the bytes back into UTF-8 text.
        /// </summary>
        public string GetSyncPassword()
        {
            // A stored value that is not valid Base64 makes Convert.FromBase64String throw
            // FormatException, and this method does not catch it.
            byte[] data = Convert.FromBase64String(syncPassword);
            byte[] initial = System.Text.Encoding.UTF8.GetBytes("SYNC_KEY_PLACEHOLDER");
            Manager.NativeImplementation.initCoder("syncpw", initial, initial);
            byte[] ret = Manager.NativeImplementation.decrypt("syncpw", data, 0, data.Length);
            Manager.NativeImplementation.uninitCoder("syncpw");
            string rt = System.Text.Encoding.UTF8.GetString(ret, 0, ret.Length);
            // Drops the 17-character prefix that SetSyncPassword adds; a result of 17 characters
            // or fewer yields an empty string. For example, pw "abc" decrypts to the prefix plus
            // "abc", 20 characters in all, and "abc" is returned.
            if (rt.Length > 17)
            {
                return rt.Substring(17);
            }
            return "";
        }

        /// <summary>
        /// Requires a non-empty account and a password that decrypts to at least one character, so
        /// every call runs the full decryption.
        /// </summary>
        public bool HasSyncAccount()
        {
            return (!String.IsNullOrEmpty(syncUserAccount) && !String.IsNullOrEmpty(GetSyncPassword()));
        }

        #endregion

        #endregion
    }
}
