using GARVATRO.Database;
using GARVATRO.Device;
using GARVATRO.TrainingController;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PELLERIX.Common;
using GARVATRO.Controls;
using GARVATRO.CourseManager;

namespace GARVATRO {
    /// <summary>
    /// Derives from PropertyNotifyBase so that OnPropertyChanged notifications for AppTitle,
    /// IsDemo, Configuration and ModalVisible reach WPF bindings. The private constructor forces
    /// all access through Instance or getInstance.
    /// </summary>
    public class GARVATROModel : PropertyNotifyBase {

        /// <summary>
        /// An empty string means the attribute has not been read yet, so AppTitle and AppCopyright
        /// read the assembly attribute on first use and keep the result here.
        /// </summary>
        private string _appTitle = "";
        private string _appCopyright = "";
        /// <summary>
        /// Font sizes and colors are created together with the model and exposed read-only, so
        /// every binding shares one object of each for the app's lifetime.
        /// </summary>
        private GARVATROFontSizes _fontSizes = new GARVATROFontSizes();
        private GARVATROColors _colors = new GARVATROColors();


        /// <summary>
        /// The constructor stays empty and all wiring happens in Init, which runs after the
        /// instance field is assigned. As a result, objects built during Init that read Instance
        /// get this same object instead of constructing a second one.
        /// </summary>
        private GARVATROModel() {
            
        }

        #region Singleton
        private static GARVATROModel instance;
        private bool _modalVisible = false;
        /// <summary>
        /// Set at the very start of Init, before anything is built, so a re-entrant Instance read
        /// made while Init creates its objects returns at once instead of running Init again.
        /// </summary>
        private bool initCalled = false;

