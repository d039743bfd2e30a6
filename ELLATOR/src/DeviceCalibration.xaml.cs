/*
 * Runs a modal dialog that takes a fitness-equipment trainer through power (zero offset) and
 * resistance (spin-down) calibration over ANT or Bluetooth LE. The static ShowCalibration entry
 * point fills one shared instance held by the application model. It subscribes that instance to
 * the device's property-change events, shows it as a modal and blocks in a nested dispatcher frame
 * until Close or Skip ends that frame. While it is blocked, the two PropertyChanged handlers turn
 * incoming progress and result pages into the dependency properties the XAML binds to. The Start,
 * Abort, Close and Skip commands send calibration pages and move the CalibrationCanStart,
 * CalibrationRunning and CalibrationDone flags, which decide whether each command has any effect.
 */
using GARVATRO.Device;
using GARVATRO.Device.ANT;
using GARVATRO.Device.ANT.FEC;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PELLERIX.CommonPCL;

namespace GARVATRO
{
    public partial class DeviceCalibration : UserControl
    {
        /// <summary>
        /// Nested message loop that ShowCalibration runs while the dialog is open. It is non-null
        /// only during that span, so CloseCalibration and SkipCalibration do nothing outside it.
        /// Setting Continue to false on it makes PushFrame return.
        /// </summary>
        private DispatcherFrame frame;

        /// <summary>
        /// Template parts looked up in OnApplyTemplate; they stay null until the template has been
        /// applied.
        /// </summary>
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        private DateTime? calStarted;

        public DeviceCalibration()
        {
            InitializeComponent();
            // Merging the application resources lets GetSR find localized strings through this
            // control's own Resources. Without the merge, every lookup would fall back to
            // returning the key itself.
            this.Resources.MergedDictionaries.Add(App.Current.Resources);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must supply PART_CloseButton as a Button and PART_Caption as a
            // TextBlock. Otherwise the as cast yields null and the following line throws. The
            // generic close button is collapsed, so the dialog is left through the Close and Skip
            // commands instead.
            this.btClose2 = this.GetTemplateChild("PART_CloseButton") as Button;
            this.btClose2.Visibility = Visibility.Collapsed;

            this.tbCaption = this.GetTemplateChild("PART_Caption") as TextBlock;
            this.tbCaption.Text = GARVATROModel.GetResource("Caption_DeviceCalibration");

            this.bCaptionBorder = this.GetTemplateChild("PART_CaptionBorder") as Border;
        }

        #region Properties

        /// <summary>
        /// The device being calibrated. StartCalibration and AbortCalibration dereference it
        /// without a null check, so ShowCalibration sets it before the dialog is shown.
        /// </summary>
        public static readonly DependencyProperty DeviceProperty =
            DependencyProperty.Register("Device", typeof(DeviceBase), typeof(DeviceCalibration), new PropertyMetadata(null));

        public DeviceBase Device
        {
            get { return (DeviceBase)GetValue(DeviceProperty); }
            set { SetValue(DeviceProperty, value); }
        }

        /// <summary>
        /// Localized status text for the zero offset calibration. It moves through requested or not
        /// requested on open, pending from progress pages, and success or failure from the result
        /// page.
        /// </summary>
        public static readonly DependencyProperty PowerCalibrationStatusProperty =
            DependencyProperty.Register("PowerCalibrationStatus", typeof(string), typeof(DeviceCalibration), new PropertyMetadata(""));

        public string PowerCalibrationStatus
        {
            get { return (string)GetValue(PowerCalibrationStatusProperty); }
            set { SetValue(PowerCalibrationStatusProperty, value); }
        }

        /// <summary>
        /// Same status sequence as PowerCalibrationStatus, for the spin-down calibration.
        /// </summary>
        public static readonly DependencyProperty ResistanceCalibrationStatusProperty =
            DependencyProperty.Register("ResistanceCalibrationStatus", typeof(string), typeof(DeviceCalibration), new PropertyMetadata(""));

        public string ResistanceCalibrationStatus
        {
            get { return (string)GetValue(ResistanceCalibrationStatusProperty); }
            set { SetValue(ResistanceCalibrationStatusProperty, value); }
        }

