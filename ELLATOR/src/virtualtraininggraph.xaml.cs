/*
 * Hosts the inner chart object's container in chartGrid and forwards model change notifications
 * and axis-button choices to that inner object. The constructor subscribes to PropertyChanged on
 * the shared model's DataModel, TrainingController and Settings. AppClosed removes those
 * subscriptions, disposes the inner object and sets it to null, so no property, handler or
 * initForm may run after it. The axis toggle buttons behave as a single choice: one button is
 * checked at a time, and initForm shows the buttons that fit the current device type and checks
 * one default axis.
 */
using System.Windows;
using PELLERIX.CommonPCL;

namespace GARVATRO
{
    public partial class VirtualTrainingGraph
    {
        /// <summary>
        /// Created in the constructor and nulled in AppClosed; every member below dereferences it
        /// without a check, so use after AppClosed throws NullReferenceException.
        /// </summary>
        private VirtualTrainingGraphIntern _intern;
        /// <summary>
        /// Re-entrancy flag: setting IsChecked inside the axis handlers can raise the toggle events
        /// again, and if those reach these handlers they return at once instead of recursing.
        /// </summary>
        private bool internCall;

        /// <summary>
        /// Pure pass-through to the inner object; this class keeps no copy of the value.
        /// </summary>
        public bool ShowComparePulseCurve
        {
            get => _intern.ShowComparePulseCurve;
            set => _intern.ShowComparePulseCurve = value;
        }

        public bool PulseAreaVisible
        {
            get => _intern.PulseAreaVisible;
            set => _intern.PulseAreaVisible = value;
        }

        public bool RPMAreaVisible
        {
            get => _intern.RPMAreaVisible;
            set => _intern.RPMAreaVisible = value;
        }

        public VirtualTrainingGraph()
        {
            InitializeComponent();
            _intern = new VirtualTrainingGraphIntern();
            chartGrid.Children.Add(_intern.Container);

            // The shared model's events hold a reference to this control, so it stays reachable
            // until AppClosed unsubscribes.
            GARVATROModel.Instance.DataModel.PropertyChanged += DataModel_PropertyChanged;
            GARVATROModel.Instance.TrainingController.PropertyChanged += TrainingController_PropertyChanged;
            GARVATROModel.Instance.DataModel.Settings.PropertyChanged += Settings_PropertyChanged;

        }

        public void AppClosed()
        {
            GARVATROModel.Instance.DataModel.PropertyChanged -= DataModel_PropertyChanged;
            GARVATROModel.Instance.TrainingController.PropertyChanged -= TrainingController_PropertyChanged;
            GARVATROModel.Instance.DataModel.Settings.PropertyChanged -= Settings_PropertyChanged;
            _intern.Dispose();
            _intern = null;
        }

        #region Eventhandler
        /// <summary>
        /// Eventhandler-Methode: PropertyChanged, in den Settings
        /// </summary>
        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The two area flags get their specific update first; RefreshChart then runs for every
            // settings change, including property names not handled here.
            if (e.PropertyName == "ShowTargetPulseArea")
            {
                _intern.ShowTargetPulseAreaChanged();
            }
            else if (e.PropertyName == "ShowTargetRPMArea")
            {
                _intern.ShowTargetRPMAreaChanged();
            }

            _intern.RefreshChart();
        }

