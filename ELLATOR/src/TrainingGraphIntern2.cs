/*
 * Builds and updates a WPF time-series chart of one user's training session, wrapped in a Border
 * that callers place in their UI. The constructor builds every axis, line, strip and filled area
 * once and attaches them to the chart; the public methods are change handlers that re-read state
 * from the GARVATROModel.Instance singleton and adjust visibility, data or ranges. Training
 * samples are copied from DataModel.SingleUserTrainingData into a local collection that all the
 * sample lines share, and rerangeAxis then moves the time window. initForm must run for the
 * current device before the device-specific lines show, and it is deferred to the chart's Loaded
 * event when the chart is null.
 */
using GARVATRO.Database;
using static GARVATRO.Database.Common;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

using PELLERIX.Chart.DX;
using PELLERIX.Chart.DX.Elements2D;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO
{
#pragma warning disable
    /// <summary>
    /// Intern Chart is only used internaly
    /// </summary>
    internal class TrainingGraphIntern2 : IDisposable
    {
        /// <summary>
        /// Local copy of the session samples that every training LineSeries reads;
        /// SingleUserTrainingDataChanged appends or rebuilds it from the model, and _initForm
        /// clears it.
        /// </summary>
        private ObservableCollection<TrainingData> trainingData;
        /// <summary>
        /// Exposed through Container; its Child is set to the chart in chart_LoadedVisual, so
        /// placing this Border in a layout shows the graph.
        /// </summary>
        private Border container;
        /// <summary>
        /// Created in the constructor and set to null only by Dispose; most public methods check it
        /// for null and do nothing once it is gone.
        /// </summary>
        private Graph chart;
        /// <summary>
        /// Shared X axis for every series, strip and cooldown marker; rerangeAxis moves its
        /// Minimum, Maximum and Interval as data arrives.
        /// </summary>
        private Axis _xTimeAxis;
        /// <summary>
        /// One Y axis per measured quantity; _initForm and UpdateAxisVisibility decide which are
        /// shown, and several ranges set in initObjects are later overwritten per device.
        /// </summary>
        private Axis _powerAxis;
        private Axis _brakeLevelAxis;
        private Axis _speedAxis;
        private Axis _rpmAxis;
        private Axis _spmAxis;
        private Axis _gradeAxis;
        private Axis _rowerPowerAxis;
        private Axis _pulseAxis;

        /// <summary>
        /// The first eight lines plot members of trainingData against PointInTime; only the compare
        /// pulse line reads a different source.
        /// </summary>
        private LineSeries _powerLine;
        private LineSeries _brakeLevelLine;
        private LineSeries _speedLine;
        private LineSeries _rpmLine;
        private LineSeries _spmLine;
        private LineSeries _gradeLine;
        private LineSeries _RowerPowerLine;
        private LineSeries _pulseLine;
        /// <summary>
        /// Plots the model's ComparePulseCurve through its X and Y members on the pulse axis, so it
        /// shares the pulse scale with _pulseLine.
        /// </summary>
        private LineSeries _comparePulseLine;

        /// <summary>
        /// Horizontal band between MinTargetRPM and MaxTargetRPM on the RPM axis, captioned SPM or
        /// RPM by device type.
        /// </summary>
        private PELLERIX.Chart.DX.Strip _rpmAreaStrip;
        /// <summary>
        /// Container for the seven pulse bands below; it carries the X and Y axes, so the items
        /// only hold positions, brushes and captions.
        /// </summary>
        private Strips _pulseStrips;
        private StripItem _pulseAreaStrip;
        private StripItem _maxPulseStrip;
        private StripItem _pulseZone1Strip;
        private StripItem _pulseZone2Strip;
        private StripItem _pulseZone3Strip;
        private StripItem _pulseZone4Strip;
        private StripItem _pulseZone5Strip;

        /// <summary>
        /// Filled areas drawn from the current course's points rather than from trainingData; they
        /// stay collapsed unless the course supplies pulse or min/max RPM values.
        /// </summary>
        private WideLineSeries _pulseCourseArea;
        private WideLineSeries _rpmCourseArea;

        /// <summary>
        /// Backing field for ShowComparePulseCurve; it starts false, so the compare line is
        /// collapsed until the property is set.
        /// </summary>
        private bool _ShowComparePulseCurveCopy;
        /// <summary>
        /// the visibility of the compare pulse curve
        /// </summary>
        public bool ShowComparePulseCurve
        {
            get
            {
                return _ShowComparePulseCurveCopy;
            }
            set
            {
                // Stores the flag first because chart_Loaded later reapplies visibility from this
                // field, not from the line itself.
                _ShowComparePulseCurveCopy = value;
                _comparePulseLine.Visibility = _ShowComparePulseCurveCopy ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Backing field for PulseAreaVisible; starts false, so the target pulse band begins
        /// collapsed.
        /// </summary>
        private bool _PulseAreaVisibleCopy;
        /// <summary>
        /// the visibility of the pulse area
        /// </summary>
        public bool PulseAreaVisible
        {
            get
            {
                return _PulseAreaVisibleCopy;
            }
            set
            {
                // The setter writes straight to _pulseAreaStrip, which exists from the constructor
                // on, so setting it before the chart loads is fine and chart_Loaded reapplies it.
                _PulseAreaVisibleCopy = value;
                _pulseAreaStrip.Visibility = _PulseAreaVisibleCopy ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Backing field for RPMAreaVisible; starts false, so the target RPM band begins collapsed.
        /// </summary>
        private bool _RPMAreaVisibleCopy;
        /// <summary>
        /// the visibility of the rpm area
        /// </summary>
        public bool RPMAreaVisible
        {
            get
            {
                return _RPMAreaVisibleCopy;
            }
            set
            {
                // Same pattern as the other flags: the stored value wins over any visibility set
                // directly on _rpmAreaStrip, because chart_Loaded rewrites the strip from this
                // field.
                _RPMAreaVisibleCopy = value;
                _rpmAreaStrip.Visibility = _RPMAreaVisibleCopy ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Line width shared by every LineSeries set up in chart_LoadedVisual.
        /// </summary>
        private const double LINE_STROKE_THICKNESS = 3.0;
        /// <summary>
        /// The course that CurrentCourseChanged last handled, used to skip repeated calls for an
        /// unchanged course whose NoEnd is true.
        /// </summary>
        private GARVATRO.CourseManager.Course lastChangedCourse;
        /// <summary>
        /// Set by initForm when the chart is null; chart_Loaded consumes it by running _initForm
        /// and _initForm clears it.
        /// </summary>
        private bool needInitFormCall = false;

        /// <summary>
        /// initialize the chart element
        /// </summary>
        private void initObjects()
        {

            // The time axis gets only a Minimum of 0 here; its Maximum and Interval come from
            // rerangeAxis once more than one sample exists.
            _xTimeAxis = new TimeAxis { Orientation = AxisOrientation.Bottom, Minimum = 0, GridBrush = Brushes.LightGray };
            _xTimeAxis.Foreground = Brushes.White;
            _xTimeAxis.ShowGrid = true;
            _xTimeAxis.MainStrokesBrush = Brushes.White;
            _xTimeAxis.ShowMainInterval = true;
            _xTimeAxis.MainInterval = 60;
            _xTimeAxis.MinorStrokesBrush = Brushes.LightGray;
            // The 0 to 600 range is a starting value: _initForm sets the Maximum from the device
            // for bikes, and rerangeAxis overwrites it from MaxPowerForDisplay on every pass with
            // data.
            _powerAxis = new Axis { Orientation = AxisOrientation.Left, Minimum = 0, Maximum = 600, Interval = 100, GridBrush = Brushes.LightGray };
            _powerAxis.Foreground = Brushes.Lime;
            _powerAxis.ShowGrid = true;
            _powerAxis.MainStrokesBrush = Brushes.Lime;
            _powerAxis.MinorStrokesBrush = Brushes.Lime;
            _powerAxis.Caption = (string)App.Current.Resources["Axis_Power"];
            // For rowers _initForm replaces Maximum with the device's MaxValue and picks Interval
            // 5 or 2.5.
            _brakeLevelAxis = new Axis { Orientation = AxisOrientation.Left, Minimum = 0, Maximum = 30, Interval = 5, ValueStringFormat = "F1", GridBrush = Brushes.LightGray };
            _brakeLevelAxis.Foreground = Brushes.Lime;
            _brakeLevelAxis.ShowGrid = true;
            _brakeLevelAxis.MainStrokesBrush = Brushes.Lime;
            _brakeLevelAxis.MinorStrokesBrush = Brushes.Lime;
            _brakeLevelAxis.Caption = (string)App.Current.Resources["Axis_BrakeLevel"];
            _speedAxis = new Axis { Orientation = AxisOrientation.Left, Minimum = 0, Maximum = 20, Interval = 5, ValueStringFormat = "F0", GridBrush = Brushes.LightGray };
            _speedAxis.Foreground = Brushes.Lime;
            _speedAxis.ShowGrid = true;
            _speedAxis.MainStrokesBrush = Brushes.Lime;
            _speedAxis.MinorStrokesBrush = Brushes.Lime;
            _speedAxis.Caption = (string)App.Current.Resources["Axis_Speed"];
            _rpmAxis = new Axis { Orientation = AxisOrientation.Left, Minimum = 0, Maximum = 200, Interval = 50, GridBrush = Brushes.LightGray };
            _rpmAxis.Foreground = Brushes.Aqua;
            _rpmAxis.ShowGrid = true;
            _rpmAxis.MainStrokesBrush = Brushes.Aqua;
            _rpmAxis.MinorStrokesBrush = Brushes.Aqua;
            _rpmAxis.Caption = (string)App.Current.Resources["Axis_RPM"];
            _spmAxis = new Axis { Orientation = AxisOrientation.Left, Minimum = 0, Maximum = 100, Interval = 25, GridBrush = Brushes.LightGray };
            _spmAxis.Foreground = Brushes.Aqua;
            _spmAxis.ShowGrid = true;
            _spmAxis.MainStrokesBrush = Brushes.Aqua;
            _spmAxis.MinorStrokesBrush = Brushes.Aqua;
            _spmAxis.Caption = (string)App.Current.Resources["Axis_SPM"];
            // _initForm sets this to 0..20 for treadmills and to -10..10 for other non-rower
            // devices.
            _gradeAxis = new Axis { Orientation = AxisOrientation.Left, Minimum = 0, Maximum = 20, Interval = 5, ValueStringFormat = "F0", GridBrush = Brushes.LightGray };
            _gradeAxis.Foreground = Brushes.Magenta;
            _gradeAxis.ShowGrid = true;
            _gradeAxis.MainStrokesBrush = Brushes.Magenta;
            _gradeAxis.MinorStrokesBrush = Brushes.Magenta;
            _gradeAxis.Caption = (string)App.Current.Resources["Axis_Grade"];
            _rowerPowerAxis = new Axis { Orientation = AxisOrientation.Left, Minimum = 0, Maximum = 1000, Interval = 200, ValueStringFormat = "F0", GridBrush = Brushes.LightGray };
            _rowerPowerAxis.Foreground = Brushes.Magenta;
            _rowerPowerAxis.ShowGrid = true;
            _rowerPowerAxis.MainStrokesBrush = Brushes.Magenta;
            _rowerPowerAxis.MinorStrokesBrush = Brushes.Magenta;
            _rowerPowerAxis.Caption = (string)App.Current.Resources["Axis_RowerPower"];
            _pulseAxis = new Axis { Orientation = AxisOrientation.Left, Minimum = 0, Maximum = 200, Interval = 50, GridBrush = Brushes.LightGray };
            _pulseAxis.Foreground = Brushes.Red;
            _pulseAxis.ShowGrid = true;
            _pulseAxis.MainStrokesBrush = Brushes.Red;
            _pulseAxis.MinorStrokesBrush = Brushes.Red;
            _pulseAxis.Caption = (string)App.Current.Resources["Axis_Pulse"];

            // Every axis binds its font size to FontSizes.ChartFontSize on the model singleton, so
            // one setting rescales all axis text while the chart is live.
            _xTimeAxis.SetBinding(TextModel2DBase.FontSizeProperty, new Binding("FontSizes.ChartFontSize") { Source = GARVATROModel.Instance });
            _powerAxis.SetBinding(TextModel2DBase.FontSizeProperty, new Binding("FontSizes.ChartFontSize") { Source = GARVATROModel.Instance });
            _brakeLevelAxis.SetBinding(TextModel2DBase.FontSizeProperty, new Binding("FontSizes.ChartFontSize") { Source = GARVATROModel.Instance });
            _speedAxis.SetBinding(TextModel2DBase.FontSizeProperty, new Binding("FontSizes.ChartFontSize") { Source = GARVATROModel.Instance });
            _rpmAxis.SetBinding(TextModel2DBase.FontSizeProperty, new Binding("FontSizes.ChartFontSize") { Source = GARVATROModel.Instance });
            _spmAxis.SetBinding(TextModel2DBase.FontSizeProperty, new Binding("FontSizes.ChartFontSize") { Source = GARVATROModel.Instance });
            _gradeAxis.SetBinding(TextModel2DBase.FontSizeProperty, new Binding("FontSizes.ChartFontSize") { Source = GARVATROModel.Instance });
            _rowerPowerAxis.SetBinding(TextModel2DBase.FontSizeProperty, new Binding("FontSizes.ChartFontSize") { Source = GARVATROModel.Instance });
            _pulseAxis.SetBinding(TextModel2DBase.FontSizeProperty, new Binding("FontSizes.ChartFontSize") { Source = GARVATROModel.Instance });

            // Only the objects are created here; their axes, members, brushes and data sources are
            // assigned in chart_LoadedVisual, which must call this method first.
            _powerLine = new LineSeries();
            _brakeLevelLine = new LineSeries();
            _speedLine = new LineSeries();
            _rpmLine = new LineSeries();
            _spmLine = new LineSeries();
            _gradeLine = new LineSeries();
            _RowerPowerLine = new LineSeries();
            _pulseLine = new LineSeries();
            _comparePulseLine = new LineSeries();
            _rpmAreaStrip = new Strip();
            _pulseStrips = new Strips();
            _pulseAreaStrip = new StripItem();
            _maxPulseStrip = new StripItem();
            _pulseZone1Strip = new StripItem();
            _pulseZone2Strip = new StripItem();
            _pulseZone3Strip = new StripItem();
            _pulseZone4Strip = new StripItem();
            _pulseZone5Strip = new StripItem();

            // All seven bands live in one Strips series; the zone items get their positions and
            // visibility from settings bindings in genPulseZone.
            _pulseStrips.Items.Add(_pulseAreaStrip);
            _pulseStrips.Items.Add(_maxPulseStrip);
            _pulseStrips.Items.Add(_pulseZone1Strip);
            _pulseStrips.Items.Add(_pulseZone2Strip);
            _pulseStrips.Items.Add(_pulseZone3Strip);
            _pulseStrips.Items.Add(_pulseZone4Strip);
            _pulseStrips.Items.Add(_pulseZone5Strip);

            // These wide lines get their data only when a course qualifies, in
            // CurrentCourseChanged or _initForm.
            _pulseCourseArea = new WideLineSeries();
            _rpmCourseArea = new WideLineSeries();
        }

        /// <summary>
        /// Generate a Pulse Zone
        /// </summary>
        private void genPulseZone(StripItem strip, string name)
        {
            // name selects a settings sub-object by path, e.g. "PulseZone3" yields bindings to
            // DataModel.Settings.PulseZone3.ZoneColor, .Name, .Visible, .ZonePulseMax and
            // .ZonePulseMin.
            strip.Orientation = Orientation.Horizontal;
            strip.TextBrush = Brushes.White;
            // Color, caption and visibility all follow the settings live through bindings; a path
            // with no matching property gives no exception, the binding just stays unset as usual
            // for WPF.
            strip.SetBinding(StripItem.FillBrushProperty, new Binding() { 
                Path = new PropertyPath("DataModel.Settings." + name + ".ZoneColor"),
                Source = GARVATROModel.Instance,
                Converter = new ZoneColorToBrushConverter() });
            strip.SetBinding(StripItem.CaptionProperty, new Binding() { 
                Path = new PropertyPath("DataModel.Settings." + name + ".Name"), 
                Source = GARVATROModel.Instance });
            strip.SetBinding(StripItem.VisibilityProperty, new Binding() { 
                Path = new PropertyPath("DataModel.Settings." + name + ".Visible"), 
                Source = GARVATROModel.Instance, 
                Converter = new BooleanToVisibilityConverter() });
            // Start binds to the zone's maximum and End to its minimum, the same top-to-bottom
            // order used for the target pulse and RPM bands; both pass through
            // PercentPulseToPulseConverter.
            strip.SetBinding(StripItem.StartPositionProperty, new Binding() { 
                Path = new PropertyPath("DataModel.Settings." + name + ".ZonePulseMax"), 
                Source = GARVATROModel.Instance, 
                Converter = new PercentPulseToPulseConverter() });
            strip.SetBinding(StripItem.EndPositionProperty, new Binding() { 
                Path = new PropertyPath("DataModel.Settings." + name + ".ZonePulseMin"), 
                Source = GARVATROModel.Instance, 
                Converter = new PercentPulseToPulseConverter() });
        }

        /// <summary>
        /// The Border that hosts the chart; it is created in the constructor and its Child is the
        /// chart.
        /// </summary>
        public Border Container
        {
            get
            {
                return container;
            }
        }

        /// <summary>
        /// Cooldown markers currently on the chart, kept in the same order as
        /// SingleCoolDownDataChanged's source list so they can be reused by index.
        /// </summary>
        private List<RangeMarker> _RangeMarker = new List<RangeMarker>();

        /// <summary>
        /// initialize the chart
        /// </summary>
        public TrainingGraphIntern2()
        {
            // The Border must exist before chart_LoadedVisual, which sets its Child to the new
            // chart.
            container = new Border();
            chart_LoadedVisual();
        }

        /// <summary>
        /// remove all allocated grpahic elements
        /// </summary>
        public void Dispose()
        {
            // Sets chart to null after disposing, so a second Dispose is harmless and the guarded
            // public methods become no-ops.
            if (chart != null)
            {
                chart.Dispose();
            }
            chart = null;
        }

        /// <summary>
        /// create the chart and bind all series and axes
        /// </summary>
        private void chart_LoadedVisual()
        {
            // A fresh collection is bound to every training line below, so samples added later
            // show up without reassigning Data.
            trainingData = new ObservableCollection<TrainingData>();
            // Loaded is hooked before the chart is placed in the Border, so the handler is already
            // attached when the chart first loads.
            chart = new Graph();
            chart.BackgroundColor = Colors.Transparent;
            chart.Loaded += chart_Loaded;
            container.Child = chart;
            chart.BaseLines = true;
            chart.BaseLineBrush = Brushes.White;
            // Must run before any configuration below, because it creates every axis, series and
            // strip these lines dereference.
            initObjects();

            // Each training line follows the same pattern: shared time axis, its own Y axis, a
            // TrainingData member name for Y, a color matching its axis, and trainingData as
            // source.
            _powerLine.XAxis = _xTimeAxis;
            _powerLine.YAxis = _powerAxis;
            _powerLine.XMember = "PointInTime";
            _powerLine.YMember = "Power";
            _powerLine.Stroke = Brushes.Lime;
            _powerLine.StrokeThickness = LINE_STROKE_THICKNESS;
            _powerLine.ReduceSameXValues = true;
            _powerLine.Data = trainingData;
            _powerLine.StopCollectionChanged = true;               

            _brakeLevelLine.XAxis = _xTimeAxis;
            _brakeLevelLine.YAxis = _brakeLevelAxis;
            _brakeLevelLine.XMember = "PointInTime";
            _brakeLevelLine.YMember = "BrakeLevel";
            _brakeLevelLine.Stroke = Brushes.Lime;
            _brakeLevelLine.StrokeThickness = LINE_STROKE_THICKNESS;
            _brakeLevelLine.ReduceSameXValues = true;
            _brakeLevelLine.Data = trainingData;
            _brakeLevelLine.StopCollectionChanged = true;

            _speedLine.XAxis = _xTimeAxis;
            _speedLine.YAxis = _speedAxis;
            _speedLine.XMember = "PointInTime";
            _speedLine.YMember = "Speed";
            // Speed samples go through SpeedValueConverter before plotting; the axis caption is
            // switched between kilometres and miles in _initForm.
            _speedLine.YMemberConverter = SpeedValueConverter.Instance;
            _speedLine.Stroke = Brushes.Lime;
            _speedLine.StrokeThickness = LINE_STROKE_THICKNESS;
            _speedLine.ReduceSameXValues = true;
            _speedLine.Data = trainingData;
            _speedLine.StopCollectionChanged = true;

            _rpmLine.XAxis = _xTimeAxis;
            _rpmLine.YAxis = _rpmAxis;
            _rpmLine.XMember = "PointInTime";
            _rpmLine.YMember = "RPM";
            _rpmLine.Stroke = Brushes.Aqua;
            _rpmLine.StrokeThickness = LINE_STROKE_THICKNESS;
            _rpmLine.ReduceSameXValues = true;
            _rpmLine.Data = trainingData;
            _rpmLine.StopCollectionChanged = true;

            _spmLine.XAxis = _xTimeAxis;
            _spmLine.YAxis = _spmAxis;
            _spmLine.XMember = "PointInTime";
            _spmLine.YMember = "StrokesPerMinute";
            _spmLine.Stroke = Brushes.Aqua;
            _spmLine.StrokeThickness = LINE_STROKE_THICKNESS;
            _spmLine.ReduceSameXValues = true;
            _spmLine.Data = trainingData;
            _spmLine.StopCollectionChanged = true;

            _gradeLine.XAxis = _xTimeAxis;
            _gradeLine.YAxis = _gradeAxis;
            _gradeLine.XMember = "PointInTime";
            _gradeLine.YMember = "Grade";
            _gradeLine.Stroke = Brushes.Magenta;
            _gradeLine.StrokeThickness = LINE_STROKE_THICKNESS;
            _gradeLine.ReduceSameXValues = true;
            _gradeLine.Data = trainingData;
            _gradeLine.StopCollectionChanged = true;

            _RowerPowerLine.XAxis = _xTimeAxis;
            _RowerPowerLine.YAxis = _rowerPowerAxis;
            _RowerPowerLine.XMember = "PointInTime";
            _RowerPowerLine.YMember = "AvPower";
            _RowerPowerLine.Stroke = Brushes.Magenta;
            _RowerPowerLine.StrokeThickness = LINE_STROKE_THICKNESS;
            _RowerPowerLine.FillArea = false;
            // Fill uses alpha 150 over the red, green and blue channels of System.Drawing's
            // Magenta, matching the line's stroke color with partial transparency.
            _RowerPowerLine.Fill = new SolidColorBrush(Color.FromArgb((byte)150, System.Drawing.Color.Magenta.R, System.Drawing.Color.Magenta.G, System.Drawing.Color.Magenta.B));
            _RowerPowerLine.ReduceSameXValues = true;
            _RowerPowerLine.Data = trainingData;
            _RowerPowerLine.StopCollectionChanged = true;

            _pulseLine.XAxis = _xTimeAxis;
            _pulseLine.YAxis = _pulseAxis;
            _pulseLine.XMember = "PointInTime";
            _pulseLine.YMember = "Pulse";
            _pulseLine.Stroke = Brushes.Red;
            _pulseLine.StrokeThickness = LINE_STROKE_THICKNESS;
            _pulseLine.ReduceSameXValues = true;
            _pulseLine.Data = trainingData;
            _pulseLine.StopCollectionChanged = true;

            _comparePulseLine.XAxis = _xTimeAxis;
            _comparePulseLine.YAxis = _pulseAxis;
            _comparePulseLine.XMember = "X";
            _comparePulseLine.YMember = "Y";
            _comparePulseLine.ReduceSameXValues = true;
            _comparePulseLine.Stroke = Brushes.HotPink;
            _comparePulseLine.StrokeThickness = LINE_STROKE_THICKNESS;
            // Data comes from the model's ComparePulseCurve, not trainingData;
            // ShowComparePulseCurveChanged and CurrentCourseChanged refresh this line when the
            // curve toggles.
            _comparePulseLine.Data = GARVATROModel.Instance.DataModel.ComparePulseCurve;
            // Reads the backing field, which is still false at construction, so the line starts
            // collapsed.
            _comparePulseLine.Visibility = ShowComparePulseCurve ? Visibility.Visible : Visibility.Collapsed;

            // Alpha 145 keeps the band translucent over the lines; Freeze makes the brush
            // read-only, which WPF allows to be shared and rendered more cheaply.
            _rpmAreaStrip.Fill = new SolidColorBrush(Color.FromArgb((byte)145, (byte)170, (byte)170, (byte)255));
            _rpmAreaStrip.Fill.Freeze();
            _rpmAreaStrip.Foreground = Brushes.White;
            _rpmAreaStrip.XAxis = _xTimeAxis;
            _rpmAreaStrip.YAxis = _rpmAxis;
            // The caption is decided once here and again by CurrentDeviceChanged; with no device
            // it falls back to "RPM".
            if (GARVATROModel.Instance.DataModel.CurrentDevice != null && GARVATROModel.Instance.DataModel.CurrentDevice.IsRower)
            {
                _rpmAreaStrip.Caption = "SPM";
            }
            else
            {
                _rpmAreaStrip.Caption = "RPM";
            }
            _rpmAreaStrip.Orientation = Orientation.Horizontal;
            _rpmAreaStrip.Visibility = RPMAreaVisible ? Visibility.Visible : Visibility.Collapsed;
            // Start binds to the maximum and End to the minimum target RPM from settings, so the
            // band follows settings changes without code here.
            _rpmAreaStrip.SetBinding(Strip.StartPositionProperty, new Binding("MaxTargetRPM") { Source = GARVATROModel.Instance.DataModel.Settings});
            _rpmAreaStrip.SetBinding(Strip.EndPositionProperty, new Binding("MinTargetRPM") { Source = GARVATROModel.Instance.DataModel.Settings});

            // Axes are set on the container only; all seven items are drawn against time and
            // pulse.
            _pulseStrips.XAxis = _xTimeAxis;
            _pulseStrips.YAxis = _pulseAxis;
            _pulseAreaStrip.FillBrush = new SolidColorBrush(Color.FromArgb((byte)100, (byte)255, (byte)0, (byte)0));
            _pulseAreaStrip.TextBrush = Brushes.White;
            _pulseAreaStrip.Caption = "Puls";
            _pulseAreaStrip.Orientation = Orientation.Horizontal;
            _pulseAreaStrip.Visibility = PulseAreaVisible ? Visibility.Visible : Visibility.Collapsed;
            // The target pulse band spans MinTargetPulse to MaxTargetPulse from settings; its
            // visibility is driven by PulseAreaVisible rather than a binding.
            _pulseAreaStrip.SetBinding(StripItem.StartPositionProperty, new Binding("MaxTargetPulse") { Source = GARVATROModel.Instance.DataModel.Settings });
            _pulseAreaStrip.SetBinding(StripItem.EndPositionProperty, new Binding("MinTargetPulse") { Source = GARVATROModel.Instance.DataModel.Settings });

            // Start and End both bind to MaxPulseValue, so this band marks a single pulse level
            // and relies on MinSize 2 to have a height; MaxPulseOn toggles it.
            _maxPulseStrip.FillBrush = new SolidColorBrush(Color.FromArgb((byte)145, (byte)255, (byte)0, (byte)0)); ;
            _maxPulseStrip.Caption = "";
            _maxPulseStrip.MinSize = 2;
            _maxPulseStrip.Orientation = Orientation.Horizontal;
            _maxPulseStrip.SetBinding(StripItem.VisibilityProperty, new Binding("MaxPulseOn") { Source = GARVATROModel.Instance.DataModel.Settings, Converter = new System.Windows.Controls.BooleanToVisibilityConverter() });
            _maxPulseStrip.SetBinding(StripItem.StartPositionProperty, new Binding("MaxPulseValue") { Source = GARVATROModel.Instance.DataModel.Settings });
            _maxPulseStrip.SetBinding(StripItem.EndPositionProperty, new Binding("MaxPulseValue") { Source = GARVATROModel.Instance.DataModel.Settings });

            // These areas plot DistanceFromStart against the time axis, with StepLength giving
            // each point's width, so course steps line up with elapsed training.
            _pulseCourseArea.XAxis = _xTimeAxis;
            _pulseCourseArea.YAxis = _pulseAxis;
            _pulseCourseArea.XMember = "DistanceFromStart";
            _pulseCourseArea.YMember = "Pulse";
            _pulseCourseArea.LengthMember = "StepLength";
            _pulseCourseArea.StrokeThickness = 0;
            _pulseCourseArea.Fill = new SolidColorBrush(Color.FromArgb((byte)145, (byte)255, (byte)170, (byte)170));
            _pulseCourseArea.Visibility = System.Windows.Visibility.Collapsed;

            _rpmCourseArea.XAxis = _xTimeAxis;
            _rpmCourseArea.YAxis = _rpmAxis;
            _rpmCourseArea.XMember = "DistanceFromStart";
            _rpmCourseArea.YMember = "RPM";
            _rpmCourseArea.LengthMember = "StepLength";
            _rpmCourseArea.StrokeThickness = 0;
            _rpmCourseArea.Fill = new SolidColorBrush(Color.FromArgb((byte)145, (byte)170, (byte)170, (byte)255));
            _rpmCourseArea.Visibility = System.Windows.Visibility.Collapsed;
            // Unlike the pulse area, the RPM area also reads MinRPM and MaxRPM, which is why it is
            // enabled by AnyPointsWithMinMaxRPM.
            _rpmCourseArea.MinMember = "MinRPM";
            _rpmCourseArea.MaxMember = "MaxRPM";

            // The five zone names must match settings properties, since genPulseZone builds
            // binding paths from them.
            genPulseZone(_pulseZone1Strip, "PulseZone1");
            genPulseZone(_pulseZone2Strip, "PulseZone2");
            genPulseZone(_pulseZone3Strip, "PulseZone3");
            genPulseZone(_pulseZone4Strip, "PulseZone4");
            genPulseZone(_pulseZone5Strip, "PulseZone5");

            // The pulse axis is added before the rower power axis, out of field order; the list
            // order is what the chart holds.
            chart.Axes.Add(_xTimeAxis);
            chart.Axes.Add(_powerAxis);
            chart.Axes.Add(_brakeLevelAxis);
            chart.Axes.Add(_speedAxis);
            chart.Axes.Add(_rpmAxis);
            chart.Axes.Add(_spmAxis);
            chart.Axes.Add(_gradeAxis);
            chart.Axes.Add(_pulseAxis);
            chart.Axes.Add(_rowerPowerAxis);

            // Bands and filled areas go into chart.Series ahead of every line, with the pulse line
            // last; rerangeAxis scans this same list.
            chart.Series.Add(_pulseStrips);
            chart.Series.Add(_rpmAreaStrip);
            chart.Series.Add(_pulseCourseArea);
            chart.Series.Add(_rpmCourseArea);
            chart.Series.Add(_comparePulseLine);
            chart.Series.Add(_RowerPowerLine);
            chart.Series.Add(_powerLine);
            chart.Series.Add(_brakeLevelLine);
            chart.Series.Add(_speedLine);
            chart.Series.Add(_rpmLine);
            chart.Series.Add(_spmLine);
            chart.Series.Add(_gradeLine);
            chart.Series.Add(_pulseLine);
        }

        /// <summary>
        /// catch the event that the chart was loaded and dispatch it, so the chart can be intialized.
        /// </summary>
        private void chart_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs the device setup that initForm postponed because the chart was null at that
            // time.
            if (needInitFormCall)
            {
                _initForm();
            }
            // Loaded can fire again whenever the chart re-enters the visual tree, so the three
            // flag-driven visibilities are reapplied from their backing fields each time.
            _comparePulseLine.Visibility = ShowComparePulseCurve ? Visibility.Visible : Visibility.Collapsed;
            _rpmAreaStrip.Visibility = RPMAreaVisible ? Visibility.Visible : Visibility.Collapsed;
            _pulseAreaStrip.Visibility = PulseAreaVisible ? Visibility.Visible : Visibility.Collapsed;
        }


        public void ShowTargetPulseAreaChanged()
        {
            // The settings band is hidden whenever the course's own pulse area is showing, so the
            // two target displays never overlap.
            bool showTargetPulseArea = false;
            if (_pulseCourseArea.Visibility == Visibility.Visible)
            {
                showTargetPulseArea = false;
            }
            else
            {
                showTargetPulseArea = GARVATROModel.Instance.DataModel.Settings.ShowTargetPulseArea;
            }
            PulseAreaVisible = showTargetPulseArea;
        }

        public void ShowTargetRPMAreaChanged()
        {
            // Also hidden for a treadmill, where _initForm hides the RPM line; otherwise the
            // ShowTargetRPMArea setting decides, unless a course RPM area is visible.
            bool showTargetRPMArea = false;
            if (_rpmCourseArea.Visibility == Visibility.Visible || (GARVATROModel.Instance.DataModel.CurrentDevice != null && GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill))
            {
                showTargetRPMArea = false;
            }
            else
            {
                showTargetRPMArea = GARVATROModel.Instance.DataModel.Settings.ShowTargetRPMArea;
            }
            RPMAreaVisible = showTargetRPMArea;
        }
        /// <summary>
        /// Does nothing after Dispose.
        /// </summary>
        public void RefreshChart()
        {
            if (chart != null)
            {
                chart.DoRefresh();
            }
        }

        public void CurrentCourseChanged()
        {
            if (chart != null) //workaround: System.NullReferenceException
            {
                // Runs when the course differs from the last one handled, or when a course is set
                // whose NoEnd is false; e.g. calling twice with the same NoEnd course skips the
                // second call, while a finite course is reprocessed every time.
                if (GARVATROModel.Instance.TrainingController.CurrentCourse != lastChangedCourse || (GARVATROModel.Instance.TrainingController.CurrentCourse != null && GARVATROModel.Instance.TrainingController.CurrentCourse.NoEnd == false))
                {
                    lastChangedCourse = GARVATROModel.Instance.TrainingController.CurrentCourse;
                    // Both areas are collapsed first so a course without pulse or RPM data does
                    // not keep showing the previous course's area.
                    _pulseCourseArea.Visibility = System.Windows.Visibility.Collapsed;
                    _rpmCourseArea.Visibility = System.Windows.Visibility.Collapsed;
                    if (GARVATROModel.Instance.TrainingController.CurrentCourse != null)
                    {
                        GARVATRO.CourseManager.Course course = GARVATROModel.Instance.TrainingController.CurrentCourse;
                        // The pulse area is shown only for pulse courses where every point carries
                        // a pulse; the RPM area needs just one point with min/max RPM.
                        if (course.CourseType == CourseTypes.ctPulse && course.AllPointsWithPulse)
                        {
                            _pulseCourseArea.Data = course.Points;
                            _pulseCourseArea.DataMutex = course.PointsMutex;
                            _pulseCourseArea.Visibility = System.Windows.Visibility.Visible;
                            // The offset shifts the course to where it started on the time axis; a
                            // negative start position is clamped to 0.
                            _pulseCourseArea.XOffset = Math.Max(GARVATROModel.Instance.TrainingController.CourseStartPosition, 0);
                        }
                        if (course.AnyPointsWithMinMaxRPM)
                        {
                            _rpmCourseArea.Data = course.Points;
                            _rpmCourseArea.DataMutex = course.PointsMutex;
                            _rpmCourseArea.Visibility = System.Windows.Visibility.Visible;
                            _rpmCourseArea.XOffset = Math.Max(GARVATROModel.Instance.TrainingController.CourseStartPosition, 0);
                        }
                    }
                    // Both areas refresh even when collapsed, so stale data from the previous
                    // course is redrawn or cleared.
                    _pulseCourseArea.Refresh();
                    _rpmCourseArea.Refresh();

                    // This must come after the course areas are set, because the target bands are
                    // hidden when the matching course area is visible; it repeats
                    // ShowTargetPulseAreaChanged and ShowTargetRPMAreaChanged.
                    bool showTargetPulseArea = false;
                    if (_pulseCourseArea.Visibility == Visibility.Visible)
                    {
                        showTargetPulseArea = false;
                    }
                    else
                    {
                        showTargetPulseArea = GARVATROModel.Instance.DataModel.Settings.ShowTargetPulseArea;
                    }
                    PulseAreaVisible = showTargetPulseArea;

                    bool showTargetRPMArea = false;
                    if (_rpmCourseArea.Visibility == Visibility.Visible || (GARVATROModel.Instance.DataModel.CurrentDevice != null && GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill))
                    {
                        showTargetRPMArea = false;
                    }
                    else
                    {
                        showTargetRPMArea = GARVATROModel.Instance.DataModel.Settings.ShowTargetRPMArea;
                    }
                    RPMAreaVisible = showTargetRPMArea;

                    // The compare curve visibility is resynced from the model on each course
                    // change handled here.
                    ShowComparePulseCurve = GARVATROModel.Instance.DataModel.ShowComparePulseCurve;
                    _comparePulseLine.Refresh();
                }
            }
        }
        public void SingleUserTrainingDataChanged()
        {
            // Nothing happens if the model has no sample list or the chart is disposed; then
            // trainingData is left as it was.
            if (GARVATROModel.Instance.DataModel.SingleUserTrainingData != null && chart != null) //workaround: System.NullReferenceException
            {
                {
                    // oldBullets is the number of items about to be copied: the whole list when
                    // the source shrank, or the surplus when it grew; e.g. local 5 and source 20
                    // gives 15, local 5 and source 6 gives 1.
                    int oldBullets = 0;
                    if (GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count < trainingData.Count)
                    {
                        oldBullets = GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count;
                    }
                    else if(GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count > trainingData.Count)
                    {
                        oldBullets = GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count - trainingData.Count;
                    }
                    // Growth appends only the new tail, starting at the current local count, so
                    // existing points stay in place.
                    if (GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count > trainingData.Count)
                    {
                        for (int i = trainingData.Count; i < GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count; i++)
                        {
                            trainingData.Add(GARVATROModel.Instance.DataModel.SingleUserTrainingData[i]);
                        }
                    }
                    else if (GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count < trainingData.Count)
                    {
                        // A smaller source, such as a new session, rebuilds the local list from
                        // scratch; an equal count copies nothing even if the contents differ.
                        trainingData.Clear();
                        for (int i = 0; i < GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count; i++)
                        {
                            trainingData.Add(GARVATROModel.Instance.DataModel.SingleUserTrainingData[i]);
                        }
                    }
                    // More than 10 items copied at once forces a full chart refresh; e.g. 15
                    // appended forces it, 1 appended refreshes only if the axis range or a visible
                    // series changed.
                    rerangeAxis(oldBullets > 10);
                }
            }
        }

        public void GraphViewScaleChanged()
        {
            if (chart != null)//workaround: System.NullReferenceException
            {
                // A scale change always forces the redraw, even if the computed window happens to
                // match the current one.
                rerangeAxis(true);
            }
        }

        public void ShowComparePulseCurveChanged()
        {
            // This handler does not check chart for null; it touches only the compare line, which
            // exists from construction on.
            ShowComparePulseCurve = GARVATROModel.Instance.DataModel.ShowComparePulseCurve; 
            _comparePulseLine.Refresh();
        }

        public void CurrentDeviceChanged()
        {
            if (chart != null)//workaround: System.NullReferenceException
            {
                // Mirrors the caption choice made at construction for the newly selected device.
                if (GARVATROModel.Instance.DataModel.CurrentDevice.IsRower)
                {
                    _rpmAreaStrip.Caption = "SPM";
                }
                else
                {
                    _rpmAreaStrip.Caption = "RPM";
                }
            }
        }

        public void SingleCoolDownDataChanged()
        {
            if (chart != null)
            {
                // If the list is missing or its length differs from the marker count, every marker
                // is removed and disposed, so the loop below then creates all of them anew.
                if (GARVATROModel.Instance.DataModel.SingleCoolDownData == null || GARVATROModel.Instance.DataModel.SingleCoolDownData.Count != _RangeMarker.Count)
                {
                    foreach (RangeMarker marker in _RangeMarker)
                    {
                        chart.Series.Remove(marker);
                        marker.Dispose();
                    }
                    _RangeMarker.Clear();
                }
                if (GARVATROModel.Instance.DataModel.SingleCoolDownData != null)
                {
                    // When counts match, markers are reused by index and only their positions and
                    // captions change; e.g. 3 markers and 3 entries update in place, 3 markers and
                    // 4 entries rebuild all 4.
                    for (int j = 0; j < GARVATROModel.Instance.DataModel.SingleCoolDownData.Count; j++)
                    {
                        TrainingCoolDown rangeData = GARVATROModel.Instance.DataModel.SingleCoolDownData[j];
                        RangeMarker marker = null;
                        if (j < _RangeMarker.Count)
                        {
                            marker = _RangeMarker[j];
                        }
                        else
                        {
                            // New markers share the time axis only and get no Y axis, so each
                            // spans the plot as a horizontal range over time.
                            marker = new RangeMarker();
                            marker.XAxis = _xTimeAxis;
                            marker.Orientation = Orientation.Horizontal;
                            marker.Stroke = Brushes.Blue;
                            marker.StrokeThickness = 2;
                            _RangeMarker.Add(marker);
                            chart.Series.Add(marker);
                        }
                        // Start and End are cast to double for the marker positions; Title becomes
                        // the caption.
                        marker.StartPosition = (double)rangeData.Start;
                        marker.EndPosition = (double)rangeData.End;
                        marker.Caption = rangeData.Title;
                    }
                }
            }
        }

        private void _initForm()
        {
            // The flag is cleared first so a later Loaded event does not repeat the setup.
            needInitFormCall = false;
            // Samples are cleared even in studio mode or with no device, so the chart starts empty
            // for the next session.
            trainingData.Clear();
            // With studio mode or no device the method returns before any visibility change, so
            // lines and axes keep their earlier state.
            if (GARVATROModel.Instance.DataModel.StudioModus || GARVATROModel.Instance.DataModel.CurrentDevice == null)
            {
                return;
            }
            // The grade line shows for treadmills and inclining cross ergometers; its axis stays
            // hidden in both branches until UpdateAxisVisibility shows it.
            if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometerWithInclination || GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
            {
                _gradeLine.Visibility = System.Windows.Visibility.Visible;
                _gradeAxis.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                _gradeLine.Visibility = System.Windows.Visibility.Hidden;
                _gradeAxis.Visibility = System.Windows.Visibility.Hidden;
            }
            // The treadmill check comes first, so a device flagged both treadmill and rower gets
            // the treadmill layout.
            if (GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
            {
                _rpmLine.Visibility = System.Windows.Visibility.Hidden;
                _rpmAxis.Visibility = System.Windows.Visibility.Hidden;
                _powerLine.Visibility = System.Windows.Visibility.Hidden;
                _powerAxis.Visibility = System.Windows.Visibility.Hidden;
                _speedLine.Visibility = System.Windows.Visibility.Visible;
                _speedAxis.Visibility = System.Windows.Visibility.Visible;
                _spmLine.Visibility = System.Windows.Visibility.Hidden;
                _spmAxis.Visibility = System.Windows.Visibility.Hidden;
                _rowerPowerAxis.Visibility = System.Windows.Visibility.Hidden;
                _RowerPowerLine.Visibility = System.Windows.Visibility.Hidden;
                _brakeLevelAxis.Visibility = System.Windows.Visibility.Hidden;
                _brakeLevelLine.Visibility = System.Windows.Visibility.Hidden;

                _gradeAxis.Maximum = 20;
                _gradeAxis.Minimum = 0;
                _gradeAxis.Foreground = Brushes.Magenta;
                _gradeLine.Stroke = Brushes.Magenta;
            }
            else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsRower)
            {
                // Rowers show stroke rate, rower power and brake level; the power, RPM and speed
                // lines are hidden.
                _rpmLine.Visibility = System.Windows.Visibility.Hidden;
                _rpmAxis.Visibility = System.Windows.Visibility.Hidden;
                _powerLine.Visibility = System.Windows.Visibility.Hidden;
                _powerAxis.Visibility = System.Windows.Visibility.Hidden;
                _speedLine.Visibility = System.Windows.Visibility.Hidden;
                _speedAxis.Visibility = System.Windows.Visibility.Hidden;
                // The brake-level scale follows the device; e.g. MaxValue 16 gives Interval 2.5
                // with ticks 0, 2.5, ..., 15, while 30 gives Interval 5.
                _brakeLevelAxis.Maximum = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                if (_brakeLevelAxis.Maximum > 20)
                {
                    _brakeLevelAxis.Interval = 5;
                }
                else
                {
                    _brakeLevelAxis.Interval = 2.5;
                }
                _spmLine.Visibility = System.Windows.Visibility.Visible;
                _spmAxis.Visibility = System.Windows.Visibility.Hidden;
                _rowerPowerAxis.Visibility = System.Windows.Visibility.Hidden;
                _RowerPowerLine.Visibility = System.Windows.Visibility.Visible;
                _brakeLevelAxis.Visibility = System.Windows.Visibility.Visible;
                _brakeLevelLine.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Every other device shows RPM and power lines; only the power axis is visible,
                // other axes wait for UpdateAxisVisibility.
                _rpmLine.Visibility = System.Windows.Visibility.Visible;
                _rpmAxis.Visibility = System.Windows.Visibility.Hidden;
                _powerLine.Visibility = System.Windows.Visibility.Visible;
                _powerAxis.Visibility = System.Windows.Visibility.Visible;
                _speedLine.Visibility = System.Windows.Visibility.Hidden;
                _speedAxis.Visibility = System.Windows.Visibility.Hidden;
                _spmLine.Visibility = System.Windows.Visibility.Hidden;
                _spmAxis.Visibility = System.Windows.Visibility.Hidden;
                _rowerPowerAxis.Visibility = System.Windows.Visibility.Hidden;
                _RowerPowerLine.Visibility = System.Windows.Visibility.Hidden;
                _brakeLevelAxis.Visibility = System.Windows.Visibility.Hidden;
                _brakeLevelLine.Visibility = System.Windows.Visibility.Hidden;

                // Grade here can go negative, so the axis is centred on zero, unlike the 0..20
                // treadmill range.
                _gradeAxis.Maximum = 10;
                _gradeAxis.Minimum = -10;

                // e.g. MaxValue 500 gives a 0..500 power axis, while MaxValue 1000 gives 400;
                // rerangeAxis later overwrites Maximum from MaxPowerForDisplay once more than one
                // sample exists.
                if (GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue > 600)
                {
                    _powerAxis.Maximum = 400;
                }
                else
                {
                    _powerAxis.Maximum = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                }
                _gradeAxis.Foreground = Brushes.Magenta;
                _gradeLine.Stroke = Brushes.Magenta;
            }
            // The speed caption depends on the user's unit, while SpeedValueConverter handles the
            // plotted values.
            if (GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == RouteUnit.KM)
                _speedAxis.Caption = (string)App.Current.Resources["Axis_Speed"];
            else
                _speedAxis.Caption = (string)App.Current.Resources["Axis_Speed_Miles"];
            // The pulse axis starts hidden for every device; UpdateAxisVisibility is what shows
            // it.
            _pulseAxis.Visibility = System.Windows.Visibility.Hidden;
            _pulseCourseArea.Visibility = System.Windows.Visibility.Collapsed;
            _rpmCourseArea.Visibility = System.Windows.Visibility.Collapsed;
            // Same course test as CurrentCourseChanged, but it does not update lastChangedCourse
            // or the target bands.
            if (GARVATROModel.Instance.TrainingController.CurrentCourse != null)
            {
                var course = GARVATROModel.Instance.TrainingController.CurrentCourse;
                if (course.CourseType == CourseTypes.ctPulse && course.AllPointsWithPulse)
                {
                    _pulseCourseArea.Data = course.Points;
                    _pulseCourseArea.DataMutex = course.PointsMutex;
                    _pulseCourseArea.Visibility = System.Windows.Visibility.Visible;
                    _pulseCourseArea.XOffset = Math.Max(GARVATROModel.Instance.TrainingController.CourseStartPosition, 0);
                }
                if (course.AnyPointsWithMinMaxRPM)
                {
                    _rpmCourseArea.Data = course.Points;
                    _rpmCourseArea.DataMutex = course.PointsMutex;
                    _rpmCourseArea.Visibility = System.Windows.Visibility.Visible;
                    _rpmCourseArea.XOffset = Math.Max(GARVATROModel.Instance.TrainingController.CourseStartPosition, 0);
                }
            }
        }

        public void initForm()
        {
            // chart is set in the constructor and nulled only by Dispose; when it is null the call
            // is recorded and chart_Loaded runs _initForm later.
            if (chart != null)// workaround: System.NullReferenceException
            {
                _initForm();
            }
            else
            {
                needInitFormCall = true;
            }
        }

        /// <summary>
        /// Recoculate the positions of the axis
        /// </summary>
        private void rerangeAxis(bool forceRefresh)
        {
            // Any exception is written to Trace with the flag and message and not rethrown, so a
            // failed rescale leaves the previous axis range.
            try
            {
                // With zero or one sample nothing changes, not even the power axis maximum.
                if (GARVATROModel.Instance.DataModel.SingleUserTrainingData != null && GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count > 1)
                {
                    // Replaces any power maximum set in _initForm on every pass with data.
                    _powerAxis.Maximum = (double)GARVATROModel.Instance.TrainingController.MaxPowerForDisplay;
                    // value is the newest sample's PointInTime, so the list is assumed to be
                    // ordered by time with the latest last.
                    double value = GARVATROModel.Instance.DataModel.SingleUserTrainingData[GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count - 1].PointInTime;
                    double start = 0;
                    double end = value;
                    // These defaults apply when GraphViewScale is outside 0..8: the window runs
                    // from 0 to the newest point with interval 300.
                    double interval = 300;
                    switch (GARVATROModel.Instance.DataModel.GraphViewScale)
                    {
                        // Each fixed scale shows a constant-width window that trails the newest
                        // point with a margin; e.g. value 1000 gives start 760, end 1060, interval
                        // 60, the newest point sitting 60 in from the right edge.
                        case 0:
                            start = value - (240d);
                            if (start < 0)
                            {
                                start = 0;
                            }
                            // Until value passes 240 the start clamps to 0 and the window is
                            // 0..300, so early data grows from the left rather than scrolling.
                            end = start + (300d);
                            interval = 60d;
                            break;
                        case 1:
                            start = value - (540d);
                            if (start < 0)
                            {
                                start = 0;
                            }
                            end = start + (600d);
                            interval = 120d;
                            break;
                        case 2:
                            start = value - (840d);
                            if (start < 0)
                            {
                                start = 0;
                            }
                            end = start + (900d);
                            interval = 150d;
                            break;
                        // The trailing margin widens with the scale: 60 for scales 0 to 2, 120 for
                        // scales 3 and 4, 300 for 5 and 6, and 600 for 7.
                        case 3:
                            start = value - (1680d);
                            if (start < 0)
                            {
                                start = 0;
                            }
                            end = start + (1800d);
                            interval = 150d;
                            break;
                        case 4:
                            start = value - (2580d);
                            if (start < 0)
                            {
                                start = 0;
                            }
                            end = start + (2700d);
                            interval = 300d;
                            break;
                        case 5:
                            start = value - (3300d);
                            if (start < 0)
                            {
                                start = 0;
                            }
                            end = start + (3600d);
                            interval = 600d;
                            break;
                        case 6:
                            start = value - (5100d);
                            if (start < 0)
                            {
                                start = 0;
                            }
                            end = start + (5400d);
                            interval = 600d;
                            break;
                        case 7:
                            start = value - (6600d);
                            if (start < 0)
                            {
                                start = 0;
                            }
                            end = start + (7200d);
                            interval = 900d;
                            break;
                        // Scale 8 always starts at 0 and snaps the end to the next fixed size
                        // above the newest point; e.g. value 1000 is under 1800, so end 1800 with
                        // interval 150.
                        case 8:
                            start = 0;
                            if (value < 5 * 60)
                            {
                                end = 5 * 60;
                                interval = 60d;
                            }
                            else if (value < 15 * 60)
                            {
                                end = 15 * 60;
                                interval = 150d;
                            }
                            else if (value < 30 * 60)
                            {
                                end = 30 * 60;
                                interval = 150d;
                            }
                            else if (value < 60 * 60)
                            {
                                end = 60 * 60;
                                interval = 600d;
                            }
                            else if (value < 120 * 60)
                            {
                                end = 120 * 60;
                                interval = 900d;
                            }
                            else
                            {
                                // At 7200 or more, end stays equal to the newest point and the
                                // ticks are 1800 apart.
                                interval = 1800d;
                            }
                            break;
                    }

                    // A redraw is also needed when any visible series reports changed data, even
                    // if the window itself stayed the same.
                    bool needRefresh = false;
                    foreach (Series series in chart.Series)
                    {
                        if (series.DataChanged && series.Visibility == System.Windows.Visibility.Visible)
                        {
                            needRefresh = true;
                            break;
                        }
                    }

                    // The axis is written and the chart redrawn only when forced, when data
                    // changed, or when start, end or interval differ, avoiding a redraw on every
                    // sample.
                    if (forceRefresh
                        || needRefresh
                        || _xTimeAxis.Minimum != start || _xTimeAxis.Maximum != end || _xTimeAxis.Interval != interval)
                    {
                        _xTimeAxis.Minimum = start;
                        _xTimeAxis.Maximum = end;
                        _xTimeAxis.Interval = interval;
                        chart.DoRefresh();
                    }
                }
            } 
            catch (Exception ex)
            {
                // Only the message is traced; the stack trace is not kept.
                Trace.WriteLine(string.Format("VirtualTrainingGraph::rerangeAxis({0}): {1}", forceRefresh, ex.Message));
            }
        }

        /// <summary>
        /// Changes axes only, never the lines; Visible or Hidden is used so a hidden axis keeps its
        /// layout slot.
        /// </summary>
        public void UpdateAxisVisibility(bool power, bool speed, bool rpm, bool grade, bool pulse, bool brakeLevel, bool maxPower, bool spm)
        {
            if (chart != null)
            {
                _powerAxis.Visibility = power ? Visibility.Visible : Visibility.Hidden;
                _speedAxis.Visibility = speed ? Visibility.Visible : Visibility.Hidden;
                _rpmAxis.Visibility = rpm ? Visibility.Visible : Visibility.Hidden;
                _gradeAxis.Visibility = grade ? Visibility.Visible : Visibility.Hidden;
                _pulseAxis.Visibility = pulse ? Visibility.Visible : Visibility.Hidden;
                _brakeLevelAxis.Visibility = brakeLevel ? Visibility.Visible : Visibility.Hidden;
                // maxPower controls the rower power axis.
                _rowerPowerAxis.Visibility = maxPower ? Visibility.Visible : Visibility.Hidden;
                _spmAxis.Visibility = spm ? Visibility.Visible : Visibility.Hidden;
                // Redraws once after all eight axes are set.
                chart.DoRefresh();
            }
        }
    }
}
