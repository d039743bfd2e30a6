using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Controls;
using Infragistics.Controls.Charts;
using System.Windows.Data;
using Infragistics;

using GARVATRO.Database;
using GARVATRO.DataModel;
using GARVATRO.Device;
using static GARVATRO.Device.Common;
using System.Windows.Threading;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO.Controls
{
    /// <summary>
    /// Every brush, style, template and caption text is looked up by key in the ResourceDictionary
    /// passed to the constructor, so each key used below must exist there. chartTypes is the shared
    /// list of shown value names that loadChart, showChartSeries, rerangeAxis and the caption code
    /// all read.
    /// </summary>
    internal class ChartHelper
    {
        /// <summary>
        /// loadChart sends any value other than csLines into its histogram branch, while createAxis
        /// builds the category X axis only for csHistogram.
        /// </summary>
        public enum ChartStyleEnum { csLines, csHistogram, csPie }

        /// <summary>
        /// createAxis replaces both axes on every rebuild. Series and overlays keep references to
        /// the old objects, so they must be repointed, as UseTime does, or rebuilt, as loadChart
        /// does. _xAxis is a NumericXAxis in line style or a CategoryXAxis in histogram style;
        /// _yAxis is always a NumericYAxis.
        /// </summary>
        private Axis _xAxis;
        private Axis _yAxis;
        private XamDataChart _chart;
        /// <summary>
        /// True plots against PointInTime over TrainingData; false plots against Distance over
        /// TrainingDataForDistance. In histogram style it picks the Time* or Distance* column value
        /// paths instead.
        /// </summary>
        private bool _useTime;
        private bool _marker;
        private bool _usePace;
        private bool _averageLines;
        private bool _showPulseArea;
        private bool _showRPMArea;
        private bool _showTrainingZones;
        /// <summary>
        /// Both captions stay null for a helper made with the public constructor unless a caller
        /// assigns them, so every write to them is guarded.
        /// </summary>
        private TextBlock _bottomAxisCaption;
        private TextBlock _leftAxisCaption;
        /// <summary>
        /// Assigned only in CreateForReport. loadSettings sets its Visibility without a check, so
        /// loadSettings expects a helper built that way.
        /// </summary>
        private Border legendBorder;
        private ResourceDictionary Resources;
        /// <summary>
        /// Owns the InfoStrips collection. Each strip is tagged through Usage ("TrainingZone",
        /// "RPM", "Pulse", "CD" or "Range"), so each update method removes and re-adds only its own
        /// kinds.
        /// </summary>
        private ChartInfoStripsBehavior _chartStrips;
        /// <summary>
        /// Last filter values handed to every ChartData; they are kept here only so the getters can
        /// return them.
        /// </summary>
        private int timeFilter;
        private double distanceFilter;
        private ChartStyleEnum _chartStyle;
        /// <summary>
        /// Name of the value that ChartData.generateMultiHistoData bins in histogram style.
        /// </summary>
        private string histogramChartType;
        /// <summary>
        /// Set only by CreateForReport; when it is null, loadChart skips its measure and arrange
        /// pass.
        /// </summary>
        private Grid _chartGrid;

        /// <summary>
        /// Reads the first entry of chartTypes, or "" when the list is empty. The setter replaces
        /// the whole list with one entry. It reloads the chart only in line style, where a
        /// multi-training chart shows just this value.
        /// </summary>
        public string SingleChartType
        {
            get
            {
                if (chartTypes.Count > 0) return chartTypes[0];
                else return "";
            }
            set
            {
                chartTypes.Clear();
                chartTypes.Add(value);
                if (_chartStyle == ChartStyleEnum.csLines)
                    loadChart();
            }
        }

        public Grid ChartGrid
        {
            get
            {
                return _chartGrid;
            }
        }

        /// <summary>
        /// Resource keys for the axis styles. createAxis reads them, so they must be changed before
        /// the next loadChart; CreateForReport switches them to the print variants.
        /// </summary>
        public string TimeAxisLabelStyle = "TimeAxisLabel";
        public string YAxisSettingsStyle = "YAxisSettings";
        public string XCatAxisSettingsStyle = "XCatAxisSettings";
        public string XAxisSettingsStyle = "XAxisSettings";

        /// <summary>
        /// Scales a length in centimetres by a fixed factor: 28 cm gives about 1058.3 and 19 cm
        /// about 718.1 units.
        /// </summary>
        public static double cmToPixel(double cm)
        {
            return cm * 37.79527559055118;
        }

        /// <summary>
        /// Builds an offscreen chart for printing at a fixed 28 by 19 cm, with zoom and crosshair
        /// turned off. The legend sits in a bordered top-right box, and the captions are overlaid
        /// on the chart inside one Grid. The chart is created first so the constructor can clear
        /// its axes. A caller still has to pick chart types and call loadChart before rendering.
        /// </summary>
        public static ChartHelper CreateForReport(List<ChartData> trainings, ResourceDictionary resources)
        {
            XamDataChart chart = new XamDataChart();
            chart.PlotAreaBackground = Brushes.Transparent;
            ChartInfoStripsBehavior chartStrips = new ChartInfoStripsBehavior();
            ChartHelper helper = new ChartHelper(chart, chartStrips, trainings, resources);

            helper._chartGrid = new Grid();

            helper._bottomAxisCaption = new TextBlock { VerticalAlignment = System.Windows.VerticalAlignment.Bottom, HorizontalAlignment = System.Windows.HorizontalAlignment.Center, FontSize = 14.0, Margin = new Thickness(0, 0, 0, 5) };
            helper._leftAxisCaption = new TextBlock { VerticalAlignment = System.Windows.VerticalAlignment.Center, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontSize = 14.0, Margin = new Thickness(0, 0, 0, 5) };
            // Rotating by -90 makes the caption read upward along the left edge. A LayoutTransform
            // also swaps the space the caption takes in layout.
            helper._leftAxisCaption.LayoutTransform = new RotateTransform(-90);

            helper.legendBorder = new Border { Margin = new Thickness(15), VerticalAlignment = System.Windows.VerticalAlignment.Top, HorizontalAlignment = System.Windows.HorizontalAlignment.Right, Padding = new Thickness(0), CornerRadius = new CornerRadius(0) };
            Legend lg = new Legend { Margin = new Thickness(0), Padding = new Thickness(5), Content = (string)resources["Chart_Legend"], HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, VerticalAlignment = System.Windows.VerticalAlignment.Stretch, Background = Brushes.Transparent };
            helper.legendBorder.Child = lg;

            chart.Height = cmToPixel(19);
            chart.Width = cmToPixel(28);
            chart.CrosshairVisibility = System.Windows.Visibility.Collapsed;
            chart.HorizontalZoomable = false;
            chart.VerticalZoomable = false;
            chart.Legend = lg;
            // The behavior is attached here once. Each later createAxis detaches it before
            // clearing the axes and attaches it again afterwards.
            chartStrips.OnAttach(chart);

            // Children added later in a Grid draw above earlier ones, so the captions and legend
            // stay visible over the chart.
            helper._chartGrid.Children.Add(chart);
            helper._chartGrid.Children.Add(helper._bottomAxisCaption);
            helper._chartGrid.Children.Add(helper._leftAxisCaption);
            helper._chartGrid.Children.Add(helper.legendBorder);

            // These print keys take effect because the constructor builds no axes; the first
            // createAxis, from loadChart or UseTime, reads them.
            helper.TimeAxisLabelStyle = "TimeAxisLabelPrint";
            helper.XAxisSettingsStyle = "XAxisSettingsPrint";
            helper.XCatAxisSettingsStyle = "XCatAxisSettingsPrint";
            helper.YAxisSettingsStyle = "YAxisSettingsPrint";
            return helper;
        }

        /// <summary>
        /// Horizontal average overlays, each tagged with the value name it belongs to. They are
        /// also members of _chart.Series and are cleared together with the series in loadChart.
        /// </summary>
        private List<ValueOverlay> averageLines = new List<ValueOverlay>();
        /// <summary>
        /// Vertical markers whose DataContext is a TrainingContinuation. UseTime reads that
        /// DataContext to move them between time and distance positions.
        /// </summary>
        private List<ValueOverlay> continuationLines = new List<ValueOverlay>();
        private List<ChartData> _trainings = new List<ChartData>();
        /// <summary>
        /// Bins from the last histogram load. A bin's list index is its category position on the X
        /// axis, which both getXValue methods rely on. loadChart replaces the list object each
        /// time.
        /// </summary>
        private List<MultipleHistogramData> _histoData = new List<MultipleHistogramData>();

        /// <summary>
        /// Holds value names such as "Speed" even when pace mode makes the series bind to "Pace".
        /// </summary>
        private List<string> chartTypes = new List<string>(); //existent charts must be in same order as chart series

        public ChartHelper(XamDataChart chart, ChartInfoStripsBehavior chartStrips, List<ChartData> trainings, ResourceDictionary resources)
        {
            timeFilter = 0;
            distanceFilter = 0.0;

            Resources = resources;
            _chartStyle = ChartStyleEnum.csLines;

            _useTime = true;
            _marker = false;
            _usePace = false;
            _averageLines = false;
            _showPulseArea = true;
            _showRPMArea = true;
            _showTrainingZones = false;

            HasPower = false;
            HasRower = false;
            HasRPM = false;
            HasGrade = false;
            HasHeight = false;
            HasPulse = false;
            HasGear = false;
            HasPulsePercent = false;
            HasAutoPower = false;
            HasMaxPulse = false;
            HasAutoPower = false;
            HasPulseArea = false;
            HasRPMArea = false;

            IsDevWithGrade = false;
            IsLB = false;

            _chartStrips = chartStrips;
            _chart = chart;
            _trainings = trainings;
            _histoData = new List<MultipleHistogramData>();

            chart.Axes.Clear();

            foreach (ChartData cd in _trainings)
            {
                // The device type decides the flags. dtLaufband sets grade and IsLB, and
                // dtRuderGeraet sets rower. Any other type sets power and RPM, plus grade for
                // dtPitchCrossTrainer.
                DeviceType dt = DeviceFactory.DeviceList.devTypeByDevID(cd.Training.DeviceID);
                if (dt == DeviceType.dtLaufband)
                {
                    HasGrade = true;
                    IsLB = true;
                    IsDevWithGrade = true;
                }
                else if (dt == DeviceType.dtRuderGeraet)
                {
                    HasRower = true;
                }
                else
                {
                    HasPower = true;
                    HasRPM = true;
                    if (dt == DeviceType.dtPitchCrossTrainer)
                    {
                        HasGrade = true;
                        IsDevWithGrade = true;
                    }
                }
                // Height-profile and route-network courses add height and grade. Gear, and auto
                // power when the training uses it, are added only for devices other than
                // dtLaufband and dtRuderGeraet.
                if (cd.Training.CourseType == CourseTypes.ctHeightProfile || cd.Training.CourseType == CourseTypes.ctHeightProfile2 || cd.Training.CourseType == CourseTypes.ctRouteNetwork)
                {
                    HasHeight = true;
                    HasGrade = true;
                    if (dt != DeviceType.dtLaufband && dt != DeviceType.dtRuderGeraet)
                    {
                        HasGear = true;
                        if (cd.Training.UseAutoPower)
                            HasAutoPower = true;
                    }
                }
                // Every data point is checked, so a single point carrying max pulse, an area flag
                // or a positive pulse value is enough to raise that flag.
                foreach (ChartDataPoint cdp in cd.TrainingData)
                {
                    if (cdp.WithMaxPulse) HasMaxPulse = true;
                    if (cdp.WithPulseArea) HasPulseArea = true;
                    if (cdp.WithRPMArea) HasRPMArea = true;
                    if (cdp.PulsePercent > 0) HasPulsePercent = true;
                    if (cdp.Pulse > 0) HasPulse = true;
                }
            }
        }

        /// <summary>

        /// Creates a BitmapSource from a Visual.

        /// </summary>

        /// <param name="target">The target visual.</param>

        /// <param name="dpiX">The target dpi for the x axis.</param>

        /// <param name="dpiY">The target dpi for the y axis.</param>

        /// <returns>The rendered BitmapSource.</returns>

        private static BitmapSource CreateBitmapFromVisual(Visual target, double dpiX, double dpiY)
        {
            // Returns null for a null target, and also for any exception thrown while rendering,
            // because the catch swallows it.
            if (target == null) return null;
            try
            {
                // Render at the desired size, the set the dpi
                Rect bounds = new Rect(0, 0,
                                        (target as UIElement).RenderSize.Width,
                                     (target as UIElement).RenderSize.Height);
                // The pixel size scales device-independent units by dpi/96 and is truncated. For
                // example, a width of 1058.3 gives 1058 pixels at 96 dpi and 2116 at 192 dpi.
                RenderTargetBitmap rtb =
                  new RenderTargetBitmap((int)((bounds.Width / 96.0) * dpiX),
                                         (int)((bounds.Height / 96.0) * dpiY),
                                              dpiX, dpiY, PixelFormats.Pbgra32);

                // The target is painted through a VisualBrush into a DrawingVisual anchored at the
                // origin, so the target's offset inside its parent does not shift the image.
                DrawingVisual dv = new DrawingVisual();
                using (DrawingContext ctx = dv.RenderOpen())
                {
                    VisualBrush vb = new VisualBrush(target);
                    ctx.DrawRectangle(vb, null, new Rect(new Point(), bounds.Size));
                }
                rtb.Render(dv);
                // Freezing makes the bitmap immutable, so it can be handed to other threads.
                rtb.Freeze();

                return rtb;
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Renders ChartGrid, which only CreateForReport sets.
        /// </summary>
        public BitmapSource getBitmap()
        {
            return getBitmap(ChartGrid);
        }

        /// <summary>
        /// One static frame and counter serve every call, so only one getBitmap wait is tracked at
        /// a time.
        /// </summary>
        private static DispatcherFrame getBitmapFrame = null;
        private static int called = 0;

        /// <summary>
        /// Subscribes to LayoutUpdated, forces a layout pass, then pushes a nested dispatcher
        /// frame. The frame keeps processing dispatcher work, such as bindings and further layout,
        /// until the handler clears Continue. It then unsubscribes and renders at 96 dpi. It blocks
        /// the caller meanwhile and must run on the target's dispatcher thread.
        /// </summary>
        public static BitmapSource getBitmap(UIElement target)
        {
            // The counter is reset before subscribing, so the handler counts layout events from
            // zero for this call only.
            called = 0;
            target.LayoutUpdated += ChartGrid_LayoutUpdated;
            target.UpdateLayout();

            getBitmapFrame = new DispatcherFrame();
            getBitmapFrame.Continue = true;
            // There is no timeout: PushFrame returns only after ChartGrid_LayoutUpdated clears
            // Continue, which needs at least one more LayoutUpdated after the forced one.
            Dispatcher.PushFrame(getBitmapFrame);

            // The handler is detached before rendering, so layout caused by the capture itself
            // does not touch the frame.
            target.LayoutUpdated -= ChartGrid_LayoutUpdated;

            return CreateBitmapFromVisual(target, 96.0, 96.0);
        }

        private static void ChartGrid_LayoutUpdated(object sender, EventArgs e)
        {
            // Events seen while called is 0 are ignored, and the frame is stopped on the next one.
            // The null checks cover an event that arrives before the first frame exists. Because
            // the counter keeps rising, only the second and third events after a reset can stop
            // the frame.
            switch (called)
            {
                case 1: if (getBitmapFrame != null) getBitmapFrame.Continue = false; break;
                case 2: if (getBitmapFrame != null) getBitmapFrame.Continue = false; break;
            }
            called++;
        }

        /// <summary>
        /// Applies the settings through the property setters, so each setter's side effects run in
        /// this order. UseTime rebuilds the axes, and the Marker, AverageLines and area setters
        /// also write back to Config.Instance.Evaluation. The two filter setters, applied last,
        /// only refilter each ChartData and do not reload the chart.
        /// </summary>
        public void loadSettings(ChartSettings settings)
        {
            UseTime = settings.TimeAsX;
            UsePace = settings.UsePace;
            Marker = settings.ShowMarker;
            AverageLines = settings.ShowAverageLines;
            ShowTrainingZones = settings.ShowTrainingZones;
            ShowPulseArea = settings.ShowPulseArea;
            ShowRPMArea = settings.ShowRPMArea;
            DistanceFilter = settings.DistanceFiltering;
            TimeFilter = settings.TimeFiltering;
            if (settings.ShowLegend)
                legendBorder.Visibility = Visibility.Visible;
            else
                legendBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Both getters return the live lists. HistogramData is replaced on every histogram load,
        /// so a reference kept by a caller goes stale after the next loadChart.
        /// </summary>
        public List<ChartData> Trainings { get { return _trainings; } }
        public List<MultipleHistogramData> HistogramData { get { return _histoData; } }

        public XamDataChart Chart
        {
            get { return _chart; }
        }
        /// <summary>
        /// Many methods branch on this same count. With one training each chartTypes entry gets its
        /// own series; with several, each training gets one series of SingleChartType.
        /// </summary>
        public bool SingleTraining
        {
            get { return _trainings.Count == 1; }
        }

        public TextBlock BottomAxisCaption
        {
            set { _bottomAxisCaption = value; }
            get { return _bottomAxisCaption; }
        }

        public TextBlock LeftAxisCaption
        {
            set { _leftAxisCaption = value; }
            get { return _leftAxisCaption; }
        }

        public List<string> ChartTypes
        {
            get { return chartTypes; }
        }

        /// <summary>
        /// Returns a new list holding the same Training objects, in the order of _trainings.
        /// </summary>
        public List<Training> getOriginalTrainings()
        {
            List<Training> head = new List<Training>();
            foreach (ChartData cd in _trainings)
            {
                head.Add(cd.Training);
            }
            return head;
        }

        /// <summary>
        /// Every assignment, even of the current value, runs a full loadChart.
        /// </summary>
        public ChartStyleEnum ChartStyle
        {
            get { return _chartStyle; }
            set
            {
                _chartStyle = value;
                loadChart();
            }
        }

        /// <summary>
        /// Reloads only in histogram style; in line style the name is just stored for the next
        /// switch.
        /// </summary>
        public string HistogramChartType
        {
            get
            {
                return histogramChartType;
            }
            set
            {
                histogramChartType = value;
                if (_chartStyle == ChartStyleEnum.csHistogram)
                    loadChart();
            }
        }

        /// <summary>
        /// Refilters every training by time. The chart is not reloaded here, so the series show the
        /// change only through their bound collections or the next load.
        /// </summary>
        public int TimeFilter
        {
            get { return timeFilter; }
            set
            {
                timeFilter = value;
                foreach (ChartData cd in _trainings) cd.refilteringByTime(timeFilter);
            }
        }

        public double DistanceFilter
        {
            get { return distanceFilter; }
            set
            {
                distanceFilter = value;
                foreach (ChartData cd in _trainings) cd.refilteringByDistance(distanceFilter);
            }
        }

        /// <summary>
        /// In histogram style the column value paths depend on the flag, so the whole chart
        /// reloads. In line style the existing series are kept and patched: new axes, a new bottom
        /// caption, ItemsSource and XMemberPath on each series, re-bound overlays and moved
        /// continuation markers. It then re-ranges the axis and rebuilds the area strips.
        /// </summary>
        public bool UseTime
        {
            get { return _useTime; }
            set
            {
                _useTime = value;
                if (ChartStyle == ChartStyleEnum.csHistogram)
                {
                    loadChart();
                }
                else
                {
                    // Names the ChartDataPoint property that the series will use as x.
                    String valueX = _useTime ? "PointInTime" : "Distance";

                    // New axis objects are created here, so every series and overlay below must be
                    // pointed at them; the old axes are no longer in the chart.
                    createAxis();

                    if (_useTime)
                    {
                        if (_bottomAxisCaption != null)
                        {
                            _bottomAxisCaption.Text = (String)Resources["DataLabel_Time"];
                        }
                    }
                    else
                    {
                        if (_bottomAxisCaption != null)
                        {
                            // The unit is the kilometre resource when there is no current user or
                            // the user's RouteUnit is ruKM; otherwise the miles resource is used.
                            _bottomAxisCaption.Text = String.Format((String)Resources["DataLabelUnitFormat"], (String)Resources["DataLabel_Distance"], ControlsModel.Instance.CurrentUser == null || ControlsModel.Instance.CurrentUser.RouteUnit == GARVATRO.Database.Common.RouteUnit.ruKM ? (String)Resources["DataUnit_Distance"] : (String)Resources["DataUnit_Distance_Miles"]);
                        }
                    }

                    // Only series tagged with a ChartData get a new ItemsSource, but every
                    // ScatterLineSeries gets the new x path and axes.
                    foreach (ScatterLineSeries sls in (_chart as SeriesViewer).Series.OfType<ScatterLineSeries>())
                    {
                        if (_useTime)
                        {
                            if (sls.Tag is ChartData)
                                sls.ItemsSource = (sls.Tag as ChartData).TrainingData;
                        }
                        else
                        {
                            if (sls.Tag is ChartData)
                                sls.ItemsSource = (sls.Tag as ChartData).TrainingDataForDistance;
                        }
                        sls.XMemberPath = valueX;
                        sls.XAxis = _xAxis as NumericXAxis;
                        sls.YAxis = _yAxis as NumericYAxis;
                    }

                    // Average lines are horizontal at a y value, so only their axis has to change.
                    foreach (ValueOverlay vo in averageLines)
                    {
                        vo.Axis = _yAxis;
                    }

                    // Continuation markers sit at an x value, so they move between the
                    // continuation's PointInTime and its Distance.
                    foreach (ValueOverlay vo in continuationLines)
                    {
                        vo.Axis = _xAxis;
                        TrainingContinuation tc = (TrainingContinuation)vo.DataContext;
                        vo.Value = _useTime ? tc.PointInTime : tc.Distance;
                    }

                    // The new Y axis has no range yet, so rerangeAxis must run first.
                    // updateAreaData then rebuilds the strips with time or distance x coordinates
                    // and the new Y maximum; cool-down strips appear only in time mode.
                    rerangeAxis();
                    updateAreaData();
                }
            }
        }

        /// <summary>
        /// Persists the choice and switches circle markers on or off for every line series, except
        /// those whose Tag is the string "CD".
        /// </summary>
        public bool Marker
        {
            get { return _marker; }
            set
            {
                _marker = value;
                Config.Instance.Evaluation.ShowMarker = _marker;
                foreach (ScatterLineSeries s in (_chart as SeriesViewer).Series.OfType<ScatterLineSeries>())
                {
                    if (!(s.Tag is String) || (string)s.Tag != "CD")
                    {
                        if (_marker)
                            s.MarkerType = MarkerType.Circle;
                        else
                            s.MarkerType = MarkerType.None;
                    }
                }
            }
        }

        /// <summary>
        /// In line style, when "Speed" is among the shown types, it swaps YMemberPath in place
        /// between Speed and Pace and between SpeedAverage and PaceAverage. It then re-ranges and
        /// rebuilds the areas. A histogram of Speed is reloaded instead. The check uses "Speed"
        /// because chartTypes keeps that name in pace mode.
        /// </summary>
        public bool UsePace
        {
            get { return _usePace; }
            set
            {
                _usePace = value;
                if (_chartStyle == ChartStyleEnum.csLines && (chartTypes.Contains("Speed") || SingleChartType == "Speed"))
                {
                    foreach (ScatterLineSeries s in (_chart as SeriesViewer).Series.OfType<ScatterLineSeries>())
                    {
                        // The plain pair and the average pair are checked separately, so one pass
                        // flips both kinds of series.
                        if (s.YMemberPath == "Speed" && _usePace)
                        {
                            s.YMemberPath = "Pace";
                        }
                        else if (s.YMemberPath == "Pace" && !_usePace)
                        {
                            s.YMemberPath = "Speed";
                        }
                        if (s.YMemberPath == "SpeedAverage" && _usePace)
                        {
                            s.YMemberPath = "PaceAverage";
                        }
                        else if (s.YMemberPath == "PaceAverage" && !_usePace)
                        {
                            s.YMemberPath = "SpeedAverage";
                        }
                    }
                    rerangeAxis();
                    updateAreaData();
                }
                else if (_chartStyle == ChartStyleEnum.csHistogram && histogramChartType == "Speed")
                    loadChart();
            }
        }

        /// <summary>
        /// Persists the choice. When turned on, each overlay becomes visible only if some visible
        /// line series has a YMemberPath equal to the overlay's Tag; when turned off, all overlays
        /// are collapsed.
        /// </summary>
        public bool AverageLines
        {
            get { return _averageLines; }
            set
            {
                _averageLines = value;
                Config.Instance.Evaluation.ShowAverageLines = _averageLines;
                foreach (ValueOverlay vo in averageLines)
                {
                    if (_averageLines)
                    {
                        foreach (ScatterLineSeries s in (_chart as SeriesViewer).Series.OfType<ScatterLineSeries>())
                        {
                            if (s.YMemberPath == (string)vo.Tag && s.Visibility == Visibility.Visible)
                            {
                                vo.Visibility = Visibility.Visible;
                                break;
                            }
                        }
                    }
                    else
                    {
                        vo.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Set by the constructor from device types, course types and data points; the public
        /// setters let callers override them.
        /// </summary>
        public bool HasPower { get; set; }
		public bool HasRower { get; set; }
		public bool HasRPM { get; set; }
        public bool HasGrade { get; set; }
        public bool HasHeight { get; set; }
		public bool HasGear { get; set; }
        public bool HasPulse { get; set; }
        public bool HasPulsePercent { get; set; }
        public bool HasAutoPower { get; set; }
        public bool HasMaxPulse { get; set; }

        /// <summary>
        /// Persists the choice and rebuilds the area strips, which appear only for a
        /// single-training line chart.
        /// </summary>
        public bool ShowPulseArea
        {
            get { return _showPulseArea; }
            set
            {
                _showPulseArea = value;
                Config.Instance.Evaluation.ShowPulseArea = _showPulseArea;
                updateAreaData();
            }
        }

        public bool HasRPMArea { get; set; }
        public bool HasPulseArea { get; set; }
        /// <summary>
        /// IsDevWithGrade is raised for dtLaufband and dtPitchCrossTrainer; IsLB only for
        /// dtLaufband.
        /// </summary>
        public bool IsDevWithGrade { get; set; }
        public bool IsLB { get; set; }

        public bool ShowRPMArea
        {
            get { return _showRPMArea; }
            set
            {
                _showRPMArea = value;
                Config.Instance.Evaluation.ShowRPMArea = _showRPMArea;
                updateAreaData();
            }
        }

        /// <summary>
        /// Rebuilds the zone strips at once; unlike the other toggles, this one is not written to
        /// Config here.
        /// </summary>
        public bool ShowTrainingZones
        {
            get { return _showTrainingZones; }
            set
            {
                _showTrainingZones = value;
                updateTrainingZoneInfoStripes();
            }
        }

        /// <summary>
        /// Turns a fractional category position into a value. The integer part picks the bin, and
        /// the fraction interpolates across it. For example, 2.25 with bin 2 spanning 120 to 140
        /// gives 120 + 20 × 0.25 = 125. Positions past the last bin return 0. A cast truncates
        /// toward zero, so -0.5 falls in bin 0 and extrapolates below its start.
        /// </summary>
        public double getXValueFromHistogram(double chartX)
        {
            double xAxisValue = 0;
            int chartXBefore = (int)chartX;
            double midVal = chartX - chartXBefore;
            if (chartXBefore >= 0 && chartXBefore < _histoData.Count)
            {
                double cbegin = _histoData[chartXBefore].XValueBegin;
                // cend holds the bin width, not its end.
                double cend = _histoData[chartXBefore].XValueEnd - _histoData[chartXBefore].XValueBegin;
                xAxisValue = cbegin + (cend * midVal);
            }
            return xAxisValue;
        }

        /// <summary>
        /// Inverse of getXValueFromHistogram: it finds the first bin whose closed range holds the
        /// value. For example, 125 in bin 2 (120 to 140) gives 2 + 5 / 20 = 2.25. A value on a
        /// shared edge such as 140 goes to the lower bin and gives 3.0, the same spot as the next
        /// bin's start. A value in no bin returns 0, the left edge of the first bin.
        /// </summary>
        public double getXValueForHistogram(double value)
        {
            double chartX = 0;
            for (int i = 0; i < _histoData.Count; i++)
            {
                if (value >= _histoData[i].XValueBegin && value <= _histoData[i].XValueEnd)
                {
                    double cend = _histoData[i].XValueEnd - _histoData[i].XValueBegin;
                    double mend = value - _histoData[i].XValueBegin;
                    chartX = i + (mend / cend);
                    break;
                }
            }
            return chartX;
        }

        /// <summary>
        /// Energy follows the user's EnergyUnit, and Distance, Speed and SpeedAverage follow
        /// RouteUnit. With no current user the joule and kilometre resources are used. Any other
        /// name uses the key "DataUnit_" plus the name when that key exists, and "" otherwise.
        /// </summary>
        private String getValueUnit(String s)
        {
            string unit = "";
            if (s == "Energy")
            {
                if (ControlsModel.Instance.CurrentUser == null || ControlsModel.Instance.CurrentUser.EnergyUnit == GARVATRO.Database.Common.EnergyUnit.euJ)
                {
                    unit = (String)Resources["DataUnit_Energy"];
                }
                else
                {
                    unit = (String)Resources["DataUnit_Energy_kcal"];
                }
            }
            else if (s == "Distance")
            {
                if (ControlsModel.Instance.CurrentUser == null || ControlsModel.Instance.CurrentUser.RouteUnit == GARVATRO.Database.Common.RouteUnit.ruKM)
                {
                    unit = (String)Resources["DataUnit_Distance"];
                }
                else
                {
                    unit = (String)Resources["DataUnit_Distance_Miles"];
                }
            }
            else if (s == "Speed" || s == "SpeedAverage")
            {
                if (ControlsModel.Instance.CurrentUser == null || ControlsModel.Instance.CurrentUser.RouteUnit == GARVATRO.Database.Common.RouteUnit.ruKM)
                {
                    unit = (String)Resources["DataUnit_Speed"];
                }
                else
                {
                    unit = (String)Resources["DataUnit_Speed_Miles"];
                }
            }
            else if (Resources.Contains("DataUnit_" + s))
            {
                unit = (String)Resources["DataUnit_" + s];
            }

            return unit;
        }

        /// <summary>
        /// Joins one label per chartTypes entry, separated by "; ". Each label goes through
        /// DataLabelUnitFormat when getValueUnit gives a unit, so two entries give two formatted
        /// parts in list order.
        /// </summary>
        private void genLeftAxisLabelCaption()
        {
            String largTitle = "";

            foreach (String s in chartTypes)
            {
                if (largTitle != "") largTitle += "; ";
                String singleNameTitle = (String)Resources["DataLabel_" + s];
                string unit = getValueUnit(s);

                if (unit != null && unit != "")
                {
                    largTitle += String.Format((String)Resources["DataLabelUnitFormat"], singleNameTitle, unit);
                }
                else
                {
                    largTitle += singleNameTitle;
                }
            }

            if (_leftAxisCaption != null)
                _leftAxisCaption.Text = largTitle;
        }

        /// <summary>
        /// Showing a value first looks for series with that YMemberPath. If any exist, they are
        /// made visible again, along with the matching average lines when those are on. Otherwise a
        /// new series and average line are built from the first training. Hiding collapses the
        /// series and overlays but leaves them in the chart. Either way, captions, range, zones and
        /// areas are refreshed.
        /// </summary>
        public void showChartSeries(string typ, bool show)
        {
            String valuePathY = typ;

            if (show)
            {
                bool exists = false;
                foreach (ScatterLineSeries s in (_chart as SeriesViewer).Series.OfType<ScatterLineSeries>())
                {
                    if (s.YMemberPath == valuePathY)
                    {
                        exists = true;
                        s.Visibility = Visibility.Visible;
                        if (!chartTypes.Contains(valuePathY))
                            chartTypes.Add(valuePathY);
                    }
                }
                if (exists && _averageLines)
                {
                    foreach (ValueOverlay vo in averageLines)
                    {
                        if ((string)vo.Tag == valuePathY)
                            vo.Visibility = Visibility.Visible;
                    }
                }
                else if (!exists)
                {
                    // New series are always built from the first training, so this path serves the
                    // single-training view and needs at least one training.
                    Series s = createSeries(valuePathY, _trainings[0]);
                    // Each value name maps to the resource "<name>Brush", except StrokesPerMinute,
                    // which uses SPMBrush. Names not listed keep the series' default brush. The
                    // same chain appears in loadChart, and both must be kept in step.
                    if (valuePathY == "Power")
                        s.Brush = (Brush)Resources["PowerBrush"];
                    else if (valuePathY == "PowerAverage")
                        s.Brush = (Brush)Resources["PowerAverageBrush"];
                    else if (valuePathY == "BrakeLevel")
                        s.Brush = (Brush)Resources["BrakeLevelBrush"];
                    else if (valuePathY == "AvPower")
                        s.Brush = (Brush)Resources["AvPowerBrush"];
                    else if (valuePathY == "MaxPower")
                        s.Brush = (Brush)Resources["MaxPowerBrush"];
                    else if (valuePathY == "Pulse")
                        s.Brush = (Brush)Resources["PulseBrush"];
                    else if (valuePathY == "PulseAverage")
                        s.Brush = (Brush)Resources["PulseAverageBrush"];
                    else if (valuePathY == "RPM")
                        s.Brush = (Brush)Resources["RPMBrush"];
                    else if (valuePathY == "RPMAverage")
                        s.Brush = (Brush)Resources["RPMAverageBrush"];
                    else if (valuePathY == "StrokesPerMinute")
                        s.Brush = (Brush)Resources["SPMBrush"];
                    else if (valuePathY == "Speed")
                        s.Brush = (Brush)Resources["SpeedBrush"];
                    else if (valuePathY == "SpeedAverage")
                        s.Brush = (Brush)Resources["SpeedAverageBrush"];
                    else if (valuePathY == "Grade")
                        s.Brush = (Brush)Resources["GradeBrush"];
                    else if (valuePathY == "Height")
                        s.Brush = (Brush)Resources["HeightBrush"];
                    else if (valuePathY == "Energy")
                        s.Brush = (Brush)Resources["EnergyBrush"];
                    else if (valuePathY == "Gear")
                        s.Brush = (Brush)Resources["GearBrush"];
                    else if (valuePathY == "PulsePercent")
                        s.Brush = (Brush)Resources["PulsePercentBrush"];
                    else if (valuePathY == "AutoPower")
                        s.Brush = (Brush)Resources["AutoPowerBrush"];
                    else if (valuePathY == "Distance")
                        s.Brush = (Brush)Resources["DistanceBrush"];
                    else if (valuePathY == "Strokes")
                        s.Brush = (Brush)Resources["StrokesBrush"];
                    else if (valuePathY == "PointInTime")
                        s.Brush = (Brush)Resources["PointInTimeBrush"];
                    else if (valuePathY == "MaxPulse")
                        s.Brush = (Brush)Resources["MaxPulseBrush"];
                    (s as ScatterLineSeries).MarkerBrush = s.Brush;

                    s.Title = (String)Resources["DataLabel_" + valuePathY];
                    _chart.Series.Add(s);

                    // Energy, Height, Distance and PointInTime get no average line. The others get
                    // an overlay at the training's average, drawn with the series brush lightened
                    // by 0.2. It is tagged with the value name so AverageLines and hiding can find
                    // it, and added collapsed when averages are off.
                    if (valuePathY != "Energy" && valuePathY != "Height" && valuePathY != "Distance" && valuePathY != "PointInTime")
                    {
                        ChartData.AvMaxMin vMax;
                        _trainings[0].getAvMaxMin(valuePathY, out vMax);
                        ValueOverlay ln = new ValueOverlay();
                        ln.Axis = _yAxis;
                        ln.Value = vMax.Average;
                        ln.Title = String.Format((String)Resources["AverageLineTitle"], s.Title);
                        ln.Brush = s.Brush.GetLightened(0.2);
                        ln.Tag = valuePathY;
                        if (!_averageLines) ln.Visibility = Visibility.Collapsed;
                        _chart.Series.Add(ln);
                        averageLines.Add(ln);
                    }
                    if (!chartTypes.Contains(valuePathY))
                        chartTypes.Add(valuePathY);
                }
            }
            else
            {
                foreach (ScatterLineSeries s in (_chart as SeriesViewer).Series.OfType<ScatterLineSeries>())
                {
                    if (s.YMemberPath == valuePathY)
                    {
                        s.Visibility = Visibility.Collapsed;
                    }
                }
                foreach (ValueOverlay ln in averageLines)
                {
                    if ((string)ln.Tag == valuePathY)
                    {
                        ln.Visibility = Visibility.Collapsed;
                    }
                }

                // Removing a name that is not in the list does nothing.
                chartTypes.Remove(valuePathY);
            }

            // Order matters. rerangeAxis reads the visible series, and updateAreaData reads the
            // new Y maximum for the cool-down and range strips.
            genLeftAxisLabelCaption();

            rerangeAxis();

            updateTrainingZoneInfoStripes();

            updateAreaData();
        }

        /// <summary>
        /// Rebuilds the chart from scratch. It clears the series, overlay lists and every info
        /// strip, then creates new axes. In line style it builds series from chartTypes for one
        /// training, or one series per training for SingleChartType. In histogram style it bins the
        /// data and adds one column series per training. Zone strips and layout come last.
        /// </summary>
        public void loadChart()
        {
            _chart.Series.Clear();
            averageLines.Clear();
            continuationLines.Clear();
            // Zone strips are cleared here too and are added back by updateTrainingZoneInfoStripes
            // at the end.
            _chartStrips.InfoStrips.Clear();

            createAxis();
            if (_chartStyle == ChartStyleEnum.csLines)
            {
                if (_useTime)
                {
                    if (_bottomAxisCaption != null)
                    {
                        _bottomAxisCaption.Text = (String)Resources["DataLabel_Time"];
                    }
                }
                else
                {
                    if (_bottomAxisCaption != null)
                    {
                        _bottomAxisCaption.Text = String.Format((String)Resources["DataLabelUnitFormat"], (String)Resources["DataLabel_Distance"], ControlsModel.Instance.CurrentUser == null || ControlsModel.Instance.CurrentUser.RouteUnit == GARVATRO.Database.Common.RouteUnit.ruKM ? (String)Resources["DataUnit_Distance"] : (String)Resources["DataUnit_Distance_Miles"]);
                    }
                }

                // Collects series and overlays in creation order; they are added to the chart
                // together after the branch.
                List<Series> newHead = new List<Series>();

                double maxValue = 0;
                if (_trainings.Count == 1)
                {
                    //create Series for every chart type
                    String valuePathY = "";
                    maxValue = _useTime ? _trainings[0].MaxTime : _trainings[0].MaxDistance;
                    for (int i = 0; i < chartTypes.Count; i++)
                    {
                        valuePathY = chartTypes[i];

                        Series s = createSeries(valuePathY, _trainings[0]);
                        if (valuePathY == "Power")
                            s.Brush = (Brush)Resources["PowerBrush"];
                        else if (valuePathY == "PowerAverage")
                            s.Brush = (Brush)Resources["PowerAverageBrush"];
                        else if (valuePathY == "BrakeLevel")
                            s.Brush = (Brush)Resources["BrakeLevelBrush"];
                        else if (valuePathY == "AvPower")
                            s.Brush = (Brush)Resources["AvPowerBrush"];
                        else if (valuePathY == "MaxPower")
                            s.Brush = (Brush)Resources["MaxPowerBrush"];
                        else if (valuePathY == "Pulse")
                            s.Brush = (Brush)Resources["PulseBrush"];
                        else if (valuePathY == "PulseAverage")
                            s.Brush = (Brush)Resources["PulseAverageBrush"];
                        else if (valuePathY == "RPM")
                            s.Brush = (Brush)Resources["RPMBrush"];
                        else if (valuePathY == "RPMAverage")
                            s.Brush = (Brush)Resources["RPMAverageBrush"];
                        else if (valuePathY == "StrokesPerMinute")
                            s.Brush = (Brush)Resources["SPMBrush"];
                        else if (valuePathY == "Speed")
                            s.Brush = (Brush)Resources["SpeedBrush"];
                        else if (valuePathY == "SpeedAverage")
                            s.Brush = (Brush)Resources["SpeedAverageBrush"];
                        else if (valuePathY == "Grade")
                            s.Brush = (Brush)Resources["GradeBrush"];
                        else if (valuePathY == "Height")
                            s.Brush = (Brush)Resources["HeightBrush"];
                        else if (valuePathY == "Energy")
                            s.Brush = (Brush)Resources["EnergyBrush"];
                        else if (valuePathY == "Gear")
                            s.Brush = (Brush)Resources["GearBrush"];
                        else if (valuePathY == "PulsePercent")
                            s.Brush = (Brush)Resources["PulsePercentBrush"];
                        else if (valuePathY == "AutoPower")
                            s.Brush = (Brush)Resources["AutoPowerBrush"];
                        else if (valuePathY == "Distance")
                            s.Brush = (Brush)Resources["DistanceBrush"];
                        else if (valuePathY == "Strokes")
                            s.Brush = (Brush)Resources["StrokesBrush"];
                        else if (valuePathY == "PointInTime")
                            s.Brush = (Brush)Resources["PointInTimeBrush"];
                        else if (valuePathY == "MaxPulse")
                            s.Brush = (Brush)Resources["MaxPulseBrush"];
                        (s as ScatterLineSeries).MarkerBrush = s.Brush;

                        s.Title = (String)Resources["DataLabel_" + valuePathY];

                        newHead.Add(s);

                        if (valuePathY != "Energy" && valuePathY != "Height" && valuePathY != "Distance" && valuePathY != "PointInTime")
                        {
                            ChartData.AvMaxMin vMax;
                            _trainings[0].getAvMaxMin(valuePathY, out vMax);
                            ValueOverlay ln = new ValueOverlay();
                            ln.Axis = _yAxis;
                            ln.Value = vMax.Average;
                            ln.Title = String.Format((String)Resources["AverageLineTitle"], s.Title);
                            ln.Brush = s.Brush.GetLightened(0.2);
                            ln.Tag = valuePathY;
                            if (!_averageLines) ln.Visibility = Visibility.Collapsed;
                            newHead.Add(ln);
                            averageLines.Add(ln);
                        }
                    }
                    // One dark red vertical marker per continuation. Its title is numbered from 1
                    // and carries the continuation's creation time.
                    for (int i = 0; i < _trainings[0].Continuations.Count; i++)
                    {
                        TrainingContinuation tc = _trainings[0].Continuations[i];
                        ValueOverlay vl = new ValueOverlay();
                        vl.DataContext = tc;
                        vl.Axis = _xAxis;
                        vl.Value = _useTime ? tc.PointInTime : tc.Distance;
                        vl.Title = String.Format((String)Resources["ContinuationFormat"], i + 1, tc.Created.ToString("dd.MM.yyyy HH:mm"));
                        vl.Brush = Brushes.DarkRed;
                        vl.Tag = "Continuation";
                        newHead.Add(vl);
                        continuationLines.Add(vl);
                    }
                    genLeftAxisLabelCaption();
                }
                else
                {
                    String valuePathY = SingleChartType;
                    if (_leftAxisCaption != null)
                    {
                        string unit = getValueUnit(valuePathY);
                        if (unit != null && unit != "")
                            _leftAxisCaption.Text = String.Format((String)Resources["DataLabelUnitFormat"], (String)Resources["DataLabel_" + valuePathY], unit);
                        else
                            _leftAxisCaption.Text = (String)Resources["DataLabel_" + valuePathY];

                    }
                    foreach (ChartData cd in _trainings)
                    {
                        double thisMaxValue = _useTime ? cd.MaxTime : cd.MaxDistance;
                        if (thisMaxValue > maxValue) maxValue = thisMaxValue;
                        // Each training's series is titled with its creation time and name, so the
                        // legend can tell trainings apart. No brush is set, so the chart's default
                        // colours apply.
                        Series s = createSeries(valuePathY, cd);

                        s.Title = cd.Training.Created.ToString("dd.MM.yyyy HH:mm") + " " + cd.Training.Name;
                        newHead.Add(s);
                    }
                }
                foreach (Series s in newHead)
                    _chart.Series.Add(s);

                rerangeAxis();

                updateAreaData();
            }
            else
            {
                // In a histogram the axes swap roles: the bottom caption names the binned value,
                // and the left caption names the time or distance in each bin.
                String valuePathY = histogramChartType;

                if (_bottomAxisCaption != null)
                {
                    string unit = getValueUnit(valuePathY);
                    if (unit != null && unit != "")
                        _bottomAxisCaption.Text = String.Format((String)Resources["DataLabelUnitFormat"], (String)Resources["DataLabel_" + valuePathY], unit);
                    else
                        _bottomAxisCaption.Text = (String)Resources["DataLabel_" + valuePathY];
                }
                if (_useTime)
                {
                    if (_leftAxisCaption != null)
                    {
                        _leftAxisCaption.Text = (String)Resources["DataLabel_Time"];
                    }
                }
                else
                {
                    if (_leftAxisCaption != null)
                    {
                        _leftAxisCaption.Text = String.Format((String)Resources["DataLabelUnitFormat"], (String)Resources["DataLabel_Distance"], ControlsModel.Instance.CurrentUser == null || ControlsModel.Instance.CurrentUser.RouteUnit == GARVATRO.Database.Common.RouteUnit.ruKM ? (String)Resources["DataUnit_Distance"] : (String)Resources["DataUnit_Distance_Miles"]);
                    }
                }

                // The same bin list serves as the category axis source and as every column series'
                // source.
                _histoData = ChartData.generateMultiHistoData(_trainings, valuePathY);

                (_xAxis as CategoryXAxis).ItemsSource = _histoData;

                // Column i reads the bin member Time or Distance for i 0, then the numbered
                // members Time2/Distance2 up to Time12/Distance12 for i 1 to 11. Later indices
                // leave the path empty.
                for (int i = 0; i < _trainings.Count; i++)
                {
                    String valuePathX = "";
                    ColumnSeries cSeries = new ColumnSeries();
                    cSeries.ItemsSource = _histoData;
                    if (i == 0)
                    {
                        valuePathX = _useTime ? "Time" : "Distance";
                    }
                    else if (i == 1)
                    {
                        valuePathX = _useTime ? "Time2" : "Distance2";
                    }
                    else if (i == 2)
                    {
                        valuePathX = _useTime ? "Time3" : "Distance3";
                    }
                    else if (i == 3)
                    {
                        valuePathX = _useTime ? "Time4" : "Distance4";
                    }
                    else if (i == 4)
                    {
                        valuePathX = _useTime ? "Time5" : "Distance5";
                    }
                    else if (i == 5)
                    {
                        valuePathX = _useTime ? "Time6" : "Distance6";
                    }
                    else if (i == 6)
                    {
                        valuePathX = _useTime ? "Time7" : "Distance7";
                    }
                    else if (i == 7)
                    {
                        valuePathX = _useTime ? "Time8" : "Distance8";
                    }
                    else if (i == 8)
                    {
                        valuePathX = _useTime ? "Time9" : "Distance9";
                    }
                    else if (i == 9)
                    {
                        valuePathX = _useTime ? "Time10" : "Distance10";
                    }
                    else if (i == 10)
                    {
                        valuePathX = _useTime ? "Time11" : "Distance11";
                    }
                    else if (i == 11)
                    {
                        valuePathX = _useTime ? "Time12" : "Distance12";
                    }

                    cSeries.ValueMemberPath = valuePathX;
                    cSeries.XAxis = _xAxis as CategoryXAxis;
                    cSeries.YAxis = _yAxis as NumericYAxis;
                    // A single training's column is titled with the value label; with several
                    // trainings each column is titled with its training name.
                    if (_trainings.Count == 1)
                        cSeries.Title = (String)Resources["DataLabel_" + valuePathY];
                    else
                        cSeries.Title = _trainings[i].Training.Name;
                    // Overwrites the ChartData's series reference with this column series.
                    _trainings[i].Series = cSeries;

                    _chart.Series.Add(cSeries);
                }
            }
            // Runs after the bins exist, because histogram zone strips are placed through
            // getXValueForHistogram.
            updateTrainingZoneInfoStripes();

            // The report Grid is not hosted in a window, so it is measured and arranged by hand at
            // the chart's size before it is captured.
            _chart.UpdateLayout();
            if (ChartGrid != null)
            {
                ChartGrid.Measure(new Size(Chart.Width, Chart.Height));
                ChartGrid.Arrange(new Rect(0, 0, Chart.Width, Chart.Height));
                ChartGrid.UpdateLayout();
            }
        }

        /// <summary>
        /// Detaches the strips, clears the axes, builds a new pair for the current style and time
        /// flag, crosses them at 0, adds them and attaches the strips again. Histogram style uses a
        /// category X axis with interval 1, so every bin gets a "{XValue}" label. The Y axis there
        /// uses the time label style, with a wider label extent, when plotting time. Line style
        /// uses numeric axes, with the time label style on X when plotting time.
        /// </summary>
        private void createAxis()
        {
            _chartStrips.OnDetach(_chart);

            _chart.Axes.Clear();

            if (_chartStyle == ChartStyleEnum.csHistogram)
            {
                if (_useTime)
                {
                    _yAxis = new NumericYAxis { CrossingValue = 0, Label = Resources[TimeAxisLabelStyle], Style = (Style)Resources[YAxisSettingsStyle] };
                    _yAxis.LabelSettings.Extent = 90.0;
                }
                else
                {
                    _yAxis = new NumericYAxis { CrossingValue = 0, Style = (Style)Resources[YAxisSettingsStyle] };
                }
                _xAxis = new CategoryXAxis { CrossingValue = 0, Interval = 1.0, Label = "{XValue}", Style = (Style)Resources[XCatAxisSettingsStyle] };
            }
            else
            {
                _yAxis = new NumericYAxis { CrossingValue = 0, Style = (Style)Resources[YAxisSettingsStyle] };
                _yAxis.LabelSettings.Extent = 60.0;
                if (_useTime)
                {
                    _xAxis = new NumericXAxis { CrossingValue = 0, Label = Resources[TimeAxisLabelStyle], Style = (Style)Resources[XAxisSettingsStyle] };
                }
                else
                {
                    _xAxis = new NumericXAxis { CrossingValue = 0, Style = (Style)Resources[XAxisSettingsStyle] };
                }
            }
            // Each axis crosses the other at its CrossingValue of 0.
            _xAxis.CrossingAxis = _yAxis;
            _yAxis.CrossingAxis = _xAxis;

            _chart.Axes.Add(_xAxis);
            _chart.Axes.Add(_yAxis);

            _chartStrips.OnAttach(_chart);
        }

        /// <summary>
        /// Takes the min and max over the visible series of a single training, or over all
        /// trainings for SingleChartType. Both are rounded outward on a step set by the span's
        /// decade and widened to include 0. Pulse raises the top to at least 200. For example, 60
        /// to 175 gives a span of 115 and a step of 10: the top rounds to 180, and the bottom moves
        /// from 60 to 50 and then to 0. With Pulse shown the range becomes 0 to 200.
        /// </summary>
        private void rerangeAxis()
        {
            double minVal = double.MaxValue;
            double maxVal = double.MinValue;
            if (_trainings.Count == 1)
            {
                foreach (ScatterLineSeries s in (_chart as SeriesViewer).Series.OfType<ScatterLineSeries>())
                {
                    if (s.Visibility == Visibility.Visible)
                    {
                        String valuePathY = s.YMemberPath;
                        ChartData.AvMaxMin values;
                        _trainings[0].getAvMaxMin(valuePathY, out values);
                        if (values.Min < minVal) minVal = values.Min;
                        if (values.Max > maxVal) maxVal = values.Max;
                    }
                }
            }
            else
            {
                String valuePathY = SingleChartType;
                foreach (ChartData cd in _trainings)
                {
                    ChartData.AvMaxMin values;
                    cd.getAvMaxMin(valuePathY, out values);
                    if (values.Min < minVal) minVal = values.Min;
                    if (values.Max > maxVal) maxVal = values.Max;
                }
            }
            // The rounded log10 of the span picks the step posValBefore: spans from about 31.6 to
            // 316 give 10, and spans from about 316 to 3162 give 100.
            int possibleVals = (int)Math.Round(Math.Log(maxVal - minVal, 10));
            double posVal = Math.Pow(10, possibleVals);
            double posValBefore = Math.Pow(10, possibleVals - 1);

            double dynMaxVal = Math.Round(maxVal / posValBefore) / 10.0 * posVal;
            double dynMinVal = Math.Round(minVal / posValBefore) / 10.0 * posVal;
            // If rounding did not land strictly outside the data, the bound moves one more step.
            // For example, a max of exactly 180 with step 10 becomes 190. A bound of 0 is left as
            // it is.
            if (dynMaxVal <= maxVal && maxVal != 0) dynMaxVal = (Math.Round(maxVal / posValBefore) + 1.0) / 10.0 * posVal;
            if (dynMinVal >= minVal && minVal != 0) dynMinVal = (Math.Round(minVal / posValBefore) - 1.0) / 10.0 * posVal;
            // Clamping keeps 0 inside the range in every case.
            if (dynMinVal > 0) dynMinVal = 0;
            if (dynMaxVal < 0) dynMaxVal = 0;

            if (chartTypes.Contains("Pulse"))
            {
                if (dynMaxVal < 200.0)
                    dynMaxVal = 200.0;
            }

            // createAxis adds a single NumericYAxis, so the first one found is the chart's Y axis.
            List<NumericYAxis> axisList = (_chart.Axes.OfType<NumericYAxis>() as IEnumerable<NumericYAxis>).ToList();
            axisList.First().MinimumValue = dynMinVal;
            axisList.First().MaximumValue = dynMaxVal;

            // The strips are redrawn against the new range.
            _chartStrips.RefreshStrips();
        }

        /// <summary>
        /// Builds one scatter line series for a value of one training. With pace on, Speed and
        /// SpeedAverage bind to their pace members. The series is tagged with its ChartData, which
        /// UseTime relies on to swap the data source. The series is also stored as the training's
        /// Series, so with several values the last one built wins.
        /// </summary>
        private Series createSeries(string valueY, ChartData cd)
        {
            String valuePathY = valueY;
            String valuePathX = _useTime ? "PointInTime" : "Distance";

            if (valuePathY == "Speed" && _usePace)
            {
                valuePathY = "Pace";
            }
            if (valuePathY == "SpeedAverage" && _usePace)
            {
                valuePathY = "PaceAverage";
            }

            ScatterLineSeries sls = new ScatterLineSeries();
            cd.Series = sls;
            // Time and distance modes use separate collections from ChartData.
            sls.ItemsSource = _useTime ? cd.TrainingData : cd.TrainingDataForDistance;
            sls.YMemberPath = valuePathY;
            sls.XMemberPath = valuePathX;
            sls.YAxis = _yAxis as NumericYAxis;
            sls.XAxis = _xAxis as NumericXAxis;
            sls.Tag = cd;
            sls.Thickness = 2.0;
            sls.Opacity = 0.75;
            sls.IsHighlightingEnabled = true;

            TextBlock tb = new TextBlock();
            MultiBinding mb = new MultiBinding();
            // The time tooltip shows the raw x value and y to one decimal; the distance tooltip
            // shows both to one decimal.
            if (_useTime)
            {
                mb.StringFormat = "{0}: {1:F1}";
            }
            else
            {
                mb.StringFormat = "{0:F1}: {1:F1}";
            }
            // Both paths read the data point through Item on the tooltip's data context.
            mb.Bindings.Add(new Binding("Item." + valuePathX));
            mb.Bindings.Add(new Binding("Item." + valuePathY));
            tb.SetBinding(TextBlock.TextProperty, mb);
            sls.ToolTip = tb;
            if (_marker)
                sls.MarkerType = MarkerType.Circle;
            else
                sls.MarkerType = MarkerType.None;
            return sls;
        }

        /// <summary>
        /// Removes existing zone strips, walking backwards so removal keeps the unvisited indices
        /// valid. When zones are enabled and pulse is displayed, it adds one strip per shown zone
        /// config. The pulse bounds are the zone fractions times the max pulse, so 0.6 to 0.7 with
        /// 170 gives 102 to 119. Histograms get vertical strips at category positions; line charts
        /// get horizontal strips.
        /// </summary>
        public void updateTrainingZoneInfoStripes()
        {
            for (int i = _chartStrips.InfoStrips.Count - 1; i >= 0; i--)
            {
                InfoStrip info = _chartStrips.InfoStrips[i];
                if (info.Usage == "TrainingZone")
                {
                    _chartStrips.InfoStrips.Remove(info);
                }
            }

            if (_showTrainingZones)
            {
                // Pulse counts as displayed when it is the histogram value, is in chartTypes for
                // one training, or is SingleChartType for several.
                bool show_pulse_zones = false;
                if (_chartStyle == ChartStyleEnum.csHistogram)
                {
                    if (histogramChartType == "Pulse")
                        show_pulse_zones = true;
                }
                else if (_trainings.Count == 1)
                {
                    if (chartTypes.Contains("Pulse"))
                        show_pulse_zones = true;
                }
                else
                {
                    if (SingleChartType == "Pulse")
                        show_pulse_zones = true;
                }
                if (show_pulse_zones)
                {
                    // 170 is used unless there is a valid current user, whose custom max pulse is
                    // preferred over their MaxPulse.
                    double tmpMaxPulse = 170;
                    if (ControlsModel.Instance.CurrentUser != null && ControlsModel.Instance.CurrentUser.Valid)
                    {
                        if (ControlsModel.Instance.CurrentUser.HasCustomMaxPulse)
                            tmpMaxPulse = ControlsModel.Instance.CurrentUser.CustomMaxPulse;
                        else
                            tmpMaxPulse = ControlsModel.Instance.CurrentUser.MaxPulse;
                    }
                    for (int i = 0; i < ControlsModel.Instance.ZoneConfig.Count; i++)
                    {
                        ZoneConfig zc = ControlsModel.Instance.ZoneConfig[i];
                        if (zc.Show)
                        {
                            InfoStrip info = new InfoStrip();
                            info.Label = zc.Name;
                            Color c = System.Windows.Media.Color.FromArgb(zc.ZoneColor.A, zc.ZoneColor.R, zc.ZoneColor.G, zc.ZoneColor.B);
                            // The alpha is forced to 70, whatever the configured colour holds, so
                            // every zone is equally translucent.
                            c.A = 70;
                            info.Fill = new SolidColorBrush(c);
                            if (_chartStyle == ChartStyleEnum.csHistogram)
                            {
                                if (show_pulse_zones)
                                {
                                    // Bounds are mapped to category positions. For example, 102 in
                                    // bin 5 (100 to 110) gives 5.2, and a pulse outside every bin
                                    // maps to 0.
                                    info.EndX = getXValueForHistogram(zc.ZonePulseMax * tmpMaxPulse);
                                    info.StartX = getXValueForHistogram(zc.ZonePulseMin * tmpMaxPulse);
                                }
                                info.StripTemplate = (DataTemplate)Resources["VerticalInfoStripTemplate"];
                            }
                            else
                            {
                                if (show_pulse_zones)
                                {
                                    // StartY takes the upper pulse bound and EndY the lower.
                                    info.StartY = zc.ZonePulseMax * tmpMaxPulse;
                                    info.EndY = zc.ZonePulseMin * tmpMaxPulse;
                                }
                                info.StripTemplate = (DataTemplate)Resources["HorizontalInfoStripTemplate"];
                            }
                            info.Usage = "TrainingZone";
                            _chartStrips.InfoStrips.Add(info);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the RPM, Pulse, CD and Range strips, then adds new ones only for a
        /// single-training line chart. Cool-down strips appear in time mode only. Range strips are
        /// added for every range area. RPM and pulse strips follow their Show toggles. Other strip
        /// kinds, such as training zones, are left untouched.
        /// </summary>
        private void updateAreaData()
        {
            for (int i = _chartStrips.InfoStrips.Count - 1; i >= 0; i--)
            {
                InfoStrip info = _chartStrips.InfoStrips[i];
                if (info.Usage == "RPM" || info.Usage == "Pulse" || info.Usage == "CD" || info.Usage == "Range")
                {
                    _chartStrips.InfoStrips.Remove(info);
                }
            }
            if (_trainings.Count == 1)
            {
                if (_chartStyle == ChartStyleEnum.csLines)
                {
                    if (_useTime)
                    {
                        foreach (TrainingCoolDown tcd in _trainings[0].CoolDown)
                        {
                            InfoStrip info = new InfoStrip();
                            info.StartX = tcd.Start;
                            info.EndX = tcd.End;
                            // The strip's top is the Y axis maximum read now, so this must run
                            // after rerangeAxis; later range changes need another call.
                            info.StartY = (_yAxis as NumericYAxis).MaximumValue;
                            info.EndY = 0;
                            info.Usage = "CD";
                            info.Label = (string)Resources["CoolDownLabel"];
                            info.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(70, 0, 0, 255));

                            info.StripTemplate = (DataTemplate)Resources["HorizontalInfoStripTemplate"];
                            _chartStrips.InfoStrips.Add(info);
                        }
                    }

                    foreach (AreaData ad in _trainings[0].getRangeAreas())
                    {
                        InfoStrip info = new InfoStrip();
                        // Area bounds come from the time or distance coordinates of the AreaData,
                        // matching the current x axis.
                        info.StartX = _useTime ? ad.StartX : ad.StartDistX;
                        info.EndX = _useTime ? ad.EndX : ad.EndDistX;
                        info.StartY = (_yAxis as NumericYAxis).MaximumValue;
                        info.EndY = 0;
                        info.Usage = "Range";
                        info.Label = ad.Usage;
                        // RangeType 2 is filled translucent red and 3 translucent violet; any
                        // other type leaves Fill unset.
                        switch (ad.RangeType)
                        {
                            case 2:
                                info.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(70, 255, 0, 0));
                                break;
                            case 3:
                                info.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(70, 127, 0, 255));
                                break;
                        }
                        info.StripTemplate = (DataTemplate)Resources["HorizontalInfoStripTemplate"];
                        _chartStrips.InfoStrips.Add(info);
                    }

                    if (_showRPMArea)
                    {
                        foreach (AreaData ad in _trainings[0].getRPMAreas())
                        {
                            InfoStrip info = new InfoStrip();
                            info.StartX = _useTime ? ad.StartX : ad.StartDistX;
                            info.EndX = _useTime ? ad.EndX : ad.EndDistX;
                            // RPM and pulse areas take their own Y bounds from the AreaData rather
                            // than the full chart height.
                            info.StartY = ad.StartY;
                            info.EndY = ad.EndY;
                            info.Usage = "RPM";
                            info.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(70, 0, 0, 200));

                            info.StripTemplate = (DataTemplate)Resources["HorizontalInfoStripTemplate"];
                            _chartStrips.InfoStrips.Add(info);
                        }
                    }
                    if (_showPulseArea)
                    {
                        foreach (AreaData ad in _trainings[0].getPulseAreas())
                        {
                            InfoStrip info = new InfoStrip();
                            info.StartX = _useTime ? ad.StartX : ad.StartDistX;
                            info.EndX = _useTime ? ad.EndX : ad.EndDistX;
                            info.StartY = ad.StartY;
                            info.EndY = ad.EndY;
                            info.Usage = "Pulse";
                            info.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(70, 200, 0, 0));

                            info.StripTemplate = (DataTemplate)Resources["HorizontalInfoStripTemplate"];
                            _chartStrips.InfoStrips.Add(info);
                        }
                    }
                }
            }
        }


    }
}
