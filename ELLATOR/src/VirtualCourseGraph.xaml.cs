/*
 * Wraps an inner course chart object in a WPF user control and exposes its settings as dependency
 * properties. Each property-changed callback forwards the new value to the inner object, so the
 * inner object's state follows the control's properties. Start and target positions are snapped
 * before they are forwarded. For courses that are not time-based, they are also reported through
 * events together with the matching course point. Setting BindToTraining subscribes the control to
 * the shared model's change notifications, which then drive chart updates, and AppClosed disposes
 * the inner object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using GARVATRO.CourseManager;
using GARVATRO.DataModel;
using GARVATRO.Database;
using Infragistics.Windows.Charts;
using System.ComponentModel;
using Infragistics.Windows.DataPresenter;
using Infragistics.Controls.Charts;
using System.Windows.Media.Effects;
using Infragistics.Controls.Primitives;
using GARVATRO;
using WMGeo;
using Infragistics;
using PELLERIX.CommonPCL;

namespace GARVATRO
{
    public partial class VirtualCourseGraph : UserControl
    {
        /// <summary>
        /// Inner chart object created in the constructor and disposed in AppClosed. Every property
        /// callback below writes through to it without a null check.
        /// </summary>
        VirtualCourseGraphIntern _intern;

        public VirtualCourseGraph()
        {
            // InitializeComponent creates layoutRoot from the XAML, so it has to run before the
            // inner container is added to it.
            InitializeComponent();
            _intern = new VirtualCourseGraphIntern();
            layoutRoot.Children.Add(_intern.Container);
        }

        /// <summary>
        /// Disposes the inner object. The property callbacks keep writing to it afterwards, so this
        /// belongs at the end of the control's use.
        /// </summary>
        public void AppClosed()
        {
            _intern.Dispose();
        }

        /// <summary>
        /// Both trace helpers have empty bodies, so the calls do nothing at run time. NoInlining
        /// keeps each call from being inlined into its caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private void TraceFuncIn(string msg)
        { 
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private void TraceFuncOut(string msg)
        {
        }

        /// <summary>
        /// Raised only for courses that are not time-based, only when a handler is attached, and
        /// only when a course point is found for the position.
        /// </summary>
        public event PositionChangedHandler StartPositionChanged;
        public event PositionChangedHandler TargetPositionChanged;

        /// <summary>
        /// Receives the snapped position as stored in the property, and the course point found for
        /// that value divided by 1000.
        /// </summary>
        public delegate void PositionChangedHandler(double distance, Point2D point);

        public static readonly DependencyProperty StartPositionProperty =
        DependencyProperty.Register("StartPosition", typeof(Double), typeof(VirtualCourseGraph), new System.Windows.PropertyMetadata((Double)0.0,
            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
                TraceFuncIn("");
                VirtualCourseGraph obj = o as VirtualCourseGraph;
                // Time-based courses snap to whole numbers and raise no event, while other courses
                // snap to multiples of 10. Math.Round rounds halves to even, so 1234 becomes 1230,
                // and 1225 becomes 1220 because 122.5 rounds to 122.
                if (obj.Course != null && obj.Course.IsTimeBased)
                {
                    // Writing the property from its own callback re-enters the callback once with
                    // the snapped value. That nested call changes nothing more, since WPF skips
                    // the callback for an equal value, so the recursion stops there. For an
                    // unsnapped value the nested call forwards the value and raises the event
                    // first, and then this outer call does both again.
                    obj.StartPosition = Math.Round(obj.StartPosition);
                    obj._intern.StartPosition = Math.Round(obj.StartPosition);
                }
                else
                {
                    obj.StartPosition = Math.Round(obj.StartPosition / 10) * 10;
                    obj._intern.StartPosition = Math.Round(obj.StartPosition / 10) * 10;

                    if (obj.StartPositionChanged != null)
                    {
                        // The lookup returns null when no course is loaded, and then no event is
                        // raised.
                        Point2D? point = obj.getPointFromDistance(obj.StartPosition / 1000);
                        if (point != null)
                            obj.StartPositionChanged(obj.StartPosition, point.Value);
                    }
                }
                TraceFuncOut("");
            }));

        public double StartPosition
        {
            get { return (Double)GetValue(StartPositionProperty); }
            set { SetValue(StartPositionProperty, value); }
        }

        /// <summary>
        /// Same snapping, re-entry and event rules as StartPosition, applied to the target position
        /// and TargetPositionChanged.
        /// </summary>
        public static readonly DependencyProperty TargetPositionProperty =
        DependencyProperty.Register("TargetPosition", typeof(Double), typeof(VirtualCourseGraph), new System.Windows.PropertyMetadata((Double)0.0,
            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
                TraceFuncIn("");
                VirtualCourseGraph obj = o as VirtualCourseGraph;
                if (obj.Course != null && obj.Course.IsTimeBased)
                {
                    obj.TargetPosition = Math.Round(obj.TargetPosition);
                    obj._intern.TargetPosition = Math.Round(obj.TargetPosition);
                }
                else
                {
                    obj.TargetPosition = Math.Round(obj.TargetPosition / 10) * 10;
                    obj._intern.TargetPosition = Math.Round(obj.TargetPosition / 10) * 10;

                    if (obj.TargetPositionChanged != null)
                    {
                        Point2D? point = obj.getPointFromDistance(obj.TargetPosition / 1000);
                        if (point != null)
                            obj.TargetPositionChanged(obj.TargetPosition, point.Value);
                    }
                }
                TraceFuncOut("");
            }));

        public double TargetPosition
        {
            get { return (Double)GetValue(TargetPositionProperty); }
            set { SetValue(TargetPositionProperty, value); }
        }


        /// <summary>
        /// Only UserPositions changes reach the inner object, and only while the control is
        /// visible. Changes that arrive while it is hidden are not forwarded.
        /// </summary>
        private void DataModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UserPositions" && this.IsVisible)
                _intern.UserPositionsChanged();
        }

        private void TrainingController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new current course on the training controller triggers updateChart on the inner
            // object. This control's own Course property is not touched here.
            if (e.PropertyName == "CurrentCourse")
            {
                TraceFuncIn("CurrentCourse");
                _intern.updateChart();
                TraceFuncOut("CurrentCourse");
            }
        }

        public static readonly DependencyProperty ShowPositionsProperty =
        DependencyProperty.Register("ShowPositions", typeof(bool), typeof(VirtualCourseGraph), new System.Windows.PropertyMetadata(false,
            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
                TraceFuncIn("");
                (o as VirtualCourseGraph)._intern.ShowPositions = (bool)e.NewValue;
                TraceFuncOut("");
            }));

        public bool ShowPositions
        {
            get { return (Boolean)GetValue(ShowPositionsProperty); }
            set { SetValue(ShowPositionsProperty, value); }
        }

        /// <summary>
        /// The callback runs only when the value actually changes, so true adds each handler once
        /// and false removes it. While subscribed, the shared model instance holds references to
        /// this control through the handlers, and setting false releases them.
        /// </summary>
        public static readonly DependencyProperty BindToTrainingProperty =
        DependencyProperty.Register("BindToTraining", typeof(bool), typeof(VirtualCourseGraph), new System.Windows.PropertyMetadata(false,
            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
                TraceFuncIn("");
                // Any exception from the casts or the subscription is caught and dropped, and the
                // property keeps its new value either way.
                try
                {
                    VirtualCourseGraph obj = o as VirtualCourseGraph;
                    if ((bool)e.NewValue == true)
                    {
                        ((PropertyNotifyBase)GARVATROModel.Instance.TrainingController).PropertyChanged += obj.TrainingController_PropertyChanged;
                        ((PropertyNotifyBase)GARVATROModel.Instance.DataModel).PropertyChanged += obj.DataModel_PropertyChanged;
                    }
                    else if ((bool)e.NewValue == false)
                    {
                        ((PropertyNotifyBase)GARVATROModel.Instance.TrainingController).PropertyChanged -= obj.TrainingController_PropertyChanged;
                        ((PropertyNotifyBase)GARVATROModel.Instance.DataModel).PropertyChanged -= obj.DataModel_PropertyChanged;
                    }
                }
                catch (Exception)
                {
                }
                TraceFuncOut("");
            }));

        public bool BindToTraining
        {
            get { return (Boolean)GetValue(BindToTrainingProperty); }
            set { SetValue(BindToTrainingProperty, value); }
        }

        public static readonly DependencyProperty ShowStartTargetPositionsProperty =
        DependencyProperty.Register("ShowStartTargetPositions", typeof(bool), typeof(VirtualCourseGraph), new System.Windows.PropertyMetadata(false,
            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
                TraceFuncIn("");
                ((VirtualCourseGraph)o)._intern.ShowStartTargetPositions = (bool)e.NewValue;
                TraceFuncOut("");
            }));

        public bool ShowStartTargetPositions
        {
            get { return (Boolean)GetValue(ShowStartTargetPositionsProperty); }
            set { SetValue(ShowStartTargetPositionsProperty, value); }
        }

        public static readonly DependencyProperty EditStartTargetPositionsProperty =
        DependencyProperty.Register("EditStartTargetPositions", typeof(bool), typeof(VirtualCourseGraph), new System.Windows.PropertyMetadata(false,
            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
                TraceFuncIn("");
                (o as VirtualCourseGraph)._intern.SetEditStartTargetPositions((bool)e.NewValue);
                TraceFuncOut("");
            }));

        public bool EditStartTargetPositions
        {
            get { return (Boolean)GetValue(EditStartTargetPositionsProperty); }
            set { SetValue(EditStartTargetPositionsProperty, value); }
        }

        /// <summary>
        /// The default scale is 8, and any new value is passed on unchecked.
        /// </summary>
        public static readonly DependencyProperty ViewScaleProperty =
        DependencyProperty.Register("ViewScale", typeof(int), typeof(VirtualCourseGraph), new System.Windows.PropertyMetadata(8,
            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
                TraceFuncIn("");
                (o as VirtualCourseGraph)._intern.ViewScale = (int)e.NewValue;
                TraceFuncOut("");
            }));

        public int ViewScale
        {
            get { return (int)GetValue(ViewScaleProperty); }
            set { SetValue(ViewScaleProperty, value); }
        }

        /// <summary>
        /// Defaults to true, while every other bool flag in this control defaults to false.
        /// </summary>
        public static readonly DependencyProperty ShowInclinationInHeightProfileProperty =
        DependencyProperty.Register("ShowInclinationInHeightProfile", typeof(bool), typeof(VirtualCourseGraph), new System.Windows.PropertyMetadata(true,
            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
                TraceFuncIn("");
                (o as VirtualCourseGraph)._intern.ShowInclinationInHeightProfile = (bool)e.NewValue;
                TraceFuncOut("");
            }));

        public bool ShowInclinationInHeightProfile
        {
            get { return (bool)GetValue(ShowInclinationInHeightProfileProperty); }
            set { SetValue(ShowInclinationInHeightProfileProperty, value); }
        }

        public static readonly DependencyProperty ShowSpeedInHeightProfileProperty =
        DependencyProperty.Register("ShowSpeedInHeightProfile", typeof(bool), typeof(VirtualCourseGraph), new System.Windows.PropertyMetadata(false,
            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
                TraceFuncIn("");
                (o as VirtualCourseGraph)._intern.ShowSpeedInHeightProfile = (bool)e.NewValue;
                TraceFuncOut("");
            }));

        public bool ShowSpeedInHeightProfile
        {
            get { return (bool)GetValue(ShowSpeedInHeightProfileProperty); }
            set { SetValue(ShowSpeedInHeightProfileProperty, value); }
        }

        public static readonly DependencyProperty LineBrushProperty =
        DependencyProperty.Register("LineBrush", typeof(Brush), typeof(VirtualCourseGraph), new System.Windows.PropertyMetadata(Brushes.White,LineBrushChanged));

        public Brush LineBrush
        {
            get { return (Brush)GetValue(LineBrushProperty); }
            set { SetValue(LineBrushProperty, value); }
        }

        /// <summary>
        /// The brush is frozen before it is handed on. GetAsFrozen returns a frozen version, so
        /// later edits to the brush set here do not reach the inner object. The new value must not
        /// be null, since GetAsFrozen is called on it directly.
        /// </summary>
        private static void LineBrushChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            TraceFuncIn("");
            Brush tmp = ((Brush)((Brush)e.NewValue).GetAsFrozen());
            (sender as VirtualCourseGraph)._intern.LineBrush = tmp;
            TraceFuncOut("");
        }

        public static readonly DependencyProperty MinorLineBrushProperty =
        DependencyProperty.Register("MinorLineBrush", typeof(Brush), typeof(VirtualCourseGraph), new System.Windows.PropertyMetadata(Brushes.LightGray,MinorLineBrushChanged));

        /// <summary>
        /// Same freezing and non-null rule as LineBrushChanged, applied to the minor line brush.
        /// </summary>
        private static void MinorLineBrushChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            TraceFuncIn("");
            Brush tmp = ((Brush)((Brush)e.NewValue).GetAsFrozen());
            (sender as VirtualCourseGraph)._intern.MinorLineBrush = tmp;
            TraceFuncOut("");
        }

        public Brush MinorLineBrush
        {
            get { return (Brush)GetValue(MinorLineBrushProperty); }
            set { SetValue(MinorLineBrushProperty, value); }
        }

        public static readonly DependencyProperty TextBrushProperty =
        DependencyProperty.Register("TextBrush", typeof(Brush), typeof(VirtualCourseGraph), new System.Windows.PropertyMetadata(Brushes.White,TextBrushChanged));

        /// <summary>
        /// Same freezing and non-null rule as LineBrushChanged, applied to the text brush.
        /// </summary>
        private static void TextBrushChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            TraceFuncIn("");
            Brush tmp = ((Brush)((Brush)e.NewValue).GetAsFrozen());
            (sender as VirtualCourseGraph)._intern.TextBrush = tmp;
            TraceFuncOut("");
        }

        public Brush TextBrush
        {
            get { return (Brush)GetValue(TextBrushProperty); }
            set { SetValue(TextBrushProperty, value); }
        }

        public static readonly DependencyProperty CourseProperty =
        DependencyProperty.Register("Course", typeof(GARVATRO.CourseManager.Course), typeof(VirtualCourseGraph), new System.Windows.PropertyMetadata(null,
            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
                // The trace message is the course name, or the text null when the course is
                // cleared. A null course is passed to the inner object as is.
                TraceFuncIn((e.NewValue != null) ? ((GARVATRO.CourseManager.Course)e.NewValue).Name: "null");
                (o as VirtualCourseGraph)._intern.Course = (e.NewValue != null) ? (GARVATRO.CourseManager.Course)e.NewValue : null;
                TraceFuncOut("");
            }));

        public GARVATRO.CourseManager.Course Course
        {
            get { return (GARVATRO.CourseManager.Course)GetValue(CourseProperty); }
            set { SetValue(CourseProperty, value); }
        }


        /// <summary>
        /// Looks up the course point for distance x through CourseGraph, using the inner object's
        /// course, which the Course callback keeps equal to this control's Course. The position
        /// callbacks pass their value divided by 1000. With no course it returns null. With a
        /// course it returns the lookup result directly, so TraceFuncOut runs only on the null
        /// path.
        /// </summary>
        public Point2D? getPointFromDistance(double x)
        {
            TraceFuncIn("");
            if (_intern.Course != null) return CourseGraph.getPointFromDistance(_intern.Course, x);
            TraceFuncOut("");
            return null;

        }

    }
}
