// Stand-in for the Infragistics WPF controls 18.1 (not served): the axes of the XamDataChart
// family and the axis machinery the chart source of InfragisticsWPF.Controls.Charts.XamDataChart.Parts builds on.
// Axes hold their settings (DependencyProperties where XAML sets or binds them), scale values
// linearly over the chart's window and viewport, and draw nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Infragistics.Controls.Charts.Util;

namespace Infragistics.Controls.Charts
{
    public enum AxisLabelsLocation { OutsideTop, OutsideBottom, OutsideLeft, OutsideRight, InsideTop, InsideBottom, InsideLeft, InsideRight }

    public enum CategoryMode { Mode0, Mode1, Mode2 }

    public class AxisLabelSettings : DependencyObject
    {
        public static readonly DependencyProperty ExtentProperty = DependencyProperty.Register(
            "Extent", typeof(double), typeof(AxisLabelSettings), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register(
            "Visibility", typeof(Visibility), typeof(AxisLabelSettings), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty LocationProperty = DependencyProperty.Register(
            "Location", typeof(AxisLabelsLocation), typeof(AxisLabelSettings), new PropertyMetadata(AxisLabelsLocation.OutsideBottom));

        public double Extent { get { return (double)GetValue(ExtentProperty); } set { SetValue(ExtentProperty, value); } }
        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public AxisLabelsLocation Location { get { return (AxisLabelsLocation)GetValue(LocationProperty); } set { SetValue(LocationProperty, value); } }
    }

    /// <summary>The rects an axis or series scales a value with: the window (0..1 units), the viewport (pixels).</summary>
    public class ScalerParams
    {
        public ScalerParams(Rect windowRect, Rect viewportRect, bool isInverted)
        {
            WindowRect = windowRect;
            ViewportRect = viewportRect;
            IsInverted = isInverted;
            EffectiveViewportRect = viewportRect;
            ReferenceValue = double.NaN;
        }

        public ScalerParams(Rect windowRect, Rect viewportRect, bool isInverted, Rect effectiveViewportRect)
            : this(windowRect, viewportRect, isInverted)
        {
            EffectiveViewportRect = effectiveViewportRect;
        }

        public Rect WindowRect { get; set; }
        public Rect ViewportRect { get; set; }
        public Rect EffectiveViewportRect { get; set; }
        public bool IsInverted { get; set; }
        public double ReferenceValue { get; set; }
    }

    public class AxisRange
    {
        public AxisRange(double minimum, double maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }
        public double Minimum { get; }
        public double Maximum { get; }
    }

    public class AxisRangeChangedEventArgs : EventArgs
    {
        public AxisRangeChangedEventArgs(double oldMinimumValue, double minimumValue, double oldMaximumValue, double maximumValue)
        {
            OldMinimumValue = oldMinimumValue;
            MinimumValue = minimumValue;
            OldMaximumValue = oldMaximumValue;
            MaximumValue = maximumValue;
        }
        public double OldMinimumValue { get; }
        public double MinimumValue { get; }
        public double OldMaximumValue { get; }
        public double MaximumValue { get; }
    }

    public delegate void AxisRangeChangedEventHandler(object sender, AxisRangeChangedEventArgs e);

    /// <summary>A label's place along the axis, in pixels.</summary>
    internal class LabelPosition
    {
        public LabelPosition(double value) { Value = value; }
        public double Value { get; set; }
    }

    /// <summary>Where the axis keeps its label values and positions; nothing is laid out.</summary>
    internal class AxisLabelPanelBase
    {
        public double CrossingValue { get; set; }
        public IList<object> LabelDataContext { get; set; }
        public IList<LabelPosition> LabelPositions { get; set; }
        public bool AreLabelsUnevenlySpaced { get; set; }
    }

    internal class PathRenderingInfo { }

    /// <summary>The geometry an axis renders into: lines and strips that nothing shows.</summary>
    internal class AxisRenderingContext
    {
        private readonly GeometryCollection axisLines = new GeometryCollection();
        private readonly GeometryCollection strips = new GeometryCollection();
        private readonly GeometryCollection majorLines = new GeometryCollection();
        private readonly PathRenderingInfo info = new PathRenderingInfo();
        public GeometryCollection GetAxisLinesGeometry() { return axisLines; }
        public PathRenderingInfo GetAxisLinesPathInfo() { return info; }
        public GeometryCollection GetStripsGeometry() { return strips; }
        public PathRenderingInfo GetMajorLinesPathInfo() { return info; }
        public GeometryCollection GetMajorLinesGeometry() { return majorLines; }
        internal void Clear()
        {
            axisLines.Clear();
            strips.Clear();
            majorLines.Clear();
        }
    }

    internal class AxisLabelManager { }

    internal class AxisRenderingParametersBase
    {
        public object Label { get; set; }
    }

    internal class NumericAxisRenderingParameters : AxisRenderingParametersBase { }

    internal class CategoryAxisRenderingParameters : AxisRenderingParametersBase { }

    /// <summary>Turns axis values into labels, formatting them through the axis Label when it is a format.</summary>
    internal class NumericAxisRenderer
    {
        public NumericAxisRenderer(AxisLabelManager labelManager) { LabelManager = labelManager; }
        internal AxisLabelManager LabelManager { get; }

        protected virtual object GetLabel(AxisRenderingParametersBase renderingParams, double unscaledValue, int index, double interval)
        {
            string format = renderingParams.Label as string;
            return format != null ? Axis.FormatLabel(format, unscaledValue) : (object)unscaledValue;
        }
    }

    public abstract class Axis : Control, INotifyPropertyChanged
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            "Label", typeof(object), typeof(Axis), new PropertyMetadata(null, OnAxisPropertyChanged));
        public static readonly DependencyProperty LabelSettingsProperty = DependencyProperty.Register(
            "LabelSettings", typeof(AxisLabelSettings), typeof(Axis), new PropertyMetadata(null, OnAxisPropertyChanged));
        public static readonly DependencyProperty CrossingAxisProperty = DependencyProperty.Register(
            "CrossingAxis", typeof(Axis), typeof(Axis), new PropertyMetadata(null, OnAxisPropertyChanged));
        public static readonly DependencyProperty CrossingValueProperty = DependencyProperty.Register(
            "CrossingValue", typeof(object), typeof(Axis), new PropertyMetadata(null, OnAxisPropertyChanged));
        public static readonly DependencyProperty IsInvertedProperty = DependencyProperty.Register(
            "IsInverted", typeof(bool), typeof(Axis), new PropertyMetadata(false, OnAxisPropertyChanged));