        /// <summary>
        /// Creates the model on first use and runs Init exactly once per instance. For example,
        /// calling getInstance() and then Instance makes the first call leave initCalled false, and
        /// the second call runs Init on that same object.
        /// </summary>
        public static GARVATROModel Instance {
            get {
                if (instance == null) {
                    instance = new GARVATROModel();
                }
                if (!instance.initCalled) {
                    instance.Init();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns or creates the instance without running Init. Until something reads Instance,
        /// TrainingController, View, Controller and OnlineView stay null and ControlsModel is not
        /// wired.
        /// </summary>
        public static GARVATROModel getInstance() {
            if (instance == null) {
                instance = new GARVATROModel();
            }
            return instance;
        }


        /// <summary>
        /// Tears down in a fixed order: the training controller, the _syncManager field if set
        /// (cleared afterwards so a second pass skips it), heart-rate tracking, the data model's
        /// online client and services, then OnShutDown subscribers, and ControlsModel last. It
        /// dereferences instance and _trainingController directly, so calling it before Instance
        /// has run Init throws a NullReferenceException.
        /// </summary>
        public static void shutdown() {
            instance._trainingController.Dispose();

            if (instance._syncManager != null) {
                instance._syncManager.Dispose();
                instance._syncManager = null;
            }

            HeartRateTracker.Shutdown();
            GARVATRO.DataModel.GARVATRODataModel.Instance.OnlineClient.Dispose();
            GARVATRO.DataModel.GARVATRODataModel.Instance.Services.Dispose();
            // Subscribers run through Helper.callDelegateSync after the online client and services
            // have been disposed, so a handler cannot rely on them. ControlsModel has not yet been
            // shut down at this point.
            if (instance._onShutdown != null)
                Helper.callDelegateSync(instance._onShutdown, instance, null);
            // now shutdown Controls
            GARVATRO.Controls.ControlsModel.Instance.shutdown();
        }

        /// <summary>
        /// The view model must exist before the ControlsModel assignments below read its commands,
        /// which is why the objects are created first and the wiring comes after.
        /// </summary>
        private void Init() {
            initCalled = true;
            _trainingController = new GARVATRO.TrainingController.Controller();
            this._ViewModel = new ViewModel();
            this._controller = new Controller();
            this._onlineModel = new OnlineModel();

            // ControlsModel receives delegates bound to this object's showModal and removeModal,
            // so controls that raise them stack and unstack overlays in this model's ModalContent
            // grid.
            Controls.ControlsModel.Instance.CloseModalControlEvent = new CloseModalControl(this.removeModal);
            Controls.ControlsModel.Instance.ShowModalControlEvent = new ShowModalControl(this.showModal);

            // Commands are copied by reference from the view model, so ControlsModel holds the
            // very same command objects, with the view model's handlers and state.
            Controls.ControlsModel.Instance.TrainingReportCommand = this._ViewModel.TrainingReportCommand;
            Controls.ControlsModel.Instance.EvaluateTrainingCommand = this._ViewModel.EvaluateTrainingCommand;
            Controls.ControlsModel.Instance.BackCommand = this._ViewModel.UserViewBackCommand;
            // Event subscriptions are attached only here. Because Init runs once per instance,
            // each handler is attached once.
            Controls.ControlsModel.Instance.ShowWaitingEvent += new ShowWaitingHandler(Instance_ShowWaitingEvent);
            Controls.ControlsModel.Instance.ImportCardCommand = _ViewModel.ImportCardCommand;
            Controls.ControlsModel.Instance.ImportUSBCommand = _ViewModel.ImportUSBCommand;
            Controls.ControlsModel.Instance.ShowUserDataCommand = _ViewModel.ShowUserDataCommand;
            Controls.ControlsModel.Instance.ShowProgramsCommand = _ViewModel.ShowProgramsCommand;
            Controls.ControlsModel.Instance.ShowTrainingSessionsCommand = _ViewModel.ShowTrainingSessionsCommand;
            Controls.ControlsModel.Instance.EditProgramCommand = _ViewModel.EditExternProgramCommand;
            Controls.ControlsModel.Instance.SaveTrainingZones = _ViewModel.SaveTrainingZones;
            // The title is copied as a string at this moment, so later license changes reach
            // ControlsModel only through LicenseUpdated.
            Controls.ControlsModel.Instance.AppTitle = AppTitle;
            Controls.ControlsModel.Instance.OnNeedSync += new EventHandler(Instance_OnNeedSync);
            DeviceFactory.Instance.OnANTDeviceNeedsCalibration += new ANTDeviceNeedsCalibrationEvent(Instance_OnANTDeviceNeedsCalibration);

            // Localized labels are read from Application.Current.Resources into Manager's static
            // fields, so the WPF application and its resources must be loaded before the first
            // Instance access. A missing key leaves the field null, because the lookup returns
            // null and the cast keeps it. IPN_WEEK comes from the key IPN_Woche, and the
            // COURSETYPE_ fields come from COURSE_TYPE_ keys.
            Manager.IPN_WEEK = (string)Application.Current.Resources["IPN_Woche"];
            Manager.COURSE_ONLINE = (string)Application.Current.Resources["COURSE_ONLINE"];
            Manager.COURSE_USER = (string)Application.Current.Resources["COURSE_USER"];
            Manager.COURSE_PORTAL = (string)Application.Current.Resources["COURSE_PORTAL"];
            Manager.IPN_PROGRAM = (string)Application.Current.Resources["IPN_PROGRAM"];
            Manager.IPN_PROGRAM_HEALTH = (string)Application.Current.Resources["IPN_PROGRAM_HEALTH"];
            Manager.IPN_PROGRAM_PERFORMANCE = (string)Application.Current.Resources["IPN_PROGRAM_PERFORMANCE"];
            Manager.IPN_COURSE_COMMENT = (string)Application.Current.Resources["IPN_COURSE_COMMENT"];            
            Manager.COURSETYPE_COACHING = (string)Application.Current.Resources["COURSE_TYPE_COACHING"];
            Manager.COURSETYPE_PROGRAMS = (string)Application.Current.Resources["COURSE_TYPE_PROGRAMS"];
            Manager.COURSETYPE_TOURS = (string)Application.Current.Resources["COURSE_TYPE_TOURS"];
            Manager.COURSETYPE_TESTS = (string)Application.Current.Resources["COURSE_TYPE_TESTS"];


        }

        /// <summary>
        /// Forwards a sync request from ControlsModel straight to DataModel's SyncManager.DoSync,
        /// on whichever thread raised OnNeedSync.
        /// </summary>
        private void Instance_OnNeedSync(object sender, EventArgs e) {
            SyncManager.DoSync();
        }

        /// <summary>
        /// A trainer reports (ANT+ FE-C status) that it needs calibrating: its device gets the
        /// calibration dialog, on the UI thread.
        /// </summary>
        private void Instance_OnANTDeviceNeedsCalibration(GARVATRO.Device.ANT.ANTDevice device) {
            Helper.callDelegate(new Action(() => {
                // The device is matched by reference against each wrapper's GetANTDevice() result.
                // If no entry in the DeviceFactory list wraps it, no dialog appears.
                DeviceBase dev = DeviceFactory.Instance.Devices.Find(d => d.GetANTDevice() == device);
                if (dev != null)
                    DeviceCalibration.ShowCalibration(dev);
            }));
        }

        /// <summary>
        /// Custom accessors store handlers in the private _newFirmwareAvailable delegate field.
        /// </summary>
        public event EventHandler NewFirmwareAvailable {
            add {
                _newFirmwareAvailable += value;
            }
            remove {
                _newFirmwareAvailable -= value;
            }
        }

        /// <summary>
        /// Returns false while firmwareCheckRunning is set, and also when any exception occurs;
        /// otherwise it returns true. When no check is running, the loop returns true on an entry
        /// equal to 1; if it finds none, the last line returns !false, which is also true. Example:
        /// no check running and all entries 0, so the loop finds nothing and the method returns
        /// true.
        /// </summary>
        public bool CheckFirmwares() {
            try {
                // The device map is built on the first call only and reused afterwards, so devices
                // listed later are not added here. Demo and ghost devices are skipped, and each
                // remaining device is entered by its Handle with the value 0. Two devices sharing
                // a Handle collapse into one entry, because the indexer overwrites.
                if (firmwareDeviceList == null) {
                    firmwareDeviceList = new Dictionary<int, int>();
                    foreach (DeviceBase db in DataModel.DeviceList) {
                        if (db.isDemoDevice()) continue;
                        if (db.isGhostDevice()) continue;
                        DeviceFactory.DeviceList.getDeviceByID(db.getDeviceID());
                        firmwareDeviceList[db.Handle] = 0;
                    }
                }
                bool firmwareCheckRunningBefore = firmwareCheckRunning;
                if (!firmwareCheckRunning) {
                    foreach (KeyValuePair<int, int> pair in firmwareDeviceList) {
                        if (pair.Value == 1)
                            return true;
                    }
                }
                return !firmwareCheckRunningBefore;
            } catch (Exception e) {
                Trace.WriteLine("GARVATRO::GARVATROModel::CheckFirmwares: " + e.Message);
                Trace.WriteLine(e.StackTrace);
            }
            return false;
        }


        #endregion


        #region GUI Helper

        /// <summary>
        /// Both overloads forward to MainWindow, so MainWindow must be assigned first. This
        /// overload passes no message.
        /// </summary>
        public void ShowWaiting(bool show) {
            MainWindow.ShowWaiting(show);
        }


        public void ShowWaiting(bool show, string message, bool withAbort = false) {
            MainWindow.ShowWaiting(show, message, withAbort);
        }

        /// <summary>
        /// Static, and reads instance.MainWindow without checks, so both the instance and
        /// MainWindow must exist. This method shows the AppStarting cursor, ShowWait shows the Wait
        /// cursor, and passing false restores Arrow in both.
        /// </summary>
        public static void ShowWaitCursor(bool show) {
            instance.MainWindow.Cursor = show ? Cursors.AppStarting : Cursors.Arrow;
        }

        public static void ShowWait(bool show) {
            instance.MainWindow.Cursor = show ? Cursors.Wait : Cursors.Arrow;
        }

        /// <summary>
        /// Adapter for ControlsModel.ShowWaitingEvent. It always passes withAbort as false, so
        /// waits started from ControlsModel offer no abort.
        /// </summary>
        private void Instance_ShowWaitingEvent(bool show, string msg) {
            this.ShowWaiting(show, msg);
        }

        /// <summary>
        /// Looks up the key in the application resources and casts the result to string. A missing
        /// key returns null, and a resource that is not a string throws InvalidCastException.
        /// </summary>
        public static string GetResource(string key) {
            return (string)Application.Current.Resources[key];
        }
        #endregion

        #region Properties

        public GARVATROFontSizes FontSizes {
            get { return _fontSizes; }
        }

        public GARVATROColors Colors {
            get { return _colors; }
        }

        /// <summary>
        /// Reading each property into a discard forces its lazy getter to build these nine controls
        /// now instead of on first display; controls not listed stay lazy. ControlsModel
        /// initializes its own controls afterwards.
        /// </summary>
        public void initControls() {
            _ = StartmenuControl;
            _ = MessageBox;
            _ = UserMenuControl;
            _ = UserInfoControl;
            _ = TrainingSelectionControl;
            _ = TrainingControl;
            _ = AnimationControl;
            _ = FullScreenWindow;
            _ = PanelMenuControl;
            Controls.ControlsModel.Instance.initControls();
        }

        /// <summary>
        /// Set by the hosting window. ShowWaiting and the cursor helpers dereference it without a
        /// null check.
        /// </summary>
        public MainWindow MainWindow {
            get {
                return _mainWindow;
            }
            set {
                _mainWindow = value;
            }
        }

        /// <summary>
        /// Makes sure the world SID's account holds an Allow FullControl rule on the file. The SID
        /// is translated to its local NTAccount name so it compares against rule identities, which
        /// are also requested as NTAccount. Both explicit and inherited rules are inspected.
        /// </summary>
        private void setFileSecutiry(FileInfo fi) {
            try {
                string sworldAccountName = (new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)) as NTAccount).ToString();
                FileSecurity fileSecurity = fi.GetAccessControl();
                AuthorizationRuleCollection rules = fileSecurity.GetAccessRules(true, true, typeof(System.Security.Principal.NTAccount));
                bool userAuthFound = false;
                bool userAuthFullControlFound = false;
                // A rule for the account counts as full control only when it is Allow and its
                // rights equal FullControl exactly. A Deny rule or a narrower Allow rule marks the
                // account as found but without full control.
                foreach (AuthorizationRule authRule in rules) {
                    if (authRule is FileSystemAccessRule) {
                        FileSystemAccessRule fsauthRule = (FileSystemAccessRule)authRule;
                        if (fsauthRule.IdentityReference.Value == sworldAccountName) {
                            userAuthFound = true;
                            if (fsauthRule.AccessControlType == AccessControlType.Allow && fsauthRule.FileSystemRights == FileSystemRights.FullControl) {
                                userAuthFullControlFound = true;
                            }
                        }
                    }
                }
                // With no rule at all, a new Allow FullControl rule is added. When rules exist but
                // none grants full control, ResetAccessRule replaces that account's rules with the
                // single Allow FullControl rule.
                if (!userAuthFound) {
                    fileSecurity.AddAccessRule(new FileSystemAccessRule(sworldAccountName, FileSystemRights.FullControl, AccessControlType.Allow));
                }
                else {
                    if (!userAuthFullControlFound) {
                        fileSecurity.ResetAccessRule(new FileSystemAccessRule(sworldAccountName, FileSystemRights.FullControl, AccessControlType.Allow));
                    }
                }
                // The descriptor is written back even when nothing changed. Any exception,
                // including one from the SID translation or from SetAccessControl, is swallowed,
                // and the file keeps whatever rules it had.
                fi.SetAccessControl(fileSecurity);
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Applies the same rule check as setFileSecutiry to the directory itself, then recurses
        /// into every subdirectory and file beneath it.
        /// </summary>
        private void setDirectorySecurity(DirectoryInfo di) {
            try {
                string sworldAccountName = (new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)) as NTAccount).ToString();
                DirectorySecurity directorySecurity = di.GetAccessControl();
                AuthorizationRuleCollection rules = directorySecurity.GetAccessRules(true, true, typeof(System.Security.Principal.NTAccount));
                bool userAuthFound = false;
                bool userAuthFullControlFound = false;
                foreach (AuthorizationRule authRule in rules) {
                    if (authRule is FileSystemAccessRule) {
                        FileSystemAccessRule fsauthRule = (FileSystemAccessRule)authRule;
                        if (fsauthRule.IdentityReference.Value == sworldAccountName) {
                            userAuthFound = true;
                            if (fsauthRule.AccessControlType == AccessControlType.Allow && fsauthRule.FileSystemRights == FileSystemRights.FullControl) {
                                userAuthFullControlFound = true;
                            }
                        }
                    }
                }
                if (!userAuthFound) {
                    directorySecurity.AddAccessRule(new FileSystemAccessRule(sworldAccountName, FileSystemRights.FullControl, AccessControlType.Allow));
                }
                else {
                    if (!userAuthFullControlFound) {
                        directorySecurity.ResetAccessRule(new FileSystemAccessRule(sworldAccountName, FileSystemRights.FullControl, AccessControlType.Allow));
                    }
                }
                // The directory's own rules are written before its children are visited. Because
                // the whole body sits in one try, a failure on this directory skips its entire
                // subtree. A failure inside a child's call is caught in that call, and the loop
                // moves on to the next sibling.
                di.SetAccessControl(directorySecurity);
                foreach (DirectoryInfo dsub in di.GetDirectories()) {
                    setDirectorySecurity(dsub);
                }
                foreach (FileInfo fi in di.GetFiles()) {
                    setFileSecutiry(fi);
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Prepares the shared data folder under CommonApplicationData, picks the database path and
        /// opens it through DB.Instance. Returns false with a Trace message if any step throws, and
        /// true otherwise.
        /// </summary>
        public bool InitGARVATRODatabase() {
            string dbfile;
            try {
                DirectoryInfo fi = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)+ "\\ELNERIO\\TourConcept\\");
                // The world account name is resolved before the existence check, so a translation
                // failure aborts initialization and returns false.
                string users = (new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)) as NTAccount).ToString();
                // A new folder gets one Allow FullControl rule built with the three-argument
                // constructor, so the rule has no inheritance flags. An existing folder instead
                // has its whole tree walked by setDirectorySecurity, whose own failures are
                // swallowed and never make this method return false.
                if (!fi.Exists) {
                    fi.Create();
                    DirectorySecurity fileSecurity = fi.GetAccessControl();
                    fileSecurity.AddAccessRule(new FileSystemAccessRule(users, FileSystemRights.FullControl, AccessControlType.Allow));
                    fi.SetAccessControl(fileSecurity);
                } else {
                    setDirectorySecurity(fi);
                }
                // The default file lives in that folder. A configured GlobalDataFolder replaces it
                // only when the value is non-empty and the folder exists. A null value passes the
                // != "" test, but Directory.Exists(null) returns false, so it also falls back to
                // the default.
                dbfile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\ELNERIO\\TourConcept\\ElnerioUsers.db";
                if (GARVATRO.DataModel.Config.Instance.GlobalDataFolder != "" && Directory.Exists(GARVATRO.DataModel.Config.Instance.GlobalDataFolder)) {
                    dbfile = System.IO.Path.Combine(GARVATRO.DataModel.Config.Instance.GlobalDataFolder, "ElnerioUsers.db");
                }
                // The filename must be set before openDB is called.
                DB.Instance.DatabaseFilename = dbfile;
                DB.Instance.openDB();
            } catch (Exception e) {
                Trace.WriteLine("Error in InitGARVATRODatabase: " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The title attribute is read once and cached, but the DEMO suffix is added on every read,
        /// so a change in DemoVersion shows on the next read. Example: a title X with DemoVersion
        /// true yields "X DEMO". Indexing [0] throws if the assembly has no AssemblyTitleAttribute.
        /// </summary>
        public string AppTitle {
            get {
                if (_appTitle == "") {
                    System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                    _appTitle = ((System.Reflection.AssemblyTitleAttribute)myAssembly.GetCustomAttributes(typeof(System.Reflection.AssemblyTitleAttribute), false)[0]).Title;
                }
                return _appTitle + (GARVATRO.DataModel.GARVATRODataModel.DemoVersion ? " DEMO" : "");
            }
        }

        /// <summary>
        /// Call after the license state changes. It raises change notifications for AppTitle and
        /// IsDemo and pushes the new title into ControlsModel, which otherwise keeps the copy taken
        /// in Init.
        /// </summary>
        public void LicenseUpdated() {
            OnPropertyChanged("AppTitle");
            OnPropertyChanged("IsDemo");
            ControlsModel.Instance.AppTitle = AppTitle;
        }

        public string AppCopyright {
            get {
                if (_appCopyright == "") {
                    System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                    _appCopyright = ((System.Reflection.AssemblyCopyrightAttribute)myAssembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false)[0]).Copyright;
                }
                return _appCopyright;
            }
        }

        /// <summary>
        /// Read from the assembly's GuidAttribute on every access, with no caching. Throws if that
        /// attribute is absent.
        /// </summary>
        public string AppGuid {
            get {
                System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                return ((System.Runtime.InteropServices.GuidAttribute)myAssembly.GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false)[0]).Value;
            }
        }

        /// <summary>
        /// Version of the executing assembly as a string; the Update property also passes it to the
        /// Updater.
        /// </summary>
        public string AppVersion {
            get {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public bool IsX64 {
            get {
                return true;
            }
        }

        /// <summary>
        /// While DataModel.NeedDemoActivation is true, this reports false even if DemoVersion is
        /// true. AppTitle still adds the DEMO suffix from DemoVersion alone, so the two can
        /// disagree in that state.
        /// </summary>
        public bool IsDemo {
            get {
                if (DataModel.NeedDemoActivation)
                    return false;
                else
                    return GARVATRO.DataModel.GARVATRODataModel.DemoVersion;
            }
        }

        
        /// <summary>
        /// Both return fields that Init sets, so they are null when the model was obtained only
        /// through getInstance.
        /// </summary>
        public ViewModel View {
            get { return this._ViewModel; }
        }

        public OnlineModel OnlineView {
            get { return this._onlineModel; }
        }

        /// <summary>
        /// Configuration always returns the same Config.Instance, so raising its change
        /// notification is what makes bindings re-read its values after they change.
        /// </summary>
        public void ConfigChanged()
        {
           OnPropertyChanged("Configuration");
        }

        public GARVATRO.DataModel.Config Configuration
        {
            get {                
                return GARVATRO.DataModel.Config.Instance;
            }
        }

        public GARVATRO.DataModel.VideoConfig VideoConfig {
            get {
                    return GARVATRO.DataModel.VideoConfig.Instance;
            }
        }

        /// <summary>
        /// Host grid for modal overlays. It must be assigned before showModal or removeModal run,
        /// since both use it without a null check.
        /// </summary>
        public Grid ModalContent {
            get {
                return _modalContent;
            }
            set {
                _modalContent = value;
            }
        }

        public Controller Controller {
            get {
                return _controller;
            }
        }

        /// <summary>
        /// Reads DataModel's SyncManager on every access. It is separate from the _syncManager
        /// field that shutdown disposes.
        /// </summary>
        public GARVATRO.DataModel.SyncManager SyncManager {
            get { return DataModel.SyncManager; }
        }

        public FunctionDebug FunctionDebug {
            get { return FunctionDebug.Instance; }
        }

        /// <summary>
        /// The setter raises the ModalVisible change notification on every assignment, even when
        /// the value does not change.
        /// </summary>
        public bool ModalVisible {
            get {
                return this._modalVisible;
            }
            set {
                this._modalVisible = value;
                this.OnPropertyChanged("ModalVisible");
            }
        }

        /// <summary>
        /// Puts the control at the top of the modal grid and marks the overlay visible. A control
        /// that is already shown is removed and re-added, which moves it to the end of Children and
        /// so above the others, and no fade runs in that case. Otherwise, unless withoutAnimation
        /// is set, opacity fades from 0 to 1 over one second. Finally the view model marks the
        /// control's key panel active.
        /// </summary>
        public void showModal(UserControl control, bool withoutAnimation = false) {
            bool animate = !withoutAnimation;
            if (this._modalContent.Children.Contains(control)) {
                // control is visible, remove it
                this._modalContent.Children.Remove(control);
                animate = false;
            }
            this.ModalVisible = true;
            this._modalContent.Children.Add(control);
            if (animate) {
                DoubleAnimation da = new DoubleAnimation();
                da.Duration = TimeSpan.FromSeconds(1.0);
                da.From = 0.0;
                da.To = 1.0;
                // The animation keeps its default fill behavior, so after it finishes it goes on
                // holding opacity at 1 until another animation on OpacityProperty replaces it.
                control.BeginAnimation(UserControl.OpacityProperty, da);
            }
            this._ViewModel.setKeyPanelActive(control);
        }

        /// <summary>
        /// Acts only if the modal grid holds the control; otherwise it just recomputes
        /// ModalVisible.
        /// </summary>
        public void removeModal(UserControl control, bool withoutAnimation = false) {
            if (this._modalContent.Children.Contains(control)) {
                // The key panel is deactivated immediately, before any fade starts.
                this._ViewModel.setKeyPanelInactive(control);
                if (!withoutAnimation) {
                    DoubleAnimation da = new DoubleAnimation();
                    da.Duration = TimeSpan.FromSeconds(0.4);
                    da.From = 1.0;
                    da.To = 0.0;
                    // Stop releases the animated value when the 0.4 second fade ends. The
                    // Completed handler then removes the control, recomputes ModalVisible from the
                    // remaining children and resets Opacity to 1, so a later showModal without
                    // animation starts fully visible.
                    da.FillBehavior = FillBehavior.Stop;
                    da.Completed += (o, e) => {
                        this._modalContent.Children.Remove(control);
                        this.ModalVisible = this._modalContent.Children.Count > 0;
                        control.Opacity = 1.0;
                    };
                    control.BeginAnimation(UserControl.OpacityProperty, da);
                } else {
                    this._modalContent.Children.Remove(control);

                    this.ModalVisible = this._modalContent.Children.Count > 0;
                    control.Opacity = 1.0;
                }
            }
            // Runs right away, so during a fade the control is still a child and ModalVisible
            // stays true until the Completed handler recomputes it. Example: with one overlay
            // fading out, Count is 1 here and the flag stays true; when the fade ends, Count is 0
            // and the flag turns false.
            this.ModalVisible = this._modalContent.Children.Count > 0;
        }
        #endregion

        #region Controls



        private MainWindow _mainWindow;
        private ViewModel _ViewModel;
        private Controller _controller;
        private OnlineModel _onlineModel;

        /// <summary>
        /// Backing fields for the screens below. Each is null until its property is first read;
        /// after that the same control object is returned and reused for every later display.
        /// </summary>
        private Startmenu _StartmenuControl;
        private GeneralSettings _GeneralSettingsControl;
        private DeviceDetection _DeviceDetectionControl;
        private DBUserMask _DBUserMaskControl;
        private DBUserGroupMask _DBUserGroupMaskControl;
        private UserSelection _UserSelectionControl;
        private Controls.MessageBoxControl _MessageBox;
        private Password _PasswordControl;
        private Update _UpdateControl;
        private UserMenu _UserMenuControl;
        private UserInfo _UserInfoControl;
        private TrainingSelection _TrainingSelectionControl;
        private Training2 _TrainingControl;
        private TrainingPreSelection _TrainingPreSelectionControl;
        private Controls.EditProgram _EditProgramControl;
        private StudioMode _StudioModeControl;
        private StudioConfig _StudioConfigControl;
        private GARVATROInfo _GARVATROInfoControl;
        private Waiting _WaitingControl;
        private EditProgramInfo _EditProgramInfoControl;
        private CustomizeDevicePrograms _CustomizeDeviceProgramsControl;
        private ImageViewer _ImageViewerControl;
        private SendMessage _SendMessageControl;
        private Messaging _MessagingControl;
        private Lobby _LobbyControl;
        private RaceView _RaceViewControl;
        private CreateRace _CreateRaceControl;
        private RegisterUser _RegisterUserControl;
        private ForgotPassword _ForgotPasswordControl;
        private TextModus _TextModusControl;
        private CameraConfig _CameraConfigControl;
        private AnimationControl2 _AnimationControl;
        private MapEditor _MapEditorControl;
        private LoadGeoObjects _LoadGeoObjectsControl;
        private Fullscreen2 _FullScreenWindow;
        private FullscreenLayoutSettings _FullscreenLayoutSettingsControl;
        private WeightInput _WeightInputControl;
        private EditControlPanel _EditControlPanelControl;
        private CallBot _CallBotControl;
        private PanelMenu _PanelMenuControl;
        private DeviceInfo _DeviceInfoControl;
        private OnlineUserProfile _OnlineUserProfile;
        private ImportSyncUser _ImportSyncUser;
        /// <summary>
        /// _updater is built by the Update property on first read, _syncManager is disposed and
        /// cleared by shutdown when set, and _trainingController is created in Init.
        /// </summary>
        private Updater _updater;
        private KWTremote _garvatroRemote;
        private HeartRateInfoControl _heartRateInfo;
        private DeviceCalibration _deviceCalibration;
        private FTPTrainingSettings _FTPTrainingSettings;
        private ActivationControl _activationControl;
        private RLVDownloader _rlvDownloaderControl;
        private ThemeEditor _themeEditor;
        private StartIPNTestControl _StartIPNTestControl;
        private GARVATRO.DataModel.SyncManager _syncManager;
        private TrainingController.Controller _trainingController;

        /// <summary>
        /// Pattern shared by the screen properties below: create the control on first read, then
        /// return the cached one. WPF controls belong to the thread that creates them, so the first
        /// read must happen on the UI thread that will show the control.
        /// </summary>
        public Startmenu StartmenuControl {
            get {
                if (_StartmenuControl == null) {
                    _StartmenuControl = new Startmenu();
                }
                return _StartmenuControl;
            }
        }

        public GeneralSettings GeneralSettingsControl {
            get {
                if (_GeneralSettingsControl == null) {
                    _GeneralSettingsControl = new GeneralSettings();
                }
                return _GeneralSettingsControl;
            }
        }

        public DeviceDetection DeviceDetectionControl {
            get {
                if (_DeviceDetectionControl == null) {
                    _DeviceDetectionControl = new DeviceDetection();
                }
                return _DeviceDetectionControl;
            }
        }



        public DBUserGroupMask DBUserGroupMaskControl {
            get {
                if (_DBUserGroupMaskControl == null) {
                    _DBUserGroupMaskControl = new DBUserGroupMask();
                }
                return _DBUserGroupMaskControl;
            }
        }


        public DBUserMask DBUserMaskControl {
            get {
                if (_DBUserMaskControl == null) {
                    _DBUserMaskControl = new DBUserMask();
                }
                return _DBUserMaskControl;
            }
        }

        public UserSelection UserSelectionControl {
            get {
                if (_UserSelectionControl == null) {
                    _UserSelectionControl = new UserSelection();
                }
                return _UserSelectionControl;
            }
        }


        /// <summary>
        /// Inside this class the name MessageBox refers to this property, not to
        /// System.Windows.MessageBox.
        /// </summary>
        public Controls.MessageBoxControl MessageBox {
            get {
                if (_MessageBox == null) {
                    _MessageBox = new MessageBoxControl();
                }
                return _MessageBox;
            }
        }


        public Password PasswordControl {
            get {
                if (_PasswordControl == null) {
                    _PasswordControl = new Password();
                }
                return _PasswordControl;
            }
        }


        public Update UpdateControl {
            get {
                if (_UpdateControl == null) {
                    _UpdateControl = new Update();
                }
                return _UpdateControl;
            }
        }


        public UserMenu UserMenuControl {
            get {
                if (_UserMenuControl == null) {
                    _UserMenuControl = new UserMenu();
                }
                return _UserMenuControl;
            }
        }

        public UserInfo UserInfoControl {
            get {
                if (_UserInfoControl == null) {
                    _UserInfoControl = new UserInfo();
                }
                return _UserInfoControl;
            }
        }

        public TrainingSelection TrainingSelectionControl {
            get {
                if (_TrainingSelectionControl == null) {
                    _TrainingSelectionControl = new TrainingSelection();
                }
                return _TrainingSelectionControl;
            }
        }

        /// <summary>
        /// Exposes a Training2 instance under the name TrainingControl. initControls creates it in
        /// advance.
        /// </summary>
        public Training2 TrainingControl {
            get {
                if (_TrainingControl == null) {
                    _TrainingControl = new Training2();
                }
                return _TrainingControl;
            }
        }

        public TrainingPreSelection TrainingPreSelectionControl {
            get {
                if (_TrainingPreSelectionControl == null) {
                    _TrainingPreSelectionControl = new TrainingPreSelection();
                }
                return _TrainingPreSelectionControl;
            }
        }

        public Controls.EditProgram EditProgramControl {
            get {
                if (_EditProgramControl == null) {
                    _EditProgramControl = new Controls.EditProgram();
                }
                return _EditProgramControl;
            }
        }

        public StudioMode StudioModeControl {
            get {
                if (_StudioModeControl == null) {
                    _StudioModeControl = new StudioMode();
                }
                return _StudioModeControl;
            }
        }

        public StudioConfig StudioConfigControl {
            get {
                if (_StudioConfigControl == null) {
                    _StudioConfigControl = new StudioConfig();
                }
                return _StudioConfigControl;
            }
        }

        public GARVATROInfo GARVATROInfoControl {
            get {
                if (_GARVATROInfoControl == null) {
                    _GARVATROInfoControl = new GARVATROInfo();
                }
                return _GARVATROInfoControl;
            }
        }

        public EditProgramInfo EditProgramInfoControl {
            get {
                if (_EditProgramInfoControl == null) {
                    _EditProgramInfoControl = new EditProgramInfo();
                }
                return _EditProgramInfoControl;
            }
        }

        public CustomizeDevicePrograms CustomizeDeviceProgramsControl {
            get {
                if (_CustomizeDeviceProgramsControl == null) {
                    _CustomizeDeviceProgramsControl = new CustomizeDevicePrograms();
                }
                return _CustomizeDeviceProgramsControl;
            }
        }

        public ImageViewer ImageViewerControl {
            get {
                if (_ImageViewerControl == null) {
                    _ImageViewerControl = new ImageViewer();
                }
                return _ImageViewerControl;
            }
        }

        public Messaging MessagingControl {
            get {
                if (_MessagingControl == null) {
                    _MessagingControl = new Messaging();
                }
                return _MessagingControl;
            }
        }

        public SendMessage SendMessageControl {
            get {
                if (_SendMessageControl == null) {
                    _SendMessageControl = new SendMessage();
                }
                return _SendMessageControl;
            }
        }

        public Lobby LobbyControl {
            get {
                if (_LobbyControl == null) {
                    _LobbyControl = new Lobby();
                }
                return _LobbyControl;
            }
        }

        public RaceView RaceViewControl {
            get {
                if (_RaceViewControl == null) {
                    _RaceViewControl = new RaceView();
                }
                return _RaceViewControl;
            }
        }

        public CreateRace CreateRaceControl {
            get {
                if (_CreateRaceControl == null) {
                    _CreateRaceControl = new CreateRace();
                }
                return _CreateRaceControl;
            }
        }

        public RegisterUser RegisterUserControl {
            get {
                if (_RegisterUserControl == null) {
                    _RegisterUserControl = new RegisterUser();
                }
                return _RegisterUserControl;
            }
        }

        public ForgotPassword ForgotPasswordControl {
            get {
                if (_ForgotPasswordControl == null) {
                    _ForgotPasswordControl = new ForgotPassword();
                }
                return _ForgotPasswordControl;
            }
        }

        public TextModus TextModusControl {
            get {
                if (_TextModusControl == null) {
                    _TextModusControl = new TextModus();
                }
                return _TextModusControl;
            }
        }

        public AnimationControl2 AnimationControl {
            get {
                if (_AnimationControl == null) {
                    _AnimationControl = new AnimationControl2();
                }
                return _AnimationControl;
            }
        }

        public CameraConfig CameraConfigControl {
            get {
                if (_CameraConfigControl == null) {
                    _CameraConfigControl = new CameraConfig();
                }
                return _CameraConfigControl;
            }
        }

        public MapEditor MapEditorControl {
            get {
                if (_MapEditorControl == null) {
                    _MapEditorControl = new MapEditor();
                }
                return _MapEditorControl;
            }
        }

        public LoadGeoObjects LoadGeoObjectsControl {
            get {
                if (_LoadGeoObjectsControl == null) {
                    _LoadGeoObjectsControl = new LoadGeoObjects();
                }
                return _LoadGeoObjectsControl;
            }
        }

        /// <summary>
        /// initControls also creates this window in advance rather than waiting for first use.
        /// </summary>
        public Fullscreen2 FullScreenWindow {
            get {
                if (_FullScreenWindow == null) {
                    _FullScreenWindow = new Fullscreen2();
                }
                return _FullScreenWindow;
            }
        }

        public FullscreenLayoutSettings FullscreenLayoutSettingsControl {
            get {
                if (_FullscreenLayoutSettingsControl == null) {
                    _FullscreenLayoutSettingsControl = new FullscreenLayoutSettings();
                }
                return _FullscreenLayoutSettingsControl;
            }
        }

        public WeightInput WeightInputControl {
            get {
                if (_WeightInputControl == null) {
                    _WeightInputControl = new WeightInput();
                }
                return _WeightInputControl;
            }
        }

        public EditControlPanel EditControlPanelControl {
            get {
                if (_EditControlPanelControl == null) {
                    _EditControlPanelControl = new EditControlPanel();
                }
                return _EditControlPanelControl;
            }
        }

        public CallBot CallBotControl {
            get {
                if (_CallBotControl == null) {
                    _CallBotControl = new CallBot();
                }
                return _CallBotControl;
            }
        }

        public PanelMenu PanelMenuControl {
            get {
                if (_PanelMenuControl == null) {
                    _PanelMenuControl = new PanelMenu();
                }
                return _PanelMenuControl;
            }
        }
        /// <summary>
        /// Unlike the other screens, this control is not created here. It stays null until a caller
        /// assigns it.
        /// </summary>
        public Waiting WaitingControl {
            get { return _WaitingControl; }
            set { _WaitingControl = value; }
        }

        public DeviceInfo DeviceInfoControl{
            get {
                if (_DeviceInfoControl == null) {
                    _DeviceInfoControl = new DeviceInfo();
                }
                return _DeviceInfoControl;
            }
        }

        public OnlineUserProfile OnlineUserProfileControl {
            get {
                if (_OnlineUserProfile == null) {
                    _OnlineUserProfile = new OnlineUserProfile();
                }
                return _OnlineUserProfile;
            }
        }

        public ImportSyncUser ImportSyncUserControl {
            get {
                if (_ImportSyncUser == null) {
                    _ImportSyncUser = new ImportSyncUser();
                }
                return _ImportSyncUser;
            }
        }

        public KWTremote KWTremoteControl{
            get {
                if (_garvatroRemote == null) {
                    _garvatroRemote = new KWTremote();
                }
                return _garvatroRemote;
            }
        }

        public HeartRateInfoControl HeartRateInfoControl {
            get {
                if (_heartRateInfo == null) {
                    _heartRateInfo = new HeartRateInfoControl();
                }
                return _heartRateInfo;
            }
        }

        public DeviceCalibration DeviceCalibrationControl {
            get {
                if (_deviceCalibration == null) {
                    _deviceCalibration = new DeviceCalibration();
                }
                return _deviceCalibration;
            }
        }

        public FTPTrainingSettings FTPTrainingSettingsControl {
            get {
                if (_FTPTrainingSettings == null) {
                    _FTPTrainingSettings = new FTPTrainingSettings();
                }
                return _FTPTrainingSettings;
            }
        }

        public ActivationControl ActivationControl {
            get {
                if (_activationControl == null) {
                    _activationControl = new ActivationControl();
                }
                return _activationControl;
            }
        }

        public RLVDownloader RLVDownloaderControl {
            get {
                if (_rlvDownloaderControl == null) {
                    _rlvDownloaderControl = new RLVDownloader();
                }
                return _rlvDownloaderControl;
            }
        }

        public ThemeEditor ThemeEditorControl {
            get {
                if (_themeEditor== null) {
                    _themeEditor = new ThemeEditor();
                }
                return _themeEditor;
            }
        }

        public StartIPNTestControl StartIPNTestControl {
            get {
                if (_StartIPNTestControl == null) {
                    _StartIPNTestControl = new StartIPNTestControl();
                }
                return _StartIPNTestControl;
            }
        }

        /// <summary>
        /// Returns the data model singleton on every read. DataModel, SyncManager, Configuration
        /// and VideoConfig pass through to other singletons and hold no state of their own in this
        /// model.
        /// </summary>
        public GARVATRO.DataModel.GARVATRODataModel DataModel {
            get { return GARVATRO.DataModel.GARVATRODataModel.Instance; }
        }

        /// <summary>
        /// Null until Init runs.
        /// </summary>
        public GARVATRO.TrainingController.Controller TrainingController {
            get { return _trainingController; }
        }

        /// <summary>
        /// Created on first read with the GARVATRO_UpdateKey setting and AppVersion. Its UserAgent
        /// is set once, at that point, from the data model's Platform.
        /// </summary>
        public PELLERIX.Common.Updater Update {
            get {
                if (_updater == null) {
                    _updater = new PELLERIX.Common.Updater(GARVATRO.Properties.Settings.Default.GARVATRO_UpdateKey, this.AppVersion);
                    _updater.UserAgent = GARVATRO.DataModel.GARVATRODataModel.Platform.UserAgent();
                }
                return _updater;
            }
        }

        

        #endregion

        #region Alarm
        /// <summary>
        /// Private flag that CheckFirmwares reads to choose its result. It starts out false.
        /// </summary>
        private bool firmwareCheckRunning;
        private EventHandler _newFirmwareAvailable;
        /// <summary>
        /// Maps a device Handle to a status number. CheckFirmwares fills it with 0 for each device
        /// it includes and returns true when it finds a value of 1.
        /// </summary>
        private Dictionary<int, int> firmwareDeviceList;
        /// <summary>
        /// Grid assigned through the ModalContent property.
        /// </summary>
        private Grid _modalContent;
        #endregion

        #region ShutDown
        /// <summary>
        /// Backing delegate for OnShutDown. shutdown invokes it only when at least one handler is
        /// attached.
        /// </summary>
        private EventHandler _onShutdown;
        public event EventHandler OnShutDown {
            add { _onShutdown += value; }
            remove { _onShutdown -= value; }
        }
        #endregion


        /// <summary>
        /// Writes an indented snapshot of the current view, user, device, selected course and modes
        /// to Trace. It reads the static field rather than Instance, so it never creates or
        /// initializes the model. Output shape: GARVATROModel, then an indented ViewModel block
        /// listing the CurrentView and CurrentUserView type names, or null.
        /// </summary>
        public static void TraceMemory() {
            Trace.WriteLine("GARVATROModel");
            Trace.Indent();
            if (instance != null) {
                if (instance._ViewModel != null) {
                    Trace.WriteLine("ViewModel");
                    Trace.Indent();
                    Trace.WriteLine("CurrentView: " + (instance._ViewModel.CurrentView != null ? instance._ViewModel.CurrentView.GetType().Name : "null"));
                    Trace.WriteLine("CurrentUserView: " + (instance._ViewModel.CurrentUserView != null ? instance._ViewModel.CurrentUserView.GetType().Name : "null"));
                    Trace.WriteLine("IsFullscreenActive: " + instance._ViewModel.IsFullscreenActive.ToString());
                    Trace.Unindent();
                }
                else {
                    Trace.WriteLine("ViewModel is null");
                }
                // Current user, device and selected course are each null-checked and printed as
                // null when absent.
                if (GARVATRO.DataModel.GARVATRODataModel.Instance != null) {
                    Trace.WriteLine("DataModel");
                    Trace.Indent();
                    if (GARVATRO.DataModel.GARVATRODataModel.Instance.CurrentUser != null) {
                        Trace.WriteLine("CurrentUser: " + GARVATRO.DataModel.GARVATRODataModel.Instance.CurrentUser.ToString());
                    }
                    else {
                        Trace.WriteLine("CurrentUser : null");
                    }
                    if (GARVATRO.DataModel.GARVATRODataModel.Instance.CurrentDevice != null) {
                        Trace.WriteLine("CurrentDevice: " + GARVATRO.DataModel.GARVATRODataModel.Instance.CurrentDeviceName + " " + GARVATRO.DataModel.GARVATRODataModel.Instance.CurrentDevice.getDeviceID().ToString());
                    }
                    else {
                        Trace.WriteLine("CurrentDevice: null");
                    }
                    if (GARVATRO.DataModel.GARVATRODataModel.Instance.SelectedCourse != null) {
                        Trace.WriteLine("Selected Course: " + GARVATRO.DataModel.GARVATRODataModel.Instance.SelectedCourse.Name + " " + GARVATRO.DataModel.GARVATRODataModel.Instance.SelectedCourse.CourseID.ToString());
                    }
                    else {
                        Trace.WriteLine("Selected Course: null");
                    }
                    Trace.WriteLine("OnlineModus: " + GARVATRO.DataModel.GARVATRODataModel.Instance.OnlineModus.ToString());
                    Trace.WriteLine("StudioModus: " + GARVATRO.DataModel.GARVATRODataModel.Instance.StudioModus.ToString());
                    Trace.WriteLine("DataFolder: " + GARVATRO.DataModel.GARVATRODataModel.Instance.DataFolder.ToString());
                    Trace.Unindent();
                }
                else {
                    Trace.WriteLine("DataModel is null");
                }
            }
            else {
                Trace.WriteLine("Instance is null");
            }
            // Matches the Indent after the header line, so Trace's indent level is restored on
            // every path.
            Trace.Unindent();
        }
    }

}
