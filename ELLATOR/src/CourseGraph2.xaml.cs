/*
 * A WPF control that draws a course graph by hosting a CourseGraphIntern2 and passing dependency
 * property changes on to it. The constructor builds the intern and places its Container in
 * layoutRoot. From then on, each property callback pushes the new value into the intern, sometimes
 * rounded or frozen first. Start and target positions are snapped to whole units for time-based
 * courses or to multiples of 10 otherwise; in the second case the matching event reports the
 * snapped value with a point found through getPointFromDistance. BindToTraining attaches two
 * handlers to the application model so that course or user position changes refresh the intern,
 * and AppClosed disposes the intern.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GARVATRO.CourseManager;
using WMGeo;
using PELLERIX.CommonPCL;

namespace GARVATRO
{
    /// <summary>
    /// Interaction logic for CourseGraph2.xaml
    /// </summary>
    public partial class CourseGraph2
    {
        /// <summary>
        /// Does the actual drawing and owns the visual placed in layoutRoot. It is created once per
        /// control in the constructor and disposed in AppClosed.
        /// </summary>
        private CourseGraphIntern2 _intern;

        /// <summary>
        /// Signature of the start and target events: the snapped position value as stored in the
        /// property, and the course point found for it.
        /// </summary>
        public delegate void PositionChangedHandler(double distance, Point2D point);

        public CourseGraph2()
        {
            // Must run first, because it creates layoutRoot from the XAML before the intern's
            // container is added to it.
            InitializeComponent();
            _intern = new CourseGraphIntern2();
            // WPF does not call property callbacks for registered default values, so the intern
            // keeps its own initial state until a property below is changed.
            layoutRoot.Children.Add(_intern.Container);
        }

        public void AppClosed()
        {
            // Releases the intern. Nothing else in this class disposes it, so a host that wants
            // its resources released must call this.
            _intern.Dispose();
        }

        #region Properties

        #region Start and Target Positions
        /// <summary>
        /// Raised from the StartPosition callback only for courses that are not time-based, and
        /// only when a point can be found for the snapped position.
        /// </summary>
        public event PositionChangedHandler StartPositionChanged;
        /// <summary>
        /// Target counterpart, raised under the same conditions from the TargetPosition callback.
        /// </summary>
        public event PositionChangedHandler TargetPositionChanged;
        #endregion

        #region BackgroundColor

        /// <summary>
        /// Identified the BackgroundColor dependency property
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register(
            "BackgroundColor",
            typeof(Color),
            typeof(CourseGraph2),
            new PropertyMetadata(Colors.Black, (o, e) =>
                                                              {
                                                                  (o as CourseGraph2)._intern.BackgroundColor = (Color)e.NewValue;
                                                              }));

        /// <summary>Description for BackgroundColor.</summary>
        public Color BackgroundColor
        {
            get
            {
                return (Color)GetValue(BackgroundColorProperty);
            }
            set
            {
                SetValue(BackgroundColorProperty, value);
            }
        }
        #endregion

        #region StartPosition

        /// <summary>
        /// Identified the StartPosition dependency property
        /// </summary>
        public static readonly DependencyProperty StartPositionProperty = DependencyProperty.Register(
            "StartPosition",
            typeof(double),
            typeof(CourseGraph2),
            new PropertyMetadata(0.0, (o, e) =>
                                               {
                                                   // Reads the value back through the property, which
                                                   // on entry equals e.NewValue.
                                                   var g = o as CourseGraph2;
                                                   // Uses the course set through the Course property. A
                                                   // time-based course snaps to whole units and raises
                                                   // no StartPositionChanged event.
                                                   if(g.Course!=null && g.Course.IsTimeBased)
                                                   {
                                                       // Writing the rounded value back re-enters this
                                                       // callback once. Rounding that value again changes
                                                       // nothing, so WPF raises no further change and the
                                                       // recursion stops there.
                                                       g.StartPosition = Math.Round(g.StartPosition);
                                                       g._intern.StartPosition = Math.Round(g.StartPosition);

                                                   }
                                                   else
                                                   {
                                                       // Snaps to the nearest multiple of 10 using
                                                       // Math.Round's default to-even midpoint rule. For
                                                       // example, 1234 becomes 1230, 1235 becomes 1240
                                                       // (123.5 rounds to 124) and 1225 becomes 1220 (122.5
                                                       // rounds to 122).
                                                       g.StartPosition = Math.Round(g.StartPosition / 10) * 10;
                                                       // The intern gets the same snapped value, so the
                                                       // drawn marker matches the property.
                                                       g._intern.StartPosition = Math.Round(g.StartPosition / 10) * 10;

                                                       // The point lookup is skipped when no handler is
                                                       // attached.
                                                       if (g.StartPositionChanged != null)
                                                       {
                                                           // The position is divided by 1000 before the lookup,
                                                           // so a snapped 1230 is looked up as 1.23. The event
                                                           // itself still reports 1230.
                                                           var p = g.getPointFromDistance(g.StartPosition / 1000);
                                                           // No event is raised when the intern has no course
                                                           // or the course lookup returns null.
                                                           if (p.HasValue)
                                                           {
                                                               g.StartPositionChanged.Invoke(g.StartPosition, p.Value);
                                                           }
                                                       }
                                                   }
                                               }));

        /// <summary>Description for StartPosition.</summary>
        public double StartPosition
        {
            get
            {
                return (double)GetValue(StartPositionProperty);
            }
            set
            {
                SetValue(StartPositionProperty, value);
            }
        }
        #endregion

        #region TargetPosition

        /// <summary>
        /// Identified the TargetPosition dependency property
        /// </summary>
        public static readonly DependencyProperty TargetPositionProperty = DependencyProperty.Register(
            "TargetPosition",
            typeof(double),
            typeof(CourseGraph2),
            new PropertyMetadata(0.0, (o, e) =>
                {
                    // Same flow as the start position callback, applied to TargetPosition and
                    // TargetPositionChanged.
                    var g = o as CourseGraph2;
                    if(g.Course!=null && g.Course.IsTimeBased)
                    {
                        // For a time-based course this is whole-unit rounding, for example 12.6
                        // becomes 13, and no event is raised.
                        g.TargetPosition = Math.Round(g.TargetPosition);
                        g._intern.TargetPosition = Math.Round(g.TargetPosition);
                    }
                    else
                    {
                        // Snaps to a multiple of 10, for example 987 becomes 990. As with the
                        // start position, the write re-enters this callback once.
                        g.TargetPosition = Math.Round(g.TargetPosition / 10) * 10;
                        g._intern.TargetPosition = Math.Round(g.TargetPosition / 10) * 10;
                        if (g.TargetPositionChanged != null)
                        {
                            // Looks up the point at the snapped value divided by 1000, so 990 is
                            // looked up as 0.99.
                            var p = g.getPointFromDistance(g.TargetPosition / 1000);
                            if (p.HasValue)
                            {
                                g.TargetPositionChanged.Invoke(g.TargetPosition, p.Value);
                            }
                        }
                    }
                }));

        /// <summary>Description for TargetPosition.</summary>
        public double TargetPosition
        {
            get
            {
                return (double)GetValue(TargetPositionProperty);
            }
            set
            {
                SetValue(TargetPositionProperty, value);
            }
        }
        #endregion


        #region ShowPositions

        /// <summary>
        /// Identified the ShowPositions dependency property
        /// </summary>
        public static readonly DependencyProperty ShowPositionsProperty = DependencyProperty.Register(
            "ShowPositions",
            typeof(bool),
            typeof(CourseGraph2),
            new PropertyMetadata(false, (o, e) =>
                                                    {
                                                        (o as CourseGraph2)._intern.ShowPositions = (bool)e.NewValue;
                                                    }));

        /// <summary>
        /// Attached to the model's DataModel while BindToTraining is true. Only a "UserPositions"
        /// change refreshes the intern, and only while the control is visible, so this handler does
        /// not redraw for changes made while it is hidden.
        /// </summary>
        private void DataModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UserPositions" && IsVisible)
            {
                _intern.UserPositionsChanged();
            }
        }
        
        /// <summary>
        /// Attached to the TrainingController while BindToTraining is true. A "CurrentCourse"
        /// change redraws the chart without going through the Course dependency property.
        /// </summary>
        private void TrainingController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentCourse")
            {
                _intern.updateChart();
            }
        }

        /// <summary>Description for ShowPositions.</summary>
        public bool ShowPositions
        {
            get
            {
                return (bool)GetValue(ShowPositionsProperty);
            }
            set
            {
                SetValue(ShowPositionsProperty, value);
            }
        }

        /// <summary>
        /// Connects the control to, or disconnects it from, the application-wide GARVATROModel
        /// instance. WPF calls the callback only when the value actually changes, so setting true
        /// twice does not attach the handlers twice.
        /// </summary>
        public static readonly DependencyProperty BindToTrainingProperty = DependencyProperty.Register(
            "BindToTraining",
            typeof(bool),
            typeof(CourseGraph2),
            new PropertyMetadata(false,(o, e) =>
                 {
                     // Any exception while attaching or detaching is swallowed. The property value
                     // then stays set even though the handlers may not have been attached or
                     // removed.
                     try
                     {
                         var g = o as CourseGraph2;
                         if ((bool)e.NewValue)
                         {
                             // While attached, the model's events hold references to this control,
                             // so the control stays reachable until BindToTraining is set back to
                             // false.
                             GARVATROModel.Instance.TrainingController.PropertyChanged += g.TrainingController_PropertyChanged;
                             GARVATROModel.Instance.DataModel.PropertyChanged += g.DataModel_PropertyChanged;
                         }
                         else if (!(bool)e.NewValue)
                         {
                             // Detaching uses delegates for the same instance methods, so it
                             // removes exactly the handlers added above.
                             GARVATROModel.Instance.TrainingController.PropertyChanged -= g.TrainingController_PropertyChanged;
                             GARVATROModel.Instance.DataModel.PropertyChanged -= g.DataModel_PropertyChanged;
                         }
                     }
                     catch (Exception)
                     {
                     }
                 }));

        /// <summary>Description for BindToTraining.</summary>
        public bool BindToTraining
        {
            get
            {
                return (bool)GetValue(BindToTrainingProperty);
            }
            set
            {
                SetValue(BindToTrainingProperty, value);
            }
        }
        #endregion


        /// <summary>
        /// Identified the ShowStartTargetPositions dependency property
        /// </summary>
        public static readonly DependencyProperty ShowStartTargetPositionsProperty = DependencyProperty.Register(
            "ShowStartTargetPositions",
            typeof(bool),
            typeof(CourseGraph2),
            new PropertyMetadata(false, (o, e) => ((CourseGraph2)o)._intern.ShowStartTargetPositions = (bool)e.NewValue));

        /// <summary>Description for ShowStartTargetPositions.</summary>
        public bool ShowStartTargetPositions
        {
            get { return (bool)GetValue(ShowStartTargetPositionsProperty); }
            set { SetValue(ShowStartTargetPositionsProperty, value); }
        }

        /// <summary>
        /// Identified the EditStartTargetPositions dependency property
        /// </summary>
        public static readonly DependencyProperty EditStartTargetPositionsProperty = DependencyProperty.Register(
            "EditStartTargetPositions",
            typeof(bool),
            typeof(CourseGraph2),
            new PropertyMetadata(false, (o, e) => (o as CourseGraph2)._intern.SetEditStartTargetPositions((bool)e.NewValue)));


        /// <summary>Description for EditStartTargetPositions.</summary>
        public bool EditStartTargetPositions
        {
            // Changes to this flag reach the intern through SetEditStartTargetPositions, a method
            // call rather than a property setter.
            get { return (bool)GetValue(EditStartTargetPositionsProperty); }
            set { SetValue(EditStartTargetPositionsProperty, value); }
        }



        /// <summary>
        /// Identified the ViewScale dependency property
        /// </summary>
        public static readonly DependencyProperty ViewScaleProperty = DependencyProperty.Register(
            "ViewScale",
            typeof(int),
            typeof(CourseGraph2),
            new PropertyMetadata(8, (o, e) => (o as CourseGraph2)._intern.ViewScale = (int)e.NewValue));


        /// <summary>Description for ViewScale.</summary>
        public int ViewScale
        {
            // Defaults to 8. The intern receives a value only once it differs from that default.
            get { return (int) GetValue(ViewScaleProperty); }
            set { SetValue(ViewScaleProperty, value); }
        }


        #region ShowInclinationInHeightProfile

        /// <summary>
        /// Identified the ShowInclinationInHeightProfile dependency property
        /// </summary>
        public static readonly DependencyProperty ShowInclinationInHeightProfileProperty = DependencyProperty.Register(
            "ShowInclinationInHeightProfile",
            typeof(bool),
            typeof(CourseGraph2),
            new PropertyMetadata(true, (o, e) =>
                                                                        {
                                                                            (o as CourseGraph2).
                                                                                _intern.ShowInclinationInHeightProfile =
                                                                                (bool)e.NewValue;
                                                                        }));

        /// <summary>Description for ShowInclinationInHeightProfile.</summary>
        public bool ShowInclinationInHeightProfile
        {
            get
            {
                // Defaults to true. As with the other properties, the intern is told only after a
                // change away from that default.
                return (bool)GetValue(ShowInclinationInHeightProfileProperty);
            }
            set
            {
                SetValue(ShowInclinationInHeightProfileProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Identified the ShowSpeedInHeightProfile dependency property
        /// </summary>
        public static readonly DependencyProperty ShowSpeedInHeightProfileProperty = DependencyProperty.Register(
            "ShowSpeedInHeightProfile",
            typeof(bool),
            typeof(CourseGraph2),
            new PropertyMetadata(false, (o, e) => (o as CourseGraph2)._intern.ShowSpeedInHeightProfile = (bool)e.NewValue));

        /// <summary>Description for ShowSpeedInHeightProfile.</summary>
        public bool ShowSpeedInHeightProfile
        {
            get
            {
                return (bool)GetValue(ShowSpeedInHeightProfileProperty);
            }
            set
            {
                SetValue(ShowSpeedInHeightProfileProperty, value);
            }
        }

        #region LineBrush

        /// <summary>
        /// Identified the LineBrush dependency property
        /// </summary>
        public static readonly DependencyProperty LineBrushProperty = DependencyProperty.Register(
            "LineBrush",
            typeof(Brush),
            typeof(CourseGraph2),
            new PropertyMetadata(Brushes.White, LineBrushChanged));

        /// <summary>Description for LineBrush.</summary>
        public Brush LineBrush
        {
            get { return (Brush)GetValue(LineBrushProperty); }
            set { SetValue(LineBrushProperty, value); }
        }

        /// <summary>
        /// Shared pattern for the three brush properties: the new brush is frozen before the intern
        /// receives it.
        /// </summary>
        private static void LineBrushChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // GetAsFrozen gives a frozen version of the brush, copying it if it is not frozen yet.
            // Later changes to an unfrozen brush set on the property therefore do not reach the
            // intern, and a frozen brush can be used from other threads.
            var b = ((Brush)e.NewValue).GetAsFrozen() as Brush;
            (sender as CourseGraph2)._intern.LineBrush = b;
        }
        #endregion

        #region MinorLineBrush

        /// <summary>
        /// Identified the MinorLineBrush dependency property
        /// </summary>
        public static readonly DependencyProperty MinorLineBrushProperty = DependencyProperty.Register(
            "MinorLineBrush",
            typeof(Brush),
            typeof(CourseGraph2),
            new PropertyMetadata(Brushes.LightGray, MinorLineBrushChanged));

        /// <summary>Description for MinorLineBrush.</summary>
        public Brush MinorLineBrush
        {
            get { return (Brush)GetValue(MinorLineBrushProperty); }
            set { SetValue(MinorLineBrushProperty, value); }
        }

        private static void MinorLineBrushChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Same freezing step as for LineBrush, applied to the minor line brush.
            var b = ((Brush)e.NewValue).GetAsFrozen() as Brush;
            (sender as CourseGraph2)._intern.MinorLineBrush = b;
        }
        #endregion

        #region TextBrush

        /// <summary>
        /// Identified the TextBrush dependency property
        /// </summary>
        public static readonly DependencyProperty TextBrushProperty = DependencyProperty.Register(
            "TextBrush",
            typeof(Brush),
            typeof(CourseGraph2),
            new PropertyMetadata(Brushes.White, TextBrushChanged));

        /// <summary>Description for TextBrush.</summary>
        public Brush TextBrush
        {
            get { return (Brush)GetValue(TextBrushProperty); }
            set { SetValue(TextBrushProperty, value); }
        }

        private static void TextBrushChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Same freezing step, applied to the text brush.
            var b = ((Brush)e.NewValue).GetAsFrozen() as Brush;
            (sender as CourseGraph2)._intern.TextBrush = b;
        }
        #endregion

        #region Course


        /// <summary>
        /// Identified the Course dependency property
        /// </summary>
        public static readonly DependencyProperty CourseProperty = DependencyProperty.Register(
            "Course",
            typeof(Course),
            typeof(CourseGraph2),
            new PropertyMetadata(null, (o, e) => (o as CourseGraph2)._intern.Course = e.NewValue != null ? (Course)e.NewValue : null));


        /// <summary>Description for Course.</summary>
        public Course Course
        {
            // Setting Course hands the course to the intern. The position callbacks read it here
            // to choose between whole-unit and multiple-of-10 snapping.
            get { return (Course)GetValue(CourseProperty); }
            set { SetValue(CourseProperty, value); }
        }
        #endregion

        #endregion

        /// <summary>
        /// Converts a course distance to a 2D point for the course currently held by the intern, or
        /// returns null when none is set. The position callbacks pass their snapped value divided
        /// by 1000.
        /// </summary>
        public Point2D? getPointFromDistance(double x)
        {
            if (_intern.Course != null)
            {
                // Delegates to the static helper on CourseGraph with the intern's course, so the
                // result follows the last Course value pushed to the intern.
                return CourseGraph.getPointFromDistance(_intern.Course, x);
            }
            return null;
        }
    }
}
