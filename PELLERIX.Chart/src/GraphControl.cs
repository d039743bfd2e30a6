/*
 * A templated WPF chart control that places its axes in four side panels by orientation and draws
 * series on a canvas supplied by its template. OnApplyTemplate looks up the named template parts,
 * attaches every series to the chart canvas, and then calls UpdateAxis. UpdateAxis syncs the
 * panels with the Axes collection and records the first left and bottom axes, which series use
 * when they have no axis of their own. Refresh draws the baseline border and then refreshes every
 * axis and every series. DoAutoRefresh merges repeated change requests into a single dispatcher
 * callback at Render priority.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PELLERIX.Chart;
using System.Windows.Threading;
using System.ComponentModel;

namespace PELLERIX.Chart
{
    /// <summary>
    /// These are the parts the control template must supply. OnApplyTemplate clears the chart
    /// canvas's children without a null check, and Refresh uses the border whenever the chart
    /// canvas exists, so the template must contain both of them.
    /// </summary>
    [TemplatePart(Name = ElementChartCanvas, Type = typeof(Canvas))]
    [TemplatePart(Name = ElementAxisGridCanvas, Type = typeof(Canvas))]
    [TemplatePart(Name = ElementChartGrid, Type = typeof(Grid))]
    [TemplatePart(Name = ElementBorder, Type = typeof(Border))]
    [TemplatePart(Name = ElementLeftAxis, Type = typeof(StackPanel))]
    [TemplatePart(Name = ElementRightAxis, Type = typeof(StackPanel))]
    [TemplatePart(Name = ElementTopAxis, Type = typeof(StackPanel))]
    [TemplatePart(Name = ElementBottomAxis, Type = typeof(StackPanel))]
    public class Graph : Control
    {
        #region Constants

        private const string ElementChartCanvas = "PART_chartCanvas";
        private const string ElementAxisGridCanvas = "PART_axisGridCanvas";
        private const string ElementChartGrid = "PART_grid";
        private const string ElementBorder = "PART_border";
        private const string ElementLeftAxis = "PART_LeftAxis";
        private const string ElementRightAxis = "PART_RightAxis";
        private const string ElementTopAxis = "PART_TopAxis";
        private const string ElementBottomAxis = "PART_BottomAxis";

        public const string GraphCategory = "Chart";

        #endregion Constants

        #region Private properties

        /// <summary>
        /// Series draw on chartCanvas, and axes are given axisGridCanvas as their ChartCanvas. All
        /// the part fields stay null until OnApplyTemplate runs, and the methods below test them
        /// before use.
        /// </summary>
        private Canvas chartCanvas;
        private Canvas axisGridCanvas;

        private Grid chartGrid;
        private Border border;
        private StackPanel leftAxisPanel;
        private StackPanel rightAxisPanel;
        private StackPanel topAxisPanel;
        private StackPanel bottomAxisPanel;

        /// <summary>
        /// Both collections are created once in the constructor and bound to this graph. Axes and
        /// Series return these same instances, so callers change their contents but never replace
        /// them.
        /// </summary>
        private AxisCollection _axes;
        private SeriesCollection _series;

        #endregion Private properties

        #region Dependency Properties

        /// <summary>
        /// The change callback is empty, so switching AutoRefresh back to true does not by itself
        /// redraw anything that was missed while it was off.
        /// </summary>
        public static readonly DependencyProperty AutoRefreshProperty =
            DependencyProperty.Register(
            "AutoRefresh",
            typeof(bool),
            typeof(Graph),
            new PropertyMetadata(true,
            (o, e) => { }));

        /// <summary>
        /// Changing BaseLines or BaseLineBrush schedules a deferred refresh, because the border's
        /// visibility, brush and thickness are only set inside Refresh.
        /// </summary>
        public static readonly DependencyProperty BaseLinesProperty =
            DependencyProperty.Register(
            "BaseLines",
            typeof(bool),
            typeof(Graph),
            new PropertyMetadata(true, (o, e) =>
            {
                (o as Graph).DoAutoRefresh();
            }));

        public static readonly DependencyProperty BaseLineBrushProperty =
            DependencyProperty.Register(
            "BaseLineBrush",
            typeof(Brush),
            typeof(Graph),
            new PropertyMetadata(Brushes.Black, (o, e) =>
            { 
                (o as Graph).DoAutoRefresh();
            }));

        /// <summary>
        /// No change callback is registered here, so setting GraphBrackground does not schedule a
        /// refresh.
        /// </summary>
        public static readonly DependencyProperty GraphBrackgroundProperty =
            DependencyProperty.Register(
            "GraphBrackground",
            typeof(Brush),
            typeof(Graph),
            new PropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// FirstLeftAxis and FirstBottomAxis are dependency properties so that bindings see
        /// changes. Only UpdateAxis writes them, through the internal setters.
        /// </summary>
        public static readonly DependencyProperty FirstLeftAxisProperty =
            DependencyProperty.Register(
            "FirstLeftAxis",
            typeof(Axis),
            typeof(Graph),
            new PropertyMetadata(null));

        public static readonly DependencyProperty FirstBottomAxisProperty =
            DependencyProperty.Register(
            "FirstBottomAxis",
            typeof(Axis),
            typeof(Graph),
            new PropertyMetadata(null));

        #endregion Dependency Propertyes

        #region Propertyes

        public AxisCollection Axes
        {
            get { return _axes; }
        }

        public SeriesCollection Series
        {
            get { return _series; }
        }

        #endregion Propertyes

        #region Constructors

        static Graph()
        {
            // Points the default style key at Graph, so the control takes its template from the
            // theme style keyed by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Graph), new FrameworkPropertyMetadata(typeof(Graph)));
        }

        public Graph()
        {
            _axes = new AxisCollection(this);
            _series = new SeriesCollection(this);

            // The handler is attached to the control's own SizeChanged event. Each resize calls
            // Refresh synchronously rather than through DoAutoRefresh.
            SizeChanged += new SizeChangedEventHandler(chartCanvas_SizeChanged);
        }

        #endregion Constructors

        #region Public Methods

        [Category(GraphCategory)]
        public bool AutoRefresh
        {
            get { return (bool)GetValue(AutoRefreshProperty); }
            set { SetValue(AutoRefreshProperty, value); }
        }

        [Category(GraphCategory)]
        public bool BaseLines
        {
            get { return (bool)GetValue(BaseLinesProperty); }
            set { SetValue(BaseLinesProperty, value); }
        }

        [Category(GraphCategory)]
        public Brush BaseLineBrush
        {
            get { return (Brush)GetValue(BaseLineBrushProperty); }
            set { SetValue(BaseLineBrushProperty, value); }
        }

        [Category(GraphCategory)]
        public Brush GraphBrackground
        {
            get { return (Brush)GetValue(GraphBrackgroundProperty); }
            set { SetValue(GraphBrackgroundProperty, value); }
        }

        /// <summary>
        /// An axis counts only if its orientation matches and it is Visible. Hidden and Collapsed
        /// axes do not count, so their side of the baseline border gets zero thickness.
        /// </summary>
        public bool HasLeftAxis
        {
            get
            {
                foreach (var axis in _axes)
                    if (axis.Orientation == Axis.OrientationEnum.Left && axis.Visibility == Visibility.Visible)
                        return true;
                return false;
            }
        }

        public bool HasRightAxis
        {
            get
            {
                foreach (var axis in _axes)
                    if (axis.Orientation == Axis.OrientationEnum.Right && axis.Visibility == Visibility.Visible)
                        return true;
                return false;
            }
        }

        public bool HasTopAxis
        {
            get
            {
                foreach (var axis in _axes)
                    if (axis.Orientation == Axis.OrientationEnum.Top && axis.Visibility == Visibility.Visible)
                        return true;
                return false;
            }
        }

        public bool HasBottomAxis
        {
            get
            {
                foreach (var axis in _axes)
                    if (axis.Orientation == Axis.OrientationEnum.Bottom && axis.Visibility == Visibility.Visible)
                        return true;
                return false;
            }
        }

        public Axis FirstLeftAxis
        {
            get { return (Axis)GetValue(FirstLeftAxisProperty); }
            internal set { SetValue(FirstLeftAxisProperty, value); }
        }

        public Axis FirstBottomAxis
        {
            get { return (Axis)GetValue(FirstBottomAxisProperty); }
            internal set { SetValue(FirstBottomAxisProperty, value); }
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Returns false without doing anything before the template is applied. Otherwise it runs a
        /// removal pass on each panel, then a placement pass over _axes, and returns true if any
        /// axis was detached or attached. When it returns true it has already refreshed.
        /// </summary>
        internal bool UpdateAxis()
        {
            if (axisGridCanvas == null ||
                bottomAxisPanel == null ||
                topAxisPanel == null ||
                leftAxisPanel == null ||
                rightAxisPanel == null)
                return false;

            bool update = false;
            var UpdateRequired = new List<UIElement>();

            // Each panel is expected to hold only Axis instances. The cast result is dereferenced
            // whenever the axis is no longer in _axes or its orientation has changed.
            foreach (UIElement item in leftAxisPanel.Children)
            {
                var axis = item as Axis;
                if ((!_axes.Contains(axis)) || (axis.Orientation != Axis.OrientationEnum.Left))
                {
                    axis.ChartCanvas = null;
                    axis.ParentGraph = null;
                    UpdateRequired.Add(item);
                    update = true;
                }
            }

            // Removal happens after the loop ends, because removing from Children while
            // enumerating it would invalidate the enumerator.
            foreach (var item in UpdateRequired)
            {
                leftAxisPanel.Children.Remove(item);
            }
            // The same list is reused for each panel's pass, so it is cleared before the next
            // panel is scanned.
            UpdateRequired.Clear();

            foreach (UIElement item in rightAxisPanel.Children)
            {
                var axis = item as Axis;
                if ((!_axes.Contains(axis)) || (axis.Orientation != Axis.OrientationEnum.Right))
                {
                    UpdateRequired.Add(item);
                    axis.ChartCanvas = null;
                    axis.ParentGraph = null;
                    update = true;
                }
            }

            foreach (var item in UpdateRequired)
            {
                rightAxisPanel.Children.Remove(item);
            }
            UpdateRequired.Clear();

            foreach (UIElement item in topAxisPanel.Children)
            {
                var axis = item as Axis;
                if ((!_axes.Contains(axis)) || (axis.Orientation != Axis.OrientationEnum.Top))
                {
                    UpdateRequired.Add(item);
                    axis.ChartCanvas = null;
                    axis.ParentGraph = null;
                    update = true;
                }
            }

            foreach (var item in UpdateRequired)
            {
                topAxisPanel.Children.Remove(item);
            }
            UpdateRequired.Clear();

            // This is the same removal pass as above, for the bottom panel.
            foreach (UIElement item in bottomAxisPanel.Children)
            {
                var axis = item as Axis;
                if ((!_axes.Contains(axis)) || (axis.Orientation != Axis.OrientationEnum.Bottom))
                {
                    UpdateRequired.Add(item);
                    ((Axis)item).ChartCanvas = null;
                    ((Axis)item).ParentGraph = null;
                    update = true;
                }
            }

            foreach (var item in UpdateRequired)
            {
                bottomAxisPanel.Children.Remove(item);
            }

            Axis leftAxis = null;
            Axis bottomAxis = null;
            Axis rightAxis = null;
            Axis topAxis = null;

            foreach (Axis a in _axes)
            {
                // An axis is placed only if it is in no panel at all. An axis whose orientation
                // changed, say from Left to Right, was removed in the left pass, so it lands here
                // and is added to the right panel and attached again.
                if ((!(leftAxisPanel.Children.Contains(a))) && (!(rightAxisPanel.Children.Contains(a))) && (!(topAxisPanel.Children.Contains(a))) && (!(bottomAxisPanel.Children.Contains(a))))
                {
                    switch (a.Orientation)
                    {
                        case Axis.OrientationEnum.Bottom:
                            bottomAxisPanel.Children.Add(a);
                            break;
                        case Axis.OrientationEnum.Top:
                            topAxisPanel.Children.Add(a);
                            break;
                        case Axis.OrientationEnum.Left:
                            leftAxisPanel.Children.Add(a);
                            break;
                        case Axis.OrientationEnum.Right:
                            rightAxisPanel.Children.Add(a);
                            break;
                    }
                    a.ParentGraph = this;
                    a.ChartCanvas = axisGridCanvas;
                    update = true;
                }

                // The first axis of each orientation, in collection order, wins. For example, with
                // axes [A Left, B Bottom, C Left], FirstLeftAxis is A and FirstBottomAxis is B.
                // This check runs for every axis, whether or not it was just placed.
                switch (a.Orientation)
                {
                    case Axis.OrientationEnum.Bottom:
                        if (bottomAxis == null) bottomAxis = a;
                        break;
                    case Axis.OrientationEnum.Top:
                        if (topAxis == null) topAxis = a;
                        break;
                    case Axis.OrientationEnum.Left:
                        if (leftAxis == null) leftAxis = a;
                        break;
                    case Axis.OrientationEnum.Right:
                        if (rightAxis == null) rightAxis = a;
                        break;
                }
            }

            // Each property is compared first, so it is written only when the chosen axis differs.
            if (FirstLeftAxis != leftAxis) FirstLeftAxis = leftAxis;
            if (FirstBottomAxis != bottomAxis) FirstBottomAxis = bottomAxis;

            // The chart canvas is emptied before the synchronous Refresh so that series redraw
            // from a blank canvas against the new axis layout.
            if (update)
            {
                if (chartCanvas != null)
                    chartCanvas.Children.Clear();

                Refresh();
            }
            return update;
        }

        /// <summary>
        /// Before the template is applied, chartCanvas is still null. OnApplyTemplate therefore
        /// calls this again for every series to hand them the real canvas. Defaults are taken only
        /// for axes the series leaves null. AddLogicalChild puts the series into the graph's
        /// logical tree.
        /// </summary>
        internal void AddSeries(Series s)
        {
            s.ChartCanvas = chartCanvas;
            s.ParentGraph = this;
            if (s.XAxis == null)
                s.XAxis = FirstBottomAxis;
            if (s.YAxis == null)
                s.YAxis = FirstLeftAxis;
            AddLogicalChild(s);
        }

        /// <summary>
        /// The whole canvas is cleared, not just the removed series' visuals, so the remaining
        /// series redraw on the deferred refresh.
        /// </summary>
        internal void RemoveSeries(Series s)
        {
            s.Remove();
            s.ChartCanvas = null;
            s.ParentGraph = null;
            RemoveLogicalChild(s);
            if (chartCanvas != null)
                chartCanvas.Children.Clear();

            DoAutoRefresh();
        }

        /// <summary>
        /// Each series is detached, but _series itself is not emptied here.
        /// </summary>
        internal void ClearSeries()
        {
            foreach (var s in _series)
            {
                s.Remove();
                s.ChartCanvas = null;
                s.ParentGraph = null;
                RemoveLogicalChild(s);
            }
            if (chartCanvas != null)
                chartCanvas.Children.Clear();

            DoAutoRefresh();
        }

        /// <summary>
        /// At most one refresh is queued at a time. While a queued operation is pending or
        /// executing, further calls are dropped. For example, changing BaseLines and then
        /// BaseLineBrush in one handler produces a single Refresh at Render priority.
        /// </summary>
        internal void DoAutoRefresh()
        {
            if (AutoRefresh)
            {
                if (RefreshOperation == null || RefreshOperation.Status == DispatcherOperationStatus.Completed)
                {
                    RefreshOperation =
                            Dispatcher.BeginInvoke(new Action(() => Refresh()),
                                DispatcherPriority.Render);
                }
            }
        }

        /// <summary>
        /// This holds the last queued refresh, and DoAutoRefresh checks its Status to decide
        /// whether to queue another.
        /// </summary>
        private DispatcherOperation RefreshOperation;
        #endregion Internal Methods

        #region Event Handlers

        /// <summary>
        /// Does nothing until the template supplies a chart canvas. With left and bottom axes
        /// visible, the border thickness is (1,0,0,1), which draws only the left and bottom
        /// baselines.
        /// </summary>
        public void Refresh()
        {
            if (chartCanvas != null)
            {
                if (BaseLines)
                {
                    border.BorderBrush = BaseLineBrush;
                    border.BorderThickness = new Thickness(HasLeftAxis ? 1 : 0, HasTopAxis ? 1 : 0, HasRightAxis ? 1 : 0, HasBottomAxis ? 1 : 0);
                    border.Visibility = System.Windows.Visibility.Visible;
                }
                else border.Visibility = System.Windows.Visibility.Collapsed;

                foreach (var a in _axes)
                {
                    a.Refresh();
                }

                // Series defaults are filled in again here because AddSeries may have run before
                // UpdateAxis chose the first axes, which would leave XAxis or YAxis null.
                foreach (var s in _series)
                {
                    if (s.XAxis == null)
                        s.XAxis = FirstBottomAxis;
                    if (s.YAxis == null)
                        s.YAxis = FirstLeftAxis;
                    s.Refresh();
                }
            }
        }

        /// <summary>
        /// The steps are ordered: look up the parts, attach the series to the new canvas, and then
        /// place the axes. If UpdateAxis changed nothing, it did not refresh, so Refresh is called
        /// here to make sure one refresh happens either way.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            border = GetTemplateChild(ElementBorder) as Border;
            chartCanvas = GetTemplateChild(ElementChartCanvas) as Canvas;
            chartGrid = GetTemplateChild(ElementChartGrid) as Grid;
            chartCanvas.Children.Clear();
            axisGridCanvas = GetTemplateChild(ElementAxisGridCanvas) as Canvas;

            leftAxisPanel = GetTemplateChild(ElementLeftAxis) as StackPanel;
            rightAxisPanel = GetTemplateChild(ElementRightAxis) as StackPanel;
            topAxisPanel = GetTemplateChild(ElementTopAxis) as StackPanel;
            bottomAxisPanel = GetTemplateChild(ElementBottomAxis) as StackPanel;

            foreach (var s in _series)
            {
                AddSeries(s);
            }

            if (!UpdateAxis())
                Refresh();
        }

        /// <summary>
        /// The handler name notwithstanding, the constructor attaches this to the control's own
        /// SizeChanged event.
        /// </summary>
        private void chartCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Refresh();
        }

        #endregion Event handlers
    }

    /// <summary>
    /// Converts a boxed numeric value to double by matching its exact runtime type, since unboxing
    /// requires the exact type. A boxed int 5 gives 5.0. Decimal, strings, null and any other type
    /// give 0. Large long or ulong values may lose precision when converted to double.
    /// </summary>
    internal static class Helper
    {
        public static double CastValueToDouble(object val)
        {
            switch (val)
            {
                case double d: return d;
                case float f: return f;
                case long l: return l;
                case int i: return i;
                case short s: return s;
                case ulong u: return u;
                case uint ui: return ui;
                case ushort us: return us;
                case byte b: return b;
                case sbyte sb: return sb;
                default: return 0;
            }
        }
    }
}
