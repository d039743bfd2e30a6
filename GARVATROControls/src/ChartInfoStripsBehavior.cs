/*
 * Lays bands over the plot area of an Infragistics XamDataChart. A ChartInfoStripsBehavior is set
 * on a chart through the attached InfoStripsBehavior property. Attaching hooks the chart's
 * SizeChanged and Loaded events, and the behavior also listens to its own InfoStrips collection.
 * Any of these, or a direct call, runs RefreshStrips. RefreshStrips rebuilds every strip as a
 * ContentPresenter on a canvas, held by an adorner over the chart, and converts axis values to
 * pixels with the chart's axes. Detaching unhooks the events and removes the adorner.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Infragistics.Controls.Charts;

namespace GARVATRO.Controls
{
    /// <summary>
    /// A band drawn behind a chart's series, e.g. a training zone, a range or the cool-down: from
    /// StartX to EndX and from StartY to EndY in axis values. A bound that is not set (NaN) reaches
    /// to the edge of the plot area.
    /// </summary>
    public class InfoStrip
    {
        /// <summary>
        /// All bounds start unset (NaN), so a new strip covers the whole plot area until a bound is
        /// given.
        /// </summary>
        public InfoStrip()
        {
            StartX = double.NaN;
            EndX = double.NaN;
            StartY = double.NaN;
            EndY = double.NaN;
        }

        public double StartX { get; set; }
        public double EndX { get; set; }
        public double StartY { get; set; }
        public double EndY { get; set; }
        public string Label { get; set; }
        public Brush Fill { get; set; }
        /// <summary>
        /// Draws the strip; its DataContext is the InfoStrip.
        /// </summary>
        public DataTemplate StripTemplate { get; set; }
        /// <summary>
        /// What the strip shows ("TrainingZone", ...), so a kind of strips can be replaced alone.
        /// </summary>
        public string Usage { get; set; }
    }

    public class InfoStripCollection : ObservableCollection<InfoStrip>
    {
    }

    /// <summary>
    /// Draws the InfoStrips over the plot area of the XamDataChart it is attached to, positioned
    /// by the chart's first X and Y axis, and redraws them when the chart's size or the strips
    /// change or RefreshStrips is called.
    /// </summary>
    public class ChartInfoStripsBehavior : DependencyObject
    {
        public static readonly DependencyProperty InfoStripsBehaviorProperty = DependencyProperty.RegisterAttached("InfoStripsBehavior",
            typeof(ChartInfoStripsBehavior), typeof(ChartInfoStripsBehavior), new PropertyMetadata(null, infoStripsBehaviorChanged));

        public static ChartInfoStripsBehavior GetInfoStripsBehavior(DependencyObject chart)
        {
            return (ChartInfoStripsBehavior)chart.GetValue(InfoStripsBehaviorProperty);
        }

        public static void SetInfoStripsBehavior(DependencyObject chart, ChartInfoStripsBehavior value)
        {
            chart.SetValue(InfoStripsBehaviorProperty, value);
        }

        /// <summary>
        /// When the attached value changes, the old behavior is detached from the chart before the
        /// new one is attached. A value set on anything other than a XamDataChart is ignored.
        /// </summary>
        private static void infoStripsBehaviorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamDataChart chart = d as XamDataChart;
            if (chart == null)
                return;
            if (e.OldValue != null)
                ((ChartInfoStripsBehavior)e.OldValue).OnDetach(chart);
            if (e.NewValue != null)
                ((ChartInfoStripsBehavior)e.NewValue).OnAttach(chart);
        }

        public static readonly DependencyProperty InfoStripsProperty = DependencyProperty.Register("InfoStrips",
            typeof(InfoStripCollection), typeof(ChartInfoStripsBehavior), new PropertyMetadata(null, (d, e) =>
            {
                // Moving the CollectionChanged handler from the old collection to the new one
                // stops a replaced collection from redrawing this behavior. The refresh then draws
                // the new strips at once.
                ChartInfoStripsBehavior b = (ChartInfoStripsBehavior)d;
                if (e.OldValue != null)
                    ((InfoStripCollection)e.OldValue).CollectionChanged -= b.stripsChanged;
                if (e.NewValue != null)
                    ((InfoStripCollection)e.NewValue).CollectionChanged += b.stripsChanged;
                b.RefreshStrips();
            }));

        public InfoStripCollection InfoStrips
        {
            get { return (InfoStripCollection)GetValue(InfoStripsProperty); }
            set { SetValue(InfoStripsProperty, value); }
        }

        private XamDataChart _chart;
        private StripsAdorner _adorner;

        /// <summary>
        /// Each behavior gets its own empty collection, so strips can be added without setting
        /// InfoStrips first. Setting it here also hooks stripsChanged; the refresh it triggers does
        /// nothing, because no chart is attached yet.
        /// </summary>
        public ChartInfoStripsBehavior()
        {
            InfoStrips = new InfoStripCollection();
        }

        /// <summary>
        /// This refresh draws nothing when the chart has no adorner layer or no viewport yet. In
        /// that case the Loaded and SizeChanged handlers draw the strips later.
        /// </summary>
        public void OnAttach(XamDataChart chart)
        {
            _chart = chart;
            _chart.SizeChanged += chartSizeChanged;
            _chart.Loaded += chartLoaded;
            RefreshStrips();
        }

        public void OnDetach(XamDataChart chart)
        {
            chart.SizeChanged -= chartSizeChanged;
            chart.Loaded -= chartLoaded;
            if (_adorner != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(chart);
                if (layer != null)
                    layer.Remove(_adorner);
                _adorner = null;
            }
            _chart = null;
        }

        private void chartSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshStrips();
        }

        private void chartLoaded(object sender, RoutedEventArgs e)
        {
            RefreshStrips();
        }

        private void stripsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshStrips();
        }

        public void RefreshStrips()
        {
            if (_chart == null)
                return;
            // The adorner is created on the first refresh that finds an adorner layer. Without a
            // layer nothing is drawn, and a later refresh tries again.
            if (_adorner == null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(_chart);
                if (layer == null)
                    return;
                _adorner = new StripsAdorner(_chart);
                layer.Add(_adorner);
            }
            // Old presenters are cleared before the checks below. So when an axis, the viewport or
            // the collection is missing, the canvas stays empty rather than showing stale strips.
            _adorner.Canvas.Children.Clear();

            // The X axis may be numeric or a category axis, while the Y axis must be numeric. The
            // first match in Axes is used.
            Axis xAxis = _chart.Axes.FirstOrDefault(a => a is NumericXAxis || a is CategoryXAxis);
            Axis yAxis = _chart.Axes.OfType<NumericYAxis>().FirstOrDefault();
            Rect viewport = _chart.ViewportRect;
            if (xAxis == null || yAxis == null || viewport.IsEmpty || InfoStrips == null)
                return;
            // Both scalers use the chart's current zoom window. Strips are therefore placed for
            // the zoom in effect at the time of the refresh.
            ScalerParams xParams = new ScalerParams(_chart.ActualWindowRect, viewport, xAxis.IsInverted);
            ScalerParams yParams = new ScalerParams(_chart.ActualWindowRect, viewport, yAxis.IsInverted);

            foreach (InfoStrip strip in InfoStrips)
            {
                // An unset bound takes the viewport's edge. Example: with StartX NaN and EndX 30,
                // on an unzoomed X axis from 0 to 60 over a 600-pixel viewport at left 0, x1 = 0
                // and x2 = 300. Math.Min and Math.Abs below make the order of the two bounds
                // irrelevant.
                double x1 = double.IsNaN(strip.StartX) ? viewport.Left : xAxis.GetScaledValue(strip.StartX, xParams);
                double x2 = double.IsNaN(strip.EndX) ? viewport.Right : xAxis.GetScaledValue(strip.EndX, xParams);
                double y1 = double.IsNaN(strip.StartY) ? viewport.Top : yAxis.GetScaledValue(strip.StartY, yParams);
                double y2 = double.IsNaN(strip.EndY) ? viewport.Bottom : yAxis.GetScaledValue(strip.EndY, yParams);
                // The strip itself is the content, so StripTemplate can bind to its Label, Fill
                // and bounds.
                ContentPresenter presenter = new ContentPresenter
                {
                    Content = strip,
                    ContentTemplate = strip.StripTemplate,
                    Width = Math.Abs(x2 - x1),
                    Height = Math.Abs(y2 - y1)
                };
                Canvas.SetLeft(presenter, Math.Min(x1, x2));
                Canvas.SetTop(presenter, Math.Min(y1, y2));
                _adorner.Canvas.Children.Add(presenter);
            }
        }

        /// <summary>
        /// Holds the strips' canvas over the chart.
        /// </summary>
        private class StripsAdorner : Adorner
        {
            /// <summary>
            /// The canvas ignores hit tests, so the chart under it still gets the mouse. It also
            /// clips, so strips reaching past the chart are cut at its edge.
            /// </summary>
            public readonly Canvas Canvas = new Canvas { IsHitTestVisible = false, ClipToBounds = true };

            public StripsAdorner(UIElement chart) : base(chart)
            {
                AddVisualChild(Canvas);
            }

            protected override int VisualChildrenCount { get { return 1; } }

            protected override Visual GetVisualChild(int index)
            {
                return Canvas;
            }

            /// <summary>
            /// The canvas is given the adorner's full size, so its coordinates are those of the
            /// adorned chart that ViewportRect is given in.
            /// </summary>
            protected override Size ArrangeOverride(Size finalSize)
            {
                Canvas.Arrange(new Rect(finalSize));
                return finalSize;
            }
        }
    }
}
