// Stand-in for the Infragistics WPF controls 18.1 (not served): the series of the XamDataChart
// family (scatter, category, overlay and shape series) with the members the chart source of
// InfragisticsWPF.Controls.Charts.XamDataChart.Parts builds on. Series hold their settings and read their data
// columns from ItemsSource; rendering computes nothing visible.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Infragistics.Controls.Charts
{
    public enum MarkerType { Unset, None, Automatic, Circle, Triangle, Pyramid, Square, Diamond, Pentagon, Hexagon, Tetragram, Pentagram, Hexagram }

    public enum CategorySeriesMarkerCollisionAvoidance { None, Omit }

    public enum CategoryTransitionInMode { Auto, FromZero, SweepFromLeft, SweepFromRight, SweepFromTop, SweepFromBottom, SweepFromCenter, AccordionFromLeft, AccordionFromRight, AccordionFromTop, AccordionFromBottom, Expand, SweepFromCategoryAxisMinimum, SweepFromCategoryAxisMaximum, SweepFromValueAxisMinimum, SweepFromValueAxisMaximum, AccordionFromCategoryAxisMinimum, AccordionFromCategoryAxisMaximum, AccordionFromValueAxisMinimum, AccordionFromValueAxisMaximum }

    public enum TransitionInSpeedType { Auto, Normal, ValueScaled, IndexScaled, Random }

    public enum TrendLineType { None, LinearFit, QuadraticFit, CubicFit, QuarticFit, QuinticFit, LogarithmicFit, ExponentialFit, PowerLawFit, SimpleAverage, ExponentialAverage, ModifiedAverage, CumulativeAverage, WeightedAverage }

    public abstract class Series : Control, INotifyPropertyChanged
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(Series), new PropertyMetadata(null, (d, e) => ((Series)d).OnItemsSourceChanged((IEnumerable)e.NewValue)));
        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register(
            "Brush", typeof(Brush), typeof(Series), new PropertyMetadata(null, (d, e) => ((Series)d).OnBrushChanged(e)));
        public static readonly DependencyProperty ActualBrushProperty = DependencyProperty.Register(
            "ActualBrush", typeof(Brush), typeof(Series), new PropertyMetadata(null, OnSeriesPropertyChanged));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(object), typeof(Series), new PropertyMetadata(null, OnSeriesPropertyChanged));
        public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register(
            "Thickness", typeof(double), typeof(Series), new PropertyMetadata(1.5, OnSeriesPropertyChanged));
        public static readonly DependencyProperty IsHighlightingEnabledProperty = DependencyProperty.Register(
            "IsHighlightingEnabled", typeof(bool), typeof(Series), new PropertyMetadata(false, OnSeriesPropertyChanged));
        public static readonly DependencyProperty IsTransitionInEnabledProperty = DependencyProperty.Register(
            "IsTransitionInEnabled", typeof(bool), typeof(Series), new PropertyMetadata(false, OnSeriesPropertyChanged));

        internal const string FastItemsSourcePropertyName = "FastItemsSource";
        internal const string ActualBrushPropertyName = "ActualBrush";

        private IFastItemsSource fastItemsSource;
        private SeriesView view;

        protected Series()
        {
            SeriesInteractionManager = new SeriesInteractionManagerStandIn();
        }

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public Brush Brush { get { return (Brush)GetValue(BrushProperty); } set { SetValue(BrushProperty, value); } }
        public Brush ActualBrush { get { return (Brush)GetValue(ActualBrushProperty); } }
        public object Title { get { return GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public double Thickness { get { return (double)GetValue(ThicknessProperty); } set { SetValue(ThicknessProperty, value); } }
        public bool IsHighlightingEnabled { get { return (bool)GetValue(IsHighlightingEnabledProperty); } set { SetValue(IsHighlightingEnabledProperty, value); } }
        public bool IsTransitionInEnabled { get { return (bool)GetValue(IsTransitionInEnabledProperty); } set { SetValue(IsTransitionInEnabledProperty, value); } }

        /// <summary>The chart the series belongs to, set when it is added to the chart's Series.</summary>
        public SeriesViewer SeriesViewer { get; internal set; }
        public XamDataChart Chart { get { return SeriesViewer as XamDataChart; } }

        internal IFastItemsSource FastItemsSource
        {
            get { return fastItemsSource; }
            private set
            {
                IFastItemsSource old = fastItemsSource;
                FastItemsSource oldSource = old as FastItemsSource;
                if (oldSource != null) { oldSource.Event -= FastItemsSource_Event; oldSource.Detach(); }
                fastItemsSource = value;
                if (value != null) value.Event += FastItemsSource_Event;
                RaisePropertyChanged(FastItemsSourcePropertyName, old, value);
            }
        }

        internal SeriesInteractionManagerStandIn SeriesInteractionManager { get; }

        internal SeriesView View
        {
            get
            {
                if (view == null) view = CreateView();
                return view;
            }
        }

        /// <summary>Whether the series can colour negative values apart.</summary>
        internal virtual bool IsNegativeColorSupported { get { return false; } }
        internal virtual void SetNegativeColors(Brush negativeBrush, Brush negativeOutline) { }

        /// <summary>Whether the series is plotted against the axis.</summary>
        internal virtual bool UsesAxis(Axis axis) { return false; }

        /// <summary>The range of the series' values along the axis; null when it has none.</summary>
        internal virtual AxisRange GetRange(Axis axis) { return null; }

        /// <summary>The value percent-change axes measure against: the series' first value.</summary>
        internal virtual double GetReferenceValue() { return double.NaN; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected internal void RaisePropertyChanged(string propertyName, object oldValue, object newValue)
        {
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null) h(this, new PropertyChangedEventArgs(propertyName));
            PropertyUpdatedOverride(this, propertyName, oldValue, newValue);
        }

        private static void OnSeriesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Series)d).RaisePropertyChanged(e.Property.Name, e.OldValue, e.NewValue);
        }

        private void OnBrushChanged(DependencyPropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.Property.Name, e.OldValue, e.NewValue);
            // ActualBrush only copies Brush here, so a series with no Brush keeps a null
            // ActualBrush. In the library's XamDataChart, ActualBrush falls back to a brush from
            // the chart's palette when Brush is not set.
            SetValue(ActualBrushProperty, e.NewValue);
        }

        protected virtual void PropertyUpdatedOverride(object sender, string propertyName, object oldValue, object newValue) { }

        private void OnItemsSourceChanged(IEnumerable newValue)
        {
            FastItemsSource = newValue == null ? null : new FastItemsSource(newValue);
            RenderSeries(false);
        }

        private void FastItemsSource_Event(object sender, FastItemsSourceEventArgs e)
        {
            RenderSeries(false);
        }

        /// <summary>Registers a numeric column for the member path on the series' items.</summary>
        internal IFastItemColumn<double> RegisterDoubleColumn(string memberPath)
        {
            FastItemsSource source = fastItemsSource as FastItemsSource;
            return source == null || memberPath == null ? null : source.RegisterDoubleColumn(memberPath);
        }

        internal IFastItemColumn<int> RegisterIntColumn(string memberPath)
        {
            FastItemsSource source = fastItemsSource as FastItemsSource;
            return source == null || memberPath == null ? null : source.RegisterIntColumn(memberPath);
        }

        /// <summary>Renders the series again: its axes take up the data's range; the stand-in's views show nothing.</summary>
        public void RenderSeries(bool animate)
        {
            XamDataChart chart = Chart;
            if (chart != null)
                foreach (Axis axis in chart.Axes.Where(UsesAxis).ToList()) axis.UpdateRangeOverride();
            RenderSeriesOverride(animate);
        }

        protected internal virtual void RenderSeriesOverride(bool animate) { }

        /// <summary>
        /// This stub ignores the surface and effectiveScalingRatio and draws nothing. It only keeps
        /// a view per identifier and records its window and viewport. The library renders the
        /// series onto the given surface.
        /// </summary>
        public virtual void RenderAlternateView(Rect viewportRect, Rect windowRect, RenderSurface surface, string viewIdentifier, double effectiveScalingRatio)
        {
            if (!SeriesInteractionManager.AlternateViews.ContainsKey(viewIdentifier))
                SeriesInteractionManager.AlternateViews[viewIdentifier] = CreateView();
            SeriesInteractionManager.AlternateViews[viewIdentifier].SetViewInfo(windowRect, viewportRect);
        }

        protected virtual SeriesView CreateView() { return new SeriesView(this); }

        protected internal virtual void ClearRendering(bool wipeClean, SeriesView view) { }

        protected internal virtual bool ValidateSeries(Rect viewportRect, Rect windowRect, SeriesView view)
        {
            return SeriesViewer != null && !viewportRect.IsEmpty && !windowRect.IsEmpty && fastItemsSource != null;
        }

        /// <summary>Clears the view and reports true when the series cannot be rendered in it.</summary>
        internal bool ClearAndAbortIfInvalid(SeriesView view)
        {
            Rect windowRect, viewportRect;
            view.GetViewInfo(out windowRect, out viewportRect);
            if (ValidateSeries(viewportRect, windowRect, view)) return false;
            ClearRendering(true, view);
            return true;
        }

        internal Rect GetEffectiveViewport(SeriesView view)
        {
            Rect windowRect, viewportRect;
            view.GetViewInfo(out windowRect, out viewportRect);
            return viewportRect;
        }

        internal void NotifyThumbnailAppearanceChanged() { }

        internal virtual string DefaultTooltipTemplateName { get { return null; } }

        internal virtual DataContext GetTooltipContext(object item) { return new DataContext { Series = this, Item = item }; }
    }

    /// <summary>What a series tooltip is bound to.</summary>
    public class DataContext
    {
        public Series Series { get; set; }
        public object Item { get; set; }
    }

    /// <summary>A surface a series can be rendered onto besides the chart.</summary>
    public class RenderSurface { }

    /// <summary>The part of a series that would draw it: it knows the window and viewport and draws nothing.</summary>
    public class SeriesView
    {
        private Rect windowRect = Rect.Empty;
        private Rect viewportRect = Rect.Empty;
        private bool hasOwnRects;

        public SeriesView(Series model) { Model = model; }
        internal Series Model { get; }

        internal void SetViewInfo(Rect windowRect, Rect viewportRect)
        {
            this.windowRect = windowRect;
            this.viewportRect = viewportRect;
            hasOwnRects = true;
        }

        internal void PrepAltSurface(RenderSurface surface) { }

        internal void GetViewInfo(out Rect windowRect, out Rect viewportRect)
        {
            if (hasOwnRects || Model.SeriesViewer == null)
            {
                windowRect = this.windowRect;
                viewportRect = this.viewportRect;
                return;
            }
            windowRect = Model.SeriesViewer.ActualWindowRect;
            viewportRect = Model.SeriesViewer.ViewportRect;
        }
    }

    /// <summary>The series' alternate views by identifier (the chart source's interaction manager holds them).</summary>
    internal class SeriesInteractionManagerStandIn
    {
        public Dictionary<string, SeriesView> AlternateViews { get; } = new Dictionary<string, SeriesView>();
    }

    public abstract class MarkerSeries : Series
    {
        public static readonly DependencyProperty MarkerTypeProperty = DependencyProperty.Register(
            "MarkerType", typeof(MarkerType), typeof(MarkerSeries), new PropertyMetadata(MarkerType.Unset));
        public static readonly DependencyProperty MarkerBrushProperty = DependencyProperty.Register(
            "MarkerBrush", typeof(Brush), typeof(MarkerSeries), new PropertyMetadata(null));

        public MarkerType MarkerType { get { return (MarkerType)GetValue(MarkerTypeProperty); } set { SetValue(MarkerTypeProperty, value); } }
        public Brush MarkerBrush { get { return (Brush)GetValue(MarkerBrushProperty); } set { SetValue(MarkerBrushProperty, value); } }
        public CategorySeriesMarkerCollisionAvoidance MarkerCollisionAvoidance { get; set; }
    }

    /// <summary>Series plotted against a numeric X and a numeric Y axis from two member paths.</summary>
    public abstract class ScatterBase : MarkerSeries
    {
        public static readonly DependencyProperty XAxisProperty = DependencyProperty.Register(
            "XAxis", typeof(NumericXAxis), typeof(ScatterBase), new PropertyMetadata(null));
        public static readonly DependencyProperty YAxisProperty = DependencyProperty.Register(
            "YAxis", typeof(NumericYAxis), typeof(ScatterBase), new PropertyMetadata(null));
        public static readonly DependencyProperty XMemberPathProperty = DependencyProperty.Register(
            "XMemberPath", typeof(string), typeof(ScatterBase), new PropertyMetadata(null));
        public static readonly DependencyProperty YMemberPathProperty = DependencyProperty.Register(
            "YMemberPath", typeof(string), typeof(ScatterBase), new PropertyMetadata(null));

        public NumericXAxis XAxis { get { return (NumericXAxis)GetValue(XAxisProperty); } set { SetValue(XAxisProperty, value); } }
        public NumericYAxis YAxis { get { return (NumericYAxis)GetValue(YAxisProperty); } set { SetValue(YAxisProperty, value); } }
        public string XMemberPath { get { return (string)GetValue(XMemberPathProperty); } set { SetValue(XMemberPathProperty, value); } }
        public string YMemberPath { get { return (string)GetValue(YMemberPathProperty); } set { SetValue(YMemberPathProperty, value); } }

        internal override bool UsesAxis(Axis axis) { return axis == XAxis || axis == YAxis; }

        internal override AxisRange GetRange(Axis axis)
        {
            string path = axis == XAxis ? XMemberPath : axis == YAxis ? YMemberPath : null;
            return ColumnRange(path);
        }

        internal AxisRange ColumnRange(string path)
        {
            if (path == null || FastItemsSource == null) return null;
            IFastItemColumn<double> column = RegisterDoubleColumn(path);
            FastItemsSource.DeregisterColumn(column);
            return column == null || column.Count == 0 ? null : new AxisRange(column.Minimum, column.Maximum);
        }
    }

    public class ScatterSeries : ScatterBase { }
    public class ScatterLineSeries : ScatterBase { }

    /// <summary>Scatter series that draw a triangulation of the points, given as three vertex-index member paths.</summary>
    public abstract class ScatterTriangulationSeries : Series
    {
        public static readonly DependencyProperty XAxisProperty = DependencyProperty.Register(
            "XAxis", typeof(NumericXAxis), typeof(ScatterTriangulationSeries), new PropertyMetadata(null));
        public static readonly DependencyProperty YAxisProperty = DependencyProperty.Register(
            "YAxis", typeof(NumericYAxis), typeof(ScatterTriangulationSeries), new PropertyMetadata(null));

        public NumericXAxis XAxis { get { return (NumericXAxis)GetValue(XAxisProperty); } set { SetValue(XAxisProperty, value); } }
        public NumericYAxis YAxis { get { return (NumericYAxis)GetValue(YAxisProperty); } set { SetValue(YAxisProperty, value); } }
        public string XMemberPath { get; set; }
        public string YMemberPath { get; set; }
        public string TriangleVertexMemberPath1 { get; set; }
        public string TriangleVertexMemberPath2 { get; set; }
        public string TriangleVertexMemberPath3 { get; set; }

        internal IFastItemColumn<double> XColumn { get; private set; }
        internal IFastItemColumn<double> YColumn { get; private set; }
        internal IFastItemColumn<int> TriangleVertexColumn1 { get; private set; }
        internal IFastItemColumn<int> TriangleVertexColumn2 { get; private set; }
        internal IFastItemColumn<int> TriangleVertexColumn3 { get; private set; }

        internal override bool UsesAxis(Axis axis) { return axis == XAxis || axis == YAxis; }

        protected override void PropertyUpdatedOverride(object sender, string propertyName, object oldValue, object newValue)
        {
            base.PropertyUpdatedOverride(sender, propertyName, oldValue, newValue);
            // Columns are registered only when the items source changes, so member paths set
            // afterwards keep the columns from the earlier paths until ItemsSource is set again.
            // The library's series registers a column again when its member path changes.
            if (propertyName != FastItemsSourcePropertyName) return;
            XColumn = RegisterDoubleColumn(XMemberPath);
            YColumn = RegisterDoubleColumn(YMemberPath);
            TriangleVertexColumn1 = RegisterIntColumn(TriangleVertexMemberPath1);
            TriangleVertexColumn2 = RegisterIntColumn(TriangleVertexMemberPath2);
            TriangleVertexColumn3 = RegisterIntColumn(TriangleVertexMemberPath3);
        }
    }

    /// <summary>Category series with one value per item, on a category X axis and a numeric Y axis.</summary>
    public abstract class HorizontalAnchoredCategorySeries : MarkerSeries
    {
        public static readonly DependencyProperty XAxisProperty = DependencyProperty.Register(
            "XAxis", typeof(CategoryAxisBase), typeof(HorizontalAnchoredCategorySeries), new PropertyMetadata(null));
        public static readonly DependencyProperty YAxisProperty = DependencyProperty.Register(
            "YAxis", typeof(NumericYAxis), typeof(HorizontalAnchoredCategorySeries), new PropertyMetadata(null));
        public static readonly DependencyProperty ValueMemberPathProperty = DependencyProperty.Register(
            "ValueMemberPath", typeof(string), typeof(HorizontalAnchoredCategorySeries), new PropertyMetadata(null));

        public CategoryAxisBase XAxis { get { return (CategoryAxisBase)GetValue(XAxisProperty); } set { SetValue(XAxisProperty, value); } }
        public NumericYAxis YAxis { get { return (NumericYAxis)GetValue(YAxisProperty); } set { SetValue(YAxisProperty, value); } }
        public string ValueMemberPath { get { return (string)GetValue(ValueMemberPathProperty); } set { SetValue(ValueMemberPathProperty, value); } }
        /// <summary>
        /// TransitionInMode, TransitionInSpeedType and the trend-line settings below are only
        /// stored. No transition plays and no trend line is fitted. The library's category series
        /// animate in and draw the chosen trend line.
        /// </summary>
        public CategoryTransitionInMode TransitionInMode { get; set; }
        public TransitionInSpeedType TransitionInSpeedType { get; set; }
        public Brush TrendLineBrush { get; set; }
        public TrendLineType TrendLineType { get; set; }
        public double TrendLineThickness { get; set; }

        internal override bool UsesAxis(Axis axis) { return axis == XAxis || axis == YAxis; }

        internal override AxisRange GetRange(Axis axis)
        {
            if (axis != YAxis || ValueMemberPath == null || FastItemsSource == null) return null;
            IFastItemColumn<double> column = RegisterDoubleColumn(ValueMemberPath);
            FastItemsSource.DeregisterColumn(column);
            return column == null || column.Count == 0 ? null : new AxisRange(column.Minimum, column.Maximum);
        }

        internal override double GetReferenceValue()
        {
            if (ValueMemberPath == null || FastItemsSource == null) return double.NaN;
            IFastItemColumn<double> column = RegisterDoubleColumn(ValueMemberPath);
            FastItemsSource.DeregisterColumn(column);
            return column == null || column.Count == 0 ? double.NaN : column[0];
        }
    }

    public class ColumnSeries : HorizontalAnchoredCategorySeries
    {
        internal override bool IsNegativeColorSupported { get { return true; } }
        internal override void SetNegativeColors(Brush negativeBrush, Brush negativeOutline)
        {
            NegativeBrush = negativeBrush;
            NegativeOutline = negativeOutline;
        }
        internal Brush NegativeBrush { get; private set; }
        internal Brush NegativeOutline { get; private set; }
    }

    public class LineSeries : HorizontalAnchoredCategorySeries { }
    public class PointSeries : HorizontalAnchoredCategorySeries { }
    public class AreaSeries : HorizontalAnchoredCategorySeries { }
    public class SplineSeries : HorizontalAnchoredCategorySeries { }
    public class SplineAreaSeries : HorizontalAnchoredCategorySeries { }
    public class StepLineSeries : HorizontalAnchoredCategorySeries { }
    public class StepAreaSeries : HorizontalAnchoredCategorySeries { }
    public class WaterfallSeries : HorizontalAnchoredCategorySeries { }

    /// <summary>A line across the chart at Value of Axis.</summary>
    public class ValueOverlay : Series
    {
        public static readonly DependencyProperty AxisProperty = DependencyProperty.Register(
            "Axis", typeof(Axis), typeof(ValueOverlay), new PropertyMetadata(null));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(ValueOverlay), new PropertyMetadata(0.0));

        public Axis Axis { get { return (Axis)GetValue(AxisProperty); } set { SetValue(AxisProperty, value); } }
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        internal override bool UsesAxis(Axis axis) { return axis == Axis; }
        internal override AxisRange GetRange(Axis axis) { return axis == Axis ? new AxisRange(Value, Value) : null; }
    }

    /// <summary>A layer over the chart's other series (highlight, tooltip, crosshair); it moves to the pointer in TransitionDuration.</summary>
    public abstract class AnnotationLayer : Series
    {
        /// <summary>
        /// These layers only hold their settings and never follow the pointer, so no highlight,
        /// tooltip or crosshair appears and TransitionDuration has no effect. The library's
        /// annotation layers track the pointer over the chart's series.
        /// </summary>
        public static readonly DependencyProperty UseInterpolationProperty = DependencyProperty.Register(
            "UseInterpolation", typeof(bool), typeof(AnnotationLayer), new PropertyMetadata(false));
        public static readonly DependencyProperty TransitionDurationProperty = DependencyProperty.Register(
            "TransitionDuration", typeof(TimeSpan), typeof(AnnotationLayer), new PropertyMetadata(TimeSpan.Zero));

        public bool UseInterpolation { get { return (bool)GetValue(UseInterpolationProperty); } set { SetValue(UseInterpolationProperty, value); } }
        public TimeSpan TransitionDuration { get { return (TimeSpan)GetValue(TransitionDurationProperty); } set { SetValue(TransitionDurationProperty, value); } }
    }

    public class CategoryItemHighlightLayer : AnnotationLayer
    {
        public static readonly DependencyProperty MarkerTemplateProperty = DependencyProperty.Register(
            "MarkerTemplate", typeof(DataTemplate), typeof(CategoryItemHighlightLayer), new PropertyMetadata(null));
        public DataTemplate MarkerTemplate { get { return (DataTemplate)GetValue(MarkerTemplateProperty); } set { SetValue(MarkerTemplateProperty, value); } }
    }

    public class ItemToolTipLayer : AnnotationLayer { }

    public class CrosshairLayer : AnnotationLayer { }

    /// <summary>Series of shapes (point lists) read from ShapeMemberPath.</summary>
    public abstract class ShapeSeriesBase : Series
    {
        public static readonly DependencyProperty XAxisProperty = DependencyProperty.Register(
            "XAxis", typeof(NumericXAxis), typeof(ShapeSeriesBase), new PropertyMetadata(null));
        public static readonly DependencyProperty YAxisProperty = DependencyProperty.Register(
            "YAxis", typeof(NumericYAxis), typeof(ShapeSeriesBase), new PropertyMetadata(null));

        public NumericXAxis XAxis { get { return (NumericXAxis)GetValue(XAxisProperty); } set { SetValue(XAxisProperty, value); } }
        public NumericYAxis YAxis { get { return (NumericYAxis)GetValue(YAxisProperty); } set { SetValue(YAxisProperty, value); } }
        public string ShapeMemberPath { get; set; }

        internal override bool UsesAxis(Axis axis) { return axis == XAxis || axis == YAxis; }
    }

    public class ScatterPolygonSeries : ShapeSeriesBase
    {
        public MarkerType MarkerType { get; set; }
        public CategorySeriesMarkerCollisionAvoidance MarkerCollisionAvoidance { get; set; }
    }

    public class ScatterPolylineSeries : ShapeSeriesBase { }

    /// <summary>Maps values to brushes; series register with the scales they use.</summary>
    public class BrushScale : DependencyObject
    {
        private readonly List<Series> series = new List<Series>();
        internal void RegisterSeries(Series s) { if (!series.Contains(s)) series.Add(s); }
        internal void UnregisterSeries(Series s) { series.Remove(s); }
    }

    public class ValueBrushScale : BrushScale { }

    /// <summary>The view of a contour series: it keeps the contour polylines per value and draws none.</summary>
    internal class ScatterContourSeriesView : SeriesView
    {
        public ScatterContourSeriesView(ScatterTriangulationSeries model) : base(model) { }
        internal List<List<List<Point>>> Contours { get; private set; }
        internal double[] ContourValues { get; private set; }

        internal void ClearContours(bool wipeClean)
        {
            Contours = null;
            ContourValues = null;
        }

        internal void ApplyVisuals(List<List<List<Point>>> polylines, double[] values)
        {
            Contours = polylines;
            ContourValues = values;
        }
    }

    public enum LabelsPosition { None, Center, InsideEnd, OutsideEnd, BestFit }

    /// <summary>The pie chart: slices of ItemsSource by ValueMemberPath, coloured from Brushes.</summary>
    public class XamPieChart : Control
    {
        /// <summary>
        /// This pie chart only stores its settings: it has no template and builds no slices or
        /// labels from ItemsSource. The library's XamPieChart draws a slice per item and gathers
        /// small values under OthersCategoryThreshold into an Others slice.
        /// </summary>
        public static readonly DependencyProperty ValueMemberPathProperty = DependencyProperty.Register(
            "ValueMemberPath", typeof(string), typeof(XamPieChart), new PropertyMetadata(null));
        public static readonly DependencyProperty LabelMemberPathProperty = DependencyProperty.Register(
            "LabelMemberPath", typeof(string), typeof(XamPieChart), new PropertyMetadata(null));
        public static readonly DependencyProperty LabelsPositionProperty = DependencyProperty.Register(
            "LabelsPosition", typeof(LabelsPosition), typeof(XamPieChart), new PropertyMetadata(LabelsPosition.Center));
        public static readonly DependencyProperty LabelExtentProperty = DependencyProperty.Register(
            "LabelExtent", typeof(double), typeof(XamPieChart), new PropertyMetadata(10.0));
        public static readonly DependencyProperty OthersCategoryThresholdProperty = DependencyProperty.Register(
            "OthersCategoryThreshold", typeof(double), typeof(XamPieChart), new PropertyMetadata(3.0));

        public string ValueMemberPath { get { return (string)GetValue(ValueMemberPathProperty); } set { SetValue(ValueMemberPathProperty, value); } }
        public string LabelMemberPath { get { return (string)GetValue(LabelMemberPathProperty); } set { SetValue(LabelMemberPathProperty, value); } }
        public LabelsPosition LabelsPosition { get { return (LabelsPosition)GetValue(LabelsPositionProperty); } set { SetValue(LabelsPositionProperty, value); } }
        public double LabelExtent { get { return (double)GetValue(LabelExtentProperty); } set { SetValue(LabelExtentProperty, value); } }
        public double OthersCategoryThreshold { get { return (double)GetValue(OthersCategoryThresholdProperty); } set { SetValue(OthersCategoryThresholdProperty, value); } }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(XamPieChart), new PropertyMetadata(null));
        public static readonly DependencyProperty BrushesProperty = DependencyProperty.Register(
            "Brushes", typeof(BrushCollection), typeof(XamPieChart), new PropertyMetadata(null));

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public BrushCollection Brushes { get { return (BrushCollection)GetValue(BrushesProperty); } set { SetValue(BrushesProperty, value); } }
    }
}
