/*
 * Builds and maintains a live course chart inside a ThreadedVisual<Border> that runs on its own
 * dispatcher: axes, the course's data series, start and target markers, and one marker per tracked
 * user. Public setters store values in the *Copy fields. Once the visual has loaded, they also
 * queue the matching chart changes on that dispatcher with BeginInvoke, so chart objects are
 * touched only on the visual's thread. Loading happens in two steps: LoadedVisual creates the axes
 * and markers, then the graph's Loaded event adds the axes and calls _updateChart. _updateChart
 * rebuilds the series by course type whenever the assigned course differs from the drawn one, and
 * _rerangeAxis recomputes the axis windows from the users' positions and the ViewScale zoom level.
 * User positions are read under the data model's reader lock and course points under the course's
 * PointsMutex.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using PELLERIX.Chart;
using PELLERIX.Common;
using Infragistics;
using Strip = PELLERIX.Chart.Strip;

using GARVATRO.CourseManager;
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO
{
    /// <summary>
    /// Suppresses analyzer rule IDE1006 (naming styles) for the class. Public members may be called
    /// from any thread. Before the visual has loaded, the graph, axes and markers are still null,
    /// so every member that touches them first checks CanAccess or graph and otherwise only records
    /// the value for the load handlers to apply.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "<Ausstehend>")]
    internal class VirtualCourseGraphIntern : IDisposable
    {
        #region Members

        /// <summary>
        /// Main course series built by _updateChart. Position overlays and the program markers use
        /// it as RelativeSeries, and _addPositionOverlay binds its ProgressPosition, so it must be
        /// assigned before overlays are added.
        /// </summary>
        private Series _series;
        /// <summary>
        /// Distance-axis start and target markers, positioned in converted units via distConv;
        /// shown for distance-bar and height-profile courses.
        /// </summary>
        private PositionMarker startMarker;
        private PositionMarker targetMarker;
        /// <summary>
        /// Time-axis counterparts of the two markers above; they take the raw StartPosition and
        /// TargetPosition values without conversion and are shown for time-based and brake-level
        /// courses.
        /// </summary>
        private PositionMarker startMarkerProgram;
        private PositionMarker targetMarkerProgram;
        /// <summary>
        /// Host that runs the chart on its own dispatcher. It is null after Dispose, which makes
        /// CanAccess false so later setters stop queueing work.
        /// </summary>
        private ThreadedVisual<Border> container = null;

        /// <summary>
        /// Created inside the LoadedVisual handler on the visual's thread and null before that, so
        /// updateChart and addPositionOverlay return early until load.
        /// </summary>
        private Graph graph;

        /// <summary>
        /// Instance converter used for the start and target marker positions; the series and range
        /// code call the shared DistanceConverter.Instance in the same way.
        /// </summary>
        private DistanceConverter distConv = new DistanceConverter();

        /// <summary>
        /// The *Copy fields keep values set from outside until the visual is loaded and are read
        /// later by the queued dispatcher work; the load handler and _updateChart apply them to the
        /// chart objects.
        /// </summary>
        private double _StartPositionCopy;
        private double _TargetPositionCopy;
        private bool _ShowPositionsCopy;

        /// <summary>
        /// The distance axis and the time axis share the bottom edge, and _updateChart shows one
        /// and hides the other by course type. _yAxis2 carries grade or inclination, _yAxis3 RPM,
        /// and _ySpeedAxis speed.
        /// </summary>
        private Axis _xAxis;
        private Axis _xTimeAxis;
        private Axis _yAxis;
        private Axis _yAxis2;
        private Axis _yAxis3;
        private Axis _ySpeedAxis;

        /// <summary>
        /// _course is the course currently drawn and is assigned only in _updateChart on the visual
        /// thread. _CourseCopy is the course most recently passed to the Course setter. Whenever
        /// the two differ, the next update or rerange pass rebuilds the series.
        /// </summary>
        private Course _course;

        private Course _CourseCopy;

        /// <summary>
        /// Last queued _rerangeAxis operation. rerangeAxis checks whether it is still Pending so
        /// that it never queues a second pass while one is waiting.
        /// </summary>
        private System.Windows.Threading.DispatcherOperation rerangeAxisOperation;

        /// <summary>
        /// Time of the last completed range computation; _rerangeAxis defers itself when called
        /// again within 100 ms. The field starts at construction time, so a pass within the first
        /// 100 ms after construction is deferred as well.
        /// </summary>
        private DateTime lastRerangeAxisCall = DateTime.Now;

        /// <summary>
        /// Zoom level read by _rerangeAxis. Values 0 to 7 select progressively wider windows around
        /// the users' positions and 8 shows the whole course, so the default starts fully zoomed
        /// out.
        /// </summary>
        private int _ViewScaleCopy = 8;
        private bool _ShowInclinationInHeightProfileCopy = true;
        private bool _ShowSpeedInHeightProfileCopy;

        /// <summary>
        /// Default brushes used until LineBrush, MinorLineBrush or TextBrush are set. The load
        /// handler copies whatever is stored here onto the axes, overriding the brushes given in
        /// the axis initializers.
        /// </summary>
        private System.Windows.Media.Brush _LineBrushCopy = Brushes.White;
        private System.Windows.Media.Brush _MinorLineBrushCopy = Brushes.LightGray;
        public System.Windows.Media.Brush _TextBrushCopy = Brushes.White;

        /// <summary>
        /// Markers created by _addPositionOverlay, one per entry in UserPositions. Each is also
        /// added to graph.Series, and _removePositionOverlay empties both.
        /// </summary>
        private List<PositionMarker> _PositionOverlays = new List<PositionMarker>();
        private bool _ShowStartTargetPositionsCopy;

        #endregion

        #region Trace Methods

        /// <summary>
        /// The four trace hooks have empty bodies, so every TraceFuncIn and TraceFuncOut call in
        /// this class has no effect. NoInlining keeps each one as a real call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void TraceFuncIn()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void TraceFuncIn(string msg)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void TraceFuncOut()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void TraceFuncOut(string msg)
        {
        }

        #endregion

        #region Construction, Destruction

        /// <summary>
        /// Only wires the LoadedVisual handler; all chart objects are created later on the visual's
        /// thread, so nothing here touches the graph's elements.
        /// </summary>
        public VirtualCourseGraphIntern()
        {
            // Must be in this order!!!
            container = new ThreadedVisual<Border>();
            container.LoadedVisual += (chart_LoadedVisual);
        }

        /// <summary>
        /// Disposes the host and nulls the reference, which turns CanAccess false; a second call
        /// finds container null and only reassigns null.
        /// </summary>
        public void Dispose()
        {
            if (container != null)
                container.Dispose();
            container = null;
        }

        /// <summary>
        /// Runs when the hosted visual has loaded. Start and target positions are read on the
        /// raising thread and captured in the lambda, so the markers start at the values set before
        /// load. Everything else is created inside BeginInvoke on the visual's dispatcher, because
        /// the chart elements belong to that thread.
        /// </summary>
        private void chart_LoadedVisual(object sender, EventArgs e)
        {
            TraceFuncIn();
            var startPos = StartPosition;
            var targetPos = TargetPosition;

            container.VisualDispatcher.BeginInvoke(() =>
            {
                TraceFuncIn("Init controls");

                // Lowers the priority of the visual's thread, so chart work competes less with
                // other threads of the process.
                Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;

                // The dictionaries are merged before any container.Visual.Resources lookups below,
                // such as the axis brushes and the label style. A key looked up before its
                // dictionary is merged would come back null.
                container.Visual.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("xResource/Brushes.xaml", UriKind.Relative) });

                container.Visual.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("xResource/Strings.xaml", UriKind.Relative) });

                container.Visual.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/PELLERIX.Chart;component/Themes/Generic.xaml", UriKind.Relative) });
                container.Visual.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("xResource/ThreadedStyles.xaml", UriKind.Relative) });

                // Loaded is subscribed before the graph becomes the container's child, so the
                // handler that adds the axes and draws the course is attached before the event can
                // fire.
                graph = new Graph();
                graph.Loaded += graph_Loaded;
                container.Visual.Child = graph;

                graph.BaseLines = true;
                graph.BaseLineBrush = _LineBrushCopy;

                // The distance axis starts hidden and the time axis visible; _updateChart switches
                // visibility by course type, and _rerangeAxis later replaces the minimum, maximum
                // and interval set here.
                _xAxis = new Axis
                {
                    Orientation = Axis.OrientationEnum.Bottom,
                    Minimum = 0,
                    ValueStringFormat = "F1",
                    ShowGrid = true,
                    GridBrush = Brushes.LightGray,
                    MainIntervalBrush = Brushes.White,
                    GridThickness = 1,
                    ShowMinorLines = true,
                    ShowMainInterval = true,
                    MainInterval = 1,
                    MinorLineCount = 4,
                    MainStrokesBrush = Brushes.White,
                    MinorStrokesBrush = Brushes.LightGray,
                    Visibility = Visibility.Hidden
                };

                _xTimeAxis = new TimeAxis
                {
                    Orientation = Axis.OrientationEnum.Bottom,
                    Minimum = 0,
                    ShowGrid = true,
                    GridBrush = Brushes.LightGray,
                    MainIntervalBrush = Brushes.White,
                    GridThickness = 1,
                    ShowMinorLines = true,
                    ShowMainInterval = true,
                    MainInterval = 60,
                    MinorLineCount = 4,
                    MainStrokesBrush = Brushes.White,
                    MinorStrokesBrush = Brushes.LightGray
                };

                _yAxis = new Axis
                {
                    Orientation = Axis.OrientationEnum.Left,
                    Minimum = 0,
                    ShowGrid = false,
                    GridBrush = Brushes.White,
                    GridThickness = 1,
                    ShowMinorLines = true,
                    MinorLineCount = 4,
                    MainStrokesBrush = Brushes.White,
                    MinorStrokesBrush = Brushes.LightGray
                };

                // The caption comes from application-level resources, not from the container's
                // merged dictionaries; the foreground given here is replaced below by
                // GradeAxisBrush from the container's resources.
                _yAxis2 = new Axis
                {
                    Orientation = Axis.OrientationEnum.Right,
                    Minimum = 0,
                    ShowGrid = false,
                    GridBrush = Brushes.White,
                    GridThickness = 1,
                    ShowMinorLines = true,
                    MinorLineCount = 4,
                    MainStrokesBrush = Brushes.Magenta,
                    MinorStrokesBrush = Brushes.Magenta,
                    Foreground = Brushes.Magenta,
                    Caption = (string)Application.Current.Resources["Axis_Grade"]
                };

                // The RPM axis has a fixed 0 to 200 range that _rerangeAxis never changes; it is
                // made visible only for courses whose points carry min/max RPM.
                _yAxis3 = new Axis
                {
                    Orientation = Axis.OrientationEnum.Right,
                    Minimum = 0,
                    Maximum = 200,
                    Interval = 50,
                    ShowGrid = false,
                    GridBrush = Brushes.White,
                    GridThickness = 1,
                    ShowMinorLines = true,
                    MinorLineCount = 4,
                    MainStrokesBrush = Brushes.Aqua,
                    MinorStrokesBrush = Brushes.Aqua,
                    Foreground = Brushes.Aqua,
                    Visibility = Visibility.Hidden,
                    ValueStringFormat = "F0",
                    Caption = (string)Application.Current.Resources["Axis_RPM"]
                };

                // This range is only a starting value. For height profiles with speed shown,
                // _rerangeAxis replaces Minimum, Maximum and Interval from the speeds in view.
                _ySpeedAxis = new Axis
                {
                    Orientation = Axis.OrientationEnum.Right,
                    Minimum = 0,
                    Maximum = 100,
                    Interval = 10,
                    ShowGrid = false,
                    GridBrush = Brushes.White,
                    GridThickness = 1,
                    ShowMinorLines = true,
                    MinorLineCount = 4,
                    MainStrokesBrush = Brushes.White,
                    MinorStrokesBrush = Brushes.LightGray,
                    Visibility = Visibility.Hidden,
                    Caption = (string)Application.Current.Resources["Axis_Speed"]
                };



                // The stored copy brushes override the initializer brushes, so values set through
                // TextBrush, MinorLineBrush and LineBrush before load are applied. The three
                // right-hand axes take their foreground from container resources instead.
                _xAxis.Foreground = _TextBrushCopy;
                _xTimeAxis.Foreground = _TextBrushCopy;
                _yAxis.Foreground = _TextBrushCopy;


                _xAxis.MinorStrokesBrush = _MinorLineBrushCopy;
                _xTimeAxis.MinorStrokesBrush = _MinorLineBrushCopy;
                _yAxis.MinorStrokesBrush = _MinorLineBrushCopy;

                _yAxis2.Foreground = (Brush)container.Visual.Resources["GradeAxisBrush"];
                _yAxis3.Foreground = (Brush)container.Visual.Resources["RPMAxisBrush"];
                _ySpeedAxis.Foreground = (Brush)container.Visual.Resources["SpeedAxisBrush"];



                _xAxis.GridBrush = _LineBrushCopy;
                _xAxis.MainStrokesBrush = _LineBrushCopy;
                _xAxis.MainIntervalBrush = _LineBrushCopy;
                _xTimeAxis.GridBrush = _LineBrushCopy;
                _xTimeAxis.MainStrokesBrush = _LineBrushCopy;
                _xTimeAxis.MainIntervalBrush = _LineBrushCopy;
                _yAxis.GridBrush = _LineBrushCopy;
                _yAxis.MainStrokesBrush = _LineBrushCopy;
                _yAxis2.GridBrush = _LineBrushCopy;
                _yAxis3.GridBrush = _LineBrushCopy;
                _ySpeedAxis.GridBrush = _LineBrushCopy;




                // Each axis binds its font size to the model singleton, so a change to
                // FullscreenGraphFontSize resizes the labels without any code here.
                _xAxis.SetBinding(Control.FontSizeProperty, new Binding("FontSizes.FullscreenGraphFontSize") { Source = GARVATROModel.Instance });
                _xTimeAxis.SetBinding(Control.FontSizeProperty, new Binding("FontSizes.FullscreenGraphFontSize") { Source = GARVATROModel.Instance });
                _yAxis.SetBinding(Control.FontSizeProperty, new Binding("FontSizes.FullscreenGraphFontSize") { Source = GARVATROModel.Instance });

                _yAxis2.SetBinding(Control.FontSizeProperty, new Binding("FontSizes.FullscreenGraphFontSize") { Source = GARVATROModel.Instance });
                _yAxis3.SetBinding(Control.FontSizeProperty, new Binding("FontSizes.FullscreenGraphFontSize") { Source = GARVATROModel.Instance });
                _ySpeedAxis.SetBinding(Control.FontSizeProperty, new Binding("FontSizes.FullscreenGraphFontSize") { Source = GARVATROModel.Instance });

                // All four markers start collapsed. _updateChart makes them visible, attaches them
                // to a series and adds them to graph.Series only when ShowStartTargetPositions and
                // the course allow it. The start markers carry MinPosition 0 and XOffset 2; the
                // target markers get their MaxPosition from the course length later.
                startMarker = new PositionMarker
                {
                    LabelStyle = (Style)container.Visual.Resources["PELLERIXChartGraphLabelStyle"],
                    EditMode = true,
                    XAxis = _xAxis,
                    TextBrush = _TextBrushCopy,
                    LineThickness = 3,
                    LineBrush = Brushes.Red,
                    Orientation = Orientation.Vertical,
                    Visibility = Visibility.Collapsed,
                    Caption = (string)Application.Current.Resources["Label_Start"],
                    MinPosition = 0,
                    XOffset = 2,
                    Position = (double)distConv.Convert(startPos, typeof(double), null, null)
                };


                targetMarker = new PositionMarker
                {
                    LabelStyle = (Style)container.Visual.Resources["PELLERIXChartGraphLabelStyle"],
                    EditMode = true,
                    XAxis = _xAxis,
                    TextBrush = _TextBrushCopy,
                    LineThickness = 3,
                    LineBrush = Brushes.Red,
                    Orientation = Orientation.Vertical,
                    Visibility = Visibility.Collapsed,
                    Caption = (string)Application.Current.Resources["Label_Target"],
                    Position = (double)distConv.Convert(targetPos, typeof(double), null, null)
                };


                startMarkerProgram = new PositionMarker
                {

                    LabelStyle = (Style)container.Visual.Resources["PELLERIXChartGraphLabelStyle"],
                    EditMode = true,
                    XAxis = _xTimeAxis,
                    TextBrush = _TextBrushCopy,
                    LineThickness = 3,
                    LineBrush = Brushes.Red,
                    Orientation = Orientation.Vertical,
                    Visibility = Visibility.Collapsed,
                    Caption = (string)Application.Current.Resources["Label_Start"],
                    MinPosition = 0,
                    XOffset = 2,
                    Position = startPos
                };

                targetMarkerProgram = new PositionMarker
                {
                    LabelStyle = (Style)container.Visual.Resources["PELLERIXChartGraphLabelStyle"],
                    EditMode = true,
                    XAxis = _xTimeAxis,
                    TextBrush = _TextBrushCopy,
                    LineThickness = 3,
                    LineBrush = Brushes.Red,
                    Orientation = Orientation.Vertical,
                    Visibility = Visibility.Collapsed,
                    Caption = (string)Application.Current.Resources["Label_Target"],
                    Position = targetPos
                };

                TraceFuncOut("Init controls");
            });

            TraceFuncOut();
        }

        /// <summary>
        /// Adds the six axes once the graph itself has loaded, then draws the course. This covers a
        /// Course assigned before load, because the Course setter's updateChart call returns early
        /// while graph is null.
        /// </summary>
        private void graph_Loaded(object sender, RoutedEventArgs e)
        {
            TraceFuncIn();

            container.VisualDispatcher.BeginInvoke(() =>
            {
                graph.Axes.Add(_xAxis);
                graph.Axes.Add(_xTimeAxis);
                graph.Axes.Add(_yAxis);
                graph.Axes.Add(_yAxis2);
                graph.Axes.Add(_yAxis3);
                graph.Axes.Add(_ySpeedAxis);

                _updateChart();
            });

            TraceFuncOut();
        }

        #endregion


        /// <summary>
        /// Stores the value first so the getter and later rebuilds see it. When loaded, the value
        /// is captured in pos before queueing, so a later set cannot change what this queued call
        /// applies. The distance marker gets the converted value and the time marker the raw one.
        /// </summary>
        public double StartPosition
        {
            get { return _StartPositionCopy; }
            set
            {
                _StartPositionCopy = value;
                if (CanAccess)
                {
                    var pos = _StartPositionCopy;
                    container.VisualDispatcher.BeginInvoke(() =>
                    {
                        startMarker.Position = (double)distConv.Convert(pos, typeof(double), null, null);
                        startMarkerProgram.Position = pos;

                    });
                }
            }
        }

        /// <summary>
        /// Same pattern as StartPosition, applied to the two target markers.
        /// </summary>
        public double TargetPosition
        {
            get { return _TargetPositionCopy; }
            set
            {
                _TargetPositionCopy = value;
                if (CanAccess)
                {
                    var pos = _TargetPositionCopy;
                    container.VisualDispatcher.BeginInvoke(() =>
                    {
                        targetMarker.Position = (double)distConv.Convert(pos, typeof(double), null, null);
                        targetMarkerProgram.Position = pos;

                    });
                }
            }
        }

        #region Positions //(member)

        /// <summary>
        /// Overlays are bound to the user objects, so position changes move them without a rebuild;
        /// only a change in the number of users needs new markers. The count check does not consult
        /// ShowPositions: with ShowPositions off the list holds 0 markers, so any users present
        /// trigger an add. The axis window is re-ranged in every case.
        /// </summary>
        public void UserPositionsChanged()
        {
            if (_PositionOverlays.Count != GARVATROModel.Instance.DataModel.UserPositions.Count)
            {
                addPositionOverlay();
            }
            rerangeAxis();
        }


        /// <summary>
        /// Turning the flag on adds markers only if none exist, so repeated true assignments add no
        /// duplicates; turning it off removes them. Both actions are queued and return early before
        /// load, leaving _updateChart to apply the flag.
        /// </summary>
        public bool ShowPositions
        {
            get { return _ShowPositionsCopy; }
            set
            {
                TraceFuncIn("Set ShowPositions(" + value.ToString() + ")");
                _ShowPositionsCopy = value;

                if (_ShowPositionsCopy)
                {
                    if (_PositionOverlays.Count == 0)
                    {
                        addPositionOverlay();
                    }
                }
                else if (!_ShowPositionsCopy)
                {
                    removePositionOverlay();
                }

                TraceFuncOut("Set ShowPositions");
            }
        }

        // MUST BE CALLED FROM DATA MODEL/VISUALS DISPATCHER ---------------- '
        private void _addPositionOverlay()
        {
            // Rebuilds one marker per user in UserPositions. Existing markers are removed first,
            // so two calls in a row still leave one set. The method returns without change when no
            // course has been assigned.
            TraceFuncIn("_addPositionOverlay");

            if (_CourseCopy == null)
            {
                TraceFuncOut("Course is null");
                return;
            }

            _removePositionOverlay();

            // AcquireReaderLock(-1) waits without timeout. The lock stays held while UserPositions
            // is iterated here and in the progress-binding loop below, and the finally block
            // releases it even if marker creation throws.
            GARVATROModel.Instance.DataModel.UserPositionsMutex.AcquireReaderLock(-1);
            try
            {

                foreach (var user in GARVATROModel.Instance.DataModel.UserPositions)
                {
                    PositionMarker PosOverlay = new PositionMarker
                    {
                        LabelStyle = (Style)container.Visual.Resources["PELLERIXChartGraphLabelStyle"],
                    };

                    // Distance-based course types put the marker on the distance axis and bind the
                    // user's DistanceConverted; every other type uses the time axis and binds the
                    // raw Distance. This list of types is the same one _rerangeAxis uses to choose
                    // its distance window.
                    if (_CourseCopy.CourseType == CourseTypes.ctHeightProfile || _CourseCopy.CourseType == CourseTypes.ctSpeedDistance || _CourseCopy.CourseType == CourseTypes.ctPowerDistance || _CourseCopy.CourseType == CourseTypes.ctHeightProfile2 || _CourseCopy.CourseType == CourseTypes.ctRouteNetwork)
                    {
                        PosOverlay.XAxis = _xAxis;
                        PosOverlay.SetBinding(PositionMarker.PositionProperty, new Binding { Path = new PropertyPath("DistanceConverted"), Source = user });
                    }
                    else
                    {
                        PosOverlay.XAxis = _xTimeAxis;
                        PosOverlay.SetBinding(PositionMarker.PositionProperty, new Binding { Path = new PropertyPath("Distance"), Source = user });
                    }

                    PosOverlay.RelativeSeries = _series;
                    PosOverlay.LineThickness = 2;
                    PosOverlay.RefreshOnPositionChanged = false;
                    PosOverlay.LineBrush = Brushes.Red;
                    PosOverlay.Orientation = Orientation.Vertical;
                    PosOverlay.TextBrush = _TextBrushCopy;

                    if (user.MarkAsOwnUser)
                    {
                        PosOverlay.FontWeight = FontWeights.Bold;
                    }

                    PosOverlay.SetBinding(PositionMarker.CaptionProperty, new Binding { Path = new PropertyPath("Username"), Source = user });

                    // The marker image shows user.UserIndex + 1, so index 0 is labelled 1. The
                    // own-user flag reduces to !StudioModus || OnlineModus: outside studio mode,
                    // or in online studio mode, it passes MarkAsOwnUser; in offline studio mode it
                    // is always false.
                    PosOverlay.MarkerBitmap = GARVATRO.Controls.PositionMarkerRenderer.RenderMarkerBitmapSource(
                        user.UserIndex + 1, 24, 24, null, true,
                        (GARVATROModel.Instance.DataModel.StudioModus == false ||
                            (GARVATROModel.Instance.DataModel.StudioModus == true && GARVATROModel.Instance.DataModel.OnlineModus == true)) ? user.MarkAsOwnUser : false,
                        user.TeamID,
                        user.DeviceType);

                    _PositionOverlays.Add(PosOverlay);


                    graph.Series.Add(PosOverlay);
                }

                // The main series' progress position is bound only outside studio mode. Bar series
                // follow the single-user position. Line series follow the first user marked as own
                // in online mode and the single-user position otherwise.
                if (!GARVATROModel.Instance.DataModel.StudioModus)
                {
                    if (_series is MultiBarSeries)
                    {
                        (_series as MultiBarSeries).SetBinding(MultiBarSeries.ProgressPositionProperty, new Binding
                        {
                            Path = new PropertyPath("DataModel.SingleUserPosition.Distance"),
                            Source = GARVATROModel.Instance
                        });
                    }
                    else if (_series is LineSeries)
                    {
                        (_series as LineSeries).RefreshOnPositionChanged = false;

                        if (GARVATROModel.Instance.DataModel.OnlineModus)
                        {
                            foreach (var user in GARVATROModel.Instance.DataModel.UserPositions)
                            {
                                if (user.MarkAsOwnUser)
                                {
                                    (_series as LineSeries).SetBinding(LineSeries.ProgressPositionProperty, new Binding
                                    {
                                        Path = new PropertyPath("Distance"),
                                        Source = user
                                    });

                                    break;
                                }
                            }
                        }
                        else
                        {

                            (_series as LineSeries).SetBinding(LineSeries.ProgressPositionProperty, new Binding
                            {
                                Path = new PropertyPath("DataModel.SingleUserPosition.Distance"),
                                Source = GARVATROModel.Instance
                            });
                        }
                    }
                }
            }
            finally
            {
                GARVATROModel.Instance.DataModel.UserPositionsMutex.ReleaseReaderLock();
            }

            TraceFuncOut("_addPositionOverlay");
        }

        /// <summary>
        /// Guards and then queues. Nothing happens before the chart exists or when no course is
        /// assigned. The real work runs later on the visual's dispatcher, so callers on other
        /// threads return at once.
        /// </summary>
        private void addPositionOverlay()
        {
            TraceFuncIn("addPositionOverlay");
            if (_xAxis == null || _CourseCopy == null || graph == null || (graph != null && !CanAccess)) return;


            container.VisualDispatcher.BeginInvoke(() => { _addPositionOverlay(); });

            TraceFuncOut("addPositionOverlay");
        }

        // MUST BE CALLED FROM DATA MODEL/VISUALS DISPATCHER ---------------- '
        private void _removePositionOverlay()
        {
            // Calls Remove on each marker before taking it out of graph.Series, then clears the
            // list so the next _addPositionOverlay starts from an empty set.
            TraceFuncIn("_removePositionOverlay");

            foreach (PositionMarker ov in _PositionOverlays)
            {
                ov.Remove();

                graph.Series.Remove(ov);

            }
            _PositionOverlays.Clear();

            TraceFuncOut("_removePositionOverlay");
        }

        private void removePositionOverlay()
        {
            // Queued in the same way as addPositionOverlay; does nothing before load or before the
            // graph exists.
            TraceFuncIn("removePositionOverlay");
            if (!CanAccess) return;
            if (graph == null) return;

            container.VisualDispatcher.BeginInvoke(() => { _removePositionOverlay(); });
            TraceFuncOut("removePositionOverlay");
        }

        #endregion

        /// <summary>
        /// The getter returns the course currently drawn, while the setter records the new course
        /// in _CourseCopy. The getter therefore returns the previous course until the queued
        /// _updateChart has run. Assigning null clears all series on that pass.
        /// </summary>
        public Course Course
        {
            get { return _course; }
            set
            {
                _CourseCopy = value;

                updateChart();
            }
        }


        /// <summary>
        /// Computes the axis windows on the visual's thread. If the course changed since the last
        /// draw, it runs the full rebuild instead, and for most course types that rebuild calls
        /// back into this method. It returns early for a null course or one without points.
        /// </summary>
        private void _rerangeAxis()
        {
            TraceFuncIn();

            if (_CourseCopy != _course &&
                _CourseCopy != null)
            {
                _updateChart();

                TraceFuncOut("Course was changed");
                return;
            }

            if (_course == null ||
                    _course.getNumberOfPoints(0) == 0)
            {
                TraceFuncIn("Course is null or no points");
                return;
            }

            // Throttle: a call less than 100 ms after the last completed pass sleeps 5 ms and
            // re-queues itself at Background priority. The operation is stored, so rerangeAxis
            // sees it pending and queues nothing extra. Example: with calls at 0 ms and 40 ms, the
            // second is retried until 100 ms have passed.
            TimeSpan used = DateTime.Now - lastRerangeAxisCall;

            if (used.TotalMilliseconds < 100)
            {
                Thread.Sleep(5);

                rerangeAxisOperation = container.VisualDispatcher.BeginInvoke(() =>
                {
                    _rerangeAxis();
                },
                System.Windows.Threading.DispatcherPriority.Background);

                return;
            }

            lastRerangeAxisCall = DateTime.Now;

            bool somethingChangedInGraph = false;

            // stopPos and endPos collect the lowest and highest tracked distance. They start at
            // the opposite extremes so the first qualifying user sets both. Offline every user
            // counts; online only the own user counts. With ShowPositions off, this loop adds
            // nothing.
            double stopPos = double.MaxValue;
            double endPos = double.MinValue;

            GARVATROModel.Instance.DataModel.UserPositionsMutex.AcquireReaderLock(-1);
            try
            {
                if (_ShowPositionsCopy)
                {
                    foreach (var user in GARVATROModel.Instance.DataModel.UserPositions)
                    {
                        if ((GARVATROModel.Instance.DataModel.OnlineModus == false) ||
                            (GARVATROModel.Instance.DataModel.OnlineModus == true && user.MarkAsOwnUser))
                        {
                            if (user.Distance < stopPos)
                            {
                                stopPos = user.Distance;
                            }

                            if (user.Distance > endPos)
                            {
                                endPos = user.Distance;
                            }
                        }
                    }
                }

                // In online non-studio mode the window is centred on the own user alone: both
                // bounds are overwritten with that distance regardless of ShowPositions. If
                // several users are marked as own, the last one in the list wins.
                if (GARVATROModel.Instance.DataModel.OnlineModus && !GARVATROModel.Instance.DataModel.StudioModus)
                {
                    foreach (var user in GARVATROModel.Instance.DataModel.UserPositions)
                    {
                        if (user.MarkAsOwnUser)
                        {
                            stopPos = user.Distance;
                            endPos = user.Distance;
                        }
                    }
                }
            }
            finally
            {
                GARVATROModel.Instance.DataModel.UserPositionsMutex.ReleaseReaderLock();
            }

            double courseStartPosition = 0;
            double courseEndPosition = double.MinValue;

            double lOffset = 0.1;

            double courseStartHeight = double.MaxValue;
            double courseEndHeight = double.MinValue;
            double lHeightInterval;

            double courseLength = 0;

            // Distance-based types convert the course length and both positions with
            // DistanceConverter, so the window below uses the distance axis's units.
            // Height-profile types take the length from getLengthInMeter and the two distance-bar
            // types from getLengthFromStepLength. Time-based types use getLengthFromStepLength
            // unconverted.
            if (_course.CourseType == CourseTypes.ctHeightProfile ||
                _course.CourseType == CourseTypes.ctHeightProfile2 ||
                _course.CourseType == CourseTypes.ctRouteNetwork)
            {
                courseLength = (double)DistanceConverter.Instance.Convert(_course.getLengthInMeter(), typeof(double), null, null);
                stopPos = (double)DistanceConverter.Instance.Convert(stopPos, typeof(double), null, null);
                endPos = (double)DistanceConverter.Instance.Convert(endPos, typeof(double), null, null);
            }
            else if (_course.CourseType == CourseTypes.ctSpeedDistance ||
                _course.CourseType == CourseTypes.ctPowerDistance)
            {
                courseLength = (double)DistanceConverter.Instance.Convert(_course.getLengthFromStepLength(), typeof(double), null, null);
                stopPos = (double)DistanceConverter.Instance.Convert(stopPos, typeof(double), null, null);
                endPos = (double)DistanceConverter.Instance.Convert(endPos, typeof(double), null, null);
            }
            else
                courseLength = _course.getLengthFromStepLength();

            // The window is centred on the midpoint of the tracked positions, and the course
            // length gets 1 % padding. Example: stopPos 2.0 and endPos 2.4 give a centre of 2.2,
            // and a length of 20 becomes 20.2.
            courseStartPosition = stopPos + ((endPos - stopPos) / 2);
            courseLength = courseLength + courseLength * 0.01;

            if (_course.CourseType == CourseTypes.ctHeightProfile ||
                _course.CourseType == CourseTypes.ctSpeedDistance ||
                _course.CourseType == CourseTypes.ctPowerDistance ||
                _course.CourseType == CourseTypes.ctHeightProfile2 ||
                _course.CourseType == CourseTypes.ctRouteNetwork)
            {
                // Auto-zoom: lWidth is the spread between the first and last tracked user. Each
                // rule raises the scale one step only if the previous rule left it at that step,
                // so the rules cascade. Example: ViewScale 0 with lWidth 2 steps to 1, 2 and 3,
                // then stops because 2 is not above 3. Scales 7 and 8 are never changed.
                double lWidth = endPos - stopPos;
                int scale = _ViewScaleCopy;
                if (lWidth > 0.5 && scale == 0) scale = 1;
                if (lWidth > 1.0 && scale == 1) scale = 2;
                if (lWidth > 1.5 && scale == 2) scale = 3;
                if (lWidth > 3 && scale == 3) scale = 4;
                if (lWidth > 4.5 && scale == 4) scale = 5;
                if (lWidth > 6 && scale == 5) scale = 6;
                if (lWidth > 9 && scale == 6) scale = 7;

                // Each case shifts the start left of the centre and pulls it back before stopPos
                // if needed. It clamps the start at 0, opens a fixed-width window, widens it to
                // reach endPos, then slides it back inside the padded course length. A course
                // shorter than the width shows 0 to width. Widths grow from 0.5 to 12, and lOffset
                // is the matching tick interval.
                switch (scale)
                {
                    case 0:
                        courseStartPosition = courseStartPosition - 0.1;
                        if (courseStartPosition > stopPos)
                            courseStartPosition = stopPos - 0.1;
                        if (courseStartPosition < 0)
                            courseStartPosition = 0;

                        courseEndPosition = courseStartPosition + 0.5;
                        if (courseEndPosition < endPos)
                            courseEndPosition = endPos + 0.1;

                        lOffset = 0.1;

                        if (courseEndPosition > courseLength)
                        {
                            courseEndPosition = courseLength;
                            courseStartPosition = courseEndPosition - 0.5;
                        }

                        if (courseLength < 0.5)
                        {
                            courseEndPosition = 0.5;
                            courseStartPosition = 0;
                        }
                        break;
                    // Example with stopPos 2.0, endPos 2.4 and centre 2.2: the start is 2.0, which
                    // is not above stopPos, the end is 3.0, and the ticks are 0.2. If the padded
                    // length were 2.525, the end is clamped to 2.525 and the start moved to 1.525,
                    // keeping the width of 1.
                    case 1:
                        courseStartPosition = courseStartPosition - 0.2;
                        if (courseStartPosition > stopPos)
                            courseStartPosition = stopPos - 0.1;
                        if (courseStartPosition < 0)
                            courseStartPosition = 0;

                        courseEndPosition = courseStartPosition + 1;
                        if (courseEndPosition < endPos)
                            courseEndPosition = endPos + 0.1;

                        lOffset = 0.2;

                        if (courseEndPosition > courseLength)
                        {
                            courseEndPosition = courseLength;
                            courseStartPosition = courseEndPosition - 1;
                        }

                        if (courseLength < 1.0)
                        {
                            courseEndPosition = 1;
                            courseStartPosition = 0;
                        }
                        break;
                    case 2:
                    // Case 2 also takes any value outside 0 to 8, such as a negative or larger
                    // ViewScale, giving the window of width 1.5.
                    default:
                        courseStartPosition = courseStartPosition - 0.3;
                        if (courseStartPosition > stopPos)
                            courseStartPosition = stopPos - 0.2;
                        if (courseStartPosition < 0)
                            courseStartPosition = 0;

                        courseEndPosition = courseStartPosition + 1.5;
                        if (courseEndPosition < endPos)
                            courseEndPosition = endPos + 0.2;

                        lOffset = 0.25;

                        if (courseEndPosition > courseLength)
                        {
                            courseEndPosition = courseLength;
                            courseStartPosition = courseEndPosition - 1.5;
                        }

                        if (courseLength < 1.5)
                        {
                            courseEndPosition = 1.5;
                            courseStartPosition = 0;
                        }
                        break;
                    case 3:
                        courseStartPosition = courseStartPosition - 0.5;
                        if (courseStartPosition > stopPos)
                            courseStartPosition = stopPos - 0.5;
                        if (courseStartPosition < 0)
                            courseStartPosition = 0;

                        courseEndPosition = courseStartPosition + 3;
                        if (courseEndPosition < endPos)
                            courseEndPosition = endPos + 0.5;

                        lOffset = 0.5;

                        if (courseEndPosition > courseLength)
                        {
                            courseEndPosition = courseLength;
                            courseStartPosition = courseEndPosition - 3;
                        }

                        if (courseLength < 3)
                        {
                            courseEndPosition = 3;
                            courseStartPosition = 0;
                        }
                        break;
                    case 4:
                        courseStartPosition = courseStartPosition - 1.0;
                        if (courseStartPosition > stopPos)
                            courseStartPosition = stopPos - 0.5;
                        if (courseStartPosition < 0)
                            courseStartPosition = 0;

                        courseEndPosition = courseStartPosition + 4.5;
                        if (courseEndPosition < endPos)
                            courseEndPosition = endPos + 0.5;

                        lOffset = 0.5;

                        if (courseEndPosition > courseLength)
                        {
                            courseEndPosition = courseLength;
                            courseStartPosition = courseEndPosition - 4.5;
                        }

                        if (courseLength < 4.5)
                        {
                            courseEndPosition = 4.5;
                            courseStartPosition = 0;
                        }
                        break;
                    case 5:
                        courseStartPosition = courseStartPosition - 1.5;
                        if (courseStartPosition > stopPos)
                            courseStartPosition = stopPos - 0.5;
                        if (courseStartPosition < 0)
                            courseStartPosition = 0;

                        courseEndPosition = courseStartPosition + 6;
                        if (courseEndPosition < endPos)
                            courseEndPosition = endPos + 0.5;

                        lOffset = 0.5;

                        if (courseEndPosition > courseLength)
                        {
                            courseEndPosition = courseLength;
                            courseStartPosition = courseEndPosition - 6;
                        }

                        if (courseLength < 6)
                        {
                            courseEndPosition = 6;
                            courseStartPosition = 0;
                        }
                        break;
                    case 6:
                        courseStartPosition = courseStartPosition - 2.0;
                        if (courseStartPosition > stopPos)
                            courseStartPosition = stopPos - 1.0;
                        if (courseStartPosition < 0)
                            courseStartPosition = 0;

                        courseEndPosition = courseStartPosition + 9;
                        if (courseEndPosition < endPos)
                            courseEndPosition = endPos + 1.0;

                        lOffset = 1;

                        if (courseEndPosition > courseLength)
                        {
                            courseEndPosition = courseLength;
                            courseStartPosition = courseEndPosition - 9;
                        }

                        if (courseLength < 9)
                        {
                            courseEndPosition = 9;
                            courseStartPosition = 0;
                        }
                        break;
                    case 7:
                        courseStartPosition = courseStartPosition - 3.0;
                        if (courseStartPosition > stopPos)
                            courseStartPosition = stopPos - 1.0;
                        if (courseStartPosition < 0)
                            courseStartPosition = 0;

                        courseEndPosition = courseStartPosition + 12;
                        if (courseEndPosition < endPos)
                            courseEndPosition = endPos + 1.0;

                        lOffset = 1;

                        if (courseEndPosition > courseLength)
                        {
                            courseEndPosition = courseLength;
                            courseStartPosition = courseEndPosition - 12;
                        }

                        if (courseLength < 12)
                        {
                            courseEndPosition = 12;
                            courseStartPosition = 0;
                        }
                        break;
                    // Scale 8 shows the whole padded course. The tick interval is one tenth of the
                    // power of ten nearest the length on a log scale. A length of 42.42 has log10
                    // 1.63, which plus 0.5 floors to 2, so ticks fall every 10; a length of 3.03
                    // gives ticks every 0.1.
                    case 8:
                        courseStartPosition = 0;
                        courseEndPosition = courseLength;
                        lOffset = Math.Pow(10, Math.Floor(0.5 +
                            Math.Log10(courseEndPosition)) - 1);
                        break;
                }
            }
            else
            {
                // Time-based courses work in seconds, and the switch uses ViewScale directly,
                // without the auto-zoom. courseCenterPosition is the midpoint of the tracked
                // positions. If none were tracked, that midpoint is negative infinity in double
                // arithmetic, and the clamp to 0 starts the window at the course start.
                double courseCenterPosition = courseStartPosition;
                // These defaults remain when ViewScale matches no case below: the window runs from
                // 0 to 30 past the truncated last position, with ticks every 300.
                courseEndPosition = (int)endPos + 30;

                courseStartPosition = 0;
                lOffset = 300;

                switch (_ViewScaleCopy)
                {
                    // Example for scale 0 with tracked positions 400 and 500: the centre is 450
                    // and the start 390, which is not after 400. The end is 690, a 300-second
                    // window, with ticks every 60. In this branch the window end is not clamped to
                    // the course length.
                    case 0:
                        courseStartPosition = courseCenterPosition - 60.0;
                        if (courseStartPosition > stopPos)
                            courseStartPosition = stopPos - 30.0;
                        if (courseStartPosition < 0)
                            courseStartPosition = 0;

                        courseEndPosition = courseStartPosition + 300; // 5 Min
                        lOffset = 60;
                        break;

                    case 1:
                        courseStartPosition = courseCenterPosition - 120;
                        if (courseStartPosition > stopPos)
                            courseStartPosition = stopPos - 60.0;
                        if (courseStartPosition < 0)
                            courseStartPosition = 0;

                        courseEndPosition = courseStartPosition + 600; // 10 Min
                        lOffset = 120;
                        break;
                    case 2:
                        courseStartPosition = courseCenterPosition - 300;
                        if (courseStartPosition > stopPos)
                            courseStartPosition = stopPos - 60.0;
                        if (courseStartPosition < 0)
                            courseStartPosition = 0;

                        courseEndPosition = courseStartPosition + 900; // 15 Min
                        lOffset = 150;
                        break;
                    case 3:
                        courseStartPosition = courseCenterPosition - 300;
                        if (courseStartPosition > stopPos)
                            courseStartPosition = stopPos - 60.0;
                        if (courseStartPosition < 0)
                            courseStartPosition = 0;

                        courseEndPosition = courseStartPosition + 1800; // 30 Min
                        lOffset = 150;
                        break;

                    case 4:
                        courseStartPosition = courseCenterPosition - 600; // 10 Min
                        if (courseStartPosition > stopPos)
                            courseStartPosition = stopPos - 120;
                        if (courseStartPosition < 0)
                            courseStartPosition = 0;

                        courseEndPosition = courseStartPosition + 2700; // 45 Min
                        lOffset = 300;
                        break;
                    case 5:
                        courseStartPosition = courseCenterPosition - 600;
                        if (courseStartPosition > stopPos)
                            courseStartPosition = stopPos - 120;
                        if (courseStartPosition < 0)
                            courseStartPosition = 0;

                        courseEndPosition = courseStartPosition + 3600; // 1 Hour
                        lOffset = 600;
                        break;
                    case 6:
                        courseStartPosition = courseCenterPosition - 900;
                        if (courseStartPosition > stopPos)
                            courseStartPosition = stopPos - 120;
                        if (courseStartPosition < 0)
                            courseStartPosition = 0;

                        courseEndPosition = courseStartPosition + 5400; // 1 1/2 Hours
                        lOffset = 600;
                        break;
                    case 7:
                        courseStartPosition = courseCenterPosition - 900;
                        if (courseStartPosition > stopPos)
                            courseStartPosition = stopPos - 120;
                        if (courseStartPosition < 0)
                            courseStartPosition = 0;

                        courseEndPosition = courseStartPosition + 7200; // 2 Hours
                        lOffset = 900;
                        break;
                    // For the whole course, the tick spacing comes from the length; 3600 / 4 is
                    // integer division and gives 900. Example: 2000 seconds is below 3600, so
                    // ticks fall every 600.
                    case 8:
                        courseStartPosition = 0;
                        courseEndPosition = courseLength;
                        if (courseEndPosition < 300)
                            lOffset = 60;
                        else if (courseEndPosition < 3600 / 4)
                            lOffset = 150;
                        else if (courseEndPosition < 3600)
                            lOffset = 600;
                        else if (courseEndPosition < 7200)
                            lOffset = 900;
                        else if (courseEndPosition >= 7200)
                            lOffset = 1800;
                        break;
                }

                // Keeps the furthest tracked position inside the window, 30 seconds before its
                // end, for every scale.
                if (courseEndPosition < endPos)
                    courseEndPosition = endPos + 30;
            }

            // Height profiles compute their y-ranges from the points inside the window only. Each
            // point's distance is converted the same way as the window bounds. firstRun2 lets the
            // first point in the window seed the minimum height, incline and speed.
            if (_course.CourseType == CourseTypes.ctHeightProfile ||
                _course.CourseType == CourseTypes.ctHeightProfile2 ||
                _course.CourseType == CourseTypes.ctRouteNetwork)
            {
                //With Height Profile)
                double courseStartIncline = double.MaxValue;
                double courseEndIncline = double.MinValue;

                double minSpeed = double.MaxValue;
                double maxSpeed = double.MinValue;
                double lSpeedInterval = 5;

                bool firstRun2 = true;

                double lInclineInterval = 5;

                // Reader lock on the course points for the scan, released right after the loop.
                _course.PointsMutex.AcquireReaderLock(-1);

                foreach (CoursePoint p in _course.Points)
                {
                    if ((double)DistanceConverter.Instance.Convert(p.DistanceFromStart, typeof(double), null, null) >= courseStartPosition &&
                        (double)DistanceConverter.Instance.Convert(p.DistanceFromStart, typeof(double), null, null) <= courseEndPosition)
                    {
                        if ((double)p.Height > courseEndHeight)
                            courseEndHeight = p.Height;

                        if ((double)p.Height < courseStartHeight || firstRun2)
                            courseStartHeight = p.Height;

                        if ((double)p.Inclination > courseEndIncline)
                            courseEndIncline = p.Inclination;

                        if ((double)p.Inclination < courseStartIncline || firstRun2)
                            courseStartIncline = p.Inclination;

                        if ((double)p.Speed > maxSpeed)
                            maxSpeed = p.Speed;

                        if ((double)p.Speed < minSpeed || firstRun2)
                            minSpeed = p.Speed;

                        firstRun2 = false;
                    }
                }
                _course.PointsMutex.ReleaseReaderLock();

                // A negative minimum is truncated toward zero to a multiple of 10, then 10 is
                // subtracted: -37 gives -30 - 10 = -40, and -5 gives 0 - 10 = -10. A non-negative
                // minimum loses 25 and is clamped at 0: 120 gives 95, and 10 gives 0. The maximum
                // always gains 25.
                if (courseStartHeight < 0)
                {
                    courseStartHeight = (int)(courseStartHeight / 10) * 10 - 10;

                    if (courseStartHeight > 0)
                        courseStartHeight *= -1;
                }
                else
                {
                    courseStartHeight = courseStartHeight - 25;
                    if (courseStartHeight < 0)
                        courseStartHeight = 0;
                }
                courseEndHeight = courseEndHeight + 25;

                // The tick interval grows with the height span; if that still gives more than 20
                // ticks, a power of ten from the span's logarithm is used. Example: 95 to 325
                // spans 230, so ticks fall every 50. A span of 50000 first gets 1000, which is 50
                // ticks, then 10^(floor(0.5 + 4.70) - 1) = 10000.
                double HeightDifference = courseEndHeight - courseStartHeight;
                if (HeightDifference < 50)
                    lHeightInterval = 10;
                else if (HeightDifference < 100)
                    lHeightInterval = 25;
                else if (HeightDifference < 250)
                    lHeightInterval = 50;
                else if (HeightDifference < 550)
                    lHeightInterval = 100;
                else if (HeightDifference < 2500)
                    lHeightInterval = 500;
                else lHeightInterval = 1000;

                if (HeightDifference / lHeightInterval > 20)
                    lHeightInterval = Math.Pow(10, Math.Floor(0.5 + Math.Log10(HeightDifference)) - 1);

                // Incline and speed ranges are padded outward by 5 % of their own magnitude at
                // both ends, then get intervals from the same span buckets. Example: inclines -3
                // to 8 become -3.15 to 8.4, a span of 11.55, so ticks fall every 2.
                courseEndIncline = courseEndIncline + Math.Abs(courseEndIncline * 0.05);
                courseStartIncline = courseStartIncline - Math.Abs(courseStartIncline * 0.05);

                double InclineDifference = courseEndIncline - courseStartIncline;
                lInclineInterval = 1;
                if (InclineDifference < 5)
                    lInclineInterval = 0.5;
                else if (InclineDifference < 10)
                    lInclineInterval = 1;
                else if (InclineDifference < 20)
                    lInclineInterval = 2;
                else if (InclineDifference < 40)
                    lInclineInterval = 5;
                else lInclineInterval = 10;

                if (InclineDifference / lInclineInterval > 20)
                    lInclineInterval = Math.Pow(10, Math.Floor(0.5 + Math.Log10(InclineDifference)) - 1);

                maxSpeed += Math.Abs(maxSpeed * 0.05);
                minSpeed -= Math.Abs(minSpeed * 0.05);

                double speedDifference = maxSpeed - minSpeed;
                lSpeedInterval = 1;
                if (speedDifference < 5)
                    lSpeedInterval = 0.5;
                else if (speedDifference < 10)
                    lSpeedInterval = 1;
                else if (speedDifference < 20)
                    lSpeedInterval = 2;
                else if (speedDifference < 40)
                    lSpeedInterval = 5;
                else lSpeedInterval = 10;

                if (speedDifference / lSpeedInterval > 20)
                    lSpeedInterval = Math.Pow(10, Math.Floor(0.5 + Math.Log10(speedDifference)) - 1);

                // Axis values are written only when they differ, and any write marks the graph for
                // a refresh. Math.Round rounds half to even, so the example above ends at
                // Round(8.9) = 9 and starts at Round(-3.65) = -4. Intervals below 1 switch the
                // labels to one decimal.
                if (_ShowInclinationInHeightProfileCopy)
                {
                    if (_yAxis2.Maximum != Math.Round(courseEndIncline + 0.5))
                    {
                        _yAxis2.Maximum = Math.Round(courseEndIncline + 0.5);
                        somethingChangedInGraph = true;
                    }

                    if (_yAxis2.Minimum != Math.Round(courseStartIncline - 0.5))
                    {
                        _yAxis2.Minimum = Math.Round(courseStartIncline - 0.5);
                        somethingChangedInGraph = true;
                    }

                    if (_yAxis2.Interval != lInclineInterval)
                    {
                        _yAxis2.Interval = lInclineInterval;

                        if (lInclineInterval < 1)
                            _yAxis2.ValueStringFormat = "F1"; else
                            _yAxis2.ValueStringFormat = "F0";

                        somethingChangedInGraph = true;
                    }

                    // the axis range must not be zero
                    if (_yAxis2.Maximum - _yAxis2.Minimum == 0) _yAxis2.Maximum = _yAxis2.Minimum + 1;
                }

                // Same update for the speed axis. Each right-hand axis is re-ranged only while its
                // flag is on.
                if (_ShowSpeedInHeightProfileCopy)
                {
                    if (_ySpeedAxis.Maximum != Math.Round(maxSpeed + 0.5))
                    {
                        _ySpeedAxis.Maximum = Math.Round(maxSpeed + 0.5);
                        somethingChangedInGraph = true;
                    }

                    if (_ySpeedAxis.Minimum != Math.Round(minSpeed - 0.5))
                    {
                        _ySpeedAxis.Minimum = Math.Round(minSpeed - 0.5);
                        somethingChangedInGraph = true;
                    }

                    if (_ySpeedAxis.Interval != lSpeedInterval)
                    {
                        _ySpeedAxis.Interval = lSpeedInterval;

                        if (lSpeedInterval < 1)
                            _ySpeedAxis.ValueStringFormat = "F1";
                        else
                            _ySpeedAxis.ValueStringFormat = "F0";

                        somethingChangedInGraph = true;
                    }

                    // the axis range must not be zero
                    if (_ySpeedAxis.Maximum - _ySpeedAxis.Minimum == 0) _ySpeedAxis.Maximum = _ySpeedAxis.Minimum + 1;
                }
            }
            else if (_course.CourseType == CourseTypes.ctWalking || _course.CourseType == CourseTypes.ctRunning || _course.CourseType == CourseTypes.ctSpeedDistance)
            {
                // Walking, running and speed-distance courses get a fixed left axis from 0 to 25
                // with ticks every 5.
                courseStartHeight = 0;
                courseEndHeight = 25;
                lHeightInterval = 5;
            }
            else
            {
                // For the other types, the left axis follows the kind of data. Power is sized from
                // the highest Watt, rounded up to 200, 400 or 600; speed, brake level and the
                // remaining cases get fixed ranges. Example: a highest Watt of 350 is above 200
                // but not above 400, so the axis runs 0 to 400 with ticks every 100.
                if (_course.AllPointsWithWatt)
                {
                    _course.PointsMutex.AcquireReaderLock(-1);

                    // Scans every point, not only those in the window, so the power range covers
                    // the whole course.
                    foreach (CoursePoint p in _course.Points)
                    {
                        if ((double)p.Watt > courseEndHeight)
                            courseEndHeight = p.Watt;
                    }
                    _course.PointsMutex.ReleaseReaderLock();

                    courseStartHeight = 0;
                    if (courseEndHeight > 400)
                    {
                        courseEndHeight = 600;
                        lHeightInterval = 200;
                    }
                    else if (courseEndHeight > 200)
                    {
                        courseEndHeight = 400;
                        lHeightInterval = 100;
                    }
                    else
                    {
                        courseEndHeight = 200;
                        lHeightInterval = 50;
                    }
                }
                else if (_course.AllPointsWithSpeed)
                {
                    courseStartHeight = 0;
                    courseEndHeight = 25;
                    lHeightInterval = 5;
                }
                else if (_course.AllPointsWithBrakeLevel)
                {
                    courseStartHeight = 0;
                    courseEndHeight = 30;
                    lHeightInterval = 5;
                }
                else
                {
                    courseStartHeight = 0;
                    courseEndHeight = 200;
                    lHeightInterval = 50;
                }
            }

            // Time-based types write the time axis and all others the distance axis, rounded to
            // three decimals. A zero-width window gets 1 added to Maximum, so the axis range is
            // never empty.
            if (_course.CourseType == CourseTypes.ctFitness ||
                _course.CourseType == CourseTypes.ctSport ||
                _course.CourseType == CourseTypes.ctPulse ||
                _course.CourseType == CourseTypes.ctWalking ||
                _course.CourseType == CourseTypes.ctRunning ||
                _course.CourseType == CourseTypes.ctBrakeLevel)
            {
                if (_xTimeAxis.Maximum != courseEndPosition ||
                    _xTimeAxis.Minimum != courseStartPosition ||
                    _xTimeAxis.Interval != lOffset)
                {
                    _xTimeAxis.Maximum = courseEndPosition + (courseEndPosition - courseStartPosition == 0 ? 1 : 0);
                    _xTimeAxis.Minimum = courseStartPosition;
                    _xTimeAxis.Interval = lOffset;
                    somethingChangedInGraph = true;
                }
            }
            else
            {
                if (_xAxis.Maximum != Math.Round(courseEndPosition, 3) ||
                    _xAxis.Minimum != Math.Round(courseStartPosition, 3) ||
                    _xAxis.Interval != lOffset)
                {
                    _xAxis.Maximum = (Math.Round(courseEndPosition, 3)) + (courseEndPosition - courseStartPosition == 0 ? 1 : 0);
                    _xAxis.Minimum = Math.Round(courseStartPosition, 3);
                    _xAxis.Interval = lOffset;
                    somethingChangedInGraph = true;
                }
            }

            // The left axis gets the computed range with a 0.5 rounding margin. Example: 95 to 325
            // becomes Round(94.5) = 94 to Round(325.5) = 326, since Math.Round rounds half to
            // even.
            if (_yAxis.Maximum != Math.Round(courseEndHeight + 0.5) ||
                _yAxis.Minimum != Math.Round(courseStartHeight - 0.5) ||
                _yAxis.Interval != lHeightInterval)
            {
                _yAxis.Maximum = Math.Round(courseEndHeight + 0.5) + (courseEndHeight - courseStartHeight == 0 ? 1 : 0);
                _yAxis.Minimum = Math.Round(courseStartHeight - 0.5);
                _yAxis.Interval = lHeightInterval;
                somethingChangedInGraph = true;
            }

            // With no axis change, a redraw is still needed if any overlay reports a moved
            // position. The overlays are created with RefreshOnPositionChanged false, so this pass
            // is where their movement leads to a refresh.
            if (!somethingChangedInGraph)
            {
                foreach (var marker in _PositionOverlays)
                {
                    if (marker.PositionHasChanged)
                    {
                        somethingChangedInGraph = true;
                        break;
                    }
                }
            }

            if (somethingChangedInGraph)
            {
                graph.Refresh();
            }

            TraceFuncOut();
        }

        /// <summary>
        /// Entry point from any thread. A changed course triggers a queued full update instead.
        /// Otherwise at most one range pass is kept pending: a new one is queued at Background
        /// priority only when the last operation is missing or no longer pending, so bursts of
        /// position updates collapse into one pass.
        /// </summary>
        private void rerangeAxis()
        {
            TraceFuncIn();

            if (_CourseCopy != _course &&
                _CourseCopy != null)
            {
                updateChart();

                TraceFuncOut("Course changed");
                return;
            }

            if (_course == null ||
                    _course.getNumberOfPoints(0) == 0 ||
                    graph == null ||
                    !CanAccess)
            {
                TraceFuncOut("Course is null or no points");
                return;
            }

            if (rerangeAxisOperation == null ||
                rerangeAxisOperation.Status != System.Windows.Threading.DispatcherOperationStatus.Pending)
            {
                rerangeAxisOperation = container.VisualDispatcher.BeginInvoke(() =>
                {
                    _rerangeAxis();
                },
                System.Windows.Threading.DispatcherPriority.Background);
            }

            TraceFuncOut();
        }

        #region Edit before starting session (Base time or distance)

        /// <summary>
        /// Sets EditMode on all four markers together. It has no effect before load, and the
        /// markers are created with EditMode true.
        /// </summary>
        public void SetEditStartTargetPositions(bool edit)
        {
            if (CanAccess)
            {
                container.VisualDispatcher.BeginInvoke(() =>
                {
                    startMarker.EditMode = edit;
                    targetMarker.EditMode = edit;

                    startMarkerProgram.EditMode = edit;
                    targetMarkerProgram.EditMode = edit;
                });
            }
        }

        #endregion


        /// <summary>
        /// Rebuilds the chart on the visual's thread. Series are rebuilt only when the assigned
        /// course differs from the drawn one; otherwise only the position overlays are recreated.
        /// AutoRefresh is switched off so that all the series changes are drawn by the single
        /// Refresh at the end.
        /// </summary>
        private void _updateChart()
        {
            TraceFuncIn();

            graph.AutoRefresh = false;

            // A null course clears everything, including the start and target markers, because
            // they live in graph.Series.
            if (_CourseCopy == null)
            {
                _course = null;

                _removePositionOverlay();
                graph.Series.Clear();
            }
            else if (_CourseCopy != _course &&
                _CourseCopy != null)
            {
                _course = _CourseCopy;

                // Series.Clear also removes the start and target markers; each branch re-adds them
                // if they are to be shown. calculateDistances runs before any series or range pass
                // reads DistanceFromStart.
                _removePositionOverlay();
                graph.Series.Clear();

                _course.calculateDistances();

                // Time-based programs draw bars along the time axis with a lime left axis.
                // valueMax names the point property the bars plot and also selects the axis
                // caption and range below.
                if (_course.CourseType == CourseTypes.ctFitness ||
                    _course.CourseType == CourseTypes.ctSport ||
                    _course.CourseType == CourseTypes.ctPulse ||
                    _course.CourseType == CourseTypes.ctWalking ||
                    _course.CourseType == CourseTypes.ctRunning)
                {
                    //Set Visibility of Axis
                    _xTimeAxis.Visibility = Visibility.Visible;
                    _xAxis.Visibility = Visibility.Hidden;

                    _yAxis.ValueStringFormat = "F0";
                    _yAxis.Minimum = 0;

                    _yAxis.Foreground = Brushes.Lime;
                    _yAxis.MinorStrokesBrush = Brushes.Lime;
                    _yAxis.MainStrokesBrush = Brushes.Lime;

                    string valueMax = "";

                    switch (_course.CourseType)
                    {
                        case CourseTypes.ctFitness:
                        case CourseTypes.ctSport:
                            valueMax = "Watt";

                            _yAxis.Caption = (string)Application.Current.Resources["Axis_Power"];
                            break;
                        case CourseTypes.ctRunning:
                        case CourseTypes.ctWalking:
                            valueMax = "Speed";
                            if (GARVATROModel.Instance.DataModel.CurrentUser != null && GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == RouteUnit.Miles)
                            {
                                _yAxis.Caption = (string)Application.Current.Resources["Axis_Speed_Miles"];
                            }
                            else
                            {
                                _yAxis.Caption = (string)Application.Current.Resources["Axis_Speed"];
                            }
                            break;
                        // Pulse programs plot the first kind of data found, in this order: Watt if
                        // all points have it, Speed or BrakeLevel if any point has it, and Pulse
                        // with a red axis otherwise.
                        case CourseTypes.ctPulse:
                            if (_course.AllPointsWithWatt)
                            {
                                valueMax = "Watt";
                                _yAxis.Caption = (string)Application.Current.Resources["Axis_Power"];
                            }
                            else if (_course.AnyPointsWithSpeed)
                            {
                                valueMax = "Speed";

                                if (GARVATROModel.Instance.DataModel.CurrentUser != null && GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == RouteUnit.Miles)
                                {
                                    _yAxis.Caption = (string)Application.Current.Resources["Axis_Speed_Miles"];
                                }
                                else
                                {
                                    _yAxis.Caption = (string)Application.Current.Resources["Axis_Speed"];
                                }
                            }
                            else if (_course.AnyPointsWithBrakeLevel)
                            {
                                valueMax = "BrakeLevel";
                                _yAxis.Caption = (string)Application.Current.Resources["Axis_BrakeLevel"];
                            }
                            else
                            {
                                _yAxis.Foreground = Brushes.Red;
                                _yAxis.MinorStrokesBrush = Brushes.Red;
                                _yAxis.MainStrokesBrush = Brushes.Red;

                                valueMax = "Pulse";
                                _yAxis.Caption = (string)Application.Current.Resources["Axis_Pulse"];
                            }

                            break;
                    }

                    // These maxima are only starting values. The _rerangeAxis call at the end of
                    // this branch recomputes the left axis from the course and replaces them when
                    // its range differs. For power with a device present, gradientMax follows the
                    // device's MaxValue.
                    double gradientMax = 600;

                    if (valueMax == "Watt")
                    {
                        if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
                        {
                            _yAxis.Maximum = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                            gradientMax = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                        }
                        else
                        {
                            _yAxis.Maximum = 600;
                        }
                        _yAxis.Interval = 100;
                    }
                    else if (valueMax == "Speed")
                    {
                        _yAxis.ValueStringFormat = "F1";
                        _yAxis.Maximum = 20;
                        gradientMax = 20;
                        _yAxis.Interval = 2.5;
                    }
                    else if (valueMax == "BrakeLevel")
                    {
                        gradientMax = 30;
                        _yAxis.Maximum = 30;
                        _yAxis.Interval = 5;
                    }
                    else if (valueMax == "Pulse")
                    {
                        _yAxis.Maximum = 200;
                        gradientMax = 200;
                        _yAxis.Interval = 50;
                    }


                    // Inclination bars are added for cross ergometers with inclination, using the
                    // device's range, and for treadmills, keeping the 0 to 20 defaults. Pulse
                    // plots never show them.
                    bool showInclination = false;
                    double minInclination = 0;
                    double maxInclination = 20;
                    if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
                    {
                        if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometerWithInclination)
                        {
                            showInclination = true;
                            minInclination = GARVATROModel.Instance.DataModel.CurrentDevice.MinInclination;
                            maxInclination = GARVATROModel.Instance.DataModel.CurrentDevice.MaxInclination;
                        }
                        else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
                        {
                            showInclination = true;
                        }
                    }

                    if (valueMax == "Pulse")
                        showInclination = false;

                    // Evaluation ranges with a Type above 3 become translucent horizontal strips
                    // between their start and end on the time axis. Types 4, 5 and 6 get a
                    // caption; a higher type gets a strip without one.
                    if (_course.EvalRanges != null)
                    {
                        foreach (CourseRange r in _course.EvalRanges)
                        {
                            if (r.Type > 3)
                            {
                                Strip warmup = new Strip
                                {
                                    XAxis = _xTimeAxis,
                                    YAxis = _yAxis,
                                    Orientation = Orientation.Horizontal,
                                    StartPosition = r.StartDistance,
                                    EndPosition = r.EndDistance,
                                    StripBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(32, 255, 255, 255)),
                                    FontSize = GARVATROModel.Instance.FontSizes.LargeFontSize,
                                    FontWeight = FontWeights.Bold,
                                    Foreground = new SolidColorBrush(GARVATROModel.Instance.Colors.LightTextColor),
                                    HorizontalContentAlignment = HorizontalAlignment.Center,
                                };

                                switch (r.Type)
                                {
                                    case 4:
                                        warmup.Caption = GARVATROModel.GetResource("WarmUpEvalRange");
                                        break;
                                    case 5:
                                        warmup.Caption = GARVATROModel.GetResource("CoolDownEvalRange");
                                        break;
                                    case 6:
                                        warmup.Caption = GARVATROModel.GetResource("RecoverEvalRange");
                                        break;
                                }

                                graph.Series.Add(warmup);
                            }
                        }
                    }

                    // Each bar's x position comes from DistanceFromStart and its width from
                    // StepLength, both read from the course points under PointsMutex.
                    MultiBarSeries serie = new MultiBarSeries
                    {
                        Data = _course.Points,
                        DataMutex = _course.PointsMutex,
                        XMember = "DistanceFromStart",
                        LengthMember = "StepLength",
                        XAxis = _xTimeAxis,
                    };

                    // The brushes are frozen, which makes them immutable and usable from threads
                    // other than the one that created them.
                    var wattFillBrush = new LinearGradientBrush();
                    wattFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 0, 255, 0), 0));
                    wattFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 0), 0.5));
                    wattFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 0, 0), 1));
                    wattFillBrush.Freeze();

                    LinearGradientBrush wattPassedFillBrush = new LinearGradientBrush();
                    wattPassedFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 150, 150, 150), 0));
                    wattPassedFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 225, 225, 225), 0.5));
                    wattPassedFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 78, 78, 78), 1));
                    wattPassedFillBrush.Freeze();

                    // With inclination shown, the value bar takes 0.7 of the step width and the
                    // inclination bar the remaining 0.3. Speed values pass through
                    // SpeedValueConverter; other kinds are plotted unconverted.
                    serie.Bars.Add(new Bar
                    {
                        YAxis = _yAxis,
                        BarBorderThickness = 1,
                        BarBorderBrush = Brushes.Green,
                        BarFillBrush = wattFillBrush,
                        BarPassedFillBrush = wattPassedFillBrush,
                        GradientMax = gradientMax,
                        GradientMin = 0,
                        BarWidth = (showInclination ? 0.7 : 1),
                        ValueMember = valueMax,
                        ValueMemberConverter = (valueMax == "Speed" ? SpeedValueConverter.Instance : null)
                    });


                    _yAxis2.Visibility = Visibility.Hidden;
                    _ySpeedAxis.Visibility = Visibility.Hidden;

                    if (showInclination)
                    {
                        _yAxis2.Minimum = minInclination;

                        _yAxis2.Maximum = maxInclination;
                        _yAxis2.Interval = 2.5;
                        _yAxis2.ValueStringFormat = "F1";

                        _yAxis2.Visibility = Visibility.Visible;

                        LinearGradientBrush inclinationFillBrush = new LinearGradientBrush();
                        inclinationFillBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.White, 0));
                        inclinationFillBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Purple, 1));
                        inclinationFillBrush.Freeze();

                        LinearGradientBrush inclinationPassedFillBrush = new LinearGradientBrush();
                        inclinationPassedFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 199, 199, 199), 0));
                        inclinationPassedFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 67, 67, 67), 1));
                        inclinationPassedFillBrush.Freeze();

                        serie.Bars.Add(new Bar
                        {
                            YAxis = _yAxis2,
                            BarFillBrush = inclinationFillBrush,
                            BarBorderThickness = 1,
                            BarBorderBrush = Brushes.Purple,
                            BarPassedFillBrush = inclinationPassedFillBrush,
                            GradientMax = maxInclination,
                            GradientMin = minInclination,
                            BarWidth = 0.3,
                            ValueMember = "Inclination",
                        });
                    }

                    graph.Series.Add(serie);

                    _yAxis3.Visibility = Visibility.Hidden;
                    // When any point carries min/max RPM, it is drawn as a band on the fixed RPM
                    // axis; the band's YMember is Pulse.
                    if (_course.AnyPointsWithMinMaxRPM)
                    {
                        _yAxis3.Visibility = Visibility.Visible;

                        Brush rpmColor = new SolidColorBrush(Color.FromArgb(145, 170, 170, 255));
                        rpmColor.Freeze();
                        WideLineSeries rpmSerie = new WideLineSeries
                        {
                            Data = _course.Points,
                            DataMutex = _course.PointsMutex,
                            XMember = "DistanceFromStart",
                            YMember = "Pulse",
                            LengthMember = "StepLength",
                            MinMember = "MinRPM",
                            MaxMember = "MaxRPM",
                            XAxis = _xTimeAxis,
                            YAxis = _yAxis3,
                            BarFillBrush = rpmColor,
                            BarBorderThickness = 0
                        };

                        graph.Series.Add(rpmSerie);
                    }


                    // Start and target markers are shown only when NoEnd, IsIPNTest,
                    // PulseFreeStep, WithTargetPulse and MaxPulse are all false. The target's
                    // MaxPosition is the step-length total.
                    if (_ShowStartTargetPositionsCopy && !_course.NoEnd && !_course.IsIPNTest && !_course.PulseFreeStep && !_course.WithTargetPulse && !_course.MaxPulse)
                    {
                        startMarkerProgram.Visibility = Visibility.Visible;
                        startMarkerProgram.RelativeSeries = serie;
                        startMarkerProgram.Position = _StartPositionCopy;

                        targetMarkerProgram.Visibility = Visibility.Visible;
                        targetMarkerProgram.RelativeSeries = serie;
                        targetMarkerProgram.MaxPosition = _course.getLengthFromStepLength();
                        targetMarkerProgram.Position = _TargetPositionCopy;

                        graph.Series.Add(startMarkerProgram);
                        graph.Series.Add(targetMarkerProgram);
                    }

                    // _series must be set before _rerangeAxis runs and before the overlays below
                    // are re-added, since they attach to it. _course already equals _CourseCopy
                    // here, so _rerangeAxis starts no second rebuild.
                    _series = serie;
                    _rerangeAxis();
                }
                else if (_course.CourseType == CourseTypes.ctBrakeLevel)
                {
                    //Set Visibility of Axis
                    _xTimeAxis.Visibility = Visibility.Visible;
                    // Brake-level programs draw a single BrakeLevel bar on a fixed 0 to 30 axis
                    // with no inclination or RPM series; their markers depend only on NoEnd.
                    _xAxis.Visibility = Visibility.Hidden;


                    _yAxis.ValueStringFormat = "F0";
                    _yAxis.Minimum = 0;

                    _yAxis.Foreground = Brushes.Lime;
                    _yAxis.MinorStrokesBrush = Brushes.Lime;
                    _yAxis.MainStrokesBrush = Brushes.Lime;

                    string valueMax = "BrakeLevel";
                    _yAxis.Caption = (string)Application.Current.Resources["Axis_BrakeLevel"];


                    double gradientMax = 30;
                    _yAxis.Maximum = 30;
                    _yAxis.Interval = 5;

                    MultiBarSeries serie = new MultiBarSeries
                    {
                        Data = _course.Points,
                        DataMutex = _course.PointsMutex,
                        XMember = "DistanceFromStart",
                        LengthMember = "StepLength",
                        XAxis = _xTimeAxis,
                    };

                    LinearGradientBrush wattFillBrush = new LinearGradientBrush();
                    wattFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 0, 255, 0), 0));
                    wattFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 0), 0.5));
                    wattFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 0, 0), 1));
                    wattFillBrush.Freeze();

                    LinearGradientBrush wattPassedFillBrush = new LinearGradientBrush();
                    wattPassedFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 150, 150, 150), 0));
                    wattPassedFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 225, 225, 225), 0.5));
                    wattPassedFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 78, 78, 78), 1));
                    wattPassedFillBrush.Freeze();

                    serie.Bars.Add(new Bar
                    {
                        YAxis = _yAxis,
                        BarBorderThickness = 1,
                        BarBorderBrush = Brushes.Green,
                        BarFillBrush = wattFillBrush,
                        BarPassedFillBrush = wattPassedFillBrush,
                        GradientMax = gradientMax,
                        GradientMin = 0,
                        BarWidth = 1,
                        ValueMember = valueMax,
                    });


                    _yAxis2.Visibility = Visibility.Hidden;
                    _ySpeedAxis.Visibility = Visibility.Hidden;

                    graph.Series.Add(serie);

                    _yAxis3.Visibility = Visibility.Hidden;

                    if (_ShowStartTargetPositionsCopy && !_course.NoEnd)
                    {
                        startMarkerProgram.Visibility = Visibility.Visible;
                        startMarkerProgram.RelativeSeries = serie;
                        startMarkerProgram.Position = _StartPositionCopy;

                        targetMarkerProgram.Visibility = Visibility.Visible;
                        targetMarkerProgram.RelativeSeries = serie;
                        targetMarkerProgram.MaxPosition = _course.getLengthFromStepLength();
                        targetMarkerProgram.Position = _TargetPositionCopy;

                        graph.Series.Add(startMarkerProgram);
                        graph.Series.Add(targetMarkerProgram);
                    }

                    _series = serie;
                    _rerangeAxis();
                }
                else if (_course.CourseType == CourseTypes.ctPowerDistance ||
                        _course.CourseType == CourseTypes.ctSpeedDistance)
                {
                    // Distance programs use the distance axis. Every series converts
                    // DistanceFromStart with DistanceConverter.Instance, so it lines up with the
                    // converted window from _rerangeAxis.
                    _xTimeAxis.Visibility = Visibility.Hidden;
                    _xAxis.Visibility = Visibility.Visible;
                    _yAxis3.Visibility = Visibility.Hidden;


                    _yAxis.ValueStringFormat = "F0";

                    _yAxis.Foreground = Brushes.Lime;
                    _yAxis.MinorStrokesBrush = Brushes.Lime;
                    _yAxis.MainStrokesBrush = Brushes.Lime;

                    string valueMax = "";

                    // Power distance courses plot power and speed distance courses speed. The y-range comes
                    // from _rerangeAxis, not from this block.
                    if (_course.CourseType == CourseTypes.ctPowerDistance)
                    {
                        valueMax = "Watt";
                        _yAxis.Caption = (string)Application.Current.Resources["Axis_Power"];
                    }
                    else if (_course.CourseType == CourseTypes.ctSpeedDistance)
                    {
                        valueMax = "Speed";

                        if (GARVATROModel.Instance.DataModel.CurrentUser != null && GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == RouteUnit.Miles)
                        {
                            _yAxis.Caption = (string)Application.Current.Resources["Axis_Speed_Miles"];
                        }
                        else
                        {
                            _yAxis.Caption = (string)Application.Current.Resources["Axis_Speed"];
                        }
                    }


                    // Only the bar gradient maximum is set here; without a device, power uses 600.
                    double gradientMax = 600;

                    if (valueMax == "Watt")
                    {
                        if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
                        {
                            gradientMax = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                        }
                        else
                        {
                            gradientMax = 600;
                        }
                    }
                    else if (valueMax == "Speed")
                    {
                        _yAxis.ValueStringFormat = "F1";
                        gradientMax = 20;
                    }
                    else if (valueMax == "Pulse")
                    {
                        gradientMax = 200;
                    }

                    bool showInclination = false;
                    double minInclination = 0;
                    double maxInclination = 20;
                    if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
                    {
                        if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometerWithInclination)
                        {
                            showInclination = true;
                            minInclination = GARVATROModel.Instance.DataModel.CurrentDevice.MinInclination;
                            maxInclination = GARVATROModel.Instance.DataModel.CurrentDevice.MaxInclination;
                        }
                        else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
                        {
                            showInclination = true;
                        }
                    }

                    if (valueMax == "Pulse")
                        showInclination = false;


                    // Unlike the time-based bars, this series sets XMemberConverter, so its x
                    // values match the converted distance axis.
                    MultiBarSeries serie = new MultiBarSeries();
                    serie.Data = _course.Points;
                    serie.DataMutex = _course.PointsMutex;
                    serie.XMember = "DistanceFromStart";
                    serie.XMemberConverter = DistanceConverter.Instance;
                    serie.LengthMember = "StepLength";
                    serie.XAxis = _xAxis;



                    LinearGradientBrush wattFillBrush = new LinearGradientBrush();
                    wattFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 0, 255, 0), 0));
                    wattFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 0), 0.5));
                    wattFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 0, 0), 1));
                    wattFillBrush.Freeze();

                    LinearGradientBrush wattPassedFillBrush = new LinearGradientBrush();
                    wattPassedFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 150, 150, 150), 0));
                    wattPassedFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 225, 225, 225), 0.5));
                    wattPassedFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 78, 78, 78), 1));
                    wattPassedFillBrush.Freeze();


                    serie.Bars.Add(new Bar
                    {
                        YAxis = _yAxis,
                        BarBorderThickness = 1,
                        BarBorderBrush = Brushes.Green,
                        BarFillBrush = wattFillBrush,
                        BarPassedFillBrush = wattPassedFillBrush,
                        GradientMax = gradientMax,
                        GradientMin = 0,
                        BarWidth = (showInclination ? 0.7 : 1),
                        ValueMember = valueMax,
                        ValueMemberConverter = (valueMax == "Speed" ? SpeedValueConverter.Instance : null)
                    });


                    _yAxis2.Visibility = Visibility.Hidden;
                    _ySpeedAxis.Visibility = Visibility.Hidden;

                    if (showInclination)
                    {
                        _yAxis2.Minimum = minInclination;

                        _yAxis2.Maximum = maxInclination;
                        _yAxis2.Interval = 2.5;
                        _yAxis2.ValueStringFormat = "F1";

                        _yAxis2.Visibility = Visibility.Visible;

                        LinearGradientBrush inclinationFillBrush = new LinearGradientBrush();
                        inclinationFillBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.White, 0));
                        inclinationFillBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Purple, 1));
                        inclinationFillBrush.Freeze();

                        LinearGradientBrush inclinationPassedFillBrush = new LinearGradientBrush();
                        inclinationPassedFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 199, 199, 199), 0));
                        inclinationPassedFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 67, 67, 67), 1));
                        inclinationPassedFillBrush.Freeze();

                        serie.Bars.Add(new Bar
                        {
                            YAxis = _yAxis2,
                            BarFillBrush = inclinationFillBrush,
                            BarBorderThickness = 1,
                            BarBorderBrush = Brushes.Purple,
                            BarPassedFillBrush = inclinationPassedFillBrush,
                            GradientMax = maxInclination,
                            GradientMin = minInclination,
                            BarWidth = 0.3,
                            ValueMember = "Inclination"
                        });
                    }

                    graph.Series.Add(serie);

                    _yAxis3.Visibility = Visibility.Hidden;
                    if (_course.AnyPointsWithMinMaxRPM)
                    {
                        _yAxis3.Visibility = Visibility.Visible;

                        Brush rpmColor = new SolidColorBrush(Color.FromArgb(145, 170, 170, 255));
                        rpmColor.Freeze();


                        // The RPM band gets the same distance converter as the bars, keeping both
                        // on one x scale.
                        WideLineSeries rpmSerie = new WideLineSeries
                        {
                            Data = _course.Points,
                            DataMutex = _course.PointsMutex,
                            XMember = "DistanceFromStart",
                            XMemberConverter = DistanceConverter.Instance,
                            YMember = "Pulse",
                            LengthMember = "StepLength",
                            MinMember = "MinRPM",
                            MaxMember = "MaxRPM",
                            XAxis = _xAxis,
                            YAxis = _yAxis3,
                            BarFillBrush = rpmColor,
                            BarBorderThickness = 0
                        };
                        graph.Series.Add(rpmSerie);
                    }


                    // The distance markers take converted positions, and the target's MaxPosition
                    // is the converted getLengthInMeter value.
                    if (_ShowStartTargetPositionsCopy && !_course.NoEnd)
                    {
                        startMarker.Visibility = Visibility.Visible;
                        startMarker.RelativeSeries = serie;
                        startMarker.Position = (double)distConv.Convert(_StartPositionCopy, typeof(double), null, null);

                        targetMarker.Visibility = Visibility.Visible;
                        targetMarker.RelativeSeries = serie;
                        targetMarker.MaxPosition = (double)DistanceConverter.Instance.Convert(_course.getLengthInMeter(), typeof(double), null, null);
                        targetMarker.Position = (double)distConv.Convert(_TargetPositionCopy, typeof(double), null, null);

                        graph.Series.Add(startMarker);
                        graph.Series.Add(targetMarker);
                    }

                    _series = serie;
                    _rerangeAxis();
                }
                else if (_course.CourseType == CourseTypes.ctHeightProfile ||
                    _course.CourseType == CourseTypes.ctHeightProfile2 ||
                    _course.CourseType == CourseTypes.ctRouteNetwork)
                {
                    // Height profiles give the left axis the distance axis's colours and draw
                    // Height as a filled line, with optional grade and speed lines on the right.
                    _yAxis.Foreground = _xAxis.Foreground;
                    _yAxis.MinorStrokesBrush = _xAxis.MinorStrokesBrush;
                    _yAxis.MainStrokesBrush = _xAxis.MainStrokesBrush;
                    _xTimeAxis.Visibility = Visibility.Hidden;
                    _xAxis.Visibility = Visibility.Visible;

                    _yAxis3.Visibility = Visibility.Hidden;

                    _yAxis.ValueStringFormat = "F0";
                    _yAxis.Caption = (string)Application.Current.Resources["Axis_Height"];

                    LineSeries serie = new LineSeries();
                    serie.DataMutex = _course.PointsMutex;
                    serie.Data = _course.Points;
                    serie.XMember = "DistanceFromStart";
                    serie.XMemberConverter = DistanceConverter.Instance;
                    serie.YMember = "Height";
                    serie.XAxis = _xAxis;
                    serie.YAxis = _yAxis;
                    serie.LineBrush = Brushes.Black;
                    serie.LineThickness = 0;
                    serie.FillArea = true;

                    // _rerangeAxis runs before the fill brushes are built because the brushes read
                    // _yAxis.Minimum, which that pass sets. The series is not yet in graph.Series,
                    // but the range pass needs only _course and the axes.
                    _rerangeAxis();

                    LinearGradientBrush heightFillBrush = new LinearGradientBrush();
                    // The first gradient shifts its stops when the course's MinHeight is negative,
                    // using _yAxis.Minimum as the offset. Each stop sits at (h + lowest) / (2400 +
                    // lowest): with lowest 40, height 0 lands at 40/2440 ≈ 0.016 and 750 at
                    // 790/2440 ≈ 0.324. Otherwise fixed stop offsets are used.
                    if (_course.MinHeight < 0)
                    {
                        double lowestHeight = Math.Abs(_yAxis.Minimum);
                        double highestHeight = 2400 + lowestHeight;

                        heightFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(150, 0, 0, 255), 0));
                        heightFillBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Green, (0 + lowestHeight) / highestHeight));
                        heightFillBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Green, (750 + lowestHeight) / highestHeight));
                        heightFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 108, 040, 043), (850 + lowestHeight) / highestHeight));
                        heightFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 108, 040, 043), (1800 + lowestHeight) / highestHeight));
                        heightFillBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.White, 1));
                    }
                    else
                    {
                        heightFillBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Green, 0));
                        heightFillBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Green, 0.3125));
                        heightFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 108, 040, 043), 0.354166));
                        heightFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 108, 040, 043), 0.75));
                        heightFillBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.White, 1));
                    }

                    heightFillBrush.Freeze();
                    serie.FillBrush = heightFillBrush;

                    // The passed-section brush repeats the stops with each colour lightened by 0.1
                    // and a light grey top; its condition reads _yAxis.Minimum rather than
                    // MinHeight.
                    heightFillBrush = new LinearGradientBrush();
                    if (_yAxis.Minimum < 0)
                    {
                        double lowestHeight = Math.Abs(_yAxis.Minimum);
                        double highestHeight = 2400 + lowestHeight;

                        heightFillBrush.GradientStops.Add(new GradientStop(ColorUtil.GetLightened(Color.FromArgb(150, 0, 0, 255), 0.1), 0));
                        heightFillBrush.GradientStops.Add(new GradientStop(ColorUtil.GetLightened(System.Windows.Media.Colors.Green, 0.1), (0 + lowestHeight) / highestHeight));
                        heightFillBrush.GradientStops.Add(new GradientStop(ColorUtil.GetLightened(System.Windows.Media.Colors.Green, 0.1), (750 + lowestHeight) / highestHeight));
                        heightFillBrush.GradientStops.Add(new GradientStop(ColorUtil.GetLightened(Color.FromArgb(255, 108, 040, 043), 0.1), (850 + lowestHeight) / highestHeight));
                        heightFillBrush.GradientStops.Add(new GradientStop(ColorUtil.GetLightened(Color.FromArgb(255, 108, 040, 043), 0.1), (1800 + lowestHeight) / highestHeight));
                        heightFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 235, 235, 235), 1));
                    }
                    else
                    {
                        heightFillBrush.GradientStops.Add(new GradientStop(ColorUtil.GetLightened(System.Windows.Media.Colors.Green, 0.1), 0));
                        heightFillBrush.GradientStops.Add(new GradientStop(ColorUtil.GetLightened(System.Windows.Media.Colors.Green, 0.1), 0.3125));
                        heightFillBrush.GradientStops.Add(new GradientStop(ColorUtil.GetLightened(Color.FromArgb(255, 108, 040, 043), 0.1), 0.354166));
                        heightFillBrush.GradientStops.Add(new GradientStop(ColorUtil.GetLightened(Color.FromArgb(255, 108, 040, 043), 0.1), 0.75));
                        heightFillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 235, 235, 235), 1));
                    }
                    heightFillBrush.Freeze();
                    serie.PassedFillBrush = heightFillBrush;


                    graph.Series.Add(serie);

                    // Grade is drawn only when ShowInclinationInHeightProfile was true at this
                    // rebuild; changing the flag later does not alter the series until the course
                    // changes.
                    if (_ShowInclinationInHeightProfileCopy)
                    {
                        LineSeries serie2 = new LineSeries();
                        serie2.Data = _course.Points;
                        serie2.DataMutex = _course.PointsMutex;
                        serie2.XMember = "DistanceFromStart";
                        serie2.XMemberConverter = DistanceConverter.Instance;
                        serie2.YMember = "Inclination";
                        serie2.XAxis = _xAxis;
                        serie2.YAxis = _yAxis2;
                        serie2.LineBrush = Brushes.Magenta;
                        serie2.LineThickness = 2;
                        serie2.FillArea = false;
                        _yAxis2.Visibility = Visibility.Visible;

                        graph.Series.Add(serie2);
                    }
                    else
                    {
                        _yAxis2.Visibility = Visibility.Hidden;
                    }

                    // Speed is drawn only when the flag is set and the course reports HasRLV.
                    if (_ShowSpeedInHeightProfileCopy && _course.HasRLV)
                    {
                        LineSeries serie3 = new LineSeries();
                        serie3.Data = _course.Points;
                        serie3.DataMutex = _course.PointsMutex;
                        serie3.XMember = "DistanceFromStart";
                        serie3.XMemberConverter = DistanceConverter.Instance;
                        serie3.YMember = "Speed";
                        serie3.XAxis = _xAxis;
                        serie3.YAxis = _ySpeedAxis;
                        serie3.LineBrush = Brushes.Orange;
                        serie3.LineThickness = 2;
                        serie3.FillArea = false;

                        _ySpeedAxis.Visibility = Visibility.Visible;
                        graph.Series.Add(serie3);
                    }
                    else
                    {
                        _ySpeedAxis.Visibility = Visibility.Hidden;
                    }


                    // Builds evaluation strips from runs of consecutive points whose RangeType is
                    // above 1. The reader lock covers the whole loop because the loop indexes
                    // Points directly.
                    _course.PointsMutex.AcquireReaderLock(-1);

                    Strip strip = null;
                    int Last = -1;
                    for (int i = 0; i < _course.Points.Count; i++)
                    {
                        var p = _course.Points[i];

                        // A strip opens at the first point of a run. Type 2 gets one translucent
                        // brush captioned HillEval and type 3 another captioned SprintEval; any
                        // other type above 1 gets a strip without brush or caption.
                        if (p.RangeType > 1 &&
                            strip == null)
                        {
                            strip = new Strip
                            {
                                LabelStyle = (Style)container.Visual.Resources["PELLERIXChartGraphLabelStyle"],
                                Orientation = Orientation.Horizontal,
                                StartPosition = (double)DistanceConverter.Instance.Convert(p.DistanceFromStart, typeof(double), null, null),
                                XAxis = _xAxis,
                                YAxis = _yAxis,
                            };

                            switch (p.RangeType)
                            {
                                case 2:
                                    strip.StripBrush = new SolidColorBrush(Color.FromArgb(100, 255, 0, 0));
                                    strip.StripBrush.Freeze();

                                    strip.Caption = (string)Application.Current.Resources["HillEval"];
                                    break;
                                case 3:
                                    strip.StripBrush = new SolidColorBrush(Color.FromArgb(100, 127, 0, 255));
                                    strip.StripBrush.Freeze();

                                    strip.Caption = (string)Application.Current.Resources["SprintEval"];
                                    break;
                            }
                            Last = p.RangeType;

                        }
                        else if (strip != null)
                        {
                            // A run ends when the type changes or the last point is reached. The
                            // strip ends at the previous point's distance and is inserted at the
                            // front of graph.Series. Example: types 0, 2, 2, 2, 0 open at index 1
                            // and close at index 4, with the end taken from index 3. A direct
                            // change from 2 to 3 closes one strip and opens the next at the same
                            // point.
                            if (p.RangeType != Last ||
                                i == _course.Points.Count - 1)
                            {
                                strip.EndPosition = (double)DistanceConverter.Instance.Convert(_course.Points[i - 1].DistanceFromStart, typeof(double), null, null);
                                graph.Series.Insert(0, strip);
                                strip = null;
                                Last = -1;

                                if (p.RangeType > 1)
                                {
                                    strip = new Strip
                                    {
                                        LabelStyle = (Style)container.Visual.Resources["PELLERIXChartGraphLabelStyle"],
                                        Orientation = Orientation.Horizontal,
                                        StartPosition = (double)DistanceConverter.Instance.Convert(p.DistanceFromStart, typeof(double), null, null),
                                        XAxis = _xAxis,
                                        YAxis = _yAxis,
                                    };

                                    switch (p.RangeType)
                                    {
                                        case 2:
                                            strip.StripBrush = new SolidColorBrush(Color.FromArgb(100, 255, 0, 0));
                                            strip.StripBrush.Freeze();

                                            strip.Caption = (string)Application.Current.Resources["HillEval"];
                                            break;
                                        case 3:
                                            strip.StripBrush = new SolidColorBrush(Color.FromArgb(100, 127, 0, 255));
                                            strip.StripBrush.Freeze();

                                            strip.Caption = (string)Application.Current.Resources["SprintEval"];
                                            break;
                                    }
                                    Last = p.RangeType;
                                }
                            }
                        }
                    }
                    _course.PointsMutex.ReleaseReaderLock();

                    // In this branch hidden markers are explicitly collapsed, and shown markers
                    // depend only on the flag, not on NoEnd.
                    if (_ShowStartTargetPositionsCopy)
                    {
                        startMarker.Visibility = Visibility.Visible;
                        startMarker.RelativeSeries = serie;
                        startMarker.Position = (double)distConv.Convert(_StartPositionCopy, typeof(double), null, null);

                        targetMarker.Visibility = Visibility.Visible;
                        targetMarker.RelativeSeries = serie;
                        targetMarker.MaxPosition = (double)DistanceConverter.Instance.Convert(_course.getLengthInMeter(), typeof(double), null, null);
                        targetMarker.Position = (double)distConv.Convert(_TargetPositionCopy, typeof(double), null, null);

                        graph.Series.Add(startMarker);
                        graph.Series.Add(targetMarker);
                    }
                    else
                    {
                        startMarker.Visibility = Visibility.Collapsed;
                        targetMarker.Visibility = Visibility.Collapsed;
                    }

                    _series = serie;
                }
            }

            // Runs on every update, whether the course changed or not. Overlays are always rebuilt
            // so they attach to the current _series and the right axis; after a null-course clear
            // the removal finds an empty list.
            _removePositionOverlay();

            if (_ShowPositionsCopy)
            {
                _addPositionOverlay();
            }

            // Refresh draws all changes made while AutoRefresh was off.
            graph.AutoRefresh = false;
            graph.Refresh();

            TraceFuncOut();
        }

        /// <summary>
        /// Public entry to _updateChart. It returns immediately before load and otherwise queues
        /// the rebuild on the visual's dispatcher.
        /// </summary>
        public void updateChart()
        {
            if (graph == null || (graph != null && !CanAccess))
            {
                return;
            }


            container.VisualDispatcher.BeginInvoke(() =>
            {
                _updateChart();
            });
        }

        /// <summary>
        /// Changing the zoom level only re-ranges the axes; no series are rebuilt.
        /// </summary>
        public int ViewScale
        {
            get { return _ViewScaleCopy; }
            set
            {
                _ViewScaleCopy = value;
                rerangeAxis();
            }
        }

        /// <summary>
        /// Only stored here. The value is read by the next series rebuild in _updateChart and by
        /// each _rerangeAxis pass for the grade axis range.
        /// </summary>
        public bool ShowInclinationInHeightProfile
        {
            get { return _ShowInclinationInHeightProfileCopy; }
            set
            {
                _ShowInclinationInHeightProfileCopy = value;
            }
        }

        /// <summary>
        /// Same as ShowInclinationInHeightProfile, applied to the speed line and the speed axis.
        /// </summary>
        public bool ShowSpeedInHeightProfile
        {
            get { return _ShowSpeedInHeightProfileCopy; }
            set
            {
                _ShowSpeedInHeightProfileCopy = value;
            }
        }

        /// <summary>
        /// Applies to the grids, main strokes and intervals of the axes and to the graph's base
        /// line. The queued call reads _LineBrushCopy when it runs, so after rapid sets every
        /// queued call applies the latest brush.
        /// </summary>
        public System.Windows.Media.Brush LineBrush
        {
            get { return _LineBrushCopy; }
            set
            {
                _LineBrushCopy = value;

                if (CanAccess)
                {
                    container.VisualDispatcher.BeginInvoke(() =>
                    {
                        var brush = _LineBrushCopy;
                        _xAxis.GridBrush = brush;
                        _xAxis.MainStrokesBrush = brush;
                        _xAxis.MainIntervalBrush = brush;
                        _xTimeAxis.GridBrush = brush;
                        _xTimeAxis.MainStrokesBrush = brush;
                        _xTimeAxis.MainIntervalBrush = brush;
                        _yAxis.GridBrush = brush;
                        _yAxis.MainStrokesBrush = brush;
                        _yAxis2.GridBrush = brush;
                        _yAxis3.GridBrush = brush;
                        _ySpeedAxis.GridBrush = brush;

                        if (graph != null)
                            graph.BaseLineBrush = brush;
                    });
                }
            }
        }

        /// <summary>
        /// Affects the minor strokes of the three primary axes only; the right-hand axes keep their
        /// own colours.
        /// </summary>
        public System.Windows.Media.Brush MinorLineBrush
        {
            get { return _MinorLineBrushCopy; }
            set
            {
                _MinorLineBrushCopy = value;

                if (CanAccess)
                {
                    container.VisualDispatcher.BeginInvoke(() =>
                    {
                        var brush = _MinorLineBrushCopy;
                        _xAxis.MinorStrokesBrush = brush;
                        _xTimeAxis.MinorStrokesBrush = brush;
                        _yAxis.MinorStrokesBrush = brush;

                    });
                }
            }
        }

        /// <summary>
        /// Sets the text colour of the primary axes and all four start and target markers; position
        /// overlays that already exist keep the brush they were given.
        /// </summary>
        public System.Windows.Media.Brush TextBrush
        {
            get { return _TextBrushCopy; }
            set
            {
                _TextBrushCopy = value;

                if (CanAccess)
                {
                    container.VisualDispatcher.BeginInvoke(() =>
                    {
                        var brush = _TextBrushCopy;
                        _xAxis.Foreground = brush;
                        _xTimeAxis.Foreground = brush;
                        _yAxis.Foreground = brush;
                        targetMarker.TextBrush = brush;
                        startMarker.TextBrush = brush;
                        startMarkerProgram.TextBrush = brush;
                        targetMarkerProgram.TextBrush = brush;

                    });
                }
            }
        }

        /// <summary>
        /// Exposes the host so the caller can place it in a visual tree; it is null after Dispose.
        /// </summary>
        public ThreadedVisual<Border> Container
        {
            get { return container; }
        }

        /// <summary>
        /// True only after the hosted visual has loaded and before Dispose. Setters use it to
        /// decide between queueing dispatcher work and only storing the value.
        /// </summary>
        private bool CanAccess
        {
            get
            {
                if (container != null &&
                    container.VisualIsLoaded)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Only stored here; _updateChart reads it when it rebuilds a changed course.
        /// </summary>
        public bool ShowStartTargetPositions
        {
            get { return _ShowStartTargetPositionsCopy; }
            set
            {
                _ShowStartTargetPositionsCopy = value;
            }
        }
    }
}
