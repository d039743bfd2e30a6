/*
 * Draws a live training chart from the shared model instance. Sample rows from
 * SingleUserTrainingData are copied into a local collection that every measurement line reads,
 * while the pulse-zone, target-range and course bands take their values from settings and the
 * current course. The constructor builds all axes, lines and bands and subscribes to the model,
 * the training controller and the settings. The Loaded handler then adds them to the chart, so the
 * chart holds none of them before load. initForm picks, from the current device, which lines, axes
 * and selector buttons show. Model change events grow or rebuild the local copy and call
 * rerangeAxis, which slides the shared time axis according to GraphViewScale; the toggle handlers
 * leave only the clicked axis selector checked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using PELLERIX.Chart;
using PELLERIX.Common;
using GARVATRO.Database;
using GARVATRO.CourseManager;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO
{
    public partial class TrainingGraph : UserControl
    {
        /// <summary>
        /// Drives the visibility of the comparison pulse line through the boolToVis binding set up
        /// in the constructor. The DataModel and CurrentCourse handlers copy the model's
        /// ShowComparePulseCurve flag into it; nothing else writes it.
        /// </summary>
        public bool ShowComparePulseCurve
        {
            get { return (bool)GetValue(ShowComparePulseCurveProperty); }
            set { SetValue(ShowComparePulseCurveProperty, value); }
        }
        public static readonly DependencyProperty ShowComparePulseCurveProperty = DependencyProperty.Register("ShowComparePulseCurve", typeof(bool), typeof(TrainingGraph), new PropertyMetadata(false));

        /// <summary>
        /// Drives the target pulse band's visibility. It is computed, not copied: it is false while
        /// the pulse course area is visible and otherwise follows the ShowTargetPulseArea setting,
        /// so a course-defined pulse target replaces the fixed band.
        /// </summary>
        public bool PulseAreaVisible
        {
            get { return (bool)GetValue(PulseAreaVisibleProperty); }
            set { SetValue(PulseAreaVisibleProperty, value); }
        }
        public static readonly DependencyProperty PulseAreaVisibleProperty = DependencyProperty.Register("PulseAreaVisible", typeof(bool), typeof(TrainingGraph), new PropertyMetadata(false));

        /// <summary>
        /// Drives the target RPM band's visibility. It is false while the RPM course area is
        /// visible or the current device is a treadmill; otherwise it follows the ShowTargetRPMArea
        /// setting.
        /// </summary>
        public bool RPMAreaVisible
        {
            get { return (bool)GetValue(RPMAreaVisibleProperty); }
            set { SetValue(RPMAreaVisibleProperty, value); }
        }
        public static readonly DependencyProperty RPMAreaVisibleProperty = DependencyProperty.Register("RPMAreaVisible", typeof(bool), typeof(TrainingGraph), new PropertyMetadata(false));

        /// <summary>
        /// Binds one pulse-zone band to the settings member named by name. For example, PulseZone3
        /// yields paths such as DataModel.Settings.PulseZone3.ZoneColor on the model instance.
        /// Start binds to ZonePulseMax and end to ZonePulseMin, both through
        /// PercentPulseToPulseConverter, so the band runs from the zone's upper value down to its
        /// lower one. A name with no matching member gives bindings that fail quietly, as WPF
        /// bindings do, instead of throwing. It needs the resource merge in the constructor to have
        /// run, because boolToVis is looked up through this.Resources.
        /// </summary>
        private void genPulseZone(Strip strip, string name)
        {
            strip.XAxis = _xTimeAxis;
            strip.YAxis = _pulseAxis;
            strip.Orientation = System.Windows.Controls.Orientation.Vertical;

            strip.SetBinding(Strip.StripBrushProperty, new Binding() { Path = new PropertyPath("DataModel.Settings." + name + ".ZoneColor"), Source = GARVATROModel.Instance, Converter = new ZoneColorToBrushConverter() });
            strip.SetBinding(Strip.CaptionProperty, new Binding() { Path = new PropertyPath("DataModel.Settings." + name + ".Name"), Source = GARVATROModel.Instance });
            strip.SetBinding(UIElement.VisibilityProperty, new Binding() { Path = new PropertyPath("DataModel.Settings." + name + ".Visible"), Source = GARVATROModel.Instance, Converter = (IValueConverter)this.Resources["boolToVis"] });
            strip.SetBinding(Strip.StartPositionProperty, new Binding() { Path = new PropertyPath("DataModel.Settings." + name + ".ZonePulseMax"), Source = GARVATROModel.Instance, Converter = new PercentPulseToPulseConverter() });
            strip.SetBinding(Strip.EndPositionProperty, new Binding() { Path = new PropertyPath("DataModel.Settings." + name + ".ZonePulseMin"), Source = GARVATROModel.Instance, Converter = new PercentPulseToPulseConverter() });
        }

        /// <summary>
        /// Re-entrancy flag for the two axis selector handlers. It is set while they rewrite every
        /// button's IsChecked, so that any Checked or Unchecked events those writes raise return at
        /// once instead of recursing.
        /// </summary>
        private bool internCall = false;

        /// <summary>
        /// Local copy of the model's SingleUserTrainingData that every measurement line uses as its
        /// data. DataModel_PropertyChanged keeps it in step by row count, and initForm empties it.
        /// </summary>
        private ObservableCollection<TrainingData> trainingData = new ObservableCollection<TrainingData>();

        /// <summary>
        /// Shared time axis for every line, band, course area and cool-down marker. After
        /// construction, only rerangeAxis changes its Minimum, Maximum and Interval.
        /// </summary>
        private Axis _xTimeAxis = new TimeAxis() { Orientation = PELLERIX.Chart.Axis.OrientationEnum.Bottom, Minimum = 0, GridBrush = Brushes.LightGray, Foreground = Brushes.White, ShowGrid = true, MainStrokesBrush = Brushes.White, MinorStrokesBrush = Brushes.LightGray };
        /// <summary>
        /// One Y axis per quantity, each with a fixed starting range and interval; initForm later
        /// replaces the power, brake level and grade ranges for the device. Captions are read from
        /// application resources while the fields initialise, so Application.Current must exist
        /// before the control is created.
        /// </summary>
        private Axis _powerAxis = new Axis() { Orientation = Axis.OrientationEnum.Left, Minimum = 0, Maximum = 600, Interval = 100, GridBrush = Brushes.LightGray, Foreground = Brushes.Lime, ShowGrid = true, MainStrokesBrush = Brushes.Lime, MinorStrokesBrush = Brushes.Lime, Caption = (string)Application.Current.Resources["Axis_Power"] };
        private Axis _brakeLevelAxis = new Axis() { Orientation = Axis.OrientationEnum.Left, Minimum = 0, Maximum = 30, Interval = 5, ValueStringFormat = "F1", GridBrush = Brushes.LightGray, Foreground = Brushes.Lime, ShowGrid = true, MainStrokesBrush = Brushes.Lime, MinorStrokesBrush = Brushes.Lime, Caption = (string)Application.Current.Resources["Axis_BrakeLevel"] };
        private Axis _speedAxis = new Axis() { Orientation = Axis.OrientationEnum.Left, Minimum = 0, Maximum = 20, Interval = 5, ValueStringFormat = "F0", GridBrush = Brushes.LightGray, Foreground = Brushes.Lime, ShowGrid = true, MainStrokesBrush = Brushes.Lime, MinorStrokesBrush = Brushes.Lime, Caption = (string)Application.Current.Resources["Axis_Speed"] };
        private Axis _rpmAxis = new Axis() { Orientation = Axis.OrientationEnum.Left, Minimum = 0, Maximum = 200, Interval = 50, GridBrush = Brushes.LightGray, Foreground = Brushes.Aqua, ShowGrid = true, MainStrokesBrush = Brushes.Aqua, MinorStrokesBrush = Brushes.Aqua, Caption = (string)Application.Current.Resources["Axis_RPM"] };
        private Axis _spmAxis = new Axis() { Orientation = Axis.OrientationEnum.Left, Minimum = 0, Maximum = 100, Interval = 25, GridBrush = Brushes.LightGray, Foreground = Brushes.Aqua, ShowGrid = true, MainStrokesBrush = Brushes.Aqua, MinorStrokesBrush = Brushes.Aqua, Caption = (string)Application.Current.Resources["Axis_SPM"] };
        private Axis _gradeAxis = new Axis() { Orientation = Axis.OrientationEnum.Left, Minimum = 0, Maximum = 20, Interval = 5, ValueStringFormat = "F0", GridBrush = Brushes.LightGray, Foreground = Brushes.Magenta, ShowGrid = true, MainStrokesBrush = Brushes.Magenta, MinorStrokesBrush = Brushes.Magenta, Caption = (string)Application.Current.Resources["Axis_Grade"] };
        private Axis _rowerPowerAxis = new Axis() { Orientation = Axis.OrientationEnum.Left, Minimum = 0, Maximum = 1000, Interval = 200, ValueStringFormat = "F0", GridBrush = Brushes.LightGray, Foreground = Brushes.Magenta, ShowGrid = true, MainStrokesBrush = Brushes.Magenta, MinorStrokesBrush = Brushes.Magenta, Caption = (string)Application.Current.Resources["Axis_RowerPower"]};
        /// <summary>
        /// The pulse axis is shared by the pulse line, the comparison line, the target and maximum
        /// pulse bands, the five zone bands and the pulse course area.
        /// </summary>
        private Axis _pulseAxis = new Axis() { Orientation = Axis.OrientationEnum.Left, Minimum = 0, Maximum = 200, Interval = 50, GridBrush = Brushes.LightGray, Foreground = Brushes.Red, ShowGrid = true, MainStrokesBrush = Brushes.Red, MinorStrokesBrush = Brushes.Red, Caption = (string)Application.Current.Resources["Axis_Pulse"] };

        /// <summary>
        /// Measurement lines. Every one except the comparison line plots one TrainingData member
        /// against PointInTime from trainingData.
        /// </summary>
        private LineSeries _powerLine = new LineSeries();
        private LineSeries _brakeLevelLine = new LineSeries();
        private LineSeries _speedLine = new LineSeries();
        private LineSeries _rpmLine = new LineSeries();
        private LineSeries _spmLine = new LineSeries();
        private LineSeries _gradeLine = new LineSeries();
        private LineSeries _RowerPowerLine = new LineSeries();
        private LineSeries _pulseLine = new LineSeries();
        private LineSeries _comparePulseLine = new LineSeries();

        /// <summary>
        /// Bands bound to settings: the target RPM range, the target pulse range and the single
        /// maximum pulse value.
        /// </summary>
        private Strip _rpmAreaStrip = new Strip();
        private Strip _pulseAreaStrip = new Strip();
        private Strip _maxPulseStrip = new Strip();

        /// <summary>
        /// Zone bands, filled in by genPulseZone for PulseZone1 to PulseZone5.
        /// </summary>
        private Strip _pulseZone1Strip = new Strip();
        private Strip _pulseZone2Strip = new Strip();
        private Strip _pulseZone3Strip = new Strip();
        private Strip _pulseZone4Strip = new Strip();
        private Strip _pulseZone5Strip = new Strip();

        /// <summary>
        /// Target areas drawn from the current course's points. They stay collapsed unless the
        /// course qualifies in TrainingController_PropertyChanged or initForm.
        /// </summary>
        private WideLineSeries _pulseCourseArea = new WideLineSeries();
        private WideLineSeries _rpmCourseArea = new WideLineSeries();

        /// <summary>
        /// Cool-down markers, kept index-aligned with the model's SingleCoolDownData so that entry
        /// i updates marker i.
        /// </summary>
        private List<RangeMarker> _RangeMarker = new List<RangeMarker>();

        /// <summary>
        /// Configures every axis, line and band and hooks the model events, but adds nothing to the
        /// chart; TrainingGraph_Loaded does that.
        /// </summary>
        public TrainingGraph()
        {
            // Must run first so that trainingGraph and the XAML resources exist before the code
            // below uses them.
            this.InitializeComponent();

            // Merging the application resources lets this.Resources["boolToVis"] find the
            // converter through the merged dictionaries. Every binding below that uses it,
            // including those in genPulseZone, depends on this line coming first.
            this.Resources.MergedDictionaries.Add(Application.Current.Resources);
            // These handlers can fire before Loaded. DataModel_PropertyChanged then fills
            // trainingData even though the series are not yet on the chart.
            GARVATROModel.Instance.DataModel.PropertyChanged += DataModel_PropertyChanged;
            GARVATROModel.Instance.TrainingController.PropertyChanged += TrainingController_PropertyChanged;
            GARVATROModel.Instance.DataModel.Settings.PropertyChanged += Settings_PropertyChanged;

            // Each measurement line follows one pattern: the shared time axis, its own Y axis,
            // PointInTime as X, one TrainingData member as Y, and trainingData as its data.
            _powerLine.XAxis = _xTimeAxis;
            _powerLine.YAxis = _powerAxis;
            _powerLine.XMember = "PointInTime";
            _powerLine.YMember = "Power";
            _powerLine.LineBrush = Brushes.Lime;
            _powerLine.LineThickness = 2;
            _powerLine.ReduceSameXValues = true;
            _powerLine.Data = trainingData;
            _powerLine.StopCollectionChanged = true;

            _brakeLevelLine.XAxis = _xTimeAxis;
            _brakeLevelLine.YAxis = _brakeLevelAxis;
            _brakeLevelLine.XMember = "PointInTime";
            _brakeLevelLine.YMember = "BrakeLevel";
            _brakeLevelLine.LineBrush = Brushes.Lime;
            _brakeLevelLine.LineThickness = 2;
            _brakeLevelLine.ReduceSameXValues = true;
            _brakeLevelLine.Data = trainingData;
            _brakeLevelLine.StopCollectionChanged = true;

            _speedLine.XAxis = _xTimeAxis;
            _speedLine.YAxis = _speedAxis;
            _speedLine.XMember = "PointInTime";
            _speedLine.YMember = "Speed";
            // Speed values pass through SpeedValueConverter.Instance before plotting. initForm
            // separately switches the speed axis caption between Axis_Speed and Axis_Speed_Miles
            // by the user's route unit.
            _speedLine.YMemberConverter = SpeedValueConverter.Instance;
            _speedLine.LineBrush = Brushes.Lime;
            _speedLine.LineThickness = 2;
            _speedLine.ReduceSameXValues = true;
            _speedLine.Data = trainingData;
            _speedLine.StopCollectionChanged = true;

            _rpmLine.XAxis = _xTimeAxis;
            _rpmLine.YAxis = _rpmAxis;
            _rpmLine.XMember = "PointInTime";
            _rpmLine.YMember = "RPM";
            _rpmLine.LineBrush = Brushes.Aqua;
            _rpmLine.LineThickness = 2;
            _rpmLine.ReduceSameXValues = true;
            _rpmLine.Data = trainingData;
            _rpmLine.StopCollectionChanged = true;

            _spmLine.XAxis = _xTimeAxis;
            _spmLine.YAxis = _spmAxis;
            _spmLine.XMember = "PointInTime";
            // The SPM line reads StrokesPerMinute, while the RPM line reads RPM; initForm shows
            // the SPM line for rowers and the RPM line for other non-treadmill devices.
            _spmLine.YMember = "StrokesPerMinute";
            _spmLine.LineBrush = Brushes.Aqua;
            _spmLine.LineThickness = 2;
            _spmLine.ReduceSameXValues = true;
            _spmLine.Data = trainingData;
            _spmLine.StopCollectionChanged = true;

            _gradeLine.XAxis = _xTimeAxis;
            _gradeLine.YAxis = _gradeAxis;
            _gradeLine.XMember = "PointInTime";
            _gradeLine.YMember = "Grade";
            _gradeLine.LineBrush = Brushes.Magenta;
            _gradeLine.LineThickness = 2;
            _gradeLine.ReduceSameXValues = true;
            _gradeLine.Data = trainingData;
            _gradeLine.StopCollectionChanged = true;

            // Plots AvPower on the rower power axis, which runs 0 to 1000 in steps of 200.
            _RowerPowerLine.XAxis = _xTimeAxis;
            _RowerPowerLine.YAxis = _rowerPowerAxis;
            _RowerPowerLine.XMember = "PointInTime";
            _RowerPowerLine.YMember = "AvPower";
            _RowerPowerLine.LineBrush = Brushes.Magenta;
            _RowerPowerLine.LineThickness = 2;
            _RowerPowerLine.FillArea = false;
            _RowerPowerLine.FillBrush = new SolidColorBrush(Color.FromArgb(150, 255, 0, 255));
            _RowerPowerLine.ReduceSameXValues = true;
            _RowerPowerLine.Data = trainingData;
            _RowerPowerLine.StopCollectionChanged = true;

            _pulseLine.XAxis = _xTimeAxis;
            _pulseLine.YAxis = _pulseAxis;
            _pulseLine.XMember = "PointInTime";
            _pulseLine.YMember = "Pulse";
            _pulseLine.LineBrush = Brushes.Red;
            _pulseLine.LineThickness = 2;
            _pulseLine.ReduceSameXValues = true;
            _pulseLine.Data = trainingData;
            _pulseLine.StopCollectionChanged = true;

            // The comparison line reads X and Y members from the model's ComparePulseCurve instead
            // of trainingData, and its visibility follows the ShowComparePulseCurve property
            // through boolToVis.
            _comparePulseLine.XAxis = _xTimeAxis;
            _comparePulseLine.YAxis = _pulseAxis;
            _comparePulseLine.XMember = "X";
            _comparePulseLine.YMember = "Y";
            _comparePulseLine.ReduceSameXValues = true;
            _comparePulseLine.LineBrush = Brushes.HotPink;
            _comparePulseLine.LineThickness = 2;
            _comparePulseLine.Data = GARVATROModel.Instance.DataModel.ComparePulseCurve;
            _comparePulseLine.SetBinding(UIElement.VisibilityProperty, new Binding() { Path = new PropertyPath("ShowComparePulseCurve"), Source = this, Converter = (IValueConverter)this.Resources["boolToVis"] });

            // Alpha 145 of 255 makes the band semi-transparent. Freeze makes the brush immutable,
            // and every brush created here is frozen the same way.
            _rpmAreaStrip.StripBrush = new SolidColorBrush(Color.FromArgb(145, 170, 170, 255));
            _rpmAreaStrip.StripBrush.Freeze();
            _rpmAreaStrip.XAxis = _xTimeAxis;
            _rpmAreaStrip.YAxis = _rpmAxis;
            // The caption reflects the device known at construction, and reads RPM when there is
            // none yet. The CurrentDevice branch of DataModel_PropertyChanged updates it later.
            if (GARVATROModel.Instance.DataModel.CurrentDevice != null && GARVATROModel.Instance.DataModel.CurrentDevice.IsRower)
                _rpmAreaStrip.Caption = "SPM";
            else
                _rpmAreaStrip.Caption = "RPM";
            _rpmAreaStrip.Orientation = System.Windows.Controls.Orientation.Vertical;
            _rpmAreaStrip.SetBinding(System.Windows.UIElement.VisibilityProperty, new Binding() { Path = new PropertyPath("RPMAreaVisible"), Source = this, Converter = (IValueConverter)this.Resources["boolToVis"] });
            // Start binds to the upper target and end to the lower one, with no converter, so the
            // band spans MaxTargetRPM down to MinTargetRPM in raw RPM axis units.
            _rpmAreaStrip.SetBinding(Strip.StartPositionProperty, new Binding() { Path = new PropertyPath("MaxTargetRPM"), Source = GARVATROModel.Instance.DataModel.Settings });
            _rpmAreaStrip.SetBinding(Strip.EndPositionProperty, new Binding() { Path = new PropertyPath("MinTargetRPM"), Source = GARVATROModel.Instance.DataModel.Settings });

            _pulseAreaStrip.StripBrush = new SolidColorBrush(Color.FromArgb(145, 255, 0, 0));
            _pulseAreaStrip.StripBrush.Freeze();
            _pulseAreaStrip.XAxis = _xTimeAxis;
            _pulseAreaStrip.YAxis = _pulseAxis;
            // The pulse band repeats that pattern with MaxTargetPulse and MinTargetPulse. Its
            // visibility follows PulseAreaVisible, not the setting directly.
            _pulseAreaStrip.Caption = "Puls";
            _pulseAreaStrip.Orientation = System.Windows.Controls.Orientation.Vertical;
            _pulseAreaStrip.SetBinding(System.Windows.UIElement.VisibilityProperty, new Binding() { Path = new PropertyPath("PulseAreaVisible"), Source = this, Converter = (IValueConverter)this.Resources["boolToVis"] });
            _pulseAreaStrip.SetBinding(Strip.StartPositionProperty, new Binding() { Path = new PropertyPath("MaxTargetPulse"), Source = GARVATROModel.Instance.DataModel.Settings });
            _pulseAreaStrip.SetBinding(Strip.EndPositionProperty, new Binding() { Path = new PropertyPath("MinTargetPulse"), Source = GARVATROModel.Instance.DataModel.Settings });

            _maxPulseStrip.StripBrush = new SolidColorBrush(Color.FromArgb(145, 255, 0, 0));
            _maxPulseStrip.StripBrush.Freeze();
            _maxPulseStrip.XAxis = _xTimeAxis;
            _maxPulseStrip.YAxis = _pulseAxis;
            _maxPulseStrip.Caption = "";
            // Start and end both bind to MaxPulseValue below, so this band marks one pulse value
            // rather than a range.
            _maxPulseStrip.MinSize = 2;
            _maxPulseStrip.Orientation = System.Windows.Controls.Orientation.Vertical;
            // Unlike the two target bands, visibility here follows the MaxPulseOn setting
            // directly.
            _maxPulseStrip.SetBinding(System.Windows.UIElement.VisibilityProperty, new Binding() { Path = new PropertyPath("MaxPulseOn"), Source = GARVATROModel.Instance.DataModel.Settings, Converter = (IValueConverter)this.Resources["boolToVis"] });
            _maxPulseStrip.SetBinding(Strip.StartPositionProperty, new Binding() { Path = new PropertyPath("MaxPulseValue"), Source = GARVATROModel.Instance.DataModel.Settings });
            _maxPulseStrip.SetBinding(Strip.EndPositionProperty, new Binding() { Path = new PropertyPath("MaxPulseValue"), Source = GARVATROModel.Instance.DataModel.Settings });

            // Places each course point at DistanceFromStart on the time axis, with width
            // StepLength and height from the point's Pulse. It has no data until a qualifying
            // course assigns its points.
            _pulseCourseArea.XAxis = _xTimeAxis;
            _pulseCourseArea.YAxis = _pulseAxis;
            _pulseCourseArea.XMember = "DistanceFromStart";
            _pulseCourseArea.YMember = "Pulse";
            _pulseCourseArea.LengthMember = "StepLength";
            _pulseCourseArea.BarBorderThickness = 0;
            _pulseCourseArea.BarFillBrush = new SolidColorBrush(Color.FromArgb(145, 255, 170, 170));
            _pulseCourseArea.BarFillBrush.Freeze();
            _pulseCourseArea.Visibility = System.Windows.Visibility.Collapsed;

            _rpmCourseArea.XAxis = _xTimeAxis;
            _rpmCourseArea.YAxis = _rpmAxis;
            _rpmCourseArea.XMember = "DistanceFromStart";
            _rpmCourseArea.YMember = "RPM";
            _rpmCourseArea.LengthMember = "StepLength";
            _rpmCourseArea.BarBorderThickness = 0;
            _rpmCourseArea.BarFillBrush = new SolidColorBrush(Color.FromArgb(145, 170, 170, 255));
            _rpmCourseArea.BarFillBrush.Freeze();
            _rpmCourseArea.Visibility = System.Windows.Visibility.Collapsed;
            // The RPM course area also reads MinRPM and MaxRPM from each point.
            _rpmCourseArea.MinMember = "MinRPM";
            _rpmCourseArea.MaxMember = "MaxRPM";

            // The zone bands are wired after the resource merge, which genPulseZone relies on for
            // boolToVis.
            genPulseZone(_pulseZone1Strip, "PulseZone1");
            genPulseZone(_pulseZone2Strip, "PulseZone2");
            genPulseZone(_pulseZone3Strip, "PulseZone3");
            genPulseZone(_pulseZone4Strip, "PulseZone4");
            genPulseZone(_pulseZone5Strip, "PulseZone5");

            // Axes and series join the chart only on Loaded. The selector handlers also do nothing
            // until IsLoaded is true.
            this.Loaded += TrainingGraph_Loaded;
        }

        /// <summary>
        /// Recomputes a band flag when its own setting changes. The chart refresh at the end runs
        /// for any settings property, including those handled only by bindings, such as zone
        /// colours or target limits.
        /// </summary>
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ShowTargetPulseArea")
            {
                // A visible pulse course area wins. With a qualifying pulse course loaded, turning
                // ShowTargetPulseArea on still leaves the band hidden.
                if (_pulseCourseArea.Visibility == System.Windows.Visibility.Visible)
                    this.PulseAreaVisible = false;
                else
                    this.PulseAreaVisible = GARVATROModel.Instance.DataModel.Settings.ShowTargetPulseArea;
            }
            else if (e.PropertyName == "ShowTargetRPMArea")
            {
                // && binds tighter than ||, so this reads: course area visible, or a known device
                // that is a treadmill. On a treadmill with ShowTargetRPMArea true, RPMAreaVisible
                // stays false.
                if (_rpmCourseArea.Visibility == System.Windows.Visibility.Visible || GARVATROModel.Instance.DataModel.CurrentDevice != null && GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
                    this.RPMAreaVisible = false;
                else
                    this.RPMAreaVisible = GARVATROModel.Instance.DataModel.Settings.ShowTargetRPMArea;
            }

            trainingGraph.Refresh();
        }

        /// <summary>
        /// Only CurrentCourse is handled. It hides both course areas, shows each one the new course
        /// qualifies for, then recomputes the band flags and the comparison line the same way the
        /// settings and model handlers do.
        /// </summary>
        private void TrainingController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentCourse")
            {
                // Collapsing first means a null course, or one that qualifies for neither area,
                // leaves both areas hidden.
                _pulseCourseArea.Visibility = System.Windows.Visibility.Collapsed;
                _rpmCourseArea.Visibility = System.Windows.Visibility.Collapsed;
                if (GARVATROModel.Instance.TrainingController.CurrentCourse != null)
                {
                    Course c = GARVATROModel.Instance.TrainingController.CurrentCourse;
                    // The pulse area needs a pulse-type course whose points all carry a pulse; the
                    // RPM area needs only some point with min/max RPM. One course can therefore
                    // show both areas.
                    if (c.CourseType == CourseTypes.ctPulse && c.AllPointsWithPulse)
                    {
                        _pulseCourseArea.Data = c.Points;
                        // The area holds a reference to the course's own point list together with
                        // its PointsMutex, so both read the same collection under the same lock.
                        _pulseCourseArea.DataMutex = c.PointsMutex;
                        _pulseCourseArea.Visibility = System.Windows.Visibility.Visible;
                        // Negative start positions are clamped: CourseStartPosition -30 gives
                        // XOffset 0, and 120 gives 120.
                        _pulseCourseArea.XOffset = Math.Max(GARVATROModel.Instance.TrainingController.CourseStartPosition, 0);
                    }
                    if (c.AnyPointsWithMinMaxRPM)
                    {
                        _rpmCourseArea.Data = c.Points;
                        _rpmCourseArea.DataMutex = c.PointsMutex;
                        _rpmCourseArea.Visibility = System.Windows.Visibility.Visible;
                        _rpmCourseArea.XOffset = Math.Max(GARVATROModel.Instance.TrainingController.CourseStartPosition, 0);
                    }
                }

                // Both areas are refreshed whether or not they were just collapsed.
                _pulseCourseArea.Refresh();
                _rpmCourseArea.Refresh();

                // Must come after the visibility updates above, because both band flags depend on
                // the course areas' new visibility.
                if (_pulseCourseArea.Visibility == System.Windows.Visibility.Visible)
                    this.PulseAreaVisible = false;
                else
                    this.PulseAreaVisible = GARVATROModel.Instance.DataModel.Settings.ShowTargetPulseArea;

                if (_rpmCourseArea.Visibility == System.Windows.Visibility.Visible || GARVATROModel.Instance.DataModel.CurrentDevice != null && GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
                    this.RPMAreaVisible = false;
                else
                    this.RPMAreaVisible = GARVATROModel.Instance.DataModel.Settings.ShowTargetRPMArea;

                // Resynchronises the comparison curve flag with the model on each course change,
                // as the ShowComparePulseCurve model branch does.
                ShowComparePulseCurve = GARVATROModel.Instance.DataModel.ShowComparePulseCurve;
                _comparePulseLine.Refresh();
            }
        }

        /// <summary>
        /// Registers all axes, then the series in this order: zone bands, target bands, course
        /// areas, comparison line, measurement lines. Cool-down markers are not in this list;
        /// DataModel_PropertyChanged adds and removes them itself.
        /// </summary>
        private void TrainingGraph_Loaded(object sender, RoutedEventArgs e)
        {
            trainingGraph.Axes.Add(_xTimeAxis);
            trainingGraph.Axes.Add(_powerAxis);
            trainingGraph.Axes.Add(_brakeLevelAxis);
            trainingGraph.Axes.Add(_speedAxis);
            trainingGraph.Axes.Add(_rpmAxis);
            trainingGraph.Axes.Add(_spmAxis);
            trainingGraph.Axes.Add(_gradeAxis);
            trainingGraph.Axes.Add(_pulseAxis);
            trainingGraph.Axes.Add(_rowerPowerAxis);

            trainingGraph.Series.Add(_pulseZone1Strip);
            trainingGraph.Series.Add(_pulseZone2Strip);
            trainingGraph.Series.Add(_pulseZone3Strip);
            trainingGraph.Series.Add(_pulseZone4Strip);
            trainingGraph.Series.Add(_pulseZone5Strip);

            trainingGraph.Series.Add(_rpmAreaStrip);
            trainingGraph.Series.Add(_pulseAreaStrip);
            trainingGraph.Series.Add(_maxPulseStrip);

            trainingGraph.Series.Add(_pulseCourseArea);
            trainingGraph.Series.Add(_rpmCourseArea);

            trainingGraph.Series.Add(_comparePulseLine);
            trainingGraph.Series.Add(_RowerPowerLine);
            trainingGraph.Series.Add(_powerLine);
            trainingGraph.Series.Add(_brakeLevelLine);
            trainingGraph.Series.Add(_speedLine);
            trainingGraph.Series.Add(_rpmLine);
            trainingGraph.Series.Add(_spmLine);
            trainingGraph.Series.Add(_gradeLine);
            trainingGraph.Series.Add(_pulseLine);
        }

        /// <summary>
        /// Dispatches on the changed model property name. Each if tests a different name, so at
        /// most one branch runs per event.
        /// </summary>
        private void DataModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // In studio mode every model change is ignored, including sample and cool-down
            // updates.
            if (GARVATROModel.Instance.DataModel.StudioModus)
                return;

            if (e.PropertyName == "SingleUserTrainingData")
            {
                // The FunctionDebug Begin/End calls bracket each branch with a matching label for
                // tracing.
                FunctionDebug.BeginFunction("TrainingGraph::DataModel_PropertyChanged(\"SingleUserTrainingData\")");
                if (GARVATROModel.Instance.DataModel.SingleUserTrainingData != null)
                {
                    // zoomed measures how much changed. With 50 source rows against 45 copied,
                    // zoomed is 5 and five rows are appended. With 30 against 45, zoomed is 30 and
                    // the copy is rebuilt. Equal counts give 0.
                    int zoomed = 0;
                    if (GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count < trainingData.Count)
                        zoomed = GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count;
                    else if (GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count > trainingData.Count)
                        zoomed = GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count - trainingData.Count;

                    // Copies by count only: growth appends the new tail, and rows already copied
                    // are not compared again.
                    if (GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count > trainingData.Count)
                    {
                        for (int i = trainingData.Count; i < GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count; i++)
                            trainingData.Add(GARVATROModel.Instance.DataModel.SingleUserTrainingData[i]);
                    }
                    else if (GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count < trainingData.Count)
                    {
                        // When the source has fewer rows than the copy, the copy is cleared and
                        // refilled from index 0.
                        trainingData.Clear();
                        for (int i = 0; i < GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count; i++)
                            trainingData.Add(GARVATROModel.Instance.DataModel.SingleUserTrainingData[i]);

                    }
                    // Only a change of more than 10 rows forces a refresh. With 5 appended rows,
                    // rerangeAxis refreshes only if the window moved or a visible series reports
                    // changed data.
                    rerangeAxis(zoomed > 10);
                }
                FunctionDebug.EndFunction("TrainingGraph::DataModel_PropertyChanged(\"SingleUserTrainingData\")");
            }
            if (e.PropertyName == "GraphViewScale")
            {
                FunctionDebug.BeginFunction("TrainingGraph::DataModel_PropertyChanged(\"GraphViewScale\")");
                // A scale change always forces a refresh, because the window width itself changes.
                rerangeAxis(true);
                FunctionDebug.EndFunction("TrainingGraph::DataModel_PropertyChanged(\"GraphViewScale\")");
            }
            if (e.PropertyName == "ShowComparePulseCurve")
            {
                FunctionDebug.BeginFunction("TrainingGraph::DataModel_PropertyChanged(\"ShowComparePulseCurve\")");
                // The refresh makes the line's visibility change show up straight away.
                this.ShowComparePulseCurve = GARVATROModel.Instance.DataModel.ShowComparePulseCurve;
                _comparePulseLine.Refresh();
                FunctionDebug.EndFunction("TrainingGraph::DataModel_PropertyChanged(\"ShowComparePulseCurve\")");
            }
            // Only the RPM band caption follows the device here; per-device line and axis
            // visibility comes from initForm. A null device leaves the caption unchanged.
            if (e.PropertyName == "CurrentDevice")
            {
                FunctionDebug.BeginFunction("TrainingGraph::DataModel_PropertyChanged(\"CurrentDevice\")");
                if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
                {
                    if (GARVATROModel.Instance.DataModel.CurrentDevice.IsRower)
                        _rpmAreaStrip.Caption = "SPM";
                    else
                        _rpmAreaStrip.Caption = "RPM";
                }
                FunctionDebug.EndFunction("TrainingGraph::DataModel_PropertyChanged(\"CurrentDevice\")");
            }
            if (e.PropertyName == "SingleCoolDownData")
            {
                FunctionDebug.BeginFunction("TrainingGraph::DataModel_PropertyChanged(\"SingleCoolDownData\")");
                // Markers are reused only when the counts match. With three markers and three
                // entries, all three are updated in place. With two markers and three entries,
                // both are removed and three new ones are built. A null list removes all markers.
                if (GARVATROModel.Instance.DataModel.SingleCoolDownData == null || GARVATROModel.Instance.DataModel.SingleCoolDownData.Count != _RangeMarker.Count)
                {
                    foreach (RangeMarker rm in _RangeMarker)
                        trainingGraph.Series.Remove(rm);

                    _RangeMarker.Clear();
                }
                if (GARVATROModel.Instance.DataModel.SingleCoolDownData != null)
                {
                    for (int i = 0; i < GARVATROModel.Instance.DataModel.SingleCoolDownData.Count; i++)
                    {
                        TrainingCoolDown tcd = GARVATROModel.Instance.DataModel.SingleCoolDownData[i];
                        RangeMarker rm = null;
                        // Index i reuses marker i when it exists; otherwise a new marker is
                        // created on the time axis and added both to _RangeMarker and to the
                        // chart.
                        if (i < _RangeMarker.Count)
                        {
                            rm = _RangeMarker[i];
                        }
                        else
                        {
                            rm = new RangeMarker();
                            rm.XAxis = _xTimeAxis;
                            rm.Orientation = System.Windows.Controls.Orientation.Horizontal;
                            rm.MarkerBrush = Brushes.Blue;
                            rm.LineThickness = 2;
                            _RangeMarker.Add(rm);
                            trainingGraph.Series.Add(rm);
                        }

                        // Reused markers get their start, end and caption rewritten every time, so
                        // edits to existing cool-down entries show up even when the count is
                        // unchanged.
                        rm.StartPosition = tcd.Start;
                        rm.EndPosition = tcd.End;
                        rm.Caption = tcd.Title;
                    }
                }
                FunctionDebug.EndFunction("TrainingGraph::DataModel_PropertyChanged(\"SingleCoolDownData\")");
            }
        }

        /// <summary>
        /// Resets the local sample copy and configures the chart for the current device. It sets
        /// which lines, axes and selector buttons are visible, which selector starts checked, the
        /// device-dependent axis ranges, the speed caption and the course areas.
        /// </summary>
        public void initForm()
        {
            trainingData.Clear();

            // In studio mode, or without a device, it returns right after clearing and leaves the
            // previous layout as it was.
            if (GARVATROModel.Instance.DataModel.StudioModus || GARVATROModel.Instance.DataModel.CurrentDevice == null)
                return;

            // The grade line shows for cross ergometers with inclination and for treadmills. Its
            // axis is hidden in both branches and appears only when tbGrade is selected.
            if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometerWithInclination || GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
            {
                _gradeLine.Visibility = System.Windows.Visibility.Visible;
                _gradeAxis.Visibility = System.Windows.Visibility.Hidden;
                tbGrade.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                _gradeLine.Visibility = System.Windows.Visibility.Hidden;
                _gradeAxis.Visibility = System.Windows.Visibility.Hidden;
                tbGrade.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Treadmill: the speed line and axis are shown and the speed selector is checked. RPM,
            // power, SPM, rower power and brake level are hidden, with their selectors collapsed.
            if (GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
            {
                _rpmLine.Visibility = System.Windows.Visibility.Hidden;
                _rpmAxis.Visibility = System.Windows.Visibility.Hidden;
                tbRPM.Visibility = System.Windows.Visibility.Collapsed;
                _powerLine.Visibility = System.Windows.Visibility.Hidden;
                _powerAxis.Visibility = System.Windows.Visibility.Hidden;
                tbPower.Visibility = System.Windows.Visibility.Collapsed;
                _speedLine.Visibility = System.Windows.Visibility.Visible;
                _speedAxis.Visibility = System.Windows.Visibility.Visible;
                tbSpeed.Visibility = System.Windows.Visibility.Visible;
                tbSpeed.IsChecked = true;
                _spmLine.Visibility = System.Windows.Visibility.Hidden;
                _spmAxis.Visibility = System.Windows.Visibility.Hidden;
                tbSPM.Visibility = System.Windows.Visibility.Collapsed;
                _rowerPowerAxis.Visibility = System.Windows.Visibility.Hidden;
                _RowerPowerLine.Visibility = System.Windows.Visibility.Hidden;
                tbMaxPower.Visibility = System.Windows.Visibility.Collapsed;
                _brakeLevelAxis.Visibility = System.Windows.Visibility.Hidden;
                _brakeLevelLine.Visibility = System.Windows.Visibility.Hidden;
                tbBrakeLevel.Visibility = System.Windows.Visibility.Collapsed;

                // Treadmill grade runs 0 to 20; the default branch uses -10 to 10 for other
                // non-rower devices.
                _gradeAxis.Maximum = 20;
                _gradeAxis.Minimum = 0;
                _gradeAxis.Foreground = Brushes.Magenta;
                _gradeLine.LineBrush = Brushes.Magenta;

            }
            else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsRower)
            {
                // Rower: the SPM, rower power and brake level lines are shown, and the brake level
                // axis is visible and selected. RPM, power and speed are hidden, and the grade
                // axis range is left as it was.
                _rpmLine.Visibility = System.Windows.Visibility.Hidden;
                _rpmAxis.Visibility = System.Windows.Visibility.Hidden;
                tbRPM.Visibility = System.Windows.Visibility.Collapsed;
                _powerLine.Visibility = System.Windows.Visibility.Hidden;
                _powerAxis.Visibility = System.Windows.Visibility.Hidden;
                tbPower.Visibility = System.Windows.Visibility.Collapsed;
                tbSpeed.Visibility = System.Windows.Visibility.Collapsed;
                _speedLine.Visibility = System.Windows.Visibility.Hidden;
                _speedAxis.Visibility = System.Windows.Visibility.Hidden;
                // The brake level axis takes the device's MaxValue as its maximum. A maximum above
                // 20, for example 25, gets interval 5; 20 or less gets 2.5, so a maximum of 20 has
                // eight intervals.
                _brakeLevelAxis.Maximum = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                if (_brakeLevelAxis.Maximum > 20)
                    _brakeLevelAxis.Interval = 5;
                else
                    _brakeLevelAxis.Interval = 2.5;

                _spmLine.Visibility = System.Windows.Visibility.Visible;
                _spmAxis.Visibility = System.Windows.Visibility.Hidden;
                tbSPM.Visibility = System.Windows.Visibility.Visible;
                _rowerPowerAxis.Visibility = System.Windows.Visibility.Hidden;
                _RowerPowerLine.Visibility = System.Windows.Visibility.Visible;
                tbMaxPower.Visibility = System.Windows.Visibility.Visible;
                _brakeLevelAxis.Visibility = System.Windows.Visibility.Visible;
                _brakeLevelLine.Visibility = System.Windows.Visibility.Visible;
                tbBrakeLevel.Visibility = System.Windows.Visibility.Visible;
                tbBrakeLevel.IsChecked = true;
            }
            else
            {
                // Any other device: the RPM and power lines are shown, and the power axis is
                // visible and selected. Speed, SPM, rower power and brake level are hidden.
                _rpmLine.Visibility = System.Windows.Visibility.Visible;
                _rpmAxis.Visibility = System.Windows.Visibility.Hidden;
                tbRPM.Visibility = System.Windows.Visibility.Visible;
                _powerLine.Visibility = System.Windows.Visibility.Visible;
                _powerAxis.Visibility = System.Windows.Visibility.Visible;
                tbPower.Visibility = System.Windows.Visibility.Visible;
                _speedLine.Visibility = System.Windows.Visibility.Hidden;
                _speedAxis.Visibility = System.Windows.Visibility.Hidden;
                tbSpeed.Visibility = System.Windows.Visibility.Collapsed;
                _spmLine.Visibility = System.Windows.Visibility.Hidden;
                _spmAxis.Visibility = System.Windows.Visibility.Hidden;
                tbSPM.Visibility = System.Windows.Visibility.Collapsed;
                _rowerPowerAxis.Visibility = System.Windows.Visibility.Hidden;
                _RowerPowerLine.Visibility = System.Windows.Visibility.Hidden;
                tbMaxPower.Visibility = System.Windows.Visibility.Collapsed;
                _brakeLevelAxis.Visibility = System.Windows.Visibility.Hidden;
                _brakeLevelLine.Visibility = System.Windows.Visibility.Hidden;
                tbBrakeLevel.Visibility = System.Windows.Visibility.Collapsed;

                tbPower.IsChecked = true;

                _gradeAxis.Maximum = 10;
                _gradeAxis.Minimum = -10;

                // The power axis maximum follows the device's MaxValue, replacing the 600 set at
                // construction.
                _powerAxis.Maximum = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                _gradeAxis.Foreground = Brushes.Magenta;
                _gradeLine.LineBrush = Brushes.Magenta;
            }

            // Only the caption depends on the route unit; the plotted speed values go through
            // SpeedValueConverter on the line.
            if (GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == Database.Common.RouteUnit.Miles)
                _speedAxis.Caption = (string)Application.Current.Resources["Axis_Speed_Miles"];
            else
                _speedAxis.Caption = (string)Application.Current.Resources["Axis_Speed"];


            // The pulse axis starts hidden for every device.
            _pulseAxis.Visibility = System.Windows.Visibility.Hidden;
            _pulseCourseArea.Visibility = System.Windows.Visibility.Collapsed;
            _rpmCourseArea.Visibility = System.Windows.Visibility.Collapsed;

            // The course areas are rebuilt as in TrainingController_PropertyChanged, but
            // PulseAreaVisible and RPMAreaVisible are not recomputed here.
            if (GARVATROModel.Instance.TrainingController.CurrentCourse != null)
            {
                Course c = GARVATROModel.Instance.TrainingController.CurrentCourse;
                if (c.CourseType == CourseTypes.ctPulse && c.AllPointsWithPulse)
                {
                    _pulseCourseArea.Data = c.Points;
                    _pulseCourseArea.DataMutex = c.PointsMutex;
                    _pulseCourseArea.Visibility = System.Windows.Visibility.Visible;
                    _pulseCourseArea.XOffset = Math.Max(GARVATROModel.Instance.TrainingController.CourseStartPosition, 0);
                }
                if (c.AnyPointsWithMinMaxRPM)
                {
                    _rpmCourseArea.Data = c.Points;
                    _rpmCourseArea.DataMutex = c.PointsMutex;
                    _rpmCourseArea.Visibility = System.Windows.Visibility.Visible;
                    _rpmCourseArea.XOffset = Math.Max(GARVATROModel.Instance.TrainingController.CourseStartPosition, 0);
                }
            }
        }


        /// <summary>
        /// Slides the time axis window to the latest sample according to GraphViewScale. It
        /// refreshes the chart when forced, when a visible series has changed data, or when the
        /// range or interval differs. Any exception is caught and only traced.
        /// </summary>
        private void rerangeAxis(bool forceRefresh)
        {
            FunctionDebug.BeginFunction("TrainingGraph::rerangeAxis()");
            try
            {
                // With fewer than two samples, the axis keeps its current range and nothing is
                // refreshed.
                if (GARVATROModel.Instance.DataModel.SingleUserTrainingData != null && GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count > 1)
                {
                    // maxTime starts as the last sample's PointInTime; the windows below are
                    // written as minutes times 60.
                    double maxTime = GARVATROModel.Instance.DataModel.SingleUserTrainingData[GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count - 1].PointInTime;
                    double minTime = 0;
                    // These defaults apply when GraphViewScale is outside 0 to 8: the window runs
                    // from 0 to the last sample, with steps of 300.
                    double steps = 300;
                    switch (GARVATROModel.Instance.DataModel.GraphViewScale)
                    {
                        // Scales 0 to 7 slide a fixed-width window whose right edge lies a little
                        // past the latest sample. In case 0, a last time of 600 gives min 360, max
                        // 660 and interval 60. A last time of 100 clamps min to 0 and sets max to
                        // 300.
                        case 0:
                            minTime = maxTime - 4 * 60;
                            if (minTime < 0)
                                minTime = 0;
                            maxTime = minTime + 5 * 60;
                            steps = 60;
                            break;
                        case 1:
                            minTime = maxTime - 9 * 60;
                            if (minTime < 0)
                                minTime = 0;
                            maxTime = minTime + 10 * 60;
                            steps = 2 * 60;
                            break;
                        case 2:
                            minTime = maxTime - 14 * 60;
                            if (minTime < 0)
                                minTime = 0;
                            maxTime = minTime + 15 * 60;
                            steps = 2.5 * 60;
                            break;
                        case 3:
                            minTime = maxTime - 28 * 60;
                            if (minTime < 0)
                                minTime = 0;
                            maxTime = minTime + 30 * 60;
                            steps = 2.5 * 60;
                            break;
                        case 4:
                            minTime = maxTime - 43 * 60;
                            if (minTime < 0)
                                minTime = 0;
                            maxTime = minTime + 45 * 60;
                            steps = 5 * 60;
                            break;
                        case 5:
                            // The gap after the latest sample grows with the scale: 60 for cases 0
                            // to 2, 120 for cases 3 and 4, 300 for cases 5 and 6, and 600 for case
                            // 7.
                            minTime = maxTime - 55 * 60;
                            if (minTime < 0)
                                minTime = 0;
                            maxTime = minTime + 60 * 60;
                            steps = 10 * 60;
                            break;
                        case 6:
                            minTime = maxTime - 85 * 60;
                            if (minTime < 0)
                                minTime = 0;
                            maxTime = minTime + 90 * 60;
                            steps = 10 * 60;
                            break;
                        case 7:
                            minTime = maxTime - 110 * 60;
                            if (minTime < 0)
                                minTime = 0;
                            maxTime = minTime + 120 * 60;
                            steps = 15 * 60;
                            break;
                        case 8:
                            // Scale 8 shows the whole run from 0 and rounds the end up to 5, 15,
                            // 30, 60 or 120 minutes. A last time of 1000 gives max 1800 and
                            // interval 150. Past 120 minutes, the end is the last sample itself,
                            // with 30-minute steps.
                            minTime = 0;
                            if (maxTime < 5 * 60)
                            {
                                maxTime = 5 * 60;
                                steps = 1 * 60;
                            }
                            else if (maxTime < 15 * 60)
                            {
                                maxTime = 15 * 60;
                                steps = 2.5 * 60;
                            }
                            else if (maxTime < 30 * 60)
                            {
                                maxTime = 30 * 60;
                                steps = 2.5 * 60;
                            }
                            else if (maxTime < 60 * 60)
                            {
                                maxTime = 60 * 60;
                                steps = 10 * 60;
                            }
                            else if (maxTime < 120 * 60)
                            {
                                maxTime = 120 * 60;
                                steps = 15 * 60;
                            }
                            else
                                steps = 30 * 60;
                            break;
                    }

                    // Any visible series reporting DataChanged forces the refresh even when the
                    // range is unchanged; hidden series are not considered.
                    bool updaeSeries = false;
                    foreach (Series s in trainingGraph.Series)
                    {
                        if (s.DataChanged && s.Visibility == System.Windows.Visibility.Visible)
                        {
                            updaeSeries = true;
                            break;
                        }
                    }

                    // The comparisons are exact, which works because the same arithmetic yields
                    // the same doubles each time the inputs are unchanged.
                    if (forceRefresh || updaeSeries || _xTimeAxis.Minimum != minTime || _xTimeAxis.Maximum != maxTime || _xTimeAxis.Interval != steps)
                    {
                        _xTimeAxis.Minimum = minTime;
                        _xTimeAxis.Maximum = maxTime;
                        _xTimeAxis.Interval = steps;
                        trainingGraph.Refresh();
                    }

                }
            }
            catch (Exception ex)
            {
                // The error is only traced, and the End trace call after the try still runs.
                Trace.WriteLine(String.Format("TrainingGraph::rerangeAxis({0}): {1}", forceRefresh, ex.Message));
            }
            FunctionDebug.EndFunction("TrainingGraph::rerangeAxis()");

        }

        /// <summary>
        /// Makes the clicked selector the only checked one and shows only its axis; the lines keep
        /// the visibility set by initForm.
        /// </summary>
        private void TrainingGraph_CheckAxisButton(object sender, RoutedEventArgs e)
        {
            // Events before Loaded are ignored, as are those raised by the IsChecked writes below
            // while internCall is set.
            if (internCall || !IsLoaded) return;
            internCall = true;

            // Each button is checked exactly when it is the sender, so any selector checked before
            // is turned off.
            tbPower.IsChecked = (sender == tbPower);
            tbSpeed.IsChecked = (sender == tbSpeed);
            tbRPM.IsChecked = (sender == tbRPM);
            tbGrade.IsChecked = (sender == tbGrade);
            tbPulse.IsChecked = (sender == tbPulse);
            tbBrakeLevel.IsChecked = (sender == tbBrakeLevel);
            tbMaxPower.IsChecked = (sender == tbMaxPower);
            tbSPM.IsChecked = (sender == tbSPM);

            // IsChecked.Value cannot be null here, because every button was just assigned a bool.
            _powerAxis.Visibility = (tbPower.IsChecked.Value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            _speedAxis.Visibility = (tbSpeed.IsChecked.Value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            _rpmAxis.Visibility = (tbRPM.IsChecked.Value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            _gradeAxis.Visibility = (tbGrade.IsChecked.Value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            _pulseAxis.Visibility = (tbPulse.IsChecked.Value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            _brakeLevelAxis.Visibility = (tbBrakeLevel.IsChecked.Value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            _rowerPowerAxis.Visibility = (tbMaxPower.IsChecked.Value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            _spmAxis.Visibility = (tbSPM.IsChecked.Value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;

            // Marking the routed event handled stops it from travelling further up the element
            // tree.
            trainingGraph.Refresh();
            e.Handled = true;
            // The flag is cleared only after all writes, so nested events from them were all
            // ignored.
            internCall = false;
        }

        /// <summary>
        /// Does the same as the check handler, so the sender ends up checked again. Clicking the
        /// selected axis button leaves it selected instead of showing no axis.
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

            _powerAxis.Visibility = (tbPower.IsChecked.Value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            _speedAxis.Visibility = (tbSpeed.IsChecked.Value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            _rpmAxis.Visibility = (tbRPM.IsChecked.Value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            _gradeAxis.Visibility = (tbGrade.IsChecked.Value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            _pulseAxis.Visibility = (tbPulse.IsChecked.Value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            _brakeLevelAxis.Visibility = (tbBrakeLevel.IsChecked.Value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            _rowerPowerAxis.Visibility = (tbMaxPower.IsChecked.Value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            _spmAxis.Visibility = (tbSPM.IsChecked.Value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;

            trainingGraph.Refresh();
            e.Handled = true;
            internCall = false;
        }
    }
}
