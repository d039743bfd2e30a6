/*
 * Draws a training course as a WPF chart and keeps it in step with the course data and the live
 * positions of users. Setting Course, a PointsChanged event from that course, or a CurrentCourse
 * change while bound to training all run updateChart. updateChart clears the chart, builds series,
 * axes and start/target markers for the course type, sizes the visible window through rerangeAxis,
 * then places one marker per user position through addPositionOverlay. The start and target
 * markers are two-way bound to StartPosition and TargetPosition, whose callbacks round the value,
 * recompute the height sums and report the matching geographic point. Nothing is built before the
 * control has loaded, because updateChart and addPositionOverlay return early until then.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Data;
using System.Timers;
using System.Collections.Generic;

using PELLERIX.Chart;
using WMGeo;
using GARVATRO.CourseManager;
using CourseTypes = GARVATRO.Database.Common.CourseType;
using ColorUtil = Infragistics.ColorUtil;

namespace GARVATRO {
    public partial class CourseGraph : UserControl {
        /// <summary>
        /// distance is the already rounded StartPosition or TargetPosition value; point is the
        /// geographic position that getPointFromDistance produced for it after UTM conversion.
        /// </summary>
        public delegate void PositionChangedHandler(double distance, WMGeo.Point2D point);
        /// <summary>
        /// Raised only for courses that are not time-based, and only when getPointFromDistance
        /// finds a segment covering the position, so a position past the course end raises nothing.
        /// </summary>
        public event PositionChangedHandler StartPositionChanged;
        public event PositionChangedHandler TargetPositionChanged;

        /// <summary>
        /// The change callback snaps the new value and writes it back into the same property. That
        /// write re-enters this callback once with the snapped value, and snapping it again gives
        /// the same number, so setting the unchanged value stops the nesting there.
        /// </summary>
        public static readonly DependencyProperty StartPositionProperty =
            DependencyProperty.Register("StartPosition", typeof(double), typeof(CourseGraph),
                new PropertyMetadata(0.0, (o, e) => {
                    var graph = o as CourseGraph;
                    // Time-based courses snap to whole units, e.g. 12.6 becomes 13.
                    // UpdateCourseSums does nothing for them, so the height sums keep their
                    // previous values.
                    if (graph.Course != null && graph.Course.IsTimeBased) {
                        graph.StartPosition = Math.Round(graph.StartPosition);
                        graph.UpdateCourseSums();
                    }
                    else {
                        // Distance courses snap to a multiple of 10, e.g. 1234 gives
                        // Math.Round(123.4) * 10 = 1230. Math.Round uses banker's rounding, so
                        // 1225 gives 122 * 10 = 1220, while 1235 gives 1240.
                        graph.StartPosition = Math.Round(graph.StartPosition / 10) * 10;
                        graph.UpdateCourseSums();

                        if (graph.StartPositionChanged != null) {
                            WMGeo.Point2D point2d;
                            // StartPosition is in the same unit as the course points'
                            // DistanceFromStart. getPointFromDistance compares against that value
                            // divided by 1000, so the position is divided here too: 1230 becomes
                            // 1.23.
                            var result = graph.getPointFromDistance(graph.StartPosition / 1000);
                            if (result != null) {
                                point2d = result.Value;
                                graph.StartPositionChanged(graph.StartPosition, point2d);
                            }
                        }
                    }
                }));

        /// <summary>
        /// Mirrors StartPositionProperty for the target marker: the same snapping, the same
        /// re-entry through the write-back, and the same recomputation of the height sums.
        /// </summary>
        public static readonly DependencyProperty TargetPositionProperty =
            DependencyProperty.Register("TargetPosition", typeof(double), typeof(CourseGraph),
                new PropertyMetadata(0.0, (o, e) => {
                    var graph = o as CourseGraph;
                    if (graph.Course != null && graph.Course.IsTimeBased) {
                        graph.TargetPosition = Math.Round(graph.TargetPosition);
                        graph.UpdateCourseSums();
                    }
                    else {
                        // The same 10-step snapping as the start position, so both ends of the
                        // range that UpdateCourseSums evaluates lie on the same grid.
                        graph.TargetPosition = Math.Round(graph.TargetPosition / 10) * 10;
                        graph.UpdateCourseSums();
                        if (graph.TargetPositionChanged != null) {
                            WMGeo.Point2D point2d;
                            // Divided by 1000 for the same reason as the start position; when no
                            // point is found, TargetPositionChanged is skipped.
                            var result = graph.getPointFromDistance(graph.TargetPosition / 1000);
                            if (result != null) {
                                point2d = result.Value;
                                graph.TargetPositionChanged(graph.TargetPosition, point2d);
                            }
                        }
                    }
                }));

        /// <summary>
        /// The axis fields are set up by their initializers before this body runs, so the resource
        /// references and bindings below can use them. The chart itself is only built later, from
        /// the Loaded handler.
        /// </summary>
        public CourseGraph() {
            InitializeComponent();

            // Merging the application resources lets the this.Resources["GARVATROModelInstance"] lookup
            // in addPositionOverlay find the application's entries.
            this.Resources.MergedDictionaries.Add(Application.Current.Resources);

            //Create Graph
            chart = new Graph();
            // White base lines are the starting look; a LineBrush change later replaces
            // BaseLineBrush through LineBrushChanged.
            chart.BaseLines = true;
            chart.BaseLineBrush = Brushes.White;
            layoutRoot.Children.Add(chart);
            // SetResourceReference looks the brushes up dynamically, so a theme that swaps these
            // resource keys recolours the axis labels. Assigning TextBrush later replaces the
            // reference on the three axes that TextBrushChanged touches.
            _xAxis.SetResourceReference(Control.ForegroundProperty, "LightTextBrush");
            _xTimeAxis.SetResourceReference(Control.ForegroundProperty, "LightTextBrush");
            _yAxis.SetResourceReference(Control.ForegroundProperty, "LightTextBrush");
            _yAxis2.SetResourceReference(Control.ForegroundProperty, "GradeAxisBrush");
            _yAxis3.SetResourceReference(Control.ForegroundProperty, "RPMAxisBrush");
            _ySpeedAxis.SetResourceReference(Control.ForegroundProperty, "SpeedAxisBrush");

            // Registered before the markers are built, but it only runs once WPF loads the
            // control. updateChart needs IsLoaded, so the first real chart build happens in that
            // handler.
            this.Loaded += CourseGraph_Loaded;

            // Created with EditMode true, which can differ from EditStartTargetPositions: the
            // property's callback runs only on a change, so CourseGraph_Loaded copies the property
            // onto all four markers. MinPosition 0 stops the start line from being dragged before
            // the course begins.
            startMarker = new PositionMarker() {
                EditMode = true,
                XAxis = _xAxis,
                LineThickness = 3,
                LineBrush = Brushes.Red,
                Orientation = Orientation.Vertical,
                Visibility = Visibility.Collapsed,
                Caption = (string)Application.Current.Resources["Label_Start"],
                MinPosition = 0,
                XOffset = 2
            };
            // Two-way binding: dragging the marker writes the value back through DistanceConverter
            // into StartPosition, which then snaps it and may move the marker again to the snapped
            // position.
            startMarker.SetBinding(PositionMarker.PositionProperty, new Binding() {
                Path = new PropertyPath("StartPosition"), Source = this,
                Mode = BindingMode.TwoWay, Converter = DistanceConverter.Instance
            });

            targetMarker = new PositionMarker() {
                EditMode = true,
                XAxis = _xAxis,
                LineThickness = 3,
                LineBrush = Brushes.Red,
                Orientation = Orientation.Vertical,
                Visibility = Visibility.Collapsed,
                Caption = (string)Application.Current.Resources["Label_Target"]

            };
            // Same two-way binding for the target marker. Its MaxPosition is set by updateChart
            // once the course length is known.
            targetMarker.SetBinding(PositionMarker.PositionProperty, new Binding() {
                Path = new PropertyPath("TargetPosition"),
                Source = this,
                Mode = BindingMode.TwoWay,
                Converter = DistanceConverter.Instance
            });
            // The two bindings below tie each marker's limit to the other's position, so the start
            // line cannot pass the target line and the target cannot pass the start.
            startMarker.SetBinding(PositionMarker.MaxPositionProperty, new Binding() {
                Path = new PropertyPath("Position"),
                Source = targetMarker
            });
            targetMarker.SetBinding(PositionMarker.MinPositionProperty, new Binding() {
                Path = new PropertyPath("Position"),
                Source = startMarker
            });


            // Second marker pair for courses plotted on the time axis. It binds without a
            // converter because the time axis shows the stored values directly.
            startMarkerProgram = new PositionMarker() {
                EditMode = true,
                XAxis = _xTimeAxis,
                LineThickness = 3,
                LineBrush = Brushes.Red,
                Orientation = Orientation.Vertical,
                Visibility = Visibility.Collapsed,
                Caption = (string)Application.Current.Resources["Label_Start"],
                MinPosition = 0,
                XOffset = 2
            };
            // Shares StartPosition with startMarker, so only one marker pair is added to the chart
            // at a time, chosen by updateChart from the course type.
            startMarkerProgram.SetBinding(PositionMarker.PositionProperty, new Binding() {
                Path = new PropertyPath("StartPosition"),
                Source = this,
                Mode = BindingMode.TwoWay
            });

            targetMarkerProgram = new PositionMarker() {
                EditMode = true,
                XAxis = _xTimeAxis,
                LineThickness = 3,
                LineBrush = Brushes.Red,
                Orientation = Orientation.Vertical,
                Visibility = Visibility.Collapsed,
                Caption = (string)Application.Current.Resources["Label_Target"]

            };
            targetMarkerProgram.SetBinding(PositionMarker.PositionProperty, new Binding() {
                Path = new PropertyPath("TargetPosition"),
                Source = this,
                Mode = BindingMode.TwoWay
            });
            // The same mutual limits as the distance pair, so the program markers cannot cross
            // either.
            startMarkerProgram.SetBinding(PositionMarker.MaxPositionProperty, new Binding() {
                Path = new PropertyPath("Position"),
                Source = targetMarkerProgram
            });
            targetMarkerProgram.SetBinding(PositionMarker.MinPositionProperty, new Binding() {
                Path = new PropertyPath("Position"),
                Source = startMarkerProgram
            });


            // Must follow the axis setup above; the font-size bindings point at the model
            // singleton, which has to exist before the control is constructed.
            overrideAxisStyle();
        }

        /// <summary>
        /// Main data series of the current chart. updateChart sets it, addPositionOverlay uses it
        /// as RelativeSeries for every user marker and binds its progress position.
        /// </summary>
        private PELLERIX.Chart.Series _series = null;
        private PositionMarker startMarker;
        private PositionMarker targetMarker;
        private PositionMarker startMarkerProgram;
        private PositionMarker targetMarkerProgram;
        private Graph chart;
        /// <summary>
        /// Course captured by the last updateChart run; rerangeAxis and the instance
        /// getPointFromDistance read this rather than the Course property, so both return early or
        /// yield null until a chart has been built.
        /// </summary>
        Course _course = null;

        /// <summary>
        /// Unit is the course points' DistanceFromStart unit for distance courses; for time-based
        /// courses the program markers on the time axis write the value directly.
        /// </summary>
        public double StartPosition {
            get { return (double)GetValue(StartPositionProperty); }
            set { SetValue(StartPositionProperty, value); }
        }

        public double TargetPosition {
            get { return (double)GetValue(TargetPositionProperty); }
            set { SetValue(TargetPositionProperty, value); }
        }

        /// <summary>
        /// HeightUp, HeightDown, MinPitch, MaxPitch and HeightDiff have no change callback; only
        /// UpdateCourseSums writes them, and they keep their old values whenever a time-based
        /// course or no course is set.
        /// </summary>
        public double HeightUp {
            get { return (double)GetValue(HeightUpProperty); }
            set { SetValue(HeightUpProperty, value); }
        }
        public static readonly DependencyProperty HeightUpProperty =
            DependencyProperty.Register("HeightUp", typeof(double), typeof(CourseGraph),
                new PropertyMetadata(0.0));

        public double HeightDown {
            get { return (double)GetValue(HeightDownProperty); }
            set { SetValue(HeightDownProperty, value); }
        }
        public static readonly DependencyProperty HeightDownProperty =
            DependencyProperty.Register("HeightDown", typeof(double), typeof(CourseGraph),
                new PropertyMetadata(0.0));

        public double MinPitch {
            get { return (double)GetValue(MinPitchProperty); }
            set { SetValue(MinPitchProperty, value); }
        }
        public static readonly DependencyProperty MinPitchProperty =
            DependencyProperty.Register("MinPitch", typeof(double), typeof(CourseGraph),
                new PropertyMetadata(0.0));

        public double MaxPitch {
            get { return (double)GetValue(MaxPitchProperty); }
            set { SetValue(MaxPitchProperty, value); }
        }
        public static readonly DependencyProperty MaxPitchProperty =
            DependencyProperty.Register("MaxPitch", typeof(double), typeof(CourseGraph),
                new PropertyMetadata(0.0));

        public double HeightDiff {
            get { return (double)GetValue(HeightDiffProperty); }
            set { SetValue(HeightDiffProperty, value); }
        }
        public static readonly DependencyProperty HeightDiffProperty =
            DependencyProperty.Register("HeightDiff", typeof(double), typeof(CourseGraph),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Called from the Course callback and after every start or target change. It asks the
        /// course for the sums between the two current positions and copies the five results into
        /// the dependency properties so bound views update.
        /// </summary>
        public void UpdateCourseSums() {
            if (Course != null && !Course.IsTimeBased) {
                double heightUp = 0, heightDown = 0, minPitch = 0, maxPitch = 0, heightDiff = 0;
                // StartPosition and TargetPosition are passed as stored, already snapped to
                // multiples of 10 by their callbacks.
                Course.getHeightSumValues(StartPosition, TargetPosition, out heightUp, out heightDown, out minPitch, out maxPitch, out heightDiff);
                HeightUp = heightUp;
                HeightDown = heightDown;
                MinPitch = minPitch;
                MaxPitch = maxPitch;
                HeightDiff = heightDiff;
            }
        }

        /// <summary>
        /// Markers currently placed for user positions. removePositionOverlay clears the list, and
        /// DataModel_PropertyChanged compares its count with the model's user positions to decide
        /// on a rebuild.
        /// </summary>
        private List<PositionMarker> _PositionOverlays = new List<PositionMarker>();
        /// <summary>
        /// Turning on builds the overlay only when none exists yet; addPositionOverlay still
        /// returns early before loading or without a course, in which case updateChart adds it
        /// later. Turning off removes all markers.
        /// </summary>
        public static readonly DependencyProperty ShowPositionsProperty =
            DependencyProperty.Register("ShowPositions", typeof(bool), typeof(CourseGraph),
                new PropertyMetadata(false, (o, e) => {
                    var graph = o as CourseGraph;
                    if ((bool)e.NewValue) {
                        if (graph._PositionOverlays.Count == 0)
                            graph.addPositionOverlay();
                    }
                    else if (!(bool)e.NewValue)
                        graph.removePositionOverlay();
                }));
        public bool ShowPositions {
            get {
                return (bool)GetValue(ShowPositionsProperty);
            }
            set {
                SetValue(ShowPositionsProperty, value);
            }
        }
        /// <summary>
        /// While true, this graph's handlers are subscribed to the singleton's TrainingController
        /// and DataModel, so those objects hold a reference to the graph until the property is set
        /// back to false.
        /// </summary>
        public static readonly DependencyProperty BindToTrainingProperty =
            DependencyProperty.Register("BindToTraining", typeof(bool), typeof(CourseGraph),
                new PropertyMetadata(false, (o, e) => {
                    var graph = o as CourseGraph;
                    if ((bool)e.NewValue) {
                        GARVATROModel.Instance.TrainingController.PropertyChanged += graph.TrainingController_PropertyChanged;
                        GARVATROModel.Instance.DataModel.PropertyChanged += graph.DataModel_PropertyChanged;
                    }
                    else if (!(bool)e.NewValue) {
                        GARVATROModel.Instance.TrainingController.PropertyChanged -= graph.TrainingController_PropertyChanged;
                        GARVATROModel.Instance.DataModel.PropertyChanged -= graph.DataModel_PropertyChanged;
                    }
                }));
        public bool BindToTraining {
            get { return (bool)GetValue(BindToTrainingProperty); }
            set {
                SetValue(BindToTrainingProperty, value);
            }
        }
        /// <summary>
        /// Has no callback; updateChart reads it when building markers, so a change shows only at
        /// the next rebuild.
        /// </summary>
        public static readonly DependencyProperty ShowStartTargetPositionsProperty =
            DependencyProperty.Register("ShowStartTargetPositions", typeof(bool), typeof(CourseGraph),
                new PropertyMetadata(false));
        public bool ShowStartTargetPositions {
            get { return (bool)GetValue(ShowStartTargetPositionsProperty); }
            set { SetValue(ShowStartTargetPositionsProperty, value); }
        }

        /// <summary>
        /// Pushes the flag into all four start/target markers at once, whether or not they are on
        /// the chart at the moment.
        /// </summary>
        public static readonly DependencyProperty EditStartTargetPositionsProperty =
            DependencyProperty.Register("EditStartTargetPositions", typeof(bool), typeof(CourseGraph),
                new PropertyMetadata(false, (o, e) => {
                    (o as CourseGraph).startMarker.EditMode = (bool)e.NewValue;
                    (o as CourseGraph).targetMarker.EditMode = (bool)e.NewValue;
                    (o as CourseGraph).startMarkerProgram.EditMode = (bool)e.NewValue;
                    (o as CourseGraph).targetMarkerProgram.EditMode = (bool)e.NewValue;
                }));
        public bool EditStartTargetPositions {
            get { return (bool)GetValue(EditStartTargetPositionsProperty); }
            set { SetValue(EditStartTargetPositionsProperty, value); }
        }

        /// <summary>
        /// point is the geographic position derived from the chart's x value, not the screen
        /// position of the mouse.
        /// </summary>
        public delegate void MousePositionEventHandler(object sender, WMGeo.Point2D point);
        public event MousePositionEventHandler ChartMousePosition;

        /// <summary>
        /// Default 8 is the whole-course view in both switch statements of rerangeAxis; smaller
        /// values select narrower windows around the tracked positions. Every change re-ranges the
        /// axes at once.
        /// </summary>
        public static readonly DependencyProperty ViewScaleProperty =
            DependencyProperty.Register("ViewScale", typeof(int), typeof(CourseGraph),
                new PropertyMetadata(8, (o, e) => {
                    (o as CourseGraph).rerangeAxis();
                }));



        public int ViewScale {
            get { return (int)GetValue(ViewScaleProperty); }
            set {
                SetValue(ViewScaleProperty, value);
            }
        }
        /// <summary>
        /// Read by updateChart, which adds or omits the inclination line, and by rerangeAxis, which
        /// then ranges _yAxis2; there is no callback, so a change needs a rebuild to show.
        /// </summary>
        public static readonly DependencyProperty ShowInclinationInHeightProfileProperty =
            DependencyProperty.Register("ShowInclinationInHeightProfile", typeof(bool), typeof(CourseGraph),
                new PropertyMetadata(true));
        public bool ShowInclinationInHeightProfile {
            get { return (bool)GetValue(ShowInclinationInHeightProfileProperty); }
            set { SetValue(ShowInclinationInHeightProfileProperty, value); }
        }

        /// <summary>
        /// Only has an effect for height-profile courses whose HasRLV is true; then updateChart
        /// plots speed on _ySpeedAxis and rerangeAxis ranges it.
        /// </summary>
        public static readonly DependencyProperty ShowSpeedInHeightProfileProperty =
            DependencyProperty.Register("ShowSpeedInHeightProfile", typeof(bool), typeof(CourseGraph),
                new PropertyMetadata(false));
        public bool ShowSpeedInHeightProfile {
            get { return (bool)GetValue(ShowSpeedInHeightProfileProperty); }
            set { SetValue(ShowSpeedInHeightProfileProperty, value); }
        }

        public static readonly DependencyProperty LineBrushProperty =
            DependencyProperty.Register("LineBrush", typeof(Brush), typeof(CourseGraph),
                new PropertyMetadata(Brushes.White, LineBrushChanged));
        public Brush LineBrush {
            get { return (Brush)GetValue(LineBrushProperty); }
            set {
                SetValue(LineBrushProperty, value);
            }
        }
        /// <summary>
        /// Applies the brush to the grid of all six axes, to the main strokes of the three primary
        /// axes, and to the chart's base line. The three secondary axes keep their own coloured
        /// main strokes.
        /// </summary>
        private static void LineBrushChanged(object sender, DependencyPropertyChangedEventArgs e) {
            var cg = sender as CourseGraph;
            cg._xAxis.GridBrush = (Brush)e.NewValue;
            cg._xAxis.MainStrokesBrush = (Brush)e.NewValue;

            cg._xTimeAxis.GridBrush = (Brush)e.NewValue;
            cg._xTimeAxis.MainStrokesBrush = (Brush)e.NewValue;

            cg._yAxis.GridBrush = (Brush)e.NewValue;
            cg._yAxis.MainStrokesBrush = (Brush)e.NewValue;

            cg._yAxis2.GridBrush = (Brush)e.NewValue;
            cg._yAxis3.GridBrush = (Brush)e.NewValue;
            cg._ySpeedAxis.GridBrush = (Brush)e.NewValue;

            if (cg.chart != null)
                cg.chart.BaseLineBrush = (Brush)e.NewValue;
        }

        /// <summary>
        /// Default light gray matches the minor strokes that the axis initializers set, so the
        /// callback only matters once a different brush is assigned.
        /// </summary>
        public static readonly DependencyProperty MinorLineBrushProperty =
            DependencyProperty.Register("MinorLineBrush", typeof(Brush), typeof(CourseGraph),
                new PropertyMetadata(Brushes.LightGray, MinorLineBrushChanged));
        public Brush MinorLineBrush {
            get { return (Brush)GetValue(MinorLineBrushProperty); }
            set {
                SetValue(MinorLineBrushProperty, value);
            }
        }
        /// <summary>
        /// Only the two x axes and the main y axis take the minor brush; the secondary axes keep
        /// their fixed colours.
        /// </summary>
        private static void MinorLineBrushChanged(object sender, DependencyPropertyChangedEventArgs e) {
            var cg = sender as CourseGraph;
            cg._xAxis.MinorStrokesBrush = (Brush)e.NewValue;
            cg._xTimeAxis.MinorStrokesBrush = (Brush)e.NewValue;
            cg._yAxis.MinorStrokesBrush = (Brush)e.NewValue;
        }

        public static readonly DependencyProperty TextBrushProperty =
            DependencyProperty.Register("TextBrush", typeof(Brush), typeof(CourseGraph),
                new PropertyMetadata(Brushes.White, TextBrushChanged));
        public Brush TextBrush {
            get { return (Brush)GetValue(TextBrushProperty); }
            set {
                SetValue(TextBrushProperty, value);
            }
        }
        /// <summary>
        /// Sets Foreground locally, which overrides the resource references set in the constructor
        /// for these three axes.
        /// </summary>
        private static void TextBrushChanged(object sender, DependencyPropertyChangedEventArgs e) {
            var cg = sender as CourseGraph;
            cg._xAxis.Foreground = (Brush)e.NewValue;
            cg._xTimeAxis.Foreground = (Brush)e.NewValue;
            cg._yAxis.Foreground = (Brush)e.NewValue;
        }
        /// <summary>
        /// Distance axis, hidden until a distance or height course is shown. One-decimal labels and
        /// main interval 1 with four minor lines; updateChart and rerangeAxis later replace the
        /// interval and range.
        /// </summary>
        private Axis _xAxis = new Axis() {
            Orientation = Axis.OrientationEnum.Horizontal,
            Minimum = 0,
            ValueStringFormat = "F1",
            ShowGrid = true,
            GridBrush = Brushes.LightGray,
            GridThickness = 1,
            ShowMainInterval = true,
            MainInterval = 1,
            ShowMinorLines = true,
            MinorLineCount = 4,
            MainStrokesBrush = Brushes.White,
            MinorStrokesBrush = Brushes.LightGray,
            Visibility = System.Windows.Visibility.Hidden
        };

        /// <summary>
        /// Time axis for program courses. Main interval 60, later replaced by the xStep values (60
        /// to 1800) chosen in rerangeAxis.
        /// </summary>
        private Axis _xTimeAxis = new TimeAxis() {
            Orientation = Axis.OrientationEnum.Horizontal,
            Minimum = 0,
            ShowGrid = true,
            ShowMainInterval = true,
            MainInterval = 60,
            GridBrush = Brushes.LightGray,
            GridThickness = 1,
            ShowMinorLines = true,
            MinorLineCount = 4,
            MainStrokesBrush = Brushes.White,
            MinorStrokesBrush = Brushes.LightGray
        };

        /// <summary>
        /// Main value axis. updateChart and rerangeAxis set its caption, colours and range per
        /// course type, e.g. power, speed, pulse, brake level or height.
        /// </summary>
        private Axis _yAxis = new Axis() {
            Orientation = Axis.OrientationEnum.Vertical,
            Minimum = 0,
            ShowGrid = false,
            GridBrush = Brushes.White,
            GridThickness = 1,
            ShowMinorLines = true,
            MinorLineCount = 4,
            MainStrokesBrush = Brushes.White,
            MinorStrokesBrush = Brushes.LightGray
        };

        /// <summary>
        /// Secondary axis on the Vertical2 side, used for the grade line of height profiles and for
        /// the inclination bars of devices with inclination.
        /// </summary>
        private Axis _yAxis2 = new Axis() {
            Orientation = Axis.OrientationEnum.Vertical2,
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

        /// <summary>
        /// Fixed 0 to 200 with interval 50 and never re-ranged; it is shown only when the course
        /// has min/max RPM points, for the WideLineSeries.
        /// </summary>
        private Axis _yAxis3 = new Axis() {
            Orientation = Axis.OrientationEnum.Vertical2,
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

        /// <summary>
        /// Secondary axis for speed in height profiles. It starts at 0 to 100 and rerangeAxis
        /// replaces the range when ShowSpeedInHeightProfile is set.
        /// </summary>
        private Axis _ySpeedAxis = new Axis() {
            Orientation = Axis.OrientationEnum.Vertical2,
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


        /// <summary>
        /// Rebuilds one marker per user position. Every precondition below must hold, otherwise
        /// nothing is drawn and updateChart or a later position change has to try again.
        /// </summary>
        private void addPositionOverlay() {
            if (!this.IsLoaded ||
                _xAxis == null ||
                Course == null || chart == null)
                return;

            // Clears old markers first, so calling this repeatedly never stacks duplicates on the
            // chart.
            removePositionOverlay();
            // Timeout -1 waits without limit for the reader lock on the shared user positions; the
            // finally block releases it even when creating a marker throws.
            GARVATROModel.Instance.DataModel.UserPositionsMutex.AcquireReaderLock(-1);
            try {
                foreach (var position in GARVATROModel.Instance.DataModel.UserPositions) {
                    PositionMarker p = new PositionMarker();
                    // Distance-based course types put markers on the distance axis bound to
                    // DistanceConverted, so they line up with series that convert
                    // DistanceFromStart through DistanceConverter.
                    if (Course.CourseType == CourseTypes.ctHeightProfile ||
                        Course.CourseType == CourseTypes.ctSpeedDistance ||
                        Course.CourseType == CourseTypes.ctPowerDistance ||
                        Course.CourseType == CourseTypes.ctHeightProfile2 ||
                        Course.CourseType == CourseTypes.ctRouteNetwork) {
                        p.XAxis = _xAxis;
                        p.SetBinding(PositionMarker.PositionProperty, new Binding() {
                            Path = new PropertyPath("DistanceConverted"),
                            Source = position
                        });
                    }
                    else {
                        // All other types plot against the time axis, which takes the raw Distance
                        // value.
                        p.XAxis = _xTimeAxis;
                        p.SetBinding(PositionMarker.PositionProperty, new Binding() {
                            Path = new PropertyPath("Distance"),
                            Source = position
                        });
                    }
                    // _series must already be the current main series, which is why updateChart
                    // adds the overlay only after its branch has set it.
                    p.RelativeSeries = _series;
                    p.LineThickness = 2;
                    // Markers do not refresh the chart themselves; rerangeAxis checks
                    // PositionHasChanged and refreshes once for all of them.
                    p.RefreshOnPositionChanged = false;
                    p.LineBrush = Brushes.Red;
                    p.Orientation = Orientation.Vertical;
                    p.TextBrush = TextBrush;
                    if (position.MarkAsOwnUser)
                        p.FontWeight = FontWeights.Bold;

                    p.SetBinding(PositionMarker.CaptionProperty, new Binding() {
                        Path = new PropertyPath("Username"),
                        Source = position
                    });
                    // The marker shows UserIndex + 1, so the first user shows 1. The own-user
                    // highlight is passed unless studio mode is on without online mode; the
                    // expression reduces to not studio mode, or online mode.
                    p.MarkerBitmap = Controls.PositionMarkerRenderer.RenderMarkerBitmapSource(position.UserIndex + 1, 24, 24, null, true,
                        !GARVATROModel.Instance.DataModel.StudioModus || (GARVATROModel.Instance.DataModel.StudioModus && GARVATROModel.Instance.DataModel.OnlineModus) ?
                        position.MarkAsOwnUser : false, position.TeamID, position.DeviceType);
                    _PositionOverlays.Add(p);
                    if (chart != null)
                        chart.Series.Add(p);
                }
                // Only outside studio mode does the main series show progress. A bar series
                // follows the single user's distance, looked up through the resource key that the
                // constructor's merged dictionaries make reachable.
                if (!GARVATROModel.Instance.DataModel.StudioModus) {
                    if (this._series is MultiBarSeries) {
                        (this._series as MultiBarSeries).SetBinding(MultiBarSeries.ProgressPositionProperty, new Binding() {
                            Path = new PropertyPath("DataModel.SingleUserPosition.Distance"),
                            Source = this.Resources["GARVATROModelInstance"]
                        });
                    }
                    else if (this._series is LineSeries) {
                        (this._series as LineSeries).RefreshOnPositionChanged = false;
                        // Online, the line series follows the first position marked as the own
                        // user; if none is marked, no progress binding is set here.
                        if (GARVATROModel.Instance.DataModel.OnlineModus) {
                            foreach (var position in GARVATROModel.Instance.DataModel.UserPositions) {
                                if (position.MarkAsOwnUser) {
                                    (this._series as LineSeries).SetBinding(LineSeries.ProgressPositionProperty, new Binding() {
                                        Path = new PropertyPath("Distance"),
                                        Source = position
                                    });
                                    break;
                                }
                            }
                        }
                        else {
                            (this._series as LineSeries).SetBinding(LineSeries.ProgressPositionProperty, new Binding() {
                                Path = new PropertyPath("DataModel.SingleUserPosition.Distance"),
                                Source = this.Resources["GARVATROModelInstance"]
                            });
                        }
                    }
                }
            }
            finally {
                GARVATROModel.Instance.DataModel.UserPositionsMutex.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Calls Remove on each marker before detaching it from the chart, then empties the list.
        /// With no chart nothing happens and the list is left as it is.
        /// </summary>
        private void removePositionOverlay() {
            if (chart == null)
                return;
            foreach (var position in _PositionOverlays) {
                position.Remove();
                chart.Series.Remove(position);
            }
            _PositionOverlays.Clear();
        }

        /// <summary>
        /// Sets the x window and y ranges of the axes for the current course and ViewScale, and
        /// refreshes the chart only when an axis or a marker position changed. It returns early
        /// while the control is hidden or the course has no points on track 0.
        /// </summary>
        private void rerangeAxis() {
            if (!this.IsVisible)
                return;
            if (_course == null ||
                _course.getNumberOfPoints(0) == 0
                || chart == null)
                return;
            bool _update = false;
            double min = double.MaxValue;
            double max = double.MinValue;

            // min and max collect the positions the window must show. If no position contributes,
            // they keep double.MaxValue and double.MinValue.
            GARVATROModel.Instance.DataModel.UserPositionsMutex.AcquireReaderLock(-1);
            try {
                // With positions shown, offline every position counts; online only positions
                // marked as the own user count.
                if (ShowPositions) {
                    foreach (var position in GARVATROModel.Instance.DataModel.UserPositions) {
                        if (!GARVATROModel.Instance.DataModel.OnlineModus || position.MarkAsOwnUser) {
                            if (position.Distance < min)
                                min = position.Distance;
                            if (position.Distance > max)
                                max = position.Distance;
                        }
                    }
                }
                // Online outside studio mode the window follows the own user alone: the last
                // marked position found overwrites min and max, so the window centres on that
                // single point.
                if (GARVATROModel.Instance.DataModel.OnlineModus && !GARVATROModel.Instance.DataModel.StudioModus) {
                    foreach (var position in GARVATROModel.Instance.DataModel.UserPositions) {
                        if (position.MarkAsOwnUser) {
                            min = position.Distance;
                            max = position.Distance;
                        }
                    }
                }
            }
            finally {
                GARVATROModel.Instance.DataModel.UserPositionsMutex.ReleaseReaderLock();
            }

            double center = 0;
            double xMin = double.MaxValue;
            double xMax = double.MinValue;
            double xStep = 0.1;

            double yMin = double.MaxValue;
            double yMax = double.MinValue;
            double yUnit = 0;

            double courseLength = 0;

            // Distance course types convert the length and both position bounds through
            // DistanceConverter, so all window numbers below share the distance axis unit.
            // Time-based courses keep raw values.
            if (_course.CourseType == CourseTypes.ctHeightProfile || _course.CourseType == CourseTypes.ctHeightProfile2 || _course.CourseType == CourseTypes.ctRouteNetwork) {
                courseLength = (double)DistanceConverter.Instance.Convert(_course.getLengthInMeter(), typeof(double), null, null);
                min = (double)DistanceConverter.Instance.Convert(min, typeof(double), null, null);
                max = (double)DistanceConverter.Instance.Convert(max, typeof(double), null, null);
            }
            else if (_course.CourseType == CourseTypes.ctSpeedDistance || _course.CourseType == CourseTypes.ctPowerDistance) {
                courseLength = (double)DistanceConverter.Instance.Convert(_course.getLengthFromStepLength(), typeof(double), null, null);
                min = (double)DistanceConverter.Instance.Convert(min, typeof(double), null, null);
                max = (double)DistanceConverter.Instance.Convert(max, typeof(double), null, null);
            }
            else
                courseLength = _course.getLengthFromStepLength();
            // Midpoint of the tracked positions; for positions at 2.0 and 2.4 the centre is 2.2.
            center = min + (max - min) / 2.0;
            // Adds one percent to the length so the last point is not drawn on the axis edge, e.g.
            // 10 becomes 10.1.
            courseLength += courseLength * 0.01;
            if ((_course.CourseType == CourseTypes.ctHeightProfile ||
                _course.CourseType == CourseTypes.ctSpeedDistance ||
                _course.CourseType == CourseTypes.ctPowerDistance ||
                _course.CourseType == CourseTypes.ctHeightProfile2 ||
                _course.CourseType == CourseTypes.ctRouteNetwork)) {
                // Starting from ViewScale, each test can move the zone up by exactly one step, and
                // only from the zone the previous test left, so the zone widens until it fits the
                // spread. Example: ViewScale 0 and diff 2 go 0 to 1 (diff > 0.5), 1 to 2 (> 1), 2
                // to 3 (> 1.5), and stop because 2 is not > 3. Zones 7 and 8 are never changed.
                double diff = max - min;
                int scaleZone = ViewScale;
                if (diff > 0.5 && scaleZone == 0)
                    scaleZone = 1;
                if (diff > 1 && scaleZone == 1)
                    scaleZone = 2;
                if (diff > 1.5 && scaleZone == 2)
                    scaleZone = 3;
                if (diff > 3 && scaleZone == 3)
                    scaleZone = 4;
                if (diff > 4.5 && scaleZone == 4)
                    scaleZone = 5;
                if (diff > 6 && scaleZone == 5)
                    scaleZone = 6;
                if (diff > 9 && scaleZone == 6)
                    scaleZone = 7;
                // Each zone picks a window width and tick step: 0.5/0.1, 1/0.2, 1.5/0.25, 3/0.5,
                // 4.5/0.5, 6/0.5, 9/1 and 12/1. The window starts a little before the centre, is
                // pulled back to show min, is clamped at 0, is widened to show max, and is shifted
                // back inside the course length.
                switch (scaleZone) {
                    // Example for zone 0 with min 1.9, max 2.1, length 10.1: centre 2.0 gives xMin
                    // 1.9, which is not above min, so it stays; xMax is 2.4, which already covers
                    // max.
                    case 0:
                        xMin = center - 0.1;
                        if (xMin > min)
                            xMin = min - 0.1;
                        if (xMin < 0) xMin = 0;
                        xMax = xMin + 0.5;
                        if (xMax < max)
                            xMax = max + 0.1;
                        xStep = 0.1;
                        // Near the end the window keeps its width but ends at the course length:
                        // with length 5.05 and xMax 5.4, xMax becomes 5.05 and xMin 4.55.
                        if (xMax > courseLength) {
                            xMax = courseLength;
                            xMin = xMax - 0.5;
                        }
                        // For a course shorter than the window the whole window is shown from 0,
                        // which also undoes a negative xMin left by the shift above.
                        if (courseLength < 0.5) {
                            xMax = 0.5;
                            xMin = 0;
                        }
                        break;
                    case 1:
                        xMin = center - 0.2;
                        if (xMin > min)
                            xMin = min - 0.1;
                        if (xMin < 0) xMin = 0;
                        xMax = xMin + 1;
                        if (xMax < max)
                            xMax = max + 0.1;
                        xStep = 0.2;
                        if (xMax > courseLength) {
                            xMax = courseLength;
                            xMin = xMax - 1;
                        }
                        if (courseLength < 1) {
                            xMax = 1;
                            xMin = 0;
                        }
                        break;
                    // default catches zone 2, since no case 2 exists, and also any ViewScale
                    // outside 0 to 8; such values get the 1.5-wide window with 0.25 steps.
                    default:
                        xMin = center - 0.3;
                        if (xMin > min)
                            xMin = min - 0.2;
                        if (xMin < 0) xMin = 0;
                        xMax = xMin + 1.5;
                        if (xMax < max)
                            xMax = max + 0.2;
                        xStep = 0.25;
                        if (xMax > courseLength) {
                            xMax = courseLength;
                            xMin = xMax - 1.5;
                        }
                        if (courseLength < 1.5) {
                            xMax = 1.5;
                            xMin = 0;
                        }
                        break;
                    // The wider zones follow the same pattern with larger offsets, margins and
                    // widths; only the numbers change.
                    case 3:
                        xMin = center - 0.5;
                        if (xMin > min)
                            xMin = min - 0.5;
                        if (xMin < 0) xMin = 0;
                        xMax = xMin + 3;
                        if (xMax < max)
                            xMax = max + 0.5;
                        xStep = 0.5;
                        if (xMax > courseLength) {
                            xMax = courseLength;
                            xMin = xMax - 3;
                        }
                        if (courseLength < 3) {
                            xMax = 3;
                            xMin = 0;
                        }
                        break;
                    case 4:
                        xMin = center - 1.0;
                        if (xMin > min)
                            xMin = min - 0.5;
                        if (xMin < 0) xMin = 0;
                        xMax = xMin + 4.5;
                        if (xMax < max)
                            xMax = max + 0.5;
                        xStep = 0.5;
                        if (xMax > courseLength) {
                            xMax = courseLength;
                            xMin = xMax - 4.5;
                        }
                        if (courseLength < 4.5) {
                            xMax = 4.5;
                            xMin = 0;
                        }
                        break;
                    case 5:
                        xMin = center - 1.5;
                        if (xMin > min)
                            xMin = min - 0.5;
                        if (xMin < 0) xMin = 0;
                        xMax = xMin + 6;
                        if (xMax < max)
                            xMax = max + 0.5;
                        xStep = 0.5;
                        if (xMax > courseLength) {
                            xMax = courseLength;
                            xMin = xMax - 6;
                        }
                        if (courseLength < 6) {
                            xMax = 6;
                            xMin = 0;
                        }
                        break;
                    case 6:
                        xMin = center - 2.0;
                        if (xMin > min)
                            xMin = min - 1;
                        if (xMin < 0) xMin = 0;
                        xMax = xMin + 9;
                        if (xMax < max)
                            xMax = max + 1;
                        xStep = 1.0;
                        if (xMax > courseLength) {
                            xMax = courseLength;
                            xMin = xMax - 9;
                        }
                        if (courseLength < 9) {
                            xMax = 9;
                            xMin = 0;
                        }
                        break;
                    case 7:
                        xMin = center - 3.0;
                        if (xMin > min)
                            xMin = min - 1;
                        if (xMin < 0) xMin = 0;
                        xMax = xMin + 12;
                        if (xMax < max)
                            xMax = max + 1;
                        xStep = 1.0;
                        if (xMax > courseLength) {
                            xMax = courseLength;
                            xMin = xMax - 12;
                        }
                        if (courseLength < 12) {
                            xMax = 12;
                            xMin = 0;
                        }
                        break;
                    // Zone 8 shows the whole padded course. The step is a power of ten one below
                    // the rounded magnitude: length 10.1 gives log10 about 1.004, floor(1.504) =
                    // 1, step 10^0 = 1; length 42 gives floor(2.12) = 2, step 10.
                    case 8:
                        xMin = 0;
                        xMax = courseLength;
                        xStep = Math.Pow(10, Math.Floor(0.5 + Math.Log10(xMax)) - 1);
                        break;
                }
            }
            else {
                // Time-based fallback for a ViewScale with no case: window from 0 to 30 past the
                // tracked maximum, ticks every 300.
                xMax = (int)max + 30;
                xMin = 0;
                xStep = 300;
                // Same idea for the time axis with fixed window widths from 300 to 7200 and steps
                // from 60 to 900, but without clamping to the course length. With no tracked
                // position the centre is not finite, the xMin clamp sets 0, and e.g. zone 0 shows
                // 0 to 300.
                switch (ViewScale) {
                    case 0:
                        xMin = center - 60;
                        if (xMin > min)
                            xMin = min - 30;
                        if (xMin < 0) xMin = 0;
                        xMax = xMin + 300;
                        xStep = 60;
                        break;
                    case 1:
                        xMin = center - 120;
                        if (xMin > min)
                            xMin = min - 60;
                        if (xMin < 0) xMin = 0;
                        xMax = xMin + 600;
                        xStep = 120;
                        break;
                    case 2:
                        xMin = center - 300;
                        if (xMin > min)
                            xMin = min - 60;
                        if (xMin < 0) xMin = 0;
                        xMax = xMin + 900;
                        xStep = 150;
                        break;
                    case 3:
                        xMin = center - 300;
                        if (xMin > min)
                            xMin = min - 60;
                        if (xMin < 0) xMin = 0;
                        xMax = xMin + 1800;
                        xStep = 150;
                        break;
                    case 4:
                        xMin = center - 600;
                        if (xMin > min)
                            xMin = min - 120;
                        if (xMin < 0) xMin = 0;
                        xMax = xMin + 2700;
                        xStep = 300;
                        break;
                    case 5:
                        xMin = center - 600;
                        if (xMin > min)
                            xMin = min - 120;
                        if (xMin < 0) xMin = 0;
                        xMax = xMin + 3600;
                        xStep = 600;
                        break;
                    case 6:
                        xMin = center - 900;
                        if (xMin > min)
                            xMin = min - 120;
                        if (xMin < 0) xMin = 0;
                        xMax = xMin + 5400;
                        xStep = 600;
                        break;
                    case 7:
                        xMin = center - 900;
                        if (xMin > min)
                            xMin = min - 120;
                        if (xMin < 0) xMin = 0;
                        xMax = xMin + 7200;
                        xStep = 900;
                        break;
                    // Whole course: the step grows with the length, e.g. a length of 2000 lies
                    // under 3600 and gets a step of 600.
                    case 8:
                        xMin = 0;
                        xMax = courseLength;
                        if (xMax < 300)
                            xStep = 60;
                        else if (xMax < 900)
                            xStep = 150;
                        else if (xMax < 3600)
                            xStep = 600;
                        else if (xMax < 7200)
                            xStep = 900;
                        else
                            xStep = 1800;

                        break;
                }
                // Applies to every time-based zone: the window always reaches 30 past the tracked
                // maximum, even when the zone width would stop earlier.
                if (xMax < max)
                    xMax = max + 30;
            }

            // For height profiles the y ranges come only from points inside the x window. first
            // makes the first such point seed all three minima; the maxima start at
            // double.MinValue and need no seed.
            if (_course.CourseType == CourseTypes.ctHeightProfile || _course.CourseType == CourseTypes.ctHeightProfile2 || _course.CourseType == CourseTypes.ctRouteNetwork) {
                bool first = true;
                double incMin = double.MaxValue;
                double incMax = double.MinValue;
                double speedMin = double.MaxValue;
                double speedMax = double.MinValue;

                yMin = double.MaxValue;
                yMax = double.MinValue;
                // The reader lock guards the shared point list while it is scanned; it is released
                // right after the loop.
                _course.PointsMutex.AcquireReaderLock(-1);
                foreach (CoursePoint point in _course.Points) {
                    // Point distances are converted the same way as xMin and xMax so that the
                    // comparison uses one unit.
                    if ((double)DistanceConverter.Instance.Convert(point.DistanceFromStart, typeof(double), null, null) >= xMin &&
                        (double)DistanceConverter.Instance.Convert(point.DistanceFromStart, typeof(double), null, null) <= xMax) {
                        if (point.Height > yMax)
                            yMax = point.Height;
                        if (first || point.Height < yMin)
                            yMin = point.Height;
                        if (point.Inclination > incMax)
                            incMax = point.Inclination;
                        if (first || point.Inclination < incMin)
                            incMin = point.Inclination;
                        if (point.Speed > speedMax)
                            speedMax = point.Speed;
                        if (first || point.Speed < speedMin)
                            speedMin = point.Speed;
                        first = false;
                    }
                }
                _course.PointsMutex.ReleaseReaderLock();

                // Negative minima are rounded down to the next lower multiple of 10: -13 gives
                // (int)(-1.3) = -1, minus 1, times 10 = -20, and -5 gives -10.
                if (yMin < 0) {
                    yMin = ((int)(yMin / 10) - 1) * 10;
                    if (yMin > 0)
                        yMin *= -1;
                }
                else {
                    // Non-negative minima get 25 units of headroom below, but never below 0: 120
                    // becomes 95 and 10 becomes 0. The maximum always gets 25 above.
                    yMin -= 25;
                    if (yMin < 0) yMin = 0;
                }
                yMax += 25;

                // The tick unit is chosen from the span: for 95 to 425 the span is 330, under 550,
                // so a tick every 100.
                double tmp = yMax - yMin;
                if (tmp < 50) yUnit = 10.0;
                else if (tmp < 100) yUnit = 25.0;
                else if (tmp < 250) yUnit = 50.0;
                else if (tmp < 550) yUnit = 100.0;
                else if (tmp < 2500) yUnit = 500.0;
                else yUnit = 1000.0;
                // Only a span over 20000 can exceed 20 ticks; it then takes a power of ten from
                // the span's magnitude, e.g. 40000 gives floor(0.5 + 4.6) = 5, unit 10^4, 4 ticks.
                if (tmp / yUnit > 20) {
                    yUnit = Math.Pow(10, Math.Floor(0.5 + Math.Log10(tmp)) - 1);
                }

                // Widens the grade range by 5 percent of each end's size: max 8 becomes 8.4, min
                // -4 becomes -4.2, span 12.6, so ticks every 2.
                incMax += Math.Abs(incMax * 0.05);
                incMin -= Math.Abs(incMin * 0.05);
                tmp = incMax - incMin;
                double yUnit2 = 1;
                if (tmp < 5) yUnit2 = 0.5;
                else if (tmp < 10) yUnit2 = 1;
                else if (tmp < 20) yUnit2 = 2;
                else if (tmp < 40) yUnit2 = 5;
                else yUnit2 = 10;
                if (tmp / yUnit2 > 20) {
                    yUnit2 = Math.Pow(10, Math.Floor(0.5 + Math.Log10(tmp)) - 1);
                }
                // The same 5 percent widening and tick table for speed, used by _ySpeedAxis.
                speedMax += Math.Abs(speedMax * 0.05);
                speedMin -= Math.Abs(speedMin * 0.05);
                tmp = speedMax - speedMin;
                double yUnit3 = 1;
                if (tmp < 5) yUnit3 = 0.5;
                else if (tmp < 10) yUnit3 = 1;
                else if (tmp < 20) yUnit3 = 2;
                else if (tmp < 40) yUnit3 = 5;
                else yUnit3 = 10;
                if (tmp / yUnit3 > 20) {
                    yUnit3 = Math.Pow(10, Math.Floor(0.5 + Math.Log10(tmp)) - 1);
                }

                // Axis bounds round outward by half a unit: max 8.4 gives Math.Round(8.9) = 9, min
                // -4.2 gives Math.Round(-4.7) = -5. _update is set only for real changes, so an
                // unchanged view does not redraw.
                if (ShowInclinationInHeightProfile) {
                    if (_yAxis2.Maximum != Math.Round(incMax + 0.5)) {
                        _yAxis2.Maximum = Math.Round(incMax + 0.5);
                        _update = true;
                    }
                    if (_yAxis2.Minimum != Math.Round(incMin - 0.5)) {
                        _yAxis2.Minimum = Math.Round(incMin - 0.5);
                        _update = true;
                    }
                    if (_yAxis2.Interval != yUnit2) {
                        _yAxis2.Interval = yUnit2;
                        // Ticks below 1, such as 0.5, need one decimal in the labels; whole ticks
                        // show none.
                        if (yUnit2 < 1)
                            _yAxis2.ValueStringFormat = "F1";
                        else
                            _yAxis2.ValueStringFormat = "F0";
                        _update = true;
                    }
                    // A flat range would give the axis zero height, so it is forced to span at
                    // least 1.
                    if ((_yAxis2.Maximum - _yAxis2.Minimum) == 0) {
                        _yAxis2.Maximum = _yAxis2.Minimum + 1;
                    }
                }

                if (ShowSpeedInHeightProfile) {
                    if (_ySpeedAxis.Maximum != Math.Round(speedMax + 0.5)) {
                        _ySpeedAxis.Maximum = Math.Round(speedMax + 0.5);
                        _update = true;
                    }
                    if (_ySpeedAxis.Minimum != Math.Round(speedMin - 0.5)) {
                        _ySpeedAxis.Minimum = Math.Round(speedMin - 0.5);
                        _update = true;
                    }
                    if (_ySpeedAxis.Interval != yUnit3) {
                        _ySpeedAxis.Interval = yUnit3;
                        if (yUnit3 < 1)
                            _ySpeedAxis.ValueStringFormat = "F1";
                        else
                            _ySpeedAxis.ValueStringFormat = "F0";
                        _update = true;
                    }
                    if ((_ySpeedAxis.Maximum - _ySpeedAxis.Minimum) == 0) {
                        _ySpeedAxis.Maximum = _ySpeedAxis.Minimum + 1;
                    }
                }
            }
            else if (_course.CourseType == CourseTypes.ctRunning || _course.CourseType == CourseTypes.ctWalking || _course.CourseType == CourseTypes.ctSpeedDistance) {
                yMin = 0;
                yMax = 25.0;
                yUnit = 5.0;
            }
            else if (_course.AllPointsWithWatt) {
                _course.PointsMutex.AcquireReaderLock(-1);
                foreach (CoursePoint point in _course.Points) {
                    if (point.Watt > yMax)
                        yMax = point.Watt;
                }
                _course.PointsMutex.ReleaseReaderLock();

                yMin = 0;
                if (yMax > 400) {
                    yMax = 600.0;
                    yUnit = 200;
                }
                else if (yMax > 200) {
                    yMax = 400.0;
                    yUnit = 100;
                }
                else {
                    yMax = 200.0;
                    yUnit = 50;
                }
            }
            else if (_course.AllPointsWithSpeed) {
                yMin = 0;
                yMax = 25.0;
                yUnit = 5.0;
            }
            else if (_course.AllPointsWithBrakeLevel) {
                yMin = 0;
                yMax = 30;
                yUnit = 5;
            }
            else {
                yMin = 0;
                yMax = 200;
                yUnit = 50;
            }
            // Program course types apply the x window to the time axis, all others to the distance
            // axis. A zero-width window gets 1 added to its maximum so the axis still has a span.
            if (_course.CourseType == CourseTypes.ctFitness
                || _course.CourseType == CourseTypes.ctSport
                || _course.CourseType == CourseTypes.ctPulse
                || _course.CourseType == CourseTypes.ctRunning
                || _course.CourseType == CourseTypes.ctWalking
                || _course.CourseType == CourseTypes.ctBrakeLevel) {
                if (_xTimeAxis.Maximum != xMax ||
                    _xTimeAxis.Minimum != xMin ||
                    _xTimeAxis.Interval != xStep) {
                    _xTimeAxis.Maximum = xMax + ((xMax - xMin == 0) ? 1 : 0);
                    _xTimeAxis.Minimum = xMin;
                    _xTimeAxis.Interval = xStep;
                    _update = true;
                }
            }
            else {
                // Distance bounds are rounded to three decimals before comparison and assignment,
                // so tiny floating differences do not count as a change and trigger a redraw.
                if (_xAxis.Maximum != Math.Round(xMax, 3) ||
                    _xAxis.Minimum != Math.Round(xMin, 3) ||
                    _xAxis.Interval != xStep) {
                    _xAxis.Maximum = Math.Round(xMax, 3) + ((xMax - xMin == 0) ? 1 : 0);
                    _xAxis.Minimum = Math.Round(xMin, 3);
                    _xAxis.Interval = xStep;
                    _update = true;
                }
            }

            // The y bounds round outward by half a unit, e.g. yMax 424.3 gives Math.Round(424.8) =
            // 425.
            if (_yAxis.Maximum != Math.Round(yMax + 0.5) ||
                _yAxis.Minimum != Math.Round(yMin - 0.5) ||
                _yAxis.Interval != yUnit) {
                _yAxis.Maximum = Math.Round(yMax + 0.5) + ((yMax - yMin == 0) ? 1 : 0);
                _yAxis.Minimum = Math.Round(yMin - 0.5);
                _yAxis.Interval = yUnit;
                _update = true;
            }
            // If no axis changed, a user marker that moved still requires a redraw, because the
            // markers were set up not to refresh the chart on their own.
            if (!_update) {
                foreach (PositionMarker pos in _PositionOverlays) {
                    if (pos.PositionHasChanged) {
                        _update = true;
                        break;
                    }
                }
            }
            if (_update)
                chart.Refresh();
        }
        /// <summary>
        /// Setting a course rebuilds the whole chart through the property callback; a PointsChanged
        /// event on the set course rebuilds it as well.
        /// </summary>
        public Course Course {
            get { return (Course)GetValue(CourseProperty); }
            set { SetValue(CourseProperty, value); }
        }
        /// <summary>
        /// The sums are recomputed first, then the PointsChanged subscription moves from the old
        /// course to the new one, so a replaced course no longer triggers rebuilds, and finally the
        /// chart is rebuilt.
        /// </summary>
        public static readonly DependencyProperty CourseProperty =
            DependencyProperty.Register("Course", typeof(Course), typeof(CourseGraph),
                new PropertyMetadata(null, (o, e) => {
                    var cg = o as CourseGraph;
                    cg.UpdateCourseSums();
#pragma warning disable CS0618 // Type or member is obsolete
                    var oldCourse = e.OldValue as Course;
#pragma warning restore CS0618 // Type or member is obsolete
                    if (oldCourse != null) {
                        oldCourse.PointsChanged -= cg.NewCourse_PointsChanged;
                    }
#pragma warning disable CS0618 // Type or member is obsolete
                    var newCourse = e.NewValue as Course;
#pragma warning restore CS0618 // Type or member is obsolete
                    if (newCourse != null) {
                        newCourse.PointsChanged += cg.NewCourse_PointsChanged;
                    }
                    cg.updateChart();
                }));

        /// <summary>
        /// The check ignores events from any course other than the one currently set.
        /// </summary>
        private void NewCourse_PointsChanged(Course course) {
            if (course == Course)
                updateChart();
        }

        /// <summary>
        /// Binds the font size of all six axes to the model's small font size, so a change there
        /// resizes the axis labels without a rebuild.
        /// </summary>
        private void overrideAxisStyle() {
            _xAxis.SetBinding(Control.FontSizeProperty, new Binding("FontSizes.SmallFontSize") { Source = GARVATROModel.Instance });
            _xTimeAxis.SetBinding(Control.FontSizeProperty, new Binding("FontSizes.SmallFontSize") { Source = GARVATROModel.Instance });
            _yAxis.SetBinding(Control.FontSizeProperty, new Binding("FontSizes.SmallFontSize") { Source = GARVATROModel.Instance });
            _yAxis2.SetBinding(Control.FontSizeProperty, new Binding("FontSizes.SmallFontSize") { Source = GARVATROModel.Instance });
            _yAxis3.SetBinding(Control.FontSizeProperty, new Binding("FontSizes.SmallFontSize") { Source = GARVATROModel.Instance });
            _ySpeedAxis.SetBinding(Control.FontSizeProperty, new Binding("FontSizes.SmallFontSize") { Source = GARVATROModel.Instance });
        }

        /// <summary>
        /// Copies the edit flag onto all four markers, because the flag's callback does not run for
        /// its default and the markers were created with EditMode true.
        /// </summary>
        private void CourseGraph_Loaded(object sender, RoutedEventArgs e) {
            startMarker.EditMode = EditStartTargetPositions;
            targetMarker.EditMode = EditStartTargetPositions;
            startMarkerProgram.EditMode = EditStartTargetPositions;
            targetMarkerProgram.EditMode = EditStartTargetPositions;

            // The axes join the chart here, before updateChart, so the series and markers it
            // creates find their axes already on the chart.
            if (chart != null) {
                chart.Axes.Add(_xAxis);
                chart.Axes.Add(_xTimeAxis);
                chart.Axes.Add(_yAxis);
                chart.Axes.Add(_yAxis2);
                chart.Axes.Add(_yAxis3);
                chart.Axes.Add(_ySpeedAxis);
            }
            updateChart();
        }
        /// <summary>
        /// Handler active only while BindToTraining is true. A change of user positions rebuilds
        /// the markers only when their count differs from the model's list, then always re-ranges
        /// the axes, which also refreshes for moved markers.
        /// </summary>
        private void DataModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "UserPositions") {
                if (ShowPositions && _PositionOverlays.Count != GARVATROModel.Instance.DataModel.UserPositions.Count)
                    addPositionOverlay();
                rerangeAxis();
            }
        }

        /// <summary>
        /// A change of the training's current course rebuilds the chart from the Course property;
        /// Course itself is not changed by this handler.
        /// </summary>
        private void TrainingController_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "CurrentCourse") {
                updateChart();
            }
        }

        /// <summary>
        /// Rebuilds everything for the current Course. Each branch sets axis visibility, captions
        /// and colours, adds its series and markers, sets _series and re-ranges. The user-position
        /// overlay is added at the end because it depends on _series.
        /// </summary>
        private void updateChart() {
            if (!this.IsLoaded || chart == null)
                return;

            // Automatic refreshes are switched off while series are added, and a single Refresh is
            // made at the end.
            chart.AutoRefresh = false;
            if (Course == null) {
                _course = null;
                removePositionOverlay();
                chart.Series.Clear();
            }
            else {
                // Captures the course for rerangeAxis and getPointFromDistance, then drops all old
                // series and overlays before anything new is added.
                _course = (Course != null) ? Course : null;
                removePositionOverlay();
                chart.Series.Clear();

                Course course = (Course != null) ? Course : null;
                // Distances are recalculated before any series reads DistanceFromStart or
                // StepLength.
                course.calculateDistances();
                // Program course types plot bars over the time axis.
                if (course.CourseType == CourseTypes.ctFitness || course.CourseType == CourseTypes.ctSport || course.CourseType == CourseTypes.ctPulse || course.CourseType == CourseTypes.ctRunning || course.CourseType == CourseTypes.ctWalking) {
                    _xTimeAxis.Visibility = System.Windows.Visibility.Visible;
                    _xAxis.Visibility = System.Windows.Visibility.Hidden;
                    _yAxis.ValueStringFormat = "F0";
                    _yAxis.Minimum = 0;
                    _yAxis.Foreground = Brushes.Lime;
                    _yAxis.MinorStrokesBrush = Brushes.Lime;
                    _yAxis.MainStrokesBrush = Brushes.Lime;
                    string column = "";
                    // The column names a CoursePoint member that the bar series reads. Fitness and
                    // sport show watts, walking and running show speed, with the caption matching
                    // the user's route unit.
                    switch (course.CourseType) {
                        case CourseTypes.ctFitness:
                        case CourseTypes.ctSport:
                            column = "Watt";
                            _yAxis.Caption = (string)Application.Current.Resources["Axis_Power"];
                            break;
                        case CourseTypes.ctWalking:
                        case CourseTypes.ctRunning:
                            column = "Speed";
                            if (GARVATROModel.Instance.DataModel.CurrentUser != null && GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == GARVATRO.Database.Common.RouteUnit.Miles) {
                                _yAxis.Caption = (string)Application.Current.Resources["Axis_Speed_Miles"];
                            }
                            else {
                                _yAxis.Caption = (string)Application.Current.Resources["Axis_Speed"];
                            }
                            break;
                        // A pulse course shows the first kind of data it has, in this order: watts
                        // on every point, speed on some, brake level on some, else the pulse
                        // itself on a red axis.
                        case CourseTypes.ctPulse:
                            if (course.AllPointsWithWatt) {
                                column = "Watt";
                                _yAxis.Caption = (string)Application.Current.Resources["Axis_Power"];
                            }
                            else if (course.AnyPointsWithSpeed) {
                                column = "Speed";
                                if (GARVATROModel.Instance.DataModel.CurrentUser != null && GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == GARVATRO.Database.Common.RouteUnit.Miles) {
                                    _yAxis.Caption = (string)Application.Current.Resources["Axis_Speed_Miles"];
                                }
                                else {
                                    _yAxis.Caption = (string)Application.Current.Resources["Axis_Speed"];
                                }
                            }
                            else if (course.AnyPointsWithBrakeLevel) {
                                column = "BrakeLevel";
                                _yAxis.Caption = (string)Application.Current.Resources["Axis_BrakeLevel"];
                            }
                            else {
                                _yAxis.Foreground = Brushes.Red;
                                _yAxis.MinorStrokesBrush = Brushes.Red;
                                _yAxis.MainStrokesBrush = Brushes.Red;
                                column = "Pulse";
                                _yAxis.Caption = (string)Application.Current.Resources["Axis_Pulse"];
                            }
                            break;
                    }

                    // yMax sets the top of the bar colour gradient; for watts it follows the
                    // current device's MaxValue when a device is set, otherwise 600. Speed uses
                    // 20, brake level 30, pulse 200.
                    double yMax = 600;
                    if (column == "Watt") {
                        if (GARVATROModel.Instance.DataModel.CurrentDevice != null) {
                            _yAxis.Maximum = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                            yMax = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                        }
                        else
                            _yAxis.Maximum = 600;
                        _yAxis.Interval = 100;
                    }
                    else if (column == "Speed") {
                        _yAxis.ValueStringFormat = "F1";
                        _yAxis.Maximum = 20;
                        yMax = 20;
                        _yAxis.Interval = 2.5;
                    }
                    else if (column == "BrakeLevel") {
                        yMax = 30;
                        _yAxis.Maximum = 30;
                        _yAxis.Interval = 5;
                    }
                    else if (column == "Pulse") {
                        _yAxis.Maximum = 200;
                        yMax = 200;

                        _yAxis.Interval = 50;
                    }
                    // Devices with inclination get a second bar: a cross ergometer with
                    // inclination uses the device's own range, a treadmill keeps the default 0 to
                    // 20. Pulse courses never show it.
                    bool withInclination = false;
                    double devMin = 0;
                    double devMax = 20;
                    if (GARVATROModel.Instance.DataModel.CurrentDevice != null) {
                        if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometerWithInclination) {
                            withInclination = true;
                            devMin = GARVATROModel.Instance.DataModel.CurrentDevice.MinInclination;
                            devMax = GARVATROModel.Instance.DataModel.CurrentDevice.MaxInclination;
                        }
                        else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill) {
                            withInclination = true;
                        }
                    }
                    if (column == "Pulse")
                        withInclination = false;

                    // Only evaluation ranges with a Type above 3 get a shaded strip; types 4, 5
                    // and 6 get warm-up, cool-down and recovery captions, and higher types get a
                    // strip without caption.
                    if (course.EvalRanges != null) {
                        foreach (var range in course.EvalRanges) {
                            if (range.Type > 3) {
                                Strip strip = new Strip() {
                                    XAxis = _xTimeAxis,
                                    YAxis = _yAxis,
                                    Orientation = Orientation.Horizontal,
                                    StartPosition = range.StartDistance,
                                    EndPosition = range.EndDistance,
                                    StripBrush = new SolidColorBrush(Color.FromArgb(32, 255, 255, 255)),
                                    FontSize = GARVATROModel.Instance.FontSizes.LargeFontSize,
                                    FontWeight = FontWeights.Bold,
                                    Foreground = new SolidColorBrush(GARVATROModel.Instance.Colors.LightTextColor),
                                    HorizontalContentAlignment = HorizontalAlignment.Center
                                };
                                switch (range.Type) {
                                    case 4:
                                        strip.Caption = GARVATROModel.GetResource("WarmUpEvalRange");
                                        break;
                                    case 5:
                                        strip.Caption = GARVATROModel.GetResource("CoolDownEvalRange");
                                        break;
                                    case 6:
                                        strip.Caption = GARVATROModel.GetResource("RecoverEvalRange");
                                        break;
                                }
                                chart.Series.Add(strip);
                            }
                        }
                    }

                    // Both gradients are frozen so they can be shared by every bar without change
                    // tracking. The passed brush colours the part of the course already covered.
                    LinearGradientBrush GradientStart = new LinearGradientBrush() {
                        GradientStops = {
                            new GradientStop(System.Windows.Media.Colors.Lime, 0),
                            new GradientStop(System.Windows.Media.Colors.Yellow, 0.5),
                            new GradientStop(System.Windows.Media.Colors.Red, 1)
                        },
                    };
                    GradientStart.Freeze();
                    LinearGradientBrush GradientPassed = new LinearGradientBrush() {
                        GradientStops = {
                            new GradientStop(Color.FromArgb(255, 150, 150, 150), 0),
                            new GradientStop(Color.FromArgb(255, 225, 225, 225), 0.5),
                            new GradientStop(Color.FromArgb(255, 78, 78, 78), 1)
                        }
                    };
                    GradientPassed.Freeze();
                    // Bars sit at DistanceFromStart and are StepLength wide on the time axis; the
                    // series reads points under the course's PointsMutex.
                    MultiBarSeries l = new MultiBarSeries() {
                        Data = course.Points,
                        DataMutex = course.PointsMutex,
                        XMember = "DistanceFromStart",
                        LengthMember = "StepLength",
                        XAxis = _xTimeAxis,
                        Bars = {
                            new Bar() {
                                // With inclination the main bar takes 0.7 of the width and the
                                // inclination bar 0.3. Speed values pass through
                                // SpeedValueConverter, other columns are used as stored.
                                YAxis = _yAxis,
                                BarBorderThickness = 1,
                                BarBorderBrush = Brushes.Green,
                                BarFillBrush = GradientStart,
                                BarPassedFillBrush = GradientPassed,
                                GradientMax = yMax,
                                GradientMin = 0,
                                BarWidth = (withInclination?0.7:1),
                                ValueMember = column,
                                ValueMemberConverter = ((column == "Speed") ? SpeedValueConverter.Instance : null)
                            }
                        }
                    };
                    // Both secondary axes are hidden first so a previous course's axes do not
                    // remain visible; the inclination block shows _yAxis2 again when needed.
                    _yAxis2.Visibility = Visibility.Hidden;
                    _ySpeedAxis.Visibility = Visibility.Hidden;
                    // The inclination axis uses the device range with ticks every 2.5 and one
                    // decimal, and its bar gets its own white-to-purple gradient.
                    if (withInclination) {
                        _yAxis2.Minimum = devMin;
                        _yAxis2.Maximum = devMax;
                        _yAxis2.Interval = 2.5;
                        _yAxis2.ValueStringFormat = "F1";
                        _yAxis2.Visibility = Visibility.Visible;
                        GradientStart = new LinearGradientBrush() {
                            GradientStops = {
                                new GradientStop(Colors.White, 0),
                                new GradientStop(Colors.Purple, 1)
                            }
                        };
                        GradientStart.Freeze();
                        GradientPassed = new LinearGradientBrush() {
                            GradientStops = {
                                new GradientStop(Color.FromArgb(255, 199, 199, 199), 0),
                                new GradientStop(Color.FromArgb(255, 67, 67, 67), 1)
                            }
                        };
                        GradientPassed.Freeze();
                        l.Bars.Add(new Bar() {
                            YAxis = _yAxis2,
                            BarFillBrush = GradientStart,
                            BarBorderThickness = 1,
                            BarBorderBrush = Brushes.Purple,
                            BarPassedFillBrush = GradientPassed,
                            GradientMax = devMax,
                            GradientMin = devMin,
                            BarWidth = 0.3,
                            ValueMember = "Inclination"
                        });
                    }
                    chart.Series.Add(l);
                    _yAxis3.Visibility = Visibility.Hidden;
                    // Courses with min/max RPM points get a band between MinRPM and MaxRPM on the
                    // fixed 0 to 200 RPM axis.
                    if (course.AnyPointsWithMinMaxRPM) {
                        _yAxis3.Visibility = Visibility.Visible;
                        Brush mpc = new SolidColorBrush(Color.FromArgb(145, 170, 170, 255));
                        mpc.Freeze();
                        chart.Series.Add(new WideLineSeries() {
                            Data = course.Points,
                            DataMutex = course.PointsMutex,
                            XMember = "DistanceFromStart",
                            YMember = "Pulse",
                            LengthMember = "StepLength",
                            MinMember = "MinRPM",
                            MaxMember = "MaxRPM",
                            XAxis = _xTimeAxis,
                            YAxis = _yAxis3,
                            BarFillBrush = mpc,
                            BarBorderThickness = 0
                        });
                    }
                    // Program markers appear only for courses with a defined end and none of the
                    // pulse-driven or test modes; the target cannot be dragged past the course
                    // length computed from step lengths.
                    if (ShowStartTargetPositions && !course.NoEnd && !course.IsIPNTest && !course.PulseFreeStep && !course.WithTargetPulse && !course.MaxPulse) {
                        startMarkerProgram.Visibility = Visibility.Visible;
                        startMarkerProgram.RelativeSeries = l;
                        targetMarkerProgram.Visibility = Visibility.Visible;
                        targetMarkerProgram.RelativeSeries = l;
                        targetMarkerProgram.MaxPosition = _course.getLengthFromStepLength();
                        chart.Series.Add(startMarkerProgram);
                        chart.Series.Add(targetMarkerProgram);
                    }
                    // Setting _series before re-ranging lets the later overlay attach to this
                    // series.
                    _series = l;
                    rerangeAxis();
                }
                else if (course.CourseType == CourseTypes.ctBrakeLevel) {
                    // Brake-level courses take the program layout with a single fixed 0 to 30
                    // column and no inclination or RPM series. Their markers only require a
                    // defined end.
                    _xTimeAxis.Visibility = System.Windows.Visibility.Visible;
                    _xAxis.Visibility = System.Windows.Visibility.Hidden;
                    _yAxis.ValueStringFormat = "F0";
                    _yAxis.Minimum = 0;
                    _yAxis.Foreground = Brushes.Lime;
                    _yAxis.MinorStrokesBrush = Brushes.Lime;
                    _yAxis.MainStrokesBrush = Brushes.Lime;
                    string column = "BrakeLevel";
                    _yAxis.Caption = (string)Application.Current.Resources["Axis_BrakeLevel"];

                    double yMax = 30;
                    _yAxis.Maximum = 30;
                    _yAxis.Interval = 5;

                    LinearGradientBrush GradientStart = new LinearGradientBrush() {
                        GradientStops = {
                            new GradientStop(System.Windows.Media.Colors.Lime, 0),
                            new GradientStop(System.Windows.Media.Colors.Yellow, 0.5),
                            new GradientStop(System.Windows.Media.Colors.Red, 1)
                        },
                    };
                    GradientStart.Freeze();
                    LinearGradientBrush GradientPassed = new LinearGradientBrush() {
                        GradientStops = {
                            new GradientStop(Color.FromArgb(255, 150, 150, 150), 0),
                            new GradientStop(Color.FromArgb(255, 225, 225, 225), 0.5),
                            new GradientStop(Color.FromArgb(255, 78, 78, 78), 1)
                        }
                    };
                    GradientPassed.Freeze();
                    MultiBarSeries l = new MultiBarSeries() {
                        Data = course.Points,
                        DataMutex = course.PointsMutex,
                        XMember = "DistanceFromStart",
                        LengthMember = "StepLength",
                        XAxis = _xTimeAxis,
                        Bars = {
                            new Bar() {
                                YAxis = _yAxis,
                                BarBorderThickness = 1,
                                BarBorderBrush = Brushes.Green,
                                BarFillBrush = GradientStart,
                                BarPassedFillBrush = GradientPassed,
                                GradientMax = yMax,
                                GradientMin = 0,
                                BarWidth = 1,
                                ValueMember = column,
                                ValueMemberConverter = null
                            }
                        }
                    };
                    _yAxis2.Visibility = Visibility.Hidden;
                    _ySpeedAxis.Visibility = Visibility.Hidden;

                    chart.Series.Add(l);

                    _yAxis3.Visibility = Visibility.Hidden;

                    if (ShowStartTargetPositions && !course.NoEnd) {
                        startMarkerProgram.Visibility = Visibility.Visible;
                        startMarkerProgram.RelativeSeries = l;
                        targetMarkerProgram.Visibility = Visibility.Visible;
                        targetMarkerProgram.RelativeSeries = l;
                        targetMarkerProgram.MaxPosition = _course.getLengthFromStepLength();
                        chart.Series.Add(startMarkerProgram);
                        chart.Series.Add(targetMarkerProgram);
                    }
                    _series = l;
                    rerangeAxis();
                }
                else if (course.CourseType == CourseTypes.ctPowerDistance || course.CourseType == CourseTypes.ctSpeedDistance) {
                    // Power- and speed-distance courses draw the same bars against the distance
                    // axis; positions pass through DistanceConverter via XMemberConverter.
                    _yAxis.Foreground = Brushes.Lime;
                    _yAxis.MinorStrokesBrush = Brushes.Lime;
                    _yAxis.MainStrokesBrush = Brushes.Lime;
                    _xTimeAxis.Visibility = System.Windows.Visibility.Hidden;
                    _xAxis.Visibility = System.Windows.Visibility.Visible;
                    _yAxis3.Visibility = System.Windows.Visibility.Hidden;
                    _yAxis.ValueStringFormat = "F0";
                    string column = "";
                    switch (course.CourseType) {
                        case CourseTypes.ctPowerDistance:
                            column = "Watt";
                            _yAxis.Caption = (string)Application.Current.Resources["Axis_Power"];
                            break;
                        case CourseTypes.ctSpeedDistance:
                            column = "Speed";
                            if (GARVATROModel.Instance.DataModel.CurrentUser != null && GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == GARVATRO.Database.Common.RouteUnit.Miles) {
                                _yAxis.Caption = (string)Application.Current.Resources["Axis_Speed_Miles"];
                            }
                            else {
                                _yAxis.Caption = (string)Application.Current.Resources["Axis_Speed"];
                            }
                            break;
                    }

                    // Only the gradient top is chosen here; the y axis range itself comes from
                    // rerangeAxis for these types.
                    double yMax = 600;
                    if (column == "Watt") {
                        if (GARVATROModel.Instance.DataModel.CurrentDevice != null) {
                            yMax = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                        }
                    }
                    else if (column == "Speed") {
                        _yAxis.ValueStringFormat = "F1";
                        yMax = 20;
                    }
                    else if (column == "Pulse") {
                        yMax = 200;
                    }
                    bool withInclination = false;
                    double devMin = 0;
                    double devMax = 20;
                    if (GARVATROModel.Instance.DataModel.CurrentDevice != null) {
                        if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometerWithInclination) {
                            withInclination = true;
                            devMin = GARVATROModel.Instance.DataModel.CurrentDevice.MinInclination;
                            devMax = GARVATROModel.Instance.DataModel.CurrentDevice.MaxInclination;
                        }
                        else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill) {
                            withInclination = true;
                        }
                    }
                    if (column == "Pulse")
                        withInclination = false;
                    LinearGradientBrush fillBrush = new LinearGradientBrush() {
                        GradientStops = {
                            new GradientStop(System.Windows.Media.Colors.Lime, 0),
                            new GradientStop(System.Windows.Media.Colors.Yellow, 0.5),
                            new GradientStop(System.Windows.Media.Colors.Red, 1)
                        },
                    };
                    fillBrush.Freeze();
                    LinearGradientBrush passedBrush = new LinearGradientBrush() {
                        GradientStops = {
                            new GradientStop(Color.FromArgb(255, 150, 150, 150), 0),
                            new GradientStop(Color.FromArgb(255, 225, 225, 225), 0.5),
                            new GradientStop(Color.FromArgb(255, 78, 78, 78), 1)
                        }
                    };
                    passedBrush.Freeze();
                    // The same bar layout as the program branch, but placed on _xAxis with
                    // converted distances so bars line up with the distance markers.
                    MultiBarSeries l = new MultiBarSeries() {
                        Data = course.Points,
                        DataMutex = course.PointsMutex,
                        XMember = "DistanceFromStart",
                        XMemberConverter = DistanceConverter.Instance,
                        LengthMember = "StepLength",
                        XAxis = _xAxis,
                        Bars = {
                            new Bar() {
                                YAxis = _yAxis,
                                BarFillBrush = fillBrush,
                                BarBorderThickness = 1,
                                BarBorderBrush = Brushes.Green,
                                BarPassedFillBrush = passedBrush,
                                GradientMax = yMax,
                                GradientMin = 0,
                                BarWidth = (withInclination?0.7:1),
                                ValueMember = column,
                                ValueMemberConverter = ((column == "Speed") ? SpeedValueConverter.Instance : null)
                            }
                        }
                    };
                    _yAxis2.Visibility = Visibility.Hidden;
                    _ySpeedAxis.Visibility = Visibility.Hidden;
                    if (withInclination) {
                        _yAxis2.Minimum = devMin;
                        _yAxis2.Maximum = devMax;
                        _yAxis2.Interval = 2.5;
                        _yAxis2.ValueStringFormat = "F1";
                        _yAxis2.Visibility = Visibility.Visible;
                        fillBrush = new LinearGradientBrush() {
                            GradientStops = {
                                new GradientStop(Colors.White, 0),
                                new GradientStop(Colors.Purple, 1)
                            }
                        };
                        fillBrush.Freeze();
                        passedBrush = new LinearGradientBrush() {
                            GradientStops = {
                                new GradientStop(Color.FromArgb(255, 199, 199, 199), 0),
                                new GradientStop(Color.FromArgb(255, 67, 67, 67), 1)
                            }
                        };
                        passedBrush.Freeze();
                        l.Bars.Add(new Bar() {
                            YAxis = _yAxis2,
                            BarFillBrush = fillBrush,
                            BarBorderThickness = 1,
                            BarBorderBrush = Brushes.Purple,
                            BarPassedFillBrush = passedBrush,
                            GradientMax = devMax,
                            GradientMin = devMin,
                            BarWidth = 0.3,
                            ValueMember = "Inclination"
                        });
                    }

                    chart.Series.Add(l);

                    _yAxis3.Visibility = Visibility.Hidden;
                    if (course.AnyPointsWithMinMaxRPM) {
                        _yAxis3.Visibility = Visibility.Visible;
                        Brush mpc = new SolidColorBrush(Color.FromArgb(145, 170, 170, 255));
                        mpc.Freeze();
                        chart.Series.Add(new WideLineSeries() {
                            Data = course.Points,
                            DataMutex = course.PointsMutex,
                            XMember = "DistanceFromStart",
                            YMember = "Pulse",
                            LengthMember = "StepLength",
                            MinMember = "MinRPM",
                            MaxMember = "MaxRPM",
                            XMemberConverter = DistanceConverter.Instance,
                            XAxis = _xAxis,
                            YAxis = _yAxis3,
                            BarFillBrush = mpc,
                            BarBorderThickness = 0
                        });
                    }
                    // Distance markers are limited to the course length in meters converted to the
                    // axis unit.
                    if (ShowStartTargetPositions && !course.NoEnd) {
                        startMarker.Visibility = Visibility.Visible;
                        startMarker.RelativeSeries = l;
                        targetMarker.Visibility = Visibility.Visible;
                        targetMarker.RelativeSeries = l;
                        targetMarker.MaxPosition = (double)DistanceConverter.Instance.Convert(_course.getLengthInMeter(), typeof(double), null, null);
                        chart.Series.Add(startMarker);
                        chart.Series.Add(targetMarker);
                    }
                    _series = l;
                    rerangeAxis();
                }
                else if (course.CourseType == CourseTypes.ctHeightProfile
                    || course.CourseType == CourseTypes.ctHeightProfile2
                    || course.CourseType == CourseTypes.ctRouteNetwork) {
                    // Height profiles share the x axis colours for the y axis and show height as a
                    // filled line.
                    _yAxis.Foreground = _xAxis.Foreground;
                    _yAxis.MinorStrokesBrush = _xAxis.MinorStrokesBrush;
                    _yAxis.MainStrokesBrush = _xAxis.MainStrokesBrush;
                    _xTimeAxis.Visibility = System.Windows.Visibility.Hidden;
                    _xAxis.Visibility = System.Windows.Visibility.Visible;
                    _yAxis3.Visibility = System.Windows.Visibility.Hidden;
                    _yAxis.ValueStringFormat = "F0";
                    _yAxis.Caption = (string)Application.Current.Resources["Axis_Height"];

                    // Created before rerangeAxis but added to the chart only after its brushes are
                    // set.
                    LineSeries series = new LineSeries() {
                        Data = course.Points,
                        XMember = "DistanceFromStart",
                        XMemberConverter = DistanceConverter.Instance,
                        YMember = "Height",
                        XAxis = _xAxis,
                        YAxis = _yAxis,
                        LineBrush = Brushes.Black,
                        LineThickness = 0,
                        FillArea = true,
                    };
                    // Must run before the gradients below, since they read the y axis minimum that
                    // this call computes.
                    rerangeAxis();


                    // Only the height line reports mouse positions, so ChartMousePosition fires
                    // for height profiles alone.
                    series.MousePosition += series_MousePosition;

                    // Stop offsets are the ratios of 0, 750, 850 and 1800 to 2400, the last stop
                    // white. With negative heights every value is shifted by the axis offset: a
                    // minimum of -20 gives length 2420 and green from 20/2420 to 770/2420, with a
                    // blue stop before it.
                    LinearGradientBrush GradientBrush = new LinearGradientBrush();
                    if (course.MinHeight < 0) {
                        double off = Math.Abs((_yAxis as Axis).Minimum);
                        double length = 2400 + off;
                        GradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(150, 0, 0, 255), 0));
                        GradientBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Green, (0 + off) / length));
                        GradientBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Green, (750 + off) / length));
                        GradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 108, 40, 43), (850 + off) / length));
                        GradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 108, 40, 43), (1800 + off) / length));
                        GradientBrush.GradientStops.Add(new GradientStop(Colors.White, 1));
                    }
                    else {
                        GradientBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Green, 0));
                        GradientBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Green, 750.0 / 2400));
                        GradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 108, 40, 43), 0.354166));
                        GradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 108, 40, 43), 1800.0 / 2400));
                        GradientBrush.GradientStops.Add(new GradientStop(Colors.White, 1));
                    }
                    GradientBrush.Freeze();
                    series.FillBrush = GradientBrush;
                    // The passed-area brush repeats the stops with colours lightened by 0.1; here
                    // the offset choice depends on the y axis minimum rather than the course
                    // minimum.
                    GradientBrush = new LinearGradientBrush();
                    if ((_yAxis as Axis).Minimum < 0) {
                        double off = Math.Abs((_yAxis as Axis).Minimum);
                        double length = 2400 + off;
                        GradientBrush.GradientStops.Add(new GradientStop(ColorUtil.GetLightened(Color.FromArgb(150, 0, 0, 255), 0.1), 0));
                        GradientBrush.GradientStops.Add(new GradientStop(ColorUtil.GetLightened(System.Windows.Media.Colors.Green, 0.1), (0 + off) / length));
                        GradientBrush.GradientStops.Add(new GradientStop(ColorUtil.GetLightened(System.Windows.Media.Colors.Green, 0.1), (750 + off) / length));
                        GradientBrush.GradientStops.Add(new GradientStop(ColorUtil.GetLightened(Color.FromArgb(255, 108, 40, 43), 0.1), (850 + off) / length));
                        GradientBrush.GradientStops.Add(new GradientStop(ColorUtil.GetLightened(Color.FromArgb(255, 108, 40, 43), 0.1), (1800 + off) / length));
                        GradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 235, 235, 235), 1));
                    }
                    else {
                        GradientBrush.GradientStops.Add(new GradientStop(ColorUtil.GetLightened(System.Windows.Media.Colors.Green, 0.1), 0));
                        GradientBrush.GradientStops.Add(new GradientStop(ColorUtil.GetLightened(System.Windows.Media.Colors.Green, 0.1), 750.0 / 2400));
                        GradientBrush.GradientStops.Add(new GradientStop(ColorUtil.GetLightened(Color.FromArgb(255, 108, 40, 43), 0.1), 0.354166));
                        GradientBrush.GradientStops.Add(new GradientStop(ColorUtil.GetLightened(Color.FromArgb(255, 108, 40, 43), 0.1), 1800.0 / 2400));
                        GradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 235, 235, 235), 1));
                    }
                    GradientBrush.Freeze();
                    series.PassedFillBrush = GradientBrush;
                    chart.Series.Add(series);
                    // The grade line shares the distance axis and uses the secondary axis, which
                    // is hidden when this option is off.
                    if (ShowInclinationInHeightProfile) {
                        chart.Series.Add(new LineSeries() {
                            Data = course.Points,
                            DataMutex = course.PointsMutex,
                            XMember = "DistanceFromStart",
                            XMemberConverter = DistanceConverter.Instance,
                            YMember = "Inclination",
                            XAxis = _xAxis,
                            YAxis = _yAxis2,
                            LineBrush = Brushes.Magenta,
                            LineThickness = 2,
                            FillArea = false,
                        });
                        _yAxis2.Visibility = Visibility.Visible;
                    }
                    else
                        _yAxis2.Visibility = Visibility.Hidden;

                    // Speed is drawn only for courses with RLV data; otherwise its axis is hidden
                    // even when the option is on.
                    if (ShowSpeedInHeightProfile && course.HasRLV) {
                        chart.Series.Add(new LineSeries() {
                            Data = course.Points,
                            DataMutex = course.PointsMutex,
                            XMember = "DistanceFromStart",
                            XMemberConverter = DistanceConverter.Instance,
                            YMember = "Speed",
                            XAxis = _xAxis,
                            YAxis = _ySpeedAxis,
                            LineBrush = Brushes.Orange,
                            LineThickness = 2,
                            FillArea = false,
                        });
                        _ySpeedAxis.Visibility = Visibility.Visible;
                    }
                    else
                        _ySpeedAxis.Visibility = Visibility.Hidden;

                    // Adds a strip for each run of points whose RangeType is above 1; type 2 gets
                    // the hill caption and type 3 the sprint caption. The list is scanned under
                    // the reader lock.
                    course.PointsMutex.AcquireReaderLock(-1);
                    Strip mt = null;
                    int mu = -1;
                    for (int x = 0; x < course.Points.Count; x++) {
                        var point = course.Points[x];
                        // A run opens at the first point with a type above 1; mu remembers that
                        // type so a change of type can be detected.
                        if (point.RangeType > 1 && mt == null) {
                            mt = new Strip() {
                                Foreground = new SolidColorBrush(GARVATROModel.Instance.Colors.LightTextColor),
                                Orientation = Orientation.Horizontal,
                                StartPosition = (double)DistanceConverter.Instance.Convert(point.DistanceFromStart, typeof(double), null, null),
                                XAxis = _xAxis,
                                YAxis = _yAxis
                            };
                            switch (point.RangeType) {
                                case 2:
                                    mt.StripBrush = new SolidColorBrush(Color.FromArgb(100, 255, 0, 0));
                                    mt.StripBrush.Freeze();
                                    mt.Caption = (string)Application.Current.Resources["HillEval"];
                                    break;
                                case 3:
                                    mt.StripBrush = new SolidColorBrush(Color.FromArgb(100, 127, 0, 255));
                                    mt.StripBrush.Freeze();
                                    mt.Caption = (string)Application.Current.Resources["SprintEval"];
                                    break;
                            }
                            mu = point.RangeType;
                        }
                        else if (mt != null) {
                            // A run ends at a point of another type or at the last point, and its
                            // end is the previous point's distance. Example: types 0, 2, 2, 2, 0
                            // give one strip from point 1 to point 3.
                            if (point.RangeType != mu || x == course.Points.Count - 1) {
                                mt.EndPosition = (double)DistanceConverter.Instance.Convert(course.Points[x - 1].DistanceFromStart, typeof(double), null, null);
                                // Inserted at index 0, so the strips come before the height line
                                // and the other series in the chart's series list.
                                chart.Series.Insert(0, mt);
                                mt = null;
                                mu = -1;
                                // A point that ends one run may start the next at once, e.g. type
                                // 2 followed directly by type 3.
                                if (point.RangeType > 1) {
                                    mt = new Strip() {
                                        Foreground = new SolidColorBrush(GARVATROModel.Instance.Colors.LightTextColor),
                                        Orientation = Orientation.Horizontal,
                                        StartPosition = (double)DistanceConverter.Instance.Convert(point.DistanceFromStart, typeof(double), null, null),
                                        XAxis = _xAxis,
                                        YAxis = _yAxis
                                    };
                                    switch (point.RangeType) {
                                        case 2:
                                            mt.StripBrush = new SolidColorBrush(Color.FromArgb(100, 255, 0, 0));
                                            mt.StripBrush.Freeze();
                                            mt.Caption = (string)Application.Current.Resources["HillEval"];
                                            break;
                                        case 3:
                                            mt.StripBrush = new SolidColorBrush(Color.FromArgb(100, 127, 0, 255));
                                            mt.StripBrush.Freeze();
                                            mt.Caption = (string)Application.Current.Resources["SprintEval"];
                                            break;
                                    }
                                    mu = point.RangeType;
                                }
                            }
                        }
                    }
                    course.PointsMutex.ReleaseReaderLock();
                    // For height profiles the markers are shown whenever the option is set,
                    // without the course-end check used by the other distance courses.
                    if (ShowStartTargetPositions) {
                        startMarker.Visibility = Visibility.Visible;
                        startMarker.RelativeSeries = series;
                        targetMarker.Visibility = Visibility.Visible;
                        targetMarker.RelativeSeries = series;
                        targetMarker.MaxPosition = (double)DistanceConverter.Instance.Convert(_course.getLengthInMeter(), typeof(double), null, null);
                        chart.Series.Add(startMarker);
                        chart.Series.Add(targetMarker);
                    }
                    _series = series;
                }
            }

            // Done after every branch because the overlay needs _series from the branch;
            // addPositionOverlay clears again before adding.
            removePositionOverlay();
            if (ShowPositions) {
                addPositionOverlay();
            }

            chart.AutoRefresh = false;
            chart.Refresh();
        }

        /// <summary>
        /// Walks pairs of consecutive points on track 0, adding segment lengths divided by 1000,
        /// until one segment covers x, then interpolates the position. Returns null for a null
        /// course, fewer than two points, or x outside the course.
        /// </summary>
        public static Point2D? getPointFromDistance(Course c, double x) {
            if (c != null) {
                double start = 0;
                double end = 0;
                double dist = 0;
                CoursePoint last = new CoursePoint();
                CoursePoint next = new CoursePoint();
                bool found = false;
                // The walk is linear in the number of points and stops at the first covering
                // segment, so a shared endpoint belongs to the earlier segment.
                for (int p = 1; p < c.getNumberOfPoints(0); p++) {
                    last = c.getPoint(0, p - 1);
                    next = c.getPoint(0, p);
                    dist = next.DistanceFromStart - last.DistanceFromStart;
                    end = start + (dist / 1000);
                    // Example with points at 0, 500 and 1500: x = 1.0 misses 0 to 0.5, then falls
                    // in 0.5 to 1.5.
                    if (start <= x && end >= x) {
                        found = true;
                        break;
                    }
                    start = end;
                }
                if (found) {
                    Point2D point2D;
                    // A segment shorter than 0.01 in stored units returns its end point instead of
                    // dividing by its length.
                    if (dist < 0.01)
                        point2D = next.Position2D;
                    else {
                        // In the example the factor is (1.0 - 0.5) / 1.0 = 0.5, so the point lies
                        // halfway between the two points; clamping keeps it on the segment.
                        double factor = (x - start) / (dist / 1000);
                        if (factor < 0) factor = 0;
                        if (factor > 1) factor = 1;
                        point2D = (last.Position2D.getVector2D() * (1 - factor) + next.Position2D.getVector2D() * factor).getPoint2D();
                    }
                    // The interpolated UTM point is converted to geographic coordinates in the
                    // current UTM zone.
                    return CoordConvert.UTMToGeo(point2D, CoordConvert.CurrentUTMZone);
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the course captured by updateChart, so it returns null before the first build even
        /// when Course is set.
        /// </summary>
        public Point2D? getPointFromDistance(double x) {
            if (_course != null) {
                return getPointFromDistance(_course, x);
            }
            return null;
        }

        /// <summary>
        /// The chart's x value is passed on unchanged as the distance argument; y is not used.
        /// Nothing is raised when no point matches.
        /// </summary>
        private void series_MousePosition(object sender, double x, double y) {
            if (ChartMousePosition != null) {
                var result = this.getPointFromDistance(x);
                if (result != null) {
                    ChartMousePosition(this, result.Value);
                }
            }
        }
    }
}