        private void TrainingController_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Every property other than CurrentCourse is ignored.
            if (e.PropertyName == "CurrentCourse")
            {
                _intern.CurrentCourseChanged();
            }
        }

        /// <summary>
        /// Eventhandler-Methode: PropertyChanged, im DataModel
        /// </summary>
        private void DataModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // In studio mode every DataModel change is ignored, CurrentDevice included.
            if (GARVATROModel.Instance.DataModel.StudioModus) return;

            if (e.PropertyName == "SingleUserTrainingData")
            {
                _intern.SingleUserTrainingDataChanged();
            }

            if (e.PropertyName == "GraphViewScale")
            {
                _intern.GraphViewScaleChanged();
            }

            if (e.PropertyName == "ShowComparePulseCurve")
            {
                _intern.ShowComparePulseCurveChanged();
            }

            // A change to a null device is not passed on, so the inner object keeps its state for
            // the previous device.
            if (e.PropertyName == "CurrentDevice")
            {
                if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
                {
                    _intern.CurrentDeviceChanged();
                }
            }

            if (e.PropertyName == "SingleCoolDownData")
            {
                _intern.SingleCoolDownDataChanged();
            }
        }
        #endregion

        #region Button Events
        private void TrainingGraph_CheckAxisButton(object sender, RoutedEventArgs e)
        {
            // Ignores nested calls and clicks that arrive before the control has loaded.
            if (internCall) return;
            if (!IsLoaded) return;
            internCall = true;

            // Only the sender stays checked. Example: clicking tbRPM leaves tbRPM true and the
            // other seven false, so UpdateAxisVisibility receives (false, false, true, false,
            // false, false, false, false).
            tbPower.IsChecked = (sender == tbPower);
            tbSpeed.IsChecked = (sender == tbSpeed);
            tbRPM.IsChecked = (sender == tbRPM);
            tbGrade.IsChecked = (sender == tbGrade);
            tbPulse.IsChecked = (sender == tbPulse);
            tbBrakeLevel.IsChecked = (sender == tbBrakeLevel);
            tbMaxPower.IsChecked = (sender == tbMaxPower);
            tbSPM.IsChecked = (sender == tbSPM);

            // IsChecked is a nullable bool, but each one was just given a plain bool, so .Value
            // does not throw.
            bool power = tbPower.IsChecked.Value;
            bool speed = tbSpeed.IsChecked.Value;
            bool rpm = tbRPM.IsChecked.Value;
            bool grade = tbGrade.IsChecked.Value;
            bool pulse = tbPulse.IsChecked.Value;
            bool brakelevel = tbBrakeLevel.IsChecked.Value;
            bool maxPower = tbMaxPower.IsChecked.Value;
            bool spm = tbSPM.IsChecked.Value;

            _intern.UpdateAxisVisibility(power, speed, rpm, grade, pulse, brakelevel, maxPower, spm);
            // Marks the routed event as handled, so handlers further up the element tree that
            // ignore handled events do not run.
            e.Handled = true;
            // This reset is skipped if UpdateAxisVisibility throws, and both handlers then ignore
            // every later click.
            internCall = false;
        }

        private void TrainingGraph_UncheckAxisButton(object sender, RoutedEventArgs e)
        {
            if (internCall) return;
            if (!IsLoaded) return;
            internCall = true;

            // The sender is set back to checked, so unchecking the active axis re-selects it and
            // one axis always stays chosen. Example: unchecking tbPower sets tbPower true again
            // and passes power = true.
            tbPower.IsChecked = (sender == tbPower);
            tbSpeed.IsChecked = (sender == tbSpeed);
            tbRPM.IsChecked = (sender == tbRPM);
            tbGrade.IsChecked = (sender == tbGrade);
            tbPulse.IsChecked = (sender == tbPulse);
            tbBrakeLevel.IsChecked = (sender == tbBrakeLevel);
            tbMaxPower.IsChecked = (sender == tbMaxPower);
            tbSPM.IsChecked = (sender == tbSPM);

            bool power = tbPower.IsChecked.Value;
            bool speed = tbSpeed.IsChecked.Value;
            bool rpm = tbRPM.IsChecked.Value;
            bool grade = tbGrade.IsChecked.Value;
            bool pulse = tbPulse.IsChecked.Value;
            bool brakelevel = tbBrakeLevel.IsChecked.Value;
            bool maxPower = tbMaxPower.IsChecked.Value;
            bool spm = tbSPM.IsChecked.Value;

            _intern.UpdateAxisVisibility(power, speed, rpm, grade, pulse, brakelevel, maxPower, spm);
            e.Handled = true;
            internCall = false;
        }

        /// <summary>
        /// create initial state of the form
        /// </summary>
        public void initForm()
        {
            // The inner object is set up even in studio mode or with no device; only the button
            // setup below is skipped then.
            _intern.initForm();

            // Im Studio-Modus oder ohne Geraet wird nichts weiter eingestellt
            if (GARVATROModel.Instance.DataModel.StudioModus || GARVATROModel.Instance.DataModel.CurrentDevice == null)
            {
                return;
            }

            // Wenn wir ein Crosstrainer mit Inklination oder ein Laufband sind
            // brauchen wird ein Verlaufs Grad
            if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometerWithInclination ||
                GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
            {
                // Grade is decided on its own, apart from the device branch below, so a cross
                // ergometer with inclination shows tbGrade next to tbRPM and tbPower.
                tbGrade.Visibility = Visibility.Visible;
            }
            else
            {
                tbGrade.Visibility = Visibility.Collapsed;
            }

            // Exactly one branch runs, and each checks one default button without clearing the
            // others' IsChecked. If that change raises the Checked event and reaches the handler
            // after loading, the other buttons are cleared too.
            if(GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
            {
                tbRPM.Visibility = Visibility.Collapsed;
                tbPower.Visibility = Visibility.Collapsed;
                tbSpeed.Visibility = Visibility.Visible;
                // Speed is the default axis on a treadmill, the only device type that shows it.
                tbSpeed.IsChecked = true;
                tbSPM.Visibility = Visibility.Collapsed;
                tbMaxPower.Visibility = Visibility.Collapsed;
                tbBrakeLevel.Visibility = Visibility.Collapsed;
            }
            else if(GARVATROModel.Instance.DataModel.CurrentDevice.IsRower)
            {
                tbRPM.Visibility = Visibility.Collapsed;
                tbPower.Visibility = Visibility.Collapsed;
                tbSpeed.Visibility = Visibility.Collapsed;
                tbSPM.Visibility = Visibility.Visible;
                tbMaxPower.Visibility = Visibility.Visible;
                tbBrakeLevel.Visibility = Visibility.Visible;
                // Brake level is the default axis for a rower, shown with SPM and max power.
                tbBrakeLevel.IsChecked = true;

            }
            else
            {
                tbRPM.Visibility = Visibility.Visible;
                tbPower.Visibility = Visibility.Visible;
                tbSpeed.Visibility = Visibility.Collapsed;
                tbSPM.Visibility = Visibility.Collapsed;
                tbMaxPower.Visibility = Visibility.Collapsed;
                tbBrakeLevel.Visibility = Visibility.Collapsed;
                // Any device that is neither treadmill nor rower gets RPM and power, with power
                // checked first.
                tbPower.IsChecked = true;
            }
        }
        #endregion
    }
}
