/*
 * Embeds a chart object in a WPF control and keeps it in step with the application model. The
 * constructor subscribes to change events from the data model, the training controller and the
 * settings, and each handler forwards a matching property name to one chart update call. Eight
 * toggle buttons act as a single-choice selector for the chart axis. initForm sets up the chart,
 * then shows or hides buttons and picks a default axis for the current device type. AppClosed
 * disposes the chart and clears its reference, and every handler checks for that before using it.
 */
using System.Windows;
using System.Windows.Controls;
using PELLERIX.Common;

namespace GARVATRO
{
    /// <summary>
    /// Interaktionslogik für TrainingGraph2.xaml
    /// </summary>
    public partial class TrainingGraph2 : UserControl
    {
        /// <summary>
        /// Chart whose Container is placed in chartGrid; set to null by AppClosed, after which the
        /// model event handlers return early.
        /// </summary>
        private TrainingGraphIntern2 _intern;
        /// <summary>
        /// True while a toggle handler rewrites IsChecked on all eight buttons; those writes raise
        /// the toggle events again, and this flag makes the nested calls return at once so each
        /// click updates the chart only once.
        /// </summary>
        bool internCall = false;

        /// <summary>
        /// This and the two properties below pass straight through to _intern, so they throw a
        /// NullReferenceException once AppClosed has run.
        /// </summary>
        public bool ShowComparePulseCurve
        {
            get { return _intern.ShowComparePulseCurve; }
            set { _intern.ShowComparePulseCurve = value; }

        }

        public bool PulseAreaVisible
        {
            get
            {
                return _intern.PulseAreaVisible;
            }
            set
            {
                _intern.PulseAreaVisible = value;
            }
        }

        public bool RPMAreaVisible
        {
            get
            {
                return _intern.RPMAreaVisible;
            }
            set
            {
                _intern.RPMAreaVisible = value;
            }
        }

        public TrainingGraph2()
        {
            InitializeComponent();
            _intern = new TrainingGraphIntern2();
            // chartGrid exists only after InitializeComponent, so the chart container can be added
            // only at this point.
            chartGrid.Children.Add(_intern.Container);
            GARVATROModel.Instance.DataModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(DataModel_PropertyChanged);
            GARVATROModel.Instance.TrainingController.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(TrainingController_PropertyChanged);
            GARVATROModel.Instance.DataModel.Settings.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Settings_PropertyChanged);
        }

        /// <summary>
        /// Only the chart is released; the handlers stay subscribed to the shared model, which is
        /// why each of them checks _intern for null.
        /// </summary>
        public void AppClosed()
        {
            _intern.Dispose();
            _intern = null;
        }

