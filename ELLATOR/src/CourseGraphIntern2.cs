/*
 * Draws one training course in a chart, either against distance (height profiles, distance
 * courses) or against time (programs), together with start and target markers and one marker per
 * live user position. The constructor builds the graph, six axes and four start/target markers,
 * and binds their font sizes to the model. Setting Course only stores a pending course;
 * _updateChart rebuilds the series when that pending course differs from the one drawn, then calls
 * _rerangeAxis. _rerangeAxis centres the visible window on the tracked user positions and fits the
 * value axes to the points inside it. Course points and user positions are read under their
 * owners' reader locks, and most public entry points return early once Dispose has cleared the
 * graph.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PELLERIX.Chart.DX;
using GARVATRO.CourseManager;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows;
using PELLERIX.Chart.DX.Elements2D;
using System.Windows.Controls;
using GARVATRO.DataModel;
using GARVATRO.Controls;
using System.Threading;
using System.IO;
using System.Windows.Threading;
using GARVATRO.Database;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO
{
    /// <summary>
    /// Owns the Graph it creates. Dispose disposes the graph and sets it to null. After that,
    /// updateChart, rerangeAxis and the overlay helpers return without doing any work.
    /// </summary>
    internal class CourseGraphIntern2 : IDisposable
    {
        /// <summary>
        /// Holds one marker item per user position. _addPositionOverlay creates it on first use and
        /// adds it to the graph once. ClearSeries sets it back to null, so the next add builds a
        /// new container against the new series and axis.
        /// </summary>
        private PositionMarkers _PositionOverlays;
        /// <summary>
        /// Main series of the drawn course: a bar series for program and distance courses, the
        /// height line for height profiles. The overlay markers and the start/target markers use it
        /// as their relative series, and the progress binding is set on it.
        /// </summary>
        private Series _series;
        /// <summary>
        /// Start and target markers on the distance axis. Their positions always pass through the
        /// distance converter before being set.
        /// </summary>
        private PositionMarker startMarker;
        private PositionMarker targetMarker;
        /// <summary>
        /// Start and target markers on the time axis. They take StartPosition and TargetPosition
        /// unconverted.
        /// </summary>
        private PositionMarker startMarkerProgram;
        private PositionMarker targetMarkerProgram;

        /// <summary>
        /// Exposes the graph for hosting in a view. It returns null after Dispose.
        /// </summary>
        public Graph Container
        {
            get
            {
                return graph;
            }
        }

        private Graph graph;

        /// <summary>
        /// These fields keep the caller's settings, so they outlive course changes and are applied
        /// each time the chart is rebuilt.
        /// </summary>
        private double _StartPositionCopy = 0.0;
        private double _TargetPositionCopy = 0.0;
        private bool _ShowPositionsCopy = false;
        /// <summary>
        /// A separate converter instance, used only for the start/target marker positions. Every
        /// other conversion in this class goes through DistanceConverter.Instance.
        /// </summary>
        private DistanceConverter distConv = new DistanceConverter();

        /// <summary>
        /// _xAxis carries converted distances and _xTimeAxis carries program time; _updateChart
        /// shows only one of them per course. _yAxis holds the main value, _yAxis2 inclination,
        /// _yAxis3 cadence and _ySpeedAxis speed.
        /// </summary>
        private Axis _xAxis;
        private Axis _xTimeAxis;
        private Axis _yAxis;
        private Axis _yAxis2;
        private Axis _yAxis3;
        private Axis _ySpeedAxis;

        /// <summary>
        /// _course is the course currently drawn and _CourseCopy is the one last assigned. They
        /// differ from the Course setter until the next rebuild, and that difference is the only
        /// thing that makes _updateChart rebuild the series.
        /// </summary>
        private Course _course;
        private Course _CourseCopy = null;
        private DispatcherOperation rerangeAxisOperation = null;
        /// <summary>
        /// Time of the last full _rerangeAxis run, used to keep runs at least 100 ms apart. It
        /// starts at construction time, so a run within the first 100 ms of the object's life also
        /// waits.
        /// </summary>
        private DateTime lastRerangeAxisCall = DateTime.Now;

        /// <summary>
        /// Field initializers run before this body, including the brush fields declared further
        /// down the class. So chart_LoadedVisual already sees their default brushes and the default
        /// view scale.
        /// </summary>
        public CourseGraphIntern2()
        {
            chart_LoadedVisual();
        }

        /// <summary>
        /// A second call is harmless: graph is null by then and the disposal is skipped.
        /// </summary>
        public void Dispose()
        {
            if (graph != null)
            {
                graph.Dispose();
            }
            graph = null;
        }

        /// <summary>
        /// Builds the graph, the axes and the four start/target markers. The markers are configured
        /// here but not added to the graph; _updateChart adds the pair that matches the course
        /// type.
        /// </summary>
        private void chart_LoadedVisual()
        {
            // At construction these read the backing fields, which are still 0.0, so all four
            // markers start at position 0.
            double _StartPosition = StartPosition;
            double _TargetPosition = TargetPosition;

            #region Init Course Graph Control

            graph = new Graph();

            graph.BackgroundColor = System.Windows.Media.Colors.Black;
            // The first _updateChart runs when the graph is loaded. A course assigned before
            // loading is drawn then.
            graph.Loaded += new System.Windows.RoutedEventHandler(graph_Loaded);

            graph.BaseLines = true;
            graph.BaseLineBrush = _LineBrushCopy;

            // Distance axis: one main interval per unit with four minor lines between them, one
            // decimal in labels. It stays collapsed until a distance-based course is drawn.
            _xAxis = new Axis()
            {
                Orientation = AxisOrientation.Right,
                Minimum = 0.0,
                ValueStringFormat = "F1",
                ShowGrid = true,
                GridBrush = System.Windows.Media.Brushes.LightGray,
                MainIntervalBrush = System.Windows.Media.Brushes.White,
                GridThickness = 1,
                ShowMinorLines = true,
                ShowMainInterval = true,
                MainInterval = 1.0,
                MinorLineCount = 4,
                MainStrokesBrush = System.Windows.Media.Brushes.White,
                MinorStrokesBrush = System.Windows.Media.Brushes.LightGray,
                Visibility = Visibility.Collapsed
            };

            // Time axis with a main interval of 60 and four minor lines. _rerangeAxis later
            // replaces Interval with its own tick step.
            _xTimeAxis = new TimeAxis
            {
                Orientation = AxisOrientation.Right,
                Minimum = 0.0,
                ShowGrid = true,
                GridBrush = System.Windows.Media.Brushes.LightGray,
                MainIntervalBrush = System.Windows.Media.Brushes.White,
                GridThickness = 1,
                ShowMinorLines = true,
                ShowMainInterval = true,
                MainInterval = 60,
                MinorLineCount = 4,
                MainStrokesBrush = System.Windows.Media.Brushes.White,
                MinorStrokesBrush = System.Windows.Media.Brushes.LightGray,
            };

            // Main value axis; its caption, colours, format and range are set per course type in
            // _updateChart and _rerangeAxis.
            _yAxis = new Axis()
            {
                Orientation = AxisOrientation.Top,
                Minimum = 0.0,
                ShowGrid = false,
                GridBrush = System.Windows.Media.Brushes.White,
                GridThickness = 1,
                ShowMinorLines = true,
                MinorLineCount = 4,
                MainStrokesBrush = System.Windows.Media.Brushes.White,
                MinorStrokesBrush = System.Windows.Media.Brushes.LightGray,
            };

            // Inclination axis. Its caption comes from the "Axis_Grade" resource, and its range is
            // set either from the device in _updateChart or from the visible points in
            // _rerangeAxis.
            _yAxis2 = new Axis
            {
                Orientation = AxisOrientation.Left,
                Minimum = 0.0,
                ShowGrid = false,
                GridBrush = System.Windows.Media.Brushes.White,
                GridThickness = 1,
                ShowMinorLines = true,
                MinorLineCount = 4,
                MainStrokesBrush = System.Windows.Media.Brushes.Magenta,
                MinorStrokesBrush = System.Windows.Media.Brushes.Magenta,
                Foreground = System.Windows.Media.Brushes.Magenta,
                Caption = (string)(System.Windows.Application.Current.Resources["Axis_Grade"])
            };

            // Cadence axis with a fixed range of 0 to 200 and ticks every 50. _rerangeAxis never
            // touches it; _updateChart only toggles its visibility.
            _yAxis3 = new Axis
            {
                Orientation = AxisOrientation.Left,
                Minimum = 0.0,
                Maximum = 200.0,
                Interval = 50.0,
                ShowGrid = false,
                GridBrush = System.Windows.Media.Brushes.White,
                GridThickness = 1,
                ShowMinorLines = true,
                MinorLineCount = 4,
                MainStrokesBrush = System.Windows.Media.Brushes.Aqua,
                MinorStrokesBrush = System.Windows.Media.Brushes.Aqua,
                Foreground = System.Windows.Media.Brushes.Aqua,
                Visibility = Visibility.Collapsed,
                ValueStringFormat = "F0",
                Caption = (string)(System.Windows.Application.Current.Resources["Axis_RPM"])
            };

            // Speed axis for height profiles. The 0–100 range set here is replaced in _rerangeAxis
            // when speed is shown.
            _ySpeedAxis = new Axis
            {
                Orientation = AxisOrientation.Left,
                Minimum = 0.0,
                Maximum = 100.0,
                Interval = 10.0,
                ShowGrid = false,
                GridBrush = System.Windows.Media.Brushes.White,
                GridThickness = 1,
                ShowMinorLines = true,
                MinorLineCount = 4,
                MainStrokesBrush = System.Windows.Media.Brushes.White,
                MinorStrokesBrush = System.Windows.Media.Brushes.LightGray,
                Visibility = Visibility.Collapsed,
                Caption = (string)(System.Windows.Application.Current.Resources["Axis_Speed"])
            };

            // These assignments replace the brushes set in the initializers above. The themable
            // colours come from the *Copy fields, while the three extra value axes take their
            // foreground from application resources.
            _xAxis.Foreground = _TextBrushCopy;
            _xTimeAxis.Foreground = _TextBrushCopy;
            _yAxis.Foreground = _TextBrushCopy;

            _xAxis.MinorStrokesBrush = _MinorLineBrushCopy;
            _xTimeAxis.MinorStrokesBrush = _MinorLineBrushCopy;
            _yAxis.MinorStrokesBrush = _MinorLineBrushCopy;

            _yAxis2.Foreground = (System.Windows.Media.Brush)System.Windows.Application.Current.Resources["GradeAxisBrush"];
            _yAxis3.Foreground = (System.Windows.Media.Brush)System.Windows.Application.Current.Resources["RPMAxisBrush"];
            _ySpeedAxis.Foreground = (System.Windows.Media.Brush)System.Windows.Application.Current.Resources["SpeedAxisBrush"];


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

            // Add Axes
            graph.Axes.Add(_xAxis);
            // Each axis is added once and kept for the life of the graph. Course changes only
            // toggle visibility and ranges; they never add or remove axes.
            graph.Axes.Add(_xTimeAxis);
            graph.Axes.Add(_yAxis);
            graph.Axes.Add(_yAxis2);
            graph.Axes.Add(_yAxis3);
            graph.Axes.Add(_ySpeedAxis);


            // Editable start marker on the distance axis, hidden until a distance-based course
            // shows it. MinPosition keeps it from being dragged below 0 and XOffset shifts its
            // caption.
            startMarker = new PositionMarker();
            startMarker.EditMode = true;

            startMarker.XAxis = _xAxis;
            startMarker.Foreground = _TextBrushCopy;
            startMarker.StrokeThickness = 3.0;
            startMarker.Stroke = System.Windows.Media.Brushes.Red;
            startMarker.Orientation = Orientation.Vertical;

            startMarker.Visibility = Visibility.Hidden;
            startMarker.Caption = (string)(System.Windows.Application.Current.Resources["Label_Start"]);
            startMarker.MinPosition = 0.0;
            startMarker.XOffset = 2.0f;
            // The distance markers get the converted position, unlike the two time-axis markers
            // below.
            startMarker.Position = (double)distConv.Convert(_StartPosition, typeof(double), null, null);

            targetMarker = new PositionMarker();
            targetMarker.EditMode = true;

            targetMarker.XAxis = _xAxis;
            targetMarker.Foreground = _TextBrushCopy;
            targetMarker.StrokeThickness = 3.0;
            targetMarker.Stroke = System.Windows.Media.Brushes.Red;
            targetMarker.Orientation = Orientation.Vertical;

            targetMarker.Visibility = Visibility.Hidden;
            targetMarker.Caption = (string)(System.Windows.Application.Current.Resources["Label_Target"]);
            targetMarker.Position = (double)distConv.Convert(_TargetPosition, typeof(double), null, null);


            // Time-axis counterpart of startMarker, with the same look. Its position is the raw
            // StartPosition value.
            startMarkerProgram = new PositionMarker();
            startMarkerProgram.EditMode = true;

            startMarkerProgram.XAxis = _xTimeAxis;
            startMarkerProgram.Foreground = _TextBrushCopy;
            startMarkerProgram.StrokeThickness = 3.0;
            startMarkerProgram.Stroke = System.Windows.Media.Brushes.Red;
            startMarkerProgram.Orientation = Orientation.Vertical;

            startMarkerProgram.Visibility = Visibility.Hidden;
            startMarkerProgram.Caption = (string)(System.Windows.Application.Current.Resources["Label_Start"]);
            startMarkerProgram.MinPosition = 0.0;
            startMarkerProgram.XOffset = 2.0f;
            startMarkerProgram.Position = _StartPosition;

            targetMarkerProgram = new PositionMarker();
            targetMarkerProgram.EditMode = true;

            targetMarkerProgram.XAxis = _xTimeAxis;
            targetMarkerProgram.Foreground = _TextBrushCopy;
            targetMarkerProgram.StrokeThickness = 3.0;
            targetMarkerProgram.Stroke = System.Windows.Media.Brushes.Red;
            targetMarkerProgram.Orientation = Orientation.Vertical;

            targetMarkerProgram.Visibility = Visibility.Hidden;
            targetMarkerProgram.Caption = (string)(System.Windows.Application.Current.Resources["Label_Target"]);
            targetMarkerProgram.Position = _TargetPosition;

            // The font-size bindings need all six axes to exist, so this runs after they are
            // built.
            overrideAxisStyle();

            #endregion
        }

        /// <summary>
        /// Runs the first chart build once the graph is loaded.
        /// </summary>
        private void graph_Loaded(object sender, RoutedEventArgs e)
        {
            _updateChart();
        }

        /// <summary>
        /// Passes straight through to the graph, so it needs a graph that has not been disposed.
        /// </summary>
        public Color BackgroundColor
        {
            get { return graph.BackgroundColor; }
            set { graph.BackgroundColor = value; }
        }

        /// <summary>
        /// Default view scale 8 shows the whole course. Values 0 to 7 zoom around the tracked user
        /// positions, as _rerangeAxis shows.
        /// </summary>
        private int _ViewScaleCopy = 8;
        private bool _ShowInclinationInHeightProfileCopy = true;
        private Brush _LineBrushCopy = System.Windows.Media.Brushes.White;
        private Brush _MinorLineBrushCopy = System.Windows.Media.Brushes.LightGray;
        /// <summary>
        /// Public field behind TextBrush. Assigning it directly skips the updates that the property
        /// setter makes to the axes and markers.
        /// </summary>
        public Brush _TextBrushCopy = System.Windows.Media.Brushes.White;

        /// <summary>
        /// The setter stores the raw value and moves both start markers: the distance marker gets
        /// the converted value, the time marker the raw one. No series is rebuilt and the axes are
        /// not re-ranged.
        /// </summary>
        public double StartPosition
        {
            get
            {
                return _StartPositionCopy;
            }
            set
            {
                _StartPositionCopy = value;
                double __StartPositionMeter = _StartPositionCopy;
                startMarker.Position = (double)distConv.Convert(__StartPositionMeter, typeof(double), null, null);
                startMarkerProgram.Position = __StartPositionMeter;
            }
        }

        /// <summary>
        /// Works the same way as StartPosition, but for the two target markers.
        /// </summary>
        public double TargetPosition
        {
            get
            {
                return _TargetPositionCopy;
            }
            set
            {
                _TargetPositionCopy = value;
                double __TargetPositionMeter = _TargetPositionCopy;
                targetMarker.Position = (double)distConv.Convert(__TargetPositionMeter, typeof(double), null, null);
                targetMarkerProgram.Position = __TargetPositionMeter;
            }
        }

        /// <summary>
        /// Rebuilds the overlay only when the marker count differs from the user-position count;
        /// item bindings already follow moving users. Example: a third user joining a two-marker
        /// overlay triggers a rebuild, while a user merely advancing does not. It then re-ranges so
        /// the window follows the users.
        /// </summary>
        public void UserPositionsChanged()
        {
            if ((_PositionOverlays == null) || (_PositionOverlays.Markers.Count != GARVATROModel.Instance.DataModel.UserPositions.Count))
            {
                addPositionOverlay();
            }

            rerangeAxis();
        }

        /// <summary>
        /// True adds the markers if none exist. False clears the marker items but leaves their
        /// empty container in the graph.
        /// </summary>
        public bool ShowPositions
        {
            get
            {
                return _ShowPositionsCopy;
            }
            set
            {
                _ShowPositionsCopy = value;
                if (_ShowPositionsCopy)
                {
                    // Adds markers only when there are none, so setting true twice does not
                    // duplicate them.
                    if ((_PositionOverlays == null) || (_PositionOverlays.Markers.Count == 0))
                        addPositionOverlay();
                }
                else if (!_ShowPositionsCopy)
                    removePositionOverlay();
            }
        }

        /// <summary>
        /// Rebuilds the position markers from the current user list while holding the user-position
        /// reader lock. It clears existing items first, so each call ends with exactly one item per
        /// user. It does nothing until a course has been assigned.
        /// </summary>
        private void _addPositionOverlay()
        {
            if (_CourseCopy == null)
                return;

            _removePositionOverlay();

            // A timeout of -1 waits without limit. The finally block releases the lock even if
            // creating a binding or rendering a marker throws.
            GARVATROModel.Instance.DataModel.UserPositionsMutex.AcquireReaderLock(-1);
            try
            {
                // The container is created and added to the graph only once per drawn course.
                // ClearSeries resets it to null on a course change, so the next call builds a
                // fresh one.
                if (_PositionOverlays == null)
                {
                    _PositionOverlays = new PositionMarkers();

                    // Distance-based course types put markers on the distance axis; every other
                    // type uses the time axis. The same list of types decides below which property
                    // each item binds to.
                    if ((_CourseCopy.CourseType == CourseTypes.ctHeightProfile) || (_CourseCopy.CourseType == CourseTypes.ctSpeedDistance) || (_CourseCopy.CourseType == CourseTypes.ctPowerDistance) || (_CourseCopy.CourseType == CourseTypes.ctHeightProfile2) || (_CourseCopy.CourseType == CourseTypes.ctRouteNetwork))
                        _PositionOverlays.XAxis = _xAxis;
                    else
                        _PositionOverlays.XAxis = _xTimeAxis;

                    // Ties the markers to the main series of the current course. This is why
                    // _series must be set before this method runs.
                    _PositionOverlays.RelativeSeries = _series;
                    _PositionOverlays.StrokeThickness = 2.0;
                    _PositionOverlays.Stroke = System.Windows.Media.Brushes.Red;
                    _PositionOverlays.Orientation = Orientation.Vertical;

                    _PositionOverlays.Foreground = _TextBrushCopy;

                    graph.Series.Add(_PositionOverlays);
                }

                foreach (UserPosition __Position in GARVATROModel.Instance.DataModel.UserPositions)
                {
                    PositionMarkersItem __Item = new PositionMarkersItem();

                    // On the distance axis, items bind to DistanceConverted so they match the
                    // converted axis; on the time axis they bind to the raw Distance. The bindings
                    // move the markers as users advance, without any rebuild.
                    if ((_CourseCopy.CourseType == CourseTypes.ctHeightProfile) || (_CourseCopy.CourseType == CourseTypes.ctSpeedDistance) || (_CourseCopy.CourseType == CourseTypes.ctPowerDistance) || (_CourseCopy.CourseType == CourseTypes.ctHeightProfile2) || (_CourseCopy.CourseType == CourseTypes.ctRouteNetwork))
                        __Item.SetBinding(PositionMarkersItem.PositionProperty, new Binding() { Source = __Position, Path = new PropertyPath("DistanceConverted") });
                    else
                        __Item.SetBinding(PositionMarkersItem.PositionProperty, new Binding() { Source = __Position, Path = new PropertyPath("Distance") });

                    __Item.SetBinding(PositionMarkersItem.CaptionProperty, new Binding() { Source = __Position, Path = new PropertyPath("Username") });
                    // The marker icon is rendered 24 by 24 from UserIndex + 1, team and device
                    // type. The own-user highlight is passed only outside studio mode, or in
                    // studio mode when also online; otherwise false is passed.
                    __Item.MarkerImageStream = PositionMarkerRenderer.RenderMarkerStream(__Position.UserIndex + 1, 24, 24, null, true, (!GARVATROModel.Instance.DataModel.StudioModus || (GARVATROModel.Instance.DataModel.StudioModus && GARVATROModel.Instance.DataModel.OnlineModus)) ? __Position.MarkAsOwnUser : false, __Position.TeamID, __Position.DeviceType);

                    _PositionOverlays.Markers.Add(__Item);
                }


                // Outside studio mode, the main series gets a progress position, which the series
                // uses to pick its passed brushes. Bar series bind to the single-user distance.
                // Line series bind to the first own-user position when online, and to the
                // single-user distance otherwise.
                if (!GARVATROModel.Instance.DataModel.StudioModus)
                {
                    if (_series is MultiBarSeries)
                    {
                        (_series as MultiBarSeries).SetBinding(MultiBarSeries.ProgressPositionProperty, new Binding() { Source = GARVATROModel.Instance, Path = new PropertyPath("DataModel.SingleUserPosition.Distance") });
                    }
                    else if (_series is LineSeries)
                    {
                        if (GARVATROModel.Instance.DataModel.OnlineModus)
                        {
                            foreach (UserPosition __Position in GARVATROModel.Instance.DataModel.UserPositions)
                            {
                                if (__Position.MarkAsOwnUser)
                                {
                                    (_series as LineSeries).SetBinding(LineSeries.ProgressPositionProperty, new Binding() { Source = __Position, Path = new PropertyPath("Distance") });
                                    // Only the first own-user entry is bound, even if several are
                                    // marked.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            (_series as LineSeries).SetBinding(LineSeries.ProgressPositionProperty, new Binding() { Source = GARVATROModel.Instance, Path = new PropertyPath("DataModel.SingleUserPosition.Distance") });
                        }
                    }
                }
            }
            finally
            {
                GARVATROModel.Instance.DataModel.UserPositionsMutex.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Guards for a disposed graph, for a call before construction has finished, and for a
        /// course that has not been assigned yet.
        /// </summary>
        private void addPositionOverlay()
        {
            if ((_xAxis == null) || (_CourseCopy == null) || (graph == null))
                return;

            _addPositionOverlay();
        }

        /// <summary>
        /// Clears the items but keeps the container in the graph, so a later add fills the same
        /// container again.
        /// </summary>
        private void _removePositionOverlay()
        {
            if (_PositionOverlays != null)
                _PositionOverlays.Markers.Clear();
        }

        /// <summary>
        /// Same as _removePositionOverlay, but does nothing after Dispose.
        /// </summary>
        private void removePositionOverlay()
        {
            if (graph == null)
                return;

            _removePositionOverlay();
        }

        /// <summary>
        /// The getter returns the course currently drawn, not the one last assigned; the two match
        /// once _updateChart has run. Assigning null clears the chart, and assigning the course
        /// already drawn only refreshes the markers.
        /// </summary>
        public Course Course
        {
            get
            {
                return _course;
            }
            set
            {
                _CourseCopy = value;
                updateChart();
            }

        }

        /// <summary>
        /// Binds the font size of all six axes to the model's chart font size, so a font change
        /// reaches the axes without code here.
        /// </summary>
        private void overrideAxisStyle()
        {
            // Binding on Fontsize property of the axis'
            _xAxis.SetBinding(TextModel2DBase.FontSizeProperty, new Binding() { Source = GARVATROModel.Instance, Path = new PropertyPath("FontSizes.ChartFontSize") });
            _xTimeAxis.SetBinding(TextModel2DBase.FontSizeProperty, new Binding() { Source = GARVATROModel.Instance, Path = new PropertyPath("FontSizes.ChartFontSize") });
            _yAxis.SetBinding(TextModel2DBase.FontSizeProperty, new Binding() { Source = GARVATROModel.Instance, Path = new PropertyPath("FontSizes.ChartFontSize") });
            _yAxis2.SetBinding(TextModel2DBase.FontSizeProperty, new Binding() { Source = GARVATROModel.Instance, Path = new PropertyPath("FontSizes.ChartFontSize") });
            _yAxis3.SetBinding(TextModel2DBase.FontSizeProperty, new Binding() { Source = GARVATROModel.Instance, Path = new PropertyPath("FontSizes.ChartFontSize") });
            _ySpeedAxis.SetBinding(TextModel2DBase.FontSizeProperty, new Binding() { Source = GARVATROModel.Instance, Path = new PropertyPath("FontSizes.ChartFontSize") });
        }

        /// <summary>
        /// Computes the visible x window and the value-axis ranges, then writes each axis only when
        /// its values differ. Order: throttle, gather position bounds, convert them for distance
        /// courses, pick a window by view scale, scan the course points for value ranges, set the
        /// axes, and finally refresh the position markers if no axis changed.
        /// </summary>
        private void _rerangeAxis()
        {
            // A pending course is drawn first. _updateChart sets _course before calling back here,
            // so this branch cannot loop.
            if ((_CourseCopy != _course) && (_CourseCopy != null))
            {
                _updateChart();
                return;
            }

            // There is nothing to size for a missing course or one without points.
            if ((_course == null) || (_course.getNumberOfPoints(0) == 0))
                return;

            {
                double __MinPosition;
                double __MaxPosition;
                double __CenterPosition;
                double __minRange;
                double __maxRange;
                double __viewSizeRange;
                double __MaxPos;

                #region Finally xAxis Values

                // Calls less than 100 ms after the last run sleep 5 ms and retry by recursion,
                // blocking the calling thread. Example: a call 30 ms after the previous run loops
                // roughly 14 times before it proceeds.
                if ((DateTime.Now - lastRerangeAxisCall).TotalMilliseconds < 100)
                {
                    Thread.Sleep(5);
                    _rerangeAxis();
                    return;
                }

                lastRerangeAxisCall = DateTime.Now;

                // The bounds start inverted so the first qualifying position sets both. If no
                // position qualifies, they stay at these extremes.
                __MinPosition = double.MaxValue;
                __MaxPosition = double.MinValue;

                GARVATROModel.Instance.DataModel.UserPositionsMutex.AcquireReaderLock(-1);
                try
                {
                    // With positions shown, offline runs take every user and online runs take only
                    // the own user.
                    if (_ShowPositionsCopy)
                    {
                        foreach (UserPosition __Position in GARVATROModel.Instance.DataModel.UserPositions)
                        {
                            if ((!GARVATROModel.Instance.DataModel.OnlineModus) || (__Position.MarkAsOwnUser))
                            {
                                if (__Position.Distance < __MinPosition)
                                    __MinPosition = __Position.Distance;
                                if (__Position.Distance > __MaxPosition)
                                    __MaxPosition = __Position.Distance;
                            }
                        }
                    }

                    // Online outside studio mode, the own user's distance alone defines the
                    // window, whether or not positions are shown. With several own-user entries,
                    // the last one wins.
                    if (GARVATROModel.Instance.DataModel.OnlineModus && (!GARVATROModel.Instance.DataModel.StudioModus))
                    {
                        foreach (UserPosition __Position in GARVATROModel.Instance.DataModel.UserPositions)
                        {
                            if (__Position.MarkAsOwnUser)
                            {
                                __MinPosition = __Position.Distance;
                                __MaxPosition = __Position.Distance;
                            }
                        }
                    }
                }
                finally
                {
                    GARVATROModel.Instance.DataModel.UserPositionsMutex.ReleaseReaderLock();
                }

                __CenterPosition = 0.0;
                __minRange = double.MaxValue;
                __maxRange = double.MinValue;
                double yAxisSteps = 0.1;
                double __minPulse = double.MaxValue;
                double __maxPulse = double.MinValue;

                __MaxPos = 0.0;

                // Height profiles use the course length in metres, and distance courses use the
                // summed step lengths. Both lengths and both position bounds are converted, so
                // everything below is in the units of the distance axis.
                if ((_course.CourseType == CourseTypes.ctHeightProfile) || (_course.CourseType == CourseTypes.ctHeightProfile2) || (_course.CourseType == CourseTypes.ctRouteNetwork))
                {
                    __MaxPos = (double)DistanceConverter.Instance.Convert(_course.getLengthInMeter(), typeof(double), null, null);

                    __MinPosition = (double)DistanceConverter.Instance.Convert(__MinPosition, typeof(double), null, null);
                    __MaxPosition = (double)DistanceConverter.Instance.Convert(__MaxPosition, typeof(double), null, null);
                }
                else if ((_course.CourseType == CourseTypes.ctSpeedDistance) || (_course.CourseType == CourseTypes.ctPowerDistance))
                {
                    __MaxPos = (double)DistanceConverter.Instance.Convert(_course.getLengthFromStepLength(), typeof(double), null, null);

                    __MinPosition = (double)DistanceConverter.Instance.Convert(__MinPosition, typeof(double), null, null);
                    __MaxPosition = (double)DistanceConverter.Instance.Convert(__MaxPosition, typeof(double), null, null);
                }
                else
                {
                    // Time-based courses use the summed step lengths unconverted, and the position
                    // bounds stay raw as well.
                    __MaxPos = _course.getLengthFromStepLength();
                }

                // Midpoint of the tracked positions, e.g. positions 2.0 and 2.3 give 2.15. With no
                // positions gathered, Max − Min overflows to negative infinity, so the centre
                // becomes negative infinity and every zoom case below clamps the window start to
                // 0.
                __CenterPosition = __MinPosition + ((__MaxPosition - __MinPosition) / 2.0);
                __MaxPos += __MaxPos * 0.01;            // reserve 1% unten Rand

                // Distance window. Each zoom level has a width (0.5, 1.0, 1.5, 3.0, 4.5, 6.0, 9.0,
                // 12.0 for scales 0 to 7) and a lead-in before the centre, and it is shifted back
                // when it passes the course end.
                if ((_course.CourseType == CourseTypes.ctHeightProfile) || (_course.CourseType == CourseTypes.ctSpeedDistance) || (_course.CourseType == CourseTypes.ctPowerDistance) || (_course.CourseType == CourseTypes.ctHeightProfile2) || (_course.CourseType == CourseTypes.ctRouteNetwork))
                {
                    double __RouteDistRange = __MaxPosition - __MinPosition;

                    int __ViewScaleInternal = _ViewScaleCopy;

                    // These checks run in sequence, so a wide spread escalates several levels in
                    // one pass. Each threshold equals the width of the level it leaves. Example:
                    // scale 3 with positions 5.0 apart becomes 4 (5.0 > 3.0) and then 5 (5.0 >
                    // 4.5), but not 6 (5.0 ≤ 6.0). Scale 8 is never changed.
                    if ((__RouteDistRange > 0.5) && (__ViewScaleInternal == 0))
                        __ViewScaleInternal = 1;
                    if ((__RouteDistRange > 1.0) && (__ViewScaleInternal == 1))
                        __ViewScaleInternal = 2;
                    if ((__RouteDistRange > 1.5) && (__ViewScaleInternal == 2))
                        __ViewScaleInternal = 3;
                    if ((__RouteDistRange > 3.0) && (__ViewScaleInternal == 3))
                        __ViewScaleInternal = 4;
                    if ((__RouteDistRange > 4.5) && (__ViewScaleInternal == 4))
                        __ViewScaleInternal = 5;
                    if ((__RouteDistRange > 6.0) && (__ViewScaleInternal == 5))
                        __ViewScaleInternal = 6;
                    if ((__RouteDistRange > 9.0) && (__ViewScaleInternal == 6))
                        __ViewScaleInternal = 7;

                    // yAxisSteps is the tick interval of the x axis, despite its name. Cases 3 to
                    // 8 follow the same pattern as cases 0 and 1.
                    switch (__ViewScaleInternal)
                    {
                        // Example: positions 2.0–2.3, course end 10.1. The start 2.05 lies past
                        // the lowest position, so it becomes 1.9. The end is 1.9 + 0.5 = 2.4,
                        // which already covers 2.3. Ticks are every 0.1.
                        case 0:
                            __minRange = (__CenterPosition - 0.100);
                            if (__minRange > __MinPosition)
                                __minRange = __MinPosition - 0.10;
                            if (__minRange < 0.0)
                                __minRange = 0.00;
                            __maxRange = __minRange + 0.500;
                            if (__maxRange < __MaxPosition)
                                __maxRange = __MaxPosition + 0.10;
                            yAxisSteps = 0.1;
                            // Passing the course end shifts the window back to finish there.
                            // Example: positions 9.9–10.0 with end 10.1 give 9.85–10.35, which
                            // shifts to 9.6–10.1.
                            if (__maxRange > __MaxPos)
                            {
                                __maxRange = __MaxPos;

                                __minRange = __maxRange - 0.500;
                            }
                            // A course shorter than the window is shown whole, from 0 to the
                            // window width.
                            if (__MaxPos < 0.500)
                            {
                                __maxRange = 0.500;
                                __minRange = 0.0;
                            }

                            break;
                        case 1:
                            __minRange = (__CenterPosition - 0.200);
                            if (__minRange > __MinPosition)
                                __minRange = __MinPosition - 0.10;
                            if (__minRange < 0.0)
                                __minRange = 0.00;
                            __maxRange = __minRange + 1.000;
                            if (__maxRange < __MaxPosition)
                                __maxRange = __MaxPosition + 0.10;
                            yAxisSteps = 0.2;
                            if (__maxRange > __MaxPos)
                            {
                                __maxRange = __MaxPos;

                                __minRange = __maxRange - 1.000;
                            }
                            if (__MaxPos < 1.000)
                            {
                                __maxRange = 1.000;
                                __minRange = 0.0;
                            }
                            break;
                        // Also covers any scale outside 0 to 8, such as 9 or −1: a 1.5-wide window
                        // with ticks every 0.25.
                        default:
                            __minRange = (__CenterPosition - 0.300);
                            if (__minRange > __MinPosition)
                                __minRange = __MinPosition - 0.20;
                            if (__minRange < 0.0)
                                __minRange = 0.00;
                            __maxRange = __minRange + 1.500;
                            if (__maxRange < __MaxPosition)
                                __maxRange = __MaxPosition + 0.20;
                            yAxisSteps = 0.25;
                            if (__maxRange > __MaxPos)
                            {
                                __maxRange = __MaxPos;

                                __minRange = __maxRange - 1.500;
                            }
                            if (__MaxPos < 1.500)
                            {
                                __maxRange = 1.500;
                                __minRange = 0.0;
                            }
                            break;
                        case 3:
                            __minRange = (__CenterPosition - 0.500);
                            if (__minRange > __MinPosition)
                                __minRange = __MinPosition - 0.50;
                            if (__minRange < 0.0)
                                __minRange = 0.00;
                            __maxRange = __minRange + 3.000;
                            if (__maxRange < __MaxPosition)
                                __maxRange = __MaxPosition + 0.50;
                            yAxisSteps = 0.5;
                            if (__maxRange > __MaxPos)
                            {
                                __maxRange = __MaxPos;

                                __minRange = __maxRange - 3.000;
                            }
                            if (__MaxPos < 3.000)
                            {
                                __maxRange = 3.000;
                                __minRange = 0.0;
                            }
                            break;
                        case 4:
                            __minRange = (__CenterPosition - 1.0);
                            if (__minRange > __MinPosition)
                                __minRange = __MinPosition - 0.50;
                            if (__minRange < 0.0)
                                __minRange = 0.00;
                            __maxRange = __minRange + 4.500;
                            if (__maxRange < __MaxPosition)
                                __maxRange = __MaxPosition + 0.50;
                            yAxisSteps = 0.5;
                            if (__maxRange > __MaxPos)
                            {
                                __maxRange = __MaxPos;

                                __minRange = __maxRange - 4.500;
                            }
                            if (__MaxPos < 4.500)
                            {
                                __maxRange = 4.500;
                                __minRange = 0.0;
                            }
                            break;
                        case 5:
                            __minRange = (__CenterPosition - 1.500);
                            if (__minRange > __MinPosition)
                                __minRange = __MinPosition - 0.50;
                            if (__minRange < 0.0)
                                __minRange = 0.00;
                            __maxRange = __minRange + 6.000;
                            if (__maxRange < __MaxPosition)
                                __maxRange = __MaxPosition + 0.50;
                            yAxisSteps = 0.5;
                            if (__maxRange > __MaxPos)
                            {
                                __maxRange = __MaxPos;

                                __minRange = __maxRange - 6.000;
                            }
                            if (__MaxPos < 6.000)
                            {
                                __maxRange = 6.000;
                                __minRange = 0.0;
                            }
                            break;
                        case 6:
                            __minRange = (__CenterPosition - 2.0);
                            if (__minRange > __MinPosition)
                                __minRange = __MinPosition - 1.00;
                            if (__minRange < 0.0)
                                __minRange = 0.00;
                            __maxRange = __minRange + 9.000;
                            if (__maxRange < __MaxPosition)
                                __maxRange = __MaxPosition + 1.00;
                            yAxisSteps = 1.0;
                            if (__maxRange > __MaxPos)
                            {
                                __maxRange = __MaxPos;

                                __minRange = __maxRange - 9.000;
                            }
                            if (__MaxPos < 9.000)
                            {
                                __maxRange = 9.000;
                                __minRange = 0.0;
                            }
                            break;
                        case 7:
                            __minRange = (__CenterPosition - 3.0);
                            if (__minRange > __MinPosition)
                                __minRange = __MinPosition - 1.00;
                            if (__minRange < 0.0)
                                __minRange = 0.00;
                            __maxRange = __minRange + 12.000;
                            if (__maxRange < __MaxPosition)
                                __maxRange = __MaxPosition + 1.0;
                            yAxisSteps = 1.0;
                            if (__maxRange > __MaxPos)
                            {
                                __maxRange = __MaxPos;

                                __minRange = __maxRange - 12.000;
                            }
                            if (__MaxPos < 12.000)
                            {
                                __maxRange = 12.000;
                                __minRange = 0.0;
                            }
                            break;
                        // Whole course: the window runs from 0 to the course end, which includes
                        // the 1% margin.
                        case 8:
                            __minRange = 0.0;
                            __maxRange = __MaxPos;

                            // Tick step is a power of ten chosen from the rounded log of the span.
                            // Example: end 42.42 gives log10 ≈ 1.63, floor(2.13) − 1 = 1, so ticks
                            // every 10. End 2.5 gives floor(0.90) − 1 = −1, so ticks every 0.1.
                            yAxisSteps = Math.Pow(10.0, Math.Floor(0.5 + Math.Log10(__maxRange)) - 1.0);
                            break;
                    }
                }
                else
                {
                    // Time window. This fallback, from 0 to the furthest position plus 30 with
                    // ticks every 300, applies only to view scales outside 0 to 8.
                    __maxRange = (int)__MaxPosition + 30;
                    __minRange = 0.0;
                    yAxisSteps = 300.0;

                    // Window widths grow from 300 (5 × 60) at scale 0 to 7200 (120 × 60) at scale
                    // 7. Each window has a lead-in before the centre, and the start is widened to
                    // cover the lowest position. These cases never clamp to the course end.
                    // Example, scale 0 with one user at 400: 340 to 640, ticks every 60.
                    switch (_ViewScaleCopy)
                    {
                        case 0:
                            __minRange = (__CenterPosition - 60.0);
                            if (__minRange > __MinPosition)
                                __minRange = __MinPosition - 30.0;
                            if (__minRange < 0.0)
                                __minRange = 0.00;
                            __maxRange = __minRange + 5.0 * 60.0;
                            yAxisSteps = 60.0;
                            break;
                        case 1:
                            __minRange = (__CenterPosition - 2.0 * 60.0);
                            if (__minRange > __MinPosition)
                                __minRange = __MinPosition - 60.0;
                            if (__minRange < 0.0)
                                __minRange = 0.00;
                            __maxRange = __minRange + 10.0 * 60.0;
                            yAxisSteps = 2.0 * 60;
                            break;
                        case 2:
                            __minRange = (__CenterPosition - 5.0 * 60.0);
                            if (__minRange > __MinPosition)
                                __minRange = __MinPosition - 60.0;
                            if (__minRange < 0.0)
                                __minRange = 0.00;
                            __maxRange = __minRange + 15.0 * 60.0;
                            yAxisSteps = 2.5 * 60;
                            break;
                        case 3:
                            __minRange = (__CenterPosition - 5.0 * 60.0);
                            if (__minRange > __MinPosition)
                                __minRange = __MinPosition - 60.0;
                            if (__minRange < 0.0)
                                __minRange = 0.00;
                            __maxRange = __minRange + 30 * 60;
                            yAxisSteps = 2.5 * 60;
                            break;
                        case 4:
                            __minRange = (__CenterPosition - 10.0 * 60.0);
                            if (__minRange > __MinPosition)
                                __minRange = __MinPosition - 2.0 * 60;
                            if (__minRange < 0.0)
                                __minRange = 0.00;
                            __maxRange = __minRange + 45 * 60;
                            yAxisSteps = 5 * 60;
                            break;
                        case 5:
                            __minRange = (__CenterPosition - 10.0 * 60.0);
                            if (__minRange > __MinPosition)
                                __minRange = __MinPosition - 2.0 * 60;
                            if (__minRange < 0.0)
                                __minRange = 0.00;
                            __maxRange = __minRange + 60 * 60;
                            yAxisSteps = 10.0 * 60;
                            break;
                        case 6:
                            __minRange = (__CenterPosition - 15.0 * 60.0);
                            if (__minRange > __MinPosition)
                                __minRange = __MinPosition - 2.0 * 60;
                            if (__minRange < 0.0)
                                __minRange = 0.00;
                            __maxRange = __minRange + 90 * 60;
                            yAxisSteps = 10.0 * 60;
                            break;
                        case 7:
                            __minRange = (__CenterPosition - 15.0 * 60.0);
                            if (__minRange > __MinPosition)
                                __minRange = __MinPosition - 2.0 * 60;
                            if (__minRange < 0.0)
                                __minRange = 0.00;
                            __maxRange = __minRange + 120 * 60;
                            yAxisSteps = 15.0 * 60;
                            break;
                        // Whole program, with ticks chosen by length. Example: a program of 2000
                        // becomes 2020 with the margin, which is below 3600, so ticks are every
                        // 600.
                        case 8:
                            __minRange = 0.0;
                            __maxRange = __MaxPos;
                            if (__maxRange < (5.0 * 60.0))
                            {
                                yAxisSteps = 60.0;
                            }
                            else if (__maxRange < (15.0 * 60.0))
                            {
                                yAxisSteps = 2.50 * 60;
                            }
                            else if (__maxRange < (60.0 * 60.0))
                            {
                                yAxisSteps = 10.0 * 60;
                            }
                            else if (__maxRange < (120.0 * 60.0))
                            {
                                yAxisSteps = 15.0 * 60;
                            }
                            else
                            {
                                yAxisSteps = 30.0 * 60;
                            }

                            break;
                    }

                    // Keeps the furthest position visible. Example, scale 0 with positions 100 and
                    // 900: the start moves from 440 to 70, and the end moves from 370 to 930.
                    if (__maxRange < __MaxPosition)
                        __maxRange = __MaxPosition + 30;

                }

                #endregion

                #region Refresh xAxis from Values

                // Set whenever an axis value is rewritten. If it stays false, the markers are
                // checked for movement at the end instead.
                bool __ForceRefresh = false;

                // Height profiles fit height, inclination and speed to the points whose converted
                // distance lies inside the window, so the axes match the visible stretch only. The
                // __minPulse and __maxPulse variables hold heights in this branch.
                if ((_course.CourseType == CourseTypes.ctHeightProfile) || (_course.CourseType == CourseTypes.ctHeightProfile2) || (_course.CourseType == CourseTypes.ctRouteNetwork))
                {
                    bool __HasTargetPoints = true;

                    double __MinInclinationInternal = double.MaxValue;
                    double __MaxInclinationInternal = double.MinValue;

                    double __MinSpeedInternal = double.MaxValue;
                    double __MaxSpeedInternal = double.MinValue;

                    // Waits without limit for the course's point reader lock; the finally block
                    // releases it.
                    _course.PointsMutex.AcquireReaderLock(-1);
                    try
                    {
                        foreach (CoursePoint __Point in _course.Points)
                        {
                            if (((double)DistanceConverter.Instance.Convert(__Point.DistanceFromStart, typeof(double), null, null) >= __minRange) && ((double)DistanceConverter.Instance.Convert(__Point.DistanceFromStart, typeof(double), null, null) <= __maxRange))
                            {
                                if (__Point.Height > __maxPulse)
                                    __maxPulse = __Point.Height;
                                // The first point inside the window sets each minimum directly;
                                // later points can only lower it.
                                if ((__HasTargetPoints) || (__Point.Height < __minPulse))
                                    __minPulse = __Point.Height;

                                if (__Point.Inclination > __MaxInclinationInternal)
                                    __MaxInclinationInternal = __Point.Inclination;
                                if ((__HasTargetPoints) || (__Point.Inclination < __MinInclinationInternal))
                                    __MinInclinationInternal = __Point.Inclination;

                                if (__Point.Speed > __MaxSpeedInternal)
                                    __MaxSpeedInternal = __Point.Speed;
                                if ((__HasTargetPoints) || (__Point.Speed < __MinSpeedInternal))
                                    __MinSpeedInternal = __Point.Speed;

                                __HasTargetPoints = false;
                            }
                        }
                    }
                    finally
                    {
                        _course.PointsMutex.ReleaseReaderLock();
                    }

                    // Negative lows are moved to the next lower multiple of 10. Example: −37
                    // becomes (−3 − 1) × 10 = −40, because the int cast truncates −3.7 toward
                    // zero.
                    if (__minPulse < 0.0)
                    {
                        __minPulse = ((int)(__minPulse / 10.0) - 1) * 10.0;
                        if (__minPulse > 0)
                            __minPulse *= -1.0;
                    }
                    else
                    {
                        // Non-negative lows get 25 of headroom but never drop below 0. Example: a
                        // low of 120 becomes 95, and a low of 10 becomes 0.
                        __minPulse -= 25.0;
                        if (__minPulse < 0.0)
                        {
                            __minPulse = 0.0;
                        }
                    }

                    __maxPulse += 25.0;

                    // Height tick step by span. Example: heights 120–480 become 95–505, a span of
                    // 410, which is below 550, so ticks are every 100.
                    double __viewSizeHeights = __maxPulse - __minPulse;

                    if (__viewSizeHeights < 50.0)
                    {
                        __viewSizeRange = 10.0;
                    }
                    else if (__viewSizeHeights < 100.0)
                    {
                        __viewSizeRange = 25;
                    }
                    else if (__viewSizeHeights < 250)
                    {
                        __viewSizeRange = 50;
                    }
                    else if (__viewSizeHeights < 550)
                    {
                        __viewSizeRange = 100;
                    }
                    else if (__viewSizeHeights < 2500)
                    {
                        __viewSizeRange = 500;
                    }
                    else
                    {
                        __viewSizeRange = 1000;
                    }

                    // With the thresholds above, this fallback is reached only for spans over
                    // 20000. It picks a power of ten from the rounded log: a span of 30000 gives
                    // 10^(floor(4.48 + 0.5) − 1) = 1000.
                    if ((__viewSizeHeights / __viewSizeRange) > 20.0)
                        __viewSizeRange = Math.Pow(10.0, Math.Floor(0.5 + Math.Log10(__viewSizeHeights)) - 1.0);

                    // adjust steps for inclination
                    __MaxInclinationInternal += Math.Abs(__MaxInclinationInternal * 0.05);
                    // Pads each end by 5% of its own size. Example: inclination 8 and −3 become
                    // 8.4 and −3.15.
                    __MinInclinationInternal -= Math.Abs(__MinInclinationInternal * 0.05);

                    __viewSizeHeights = __MaxInclinationInternal - __MinInclinationInternal;

                    // Inclination tick step by padded span. Example: 8.4 − (−3.15) = 11.55 is
                    // below 20, so ticks are every 2.
                    double __InclinationYAxisSteps = 1.0;
                    if (__viewSizeHeights < 5)
                    {
                        __InclinationYAxisSteps = 0.50;
                    }
                    else if (__viewSizeHeights < 10.0)
                    {
                        __InclinationYAxisSteps = 1.0;
                    }
                    else if (__viewSizeHeights < 20.0)
                    {
                        __InclinationYAxisSteps = 2;
                    }
                    else if (__viewSizeHeights < 40)
                    {
                        __InclinationYAxisSteps = 5;
                    }
                    else
                    {
                        __InclinationYAxisSteps = 10;
                    }

                    if ((__viewSizeHeights / __InclinationYAxisSteps) > 20.0)
                        __InclinationYAxisSteps = Math.Pow(10.0, Math.Floor(0.5 + Math.Log10(__viewSizeHeights)) - 1.0);

                    // adjust steps for speed
                    __MaxSpeedInternal += Math.Abs(__MaxSpeedInternal * 0.05);
                    // Speed gets the same 5% padding and the same step thresholds as inclination.
                    __MinSpeedInternal -= Math.Abs(__MinSpeedInternal * 0.05);

                    __viewSizeHeights = __MaxSpeedInternal - __MinSpeedInternal;

                    double __SpeedYAxisSteps = 1.0;
                    if (__viewSizeHeights < 5)
                    {
                        __SpeedYAxisSteps = 0.50;
                    }
                    else if (__viewSizeHeights < 10.0)
                    {
                        __SpeedYAxisSteps = 1.0;
                    }
                    else if (__viewSizeHeights < 20.0)
                    {
                        __SpeedYAxisSteps = 2;
                    }
                    else if (__viewSizeHeights < 40)
                    {
                        __SpeedYAxisSteps = 5;
                    }
                    else
                    {
                        __SpeedYAxisSteps = 10;
                    }

                    if ((__viewSizeHeights / __SpeedYAxisSteps) > 20.0)
                        __SpeedYAxisSteps = Math.Pow(10.0, Math.Floor(0.5 + Math.Log10(__viewSizeHeights)) - 1.0);

                    // Only updates the inclination axis when inclination is shown in height
                    // profiles; otherwise the axis keeps its last range.
                    if (_ShowInclinationInHeightProfileCopy)
                    {
                        // Vert
                        if (_yAxis2.Maximum != Math.Round(__MaxInclinationInternal + 0.50))
                        {
                            // Rounds the padded bounds outward using Math.Round's
                            // round-half-to-even. Example: 8.4 + 0.5 = 8.9 becomes 9, and −3.15 −
                            // 0.5 = −3.65 becomes −4.
                            _yAxis2.Maximum = Math.Round(__MaxInclinationInternal + 0.50);
                            __ForceRefresh = true;
                        }
                        if (_yAxis2.Minimum != Math.Round(__MinInclinationInternal - 0.50))
                        {
                            _yAxis2.Minimum = Math.Round(__MinInclinationInternal - 0.50);
                            __ForceRefresh = true;
                        }
                        if (_yAxis2.Interval != __InclinationYAxisSteps)
                        {
                            _yAxis2.Interval = __InclinationYAxisSteps;
                            // Steps below 1 need one decimal in the labels; whole steps use none.
                            if (__InclinationYAxisSteps < 1.0)
                            {
                                _yAxis2.ValueStringFormat = "F1";
                            }
                            else
                            {
                                _yAxis2.ValueStringFormat = "F0";
                            }
                            __ForceRefresh = true;
                        }

                        // Keeps a span of at least 1, so the axis never has zero height.
                        if ((_yAxis2.Maximum - _yAxis2.Minimum) == 0)
                        {
                            _yAxis2.Maximum = _yAxis2.Minimum + 1;
                        }
                    }

                    // Mirrors the inclination block for the speed axis, and only runs when speed
                    // is shown in height profiles.
                    if (_ShowSpeedInHeightProfileCopy)
                    {
                        // Vert
                        if (_ySpeedAxis.Maximum != Math.Round(__MaxSpeedInternal + 0.50))
                        {
                            _ySpeedAxis.Maximum = Math.Round(__MaxSpeedInternal + 0.50);
                            __ForceRefresh = true;
                        }
                        if (_ySpeedAxis.Minimum != Math.Round(__MinSpeedInternal - 0.50))
                        {
                            _ySpeedAxis.Minimum = Math.Round(__MinSpeedInternal - 0.50);
                            __ForceRefresh = true;
                        }
                        if (_ySpeedAxis.Interval != __SpeedYAxisSteps)
                        {
                            _ySpeedAxis.Interval = __SpeedYAxisSteps;
                            if (__SpeedYAxisSteps < 1.0)
                            {
                                _ySpeedAxis.ValueStringFormat = "F1";
                            }
                            else
                            {
                                _ySpeedAxis.ValueStringFormat = "F0";
                            }
                            __ForceRefresh = true;
                        }

                        if ((_ySpeedAxis.Maximum - _ySpeedAxis.Minimum) == 0)
                        {
                            _ySpeedAxis.Maximum = _ySpeedAxis.Minimum + 1;
                        }
                    }
                }
                else if ((_course.CourseType == CourseTypes.ctWalking) || (_course.CourseType == CourseTypes.ctRunning) || (_course.CourseType == CourseTypes.ctSpeedDistance))
                {
                    // Walking, running and speed-distance courses use a fixed 0–25 value range
                    // with ticks every 5.
                    __minPulse = 0.0;
                    {
                        __maxPulse = 25;

                        __viewSizeRange = 5;
                    }
                }
                else if (_course.AllPointsWithWatt)
                {
                    // Scans every point, not only the window, for the highest power value.
                    _course.PointsMutex.AcquireReaderLock(-1);
                    try
                    {
                        foreach (CoursePoint __Point in _course.Points)
                        {
                            if (__Point.Watt > __maxPulse)
                                __maxPulse = __Point.Watt;
                        }
                    }
                    finally
                    {
                        _course.PointsMutex.ReleaseReaderLock();
                    }


                    __minPulse = 0.0;

                    // Snaps the range to 200, 400 or 600 with matching ticks. Example: a peak of
                    // 350 gives 400 with ticks every 100. The axis then gets Round(400.5) = 400,
                    // since half rounds to even, and a minimum of Round(−0.5), which is 0.
                    if (__maxPulse > 400)
                    {
                        __maxPulse = 600.0;

                        __viewSizeRange = 200.0;
                    }
                    else if (__maxPulse > 200)
                    {
                        __maxPulse = 400.0;

                        __viewSizeRange = 100.0;
                    }
                    else
                    {
                        __maxPulse = 200.0;

                        __viewSizeRange = 50.0;
                    }
                }
                else if (_course.AllPointsWithSpeed)
                {
                    // All-speed courses use a fixed 0–25 range with ticks every 5.
                    __minPulse = 0.0;

                    {
                        __maxPulse = 25.0;

                        __viewSizeRange = 5.0;
                    }
                }
                else if (_course.AllPointsWithBrakeLevel)
                {
                    // All-brake-level courses use a fixed 0–30 range with ticks every 5.
                    __minPulse = 0.0;

                    {
                        __maxPulse = 30.0;

                        __viewSizeRange = 5.0;
                    }
                }
                else
                {
                    // Any other course falls back to 0–200 with ticks every 50.
                    __minPulse = 0.0;

                    __maxPulse = 200.0;
                    __viewSizeRange = 50.0;
                }

                // Time courses, including brake-level ones, write the window to the time axis. All
                // other types write it to the distance axis, which is compared and stored after
                // rounding to three decimals.
                if ((_course.CourseType == CourseTypes.ctFitness) || (_course.CourseType == CourseTypes.ctSport) || (_course.CourseType == CourseTypes.ctPulse) || (_course.CourseType == CourseTypes.ctWalking) || (_course.CourseType == CourseTypes.ctRunning) || (_course.CourseType == CourseTypes.ctBrakeLevel))
                {
                    if ((_xTimeAxis.Maximum != __maxRange) || (_xTimeAxis.Minimum != __minRange) || (_xTimeAxis.Interval != yAxisSteps))
                    {
                        // A zero-width window gets 1 added to its maximum, so the axis always has
                        // a span.
                        _xTimeAxis.Maximum = __maxRange + (((__maxRange - __minRange) == 0) ? 1 : 0);
                        _xTimeAxis.Minimum = __minRange;
                        _xTimeAxis.Interval = yAxisSteps;
                        __ForceRefresh = true;
                    }
                }
                else
                {
                    if ((_xAxis.Maximum != Math.Round(__maxRange, 3)) || (_xAxis.Minimum != Math.Round(__minRange, 3)) || (_xAxis.Interval != yAxisSteps))
                    {
                        _xAxis.Maximum = Math.Round(__maxRange, 3) + (((__maxRange - __minRange) == 0) ? 1 : 0);
                        _xAxis.Minimum = Math.Round(__minRange, 3);
                        _xAxis.Interval = yAxisSteps;
                        __ForceRefresh = true;
                    }
                }

                // _updateChart sets _yAxis ranges for program courses first; this step rewrites
                // them whenever its own values differ. Example: a fitness course whose peak power
                // is 350 ends at 0–400, regardless of the device maximum set there.
                if ((_yAxis.Maximum != (Math.Round(__maxPulse + 0.5))) || (_yAxis.Minimum != (Math.Round(__minPulse - 0.5))) || (_yAxis.Interval != __viewSizeRange))
                {
                    _yAxis.Maximum = Math.Round(__maxPulse + 0.5) + (((__maxPulse - __minPulse) == 0) ? 1 : 0);
                    _yAxis.Minimum = Math.Round(__minPulse - 0.5);
                    _yAxis.Interval = __viewSizeRange;

                    __ForceRefresh = true;
                }
                // When no axis changed, the markers are still refreshed if any of them moved since
                // their last draw. When an axis did change, this check is skipped.
                if (!__ForceRefresh && (_PositionOverlays != null))
                {
                    // Überprüfen ob sich irgendeine Position verändert hat
                    foreach (PositionMarkersItem __Marker in _PositionOverlays.Markers)
                        if (__Marker.PositionHasChanged)
                        {
                            __ForceRefresh = true;
                            break;
                        }
                    if (__ForceRefresh)
                        _PositionOverlays.Refresh();

                }

                #endregion

            }
        }

        /// <summary>
        /// Public-facing re-range. A pending course is drawn by a full update instead, and a
        /// disposed graph or an empty course is ignored.
        /// </summary>
        private void rerangeAxis()
        {
            if ((_CourseCopy != _course) && (_CourseCopy != null))
            {
                updateChart();
                return;
            }

            if ((_course == null) || (_course.getNumberOfPoints(0) == 0) || (graph == null))
                return;

            if ((rerangeAxisOperation == null) || (rerangeAxisOperation.Status != DispatcherOperationStatus.Pending))
                _rerangeAxis();
        }

        /// <summary>
        /// Switches dragging on or off for all four start/target markers together.
        /// </summary>
        public void SetEditStartTargetPositions(bool edit)
        {
            startMarker.EditMode = edit;
            targetMarker.EditMode = edit;
            startMarkerProgram.EditMode = edit;
            targetMarkerProgram.EditMode = edit;
        }

        /// <summary>
        /// Removes every series, markers included, from the graph. Setting _PositionOverlays to
        /// null makes the next overlay add build a new container bound to the new series.
        /// </summary>
        private void ClearSeries()
        {
            if (graph.Series.Contains(startMarker))
                graph.Series.Remove(startMarker);
            if (graph.Series.Contains(startMarkerProgram))
                graph.Series.Remove(startMarkerProgram);
            if (graph.Series.Contains(targetMarker))
                graph.Series.Remove(targetMarker);
            if (graph.Series.Contains(targetMarkerProgram))
                graph.Series.Remove(targetMarkerProgram);

            graph.Series.Clear();
            _PositionOverlays = null;
        }

        /// <summary>
        /// Rebuilds the series only when the assigned course differs from the one drawn, or clears
        /// everything when it is null. In every case it ends by rebuilding the position markers and
        /// refreshing the graph. Each course branch hides or shows axes, creates its series, adds
        /// the matching start/target markers and re-ranges.
        /// </summary>
        private void _updateChart()
        {
            if (_CourseCopy == null)
            {
                _course = null;
                _removePositionOverlay();
                ClearSeries();
            }
            else if ((_CourseCopy != _course) && (_CourseCopy != null))
            {
                // _course is switched before any series is built, so the _rerangeAxis calls inside
                // the branches see the new course and do not call back here.
                _course = _CourseCopy;

                _removePositionOverlay();
                ClearSeries();

                // Runs on the new course before any series reads DistanceFromStart or StepLength
                // from its points.
                _course.calculateDistances();

                #region Create Series

                // Time-based programs: bars over the time axis, with the shown value chosen by
                // course type.
                if ((_course.CourseType == CourseTypes.ctFitness) || (_course.CourseType == CourseTypes.ctSport) || (_course.CourseType == CourseTypes.ctPulse) || (_course.CourseType == CourseTypes.ctWalking) || (_course.CourseType == CourseTypes.ctRunning))
                {
                    _xTimeAxis.Visibility = Visibility.Visible;
                    _xAxis.Visibility = Visibility.Collapsed;
                    _yAxis.ValueStringFormat = "F0";
                    _yAxis.Minimum = 0.0;
                    _yAxis.Foreground = System.Windows.Media.Brushes.Lime;
                    _yAxis.MinorStrokesBrush = System.Windows.Media.Brushes.Lime;
                    _yAxis.MainStrokesBrush = System.Windows.Media.Brushes.Lime;
                    string __SeriesToShow = "";
                    // Fitness and sport show power, running and walking show speed, and pulse
                    // courses pick one below.
                    switch (_course.CourseType)
                    {
                        case CourseTypes.ctFitness:
                        case CourseTypes.ctSport:
                            __SeriesToShow = "Watt";
                            _yAxis.Caption = (string)(System.Windows.Application.Current.Resources["Axis_Power"]);
                            break;
                        case CourseTypes.ctRunning:
                        case CourseTypes.ctWalking:
                            __SeriesToShow = "Speed";
                            if (GARVATROModel.Instance.DataModel.CurrentUser != null && GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == Database.Common.RouteUnit.Miles)
                                _yAxis.Caption = (string)(System.Windows.Application.Current.Resources["Axis_Speed_Miles"]);
                            else
                                _yAxis.Caption = (string)(System.Windows.Application.Current.Resources["Axis_Speed"]);
                            break;
                        case CourseTypes.ctPulse:
                            // Pulse courses choose the first that applies: power if every point
                            // has power, speed if any point has speed, brake level if any point
                            // has it, and otherwise pulse on a red axis.
                            if (_course.AllPointsWithWatt)
                            {
                                __SeriesToShow = "Watt";
                                _yAxis.Caption = (string)(System.Windows.Application.Current.Resources["Axis_Power"]);
                            }
                            else if (_course.AnyPointsWithSpeed)
                            {
                                __SeriesToShow = "Speed";
                                if (GARVATROModel.Instance.DataModel.CurrentUser != null && GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == Database.Common.RouteUnit.Miles)
                                    _yAxis.Caption = (string)(System.Windows.Application.Current.Resources["Axis_Speed_Miles"]);
                                else
                                    _yAxis.Caption = (string)(System.Windows.Application.Current.Resources["Axis_Speed"]);
                            }
                            else if (_course.AnyPointsWithBrakeLevel)
                            {
                                __SeriesToShow = "BrakeLevel";
                                _yAxis.Caption = (string)(System.Windows.Application.Current.Resources["Axis_BrakeLevel"]);
                            }
                            else
                            {
                                _yAxis.Foreground = System.Windows.Media.Brushes.Red;
                                _yAxis.MinorStrokesBrush = System.Windows.Media.Brushes.Red;
                                _yAxis.MainStrokesBrush = System.Windows.Media.Brushes.Red;
                                __SeriesToShow = "Pulse";
                                _yAxis.Caption = (string)(System.Windows.Application.Current.Resources["Axis_Pulse"]);
                            }
                            break;
                    }

                    // GradientMax for the bar colours. It takes the device maximum for power when
                    // a device is known, otherwise the fixed value of the chosen series.
                    double __MaxValue = 600;
                    if (__SeriesToShow == "Watt")
                    {
                        if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
                        {
                            _yAxis.Maximum = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                            __MaxValue = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                        }
                        else
                            _yAxis.Maximum = 600.0;
                        _yAxis.Interval = 100.0;
                    }
                    else if (__SeriesToShow == "Speed")
                    {
                        _yAxis.ValueStringFormat = "F1";
                        _yAxis.Maximum = 20.0;
                        __MaxValue = 20.0;
                        _yAxis.Interval = 2.5;
                    }
                    else if (__SeriesToShow == "BrakeLevel")
                    {
                        __MaxValue = 30.0;
                        _yAxis.Maximum = 30.0;
                        _yAxis.Interval = 5.0;
                    }
                    else if (__SeriesToShow == "Pulse")
                    {
                        _yAxis.Maximum = 200.0;
                        __MaxValue = 200.0;
                        _yAxis.Interval = 50.0;
                    }


                    // Inclination bars are shown for cross ergometers with inclination, which use
                    // the device's limits, and for treadmills, which use the defaults 0 to 20.
                    // They are never shown when the series is pulse.
                    bool __ShowInclination = false;
                    double __MinInclination = 0.0;
                    double __MaxInclination = 20.0;
                    if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
                    {
                        if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometerWithInclination)
                        {
                            __ShowInclination = true;
                            __MinInclination = GARVATROModel.Instance.DataModel.CurrentDevice.MinInclination;
                            __MaxInclination = GARVATROModel.Instance.DataModel.CurrentDevice.MaxInclination;
                        }
                        else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
                        {
                            __ShowInclination = true;
                        }
                    }
                    if (__SeriesToShow == "Pulse")
                        __ShowInclination = false;

                    // Shades evaluation ranges across the value axis, using the stored start and
                    // end distances on the time axis.
                    if (_course.EvalRanges != null)
                    {
                        foreach (CourseRange cr in _course.EvalRanges)
                        {
                            // Only range types above SprintEval become strips. WarmUp, CoolDown
                            // and Recover get a caption; any other type above SprintEval is shaded
                            // without one.
                            if (cr.Type > (int)Database.TrainLengthType.SprintEval)
                            {
                                Strip s = new Strip();
                                s.XAxis = _xTimeAxis;
                                s.YAxis = _yAxis;
                                s.Orientation = Orientation.Horizontal;
                                s.StartPosition = cr.StartDistance;
                                s.EndPosition = cr.EndDistance;
                                s.Fill = new SolidColorBrush(Color.FromArgb(32,255,255,255));
                                s.FontSize = (int)GARVATROModel.Instance.FontSizes.LargeFontSize;
                                s.FontWeight = System.Windows.FontWeights.Bold;
                                s.Foreground = new SolidColorBrush(GARVATROModel.Instance.Colors.LightTextColor);
                                switch (cr.Type)
                                {
                                    case (int)Database.TrainLengthType.WarmUp:
                                        s.Caption = GARVATROModel.GetResource("WarmUpEvalRange");
                                        break;
                                    case (int)Database.TrainLengthType.CoolDown:
                                        s.Caption = GARVATROModel.GetResource("CoolDownEvalRange");
                                        break;
                                    case (int)Database.TrainLengthType.Recover:
                                        s.Caption = GARVATROModel.GetResource("RecoverEvalRange");
                                        break;
                                }

                                graph.Series.Add(s);
                            }
                        }
                    }

                    // One bar per point: x from DistanceFromStart, width from StepLength.
                    MultiBarSeries __Series = new MultiBarSeries
                    {
                        Data = _course.Points,
                        DataMutex = _course.PointsMutex,
                        XMember = "DistanceFromStart",
                        LengthMember = "StepLength",
                        XAxis = _xTimeAxis,
                    };

                    // Frozen brushes are read-only and can be shared by every bar without change
                    // tracking.
                    LinearGradientBrush __GradientBrush = new LinearGradientBrush();
                    __GradientBrush.GradientStops.Add(new GradientStop(Colors.Lime, 0.0));
                    __GradientBrush.GradientStops.Add(new GradientStop(Colors.Yellow, 0.5));
                    __GradientBrush.GradientStops.Add(new GradientStop(Colors.Red, 1.0));
                    __GradientBrush.Freeze();

                    LinearGradientBrush __PassedGradientBrush = new LinearGradientBrush();
                    __PassedGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 150, 150, 150), 0.0));
                    __PassedGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 225, 225, 225), 0.5));
                    __PassedGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 78, 78, 78), 1.0));
                    __PassedGradientBrush.Freeze();

                    // With inclination, the value bar takes 0.7 of the slot and the inclination
                    // bar 0.3, filling the 1.0 used when only one bar is drawn. Speed values pass
                    // through SpeedValueConverter.
                    __Series.Bars.Add(new Bar
                    {
                        YAxis = _yAxis,
                        BarBorderThickness = 1.0,
                        BarBorderBrush = Brushes.Green,
                        BarFillBrush = __GradientBrush,
                        BarPassedFillBrush = __PassedGradientBrush,
                        GradientMax = __MaxValue,
                        GradientMin = 0.0,
                        BarWidth = __ShowInclination ? 0.7 : 1.0,
                        ValueMember = __SeriesToShow,
                        ValueMemberConverter = __SeriesToShow == "Speed" ? SpeedValueConverter.Instance : null,
                    });

                    // Both extra axes are hidden first, so a previous course's axes do not stay
                    // visible.
                    _yAxis2.Visibility = Visibility.Collapsed;
                    _ySpeedAxis.Visibility = Visibility.Collapsed;

                    // The inclination axis uses the device limits with ticks every 2.5, and the
                    // second bar is coloured white to purple between those limits.
                    if (__ShowInclination)
                    {
                        _yAxis2.Minimum = __MinInclination;
                        _yAxis2.Maximum = __MaxInclination;
                        _yAxis2.Interval = 2.50;
                        _yAxis2.ValueStringFormat = "F1";
                        _yAxis2.Visibility = Visibility.Visible;

                        __GradientBrush = new LinearGradientBrush();
                        __GradientBrush.GradientStops.Add(new GradientStop(Colors.White, 0.0));
                        __GradientBrush.GradientStops.Add(new GradientStop(Colors.Purple, 1.0));
                        __GradientBrush.Freeze();

                        __PassedGradientBrush = new LinearGradientBrush();
                        __PassedGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 199, 199, 199), 0.0));
                        __PassedGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 67, 67, 67), 1.0));
                        __PassedGradientBrush.Freeze();

                        __Series.Bars.Add(new Bar
                        {
                            YAxis = _yAxis2,
                            BarFillBrush = __GradientBrush,
                            BarBorderThickness = 1.0,
                            BarBorderBrush = Brushes.Purple,
                            BarPassedFillBrush = __PassedGradientBrush,
                            GradientMax = __MaxInclination,
                            GradientMin = __MinInclination,
                            BarWidth = 0.3,
                            ValueMember = "Inclination",
                        });
                    }

                    graph.Series.Add(__Series);


                    // A cadence band is drawn on the fixed 0–200 axis only when some point has
                    // min/max RPM.
                    _yAxis3.Visibility = Visibility.Collapsed;
                    if (_course.AnyPointsWithMinMaxRPM)
                    {
                        _yAxis3.Visibility = Visibility.Visible;

                        Brush __Brush = new SolidColorBrush(Color.FromArgb(145, 170, 170, 255));
                        __Brush.Freeze();

                        WideLineSeries __WideLineSeries = new WideLineSeries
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
                            Fill = __Brush,
                            StrokeThickness = 0.0
                        };

                        graph.Series.Add(__WideLineSeries);
                    }

                    // Start/target markers appear only if requested and the course has an end and
                    // is not an IPN test, a free pulse step, a target-pulse or a max-pulse course.
                    if (_ShowStartTargetPositionsCopy && !_course.NoEnd && !_course.IsIPNTest && !_course.PulseFreeStep && !_course.WithTargetPulse && !_course.MaxPulse)
                    {
                        startMarkerProgram.Visibility = Visibility.Visible;
                        startMarkerProgram.RelativeSeries = __Series;
                        startMarkerProgram.Position = _StartPositionCopy;

                        targetMarkerProgram.Visibility = Visibility.Visible;
                        targetMarkerProgram.RelativeSeries = __Series;
                        // Limits dragging to the program length in raw step units, matching the
                        // unconverted time axis.
                        targetMarkerProgram.MaxPosition = _course.getLengthFromStepLength();
                        targetMarkerProgram.Position = _TargetPositionCopy;

                        graph.Series.Add(startMarkerProgram);
                        graph.Series.Add(targetMarkerProgram);
                    }

                    // Set here because the overlay rebuild at the end of _updateChart attaches its
                    // markers to _series.
                    _series = __Series;

                    // Sizes the axes for the new course. It can replace the _yAxis range set
                    // above, as its own comments show.
                    _rerangeAxis();
                }
                else if (_course.CourseType == CourseTypes.ctBrakeLevel)
                {
                    // Brake-level programs: a single bar series on a fixed 0–30 axis over time,
                    // with no inclination or cadence.
                    _xTimeAxis.Visibility = Visibility.Visible;
                    _xAxis.Visibility = Visibility.Collapsed;
                    _yAxis.ValueStringFormat = "F0";
                    _yAxis.Minimum = 0.0;
                    _yAxis.Foreground = System.Windows.Media.Brushes.Lime;
                    _yAxis.MinorStrokesBrush = System.Windows.Media.Brushes.Lime;
                    _yAxis.MainStrokesBrush = System.Windows.Media.Brushes.Lime;
                    string __SeriesToShow = "BrakeLevel";
                    _yAxis.Caption = (string)(System.Windows.Application.Current.Resources["Axis_BrakeLevel"]);

                    double __MaxValue = 30.0;
                    _yAxis.Maximum = 30.0;
                    _yAxis.Interval = 5.0;

                    MultiBarSeries __Series = new MultiBarSeries
                    {
                        Data = _course.Points,
                        DataMutex = _course.PointsMutex,
                        XMember = "DistanceFromStart",
                        LengthMember = "StepLength",
                        XAxis = _xTimeAxis,
                    };

                    LinearGradientBrush __GradientBrush = new LinearGradientBrush();
                    __GradientBrush.GradientStops.Add(new GradientStop(Colors.Lime, 0.0));
                    __GradientBrush.GradientStops.Add(new GradientStop(Colors.Yellow, 0.5));
                    __GradientBrush.GradientStops.Add(new GradientStop(Colors.Red, 1.0));
                    __GradientBrush.Freeze();

                    LinearGradientBrush __PassedGradientBrush = new LinearGradientBrush();
                    __PassedGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 150, 150, 150), 0.0));
                    __PassedGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 225, 225, 225), 0.5));
                    __PassedGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 78, 78, 78), 1.0));
                    __PassedGradientBrush.Freeze();

                    __Series.Bars.Add(new Bar
                    {
                        YAxis = _yAxis,
                        BarBorderThickness = 1.0,
                        BarBorderBrush = Brushes.Green,
                        BarFillBrush = __GradientBrush,
                        BarPassedFillBrush = __PassedGradientBrush,
                        GradientMax = __MaxValue,
                        GradientMin = 0.0,
                        BarWidth = 1.0,
                        ValueMember = __SeriesToShow,
                        ValueMemberConverter = null
                    });

                    _yAxis2.Visibility = Visibility.Collapsed;
                    _ySpeedAxis.Visibility = Visibility.Collapsed;

                    graph.Series.Add(__Series);

                    _yAxis3.Visibility = Visibility.Collapsed;

                    // Unlike the other program branch, only NoEnd suppresses the markers here.
                    if (_ShowStartTargetPositionsCopy && !_course.NoEnd)
                    {
                        startMarkerProgram.Visibility = Visibility.Visible;
                        startMarkerProgram.RelativeSeries = __Series;
                        startMarkerProgram.Position = _StartPositionCopy;

                        targetMarkerProgram.Visibility = Visibility.Visible;
                        targetMarkerProgram.RelativeSeries = __Series;
                        targetMarkerProgram.MaxPosition = _course.getLengthFromStepLength();
                        targetMarkerProgram.Position = _TargetPositionCopy;

                        graph.Series.Add(startMarkerProgram);
                        graph.Series.Add(targetMarkerProgram);
                    }

                    _series = __Series;

                    _rerangeAxis();
                }
                else if ((_course.CourseType == CourseTypes.ctPowerDistance) || (_course.CourseType == CourseTypes.ctSpeedDistance))
                {
                    // Power-distance and speed-distance courses: bars over converted distance on
                    // the distance axis.
                    _yAxis.Foreground = System.Windows.Media.Brushes.Lime;
                    _yAxis.MinorStrokesBrush = System.Windows.Media.Brushes.Lime;
                    _yAxis.MainStrokesBrush = System.Windows.Media.Brushes.Lime;
                    _xTimeAxis.Visibility = Visibility.Collapsed;
                    _xAxis.Visibility = Visibility.Visible;
                    _yAxis3.Visibility = Visibility.Collapsed;
                    _yAxis.ValueStringFormat = "F0";
                    string __SeriesToShow = "";
                    switch (_course.CourseType)
                    {
                        case CourseTypes.ctPowerDistance:
                            __SeriesToShow = "Watt";
                            _yAxis.Caption = (string)(System.Windows.Application.Current.Resources["Axis_Power"]);
                            break;
                        case CourseTypes.ctSpeedDistance:
                            __SeriesToShow = "Speed";
                            if (GARVATROModel.Instance.DataModel.CurrentUser != null && GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == Database.Common.RouteUnit.Miles)
                                _yAxis.Caption = (string)(System.Windows.Application.Current.Resources["Axis_Speed_Miles"]);
                            else
                                _yAxis.Caption = (string)(System.Windows.Application.Current.Resources["Axis_Speed"]);
                            break;
                    }

                    // Only the bar colour scale is set here. The _yAxis range is left to
                    // _rerangeAxis: 0–25 for speed, and 200, 400 or 600 for all-power courses.
                    double __MaxValue = 600;
                    if (__SeriesToShow == "Watt")
                    {
                        if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
                            __MaxValue = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                    }
                    else if (__SeriesToShow == "Speed")
                    {
                        _yAxis.ValueStringFormat = "F1";
                        __MaxValue = 20.0;
                    }
                    else if (__SeriesToShow == "Pulse")
                    {
                        __MaxValue = 200.0;
                    }

                    bool __ShowInclination = false;
                    double __MinInclination = 0.0;
                    double __MaxInclination = 20.0;
                    if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
                    {
                        if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometerWithInclination)
                        {
                            __ShowInclination = true;
                            __MinInclination = GARVATROModel.Instance.DataModel.CurrentDevice.MinInclination;
                            __MaxInclination = GARVATROModel.Instance.DataModel.CurrentDevice.MaxInclination;
                        }
                        else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
                        {
                            __ShowInclination = true;
                        }
                    }
                    if (__SeriesToShow == "Pulse")
                        __ShowInclination = false;

                    // The x values are converted, so bars, markers and window share the units of
                    // the distance axis.
                    MultiBarSeries __Series = new MultiBarSeries
                    {
                        Data = _course.Points,
                        DataMutex = _course.PointsMutex,
                        XMember = "DistanceFromStart",
                        XMemberConverter = DistanceConverter.Instance,
                        LengthMember = "StepLength",
                        XAxis = _xAxis,
                    };

                    LinearGradientBrush __GradientBrush = new LinearGradientBrush();
                    __GradientBrush.GradientStops.Add(new GradientStop(Colors.Lime, 0.0));
                    __GradientBrush.GradientStops.Add(new GradientStop(Colors.Yellow, 0.5));
                    __GradientBrush.GradientStops.Add(new GradientStop(Colors.Red, 1.0));
                    __GradientBrush.Freeze();

                    LinearGradientBrush __PassedGradientBrush = new LinearGradientBrush();
                    __PassedGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 150, 150, 150), 0.0));
                    __PassedGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 225, 225, 225), 0.5));
                    __PassedGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 78, 78, 78), 1.0));
                    __PassedGradientBrush.Freeze();

                    __Series.Bars.Add(new Bar
                    {
                        YAxis = _yAxis,
                        BarFillBrush = __GradientBrush,
                        BarBorderThickness = 1.0,
                        BarBorderBrush = Brushes.Green,
                        BarPassedFillBrush = __PassedGradientBrush,
                        GradientMax = __MaxValue,
                        GradientMin = 0.0,
                        BarWidth = __ShowInclination ? 0.7 : 1.0,
                        ValueMember = __SeriesToShow,
                        ValueMemberConverter = __SeriesToShow == "Speed" ? SpeedValueConverter.Instance : null,
                    });

                    _yAxis2.Visibility = Visibility.Collapsed;
                    _ySpeedAxis.Visibility = Visibility.Collapsed;

                    if (__ShowInclination)
                    {
                        _yAxis2.Minimum = __MinInclination;
                        _yAxis2.Maximum = __MaxInclination;
                        _yAxis2.Interval = 2.50;
                        _yAxis2.ValueStringFormat = "F1";
                        _yAxis2.Visibility = Visibility.Visible;

                        __GradientBrush = new LinearGradientBrush();
                        __GradientBrush.GradientStops.Add(new GradientStop(Colors.White, 0.0));
                        __GradientBrush.GradientStops.Add(new GradientStop(Colors.Purple, 1.0));
                        __GradientBrush.Freeze();

                        __PassedGradientBrush = new LinearGradientBrush();
                        __PassedGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 199, 199, 199), 0.0));
                        __PassedGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 67, 67, 67), 1.0));
                        __PassedGradientBrush.Freeze();

                        __Series.Bars.Add(new Bar
                        {
                            YAxis = _yAxis2,
                            BarFillBrush = __GradientBrush,
                            BarBorderThickness = 1.0,
                            BarBorderBrush = Brushes.Purple,
                            BarPassedFillBrush = __PassedGradientBrush,
                            GradientMax = __MaxInclination,
                            GradientMin = __MinInclination,
                            BarWidth = 0.3,
                            ValueMember = "Inclination",
                        });
                    }

                    graph.Series.Add(__Series);

                    _yAxis3.Visibility = Visibility.Collapsed;
                    if (_course.AnyPointsWithMinMaxRPM)
                    {
                        _yAxis3.Visibility = Visibility.Visible;

                        Brush __Brush = new SolidColorBrush(Color.FromArgb(145, 170, 170, 255));
                        __Brush.Freeze();

                        // The cadence band here is placed on the distance axis, like the bars of
                        // this course.
                        WideLineSeries __WideLineSeries = new WideLineSeries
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
                            Fill = __Brush,
                            StrokeThickness = 0.0
                        };


                        graph.Series.Add(__WideLineSeries);
                    }

                    // Distance markers use converted positions, and dragging is limited to the
                    // converted course length in metres.
                    if (_ShowStartTargetPositionsCopy && !_course.NoEnd)
                    {
                        startMarker.Visibility = Visibility.Visible;
                        startMarker.RelativeSeries = __Series;
                        startMarker.Position = (double)distConv.Convert(_StartPositionCopy, typeof(double), null, null);

                        targetMarker.Visibility = Visibility.Visible;
                        targetMarker.RelativeSeries = __Series;
                        targetMarker.MaxPosition = (double)DistanceConverter.Instance.Convert(_course.getLengthInMeter(), typeof(double), null, null);
                        targetMarker.Position = (double)distConv.Convert(_TargetPositionCopy, typeof(double), null, null);

                        graph.Series.Add(startMarker);
                        graph.Series.Add(targetMarker);
                    }

                    _series = __Series;

                    _rerangeAxis();
                }
                else if ((_course.CourseType == CourseTypes.ctHeightProfile) || (_course.CourseType == CourseTypes.ctHeightProfile2) || (_course.CourseType == CourseTypes.ctRouteNetwork))
                {
                    // Height profiles: a filled height line over converted distance, with optional
                    // inclination and speed lines and shaded evaluation stretches. The _yAxis
                    // takes the colours of the distance axis.
                    _yAxis.Foreground = _xAxis.Foreground;
                    _yAxis.MinorStrokesBrush = _xAxis.MinorStrokesBrush;
                    _yAxis.MainStrokesBrush = _xAxis.MainStrokesBrush;
                    _xTimeAxis.Visibility = Visibility.Collapsed;
                    _xAxis.Visibility = Visibility.Visible;
                    _yAxis3.Visibility = Visibility.Collapsed;
                    _yAxis.ValueStringFormat = "F0";
                    _yAxis.Caption = (string)(System.Windows.Application.Current.Resources["Axis_Height"]);

                    // The fill's gradient covers heights from FillGradientMin to FillGradientMax.
                    LineSeries __SeriesHillPoints = new LineSeries
                    {
                        DataMutex = _course.PointsMutex,
                        Data = _course.Points,
                        XMember = "DistanceFromStart",
                        XMemberConverter = DistanceConverter.Instance,
                        YMember = "Height",
                        XAxis = _xAxis,
                        YAxis = _yAxis,
                        Stroke = System.Windows.Media.Brushes.Black,
                        StrokeThickness = 0.0,
                        FillArea = true
                    };

                    // update first - refreshes the axis
                    _rerangeAxis();

                    // Gradient stops are set for heights between 0 and 2400.
                    LinearGradientBrush __PriLinGradBrush = new LinearGradientBrush();

                    __SeriesHillPoints.FillGradientMax = 2400.0;
                    __SeriesHillPoints.FillGradientMin = 0.0;

                    // Below sea level, the stops are shifted by the axis low. Example: with an
                    // axis minimum of −40, the span is 2440 and the first green stop sits at 40 /
                    // 2440 ≈ 0.016. This needs _rerangeAxis to have set _yAxis.Minimum already.
                    if (_course.MinHeight < 0.0)
                    {
                        double __minHeight = Math.Abs(_yAxis.Minimum);
                        double __maxHeight = 2400.0 + __minHeight;

                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Color.FromArgb(150, 0, 0, 255), 0.0));
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Colors.Green, (0.0 + __minHeight) / __maxHeight));
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Colors.Green, (750.0 + __minHeight) / __maxHeight));
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 108, 40, 43), (850.0 + __minHeight) / __maxHeight));
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 108, 40, 43), (1800.0 + __minHeight) / __maxHeight));
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Colors.White, 1.0));

                        __SeriesHillPoints.FillGradientMin = __minHeight;
                    }
                    else
                    {
                        // For non-negative heights the fractions equal heights on the 2400 scale:
                        // 0.3125 × 2400 = 750, 0.354166 × 2400 ≈ 850, 0.75 × 2400 = 1800.
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Colors.Green, 0.0));
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Colors.Green, 0.3125));
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 108, 40, 43), 0.354166));
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 108, 40, 43), 0.75));
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Colors.White, 1.0));
                    }
                    __PriLinGradBrush.Freeze();

                    __SeriesHillPoints.Fill = __PriLinGradBrush;

                    __PriLinGradBrush = new LinearGradientBrush();
                    // The passed-part brush uses lightened copies of the same stops. Unlike the
                    // fill above, it tests the axis minimum rather than the course's minimum
                    // height.
                    if (_yAxis.Minimum < 0.0)
                    {
                        double __minHeight = Math.Abs(_yAxis.Minimum);
                        double __maxHeight = 2400.0 + __minHeight;

                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Infragistics.ColorUtil.GetLightened(Color.FromArgb(150, 0, 0, 255), 0.1), 0.0));
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Infragistics.ColorUtil.GetLightened(Colors.Green, 0.1), (0.0 + __minHeight) / __maxHeight));
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Infragistics.ColorUtil.GetLightened(Colors.Green, 0.1), (750.0 + __minHeight) / __maxHeight));
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Infragistics.ColorUtil.GetLightened(Color.FromArgb(255, 108, 40, 43), 0.1), (850.0 + __minHeight) / __maxHeight));
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Infragistics.ColorUtil.GetLightened(Color.FromArgb(255, 108, 40, 43), 0.1), (1800.0 + __minHeight) / __maxHeight));
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 235, 235, 235), 1.0));

                        __SeriesHillPoints.FillGradientMin = __minHeight;
                    }
                    else
                    {
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Infragistics.ColorUtil.GetLightened(Colors.Green, 0.1), 0.0));
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Infragistics.ColorUtil.GetLightened(Colors.Green, 0.1), 0.3125));
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Infragistics.ColorUtil.GetLightened(Color.FromArgb(255, 108, 40, 43), 0.1), 0.354166));
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Infragistics.ColorUtil.GetLightened(Color.FromArgb(255, 108, 40, 43), 0.1), 0.75));
                        __PriLinGradBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 235, 235, 235), 1.0));
                    }
                    __PriLinGradBrush.Freeze();
                    __SeriesHillPoints.PassedFillBrush = __PriLinGradBrush;

                    graph.Series.Add(__SeriesHillPoints);

                    // Inclination line on the inclination axis, shown only when the flag is set;
                    // otherwise that axis is hidden.
                    if (_ShowInclinationInHeightProfileCopy)
                    {
                        LineSeries __SeriesInclinationLine = new LineSeries
                        {
                            Data = _course.Points,
                            DataMutex = _course.PointsMutex,
                            XMember = "DistanceFromStart",
                            XMemberConverter = DistanceConverter.Instance,
                            YMember = "Inclination",
                            XAxis = _xAxis,
                            YAxis = _yAxis2,
                            Stroke = System.Windows.Media.Brushes.Magenta,
                            StrokeThickness = 2.0,
                            FillArea = false
                        };

                        _yAxis2.Visibility = Visibility.Visible;

                        graph.Series.Add(__SeriesInclinationLine);
                    }
                    else
                    {
                        _yAxis2.Visibility = Visibility.Collapsed;
                    }

                    // A speed line needs both the flag and a course with HasRLV.
                    if (_ShowSpeedInHeightProfileCopy && _course.HasRLV)
                    {
                        LineSeries __SeriesSpeedLine = new LineSeries
                        {
                            Data = _course.Points,
                            DataMutex = _course.PointsMutex,
                            XMember = "DistanceFromStart",
                            XMemberConverter = DistanceConverter.Instance,
                            YMember = "Speed",
                            XAxis = _xAxis,
                            YAxis = _ySpeedAxis,
                            Stroke = System.Windows.Media.Brushes.Orange,
                            StrokeThickness = 2.0,
                            FillArea = false
                        };

                        _ySpeedAxis.Visibility = Visibility.Visible;

                        graph.Series.Add(__SeriesSpeedLine);
                    }
                    else
                    {
                        _ySpeedAxis.Visibility = Visibility.Collapsed;
                    }

                    // Evaluation strips mark stretches whose point RangeType lies above MainPhase.
                    Strips __Strips = new Strips();
                    __Strips.XAxis = _xAxis;
                    __Strips.YAxis = _yAxis;

                    // Reader lock held while walking the points by index; it is released after the
                    // loop.
                    _course.PointsMutex.AcquireReaderLock(-1);

                    StripItem curevalstrip = null;

                    // Range type of the open strip, or −1 when no strip is open.
                    int __lastrangetype = -1;
                    for (int __PointIndex = 0; __PointIndex < _course.Points.Count; __PointIndex++)
                    {
                        CoursePoint __Point = _course.Points[__PointIndex];


                        // Opens a strip at the first point above MainPhase, starting at that
                        // point's converted distance.
                        if ((__Point.RangeType > (int)Database.TrainLengthType.MainPhase) && curevalstrip == null)
                        {
                            curevalstrip = new StripItem();
                            curevalstrip.Orientation = Orientation.Vertical;
                            curevalstrip.StartPosition = (double)DistanceConverter.Instance.Convert(__Point.DistanceFromStart, typeof(double), null, null);
                            // Only HillEval and SprintEval get a fill and caption; other types
                            // above MainPhase open a strip without them.
                            switch (__Point.RangeType)
                            {
                                case (int)Database.TrainLengthType.HillEval:
                                    curevalstrip.FillBrush = new SolidColorBrush(Color.FromArgb(100, 255, 0, 0));
                                    curevalstrip.Caption = (string)(Application.Current.Resources["HillEval"]);
                                    break;
                                case (int)Database.TrainLengthType.SprintEval:
                                    curevalstrip.FillBrush = new SolidColorBrush(Color.FromArgb(100, 127, 0, 255));
                                    curevalstrip.Caption = (string)(Application.Current.Resources["SprintEval"]);
                                    break;
                            }


                            __lastrangetype = __Point.RangeType;
                        }
                        else if (curevalstrip != null)
                        {
                            // A strip closes when the range type changes or the last point is
                            // reached. A strip is only open from index 1 on, so index − 1 is
                            // always valid. Example: points 5–9 above MainPhase and point 10 back
                            // at or below it give a strip from point 5 to point 9.
                            if (__Point.RangeType != __lastrangetype || __PointIndex == (_course.Points.Count - 1))
                            {
                                // The end is the previous point's distance, so the point that ends
                                // a range is not included.
                                curevalstrip.EndPosition = (double)DistanceConverter.Instance.Convert(_course.Points[__PointIndex - 1].DistanceFromStart, typeof(double), null, null);
                                __Strips.Items.Add(curevalstrip);

                                curevalstrip = null;
                                __lastrangetype = -1;
                                // A new evaluation range that begins right after the previous one
                                // opens its own strip at once.
                                if (__Point.RangeType > (int)Database.TrainLengthType.MainPhase)
                                {
                                    curevalstrip = new StripItem();
                                    curevalstrip.Orientation = Orientation.Vertical;
                                    curevalstrip.StartPosition = (double)DistanceConverter.Instance.Convert(__Point.DistanceFromStart, typeof(double), null, null);
                                    switch (__Point.RangeType)
                                    {
                                        case (int)Database.TrainLengthType.HillEval:
                                            curevalstrip.FillBrush = new SolidColorBrush(Color.FromArgb(100, 255, 0, 0));
                                            curevalstrip.Caption = (string)(Application.Current.Resources["HillEval"]);
                                            break;
                                        case (int)Database.TrainLengthType.SprintEval:
                                            curevalstrip.FillBrush = new SolidColorBrush(Color.FromArgb(100, 127, 0, 255));
                                            curevalstrip.Caption = (string)(Application.Current.Resources["SprintEval"]);
                                            break;
                                    }

                                    __lastrangetype = __Point.RangeType;
                                }
                            }
                        }
                    }

                    _course.PointsMutex.ReleaseReaderLock();

                    // Inserted at position 0, ahead of the height series and lines in the graph's
                    // series order.
                    if (__Strips.Items.Count > 0)
                        graph.Series.Insert(0,__Strips);

                    // Shown whenever requested; unlike the other course types, NoEnd is not
                    // checked here.
                    if (_ShowStartTargetPositionsCopy)
                    {
                        startMarker.Visibility = Visibility.Visible;
                        startMarker.RelativeSeries = __SeriesHillPoints;
                        startMarker.Position = (double)distConv.Convert(_StartPositionCopy, typeof(double), null, null);

                        targetMarker.Visibility = Visibility.Visible;
                        targetMarker.RelativeSeries = __SeriesHillPoints;
                        targetMarker.MaxPosition = (double)DistanceConverter.Instance.Convert(_course.getLengthInMeter(), typeof(double), null, null);
                        targetMarker.Position = (double)distConv.Convert(_TargetPositionCopy, typeof(double), null, null);

                        graph.Series.Add(startMarker);
                        graph.Series.Add(targetMarker);
                    }


                    _series = __SeriesHillPoints;
                }

                #endregion
            }

            // Runs for every course, whether rebuilt or unchanged, so the markers are rebuilt
            // against the current series and axis.
            _removePositionOverlay();
            if (_ShowPositionsCopy)
                _addPositionOverlay();

            // Redraws once after all series and axes are in place.
            graph.DoRefresh();
        }

        /// <summary>
        /// Entry point for redrawing that returns silently after Dispose.
        /// </summary>
        public void updateChart()
        {
            if (graph == null)
                return;

            _updateChart();
        }

        /// <summary>
        /// Changing the zoom level re-ranges right away; the series are not rebuilt.
        /// </summary>
        public int ViewScale
        {
            get
            {
                return _ViewScaleCopy;
            }
            set
            {
                _ViewScaleCopy = value;
                rerangeAxis();
            }
        }

        /// <summary>
        /// The next _rerangeAxis reads this flag for the inclination axis range. The inclination
        /// line itself is only added or removed when a different course is drawn.
        /// </summary>
        public bool ShowInclinationInHeightProfile
        {
            get
            {
                return _ShowInclinationInHeightProfileCopy;
            }
            set
            {
                _ShowInclinationInHeightProfileCopy = value;
            }
        }

        /// <summary>
        /// Works like ShowInclinationInHeightProfile: the speed axis range follows on the next
        /// re-range, while the speed line needs a new course and one with HasRLV.
        /// </summary>
        public bool ShowSpeedInHeightProfile
        {
            get
            {
                return _ShowSpeedInHeightProfileCopy;
            }
            set
            {
                _ShowSpeedInHeightProfileCopy = value;
            }
        }

        private bool _ShowSpeedInHeightProfileCopy = false;
        /// <summary>
        /// Read only when a course's series are built, so a change shows up with the next course.
        /// </summary>
        private bool _ShowStartTargetPositionsCopy = false;

        /// <summary>
        /// Applies the brush to grid and main strokes of all axes, to the main-interval strokes of
        /// both x axes and, if the graph still exists, to its base line.
        /// </summary>
        public Brush LineBrush
        {
            get
            {
                return _LineBrushCopy;
            }
            set
            {
                _LineBrushCopy = value;

                Brush __Brush = _LineBrushCopy;

                _xAxis.GridBrush = __Brush;
                _xAxis.MainStrokesBrush = __Brush;
                _xAxis.MainIntervalBrush = __Brush;
                _xTimeAxis.GridBrush = __Brush;
                _xTimeAxis.MainStrokesBrush = __Brush;
                _xTimeAxis.MainIntervalBrush = __Brush;
                _yAxis.GridBrush = __Brush;
                _yAxis.MainStrokesBrush = __Brush;
                _yAxis2.GridBrush = __Brush;
                _yAxis3.GridBrush = __Brush;
                _ySpeedAxis.GridBrush = __Brush;

                if (graph != null)
                    graph.BaseLineBrush = __Brush;
            }
        }

        /// <summary>
        /// Only the two x axes and the main value axis take the minor brush; the three extra value
        /// axes keep their own colours.
        /// </summary>
        public Brush MinorLineBrush
        {
            get
            {
                return _MinorLineBrushCopy;
            }
            set
            {
                _MinorLineBrushCopy = value;
                
                Brush __Brush = _MinorLineBrushCopy;

                _xAxis.MinorStrokesBrush = __Brush;
                _xTimeAxis.MinorStrokesBrush = __Brush;
                _yAxis.MinorStrokesBrush = __Brush;
            }
        }

        /// <summary>
        /// Updates the text of the two x axes, the main value axis and all four start/target
        /// markers. The three extra value axes keep their resource brushes.
        /// </summary>
        public Brush TextBrush
        {
            get
            {
                return _TextBrushCopy;
            }
            set
            {
                _TextBrushCopy = value;

                Brush __Brush = _TextBrushCopy;

                _xAxis.Foreground = __Brush;
                _xTimeAxis.Foreground = __Brush;
                _yAxis.Foreground = __Brush;

                targetMarker.Foreground = __Brush;
                startMarker.Foreground = __Brush;

                startMarkerProgram.Foreground = __Brush;
                targetMarkerProgram.Foreground = __Brush;
            }
        }

        /// <summary>
        /// Stored only; the markers appear or disappear the next time a different course is drawn.
        /// </summary>
        public bool ShowStartTargetPositions
        {
            get
            {
                return _ShowStartTargetPositionsCopy;
            }
            set
            {
                _ShowStartTargetPositionsCopy = value;
            }
        }
    }
}