        private SeriesViewer seriesViewer;
        private readonly AxisRenderingContext view = new AxisRenderingContext();

        protected Axis()
        {
            LabelPanel = new AxisLabelPanelBase();
            MajorLinePositions = new List<double>();
            LabelDataContext = new List<object>();
            LabelPositions = new List<LabelPosition>();
            SizeChanged += (s, e) =>
            {
                Rect oldRect = new Rect(0, 0, e.PreviousSize.Width, e.PreviousSize.Height);
                ViewportChangedOverride(oldRect, ViewportRect);
                RenderAxis(false);
            };
        }

        public object Label { get { return GetValue(LabelProperty); } set { SetValue(LabelProperty, value); } }
        public AxisLabelSettings LabelSettings { get { return (AxisLabelSettings)GetValue(LabelSettingsProperty); } set { SetValue(LabelSettingsProperty, value); } }
        public Axis CrossingAxis { get { return (Axis)GetValue(CrossingAxisProperty); } set { SetValue(CrossingAxisProperty, value); } }
        public object CrossingValue { get { return GetValue(CrossingValueProperty); } set { SetValue(CrossingValueProperty, value); } }
        public bool IsInverted { get { return (bool)GetValue(IsInvertedProperty); } set { SetValue(IsInvertedProperty, value); } }

        /// <summary>The chart the axis belongs to, set when it is added to the chart's Axes.</summary>
        public SeriesViewer SeriesViewer
        {
            get { return seriesViewer; }
            internal set
            {
                if (seriesViewer == value) return;
                Rect oldWindow = seriesViewer != null ? seriesViewer.ActualWindowRect : Rect.Empty;
                seriesViewer = value;
                WindowRectChangedOverride(oldWindow, seriesViewer != null ? seriesViewer.ActualWindowRect : Rect.Empty);
            }
        }

        public XamDataChart Chart { get { return seriesViewer as XamDataChart; } }

        /// <summary>The pixel area the axis spans: the chart's viewport.</summary>
        public Rect ViewportRect { get { return seriesViewer != null ? seriesViewer.ViewportRect : Rect.Empty; } }

        /// <summary>True for axes that run up the chart (Y axes).</summary>
        internal virtual bool IsVerticalAxis { get { return false; } }

        internal Rect GetCurrentEffectiveViewport() { return ViewportRect; }
        internal Rect GetContentViewport() { return ViewportRect; }

        internal AxisRenderingContext View { get { return view; } }
        internal AxisLabelPanelBase LabelPanel { get; }
        internal List<double> MajorLinePositions { get; }
        internal List<object> LabelDataContext { get; }
        internal List<LabelPosition> LabelPositions { get; }