        /// <summary>
        /// Each Has* flag says whether the paired value has been reported in this session.
        /// ShowCalibration clears them, and the page handlers set them from the incoming data.
        /// </summary>
        public static readonly DependencyProperty HasTemperatureProperty =
            DependencyProperty.Register("HasTemperature", typeof(bool), typeof(DeviceCalibration), new PropertyMetadata(false));

        public bool HasTemperature
        {
            get { return (bool)GetValue(HasTemperatureProperty); }
            set { SetValue(HasTemperatureProperty, value); }
        }

        /// <summary>
        /// Copied from the device page as received, with no unit conversion.
        /// </summary>
        public static readonly DependencyProperty TemperatureProperty =
            DependencyProperty.Register("Temperature", typeof(double), typeof(DeviceCalibration), new PropertyMetadata(0.0));

        public double Temperature
        {
            get { return (double)GetValue(TemperatureProperty); }
            set { SetValue(TemperatureProperty, value); }
        }

        public static readonly DependencyProperty TemperatureStateProperty =
            DependencyProperty.Register("TemperatureState", typeof(string), typeof(DeviceCalibration), new PropertyMetadata(""));

        public string TemperatureState
        {
            get { return (string)GetValue(TemperatureStateProperty); }
            set { SetValue(TemperatureStateProperty, value); }
        }

        public static readonly DependencyProperty HasTargetSpeedProperty =
            DependencyProperty.Register("HasTargetSpeed", typeof(bool), typeof(DeviceCalibration), new PropertyMetadata(false));

        public bool HasTargetSpeed
        {
            get { return (bool)GetValue(HasTargetSpeedProperty); }
            set { SetValue(HasTargetSpeedProperty, value); }
        }

        /// <summary>
        /// Taken from progress pages and scaled by 3.6, the same way CurrentSpeed is.
        /// </summary>
        public static readonly DependencyProperty TargetSpeedProperty =
            DependencyProperty.Register("TargetSpeed", typeof(double), typeof(DeviceCalibration), new PropertyMetadata(0.0));

        public double TargetSpeed
        {
            get { return (double)GetValue(TargetSpeedProperty); }
            set { SetValue(TargetSpeedProperty, value); }
        }

        public static readonly DependencyProperty CurrentSpeedProperty =
            DependencyProperty.Register("CurrentSpeed", typeof(double), typeof(DeviceCalibration), new PropertyMetadata(0.0));

        public double CurrentSpeed
        {
            get { return (double)GetValue(CurrentSpeedProperty); }
            set { SetValue(CurrentSpeedProperty, value); }
        }

        public static readonly DependencyProperty SpeedStateProperty =
            DependencyProperty.Register("SpeedState", typeof(string), typeof(DeviceCalibration), new PropertyMetadata(""));

        public string SpeedState
        {
            get { return (string)GetValue(SpeedStateProperty); }
            set { SetValue(SpeedStateProperty, value); }
        }

        public static readonly DependencyProperty HasTargetSpinDownTimeProperty =
            DependencyProperty.Register("HasTargetSpinDownTime", typeof(bool), typeof(DeviceCalibration), new PropertyMetadata(false));

        public bool HasTargetSpinDownTime
        {
            get { return (bool)GetValue(HasTargetSpinDownTimeProperty); }
            set { SetValue(HasTargetSpinDownTimeProperty, value); }
        }

        /// <summary>
        /// Target spin-down time, taken from progress pages. The achieved time below comes from the
        /// result page. Both are copied as received, and ushort.MaxValue is treated as "no value".
        /// </summary>
        public static readonly DependencyProperty TargetSpinDownTimeProperty =
            DependencyProperty.Register("TargetSpinDownTime", typeof(int), typeof(DeviceCalibration), new PropertyMetadata(0));

        public int TargetSpinDownTime
        {
            get { return (int)GetValue(TargetSpinDownTimeProperty); }
            set { SetValue(TargetSpinDownTimeProperty, value); }
        }

        public static readonly DependencyProperty SpinDownTimeProperty =
            DependencyProperty.Register("SpinDownTime", typeof(int), typeof(DeviceCalibration), new PropertyMetadata(0));

        public int SpinDownTime
        {
            get { return (int)GetValue(SpinDownTimeProperty); }
            set { SetValue(SpinDownTimeProperty, value); }
        }

