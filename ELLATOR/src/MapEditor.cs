/*
 * Provides a WPF map editor control in which lines, route networks, signs and points are loaded,
 * edited on a map and turned into saved courses, with a height profile chart below the map.
 * btLoadFile_Click fills map.GeoObjectList from a stored course or an imported file, and can build
 * a frame-to-distance mapping for a video from track timestamps. btCreateCourse_Click rasterizes,
 * corrects and smooths the first suitable visible object and saves it as a course. Edits and
 * selection changes only set _heightProfileNeedUpdate; a long-running task polls that flag and
 * builds chart data under _newChartDataMutex, and the UI handler copies it into the bound series
 * and rescales the axes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WMGeo;
using PELLERIX.Chart;
using PELLERIX.Common;
using PELLERIX.Controls;
using PELLERIX.Maps;
using AvMinMax = PELLERIX.CommonPCL.AvMinMax;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO
{
    public partial class MapEditor : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// One sample of the height profile, which the series read by property name through XMember
        /// and YMember. Distance is in kilometres from the line start, Height in metres,
        /// Inclination in percent and Speed in km/h, as filled in by executeHeightProfileThread.
        /// </summary>
        public class ChartDataPoint
        {
            public double Distance { get; set; }
            public double Height { get; set; }
            public double Inclination { get; set; }
            public double Speed { get; set; }
        }

        /// <summary>
        /// A highlighted distance interval on the chart, built by the worker from one line range.
        /// Start and End use the same kilometre scale as ChartDataPoint.Distance. Color must be a
        /// SolidColorBrush, because updateHeightProfile reads its Color.
        /// </summary>
        private class RangeStrip
        {
            public double Start { get; set; }
            public double End { get; set; }

            public string Name { get; set; }

            public System.Windows.Media.Brush Color { get; set; }
        }

        /// <summary>
        /// Raised by the worker through Helper.callDelegate once new chart data is ready; the
        /// constructor attaches updateHeightProfile to it.
        /// </summary>
        private event EventHandler onUpdateHeightProfile;

        /// <summary>
        /// The polling task started in the constructor; it runs executeHeightProfileThread until
        /// _heightProfileThreadAbort is set.
        /// </summary>
        private Task _heightProfileThread;
        /// <summary>
        /// Request flag for a new profile. UI code sets it whenever the line, the selection or the
        /// smoothing changes, and the worker clears it when it starts a pass, so several requests
        /// between two 100 ms polls lead to a single recomputation.
        /// </summary>
        private bool _heightProfileNeedUpdate;
        /// <summary>
        /// Static, so one flag is shared by every MapEditor instance: setting it in appClosed ends
        /// the polling loop of all of them.
        /// </summary>
        private static bool _heightProfileThreadAbort;

        /// <summary>
        /// The object the worker builds the profile from. It is written on the UI thread in
        /// map_SelectedObjectChanged and read by the worker, which resolves a route network to its
        /// SelectedSegment.
        /// </summary>
        private GeoObject SelectedObjectForProfile;

        private Axis _xAxis = new Axis();
        private Axis _yHeightAxis = new Axis();
        private Axis _yInclineAxis = new Axis();
        private Axis _ySpeedAxis = new Axis();

        /// <summary>
        /// The list the three chart series are bound to; only updateHeightProfile refills it, from
        /// the worker's _newChartData.
        /// </summary>
        private System.Collections.Generic.List<ChartDataPoint> _chartData = new System.Collections.Generic.List<ChartDataPoint>();
        private PELLERIX.Chart.LineSeries _HeightSeries;
        private PELLERIX.Chart.LineSeries _InclineSeries;
        private PELLERIX.Chart.LineSeries _SpeedSeries;

        /// <summary>
        /// Strip series currently added to gChart; updateHeightProfile removes all of them before
        /// adding new ones, so strips never pile up across profiles.
        /// </summary>
        private List<Strip> strips = new List<Strip>();
        private List<RangeStrip> _rangeStrips = new List<RangeStrip>();
        /// <summary>
        /// Vertical marker at the first click of a range drawn on the chart; it is visible only
        /// between the first and the second click in _HeightSeries_MouseLeftButtonUp.
        /// </summary>
        private PELLERIX.Chart.PositionMarker _RangeStartPosition;

        /// <summary>
        /// Re-entrancy guard for the mouse-action toggles. While it is true, the Checked and
        /// Unchecked handlers return at once, so their own IsChecked writes, and those in
        /// map_MouseActionChanged, don't recurse.
        /// </summary>
        private bool internToggle = false;

        /// <summary>
        /// Source of the loaded data: fromCourse keeps the stored course so btCreateCourse_Click
        /// can prefill directory, comments, video and country; fromExternal keeps the imported
        /// file. Both are reset on every load and on a failed load.
        /// </summary>
        private GARVATRO.CourseManager.Course fromCourse = null;
        private GARVATRO.CourseManager.ImportFileContent fromExternal = null;
        private string selectedVideo = "";
        /// <summary>
        /// When true, export keeps the existing heights: rasterize is told so, and missing heights
        /// are not fetched. It is set for imported data and by the treadmill height function, and
        /// cleared for new courses and by a height reset.
        /// </summary>
        private bool dontChangeHeight = false;
        /// <summary>
        /// Smoothing window for heightSmoothing, taken from slSmooth rounded to a whole number.
        /// </summary>
        private double filterWidth = 40.0;
        private bool smoothing = true;

        /// <summary>
        /// Video mapping attached to the saved course; it is either taken from the import dialog or
        /// built from the first track's timestamps in btLoadFile_Click.
        /// </summary>
        private GARVATRO.RLV.RLVCourse rlv = null;

        /// <summary>
        /// Guards the _new* buffers below, which the worker writes and updateHeightProfile reads on
        /// the UI thread.
        /// </summary>
        private Mutex _newChartDataMutex = new Mutex();
        private List<ChartDataPoint> _newChartData = new List<ChartDataPoint>();
        private List<RangeStrip> _newRangeStrips = new List<RangeStrip>();
        /// <summary>
        /// Running average, minimum and maximum of height, grade and speed over the last computed
        /// profile; updateHeightProfile scales the axes from them.
        /// </summary>
        private AvMinMax _newAvHeight = new AvMinMax();
        private AvMinMax _newAvPitch = new AvMinMax();
        private AvMinMax _newAvSpeed = new AvMinMax();

        /// <summary>
        /// Re-entrancy guard for the three side panel toggles, used in the same way as
        /// internToggle.
        /// </summary>
        private bool internToolToggle = false;

        /// <summary>
        /// Leg range markers on the chart, kept so they can be removed before the next set is
        /// drawn.
        /// </summary>
        private List<RangeMarker> _legMarker = new List<RangeMarker>();
        /// <summary>
        /// Total profile length in kilometres, summed by the worker; updateHeightProfile pads it
        /// and stores the result in currentPathLen.
        /// </summary>
        private double newLen = 0;
        private double currentPathLen = 0;
        /// <summary>
        /// How many times the chart is zoomed in on the x axis; it stays at 1 or above, and the
        /// visible width is currentPathLen / zoomFactor.
        /// </summary>
        private double zoomFactor = 1.0;
        /// <summary>
        /// Last x value in kilometres reported under the mouse by the height series, and -1 until
        /// the mouse has moved over the chart. Clicks on the chart use it to find the line segment.
        /// </summary>
        private double graphXValue = -1;
        /// <summary>
        /// Nested dispatcher frame that keeps the UI pumping during a video copy; copyFinished ends
        /// it.
        /// </summary>
        private DispatcherFrame copyFrame = null;
        /// <summary>
        /// The range being defined by clicks on the chart; it is non-null only while one of the
        /// add-range graph toggles is checked.
        /// </summary>
        private LineRange graphLineRange = null;

        /// <summary>
        /// Static map settings are set before InitializeComponent creates the map control from the
        /// markup. The axes are configured here but only attached to the chart in MapEditor_Loaded.
        /// </summary>
        public MapEditor()
        {
            RestServices.Backend = RestServiceBackend.Bing;
            Map.BingMapsKey = "YOUR_BING_MAPS_KEY";
            Map.AddThunderforest = true;
            InitializeComponent();

            map.UseSession = true;

            // The x axis shows distance in kilometres; updateXAxis later sets its Maximum and
            // Interval from the scroll position and the zoom.
            _xAxis.Orientation = Axis.OrientationEnum.Bottom;
            _xAxis.Minimum = 0;
            _xAxis.ValueStringFormat = "F1";
            _xAxis.ShowGrid = false;
            _xAxis.GridBrush = Brushes.White;
            _xAxis.GridThickness = 1;
            _xAxis.ShowMinorLines = true;
            _xAxis.MinorLineCount = 4;
            _xAxis.MainStrokesBrush = Brushes.White;
            _xAxis.MinorStrokesBrush = Brushes.LightGray;

            // SetResourceReference makes the label colour follow the LightTextBrush resource if
            // that resource changes at run time.
            _xAxis.SetResourceReference(Control.ForegroundProperty, "LightTextBrush");

            // The height axis starts at 0 to 3000 m with 500 m ticks; updateHeightProfile replaces
            // these limits for each profile.
            _yHeightAxis.Orientation = Axis.OrientationEnum.Left;
            _yHeightAxis.Minimum = 0;
            _yHeightAxis.Maximum = 3000;
            _yHeightAxis.Interval = 500;
            _yHeightAxis.ShowGrid = false;
            _yHeightAxis.GridBrush = Brushes.White;
            _yHeightAxis.GridThickness = 1;
            _yHeightAxis.ShowMinorLines = true;
            _yHeightAxis.MinorLineCount = 4;
            _yHeightAxis.MainStrokesBrush = Brushes.White;
            _yHeightAxis.MinorStrokesBrush = Brushes.LightGray;
            _yHeightAxis.Visibility = Visibility.Visible;
            _yHeightAxis.Caption = (string)App.Current.Resources["Axis_Height"];

            _yHeightAxis.SetResourceReference(Control.ForegroundProperty, "LightTextBrush");

            // The grade axis sits on the right and is in percent; its limits are recomputed for
            // each profile.
            _yInclineAxis.Orientation = Axis.OrientationEnum.Right;
            _yInclineAxis.Minimum = -50;
            _yInclineAxis.Maximum = 50;
            _yInclineAxis.Interval = 5;
            _yInclineAxis.ShowGrid = false;
            _yInclineAxis.GridBrush = Brushes.White;
            _yInclineAxis.GridThickness = 1;
            _yInclineAxis.ShowMinorLines = true;
            _yInclineAxis.MinorLineCount = 4;
            _yInclineAxis.MainStrokesBrush = Brushes.White;
            _yInclineAxis.MinorStrokesBrush = Brushes.LightGray;
            _yInclineAxis.Visibility = Visibility.Visible;
            _yInclineAxis.Caption = (string)App.Current.Resources["Axis_Grade"];

            _yInclineAxis.SetResourceReference(Control.ForegroundProperty, "GradeAxisBrush");

            // The speed axis in km/h also sits on the right and stays collapsed until a profile
            // carries speed values.
            _ySpeedAxis.Orientation = Axis.OrientationEnum.Right;
            _ySpeedAxis.Minimum = 0;
            _ySpeedAxis.Maximum = 100;
            _ySpeedAxis.Interval = 10;
            _ySpeedAxis.ShowGrid = false;
            _ySpeedAxis.GridBrush = Brushes.White;
            _ySpeedAxis.GridThickness = 1;
            _ySpeedAxis.ShowMinorLines = true;
            _ySpeedAxis.MinorLineCount = 4;
            _ySpeedAxis.MainStrokesBrush = Brushes.White;
            _ySpeedAxis.MinorStrokesBrush = Brushes.LightGray;
            _ySpeedAxis.Visibility = Visibility.Collapsed;
            _ySpeedAxis.Caption = (string)App.Current.Resources["Axis_Speed"];

            _ySpeedAxis.SetResourceReference(Control.ForegroundProperty, "SpeedAxisBrush");

            // The search runs on the query text with surrounding spaces removed.
            search.SearchCommand = new RelayCommand(param =>
            {
                map.SearchLocations(search.QueryText.Trim());
            });
            search.TakeObject += search_TakeObject;
            search.ObjectForRoute += search_ObjectForRoute;

            objList.DeleteObject += objList_DeleteObject;
            routing.EndRouting += routing_EndRouting;
            this.Loaded += new RoutedEventHandler(MapEditor_Loaded);
            map.SelectedObjectChanged += map_SelectedObjectChanged;
            // Moving the selected object is handled like a new selection, so the profile is
            // recomputed and the button states are set again.
            map.SelectedObjectGeoChanged += map_SelectedObjectChanged;
            map.RoutePointAdded += map_RoutePointAdded;
            map.HeightDataLoaded += Map_HeightDataLoaded;

            // Elevation lookups used by resetHeightData and by the export's height correction go
            // through this elevation source.
            map.Elevation = new BingElevation();

            map.Caching = new DBMapCaching();

            // Delete is intercepted in the preview phase; see Map_PreviewKeyDown and Map_KeyUp.
            map.PreviewKeyDown += Map_PreviewKeyDown;
            map.PreviewKeyUp += Map_KeyUp;

            // The worker starts after the event wiring and polls _heightProfileNeedUpdate for the
            // life of the control. LongRunning asks the scheduler for a dedicated thread, since
            // the loop sleeps between polls instead of returning.
            onUpdateHeightProfile += updateHeightProfile;
            _heightProfileThread = Task.Factory.StartNew(executeHeightProfileThread, TaskCreationOptions.LongRunning);

            // Marker image placed on the map at the position hovered in the profile chart; it
            // stays hidden until a line is selected.
            ImagePointObject marker = new ImagePointObject();
            marker.Image = new Image();
            marker.Image.Source = new BitmapImage(new Uri("/GARVATRORes;component/MapEditor/res/marker.png", UriKind.Relative));
            marker.Image.Width = 32;
            marker.ImageSize = new System.Windows.Size(32, 32);
            marker.Visible = false;
            map.PositionMarker = marker;
        }

        /// <summary>
        /// Runs when height data has arrived after btHeightData_Click; it hides the waiting overlay
        /// and requests a profile built from the new heights.
        /// </summary>
        private void Map_HeightDataLoaded(object sender, EventArgs e)
        {
            GARVATROModel.Instance.ShowWaiting(false);

            _heightProfileNeedUpdate = true;
        }

        /// <summary>
        /// Switches the side panel to the object list when routing ends.
        /// </summary>
        private void routing_EndRouting(object sender, EventArgs e)
        {
            tbObjList.IsChecked = true;
        }

        /// <summary>
        /// Adding a route point on the map switches the side panel to routing.
        /// </summary>
        private void map_RoutePointAdded(object sender, EventArgs e)
        {
            tbRouting.IsChecked = true;
        }

        /// <summary>
        /// Deletes only when something is selected, then refreshes the list so the removed object
        /// disappears from it.
        /// </summary>
        private void objList_DeleteObject(object sender, EventArgs e)
        {
            if (map.SelectedObject != null)
            {
                map.DeleteObject();
                objList.Refresh();
            }
        }

        /// <summary>
        /// Unhooks the previous route network's SelectedSegmentChanged before the selection moves,
        /// so a network that is no longer selected can't trigger profile recomputation.
        /// </summary>
        private void map_SelectedObjectChanged(object sender, EventArgs e)
        {
            if (SelectedObjectForProfile is RouteNetwork)
                (SelectedObjectForProfile as RouteNetwork).SelectedSegmentChanged -= MainWindow_SelectedSegmentChanged;
            GeoObject geoObject = map.SelectedObject;
            SelectedObjectForProfile = geoObject;
            if (geoObject != null)
            {
                // Lines and route networks get the profile, the position marker and the line
                // tools. A network is also watched, so choosing another of its segments recomputes
                // the profile.
                if (geoObject is LineObject)
                {
                    showProfile(true);
                    map.PositionMarker.Visible = true;

                    _heightProfileNeedUpdate = true;
                    enableLineFunctions(true);
                }
                else if (map.SelectedObject is RouteNetwork)
                {
                    showProfile(true);
                    map.PositionMarker.Visible = true;

                    _heightProfileNeedUpdate = true;
                    (map.SelectedObject as RouteNetwork).SelectedSegmentChanged += MainWindow_SelectedSegmentChanged;
                    enableLineFunctions(true);

                }
                else if (map.SelectedObject is SignObject)
                {
                    showProfile(false);
                    map.PositionMarker.Visible = false;
                    enableLineFunctions(false);
                    // The sign's fill is mapped back to the colour combo box in the index order
                    // used by CbSignColor_SelectionChanged. A non-solid brush, or a fill outside
                    // those seven colours, leaves the combo box as it was.
                    SignObject sign = map.SelectedObject as SignObject;
                    if (sign.Fill is SolidColorBrush)
                    {
                        SolidColorBrush b = sign.Fill as SolidColorBrush;
                        if (b.Color == Colors.Yellow)
                        {
                            cbSignColor.SelectedIndex = 0;
                        }
                        else if (b.Color == Colors.Red)
                        {
                            cbSignColor.SelectedIndex = 1;
                        }
                        else if (b.Color == Colors.Blue)
                        {
                            cbSignColor.SelectedIndex = 2;
                        }
                        else if (b.Color == Colors.Green)
                        {
                            cbSignColor.SelectedIndex = 3;
                        }
                        else if (b.Color == Colors.White)
                        {
                            cbSignColor.SelectedIndex = 4;
                        }
                        else if (b.Color == Colors.Black)
                        {
                            cbSignColor.SelectedIndex = 5;
                        }
                        else if (b.Color == Colors.Orange)
                        {
                            cbSignColor.SelectedIndex = 6;
                        }
                    }
                }
                else
                {
                    // Any other object type hides the profile, the marker and the line tools.
                    showProfile(false);
                    map.PositionMarker.Visible = false;
                    enableLineFunctions(false);
                }
            }
            else
            {
                // With nothing selected the profile area is collapsed as well.
                showProfile(false);
                map.PositionMarker.Visible = false;
                enableLineFunctions(false);
            }
        }

        private void MainWindow_SelectedSegmentChanged(object sender, EventArgs e)
        {
            _heightProfileNeedUpdate = true;
        }

        /// <summary>
        /// Enables or disables the line editing tools together; reversing is allowed only when the
        /// selection is a plain LineObject, not a route network.
        /// </summary>
        private void enableLineFunctions(bool enable)
        {
            btAddBeginning.IsEnabled = enable;
            btDeletePoint.IsEnabled = enable;
            btAddBetween.IsEnabled = enable;
            btAddEnd.IsEnabled = enable;
            btReverseLine.IsEnabled = enable && map.SelectedObject is LineObject;
            btSplitLine.IsEnabled = enable;
            btAddTunnel.IsEnabled = enable;
            btAddSprint.IsEnabled = enable;
            btAddHill.IsEnabled = enable;
            btDeleteRange.IsEnabled = enable;
        }

        /// <summary>
        /// When shown, the map gets 65 % and the profile 35 % of the height, with at least 100
        /// pixels for the profile. When hidden, the profile row shrinks to zero and the splitter
        /// disappears.
        /// </summary>
        private void showProfile(bool show)
        {
            if (show)
            {
                gridMapProfile.RowDefinitions[0].Height = new GridLength(0.65, GridUnitType.Star);
                gridMapProfile.RowDefinitions[1].Height = new GridLength(0.35, GridUnitType.Star);
                gridMapProfile.RowDefinitions[1].MinHeight = 100;
                gridProfile.Visibility = Visibility.Visible;
                splitterMapProfile.Visibility = Visibility.Visible;
            }
            else
            {
                gridMapProfile.RowDefinitions[0].Height = new GridLength(1.0, GridUnitType.Star);
                gridMapProfile.RowDefinitions[1].Height = new GridLength(0.0, GridUnitType.Star);
                gridMapProfile.RowDefinitions[1].MinHeight = 0;
                gridProfile.Visibility = Visibility.Collapsed;
                splitterMapProfile.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// True when the map holds no objects; initView uses it to open the load dialog on an empty
        /// editor.
        /// </summary>
        public bool IsMapEditorEmpty
        {
            get
            {
                if (map.GeoObjectList.Count == 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Axes and series are attached once the chart exists, and the buttons are set from any
        /// selection that already exists. Loaded can run more than once in WPF, so initChart may
        /// then see a height axis minimum already set by updateHeightProfile.
        /// </summary>
        private void MapEditor_Loaded(object sender, RoutedEventArgs e)
        {
            gChart.Axes.Add(_xAxis);
            gChart.Axes.Add(_yHeightAxis);
            gChart.Axes.Add(_yInclineAxis);
            gChart.Axes.Add(_ySpeedAxis);

            initChart();

            if (map.SelectedObject == null)
            {
                showProfile(false);
                enableLineFunctions(false);
            }
            else if (map.SelectedObject is LineObject)
            {
                showProfile(true);
                enableLineFunctions(true);
            }
            else if (map.SelectedObject is RouteNetwork)
            {
                // A network shows the profile only while one of its segments is selected as a
                // line.
                if ((map.SelectedObject as RouteNetwork).SelectedSegment is LineObject)
                {
                    showProfile(true);
                    enableLineFunctions(true);
                }
                else
                {
                    showProfile(false);
                    enableLineFunctions(false);
                }
            }
            else
            {
                showProfile(false);
                enableLineFunctions(false);
            }
        }

        /// <summary>
        /// Opens the load dialog through btLoadFile_Click when the editor is empty; the null sender
        /// and arguments are never read by that handler.
        /// </summary>
        public void initView()
        {
            if (IsMapEditorEmpty)
            {
                btLoadFile_Click(null, null);
            }
        }

        /// <summary>
        /// Rebuilds every chart series from scratch: the filled height series, the range start
        /// marker, the grade line and the hidden speed line. All of them are bound to _chartData.
        /// </summary>
        private void initChart()
        {
            gChart.Series.Clear();

            _HeightSeries = new PELLERIX.Chart.LineSeries();
            _HeightSeries.Data = _chartData;
            _HeightSeries.XMember = "Distance";
            _HeightSeries.YMember = "Height";
            _HeightSeries.XAxis = _xAxis;
            _HeightSeries.YAxis = _yHeightAxis;
            _HeightSeries.LineBrush = Brushes.Black;
            _HeightSeries.LineThickness = 0;
            _HeightSeries.FillArea = true;

            // The fill stops are placed at heights 0, 750, 850, 1800 and 2400 expressed as
            // fractions of 2400. For example 750 / 2400 = 0.3125 and 850 / 2400 ≈ 0.354166, giving
            // green up to 750, a brown band from 850 to 1800, and white at the top.
            LinearGradientBrush b = new LinearGradientBrush();
            // With a negative axis minimum the scale is shifted by its magnitude and a blue stop
            // is added at 0. For example, a minimum of -100 gives a range of 2500 and green from
            // 100 / 2500 = 0.04 to 850 / 2500 = 0.34.
            if (_yHeightAxis.Minimum < 0)
            {
                double tmp = Math.Abs(_yHeightAxis.Minimum);
                double tmp2 = 2400 + tmp;
                b.GradientStops.Add(new GradientStop(Color.FromArgb(150, 0, 0, 255), 0));
                b.GradientStops.Add(new GradientStop(Colors.Green, (0 + tmp) / tmp2));
                b.GradientStops.Add(new GradientStop(Colors.Green, (750 + tmp) / tmp2));
                b.GradientStops.Add(new GradientStop(Color.FromArgb(255, 108, 40, 43), (850 + tmp) / tmp2));
                b.GradientStops.Add(new GradientStop(Color.FromArgb(255, 108, 40, 43), (1800 + tmp) / tmp2));
                b.GradientStops.Add(new GradientStop(Colors.White, 1));
            }
            else
            {
                b.GradientStops.Add(new GradientStop(Colors.Green, 0));
                b.GradientStops.Add(new GradientStop(Colors.Green, 750 / 2400.0));
                b.GradientStops.Add(new GradientStop(Color.FromArgb(255, 108, 40, 43), 0.354166));
                b.GradientStops.Add(new GradientStop(Color.FromArgb(255, 108, 40, 43), 1800 / 2400.0));
                b.GradientStops.Add(new GradientStop(Colors.White, 1));
            }
            b.Freeze();

            _HeightSeries.FillBrush = b;

            // The same stops, lightened, form the PassedFillBrush; the top stop is light grey
            // instead of white.
            b = new LinearGradientBrush();
            if (_yHeightAxis.Minimum < 0)
            {
                double tmp = Math.Abs(_yHeightAxis.Minimum);
                double tmp2 = 2400 + tmp;
                b.GradientStops.Add(new GradientStop(Infragistics.ColorUtil.GetLightened(Color.FromArgb(150, 0, 0, 255), 0.1), 0));
                b.GradientStops.Add(new GradientStop(Infragistics.ColorUtil.GetLightened(Colors.Green, 0.1), (0 + tmp) / tmp2));
                b.GradientStops.Add(new GradientStop(Infragistics.ColorUtil.GetLightened(Colors.Green, 0.1), (750 + tmp) / tmp2));
                b.GradientStops.Add(new GradientStop(Infragistics.ColorUtil.GetLightened(Color.FromArgb(255, 108, 40, 43), 0.1), (850 + tmp) / tmp2));
                b.GradientStops.Add(new GradientStop(Infragistics.ColorUtil.GetLightened(Color.FromArgb(255, 108, 40, 43), 0.1), (1800 + tmp) / tmp2));
                b.GradientStops.Add(new GradientStop(Color.FromArgb(255, 235, 235, 235), 1));
            }
            else
            {
                b.GradientStops.Add(new GradientStop(Infragistics.ColorUtil.GetLightened(Colors.Green, 0.1), 0));
                b.GradientStops.Add(new GradientStop(Infragistics.ColorUtil.GetLightened(Colors.Green, 0.1), 750 / 2400.0));
                b.GradientStops.Add(new GradientStop(Infragistics.ColorUtil.GetLightened(Color.FromArgb(255, 108, 40, 43), 0.1), 0.354166));
                b.GradientStops.Add(new GradientStop(Infragistics.ColorUtil.GetLightened(Color.FromArgb(255, 108, 40, 43), 0.1), 1800 / 2400.0));
                b.GradientStops.Add(new GradientStop(Color.FromArgb(255, 235, 235, 235), 1));
            }
            b.Freeze();

            _HeightSeries.PassedFillBrush = b;

            gChart.Series.Add(_HeightSeries);

            // Mouse movement over the height series drives the map marker. The click handler is
            // removed before it is added, because this method can run again on a later Loaded and
            // would otherwise attach it twice.
            _HeightSeries.MousePosition += _HeightSeries_MousePosition;
            gChart.MouseLeftButtonUp -= _HeightSeries_MouseLeftButtonUp;
            gChart.MouseLeftButtonUp += _HeightSeries_MouseLeftButtonUp;

            // The range start marker uses the height series' axes and stays collapsed until the
            // first point of a graph range is chosen.
            _RangeStartPosition = new PELLERIX.Chart.PositionMarker();
            _RangeStartPosition.XAxis = _xAxis;
            _RangeStartPosition.YAxis = _yHeightAxis;
            _RangeStartPosition.Orientation = Orientation.Vertical;
            _RangeStartPosition.Visibility = Visibility.Collapsed;
            gChart.Series.Add(_RangeStartPosition);

            _InclineSeries = new PELLERIX.Chart.LineSeries();
            _InclineSeries.Data = _chartData;
            _InclineSeries.XMember = "Distance";
            _InclineSeries.YMember = "Inclination";
            _InclineSeries.XAxis = _xAxis;
            _InclineSeries.YAxis = _yInclineAxis;
            _InclineSeries.LineBrush = Brushes.Magenta;
            _InclineSeries.LineThickness = 2;
            _InclineSeries.FillArea = false;
            gChart.Series.Add(_InclineSeries);

            _InclineSeries.Visibility = Visibility.Visible;

            _SpeedSeries = new PELLERIX.Chart.LineSeries();
            _SpeedSeries.Data = _chartData;
            _SpeedSeries.XMember = "Distance";
            _SpeedSeries.YMember = "Speed";
            _SpeedSeries.XAxis = _xAxis;
            _SpeedSeries.YAxis = _ySpeedAxis;
            _SpeedSeries.LineBrush = Brushes.Orange;
            _SpeedSeries.LineThickness = 2;
            _SpeedSeries.FillArea = false;
            gChart.Series.Add(_SpeedSeries);

            // Speed stays hidden until updateHeightProfile finds speed values.
            _SpeedSeries.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Maps a chart x value in kilometres to a position on the selected line and moves the map
        /// marker there. It also stores x in graphXValue for the click handler.
        /// </summary>
        private void _HeightSeries_MousePosition(object sender, double x, double y)
        {
            graphXValue = x;
            GeoObject geoObject = map.SelectedObject;
            LineObject line = null;
            if (geoObject != null && geoObject is LineObject)
            {
                line = geoObject as LineObject;
            }
            else if (geoObject != null && geoObject is RouteNetwork && (geoObject as RouteNetwork).SelectedSegment != null)
            {
                line = (geoObject as RouteNetwork).SelectedSegment as LineObject;
            }

            // Walks the segments, summing their UTM lengths in kilometres, until it reaches the
            // segment whose span [lastLen, val] contains x. For example, segments of 500 m and 300
            // m with x = 0.6 give lastLen 0.5 and val 0.8 for the second segment.
            if (line != null)
            {
                double lastLen = 0;

                // ok we must found the segment:
                double val = 0;
                double len = 0;
                PointObject p = null;
                PointObject pLast = null;
                bool segmentFound = false;
                for (int i = 1; i < line.PointCount; i++)
                {
                    pLast = line.getPoint(i - 1);
                    p = line.getPoint(i);
                    len = (p.PointUTM2D - pLast.PointUTM2D).getNorm();
                    val = lastLen + len / 1000.0;
                    if (lastLen <= x && val >= x)
                    {
                        segmentFound = true;
                        break;
                    }
                    lastLen = val;
                }
                if (segmentFound)
                {
                    Point2D pos;
                    // A segment shorter than 1 cm takes its end point, so there is no division by
                    // a near-zero length.
                    if (len < 0.01)
                    {
                        pos = p.PointGeo2D;
                    }
                    else
                    {
                        // calc scaling:
                        double a = (x - lastLen) / (len / 1000.0);
                        // The fraction along the segment is clamped to 0..1 and applied to
                        // geographic coordinates. In the example above, a = (0.6 - 0.5) / 0.3 ≈
                        // 0.33, so the marker sits a third of the way from pLast to p.
                        if (a < 0) a = 0;
                        if (a > 1) a = 1;

                        Vector2D v1 = pLast.PointGeo2D.getVector2D();
                        Vector2D v2 = p.PointGeo2D.getVector2D();
                        Vector2D diff = v2 - v1;
                        diff *= a;
                        Vector2D vNew = v1 + diff;
                        pos = vNew.getPoint2D();
                    }
                    map.PositionMarker.Point = new Point3D(pos.X, pos.Y, 0);
                }
            }
        }

        /// <summary>
        /// Turns a selected point search result into a routing waypoint with the same name and
        /// position; other result types are ignored.
        /// </summary>
        private void search_ObjectForRoute(object sender, EventArgs e)
        {
            GeoObject go = map.SelectedSearchResult;
            if (go != null && go is PointObject)
            {
                RouteWayPointObject wp = new RouteWayPointObject();
                wp.Name = go.Name;
                wp.Point = (go as PointObject).Point;
                wp.calculateBoundingBox();
                map.Routing.WayPoints.Add(wp);
            }
        }

        private void search_TakeObject(object sender, EventArgs e)
        {
            map.TakeSearchPoint();
        }

        /// <summary>
        /// Disposes the map and shuts down the REST services, then sets the abort flag. The worker
        /// sees the flag after its current pass or after at most one 100 ms sleep.
        /// </summary>
        public void appClosed()
        {
            map.Dispose();
            RestServices.Shutdown();
            _heightProfileThreadAbort = true;
        }

        /// <summary>
        /// Makes the mouse-action toggles behave as a radio group: the clicked button stays
        /// checked, all others are unchecked, and the map's mouse action follows the checked one.
        /// Choosing the new-point tool clears the map selection first.
        /// </summary>
        private void btMoveMap_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded || internToggle) return;
            if (sender is ToggleButton)
            {
                internToggle = true;
                if (sender == btNewPoint)
                    map.SelectedObject = null;
                // Each write below fires this handler again for that button; internToggle makes
                // those nested calls return at once.
                btMoveMap.IsChecked = (sender == btMoveMap ? true : false);
                btAddBeginning.IsChecked = (sender == btAddBeginning ? true : false);
                btAddEnd.IsChecked = (sender == btAddEnd ? true : false);
                btAddBetween.IsChecked = (sender == btAddBetween ? true : false);
                btNewPoint.IsChecked = (sender == btNewPoint ? true : false);
                btNewSign.IsChecked = (sender == btNewSign ? true : false);

                if (btMoveMap.IsChecked.Value)
                    map.CurrentMouseAction = Map.MouseAction.MoveMap;
                if (btAddBeginning.IsChecked.Value)
                    map.CurrentMouseAction = Map.MouseAction.AddPointAtFront;
                if (btAddEnd.IsChecked.Value)
                    map.CurrentMouseAction = Map.MouseAction.AddPointAtEnd;
                if (btAddBetween.IsChecked.Value)
                    map.CurrentMouseAction = Map.MouseAction.AddPointInBetween;
                if (btNewPoint.IsChecked.Value)
                    map.CurrentMouseAction = Map.MouseAction.AddWayPoint;
                if (btNewSign.IsChecked.Value)
                    map.CurrentMouseAction = Map.MouseAction.AddSign;
                internToggle = false;
            }
        }

        /// <summary>
        /// A checked mode button can't be unchecked by clicking it again, because it is checked
        /// again here, so one mode always stays selected. Unchecks made by btMoveMap_Checked run
        /// under internToggle and are let through.
        /// </summary>
        private void btMoveMap_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded || internToggle) return;
            if (sender is ToggleButton)
            {
                internToggle = true;
                (sender as ToggleButton).IsChecked = true;
                internToggle = false;
            }
        }

        public bool DontChangeHeight
        {
            get { return dontChangeHeight; }
            set { dontChangeHeight = value; }
        }

        /// <summary>
        /// The indices in points of the points that simplifyShape kept (the same boxed objects, in
        /// order). A range counted on the imported points moves its start to the kept point at or
        /// before it and its end to the kept point at or after it.
        /// </summary>
        private static List<int> keptIndices(List<object> points, List<object> kept)
        {
            // Matching is by reference, so it relies on simplifyShape returning the same objects.
            // Each kept object is matched once, in order, and the scan stops once all are matched.
            // For example, points [A, B, C, D, E] with kept [A, C, E] give [0, 2, 4].
            List<int> keptIndex = new List<int>();
            for (int i = 0; i < points.Count && keptIndex.Count < kept.Count; i++)
                if (points[i] == kept[keptIndex.Count]) keptIndex.Add(i);
            return keptIndex;
        }

        /// <summary>
        /// Shows the load dialog and, if it is confirmed, clears the map, routing and search
        /// results. It then loads from the source chosen in the dialog: a stored course, an
        /// imported file, or an empty new course. Imported data keeps its heights with smoothing
        /// off; a new course or a failed load lets export fetch and smooth heights.
        /// </summary>
        private void btLoadFile_Click(object sender, RoutedEventArgs e)
        {
            if (LoadGeoObjects.showControl())
            {
                // Reset before loading, so metadata and video from an earlier load aren't carried
                // into the next export.
                fromCourse = null;
                fromExternal = null;
                this.selectedVideo = "";
                rlv = null;
                map.GeoObjectList.Clear();
                map.Routing.Clear();
                map.SearchResultList.Clear();
                try
                {
                    if (GARVATROModel.Instance.LoadGeoObjectsControl.NewFromCourse)
                    {
                        tbObjList.IsChecked = true;

                        GARVATRO.CourseManager.Course c = GARVATROModel.Instance.LoadGeoObjectsControl.SelectedCourse;
                        // Height profile courses become one LineObject, and route network courses
                        // become a RouteNetwork of LineObject segments; other course types add
                        // nothing to the map.
                        if (c.CourseType == CourseTypes.ctHeightProfile || c.CourseType == CourseTypes.ctHeightProfile2)
                        {
                            if (c == null || c.getNumberOfPoints(0) == 0)
                                return;
                            fromCourse = c;

                            LineObject line = new LineObject();
                            line.Name = c.Name;

                            var startPoint = c.Points[0];
                            // The line takes the UTM zone of the course's first point, which is
                            // also made CoordConvert's current zone before the points are created.
                            CoordConvert.CurrentUTMZone = CoordConvert.GetZoneFromGeo(startPoint.GeoPosition);
                            line.UTMZone = CoordConvert.CurrentUTMZone;

                            LineRange currentRange = null;
                            LineRange currentSpecialRange = null;
                            for (int i = 0; i < c.Points.Count; i++)
                            {
                                var p = c.Points[i];
                                PointObject pm = PointObject.createWaypointGeo(new Point3D(p.GeoPosition.X, p.GeoPosition.Y, p.Height), null, line);
                                if (p.HasDateTime)
                                    pm.Time = p.Timestamp;
                                if (p.HasSpeed)
                                    pm.Speed = p.Speed;
                                line.addPoint(pm);

                                // Tunnel ranges (type 1, blue) are rebuilt from bridge markers. A
                                // left edge opens a range at i, and the next right edge closes it
                                // at i and adds it to the line; a right edge with no open range is
                                // ignored.
                                if (p.BridgeMode == Database.Common.BridgeMode.bridge_edge_left)
                                {
                                    currentRange = new LineRange();
                                    currentRange.Type = 1;
                                    currentRange.MarkerColor = Brushes.Blue;
                                    currentRange.Start = i;
                                }
                                else if (p.BridgeMode == Database.Common.BridgeMode.bridge_edge_right)
                                {
                                    if (currentRange != null)
                                    {
                                        currentRange.End = i;
                                        line.addRange(currentRange);
                                        currentRange = null;
                                    }
                                }

                                // Other ranges come from runs of equal non-zero RangeType. A run
                                // starts at its first point and ends at i - 1 when the type
                                // changes, and a new run can start at that same point. For
                                // example, types 0, 2, 2, 3, 0 give a type 2 range [1, 2] and a
                                // type 3 range [3, 3].
                                if (p.RangeType > 0 && currentSpecialRange == null)
                                {
                                    currentSpecialRange = new LineRange();
                                    currentSpecialRange.Type = p.RangeType;
                                    currentSpecialRange.Start = i;
                                    if (p.RangeType == 2)
                                        currentSpecialRange.MarkerColor = Brushes.Red;
                                    else if (p.RangeType == 3)
                                        currentSpecialRange.MarkerColor = Brushes.Violet;
                                }
                                else if (currentSpecialRange != null && p.RangeType != currentSpecialRange.Type)
                                {
                                    currentSpecialRange.End = i - 1;
                                    line.addRange(currentSpecialRange);
                                    currentSpecialRange = null;
                                    if (p.RangeType > 0)
                                    {
                                        currentSpecialRange = new LineRange();
                                        currentSpecialRange.Type = p.RangeType;
                                        currentSpecialRange.Start = i;
                                        if (p.RangeType == 2)
                                            currentSpecialRange.MarkerColor = Brushes.Red;
                                        else if (p.RangeType == 3)
                                            currentSpecialRange.MarkerColor = Brushes.Violet;
                                    }
                                }
                            }
                            // Course legs are stored in metres and line legs in kilometres, hence
                            // the division by 1000.
                            if (c.HasCourseLegs)
                            {
                                foreach (var l in c.CourseLegs)
                                {
                                    line.Legs.Add(new LineLeg(l.StartDistance / 1000.0, l.TargetDistance / 1000.0, l.Name));
                                }
                            }
                            map.GeoObjectList.Add(line);

                            // Labels marked AsSign become signs with their stored border,
                            // background and text colours; all other labels become constant-size
                            // points.
                            foreach (var l in c.Labels)
                            {
                                if (l.AsSign)
                                {
                                    SignObject so = new SignObject();
                                    so.Name = l.Name;
                                    so.Stroke = new SolidColorBrush(Helper.UInt32ToColor(l.BorderColor));
                                    so.Fill = new SolidColorBrush(Helper.UInt32ToColor(l.BackgroundColor));
                                    so.TextColor = new SolidColorBrush(Helper.UInt32ToColor(l.ForegroundColor));
                                    so.Point = new Point3D(l.Position.X, l.Position.Y, 0);
                                    map.GeoObjectList.Add(so);
                                }
                                else
                                {
                                    PointObject po = new PointObject(PointObject.PointType.PointTypeConstantSize);
                                    po.Name = l.Name;
                                    po.Point = new Point3D(l.Position.X, l.Position.Y, 0);
                                    map.GeoObjectList.Add(po);
                                }
                            }

                            map.zoomTo(line.BoundingBox);
                        }
                        else if (c.CourseType == CourseTypes.ctRouteNetwork)
                        {
                            // Each non-empty segment becomes a LineObject that keeps the segment's
                            // ID and its start and end point IDs, which tie it to the network's
                            // route points. Empty segments are skipped.
                            RouteNetwork route = new RouteNetwork();
                            route.MapParent = map;
                            route.Name = c.Name;
                            route.StartPointID = c.StartPointID;
                            route.EndPointID = c.EndPointID;

                            bool firstSegment = true;
                            Box2D bigBox = new Box2D();
                            foreach (var segment in c.RouteSegments)
                            {
                                if (segment.Points.Count > 0)
                                {
                                    var startPoint = segment.Points[0];
                                    CoordConvert.CurrentUTMZone = CoordConvert.GetZoneFromGeo(new Point2D(segment.Points[0].GeoPosition.X, segment.Points[0].GeoPosition.Y));

                                    LineObject r = new LineObject();
                                    r.UTMZone = CoordConvert.CurrentUTMZone;
                                    r.Name = "";
                                    r.EndPointID = segment.EndID;
                                    r.ID = segment.ID;
                                    r.StartPointID = segment.StartID;

                                    LineRange currentSpecialRange = null;
                                    // Here a special range stays open until the first point whose
                                    // RangeType is 0, and that point becomes its End. For example,
                                    // types 0, 1, 1, 0 give a range [1, 3]. Types 1, 2 and 3 get
                                    // blue, red and violet, as on the other paths.
                                    for (int i = 0; i < segment.Points.Count; i++)
                                    {
                                        var p = segment.Points[i];
                                        PointObject linePoint = PointObject.createWaypointGeo(p.GeoPosition3D, null, r);
                                        r.addPoint(linePoint);
                                        if (currentSpecialRange != null)
                                        {
                                            currentSpecialRange.End = i;
                                            if (p.RangeType == 0)
                                            {
                                                r.addRange(currentSpecialRange);
                                                currentSpecialRange = null;
                                            }
                                        }
                                        else if (p.RangeType > 0)
                                        {
                                            currentSpecialRange = new LineRange();
                                            currentSpecialRange.Start = i;
                                            currentSpecialRange.End = i;
                                            currentSpecialRange.Type = (int)p.RangeType;
                                            switch (p.RangeType)
                                            {
                                                case 1:
                                                    currentSpecialRange.MarkerColor = Brushes.Blue;
                                                    break;
                                                case 2:
                                                    currentSpecialRange.MarkerColor = Brushes.Red;
                                                    break;
                                                case 3:
                                                    currentSpecialRange.MarkerColor = Brushes.Violet;
                                                    break;
                                            }
                                        }
                                    }

                                    route.RouteSegments.Add(r);
                                    // bigBox starts as the first segment's bounding box and grows
                                    // with every later one, so the zoom covers the whole network.
                                    if (firstSegment)
                                    {
                                        bigBox = r.BoundingBox;
                                        firstSegment = false;
                                    }
                                    else
                                    {
                                        bigBox.expand(r.BoundingBox);
                                    }
                                }
                            }
                            // Route points are derived once, after all segments have been added.
                            route.GenerateRoutePointsFromSegments();
                            map.GeoObjectList.Add(route);
                            foreach (var l in c.Labels)
                            {
                                if (l.AsSign)
                                {
                                    SignObject so = new SignObject();
                                    so.Name = l.Name;
                                    so.Stroke = new SolidColorBrush(Helper.UInt32ToColor(l.BorderColor));
                                    so.Fill = new SolidColorBrush(Helper.UInt32ToColor(l.BackgroundColor));
                                    so.TextColor = new SolidColorBrush(Helper.UInt32ToColor(l.ForegroundColor));
                                    so.Point = new Point3D(l.Position.X, l.Position.Y, 0);
                                    map.GeoObjectList.Add(so);
                                }
                                else
                                {
                                    PointObject po = new PointObject(PointObject.PointType.PointTypeConstantSize);
                                    po.Name = l.Name;
                                    po.Point = new Point3D(l.Position.X, l.Position.Y, 0);
                                    map.GeoObjectList.Add(po);
                                }
                            }

                            map.zoomTo(bigBox);
                        }

                        // Stored courses keep their heights: export won't fetch new ones, and
                        // smoothing is switched off.
                        dontChangeHeight = true;
                        cbSmoothing.IsChecked = false;
                    }
                    else if (GARVATROModel.Instance.LoadGeoObjectsControl.NewFromExternal)
                    {
                        tbObjList.IsChecked = true;

                        GARVATRO.CourseManager.ImportFileContent f = GARVATROModel.Instance.LoadGeoObjectsControl.SelectedFileContent;
                        // An import with neither tracks nor networks loads nothing, even if it has
                        // POIs.
                        if (f == null || (f.Tracks.Count == 0 && f.Networks.Count == 0))
                            return;
                        fromExternal = f;
                        rlv = GARVATROModel.Instance.LoadGeoObjectsControl.SelectedRLVCourse;
                        string videoFile = GARVATROModel.Instance.LoadGeoObjectsControl.SelectedVideo;
                        videoFile = videoFile == null ? "" : videoFile;
                        selectedVideo = videoFile;
                        // With both a video and an RLV course from the dialog, only the video's
                        // file name, without its directory, is stored in the course.
                        if (rlv != null && videoFile != "")
                        {
                            FileInfo fi = new FileInfo(videoFile);
                            rlv.VideoFileName = fi.Name;
                        }
                        else if (rlv == null && videoFile != "" && f.Tracks.Count > 0 && f.Tracks[0].HasTimeData)
                        {
                            // Without an RLV course, a video plus timestamps on the first track
                            // let a frame-to-distance mapping be built from that track. The first
                            // point's time is read with .Value, so that point must carry a time.
                            double FPS = GARVATROModel.Instance.LoadGeoObjectsControl.VideoFPS;
                            double MinSpeed = 1.0;

                            GARVATRO.CourseManager.ImportTrack t = f.Tracks[0];

                            // UTM-Zone muss erst gesetzt werden, damit Speed und andere Berechnungen funktionieren
                            CoordConvert.CurrentUTMZone = CoordConvert.GetZoneFromGeo(new Point2D(t.Points[0].Coord.X, t.Points[0].Coord.Y));

                            bool hasHeight = t.HasHeightData;
                            bool hasTime = t.HasTimeData;
                            DateTime startTime = t.Points[0].Time.Value;
                            int utmZone = CoordConvert.GetZoneFromGeo(t.Points[0].Coord);

                            // simplifyShape takes a List<object> and reads the property named
                            // Coord, so the track points are put into such a list.
                            List<object> filteredPoints = new List<object>();
                            foreach (GARVATRO.CourseManager.ImportTrackPoint it in t.Points)
                            {
                                filteredPoints.Add(it);
                            }
                            List<object> simplifiedPoints = (List<object>)WMGeo.WMGeo.simplifyShape(filteredPoints, "Coord", 0.5, 20, true);
                            // Rasterizing changes the simplified list itself, and the empty index
                            // list means no range positions are tracked here.
                            WMGeo.WMGeo.rasterize(simplifiedPoints, "Coord", 40, true, new List<int>());

                            // The track's points are replaced by the simplified and rasterized
                            // ones, so the track loop further down works on them.
                            t.Points.Clear();

                            // der Rasterizer hat ja echte Rasterpunkte hinzugefügt. Denen fehlt der Zeitstempel. Wenn es ihn gibt, kann man den berechnen.
                            for (int i = 0; i < simplifiedPoints.Count; i++)
                            {
                                GARVATRO.CourseManager.ImportTrackPoint pNew = (GARVATRO.CourseManager.ImportTrackPoint)simplifiedPoints[i];
                                if (!pNew.Time.HasValue && hasTime)
                                {
                                    // Punkt ist neu vom Rasterizer eingefügte Punkt und kann somit einen Zeitstempel von seinen Nachbarpunkten berechnen
                                    if (i > 0 && i < simplifiedPoints.Count - 1)
                                    {
                                        GARVATRO.CourseManager.ImportTrackPoint pOld = (GARVATRO.CourseManager.ImportTrackPoint)simplifiedPoints[i - 1];
                                        GARVATRO.CourseManager.ImportTrackPoint pNext = (GARVATRO.CourseManager.ImportTrackPoint)simplifiedPoints[i + 1];
                                        if (pOld.Time.HasValue && pNext.Time.HasValue)
                                        {
                                            Point2D pO = CoordConvert.GeoToUTM(new Point2D(pOld.Coord.X, pOld.Coord.Y), utmZone);
                                            Point2D pN = CoordConvert.GeoToUTM(new Point2D(pNext.Coord.X, pNext.Coord.Y), utmZone);
                                            Point2D p = CoordConvert.GeoToUTM(new Point2D(pNew.Coord.X, pNew.Coord.Y), utmZone);

                                            double distToOld = (p - pO).getNorm();
                                            double distToNext = (pN - p).getNorm();
                                            TimeSpan timeToNext = pNext.Time.Value - pOld.Time.Value;
                                            double secs = timeToNext.TotalSeconds;
                                            // The interpolation assumes constant speed between the
                                            // neighbours: the speed is the path length
                                            // old→new→next over their time gap, and the new time
                                            // is pOld's time plus distToOld at that speed. For
                                            // example, 30 m and 10 m over 8 s give 5 m/s, so the
                                            // point is stamped 6 s after pOld.
                                            double newSpeed = (distToOld + distToNext) / secs;

                                            DateTime? oldTime = pOld.Time;
                                            timeToNext = TimeSpan.FromSeconds(distToOld / newSpeed);
                                            pNew.Time = (oldTime + timeToNext);
                                        }
                                    }
                                }
                                t.Points.Add(pNew);

                            }

                            // Coordinates for RLV

                            List<RLVCoursePoint> rlvPoints = new List<RLVCoursePoint>();

                            // One RLV point per track point: its position, its height only if the
                            // track has heights, and for timed points the timestamp plus its
                            // offset from the first point.
                            for (int i = 0; i < t.Points.Count; i++)
                            {
                                RLVCoursePoint pRLV = new RLVCoursePoint();
                                GARVATRO.CourseManager.ImportTrackPoint pOld = t.Points[i];
                                pRLV.Coord = new Point2D(pOld.Coord.X, pOld.Coord.Y);
                                if (hasHeight)
                                    pRLV.Height = pOld.Coord.Z;
                                if (pOld.Time.HasValue)
                                {
                                    pRLV.TimeStamp = pOld.Time.Value;
                                    pRLV.setTimeFromStartRaw(pRLV.TimeStamp - startTime);
                                }
                                rlvPoints.Add(pRLV);
                            }

                            // Distances

                            double len = 0;
                            double stg = 0;
                            double lastFrame = 0;
                            double lastD = 0;
                            double emptyTimeSpan = 0;
                            startTime = rlvPoints[0].TimeStamp;
                            double skippedLength = 0;
                            TimeSpan lastRefTime = rlvPoints[0].TimeFromStart;
                            // First pass: a 1-based Index, the distance in metres from the start
                            // to the point, the UTM length of the segment to the next point, and
                            // the choice of reference points.
                            for (int i = 0; i < rlvPoints.Count; i++)
                            {
                                RLVCoursePoint pRLV = rlvPoints[i];
                                pRLV.Index = i + 1;
                                pRLV.Distance = len;
                                // When a point reports TimeFromStartChanged, the gap between its
                                // wall-clock offset and its TimeFromStart is remembered. Every
                                // later point without the flag has its TimeFromStart shifted back
                                // by that gap.
                                if (pRLV.TimeFromStartChanged)
                                {
                                    emptyTimeSpan = (pRLV.TimeStamp - startTime - pRLV.TimeFromStart).TotalSeconds;
                                }
                                else
                                {
                                    pRLV.setTimeFromStartRaw(pRLV.TimeStamp - startTime - TimeSpan.FromSeconds(emptyTimeSpan));
                                }
                                // The first point, and any point more than 5 s after the last
                                // reference point, becomes a reference point. For example, points
                                // every 2 s give references at 0, 6 and 12 s.
                                if (i == 0 || (pRLV.TimeFromStart - lastRefTime).TotalSeconds > 5.0)
                                {
                                    pRLV.IsRefPoint = true;
                                    lastRefTime = pRLV.TimeFromStart;
                                }
                                else
                                {
                                    pRLV.IsRefPoint = false;
                                }
                                if (i < rlvPoints.Count - 1)
                                {
                                    RLVCoursePoint pRLVNext = rlvPoints[i + 1];
                                    // Lengths are measured in UTM metres in the current zone; the
                                    // last point keeps its default SegmentLength.
                                    Point2D pPoint = CoordConvert.GeoToUTM(new Point2D(pRLV.Coord.X, pRLV.Coord.Y), CoordConvert.CurrentUTMZone);
                                    Point2D pPointNext = CoordConvert.GeoToUTM(new Point2D(pRLVNext.Coord.X, pRLVNext.Coord.Y), CoordConvert.CurrentUTMZone);
                                    Vector2D v = pPointNext - pPoint;
                                    double newLen = v.getNorm();
                                    len += newLen;
                                    pRLV.SegmentLength = newLen;
                                    continue;
                                }
                            }


                            // Calc distance for each frame

                            for (int i = 0; i < rlvPoints.Count; i++)
                            {
                                RLVCoursePoint pRLV = rlvPoints[i];
                                if (i > 0)
                                {
                                    RLVCoursePoint pRLVLast = rlvPoints[i - 1];
                                    TimeSpan deltaTicks = pRLV.TimeFromStart - pRLVLast.TimeFromStart;
                                    var d = deltaTicks.TotalSeconds;
                                    lastFrame += d * FPS;
                                }
                                // Frame numbers accumulate elapsed seconds times FPS and are
                                // rounded per point. For example, at 30 fps, points at 0, 2.5 and
                                // 5.1 s get frames 0, 75 and 153.
                                pRLV.FrameNumber = (int)Math.Round(lastFrame);

                                if (i < rlvPoints.Count - 1)
                                {
                                    RLVCoursePoint pRLVNext = rlvPoints[i + 1];

                                    if (pRLV.SegmentLength > 0.01)
                                    {
                                        // The slope is in percent from this point's SmoothHeight
                                        // to the next; segments of 1 cm or less keep the previous
                                        // slope.
                                        stg = (pRLVNext.SmoothHeight - pRLV.SmoothHeight) / pRLV.SegmentLength * 100.0;
                                    }
                                    TimeSpan deltaTicks = pRLVNext.TimeFromStart - pRLV.TimeFromStart;
                                    var secs = deltaTicks.TotalSeconds;
                                    if (secs > 0)
                                    {
                                        // The speed in km/h covers this segment plus any earlier
                                        // segments that took no time. For example, 10 m in 0 s
                                        // followed by 20 m in 6 s gives (20 + 10) / 6 × 3.6 = 18
                                        // km/h. The last point keeps the previous speed.
                                        lastD = ((pRLV.SegmentLength + skippedLength) / secs) * 3.6;
                                        skippedLength = 0;
                                    }
                                    else
                                    {
                                        skippedLength += pRLV.SegmentLength;
                                    }
                                    pRLV.SegmentTimeSpan = TimeSpan.FromSeconds(secs);
                                }
                                pRLV.Speed = lastD;
                                // Points slower than MinSpeed (1 km/h) are flagged.
                                if (pRLV.Speed < MinSpeed)
                                    pRLV.SpeedToLow = true;
                                else
                                    pRLV.SpeedToLow = false;
                                pRLV.Slope = stg;
                            }

                            // The generated course has no info boxes, segment infos or run weight;
                            // it holds only the frame rate, the video file name and the mapping
                            // built below.
                            rlv = new GARVATRO.RLV.RLVCourse();
                            rlv.FrameOffset = 0;
                            rlv.FrameRate = (float)FPS;
                            rlv.Valid = true;

                            List<GARVATRO.RLV.FrameToDistance> frameToDist = new List<GARVATRO.RLV.FrameToDistance>();

                            rlv.InfoBoxes = new GARVATRO.RLV.InformationBox[0];
                            rlv.OriginalRunWeight = 0;
                            rlv.SegmentInfos = new GARVATRO.RLV.SegmentInfo[0];
                            FileInfo fi = new FileInfo(videoFile);
                            rlv.VideoFileName = fi.Name;

                            startTime = rlvPoints[0].TimeStamp;
                            double refDist = 0;
                            double refTime = 0;
                            // One mapping entry per reference point: its distance, its frame
                            // number, and metres per frame from the average speed since the
                            // previous reference. For example, 100 m in 4 s at 25 fps gives 1 m
                            // per frame. For the first point, refDist and refTime hold only its
                            // own segment, so its rate is that of the first segment.
                            for (int i = 0; i < rlvPoints.Count; i++)
                            {
                                RLVCoursePoint pRLV = rlvPoints[i];
                                if (i == 0)
                                {
                                    refDist = pRLV.SegmentLength;
                                    refTime = pRLV.SegmentTimeSpan.TotalSeconds;
                                }
                                if (pRLV.IsRefPoint)
                                {
                                    GARVATRO.RLV.FrameToDistance frameMapping = new GARVATRO.RLV.FrameToDistance();
                                    frameMapping.Distance = (float)pRLV.Distance;
                                    frameMapping.DistancePerFrame = (float)((refDist / refTime) / FPS);
                                    frameMapping.FrameNumber = (uint)pRLV.FrameNumber;
                                    frameToDist.Add(frameMapping);
                                    refDist = 0;
                                    refTime = 0;
                                }
                                refDist += pRLV.SegmentLength;
                                refTime += pRLV.SegmentTimeSpan.TotalSeconds;
                            }

                            rlv.FrameToDistanceMapping = frameToDist.ToArray();
                        }

                        // Tracks, networks and POIs share one bigBox, which starts from whichever
                        // object comes first and then grows.
                        bool firstSegment = true;
                        Box2D bigBox = new Box2D();
                        foreach (var t in f.Tracks)
                        {
                            if (t.Points.Count > 0)
                            {
                                var startPoint = t.Points[0];
                                CoordConvert.CurrentUTMZone = CoordConvert.GetZoneFromGeo(new Point2D(startPoint.Coord.X, startPoint.Coord.Y));

                                LineObject line = new LineObject();
                                line.UTMZone = CoordConvert.CurrentUTMZone;
                                line.Name = t.Name;
                                // IDs, colour and thickness are copied only when the file provides
                                // them.
                                if (t.EndID.HasValue)
                                    line.EndPointID = t.EndID.Value;
                                if (t.ID.HasValue)
                                    line.ID = t.ID.Value;
                                if (t.StartID.HasValue)
                                    line.StartPointID = t.StartID.Value;
                                if (t.Stroke.HasValue)
                                    line.Stroke = new SolidColorBrush(Helper.UInt32ToColor(t.Stroke.Value));
                                if (t.Thickness.HasValue)
                                    line.StrokeThickness = t.Thickness.Value;

                                bool hasHeight = t.HasHeightData;
                                List<object> filteredPoints = new List<object>();
                                foreach (GARVATRO.CourseManager.ImportTrackPoint it in t.Points)
                                {
                                    filteredPoints.Add(it);
                                }
                                // Imported tracks are simplified but not rasterized here. Heights
                                // are zeroed when the track has none, and times are kept only when
                                // the track has time data.
                                List<object> simplifiedPoints = (List<object>)WMGeo.WMGeo.simplifyShape(filteredPoints, "Coord", 0.5, 20, true);
                                foreach (GARVATRO.CourseManager.ImportTrackPoint pt in simplifiedPoints)
                                {
                                    Point3D p = pt.Coord;
                                    if (!hasHeight)
                                        p.Z = 0;
                                    PointObject pm = PointObject.createWaypointGeo(p, null, line);
                                    if (pt.Time.HasValue && t.HasTimeData)
                                        pm.Time = pt.Time;
                                    line.addPoint(pm);
                                }

                                // The ranges count the imported points and are moved onto the kept ones.
                                List<int> keptIndex = keptIndices(filteredPoints, simplifiedPoints);
                                foreach (GARVATRO.CourseManager.ImportTrack.Bridge br in t.Bridges)
                                {
                                    // BinarySearch returns either a kept position or the
                                    // complement of the next larger one; a begin between kept
                                    // points moves back to the earlier one, and an end moves
                                    // forward to the later one. For example, keptIndex [0, 2, 4]
                                    // and beginIndex 3 give ~2, so begin becomes 1 (original point
                                    // 2), and endIndex 3 gives end 2 (original point 4).
                                    int begin = keptIndex.BinarySearch((int)br.beginIndex), end = keptIndex.BinarySearch((int)br.endIndex);
                                    line.addRange(new LineRange(begin < 0 ? ~begin - 1 : begin, end < 0 ? ~end : end, br.type, br.markerColor.HasValue ? new SolidColorBrush(Helper.UInt32ToColor(br.markerColor.Value)) : Brushes.Blue));
                                }

                                // When the track has no legs but an RLV course exists, the legs
                                // come from its segment infos, converted from metres to
                                // kilometres; otherwise the track's own legs are used as they are.
                                if (t.Legs.Count == 0 && rlv != null)
                                {
                                    if (rlv.SegmentInfos != null && rlv.SegmentInfos.Length > 0)
                                    {
                                        foreach (var l in rlv.SegmentInfos)
                                        {
                                            line.Legs.Add(new LineLeg(l.StartDistance / 1000.0, l.EndDistance / 1000.0, l.SegmentName));
                                        }
                                    }
                                }
                                else
                                {
                                    foreach (var l in t.Legs)
                                    {
                                        line.Legs.Add(new LineLeg(l.Start, l.Target, l.Name));
                                    }
                                }

                                // Speeds are computed from the kept points' timestamps after all
                                // points have been added.
                                if (t.HasTimeData)
                                    calculateSpeeds(line);

                                map.GeoObjectList.Add(line);
                                if (firstSegment)
                                {
                                    bigBox = line.BoundingBox;
                                    firstSegment = false;
                                }
                                else
                                {
                                    bigBox.expand(line.BoundingBox);
                                }
                            }
                        }

                        foreach (var n in f.Networks)
                        {
                            // Each network keeps its start and end point IDs and stroke; its
                            // segments are built like tracks.
                            RouteNetwork route = new RouteNetwork();
                            route.MapParent = map;
                            route.Name = n.Name;
                            route.StartPointID = n.StartPointID;
                            route.EndPointID = n.EndPointID;
                            if (n.Stroke.HasValue)
                                route.Stroke = new SolidColorBrush(Helper.UInt32ToColor(n.Stroke.Value));
                            foreach (var s in n.Segments)
                            {
                                if (s.Points.Count > 0)
                                {
                                    var startPoint = s.Points[0];
                                    CoordConvert.CurrentUTMZone = CoordConvert.GetZoneFromGeo(new Point2D(s.Points[0].Coord.X, s.Points[0].Coord.Y));

                                    LineObject r = null;
                                    // Segments flagged as routing become routed route segments;
                                    // segments flagged false, or not flagged, become plain lines.
                                    if (s.IsRouting.HasValue)
                                    {
                                        if (s.IsRouting.Value)
                                        {
                                            r = new RouteNetworkRouteSegment();
                                            (r as RouteNetworkRouteSegment).IsRouted = true;
                                        }
                                        else
                                            r = new LineObject();
                                    }
                                    else
                                        r = new LineObject();
                                    r.UTMZone = CoordConvert.CurrentUTMZone;
                                    r.Name = s.Name;
                                    if (s.EndID.HasValue)
                                        r.EndPointID = s.EndID.Value;
                                    if (s.ID.HasValue)
                                        r.ID = s.ID.Value;
                                    if (s.StartID.HasValue)
                                        r.StartPointID = s.StartID.Value;
                                    if (s.Stroke.HasValue)
                                        r.Stroke = new SolidColorBrush(Helper.UInt32ToColor(s.Stroke.Value));
                                    if (s.Thickness.HasValue)
                                        r.StrokeThickness = s.Thickness.Value;

                                    bool hasHeight = s.HasHeightData;
                                    List<object> filteredPoints = new List<object>();
                                    foreach (GARVATRO.CourseManager.ImportTrackPoint it in s.Points)
                                    {
                                        filteredPoints.Add(it);
                                    }
                                    List<object> simplifiedPoints = (List<object>)WMGeo.WMGeo.simplifyShape(filteredPoints, "Coord", 0.5, 20, true);
                                    foreach (GARVATRO.CourseManager.ImportTrackPoint pt in simplifiedPoints)
                                    {
                                        Point3D p = pt.Coord;
                                        if (!hasHeight)
                                            p.Z = 0;
                                        PointObject pm = PointObject.createWaypointGeo(p, null, r);
                                        if (pt.Time.HasValue && s.HasTimeData)
                                            pm.Time = pt.Time;

                                        r.addPoint(pm);
                                    }

                                    // The ranges count the imported points and are moved onto the kept ones.
                                    List<int> keptIndex = keptIndices(filteredPoints, simplifiedPoints);
                                    foreach (GARVATRO.CourseManager.ImportTrack.Bridge br in s.Bridges)
                                    {
                                        int begin = keptIndex.BinarySearch((int)br.beginIndex), end = keptIndex.BinarySearch((int)br.endIndex);
                                        r.addRange(new LineRange(begin < 0 ? ~begin - 1 : begin, end < 0 ? ~end : end, br.type, br.markerColor.HasValue ? new SolidColorBrush(Helper.UInt32ToColor(br.markerColor.Value)) : Brushes.Blue));
                                    }

                                    if (s.HasTimeData)
                                        calculateSpeeds(r);

                                    route.RouteSegments.Add(r);
                                    if (firstSegment)
                                    {
                                        bigBox = r.BoundingBox;
                                        firstSegment = false;
                                    }
                                    else
                                    {
                                        bigBox.expand(r.BoundingBox);
                                    }
                                }
                            }
                            route.GenerateRoutePointsFromSegments();

                            map.GeoObjectList.Add(route);
                        }

                        // POIs of type "Sign" and "TextPoint" get their own object types, with an
                        // optional centre and outline; any other type becomes a constant-size
                        // point. Shared style values are copied only when present.
                        foreach (var poi in f.POI)
                        {
                            PointObject p = null;
                            if (poi.Type == "Sign")
                            {
                                SignObject so = new SignObject();
                                if (poi.Center.HasValue)
                                    so.Center = poi.Center.Value;
                                p = so;
                            }
                            else if (poi.Type == "TextPoint")
                            {
                                TextPointObject tp = new TextPointObject();
                                if (poi.Center.HasValue)
                                    tp.Center = poi.Center.Value;
                                if (poi.Outline.HasValue)
                                    tp.Outline = poi.Outline.Value;
                                p = tp;
                            }
                            else
                            {
                                p = new PointObject(PointObject.PointType.PointTypeConstantSize);
                            }
                            p.Name = poi.Name;
                            p.Point = poi.Position;
                            if (poi.Stroke.HasValue)
                                p.Stroke = new SolidColorBrush(Helper.UInt32ToColor(poi.Stroke.Value));
                            if (poi.StrokeThickness.HasValue)
                                p.StrokeThickness = poi.StrokeThickness.Value;
                            if (poi.Fill.HasValue)
                                p.Fill = new SolidColorBrush(Helper.UInt32ToColor(poi.Fill.Value));
                            if (poi.POISize.HasValue)
                                p.POISize = poi.POISize.Value;
                            map.GeoObjectList.Add(p);
                            if (firstSegment)
                            {
                                bigBox = p.BoundingBox;
                                firstSegment = false;
                            }
                            else
                            {
                                bigBox.expand(p.BoundingBox);
                            }
                        }

                        map.zoomTo(bigBox);

                        dontChangeHeight = true;
                        cbSmoothing.IsChecked = false;
                    }
                    else if (GARVATROModel.Instance.LoadGeoObjectsControl.NewCourse)
                    {
                        // A new course starts in the routing panel, with heights fetched and
                        // smoothed on export.
                        tbRouting.IsChecked = true;

                        dontChangeHeight = false;
                        cbSmoothing.IsChecked = true;
                    }
                }
                catch (Exception ee)
                {
                    // Any failure while loading is traced, and the editor falls back to the
                    // new-course settings; objects added before the failure stay on the map.
                    Trace.WriteLine("MapEditor::btLoadFile_Click: " + ee.Message);
                    fromCourse = null;
                    fromExternal = null;
                    tbRouting.IsChecked = true;

                    dontChangeHeight = false;
                    cbSmoothing.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Gives each point the speed in m/s of the segment leading to the next point, and the last
        /// point that of its incoming segment. A segment with no positive time reuses the last
        /// computed speed, which is 0 before any. For example, 100 m in 20 s gives 5 m/s. Every
        /// point needs a Time, since it is read with .Value.
        /// </summary>
        private void calculateSpeeds(LineObject line)
        {
            double lastSpeed = 0;
            for (int i = 1; i < line.PointCount; i++)
            {
                PointObject pLast = line.getPoint(i - 1);
                PointObject p = line.getPoint(i);
                var secs = (p.Time.Value - pLast.Time.Value).TotalSeconds;
                var dist = (p.PointUTM2D - pLast.PointUTM2D).getNorm();
                if (secs > 0)
                {
                    pLast.Speed = dist / secs;
                    p.Speed = pLast.Speed;
                    lastSpeed = pLast.Speed.Value;
                }
                else
                {
                    pLast.Speed = lastSpeed;
                    p.Speed = lastSpeed;
                }
            }
        }

        /// <summary>
        /// Asks for a file name using the GPX filter from the resources and passes it to
        /// map.SaveGPXFile; cancelling the dialog does nothing.
        /// </summary>
        private void btSaveCourse_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

            dlg.Filter = (string)App.Current.Resources["FileFilter_GPX"];
            if (dlg.ShowDialog() == true)
            {
                map.SaveGPXFile(dlg.FileName);
            }
        }

        /// <summary>
        /// A new line takes its name from the resources, becomes the selection, and has the
        /// add-at-end toggle checked.
        /// </summary>
        private void btNewLine_Click(object sender, RoutedEventArgs e)
        {
            LineObject line = new LineObject();
            line.Name = (string)App.Current.Resources["NewLineObject"];
            map.GeoObjectList.Add(line);
            map.SelectedObject = line;
            btAddEnd.IsChecked = true;
        }

        /// <summary>
        /// A new network gets a fixed name and becomes the selection, and the map switches straight
        /// to adding waypoints.
        /// </summary>
        private void btNewNetwork_Click(object sender, RoutedEventArgs e)
        {
            RouteNetwork route = new RouteNetwork();
            route.Name = "Neues Netzwerk";
            route.MapParent = map;
            map.GeoObjectList.Add(route);
            map.SelectedObject = route;
            map.CurrentMouseAction = Map.MouseAction.AddWayPoint;
        }

        private void btDeletePoint_Click(object sender, RoutedEventArgs e)
        {
            if (map.SelectedObject != null)
            {
                map.DeleteLinePoint();
            }
        }

        /// <summary>
        /// In edit mode, Delete is marked handled in the preview phase so it travels no further as
        /// a key-down; the deletion itself happens on key-up in Map_KeyUp.
        /// </summary>
        private void Map_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (map.EnableEdit)
            {
                if (e.Key == Key.Delete)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Delete removes whatever fits the selection: a line point on a line or on a selected
        /// network segment, a network point when only a point is selected, or a whole point object.
        /// </summary>
        private void Map_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (map.EnableEdit)
            {
                if (e.Key == Key.Delete)
                { 
                    if (map.SelectedObject != null)
                    {
                        if (map.SelectedObject is LineObject)
                        {
                            map.DeleteLinePoint();
                        }
                        else if (map.SelectedObject is RouteNetwork)
                        {
                            RouteNetwork route = map.SelectedObject as RouteNetwork;
                            if (route.SelectedSegment != null)
                                map.DeleteLinePoint();
                            else if (route.SelectedPoint != null)
                                map.DeleteRouteNetworkPoint();
                        }
                        else if (map.SelectedObject is PointObject)
                        {
                            map.DeleteObject();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Radio group for the side panels, guarded by internToolToggle. Search results are visible
        /// only while the search panel is open, and leaving routing cancels routing's new-point
        /// action.
        /// </summary>
        private void tbObjList_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded || internToolToggle) return;
            internToolToggle = true;
            tbObjList.IsChecked = (sender == tbObjList ? true : false);
            tbSearch.IsChecked = (sender == tbSearch ? true : false);
            tbRouting.IsChecked = (sender == tbRouting ? true : false);
            map.SearchResultVisible = tbSearch.IsChecked.Value;
            if (!tbRouting.IsChecked.Value)
            {
                routing.uncheckNewPointAction();
            }
            internToolToggle = false;
        }

        /// <summary>
        /// Fills the map style list and selects the style key stored in the configuration, or the
        /// first style when that key isn't found.
        /// </summary>
        private void map_MapLayerInitialized(object sender, EventArgs e)
        {
            cbMapStyle.ItemsSource = map.MapLayerConfig.Layers;
            bool found = false;
            for (int i = 0; i < map.MapLayerConfig.Layers.Count; i++)
            {
                if (map.MapLayerConfig.Layers[i].Key == GARVATROModel.Instance.Configuration.EditorMapStyle)
                {
                    cbMapStyle.SelectedIndex = i;
                    found = true;
                    break;
                }
            }
            if (!found)
                cbMapStyle.SelectedIndex = 0;
        }

        /// <summary>
        /// Mirrors the map's current mouse action in the toolbar under internToggle, so the Checked
        /// handlers don't feed back into the map. The range toggles are unchecked in every listed
        /// mode. Only MoveMap requests a profile refresh; each of the other modes clears a request
        /// that hasn't been picked up yet. MoveObject leaves no toggle checked.
        /// </summary>
        private void map_MouseActionChanged(object sender, EventArgs e)
        {
            if (map.CurrentMouseAction == Map.MouseAction.MoveMap)
            {
                internToggle = true;
                btMoveMap.IsChecked = true;
                btAddBeginning.IsChecked = false;
                btAddBetween.IsChecked = false;
                btAddEnd.IsChecked = false;
                btAddTunnel.IsChecked = false;
                btAddHill.IsChecked = false;
                btAddSprint.IsChecked = false;
                btNewPoint.IsChecked = false;
                btNewSign.IsChecked = false;
                _heightProfileNeedUpdate = true;
                internToggle = false;
            }
            else if (map.CurrentMouseAction == Map.MouseAction.AddPointAtFront)
            {
                internToggle = true;
                btMoveMap.IsChecked = false;
                btAddBeginning.IsChecked = true;
                btAddBetween.IsChecked = false;
                btAddEnd.IsChecked = false;
                btAddTunnel.IsChecked = false;
                btAddHill.IsChecked = false;
                btAddSprint.IsChecked = false;
                btNewPoint.IsChecked = false;
                btNewSign.IsChecked = false;
                _heightProfileNeedUpdate = false;
                internToggle = false;
            }
            else if (map.CurrentMouseAction == Map.MouseAction.AddPointInBetween)
            {
                internToggle = true;
                btMoveMap.IsChecked = false;
                btAddBeginning.IsChecked = false;
                btAddBetween.IsChecked = true;
                btAddEnd.IsChecked = false;
                btAddTunnel.IsChecked = false;
                btAddHill.IsChecked = false;
                btAddSprint.IsChecked = false;
                btNewPoint.IsChecked = false;
                btNewSign.IsChecked = false;
                _heightProfileNeedUpdate = false;
                internToggle = false;
            }
            else if (map.CurrentMouseAction == Map.MouseAction.AddPointAtEnd)
            {
                internToggle = true;
                btMoveMap.IsChecked = false;
                btAddBeginning.IsChecked = false;
                btAddBetween.IsChecked = false;
                btAddEnd.IsChecked = true;
                btAddTunnel.IsChecked = false;
                btAddHill.IsChecked = false;
                btAddSprint.IsChecked = false;
                btNewPoint.IsChecked = false;
                btNewSign.IsChecked = false;
                _heightProfileNeedUpdate = false;
                internToggle = false;
            }
            else if (map.CurrentMouseAction == Map.MouseAction.MoveObject)
            {
                internToggle = true;
                btMoveMap.IsChecked = false;
                btAddBeginning.IsChecked = false;
                btAddBetween.IsChecked = false;
                btAddEnd.IsChecked = false;
                btAddTunnel.IsChecked = false;
                btAddHill.IsChecked = false;
                btAddSprint.IsChecked = false;
                btNewPoint.IsChecked = false;
                btNewSign.IsChecked = false;
                _heightProfileNeedUpdate = false;
                internToggle = false;
            }
            else if (map.CurrentMouseAction == Map.MouseAction.AddWayPoint)
            {
                internToggle = true;
                btMoveMap.IsChecked = false;
                btAddBeginning.IsChecked = false;
                btAddBetween.IsChecked = false;
                btAddEnd.IsChecked = false;
                btAddTunnel.IsChecked = false;
                btAddHill.IsChecked = false;
                btAddSprint.IsChecked = false;
                btNewPoint.IsChecked = true;
                btNewSign.IsChecked = false;
                _heightProfileNeedUpdate = false;
                internToggle = false;
            }
            else if (map.CurrentMouseAction == Map.MouseAction.AddSign)
            {
                internToggle = true;
                btMoveMap.IsChecked = false;
                btAddBeginning.IsChecked = false;
                btAddBetween.IsChecked = false;
                btAddEnd.IsChecked = false;
                btAddTunnel.IsChecked = false;
                btAddHill.IsChecked = false;
                btAddSprint.IsChecked = false;
                btNewPoint.IsChecked = false;
                btNewSign.IsChecked = true;
                _heightProfileNeedUpdate = false;
                internToggle = false;
            }
        }

        /// <summary>
        /// Any change to a map object refreshes the object list and the routing panel.
        /// </summary>
        private void map_GeoObjectChanged(object sender, EventArgs e)
        {
            objList.Refresh();
            routing.Refresh();
        }


        /// <summary>
        /// Takes the rounded slider value and the checkbox state, then requests a recomputation.
        /// </summary>
        private void slSmooth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            filterWidth = Math.Round(slSmooth.Value);
            smoothing = cbSmoothing.IsChecked.Value;
            _heightProfileNeedUpdate = true;
        }

        /// <summary>
        /// Refreshes the object list so a new name shows while it is being typed.
        /// </summary>
        private void tbName_TextChanged(object sender, TextChangedEventArgs e)
        {
            objList.Refresh();
        }

        /// <summary>
        /// Replaces the heights inside each (start, stop) pair of importantIndex by linear
        /// interpolation along the path between the heights at start and at stop. Pairs with a
        /// negative, out-of-range or non-increasing index are skipped. For example, 100 m at start
        /// and 130 m at stop with segments of 10, 20 and 30 m (60 m in all) give the inner points
        /// 105 m and 115 m.
        /// </summary>
        private void includeBridges(List<object> points, List<int> importantIndex)
        {
            if (points.Count > 1)
            {
                int utmZone = CoordConvert.GetZoneFromGeo((points[0] as PointObject).PointGeo2D);

                // run-height
                for (int i = 1; i < importantIndex.Count; i += 2)
                {
                    int start = importantIndex[i - 1];
                    int stop = importantIndex[i];
                    if (start > -1 && stop > -1 && start < points.Count && stop < points.Count && stop > start)
                    {
                        double startHeight = (points[start] as PointObject).Point.Z;
                        double stopHeight = (points[stop] as PointObject).Point.Z;

                        double len = 0;
                        for (int j = start + 1; j <= stop; j++)
                        {
                            Point2D pUTM = (points[j - 1] as PointObject).PointUTM2D;
                            Point2D pUTMLast = (points[j] as PointObject).PointUTM2D;
                            Vector2D v = pUTM - pUTMLast;
                            len += v.getNorm();
                        }

                        double sumLen = 0;
                        for (int j = start + 1; j < stop; j++)
                        {
                            Point2D pUTM = (points[j - 1] as PointObject).PointUTM2D;
                            Point2D pUTMLast = (points[j] as PointObject).PointUTM2D;
                            Vector2D v = pUTM - pUTMLast;
                            sumLen += v.getNorm();

                            double per = sumLen / len;
                            double newHeight = startHeight * (1.0 - per) + stopHeight * per;

                            PointObject p = (points[j] as PointObject);
                            Point3D newP = p.Point;
                            newP.Z = newHeight;
                            p.Point = newP;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Worker loop. When a refresh is requested, it builds a new profile from
        /// SelectedObjectForProfile into the _new* buffers while holding the mutex, then raises
        /// onUpdateHeightProfile; otherwise it sleeps for 100 ms. Errors in a pass are traced and
        /// the loop continues. Lines with fewer than two points leave the buffers empty and raise
        /// nothing.
        /// </summary>
        private void executeHeightProfileThread()
        {
            while (!_heightProfileThreadAbort)
            {
                if (_heightProfileNeedUpdate)
                {
                    _newChartDataMutex.WaitOne();
                    try
                    {
                        // The flag is cleared at the start of the pass, so a request that arrives
                        // during the pass causes another one.
                        _heightProfileNeedUpdate = false;
                        _newChartData.Clear();
                        _newAvHeight.Clear();
                        _newAvPitch.Clear();
                        _newAvSpeed.Clear();
                        _newRangeStrips.Clear();
                        GeoObject geoObject = SelectedObjectForProfile;
                        LineObject line = null;
                        if (geoObject != null && geoObject is LineObject)
                        {
                            line = geoObject as LineObject;
                        }
                        else if (geoObject != null && geoObject is RouteNetwork && (geoObject as RouteNetwork).SelectedSegment != null)
                        {
                            line = (geoObject as RouteNetwork).SelectedSegment as LineObject;
                        }
                        if (line != null && line.PointCount > 1)
                        {
                            // New PointObjects built from the line's points are rasterized, not
                            // the line's own objects.
                            List<object> points = new List<object>();
                            for (int i = 0; i < line.PointCount; i++)
                                points.Add(new PointObject(line.getPoint(i)));

                            // Range ends are collected as pairs in range order, skipping ranges
                            // with a negative end; after rasterize, the code reads them as
                            // positions in the rasterized list.
                            List<int> rangeIndex = new List<int>();

                            for (int i = 0; i < line.getRangeCount(); i++)
                            {
                                LineRange r = line.getRange(i);
                                if (r.Start > -1 && r.End > -1)
                                {
                                    rangeIndex.Add(r.Start);
                                    rangeIndex.Add(r.End);
                                }
                            }
                            WMGeo.WMGeo.rasterize(points, "Point", 40, true, rangeIndex);

                            // Only tunnel ranges (type 1) go into importantIndex for height
                            // interpolation. extraPoints steps through rangeIndex in pairs for
                            // every counted range, so the pairs stay matched to their ranges.
                            List<int> importantIndex = new List<int>();
                            int extraPoints = 0;
                            for (int i = 0; i < line.getRangeCount(); i++)
                            {
                                LineRange r = line.getRange(i);
                                if (r.Start > -1 && r.End > -1)
                                {
                                    if (r.Type == 1)
                                    {
                                        importantIndex.Add(rangeIndex[extraPoints]);
                                        extraPoints++;
                                        importantIndex.Add(rangeIndex[extraPoints]);
                                        extraPoints++;
                                    }
                                    else
                                    {
                                        extraPoints += 2;
                                    }
                                }
                            }

                            // Correct Manual added Point has no resource and no UTM-Zone
                            for (int i = 0; i < points.Count; i++)
                            {
                                // Points added by the rasterizer have no Parent. They get the line
                                // as their parent, their Point is assigned again now that the
                                // parent is known, and they take the previous point's speed.
                                PointObject p = points[i] as PointObject;
                                if (p.Parent == null)
                                {
                                    p.Parent = line;
                                    p.Point = p.Point;
                                    p.Speed = (points[i - 1] as PointObject).Speed;
                                }
                            }

                            includeBridges(points, importantIndex);

                            if (smoothing)
                                WMGeo.WMGeo.heightSmoothing(points, "Point", filterWidth);

                            newLen = 0;
                            double grad = 0.0;
                            double vehicleSpeed = double.MinValue;

                            // double.MinValue marks that no speed is known yet.
                            if ((points[0] as PointObject).Speed.HasValue)
                                vehicleSpeed = (points[0] as PointObject).Speed.Value;
                            // Missing heights (NO_ELEVATION_VALUE or NaN) fall back to the
                            // previous height, and at the first point to 0.
                            double newHeight = (points[0] as PointObject).Point.Z;
                            if (newHeight == WMGeo.WMGeo.NO_ELEVATION_VALUE || double.IsNaN(newHeight))
                                newHeight = 0;
                            for (int i = 1; i < points.Count; i++)
                            {
                                Point2D pUTM = (points[i] as PointObject).PointUTM2D;
                                Point2D pUTMLast = (points[i - 1] as PointObject).PointUTM2D;
                                Vector2D v = pUTM - pUTMLast;
                                double len = v.getNorm();

                                double lastHeight = newHeight;
                                double nextHeight = newHeight;
                                // For segments longer than 1 cm, the grade is the height change
                                // over the length in percent; for example, 3 m over 60 m gives 5.
                                // Shorter segments repeat the previous height and grade.
                                if (len > 0.0100)
                                {
                                    lastHeight = (points[i - 1] as PointObject).Point.Z;
                                    if (lastHeight == WMGeo.WMGeo.NO_ELEVATION_VALUE || double.IsNaN(lastHeight))
                                        lastHeight = newHeight;
                                    nextHeight = (points[i] as PointObject).Point.Z;
                                    if (nextHeight == WMGeo.WMGeo.NO_ELEVATION_VALUE || double.IsNaN(nextHeight))
                                        nextHeight = lastHeight;
                                    grad = (nextHeight - lastHeight) / len * 100.0;
                                }

                                if ((points[i - 1] as PointObject).Speed.HasValue)
                                    _newAvSpeed.addValue(vehicleSpeed * 3.6);
                                _newAvHeight.addValue(lastHeight);
                                _newAvPitch.addValue(grad);

                                // Each chart point sits at the start of its segment, with that
                                // point's height and the grade of the segment leading away from
                                // it; speed is stored in km/h only when the starting point has
                                // one.
                                ChartDataPoint cp = new ChartDataPoint();
                                cp.Distance = newLen;
                                cp.Height = lastHeight;
                                cp.Inclination = grad;
                                if ((points[i - 1] as PointObject).Speed.HasValue)
                                    cp.Speed = vehicleSpeed * 3.6;

                                _newChartData.Add(cp);

                                newLen += len / 1000.0;

                                newHeight = nextHeight;
                                if ((points[i] as PointObject).Speed.HasValue)
                                    vehicleSpeed = (points[i] as PointObject).Speed.Value;
                            }

                            // The closing chart point at the total length repeats the last grade.
                            // The chart therefore has exactly one point per rasterized point, so a
                            // rasterized index is also a chart index.
                            _newAvHeight.addValue(newHeight);
                            _newAvPitch.addValue(grad);

                            ChartDataPoint cp2 = new ChartDataPoint();
                            cp2.Distance = newLen;
                            cp2.Height = newHeight;
                            cp2.Inclination = grad;
                            cp2.Speed = vehicleSpeed * 3.6;
                            if (vehicleSpeed != double.MinValue)
                            {
                                _newAvSpeed.addValue(vehicleSpeed * 3.6);
                                cp2.Speed = vehicleSpeed * 3.6;
                            }
                            _newChartData.Add(cp2);
                            // Range strips take their start and end distances from the chart
                            // points at the rasterized range ends. Their names follow the type (1
                            // tunnel, 2 hill, 3 sprint), and their colour is the range's marker
                            // colour.
                            extraPoints = 0;
                            for (int i = 0; i < line.getRangeCount(); i++)
                            {
                                LineRange r = line.getRange(i);
                                if (r.Start > -1 && r.End > -1)
                                {
                                    int s = rangeIndex[extraPoints];
                                    extraPoints++;
                                    int e = rangeIndex[extraPoints];
                                    extraPoints++;
                                    RangeStrip strip = new RangeStrip();
                                    strip.Start = _newChartData[s].Distance;
                                    strip.End = _newChartData[e].Distance;
                                    switch (r.Type)
                                    {
                                        case 1:
                                            strip.Name = (string)App.Current.Resources["TunnelRange"];
                                            break;
                                        case 2:
                                            strip.Name = (string)App.Current.Resources["HillEval"];
                                            break;
                                        case 3:
                                            strip.Name = (string)App.Current.Resources["SprintEval"];
                                            break;
                                    }
                                    strip.Color = r.MarkerColor;
                                    _newRangeStrips.Add(strip);
                                }
                            }

                            Helper.callDelegate(onUpdateHeightProfile, new object[] { null, null });
                        }
                    }
                    catch (Exception ee)
                    {
                        Trace.WriteLine("MapEditor::executeHeightProfileThread: " + ee.Message);
                        Trace.WriteLine(ee.StackTrace);
                    }
                    _newChartDataMutex.ReleaseMutex();
                }
                else
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Handles onUpdateHeightProfile: it copies the worker's results into the bound lists under
        /// the mutex, forces the series to redraw, rebuilds the range strips and leg markers, and
        /// rescales the axes and the scrollbar.
        /// </summary>
        private void updateHeightProfile(object sender, EventArgs e)
        {
            _chartData.Clear();
            _rangeStrips.Clear();

            _newChartDataMutex.WaitOne();

            _chartData.AddRange(_newChartData);
            _rangeStrips.AddRange(_newRangeStrips);

            _newChartDataMutex.ReleaseMutex();

            // Data is assigned again and both flags are set, so each series redraws from the
            // refilled list.
            _HeightSeries.Data = _chartData;
            _HeightSeries.HardRefresh = true;
            _HeightSeries.DataChanged = true;
            _SpeedSeries.Data = _chartData;
            _SpeedSeries.HardRefresh = true;
            _SpeedSeries.DataChanged = true;
            _InclineSeries.Data = _chartData;
            _InclineSeries.HardRefresh = true;
            _InclineSeries.DataChanged = true;

            // The path length is at least 1 km and gets 1 % added; for example, 12.4 km becomes
            // 12.524 km. This value is the scroll range of the x axis.
            if (newLen < 1)
                newLen = 1;

            // Plus Puffer...
            newLen = newLen + newLen * 0.01;

            currentPathLen = newLen;

            foreach (Strip s in strips)
            {
                gChart.Series.Remove(s);
            }
            strips.Clear();
            // Each strip gets its range colour at alpha 100 of 255 and is inserted at the start of
            // the series list; each range colour must be a SolidColorBrush.
            foreach (RangeStrip rs in _rangeStrips)
            {
                Strip s = new Strip();
                s.Orientation = System.Windows.Controls.Orientation.Horizontal;
                s.StartPosition = rs.Start;
                s.EndPosition = rs.End;
                Color c = (rs.Color as SolidColorBrush).Color;
                s.StripBrush = new SolidColorBrush(Color.FromArgb(100, c.R, c.G, c.B));
                s.StripBrush.Freeze();
                s.Caption = rs.Name;
                s.Foreground = System.Windows.Media.Brushes.White;
                s.XAxis = _xAxis;
                s.YAxis = _yHeightAxis;
                strips.Add(s);

                gChart.Series.Insert(0, s);
            }

            double minHeight = _newAvHeight.Minimum;
            if (minHeight < 0)
            {
                if (Math.Round(minHeight) == WMGeo.WMGeo.NO_ELEVATION_VALUE)
                    minHeight = 0;
                minHeight = (int)(minHeight / 10.0) * 10 + 10;
                if (minHeight > 0)
                    minHeight *= -1;
            }
            else
            {
                // For non-negative data, the axis minimum is 25 m below the lowest height, but
                // never below 0.
                minHeight -= 25;
                if (minHeight < 0)
                    minHeight = 0;
            }
            double maxHeight = 1000;
            // The maximum is 25 m above the highest height, or 25 when the maximum is the
            // no-elevation marker.
            double maxValue = Math.Round(_newAvHeight.Maximum) == WMGeo.WMGeo.NO_ELEVATION_VALUE ? 25 : _newAvHeight.Maximum + 25;
            // In this block maxHeight holds the tick interval: a span under 100 gives 25, under
            // 250 gives 50, under 550 gives 100, under 2500 gives 500, and anything else 1000. For
            // example, heights of 420–780 give an axis from 395 to 805, a span of 410, and ticks
            // every 100.
            if (maxValue - minHeight < 100)
            {
                maxHeight = 25;
            }
            else if (maxValue - minHeight < 250)
            {
                maxHeight = 50;
            }
            else if (maxValue - minHeight < 550)
            {
                maxHeight = 100;
            }
            else if (maxValue - minHeight < 2500)
            {
                maxHeight = 500;
            }
            else
            {
                maxHeight = 1000;
            }

            _yHeightAxis.Minimum = minHeight;
            _yHeightAxis.Maximum = maxValue;
            _yHeightAxis.Interval = maxHeight;

            // For the grade axis, 10 % of each extreme is added outward, a span under 0.5 is
            // widened to 0.5, and the interval follows the span. For example, grades from -4 to 8
            // give -4.4 to 8.8, a span of 13.2, an interval of 2, and labels without decimals.
            maxValue = _newAvPitch.Maximum + Math.Abs(_newAvPitch.Maximum * 0.1);
            minHeight = _newAvPitch.Minimum - Math.Abs(_newAvPitch.Minimum * 0.1);
            var mmDiff = maxValue - minHeight;
            if (mmDiff < 0.5)
            {
                mmDiff = 0.5;
                maxValue = minHeight + mmDiff;
            }
            maxHeight = 1;
            if (mmDiff < 5)
            {
                maxHeight = 0.5;
            }
            else if (mmDiff < 10)
            {
                maxHeight = 1;
            }
            else if (mmDiff < 20)
            {
                maxHeight = 2;
            }
            else if (mmDiff < 40)
            {
                maxHeight = 5;
            }
            else
            {
                maxHeight = 10;
            }

            _yInclineAxis.Minimum = minHeight;
            _yInclineAxis.Maximum = maxValue;
            _yInclineAxis.Interval = maxHeight;
            if (_yInclineAxis.Interval < 1)
                _yInclineAxis.ValueStringFormat = "F1";
            else
                _yInclineAxis.ValueStringFormat = "F0";

            // The speed axis runs from 0 to 5 % above the highest speed, with an interval of up to
            // 25; the axis and its series are shown only when some chart point had a speed.
            if (_newAvSpeed.HasValues)
            {
                maxValue = _newAvSpeed.Maximum + Math.Abs(_newAvSpeed.Maximum * 0.05);
                minHeight = 0;
                mmDiff = maxValue - minHeight;
                if (mmDiff < 0.5)
                {
                    mmDiff = 0.5;
                    maxValue = minHeight + mmDiff;
                }
                maxHeight = 1;
                if (mmDiff < 5)
                {
                    maxHeight = 0.5;
                }
                else if (mmDiff < 10)
                {
                    maxHeight = 1;
                }
                else if (mmDiff < 20)
                {
                    maxHeight = 2;
                }
                else if (mmDiff < 40)
                {
                    maxHeight = 5;
                }
                else if (mmDiff < 100)
                {
                    maxHeight = 10;
                }
                else
                {
                    maxHeight = 25;
                }

                _ySpeedAxis.Minimum = minHeight;
                _ySpeedAxis.Maximum = maxValue;
                _ySpeedAxis.Interval = maxHeight;
                if (_ySpeedAxis.Interval < 1)
                    _ySpeedAxis.ValueStringFormat = "F1";
                else
                    _ySpeedAxis.ValueStringFormat = "F0";
                _ySpeedAxis.Visibility = Visibility.Visible;
                _SpeedSeries.Visibility = Visibility.Visible;
            }
            else
            {
                _ySpeedAxis.Visibility = Visibility.Collapsed;
                _SpeedSeries.Visibility = Visibility.Collapsed;
            }

            // Legs of a selected line get range markers in four cycling colours. The markers are
            // bound to the leg's StartDistance, TargetDistance and Name, so editing a leg moves
            // its marker. Network segments get no leg markers.
            Brush[] legBrushes = new Brush[] { Brushes.Blue, Brushes.Red, Brushes.Aqua, Brushes.Orange };
            foreach (RangeMarker rm in _legMarker)
                gChart.Series.Remove(rm);
            _legMarker.Clear();
            LineObject l = map.SelectedObject as LineObject;
            if (l != null)
            {
                for (int i = 0; i < l.Legs.Count; i++)
                {
                    LineLeg leg = l.Legs[i];
                    RangeMarker m = new RangeMarker();
                    m.MarkerBrush = legBrushes[i % legBrushes.Length];
                    m.SetBinding(PELLERIX.Chart.RangeMarker.StartPositionProperty, new Binding("StartDistance") { Source = leg });
                    m.SetBinding(PELLERIX.Chart.RangeMarker.EndPositionProperty, new Binding("TargetDistance") { Source = leg });
                    m.SetBinding(PELLERIX.Chart.RangeMarker.CaptionProperty, new Binding("Name") { Source = leg });
                    _legMarker.Add(m);
                    gChart.Series.Add(m);
                }
            }
            updateScrollbar();
        }

        /// <summary>
        /// Resets the selection's heights from the elevation source and allows export to change and
        /// smooth them again. The waiting overlay is shown only when the map started a reset, and
        /// Map_HeightDataLoaded hides it.
        /// </summary>
        private void btHeightData_Click(object sender, RoutedEventArgs e)
        {
            dontChangeHeight = false;
            cbSmoothing.IsChecked = true;
            if (map.resetHeightData(map.SelectedObject))
            {
                GARVATROModel.Instance.ShowWaiting(true);
            }
        }

        /// <summary>
        /// Rebuilds the selected line's heights so they never fall: each segment's rise per metre
        /// is kept, descents become flat, and heights are accumulated again from the first point.
        /// For example, 100, 90 and 95 m at 10 m spacing give slopes of -1 and 0.5, which become 0
        /// and 0.5, so the new heights are 100, 100 and 105.
        /// </summary>
        private void BtThreadmillHeights_Click(object sender, RoutedEventArgs e)
        {
            if (map.SelectedObject != null && map.SelectedObject.IsLine)
            {
                LineObject l = map.SelectedObject as LineObject;
                if (l.PointCount > 0)
                {
                    // first calculate inclines:
                    List<double> heights = new List<double>();
                    
                    for (int i = 1; i < l.PointCount; i++)
                    {
                        PointObject p = l.getPoint(i - 1);
                        PointObject pTarget = l.getPoint(i);
                        double startHeight = p.Point.Z;
                        double targetHeight = pTarget.Point.Z;
                        double dist = (pTarget.PointUTM2D - p.PointUTM2D).getNorm();
                        double h = (targetHeight - startHeight) / dist;
                        heights.Add(h > 0 ? h : 0);
                    }

                    for (int i = 1; i < l.PointCount; i++)
                    {
                        PointObject p = l.getPoint(i - 1);
                        PointObject pTarget = l.getPoint(i);
                        double dist = (pTarget.PointUTM2D - p.PointUTM2D).getNorm();
                        double currentHeight = heights[i - 1];
                        // The previous point's Z was already rewritten in the last iteration, so
                        // the heights accumulate along the line.
                        double newHeight = p.Point.Z + currentHeight * dist;
                        pTarget.Point = new Point3D(pTarget.Point.X, pTarget.Point.Y, newHeight);
                    }
                    // The rebuilt heights are kept on export.
                    dontChangeHeight = true;
                    _heightProfileNeedUpdate = true;
                }
            }
        }

        /// <summary>
        /// Scrolling moves the visible window of the x axis.
        /// </summary>
        private void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            updateXAxis();
        }

        /// <summary>
        /// Zooming out halves the factor, but never below 1.
        /// </summary>
        private void btZoomOut_Click(object sender, RoutedEventArgs e)
        {
            zoomFactor /= 2.0;
            if (zoomFactor < 1)
                zoomFactor = 1;
            updateScrollbar();
        }

        /// <summary>
        /// Zooming in doubles the factor only while the visible width stays at least 1 km; for
        /// example, a 3 km path allows factors 1 and 2 but not 4.
        /// </summary>
        private void btZoomIn_Click(object sender, RoutedEventArgs e)
        {
            double newF = zoomFactor * 2.0;
            if (currentPathLen / newF >= 1.0)
                zoomFactor = newF;
            updateScrollbar();
        }

        /// <summary>
        /// The visible window starts at the scrollbar value and spans currentPathLen / zoomFactor.
        /// The ticks follow its width, from 0.5 below 5 km up to 100 from 500 km, and labels get a
        /// decimal only for 0.5 ticks. For example, 20.2 km at factor 4 gives a 5.05 km window with
        /// ticks every 1.
        /// </summary>
        private void updateXAxis()
        {
            double width = currentPathLen / zoomFactor; // zoomFactor ist immer größer 1: wenn zoomFactor > 1, dann ist width kleiner als currentPathLen
            _xAxis.Minimum = graphScrollbar.Value;
            _xAxis.Maximum = _xAxis.Minimum + width;

            double dist = _xAxis.Maximum - _xAxis.Minimum;
            if (dist < 5)
            {
                _xAxis.Interval = 0.5;
            }
            else if (dist < 10)
            {
                _xAxis.Interval = 1;
            }
            else if (dist < 20)
            {
                _xAxis.Interval = 2;
            }
            else if (dist < 50)
            {
                _xAxis.Interval = 5;
            }
            else if (dist < 100)
            {
                _xAxis.Interval = 10;
            }
            else if (dist < 500)
            {
                _xAxis.Interval = 50;
            }
            else
            {
                _xAxis.Interval = 100;
            }

            if (_xAxis.Interval < 1)
                _xAxis.ValueStringFormat = "F1";
            else
                _xAxis.ValueStringFormat = "F0";

            gChart.Refresh();
        }

        /// <summary>
        /// Keeps the window at least 1 km wide by lowering the zoom factor to the rounded path
        /// length; for example, 3 km at factor 8 becomes factor 3. It then clamps the scroll value
        /// so the window can't pass the path end, and sets the range and page size from the window
        /// width before updating the axis.
        /// </summary>
        private void updateScrollbar()
        {
            double width = currentPathLen / zoomFactor;
            if (width < 1)
            {
                zoomFactor = Math.Round(currentPathLen);
                if (zoomFactor < 1)
                    zoomFactor = 1;
                width = currentPathLen / zoomFactor;
            }
            if (graphScrollbar.Value > currentPathLen - width)
                graphScrollbar.Value = currentPathLen - width;

            graphScrollbar.Maximum = currentPathLen - width;
            graphScrollbar.LargeChange = width;

            if (zoomFactor == 2)
                graphScrollbar.SetThumbLength(width / 2);
            else
                graphScrollbar.SetThumbLength(width);
            updateXAxis();
        }

        /// <summary>
        /// Saves the first suitable visible object as a new course once the metadata dialog is
        /// confirmed, then clears the map. A line with at least two points becomes a height profile
        /// course, and a network with at least two segments a route network course. If neither
        /// exists, an error message is shown.
        /// </summary>
        private void btCreateCourse_Click(object sender, RoutedEventArgs e)
        {
            LineObject line = null;
            RouteNetwork route = null;

            foreach (var obj in map.GeoObjectList)
            {
                // Objects are checked in list order, and the first match of either kind ends the
                // search.
                if (obj is LineObject && obj.Visible && (obj as LineObject).PointCount > 1)
                {
                    line = obj as LineObject;
                    break;
                }
                else if (obj is RouteNetwork && obj.Visible && (obj as RouteNetwork).RouteSegments.Count > 1)
                {
                    route = obj as RouteNetwork;
                    break;
                }
            }

            if (line == null && route == null)
            {
                GARVATRO.Controls.MessageBoxControl.ShowError((string)App.Current.Resources["Msg_NoVisibleLine"]);
                return;
            }

            if (line != null)
            {
                // The country comes from the start position; the loaded course's country is used
                // only when the lookup finds none.
                Point2D startPos = line.getPoint(0).PointGeo2D;
                EvvoVan.Track.Country c = GARVATROModel.Instance.DataModel.Services.GetCountry(startPos);
                string country = "";
                if (c != null)
                    country = c.ISO2;

                string title = "";
                string path = "";
                string comment1 = "";
                string comment2 = "";
                string video = "";


                title = line.Name;
                if (fromCourse != null)
                {
                    path = fromCourse.VirtualDirectory;
                    comment1 = fromCourse.Comment1;
                    comment2 = fromCourse.Comment2;
                    video = fromCourse.URLToVideo;
                    if (country == "")
                        country = fromCourse.Country;
                }

                if (EditProgramInfo.getInfo(ref title, ref path, ref comment1, ref comment2, rlv != null, ref video, true, ref country))
                {

                    GARVATRO.CourseManager.Course c2 = new GARVATRO.CourseManager.Course();
                    c2.ID = CourseManager.Manager.GenerateID();
                    c2.CourseType = CourseTypes.ctHeightProfile;
                    c2.Name = title;
                    c2.VirtualDirectory = path;
                    c2.Comment1 = comment1;
                    c2.Comment2 = comment2;
                    c2.URLToVideo = video;
                    c2.Country = country;

                    // Unlike the profile worker, export rasterizes the line's own point objects,
                    // and it passes dontChangeHeight where the worker always passes true.
                    List<Object> points = new List<Object>();
                    for (int i = 0; i < line.PointCount; i++)
                        points.Add(line.getPoint(i));

                    List<int> rangeIndex = new List<int>();

                    for (int i = 0; i < line.getRangeCount(); i++)
                    {
                        LineRange r = line.getRange(i);
                        if (r.Start > -1 && r.End > -1)
                        {
                            rangeIndex.Add(r.Start);
                            rangeIndex.Add(r.End);
                        }
                    }

                    WMGeo.WMGeo.rasterize(points, "Point", 40, dontChangeHeight, rangeIndex);

                    #region ExportBridges

                    List<int> importantIndex = new List<int>();
                    int extraPoints = 0;
                    for (int i = 0; i < line.getRangeCount(); i++)
                    {
                        LineRange r = line.getRange(i);
                        if (r.Start > -1 && r.End > -1)
                        {
                            // Each counted range gets its rasterized positions written into Start
                            // and End, which the course point marking further down reads back
                            // through getRange. Only tunnel ranges go into importantIndex.
                            r.Start = rangeIndex[extraPoints];
                            r.End = rangeIndex[extraPoints + 1];
                            if (r.Type == 1)
                            {
                                importantIndex.Add(rangeIndex[extraPoints]);
                                extraPoints++;
                                importantIndex.Add(rangeIndex[extraPoints]);
                                extraPoints++;
                            }
                            else
                            {
                                extraPoints += 2;
                            }
                        }
                    }
                    #endregion

                    // Correct Manual added Point has no resource and no UTM-Zone           
                    for (int i = 0; i < points.Count; i++)
                    {
                        // Points from the rasterizer get the line as parent, their Point assigned
                        // again, and the previous point's speed. With a previous time and a
                        // positive speed, their time is extrapolated from the distance, so 40 m at
                        // 8 m/s adds 5 s; otherwise the previous time is copied.
                        PointObject p = points[i] as PointObject;
                        if (p.Parent == null)
                        {
                            p.Parent = line;
                            p.Point = p.Point;
                            p.Speed = (points[i - 1] as PointObject).Speed;

                            if (i > 0)
                            {
                                DateTime? lastTime = (points[i - 1] as PointObject).Time;
                                if (lastTime.HasValue)
                                {
                                    if (p.Speed.HasValue && p.Speed > 0)
                                    {
                                        Vector2D v = p.PointUTM2D - (points[i - 1] as PointObject).PointUTM2D;
                                        double dist = v.getNorm();
                                        double secs = dist / p.Speed.Value;
                                        if (secs > 0)
                                            p.Time = lastTime.Value + TimeSpan.FromSeconds(secs);
                                        else
                                            p.Time = (points[i - 1] as PointObject).Time;
                                    }
                                    else
                                        p.Time = (points[i - 1] as PointObject).Time;
                                }
                            }
                        }
                    }

                    // Unless heights are kept, points without elevation get a height from the
                    // elevation source at the level chosen for the first point.
                    if (!dontChangeHeight)
                    {
                        int mapElId = map.Elevation.GetLevel((points[0] as PointObject).Point);
                        // correct all points without height, because simplify and raster changed everything...
                        for (int j = 0; j < points.Count; j++)
                        {
                            Point3D p3d = (points[j] as PointObject).Point;
                            if (p3d.Z == WMGeo.WMGeo.NO_ELEVATION_VALUE || double.IsNaN(p3d.Z))
                            {
                                p3d.Z = map.Elevation.GetHeightValue(p3d, mapElId);
                                (points[j] as PointObject).Point = p3d;
                            }
                        }
                    }


                    // Tunnel interpolation runs before smoothing, so the smoothing also applies to
                    // the interpolated inclines.
                    includeBridges(points, importantIndex);

                    if (cbSmoothing.IsChecked.Value)
                        WMGeo.WMGeo.heightSmoothing(points, "Point", filterWidth);

                    // At least: build course:
                    foreach (PointObject pt in points)
                    {
                        // Every course point starts outside any bridge; speed and time are carried
                        // over when present.
                        GARVATRO.CourseManager.CoursePoint p = new GARVATRO.CourseManager.CoursePoint();
                        p.GeoPosition = new Point2D(pt.Point.X, pt.Point.Y);
                        p.Height = pt.Point.Z;
                        if (pt.Speed.HasValue)
                            p.Speed = (float)pt.Speed.Value;
                        if (pt.Time.HasValue)
                            p.Timestamp = pt.Time.Value;
                        p.BridgeMode = Database.Common.BridgeMode.bridge_out;
                        c2.addPoint(p);

                    }


                    // Ranges are written onto the course points, mirroring the import. A tunnel
                    // from 5 to 9 marks point 5 as the left edge, 6 to 8 as inside and 9 as the
                    // right edge. Other types set RangeType on every point from Start to End
                    // inclusive. Ranges whose Start isn't below End are skipped.
                    for (int i = 0; i < line.getRangeCount(); i++)
                    {
                        LineRange r = line.getRange(i);
                        if (r.Start > -1 && r.End > -1 && r.Start < r.End)
                        {
                            if (r.Type == 1)
                            {
                                CourseManager.CoursePoint p = c2.Points[r.Start];
                                p.BridgeMode = Database.Common.BridgeMode.bridge_edge_left;
                                c2.Points[r.Start] = p;

                                p = c2.Points[r.End];
                                p.BridgeMode = Database.Common.BridgeMode.bridge_edge_right;
                                c2.Points[r.End] = p;

                                for (int j = r.Start + 1; j < r.End; j++)
                                {
                                    p = c2.Points[j];
                                    p.BridgeMode = Database.Common.BridgeMode.bridge_in;
                                    c2.Points[j] = p;
                                }
                            }
                            else
                            {
                                for (int j = r.Start; j <= r.End; j++)
                                {
                                    CourseManager.CoursePoint p = c2.Points[j];
                                    p.RangeType = (sbyte)r.Type;
                                    c2.Points[j] = p;
                                }
                            }
                        }
                    }

                    // Legs of 0.5 km or less are dropped, and the rest are converted to metres.
                    foreach (LineLeg l in line.Legs)
                    {
                        if ((l.TargetDistance - l.StartDistance) > 0.5)
                            c2.Legs.Add(new GARVATRO.CourseManager.CourseLeg() { StartDistance = l.StartDistance * 1000, TargetDistance = l.TargetDistance * 1000, Name = l.Name });
                    }

                    // Signs are tested before plain points because a SignObject is also a
                    // PointObject, as the POI import shows. Only visible objects become labels,
                    // and a sign's three colours must be solid brushes.
                    foreach (GeoObject go in map.GeoObjectList)
                    {
                        if (go is SignObject && go.Visible)
                        {
                            SignObject so = (go as SignObject);
                            GARVATRO.CourseManager.CourseLabel l = new GARVATRO.CourseManager.CourseLabel();
                            l.Name = so.Name;
                            l.Position = so.PointGeo2D;
                            l.AsSign = true;
                            l.ForegroundColor = Helper.ColorToUInt32((so.TextColor as SolidColorBrush).Color);
                            l.BackgroundColor = Helper.ColorToUInt32((so.Fill as SolidColorBrush).Color);
                            l.BorderColor = Helper.ColorToUInt32((so.Stroke as SolidColorBrush).Color);
                            c2.addLabel(l);
                        }
                        else if (go is PointObject && go.Visible)
                        {
                            PointObject po = (go as PointObject);
                            GARVATRO.CourseManager.CourseLabel l = new GARVATRO.CourseManager.CourseLabel();
                            l.Name = po.Name;
                            l.Position = po.PointGeo2D;
                            l.AsSign = false;
                            c2.addLabel(l);
                        }
                    }

                    if (rlv != null)
                    {
                        // There are two Video possibilities:
                        // either rlv is not null and contain the Video name
                        // or there is an external video and we must determine existance!
                        c2.RLVCourse = rlv;

                        // The configured video folder is chosen when the file exists, isn't
                        // already there, and that drive has more free bytes than the file;
                        // otherwise a fixed folder under the common application data directory is
                        // tried the same way. If the source is missing, or the file already sits
                        // in either folder, no copy is offered.
                        if (selectedVideo != "")
                        {
                            bool fileNotExistsAndEnoughSpace = false;
                            bool selectableAlone = true;
                            string fileAlonePath = "";
                            FileInfo f = new FileInfo(selectedVideo);
                            if (!f.Exists)
                                selectableAlone = false;
                            string knownPath = GARVATROModel.Instance.Configuration.VideoFolder;
                            if (knownPath != "" && f.Exists)
                            {
                                ulong bytesFree = 0;
                                if (File.Exists(Path.Combine(knownPath, f.Name)))
                                {
                                    selectableAlone = false;
                                }
                                else if (Helper.DriveFreeBytes(knownPath, out bytesFree) && bytesFree > (ulong)f.Length)
                                {
                                    fileAlonePath = knownPath;
                                    fileNotExistsAndEnoughSpace = true;
                                }
                            }
                            knownPath = (Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)) + @"\ELNERIO\TourConcept\Video\";
                            if (File.Exists(Path.Combine(knownPath, f.Name)))
                            {
                                fileNotExistsAndEnoughSpace = false;
                            }
                            else if (fileAlonePath == "" && selectableAlone)
                            {
                                ulong bytesFree = 0;
                                if (Helper.DriveFreeBytes(knownPath, out bytesFree) && bytesFree > (ulong)f.Length)
                                {
                                    fileAlonePath = knownPath;
                                    fileNotExistsAndEnoughSpace = true;
                                }
                            }

                            if (fileNotExistsAndEnoughSpace && fileAlonePath != "")
                            {
                                var res = GARVATROModel.Instance.MessageBox.ShowBox(string.Format((string)App.Current.Resources["Msg_CopyVideoFile"], f.Name, fileAlonePath), GARVATRO.Controls.MessageBoxControl.MessageIcon.Question, GARVATRO.Controls.MessageBoxControl.MessageButtons.YesNo);
                                if (res == GARVATRO.Controls.MessageBoxControl.MessageResult.Yes)
                                {
                                    GARVATROModel.Instance.WaitingControl.SetIsIndeterminate(false);
                                    GARVATROModel.Instance.WaitingControl.setProgress(0);
                                    GARVATROModel.Instance.WaitingControl.showWaiting((string)App.Current.Resources["Msg_CopyFile"]);

                                    // The copy runs in the background while PushFrame pumps UI
                                    // messages here, and copyProgress updates the progress bar in
                                    // the meantime. copyFinished ends the frame, so this method
                                    // resumes only after the copy.
                                    copyFrame = new DispatcherFrame();
                                    copyFrame.Continue = true;
                                    BackgroundCopy.copyFile(f.FullName, Path.Combine(fileAlonePath, f.Name), copyFinished, copyProgress);
                                    Dispatcher.PushFrame(copyFrame);
                                    copyFrame = null;
                                    GARVATROModel.Instance.WaitingControl.hideWaiting();
                                    GARVATROModel.Instance.WaitingControl.SetIsIndeterminate(true);
                                }
                            }
                        }
                    }

                    // After saving, the editor switches to training selection and empties the map.
                    CourseManager.Manager.Instance.SaveUserCourse(c2, GARVATROModel.Instance.DataModel.CurrentUser);
                    GARVATROModel.Instance.Controller.ShowTrainingSelection();

                    map.GeoObjectList.Clear();
                }
            }
            else if (route != null)
            {
                // The start position for the country lookup is the first point of the first
                // segment.
                Point2D startPos = (route.RouteSegments[0] as LineObject).getPoint(0).PointGeo2D;
                EvvoVan.Track.Country c = GARVATROModel.Instance.DataModel.Services.GetCountry(startPos);
                string country = "";
                if (c != null)
                    country = c.ISO2;

                string title = "";
                string path = "";
                string comment1 = "";
                string comment2 = "";
                string video = "";

                title = route.Name;
                if (fromCourse != null)
                {
                    path = fromCourse.VirtualDirectory;
                    comment1 = fromCourse.Comment1;
                    comment2 = fromCourse.Comment2;
                    video = fromCourse.URLToVideo;
                    if (country == "")
                        country = fromCourse.Country;
                }

                if (EditProgramInfo.getInfo(ref title, ref path, ref comment1, ref comment2, rlv != null, ref video, true, ref country))
                {

                    GARVATRO.CourseManager.Course c2 = new GARVATRO.CourseManager.Course();
                    c2.ID = CourseManager.Manager.GenerateID();
                    c2.CourseType = CourseTypes.ctRouteNetwork;
                    c2.Name = title;
                    c2.VirtualDirectory = path;
                    c2.Comment1 = comment1;
                    c2.Comment2 = comment2;
                    c2.URLToVideo = video;
                    c2.Country = country;
                    c2.StartPointID = route.StartPointID;
                    c2.EndPointID = route.EndPointID;
                    // Route points keep their IDs, which segments refer to through StartID and
                    // EndID.
                    foreach (PointObject wp in route.RoutePoints)
                    {
                        GARVATRO.CourseManager.CourseRoutePoint p = new GARVATRO.CourseManager.CourseRoutePoint();
                        p.GeoPosition = wp.PointGeo2D;
                        p.Height = wp.Point.Z;
                        p.ID = wp.ID;
                        c2.RoutePoints.Add(p);
                    }

                    // Each segment is rasterized, bridge-corrected, height-filled and smoothed as
                    // a line is, but no speed or time is written for it.
                    foreach (LineObject segmentLine in route.RouteSegments)
                    {
                        GARVATRO.CourseManager.CourseSegment segment = new GARVATRO.CourseManager.CourseSegment();

                        segment.ID = segmentLine.ID;
                        segment.StartID = segmentLine.StartPointID;
                        segment.EndID = segmentLine.EndPointID;

                        List<Object> points = new List<Object>();
                        for (int i = 0; i < segmentLine.PointCount; i++)
                            points.Add(segmentLine.getPoint(i));

                        List<int> rangeIndex = new List<int>();

                        for (int i = 0; i < segmentLine.getRangeCount(); i++)
                        {
                            LineRange r = segmentLine.getRange(i);
                            if (r.Start > -1 && r.End > -1)
                            {
                                rangeIndex.Add(r.Start);
                                rangeIndex.Add(r.End);
                            }
                        }

                        WMGeo.WMGeo.rasterize(points, "Point", 40, dontChangeHeight, rangeIndex);

                        #region ExportBridges

                        List<int> importantIndex = new List<int>();
                        int extraPoints = 0;
                        for (int i = 0; i < segmentLine.getRangeCount(); i++)
                        {
                            LineRange r = segmentLine.getRange(i);
                            if (r.Start > -1 && r.End > -1)
                            {
                                r.Start = rangeIndex[extraPoints];
                                r.End = rangeIndex[extraPoints + 1];
                                if (r.Type == 1)
                                {
                                    importantIndex.Add(rangeIndex[extraPoints]);
                                    extraPoints++;
                                    importantIndex.Add(rangeIndex[extraPoints]);
                                    extraPoints++;
                                }
                                else
                                {
                                    extraPoints += 2;
                                }
                            }
                        }
                        #endregion

                        if (!dontChangeHeight)
                        {
                            var mapId = map.Elevation.GetLevel((points[0] as PointObject).Point);
                            // correct all points without height, because simplify and raster changed everything...
                            for (int j = 0; j < points.Count; j++)
                            {
                                Point3D p3d = (points[j] as PointObject).Point;
                                if (p3d.Z == WMGeo.WMGeo.NO_ELEVATION_VALUE || double.IsNaN(p3d.Z))
                                {
                                    p3d.Z = map.Elevation.GetHeightValue(p3d, mapId);
                                    (points[j] as PointObject).Point = p3d;
                                }
                            }
                        }

                        includeBridges(points, importantIndex);

                        if (cbSmoothing.IsChecked.Value)
                            WMGeo.WMGeo.heightSmoothing(points, "Point", filterWidth);

                        // At least: build course:
                        foreach (PointObject pt in points)
                        {
                            GARVATRO.CourseManager.CoursePoint p = new GARVATRO.CourseManager.CoursePoint();
                            p.GeoPosition = new Point2D(pt.Point.X, pt.Point.Y);
                            p.Height = pt.Point.Z;
                            p.BridgeMode = Database.Common.BridgeMode.bridge_out;
                            segment.Points.Add(p);
                        }

                        for (int i = 0; i < segmentLine.getRangeCount(); i++)
                        {
                            LineRange r = segmentLine.getRange(i);
                            if (r.Start > -1 && r.End > -1 && r.Start < r.End)
                            {
                                if (r.Type == 1)
                                {
                                    CourseManager.CoursePoint p = segment.Points[r.Start];
                                    p.BridgeMode = Database.Common.BridgeMode.bridge_edge_left;
                                    segment.Points[r.Start] = p;

                                    p = segment.Points[r.End];
                                    p.BridgeMode = Database.Common.BridgeMode.bridge_edge_right;
                                    segment.Points[r.End] = p;

                                    for (int j = r.Start + 1; j < r.End; j++)
                                    {
                                        p = segment.Points[j];
                                        p.BridgeMode = Database.Common.BridgeMode.bridge_in;
                                        segment.Points[j] = p;
                                    }
                                }
                                else
                                {
                                    for (int j = r.Start; j <= r.End; j++)
                                    {
                                        CourseManager.CoursePoint p = segment.Points[j];
                                        p.RangeType = (sbyte)r.Type;
                                        segment.Points[j] = p;
                                    }
                                }
                            }
                        }

                        c2.RouteSegments.Add(segment);
                    }

                    foreach (GeoObject go in map.GeoObjectList)
                    {
                        if (go is SignObject && go.Visible)
                        {
                            SignObject so = (go as SignObject);
                            GARVATRO.CourseManager.CourseLabel l = new GARVATRO.CourseManager.CourseLabel();
                            l.Name = so.Name;
                            l.Position = so.PointGeo2D;
                            l.AsSign = true;
                            l.ForegroundColor = Helper.ColorToUInt32((so.TextColor as SolidColorBrush).Color);
                            l.BackgroundColor = Helper.ColorToUInt32((so.Fill as SolidColorBrush).Color);
                            l.BorderColor = Helper.ColorToUInt32((so.Stroke as SolidColorBrush).Color);
                            c2.addLabel(l);
                        }
                        else if (go is PointObject && go.Visible)
                        {
                            PointObject po = (go as PointObject);
                            GARVATRO.CourseManager.CourseLabel l = new GARVATRO.CourseManager.CourseLabel();
                            l.Name = po.Name;
                            l.Position = po.PointGeo2D;
                            l.AsSign = false;
                            c2.addLabel(l);
                        }
                    }

                    // Start and end IDs of 0 or below default to the first and last route point
                    // before the route is calculated; a network without route points is saved
                    // without calculating a route.
                    if (c2.RoutePoints.Count > 0)
                    {
                        if (c2.StartPointID <= 0)
                            c2.StartPointID = c2.RoutePoints[0].ID;
                        if (c2.EndPointID <= 0)
                            c2.EndPointID = c2.RoutePoints[c2.RoutePoints.Count - 1].ID;
                        c2.calculateRoute(c2.StartPointID, c2.EndPointID);
                    }

                    CourseManager.Manager.Instance.SaveUserCourse(c2, GARVATROModel.Instance.DataModel.CurrentUser);
                    GARVATROModel.Instance.Controller.ShowTrainingSelection();

                    map.GeoObjectList.Clear();
                }
            }
        }


        /// <summary>
        /// Receives copy progress and passes it to the waiting control.
        /// </summary>
        void copyProgress(int p)
        {
            GARVATROModel.Instance.WaitingControl.setProgress(p);
        }

        /// <summary>
        /// Ends the nested frame so PushFrame in btCreateCourse_Click returns; copyFrame is null
        /// outside a copy.
        /// </summary>
        void copyFinished()
        {
            if (copyFrame != null)
                copyFrame.Continue = false;
        }

        /// <summary>
        /// Only plain lines can be reversed; the undo step is stored after the change.
        /// </summary>
        private void btReverseLine_Click(object sender, RoutedEventArgs e)
        {
            GeoObject g = map.SelectedObject;
            if (g != null && g is LineObject)
            {
                (g as LineObject).Reverse();
                map.StoreUndoStep(g);
                _heightProfileNeedUpdate = true;
            }
        }

        /// <summary>
        /// Simplifies a selected line, or a selected network segment that isn't routed, then stores
        /// an undo step (the whole network in the segment case) and requests a new profile.
        /// </summary>
        private void btSimplify_Click(object sender, RoutedEventArgs e)
        {
            GeoObject g = map.SelectedObject;
            if (g != null && g is LineObject)
            {
                LineObject l = (LineObject)g;
                l.Simplify(1);
                map.StoreUndoStep(l);
                _heightProfileNeedUpdate = true;
            }
            else if (g != null && g is RouteNetwork)
            {
                RouteNetwork r = g as RouteNetwork;
                if (r.SelectedSegment != null && r.SelectedSegment is LineObject && !(r.SelectedSegment is RouteNetworkRouteSegment))
                {
                    (r.SelectedSegment as LineObject).Simplify(1);
                    map.StoreUndoStep(r);
                    _heightProfileNeedUpdate = true;
                }
            }
        }

        /// <summary>
        /// All three range toggles are cleared, and only the one whose map call succeeded is
        /// checked again, so the toolbar reflects the range mode the map actually entered. The hill
        /// and sprint handlers below work the same way.
        /// </summary>
        private void btAddTunnel_Click(object sender, RoutedEventArgs e)
        {
            btAddTunnel.IsChecked = false;
            btAddHill.IsChecked = false;
            btAddSprint.IsChecked = false;
            if (map.SetTunnel(false))
                btAddTunnel.IsChecked = true;
        }

        private void btAddHill_Click(object sender, RoutedEventArgs e)
        {
            btAddTunnel.IsChecked = false;
            btAddHill.IsChecked = false;
            btAddSprint.IsChecked = false;
            if (map.SetHill(false))
                btAddHill.IsChecked = true;
        }

        private void btAddSprint_Click(object sender, RoutedEventArgs e)
        {
            btAddTunnel.IsChecked = false;
            btAddHill.IsChecked = false;
            btAddSprint.IsChecked = false;
            if (map.SetSprint(false))
                btAddSprint.IsChecked = true;
        }

        private void btDeleteRange_Click(object sender, RoutedEventArgs e)
        {
            map.DeleteRange();
        }

        /// <summary>
        /// Zooms by a quarter level around the current map centre.
        /// </summary>
        private void rbZoomMapIn_Click(object sender, RoutedEventArgs e)
        {
            double newZoom = map.ZoomLevel + 0.25;
            map.moveTo(map.MapCenter, newZoom);
        }

        private void rbZoomMapOut_Click(object sender, RoutedEventArgs e)
        {
            double newZoom = map.ZoomLevel - 0.25;
            map.moveTo(map.MapCenter, newZoom);
        }

        private void btSplitLine_Click(object sender, RoutedEventArgs e)
        {
            map.SplitLine();
        }

        /// <summary>
        /// Ignored until the control is loaded; otherwise it works like slSmooth_ValueChanged.
        /// </summary>
        private void cbSmoothing_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded)
                return;
            filterWidth = Math.Round(slSmooth.Value);
            smoothing = cbSmoothing.IsChecked.Value;
            _heightProfileNeedUpdate = true;
        }

        /// <summary>
        /// Stores the chosen map style key in the configuration.
        /// </summary>
        private void cbMapStyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (map.SelectedMapLayer != null)
                GARVATROModel.Instance.Configuration.EditorMapStyle = map.SelectedMapLayer.Key;
        }

        /// <summary>
        /// Handles clicks on the chart. In delete mode it removes the range that contains the start
        /// point of the segment under graphXValue. In add mode it records a point snapped to the
        /// nearer segment end: the first click becomes Start and shows a marker, and the second
        /// becomes End, after which the range is added and the toggles are cleared.
        /// </summary>
        private void _HeightSeries_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (btGraphDeleteRange.IsChecked.Value)
            {
                GeoObject geoObject = map.SelectedObject;
                LineObject line = null;
                if (geoObject != null && geoObject is LineObject)
                {
                    line = geoObject as LineObject;
                }
                else if (geoObject != null && geoObject is RouteNetwork && (geoObject as RouteNetwork).SelectedSegment != null)
                {
                    line = (geoObject as RouteNetwork).SelectedSegment as LineObject;
                }
                if (line != null)
                {
                    double currentLen = 0;
                    double lastLen = 0;
                    double len = 0;
                    PointObject p = null;
                    int pLast = -1;
                    bool segmentFound = false;
                    // The segment search works as in _HeightSeries_MousePosition, keeping point
                    // indices instead of positions.
                    for (int i = 1; i < line.PointCount; i++)
                    {
                        pLast = i - 1;
                        p = line.getPoint(i - 1);
                        len = (line.getPoint(i).PointUTM2D - p.PointUTM2D).getNorm();
                        currentLen = lastLen + len / 1000.0;
                        if (lastLen <= graphXValue && currentLen >= graphXValue)
                        {
                            segmentFound = true;
                            break;
                        }
                        lastLen = currentLen;
                    }
                    if (segmentFound)
                    {
                        LineRange r = line.getRangeFromPoint(pLast);
                        if (r != null)
                        {
                            map.DeleteRange(line, r);
                            btGraphDeleteRange.IsChecked = false;
                            _heightProfileNeedUpdate = true;
                        }
                    }
                }
            }
            else if (graphLineRange != null)
            {
                GeoObject geoObject = map.SelectedObject;
                LineObject line = null;
                if (geoObject != null && geoObject is LineObject)
                {
                    line = geoObject as LineObject;
                }
                else if (geoObject != null && geoObject is RouteNetwork && (geoObject as RouteNetwork).SelectedSegment != null)
                {
                    line = (geoObject as RouteNetwork).SelectedSegment as LineObject;
                }
                if (line != null)
                {
                    double currentLen = 0;
                    double lastLen = 0;
                    double len = 0;
                    PointObject p = null;
                    int pLast = -1;
                    int pCurrent = -1;
                    bool segmentFound = false;
                    for (int i = 1; i < line.PointCount; i++)
                    {
                        pLast = i - 1;
                        pCurrent = i;
                        p = line.getPoint(i - 1);
                        len = (line.getPoint(i).PointUTM2D - p.PointUTM2D).getNorm();
                        currentLen = lastLen + len / 1000.0;
                        if (lastLen <= graphXValue && currentLen >= graphXValue)
                        {
                            segmentFound = true;
                            break;
                        }
                        lastLen = currentLen;
                    }
                    if (segmentFound)
                    {
                        int p1;
                        double d1;
                        // Snapping example: for a segment from 2.0 to 2.3 km and x = 2.2, 0.2 >
                        // 0.1, so pCurrent at 2.3 km is taken. Ties go to pLast, and segments
                        // under 1 cm always use pCurrent.
                        if (len < 0.01)
                        {
                            p1 = pCurrent;
                            d1 = currentLen;
                        }
                        else
                        {
                            if (graphXValue - lastLen > currentLen - graphXValue)
                            {
                                p1 = pCurrent;
                                d1 = currentLen;
                            }
                            else
                            {
                                p1 = pLast;
                                d1 = lastLen;
                            }
                        }

                        // A Start below zero means no point has been chosen for this range yet.
                        if (graphLineRange.Start < 0)
                        {
                            graphLineRange.Start = p1;
                            _RangeStartPosition.Visibility = Visibility.Visible;
                            _RangeStartPosition.Position = d1;
                        }
                        else
                        {
                            graphLineRange.End = p1;
                            map.AddRange(line, graphLineRange);
                            graphLineRange = null;
                            _RangeStartPosition.Visibility = Visibility.Collapsed;

                            // Unchecking the graph toggles runs their Unchecked handlers, which
                            // clear graphLineRange again and hide the marker.
                            btGraphAddHill.IsChecked = false;
                            btGraphAddSprint.IsChecked = false;
                            btGraphAddTunnel.IsChecked = false;

                            _heightProfileNeedUpdate = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The other toggles are unchecked first because their Unchecked handlers clear
        /// graphLineRange; doing it afterwards would discard the range created here. Tunnels are
        /// type 1 and blue, and need a line or a selected network segment, otherwise the toggle is
        /// unchecked again.
        /// </summary>
        private void btGraphAddTunnel_Checked(object sender, RoutedEventArgs e)
        {
            btGraphDeleteRange.IsChecked = false;
            btGraphAddSprint.IsChecked = false;
            btGraphAddHill.IsChecked = false;
            if (map.SelectedObject != null && (map.SelectedObject is LineObject ||
                map.SelectedObject is RouteNetwork && (map.SelectedObject as RouteNetwork).SelectedSegment != null))
            {
                graphLineRange = new LineRange();
                graphLineRange.Type = 1;
                graphLineRange.MarkerColor = Brushes.Blue;
            }
            else
                btGraphAddTunnel.IsChecked = false;
        }

        /// <summary>
        /// Leaving add mode drops any half-defined range and hides its start marker.
        /// </summary>
        private void btGraphAddTunnel_Unchecked(object sender, RoutedEventArgs e)
        {
            graphLineRange = null;
            _RangeStartPosition.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Delete mode needs a line or a selected network segment; it unchecks the add toggles and
        /// drops any range being defined.
        /// </summary>
        private void btGraphDeleteRange_Checked(object sender, RoutedEventArgs e)
        {
            if (map.SelectedObject != null && (map.SelectedObject is LineObject ||
                map.SelectedObject is RouteNetwork && (map.SelectedObject as RouteNetwork).SelectedSegment != null))
            {
                btGraphAddSprint.IsChecked = false;
                btGraphAddTunnel.IsChecked = false;
                btGraphAddHill.IsChecked = false;
                graphLineRange = null;
            }
            else
                btGraphDeleteRange.IsChecked = false;
        }

        private void btGraphDeleteRange_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Sprint ranges are type 3 and violet, with the same checks as the tunnel toggle.
        /// </summary>
        private void btGraphAddSprint_Checked(object sender, RoutedEventArgs e)
        {
            btGraphDeleteRange.IsChecked = false;
            btGraphAddTunnel.IsChecked = false;
            btGraphAddHill.IsChecked = false;
            if (map.SelectedObject != null && (map.SelectedObject is LineObject ||
                map.SelectedObject is RouteNetwork && (map.SelectedObject as RouteNetwork).SelectedSegment != null))
            {
                graphLineRange = new LineRange();
                graphLineRange.Type = 3;
                graphLineRange.MarkerColor = Brushes.Violet;
            }
            else
                btGraphAddSprint.IsChecked = false;
        }

        private void btGraphAddSprint_Unchecked(object sender, RoutedEventArgs e)
        {
            graphLineRange = null;
            _RangeStartPosition.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Hill ranges are type 2 and red, with the same checks as the tunnel toggle.
        /// </summary>
        private void btGraphAddHill_Checked(object sender, RoutedEventArgs e)
        {
            btGraphDeleteRange.IsChecked = false;
            btGraphAddTunnel.IsChecked = false;
            btGraphAddSprint.IsChecked = false;
            if (map.SelectedObject != null && (map.SelectedObject is LineObject ||
                map.SelectedObject is RouteNetwork && (map.SelectedObject as RouteNetwork).SelectedSegment != null))
            {
                graphLineRange = new LineRange();
                graphLineRange.Type = 2;
                graphLineRange.MarkerColor = Brushes.Red;
            }
            else
                btGraphAddHill.IsChecked = false;
        }

        private void btGraphAddHill_Unchecked(object sender, RoutedEventArgs e)
        {
            graphLineRange = null;
            _RangeStartPosition.Visibility = Visibility.Collapsed;
        }

        private void btUndo_Click(object sender, RoutedEventArgs e)
        {
            map.Undo();
        }

        /// <summary>
        /// A name edit is stored as one undo step when the box loses focus.
        /// </summary>
        private void tbName_LostFocus(object sender, RoutedEventArgs e)
        {
            map.StoreUndoStep(map.SelectedObject);
        }

        /// <summary>
        /// Sets fill, border and text colour from the chosen index; this order has to match the
        /// colour mapping in map_SelectedObjectChanged. Index 5 is the only one with a white
        /// border, on a black fill.
        /// </summary>
        private void CbSignColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int i = cbSignColor.SelectedIndex;
            if (i >= 0)
            {
                SignObject so = map.SelectedObject as SignObject;
                if (so != null)
                {
                    switch (i)
                    {
                        case 0: so.Fill = Brushes.Yellow; so.Stroke = Brushes.Black; so.TextColor = Brushes.Black; break;
                        case 1: so.Fill = Brushes.Red; so.Stroke = Brushes.Black; so.TextColor = Brushes.White; break;
                        case 2: so.Fill = Brushes.Blue; so.Stroke = Brushes.Black; so.TextColor = Brushes.White; break;
                        case 3: so.Fill = Brushes.Green; so.Stroke = Brushes.Black; so.TextColor = Brushes.White; break;
                        case 4: so.Fill = Brushes.White; so.Stroke = Brushes.Black; so.TextColor = Brushes.Black; break;
                        case 5: so.Fill = Brushes.Black; so.Stroke = Brushes.White; so.TextColor = Brushes.White; break;
                        case 6: so.Fill = Brushes.Orange; so.Stroke = Brushes.Black; so.TextColor = Brushes.White; break;
                    }
                }
            }
        }

        /// <summary>
        /// A new leg spans the whole line, from 0 to its length in kilometres, with an empty name;
        /// the list is refreshed and a profile is requested so its marker appears.
        /// </summary>
        private void BtAddLeg_Click(object sender, RoutedEventArgs e)
        {
            LineObject l = map.SelectedObject as LineObject;
            if (l != null)
            {
                l.Legs.Add(new LineLeg(0, l.LengthKM, ""));
                icLineLeg.Items.Refresh();
                _heightProfileNeedUpdate = true;
            }
        }

        /// <summary>
        /// The delete button's Tag carries the leg it belongs to.
        /// </summary>
        private void BtDelLeg_Click(object sender, RoutedEventArgs e)
        {
            LineObject l = map.SelectedObject as LineObject;
            if (l != null)
            {
                Button b = sender as Button;
                if (b != null)
                {
                    LineLeg toDelete = b.Tag as LineLeg;
                    if (toDelete != null)
                    {
                        l.Legs.Remove(toDelete);
                        icLineLeg.Items.Refresh();
                        _heightProfileNeedUpdate = true;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the name, the length, and the height and grade statistics collected by the
        /// worker's last pass.
        /// </summary>
        private void BtLineInfo_Click(object sender, RoutedEventArgs e)
        {
            LineObject l = map.SelectedObject as LineObject;
            if (l != null)
            {
                string txt = "Name: " + l.Name + "\r\n";
                txt += "Länge: " + l.LengthKM.ToString("F3") + " km\r\n";
                txt += "Höhen: " + _newAvHeight.Minimum.ToString("F1") + " - " + _newAvHeight.Maximum.ToString("F1") + " ø " + _newAvHeight.Average.ToString("F1") + " m\r\n";
                txt += "Steigung: " + _newAvPitch.Minimum.ToString("F1") + " - " + _newAvPitch.Maximum.ToString("F1") + " ø " + _newAvPitch.Average.ToString("F1") + " m";
                GARVATRO.Controls.MessageBoxControl.Show(txt);
            }
        }
    }
}