        void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_intern == null) return;
            // Only these two names get a specific update, but RefreshChart below runs on every
            // settings change, whatever the property name.
            if (e.PropertyName == "ShowTargetPulseArea") _intern.ShowTargetPulseAreaChanged();
            else if (e.PropertyName == "ShowTargetRPMArea") _intern.ShowTargetRPMAreaChanged();

            _intern.RefreshChart();
        }

        void TrainingController_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_intern == null) return;
            if (e.PropertyName == "CurrentCourse")
                _intern.CurrentCourseChanged();
        }

        void DataModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Studio mode blocks all forwarding and is checked before the null test.
            if (GARVATROModel.Instance.DataModel.StudioModus) return;
            if (_intern == null) return;

            // The checks are separate ifs, but one event carries one name, so at most one chart
            // call runs.
            if (e.PropertyName == "SingleUserTrainingData")
                _intern.SingleUserTrainingDataChanged();
            if (e.PropertyName == "GraphViewScale")
                _intern.GraphViewScaleChanged();
            if (e.PropertyName == "ShowComparePulseCurve")
                _intern.ShowComparePulseCurveChanged();
            // A change to a null device is not forwarded, so the chart stays on the last non-null
            // device.
            if (e.PropertyName == "CurrentDevice" && GARVATROModel.Instance.DataModel.CurrentDevice != null)
                _intern.CurrentDeviceChanged();
            if (e.PropertyName == "SingleCoolDownData")
                _intern.SingleCoolDownDataChanged();
        }

        #region ButtonHandling

        /// <summary>
        /// Makes the sender the only checked button and hands all eight flags to the chart in a
        /// fixed order. The IsLoaded test ignores toggle events raised while the control is still
        /// being built, and e.Handled stops the routed event from bubbling further.
        /// </summary>
        private void TrainingGraph_CheckAxisButton(object sender, RoutedEventArgs e)
        {
            if (internCall || !IsLoaded) return;
            internCall = true;

            tbPower.IsChecked = (sender == tbPower);
            tbSpeed.IsChecked = (sender == tbSpeed);
            tbRPM.IsChecked = (sender == tbRPM);
            tbGrade.IsChecked = (sender == tbGrade);
            tbPulse.IsChecked = (sender == tbPulse);
            tbBrakeLevel.IsChecked = (sender == tbBrakeLevel);
            tbMaxPower.IsChecked = (sender == tbMaxPower);
            tbSPM.IsChecked = (sender == tbSPM);
            // These casts cannot fail because each button was just set to true or false above.
            bool Power = (bool)(tbPower.IsChecked);
            bool Speed = (bool)(tbSpeed.IsChecked);
            bool RPM = (bool)(tbRPM.IsChecked);
            bool grade = (bool)(tbGrade.IsChecked);
            bool pulse = (bool)(tbPulse.IsChecked);
            bool brake = (bool)(tbBrakeLevel.IsChecked);
            bool maxpower = (bool)(tbMaxPower.IsChecked);
            bool spm = (bool)(tbSPM.IsChecked);
            _intern.UpdateAxisVisibility(Power, Speed, RPM, grade, pulse, brake, maxpower, spm);
            e.Handled = true;

            internCall = false;
        }

        /// <summary>
        /// The sender here is the button that was just unchecked, and the comparison checks it
        /// again. Clicking the selected button therefore leaves it selected: unchecking tbPulse
        /// ends with only tbPulse checked. The Checked event raised by re-checking it is absorbed
        /// by internCall.
        /// </summary>
        private void TrainingGraph_UncheckAxisButton(object sender, RoutedEventArgs e)
        {
            if (internCall || !IsLoaded) return;
            internCall = true;

            tbPower.IsChecked = (sender == tbPower);
            tbSpeed.IsChecked = (sender == tbSpeed);
            tbRPM.IsChecked = (sender == tbRPM);
            tbGrade.IsChecked = (sender == tbGrade);
            tbPulse.IsChecked = (sender == tbPulse);
            tbBrakeLevel.IsChecked = (sender == tbBrakeLevel);
            tbMaxPower.IsChecked = (sender == tbMaxPower);
            tbSPM.IsChecked = (sender == tbSPM);
            bool Power = (bool)(tbPower.IsChecked);
            bool Speed = (bool)(tbSpeed.IsChecked);
            bool RPM = (bool)(tbRPM.IsChecked);
            bool grade = (bool)(tbGrade.IsChecked);
            bool pulse = (bool)(tbPulse.IsChecked);
            bool brake = (bool)(tbBrakeLevel.IsChecked);
            bool maxpower = (bool)(tbMaxPower.IsChecked);
            bool spm = (bool)(tbSPM.IsChecked);
            _intern.UpdateAxisVisibility(Power, Speed, RPM, grade, pulse, brake, maxpower, spm);
            e.Handled = true;

            internCall = false;

        }

        public void initForm()
        {
            // The chart is always set up first; the device checks below can return before any
            // button is touched.
            _intern.initForm();

            if (GARVATROModel.Instance.DataModel.StudioModus) return;
            if (GARVATROModel.Instance.DataModel.CurrentDevice == null) return;

            // Grade is decided apart from the branches below, so a treadmill shows both Grade and
            // Speed. Hidden keeps the button's layout space, unlike Collapsed.
            if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometerWithInclination ||
                GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
            {
                tbGrade.Visibility = Visibility.Visible;
            }
            else
            {
                tbGrade.Visibility = Visibility.Hidden;
            }

            // Treadmill is tested before rower, so a device flagged as both gets the treadmill
            // layout. Only the default button gets IsChecked set here; tbPulse visibility is never
            // changed.
            if (GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
            {
                tbRPM.Visibility = Visibility.Hidden;
                tbPower.Visibility = Visibility.Hidden;
                tbSpeed.Visibility = Visibility.Visible;
                tbSpeed.IsChecked = true;
                tbSPM.Visibility = Visibility.Hidden;
                tbMaxPower.Visibility = Visibility.Hidden;
                tbBrakeLevel.Visibility = Visibility.Hidden;
            }
            else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsRower)
            {
                tbRPM.Visibility = Visibility.Hidden;
                tbPower.Visibility = Visibility.Hidden;
                tbSpeed.Visibility = Visibility.Hidden;
                tbSPM.Visibility = Visibility.Visible;
                tbMaxPower.Visibility = Visibility.Visible;
                tbBrakeLevel.Visibility = Visibility.Visible;
                tbBrakeLevel.IsChecked = true;
            }
            else
            {
                // Any device that is neither treadmill nor rower gets RPM and Power, with Power as
                // the default axis.
                tbRPM.Visibility = Visibility.Visible;
                tbPower.Visibility = Visibility.Visible;
                tbSpeed.Visibility = Visibility.Hidden;
                tbSPM.Visibility = Visibility.Hidden;
                tbMaxPower.Visibility = Visibility.Hidden;
                tbBrakeLevel.Visibility = Visibility.Hidden;
                tbPower.IsChecked = true;
            }
        }
        #endregion





    }
}