        /// <summary>
        /// Becomes true after a result page in which a requested spin-down calibration failed.
        /// StartCalibration clears it before each new run.
        /// </summary>
        public static readonly DependencyProperty ShowOnFailureProperty =
            DependencyProperty.Register("ShowOnFailure", typeof(bool), typeof(DeviceCalibration), new PropertyMetadata(false));

        public bool ShowOnFailure
        {
            get { return (bool)GetValue(ShowOnFailureProperty); }
            set { SetValue(ShowOnFailureProperty, value); }
        }

        #endregion

        /// <summary>
        /// Process-wide guard that is true while ShowCalibration is blocked in its frame. A
        /// repeated or re-entrant call during that time returns at once instead of pushing a second
        /// frame on the same shared instance.
        /// </summary>
        private static bool isOpen = false;

        /// <summary>
        /// Blocks the caller until the dialog is closed, while PushFrame keeps pumping dispatcher
        /// messages so the UI stays live; it therefore runs on the UI thread. It returns at once if
        /// a dialog is already open or if Skip was chosen earlier on this shared instance.
        /// </summary>
        public static void ShowCalibration(DeviceBase dev)
        {
            // The instance comes from the application model and is reused on every call, so values
            // from a previous session persist unless they are reset below.
            var dcvm = GARVATROModel.Instance.DeviceCalibrationControl;

            if (isOpen || dcvm.DontAskAgain)
                return;

            dcvm.Device = dev;

            // An ANT device gets the ANT handler attached, and both status texts are seeded from
            // its trainer request flags. For example, a status with only PowerCalibrationRequested
            // set yields Requested for power and NotRequested for resistance.
            var antDev = dev.GetANTDevice();
            if (antDev != null)
            {
                antDev.PropertyChanged += dcvm.Adev_PropertyChanged;

                dcvm.PowerCalibrationStatus = antDev.TrainerPage.TrainerStatus.HasFlag(TrainerStatus.PowerCalibrationRequested)
                    ? dcvm.GetSR("CalibrationState_Requested") : dcvm.GetSR("CalibrationState_NotRequested");
                dcvm.ResistanceCalibrationStatus = antDev.TrainerPage.TrainerStatus.HasFlag(TrainerStatus.ResistanceCalibrationRequested)
                    ? dcvm.GetSR("CalibrationState_Requested") : dcvm.GetSR("CalibrationState_NotRequested");
            }

            // Same seeding for Bluetooth LE. If both lookups return a device, both handlers are
            // attached and these values overwrite the ANT ones.
            var bleDev = dev.GetBLEDevice();
            if (bleDev != null)
            {
                bleDev.PropertyChanged += dcvm.BleDev_PropertyChanged;

                dcvm.PowerCalibrationStatus = bleDev.TrainerPage.TrainerStatus.HasFlag(TrainerStatus.PowerCalibrationRequested)
                    ? dcvm.GetSR("CalibrationState_Requested") : dcvm.GetSR("CalibrationState_NotRequested");
                dcvm.ResistanceCalibrationStatus = bleDev.TrainerPage.TrainerStatus.HasFlag(TrainerStatus.ResistanceCalibrationRequested)
                    ? dcvm.GetSR("CalibrationState_Requested") : dcvm.GetSR("CalibrationState_NotRequested");
            }

            // Only these optional-value flags and the three command flags are reset here.
            // Temperatures, speeds, spin-down times and state texts keep their last values until
            // new pages arrive.
            dcvm.HasTemperature = false;
            dcvm.HasTargetSpeed = false;
            dcvm.HasTargetSpinDownTime = false;

            // Start enabled, running and done off: the fresh state that the command methods check.
            dcvm.CalibrationDone = false;
            dcvm.CalibrationCanStart = true;
            dcvm.CalibrationRunning = false;

            // Set before the modal is shown, so any call arriving while the dialog is up sees it
            // and returns.
            isOpen = true;

            GARVATROModel.Instance.showModal(dcvm, false);

            dcvm.frame = new DispatcherFrame(true);
            // Runs a nested dispatcher loop at this point. The handlers and commands execute
            // inside it, and it returns only after CloseCalibration or SkipCalibration sets
            // Continue to false.
            Dispatcher.PushFrame(dcvm.frame);

            dcvm.frame = null;

            // Both handlers are detached after the loop, so later page updates stop writing into
            // this reused instance.
            if (antDev != null)
                antDev.PropertyChanged -= dcvm.Adev_PropertyChanged;
            if (bleDev != null)
                bleDev.PropertyChanged -= dcvm.BleDev_PropertyChanged;

            GARVATROModel.Instance.removeModal(dcvm, false);

            // Cleared last, so a later call can open the dialog again.
            isOpen = false;
        }