        /// <summary>The series of the chart that use this axis.</summary>
        internal IEnumerable<Series> DirectSeries()
        {
            if (seriesViewer == null) return Enumerable.Empty<Series>();
            return seriesViewer.Series.Where(s => s.UsesAxis(this)).ToList();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected internal void RaisePropertyChanged(string propertyName, object oldValue, object newValue)
        {
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null) h(this, new PropertyChangedEventArgs(propertyName));
            PropertyUpdatedOverride(this, propertyName, oldValue, newValue);
        }

        private static void OnAxisPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Axis)d).RaisePropertyChanged(e.Property.Name, e.OldValue, e.NewValue);
        }

        protected virtual void PropertyUpdatedOverride(object sender, string propertyName, object oldValue, object newValue) { }
        protected virtual void WindowRectChangedOverride(Rect oldRect, Rect newRect) { }
        protected virtual void ViewportChangedOverride(Rect oldRect, Rect newRect) { }

        /// <summary>Recomputes the axis range; true means the calculation failed.</summary>
        internal virtual bool UpdateRangeOverride() { return false; }

        public virtual double GetScaledValue(double unscaledValue, ScalerParams p) { return unscaledValue; }
        public virtual double GetUnscaledValue(double scaledValue, ScalerParams p) { return scaledValue; }

        public virtual void GetScaledValueList(IList<double> unscaledValues, int startIndex, int count, ScalerParams p)
        {
            for (int i = startIndex; i < startIndex + count; i++) unscaledValues[i] = GetScaledValue(unscaledValues[i], p);
        }

        /// <summary>The axis value at a pixel position for the given window and viewport.</summary>
        public double GetUnscaledValue(double scaledValue, Rect windowRect, Rect viewportRect)
        {
            return GetUnscaledValue(scaledValue, new ScalerParams(windowRect, viewportRect, IsInverted));
        }

        /// <summary>Axis label text for a value: the Label used as a format ("{0:F1}", "{}{...}") or the value itself.</summary>
        protected internal virtual object GetLabel(object dataItem)
        {
            string format = Label as string;
            return format != null ? FormatLabel(format, dataItem) : dataItem;
        }

        internal static string FormatLabel(string format, object value)
        {
            try { return string.Format(format, value); }
            catch (FormatException) { return Convert.ToString(value); }
        }

        protected internal virtual bool HasUserInterval { get; set; }

        /// <summary>Renders the axis again; the stand-in recomputes lines and labels and shows nothing.</summary>
        public void RenderAxis(bool animate)
        {
            view.Clear();
            MajorLinePositions.Clear();
            LabelDataContext.Clear();
            LabelPositions.Clear();
            RenderAxisOverride(animate);
        }

        protected virtual void RenderAxisOverride(bool animate) { }

        internal void RenderLabels() { }

        internal void HorizontalLine(GeometryCollection geometry, double y, Rect viewport, PathRenderingInfo info, bool isAxisLine)
        {
            geometry.Add(new LineGeometry(new Point(viewport.Left, y), new Point(viewport.Right, y)));
        }

        internal void VerticalLine(GeometryCollection geometry, double x, Rect viewport, PathRenderingInfo info, bool isAxisLine)
        {
            geometry.Add(new LineGeometry(new Point(x, viewport.Top), new Point(x, viewport.Bottom)));
        }

        internal void VerticalStrip(GeometryCollection geometry, double start, double end, Rect viewport)
        {
            geometry.Add(new RectangleGeometry(new Rect(new Point(start, viewport.Top), new Point(end, viewport.Bottom))));
        }
    }

    public abstract class NumericAxisBase : Axis
    {
        public static readonly DependencyProperty MinimumValueProperty = DependencyProperty.Register(
            "MinimumValue", typeof(double), typeof(NumericAxisBase), new PropertyMetadata(double.NaN, OnRangePropertyChanged));
        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register(
            "MaximumValue", typeof(double), typeof(NumericAxisBase), new PropertyMetadata(double.NaN, OnRangePropertyChanged));
        /// <summary>
        /// Interval and MinorInterval are stored but never read by this stub, because no lines or
        /// labels are laid out and neither has a change callback. In the control they set the
        /// spacing of major and minor gridlines and labels.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register(
            "Interval", typeof(double), typeof(NumericAxisBase), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MinorIntervalProperty = DependencyProperty.Register(
            "MinorInterval", typeof(double), typeof(NumericAxisBase), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty IsLogarithmicProperty = DependencyProperty.Register(
            "IsLogarithmic", typeof(bool), typeof(NumericAxisBase), new PropertyMetadata(false, OnRangePropertyChanged));
        public static readonly DependencyProperty LogarithmBaseProperty = DependencyProperty.Register(
            "LogarithmBase", typeof(int), typeof(NumericAxisBase), new PropertyMetadata(10, OnRangePropertyChanged));
        /// <summary>
        /// Only stored. Labels come from GetLabel, which never abbreviates, whereas the control
        /// shortens large label values when this is true.
        /// </summary>
        public static readonly DependencyProperty AbbreviateLargeNumbersProperty = DependencyProperty.Register(
            "AbbreviateLargeNumbers", typeof(bool), typeof(NumericAxisBase), new PropertyMetadata(false));

        private NumericScaler scaler;

        public double MinimumValue { get { return (double)GetValue(MinimumValueProperty); } set { SetValue(MinimumValueProperty, value); } }
        public double MaximumValue { get { return (double)GetValue(MaximumValueProperty); } set { SetValue(MaximumValueProperty, value); } }
        public double Interval { get { return (double)GetValue(IntervalProperty); } set { SetValue(IntervalProperty, value); } }
        public double MinorInterval { get { return (double)GetValue(MinorIntervalProperty); } set { SetValue(MinorIntervalProperty, value); } }
        public bool IsLogarithmic { get { return (bool)GetValue(IsLogarithmicProperty); } set { SetValue(IsLogarithmicProperty, value); } }
        public int LogarithmBase { get { return (int)GetValue(LogarithmBaseProperty); } set { SetValue(LogarithmBaseProperty, value); } }
        public bool AbbreviateLargeNumbers { get { return (bool)GetValue(AbbreviateLargeNumbersProperty); } set { SetValue(AbbreviateLargeNumbersProperty, value); } }

        public double ActualMinimumValue { get; private set; }
        public double ActualMaximumValue { get; private set; }

        internal NumericScaler Scaler
        {
            get
            {
                if (scaler == null) scaler = CreateScalerOverride();
                return scaler;
            }
        }

        /// <summary>
        /// Always a LinearScaler in this stub. IsLogarithmic and LogarithmBase therefore only round
        /// the range out to powers of the base in AutoRangeCalculator, and values still map
        /// linearly; the control maps a logarithmic axis on a log scale.
        /// </summary>
        protected internal virtual NumericScaler CreateScalerOverride() { return new LinearScaler(this); }

        internal virtual NumericAxisRenderer InstantiateRenderer(AxisLabelManager labelManager) { return new NumericAxisRenderer(labelManager); }

        /// <summary>The range of the data of all series on this axis; null when there is none.</summary>
        protected internal virtual AxisRange GetAxisRange()
        {
            double min = double.MaxValue, max = double.MinValue;
            foreach (Series s in DirectSeries())
            {
                AxisRange r = s.GetRange(this);
                if (r == null) continue;
                min = Math.Min(min, r.Minimum);
                max = Math.Max(max, r.Maximum);
            }
            return min <= max ? new AxisRange(min, max) : null;
        }

        /// <summary>Sets ActualMinimumValue and ActualMaximumValue from the set bounds, else from the data.</summary>
        internal override bool UpdateRangeOverride()
        {
            AxisRange range = GetAxisRange();
            double dataMin = range != null ? range.Minimum : 0.0;
            double dataMax = range != null ? range.Maximum : 1.0;
            double min, max;
            Scaler.CalculateRange(this, double.IsNaN(MinimumValue) ? dataMin : MinimumValue,
                double.IsNaN(MaximumValue) ? dataMax : MaximumValue, out min, out max);
            if (!double.IsNaN(MinimumValue)) min = MinimumValue;
            if (!double.IsNaN(MaximumValue)) max = MaximumValue;
            double oldMin = ActualMinimumValue, oldMax = ActualMaximumValue;
            ActualMinimumValue = min;
            ActualMaximumValue = max;
            Scaler.CachedActualMinimumValue = min;
            Scaler.CachedActualMaximumValue = max;
            // A change of the actual range is reported only through PropertyChanged, because this
            // stub has no RangeChanged event. The control raises RangeChanged with
            // AxisRangeChangedEventArgs when the actual minimum or maximum moves.
            if (oldMin != min) RaisePropertyChanged("ActualMinimumValue", oldMin, min);
            if (oldMax != max) RaisePropertyChanged("ActualMaximumValue", oldMax, max);
            return false;
        }

        private static void OnRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericAxisBase axis = (NumericAxisBase)d;
            axis.RaisePropertyChanged(e.Property.Name, e.OldValue, e.NewValue);
            axis.UpdateRangeOverride();
        }

        public override double GetScaledValue(double unscaledValue, ScalerParams p) { return Scaler.GetScaledValue(unscaledValue, p); }
        public override double GetUnscaledValue(double scaledValue, ScalerParams p) { return Scaler.GetUnscaledValue(scaledValue, p); }
    }

    public class NumericXAxis : NumericAxisBase
    {
        internal override bool IsVerticalAxis { get { return false; } }
    }

    public class NumericYAxis : NumericAxisBase
    {
        internal override bool IsVerticalAxis { get { return true; } }
    }

    /// <summary>Maps axis values to pixels and back.</summary>
    public abstract class NumericScaler
    {
        public double CachedActualMinimumValue { get; set; }
        public double CachedActualMaximumValue { get; set; }
        public double ActualRange { get { return CachedActualMaximumValue - CachedActualMinimumValue; } }

        public virtual void CalculateRange(NumericAxisBase target, double minimumValue, double maximumValue, out double actualMinimumValue, out double actualMaximumValue)
        {
            AutoRangeCalculator.CalculateRange(target, minimumValue, maximumValue, target.IsLogarithmic, target.LogarithmBase, out actualMinimumValue, out actualMaximumValue);
        }

        public abstract double GetScaledValue(double unscaledValue, ScalerParams p);
        public abstract double GetUnscaledValue(double scaledValue, ScalerParams p);
    }

    /// <summary>The straight scale of a numeric axis: left to right for X, bottom to top for Y.</summary>
    internal class LinearScaler : NumericScaler
    {
        private readonly NumericAxisBase axis;
        public LinearScaler(NumericAxisBase axis) { this.axis = axis; }

        public override double GetScaledValue(double unscaledValue, ScalerParams p)
        {
            double unit = ActualRange == 0 ? 0 : (unscaledValue - CachedActualMinimumValue) / ActualRange;
            if (axis.IsVerticalAxis)
            {
                if (!p.IsInverted) unit = 1 - unit;
                return p.ViewportRect.Top + p.ViewportRect.Height * (unit - p.WindowRect.Top) / p.WindowRect.Height;
            }
            if (p.IsInverted) unit = 1 - unit;
            return p.ViewportRect.Left + p.ViewportRect.Width * (unit - p.WindowRect.Left) / p.WindowRect.Width;
        }

        public override double GetUnscaledValue(double scaledValue, ScalerParams p)
        {
            double unit;
            if (axis.IsVerticalAxis)
            {
                unit = p.WindowRect.Top + p.WindowRect.Height * (scaledValue - p.ViewportRect.Top) / p.ViewportRect.Height;
                if (!p.IsInverted) unit = 1 - unit;
            }
            else
            {
                unit = p.WindowRect.Left + p.WindowRect.Width * (scaledValue - p.ViewportRect.Left) / p.ViewportRect.Width;
                if (p.IsInverted) unit = 1 - unit;
            }
            return CachedActualMinimumValue + unit * ActualRange;
        }
    }

    /// <summary>Widens a data range to round bounds, as the chart does for automatic axis ranges.</summary>
    internal static class AutoRangeCalculator
    {
        public static void CalculateRange(NumericAxisBase target, double minimumValue, double maximumValue, bool isLogarithmic, double logarithmBase, out double actualMinimumValue, out double actualMaximumValue)
        {
            if (double.IsNaN(minimumValue) || double.IsNaN(maximumValue) || double.IsInfinity(minimumValue) || double.IsInfinity(maximumValue) || minimumValue > maximumValue)
            {
                actualMinimumValue = 0;
                actualMaximumValue = 1;
                return;
            }
            if (isLogarithmic && logarithmBase > 1 && minimumValue > 0)
            {
                actualMinimumValue = Math.Pow(logarithmBase, Math.Floor(Math.Log(minimumValue, logarithmBase)));
                actualMaximumValue = Math.Pow(logarithmBase, Math.Ceiling(Math.Log(maximumValue, logarithmBase)));
                return;
            }
            if (minimumValue == maximumValue)
            {
                double pad = minimumValue == 0 ? 1 : Math.Abs(minimumValue) * 0.1;
                minimumValue -= pad;
                maximumValue += pad;
            }
            double step = NiceStep((maximumValue - minimumValue) / 10);
            actualMinimumValue = Math.Floor(minimumValue / step) * step;
            actualMaximumValue = Math.Ceiling(maximumValue / step) * step;
        }

        private static double NiceStep(double rough)
        {
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(rough)));
            double f = rough / magnitude;
            double nice = f <= 1 ? 1 : f <= 2 ? 2 : f <= 5 ? 5 : 10;
            return nice * magnitude;
        }
    }
}