        /// <summary>
        /// Turns Bluetooth LE trainer page updates into display properties. Only the four page
        /// property names below have any effect, and senders that are not BTSmartDevice are ignored
        /// by the type pattern.
        /// </summary>
        private void BleDev_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (calStarted.HasValue)
            {
                var sec = (DateTime.UtcNow - calStarted.Value).TotalSeconds;
            }

            if (sender is BTSmartDevice d)
            {
                switch (e.PropertyName)
                {
                    case "GeneralFEDataPage":
                        if (d.GeneralFEDataPage != null)
                        {
                            // 3.6 is the factor between m/s and km/h; for example, a reported 10
                            // is shown as 36.
                            this.CurrentSpeed = d.GeneralFEDataPage.Speed * 3.6;
                        }
                        break;
                    case "TrainerPage":
                        var tp = d.TrainerPage;
                        break;
                    case "CalibrationPage":
                        // A result page ends the run. success starts true, and each calibration
                        // the trainer flags as requested ANDs in its outcome; if neither is
                        // requested, success stays true. Example: power requested and passed,
                        // resistance requested and failed gives false. CalibrationDone then stays
                        // false and CalibrationCanStart turns true so a retry is possible, with
                        // ShowOnFailure true.
                        if (d.CalibrationPage != null)
                        {
                            this.HasTemperature = d.CalibrationPage.Temperature.HasValue;
                            if (d.CalibrationPage.Temperature.HasValue)
                                this.Temperature = d.CalibrationPage.Temperature.Value;

                            bool success = true;

                            // The request flags are read from the trainer page current when the
                            // result arrives, not from the page that StartCalibration sent.
                            if (d.TrainerPage.TrainerStatus.HasFlag(TrainerStatus.PowerCalibrationRequested))
                            {
                                this.PowerCalibrationStatus = d.CalibrationPage.ZeroOffsetCalibration ? this.GetSR("CalibrationState_Success") : this.GetSR("CalibrationState_Failure");
                                success = success && d.CalibrationPage.ZeroOffsetCalibration;
                            }

                            if (d.TrainerPage.TrainerStatus.HasFlag(TrainerStatus.ResistanceCalibrationRequested))
                            {
                                this.ResistanceCalibrationStatus = d.CalibrationPage.SpinDownCalibration ? this.GetSR("CalibrationState_Success") : this.GetSR("CalibrationState_Failure");
                                success = success && d.CalibrationPage.SpinDownCalibration;
                                // Touched only when resistance calibration was requested;
                                // otherwise it keeps the false value that StartCalibration set.
                                this.ShowOnFailure = !d.CalibrationPage.SpinDownCalibration;
                            }

                            // ushort.MaxValue means no spin-down time was reported. Any other
                            // value, including 0, is stored and also turns on
                            // HasTargetSpinDownTime.
                            if (d.CalibrationPage.SpinDownTime != ushort.MaxValue)
                            {
                                this.HasTargetSpinDownTime = true;
                                this.SpinDownTime = d.CalibrationPage.SpinDownTime;
                            }

                            // Running is cleared in both outcomes. Done and CanStart are always
                            // opposite here, so either Close or Start becomes effective.
                            this.CalibrationRunning = false;
                            this.CalibrationDone = success;
                            this.CalibrationCanStart = !success;
                        }
                        break;
                    case "CalibrationProgressPage":
                        // Progress pages overwrite both status texts with Pending or NotRequested,
                        // replacing the Requested text seeded when the dialog opened.
                        if (d.CalibrationProgressPage != null)
                        {
                            this.PowerCalibrationStatus = d.CalibrationProgressPage.ZeroOffsetCalibrationPending ? this.GetSR("CalibrationState_Pending") : this.GetSR("CalibrationState_NotRequested");
                            this.ResistanceCalibrationStatus = d.CalibrationProgressPage.SpinDownCalibrationPending ? this.GetSR("CalibrationState_Pending") : this.GetSR("CalibrationState_NotRequested");

                            this.HasTemperature = d.CalibrationProgressPage.Temperature.HasValue;
                            if (d.CalibrationProgressPage.Temperature.HasValue)
                            {
                                this.Temperature = d.CalibrationProgressPage.Temperature.Value;
                                // The resource key is built from the enum member name. A condition
                                // with no matching entry shows the raw key, because GetSR returns
                                // it unchanged.
                                this.TemperatureState = this.GetSR("TemperatureState_" + d.CalibrationProgressPage.TemperatureCondition.ToString());
                            }

                            // HasTargetSpeed follows every progress page and can turn false again.
                            // HasTargetSpinDownTime is only ever set to true in the handlers.
                            this.HasTargetSpeed = d.CalibrationProgressPage.TargetSpeed.HasValue;
                            if (d.CalibrationProgressPage.TargetSpeed.HasValue)
                            {
                                this.TargetSpeed = d.CalibrationProgressPage.TargetSpeed.Value * 3.6;
                                this.SpeedState = this.GetSR("SpeedState_" + d.CalibrationProgressPage.SpeedCondition.ToString());
                            }

                            if (d.CalibrationProgressPage.TargetSpinDownTime != ushort.MaxValue)
                            {
                                this.HasTargetSpinDownTime = true;
                                this.TargetSpinDownTime = d.CalibrationProgressPage.TargetSpinDownTime;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Looks up a localized string; when the key is absent, the key itself is returned. For
        /// example, a missing CalibrationState_Success entry shows that text on screen rather than
        /// failing. A present but non-string resource makes the cast throw.
        /// </summary>
        private string GetSR(string key)
        {
            if (this.Resources.Contains(key))
            {
                return ((string)this.Resources[key]);
            }
            return key;
        }

        /// <summary>
        /// ANT counterpart of BleDev_PropertyChanged, with the same property names and the same
        /// mapping to display properties. The two are alike line for line, so a change to the
        /// mapping belongs in both.
        /// </summary>
        private void Adev_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (calStarted.HasValue)
            {
                var sec = (DateTime.UtcNow - calStarted.Value).TotalSeconds;
            }

            if (sender is GARVATRO.Device.ANT.ANTDevice d)
            {
                switch (e.PropertyName)
                {
                    case "GeneralFEDataPage":
                        if (d.GeneralFEDataPage != null)
                        {
                            // Same 3.6 scaling as in the Bluetooth LE handler.
                            this.CurrentSpeed = d.GeneralFEDataPage.Speed * 3.6;
                        }
                        break;
                    case "TrainerPage":
                        var tp = d.TrainerPage;
                        break;
                    // Same success rule as the Bluetooth LE handler: the calibrations requested by
                    // the current trainer flags must all have passed.
                    case "CalibrationPage":
                        if (d.CalibrationPage != null)
                        {
                            this.HasTemperature = d.CalibrationPage.Temperature.HasValue;
                            if (d.CalibrationPage.Temperature.HasValue)
                                this.Temperature = d.CalibrationPage.Temperature.Value;

                            bool success = true;

                            if (d.TrainerPage.TrainerStatus.HasFlag(TrainerStatus.PowerCalibrationRequested))
                            {
                                this.PowerCalibrationStatus = d.CalibrationPage.ZeroOffsetCalibration ? this.GetSR("CalibrationState_Success") : this.GetSR("CalibrationState_Failure");
                                success = success && d.CalibrationPage.ZeroOffsetCalibration;
                            }

                            if (d.TrainerPage.TrainerStatus.HasFlag(TrainerStatus.ResistanceCalibrationRequested))
                            {
                                this.ResistanceCalibrationStatus = d.CalibrationPage.SpinDownCalibration ? this.GetSR("CalibrationState_Success") : this.GetSR("CalibrationState_Failure");
                                success = success && d.CalibrationPage.SpinDownCalibration;
                                this.ShowOnFailure = !d.CalibrationPage.SpinDownCalibration;
                            }

                            // ushort.MaxValue again means "not reported".
                            if (d.CalibrationPage.SpinDownTime != ushort.MaxValue)
                            {
                                this.HasTargetSpinDownTime = true;
                                this.SpinDownTime = d.CalibrationPage.SpinDownTime;
                            }

                            this.CalibrationRunning = false;
                            this.CalibrationDone = success;
                            this.CalibrationCanStart = !success;
                        }
                        break;
                    case "CalibrationProgressPage":
                        if (d.CalibrationProgressPage != null)
                        {
                            // Progress pages replace the seeded Requested text with Pending or
                            // NotRequested.
                            this.PowerCalibrationStatus = d.CalibrationProgressPage.ZeroOffsetCalibrationPending ? this.GetSR("CalibrationState_Pending") : this.GetSR("CalibrationState_NotRequested");
                            this.ResistanceCalibrationStatus = d.CalibrationProgressPage.SpinDownCalibrationPending ? this.GetSR("CalibrationState_Pending") : this.GetSR("CalibrationState_NotRequested");

                            this.HasTemperature = d.CalibrationProgressPage.Temperature.HasValue;
                            if (d.CalibrationProgressPage.Temperature.HasValue)
                            {
                                this.Temperature = d.CalibrationProgressPage.Temperature.Value;
                                this.TemperatureState = this.GetSR("TemperatureState_" + d.CalibrationProgressPage.TemperatureCondition.ToString());
                            }

                            this.HasTargetSpeed = d.CalibrationProgressPage.TargetSpeed.HasValue;
                            if (d.CalibrationProgressPage.TargetSpeed.HasValue)
                            {
                                this.TargetSpeed = d.CalibrationProgressPage.TargetSpeed.Value * 3.6;
                                this.SpeedState = this.GetSR("SpeedState_" + d.CalibrationProgressPage.SpeedCondition.ToString());
                            }

                            if (d.CalibrationProgressPage.TargetSpinDownTime != ushort.MaxValue)
                            {
                                this.HasTargetSpinDownTime = true;
                                this.TargetSpinDownTime = d.CalibrationProgressPage.TargetSpinDownTime;
                            }
                        }
                        break;
                }
            }
        }

        #region Commands

        /// <summary>
        /// Defaults to true and gates StartCalibration. It is false while a run is in progress and
        /// after a successful result or an abort.
        /// </summary>
        public static readonly DependencyProperty CalibrationCanStartProperty =
            DependencyProperty.Register("CalibrationCanStart", typeof(bool), typeof(DeviceCalibration), new PropertyMetadata(true));

        public bool CalibrationCanStart
        {
            get { return (bool)GetValue(CalibrationCanStartProperty); }
            set { SetValue(CalibrationCanStartProperty, value); }
        }

        /// <summary>
        /// True between a successful start and the result page or an abort; it gates
        /// AbortCalibration.
        /// </summary>
        public static readonly DependencyProperty CalibrationRunningProperty =
            DependencyProperty.Register("CalibrationRunning", typeof(bool), typeof(DeviceCalibration), new PropertyMetadata(false));

        public bool CalibrationRunning
        {
            get { return (bool)GetValue(CalibrationRunningProperty); }
            set { SetValue(CalibrationRunningProperty, value); }
        }

        /// <summary>
        /// Set by a successful result page or an abort; it gates CloseCalibration.
        /// </summary>
        public static readonly DependencyProperty CalibrationDoneProperty =
            DependencyProperty.Register("CalibrationDone", typeof(bool), typeof(DeviceCalibration), new PropertyMetadata(false));

        public bool CalibrationDone
        {
            get { return (bool)GetValue(CalibrationDoneProperty); }
            set { SetValue(CalibrationDoneProperty, value); }
        }

        /// <summary>
        /// Asks the trainer to run exactly the calibrations its status flags request. ANT is tried
        /// first, and the Bluetooth LE path is used only when there is no ANT device. It does
        /// nothing while CalibrationCanStart is false, which prevents a second start during a run.
        /// </summary>
        private void StartCalibration()
        {
            if (this.CalibrationCanStart)
            {
                GARVATRO.Device.ANT.ANTDevice antDev = this.Device.GetANTDevice();
                if (antDev != null)
                {
                    var cp = new CalibrationPage();
                    cp.ZeroOffsetCalibration = antDev.TrainerPage.TrainerStatus.HasFlag(TrainerStatus.PowerCalibrationRequested);
                    cp.SpinDownCalibration = antDev.TrainerPage.TrainerStatus.HasFlag(TrainerStatus.ResistanceCalibrationRequested);
                    // The UI switches to running only when SendDataAck returns 1. Any other result
                    // leaves CalibrationCanStart true, so Start can be pressed again.
                    if (antDev.SendDataAck(cp) == 1)
                    {
                        this.CalibrationCanStart = false;
                        // Clears the previous run's achieved spin-down time and failure flag
                        // before the new run reports.
                        this.SpinDownTime = 0;
                        this.ShowOnFailure = false;

                        this.CalibrationRunning = true;
                    }
                }
                else
                {
                    BTSmartDevice bleDev = this.Device.GetBLEDevice();
                    if (bleDev != null)
                    {
                        var cp = new CalibrationPage();
                        cp.ZeroOffsetCalibration = bleDev.TrainerPage.TrainerStatus.HasFlag(TrainerStatus.PowerCalibrationRequested);
                        cp.SpinDownCalibration = bleDev.TrainerPage.TrainerStatus.HasFlag(TrainerStatus.ResistanceCalibrationRequested);

                        // The result of WriteToFEC is not checked, so this path marks the run as
                        // started straight after the write.
                        bleDev.WriteToFEC(cp);

                        this.CalibrationCanStart = false;
                        this.SpinDownTime = 0;
                        this.ShowOnFailure = false;

                        this.CalibrationRunning = true;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only while a run is in progress. It sends a page with both requests off, then marks
        /// the run done so that Close takes effect. CalibrationCanStart stays false, so after an
        /// abort the dialog can be closed or skipped but not restarted.
        /// </summary>
        private void AbortCalibration()
        {
            if (this.CalibrationRunning)
            {
                GARVATRO.Device.ANT.ANTDevice antDev = this.Device.GetANTDevice();
                if (antDev != null)
                {
                    var cp = new CalibrationPage();
                    cp.ZeroOffsetCalibration = false;
                    cp.SpinDownCalibration = false;
                    // As with Start, the state changes only on a return value of 1; otherwise the
                    // run still counts as running.
                    if (antDev.SendDataAck(cp) == 1)
                    {
                        this.CalibrationRunning = false;
                        this.CalibrationDone = true;
                    }
                }
                else
                {
                    BTSmartDevice bleDev = this.Device.GetBLEDevice();
                    if (bleDev != null)
                    {
                        var cp = new CalibrationPage();
                        cp.ZeroOffsetCalibration = false;
                        cp.SpinDownCalibration = false;

                        bleDev.WriteToFEC(cp);

                        this.CalibrationRunning = false;
                        this.CalibrationDone = true;
                    }
                }
            }
        }

        /// <summary>
        /// Ends the nested frame only after a successful result page or an abort has set
        /// CalibrationDone; before that, Close does nothing.
        /// </summary>
        private void CloseCalibration()
        {
            if (this.CalibrationDone)
            {
                if (this.frame != null)
                    this.frame.Continue = false;
            }
        }

        /// <summary>
        /// Ends the frame at any point without aborting a run in progress. It also sets
        /// DontAskAgain, which makes every later ShowCalibration call return at once for as long as
        /// this shared instance lives.
        /// </summary>
        private void SkipCalibration()
        {
            this.DontAskAgain = true;

            if (this.frame != null)
                this.frame.Continue = false;
        }

        /// <summary>
        /// Only SkipCalibration sets this, and only to true.
        /// </summary>
        public bool DontAskAgain { get; private set; }

        /// <summary>
        /// Each read builds a new RelayCommand whose lambda ignores its parameter. Whether a
        /// command does anything is decided by the flag checks inside the method it calls.
        /// </summary>
        public System.Windows.Input.ICommand StartCommand
        {
            get { return new PELLERIX.Common.RelayCommand(param => this.StartCalibration()); }
        }
        public System.Windows.Input.ICommand AbortCommand
        {
            get { return new PELLERIX.Common.RelayCommand(param => this.AbortCalibration()); }
        }
        public System.Windows.Input.ICommand CloseCommand
        {
            get { return new PELLERIX.Common.RelayCommand(param => this.CloseCalibration()); }
        }
        public System.Windows.Input.ICommand SkipCommand
        {
            get { return new PELLERIX.Common.RelayCommand(param => this.SkipCalibration()); }
        }

        #endregion
    }
}
