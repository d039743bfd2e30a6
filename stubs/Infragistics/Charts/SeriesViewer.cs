// Stand-in for the Infragistics WPF controls 18.1 (not served): the chart host of the
// XamDataChart family (SeriesViewer, XamDataChart, their collections and mouse event data).
// It holds its axes, series, window and legend, raises the series mouse events when the mouse
// moves over it with series present, and draws nothing.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Controls.Charts;

namespace Infragistics.Controls
{
    public abstract class SeriesViewer : Control
    {
        public static readonly DependencyProperty WindowRectProperty = DependencyProperty.Register(
            "WindowRect", typeof(Rect), typeof(SeriesViewer), new PropertyMetadata(new Rect(0, 0, 1, 1)));
        public static readonly DependencyProperty LegendProperty = DependencyProperty.Register(
            "Legend", typeof(Legend), typeof(SeriesViewer), new PropertyMetadata(null));
        public static readonly DependencyProperty PlotAreaBackgroundProperty = DependencyProperty.Register(
            "PlotAreaBackground", typeof(Brush), typeof(SeriesViewer), new PropertyMetadata(null));
        public static readonly DependencyProperty CrosshairVisibilityProperty = DependencyProperty.Register(
            "CrosshairVisibility", typeof(Visibility), typeof(SeriesViewer), new PropertyMetadata(Visibility.Collapsed));

        protected SeriesViewer()
        {
            Series = new SeriesCollection { Owner = this };
        }

        public SeriesCollection Series { get; }
        public Rect WindowRect { get { return (Rect)GetValue(WindowRectProperty); } set { SetValue(WindowRectProperty, value); } }
        public Legend Legend { get { return (Legend)GetValue(LegendProperty); } set { SetValue(LegendProperty, value); } }
        public Brush PlotAreaBackground { get { return (Brush)GetValue(PlotAreaBackgroundProperty); } set { SetValue(PlotAreaBackgroundProperty, value); } }
        public Visibility CrosshairVisibility { get { return (Visibility)GetValue(CrosshairVisibilityProperty); } set { SetValue(CrosshairVisibilityProperty, value); } }

        /// <summary>The window actually shown; the stand-in shows the requested one.</summary>
        public Rect ActualWindowRect { get { return WindowRect; } }

        /// <summary>The plot area in pixels: the whole control, as nothing else is drawn.</summary>
        public Rect ViewportRect { get { return new Rect(0, 0, ActualWidth, ActualHeight); } }

        internal Rect EffectiveViewport { get { return ViewportRect; } }

        internal void InvalidatePanels() { }

        /// <summary>Series and axes are logical children, so their bindings find the chart's names and data context.</summary>
        internal void Adopt(FrameworkElement child) { if (child.Parent == null) AddLogicalChild(child); }
        internal void Release(FrameworkElement child) { if (child.Parent == this) RemoveLogicalChild(child); }

        public event EventHandler<ChartMouseEventArgs> SeriesMouseEnter;
        public event EventHandler<ChartMouseEventArgs> SeriesMouseLeave;
        public event EventHandler<ChartMouseEventArgs> SeriesMouseMove;

        private Series overSeries;

        /// <summary>With nothing drawn, the mouse counts as over the topmost visible series.</summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Series top = null;
            for (int i = Series.Count - 1; i >= 0 && top == null; i--)
                if (Series[i].Visibility == Visibility.Visible) top = Series[i];
            if (top != overSeries) ChangeOverSeries(top, e);
            if (top != null) Raise(SeriesMouseMove, top, e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            ChangeOverSeries(null, e);
        }

        private void ChangeOverSeries(Series series, MouseEventArgs e)
        {
            if (overSeries != null && overSeries.SeriesViewer == this) Raise(SeriesMouseLeave, overSeries, e);
            overSeries = series;
            if (series != null) Raise(SeriesMouseEnter, series, e);
        }

        private void Raise(EventHandler<ChartMouseEventArgs> handler, Series series, MouseEventArgs e)
        {
            if (handler != null) handler(this, new ChartMouseEventArgs(series, e));
        }
    }
}

namespace Infragistics.Controls.Charts
{
    public class ChartMouseEventArgs : EventArgs
    {
        private readonly MouseEventArgs mouse;
        internal ChartMouseEventArgs(Series series, MouseEventArgs mouse)
        {
            Series = series;
            this.mouse = mouse;
        }
        public Series Series { get; }
        public Point GetPosition(UIElement relativeTo) { return mouse.GetPosition(relativeTo); }
    }

    /// <summary>The chart's series; a series added gets the chart as its SeriesViewer and is rendered.</summary>
    public class SeriesCollection : ObservableCollection<Series>
    {
        internal SeriesViewer Owner { get; set; }

        protected override void InsertItem(int index, Series item)
        {
            base.InsertItem(index, item);
            Owner.Adopt(item);
            item.SeriesViewer = Owner;
            item.RenderSeries(false);
        }

        protected override void SetItem(int index, Series item)
        {
            Owner.Release(this[index]);
            this[index].SeriesViewer = null;
            base.SetItem(index, item);
            Owner.Adopt(item);
            item.SeriesViewer = Owner;
            item.RenderSeries(false);
        }

        protected override void RemoveItem(int index)
        {
            Owner.Release(this[index]);
            this[index].SeriesViewer = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (Series s in this) { Owner.Release(s); s.SeriesViewer = null; }
            base.ClearItems();
        }
    }

    /// <summary>The chart's axes; an axis added gets the chart as its SeriesViewer.</summary>
    public class AxisCollection : ObservableCollection<Axis>
    {
        internal SeriesViewer Owner { get; set; }

        protected override void InsertItem(int index, Axis item)
        {
            base.InsertItem(index, item);
            Owner.Adopt(item);
            item.SeriesViewer = Owner;
        }

        protected override void SetItem(int index, Axis item)
        {
            Owner.Release(this[index]);
            this[index].SeriesViewer = null;
            base.SetItem(index, item);
            Owner.Adopt(item);
            item.SeriesViewer = Owner;
        }

        protected override void RemoveItem(int index)
        {
            Owner.Release(this[index]);
            this[index].SeriesViewer = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (Axis a in this) { Owner.Release(a); a.SeriesViewer = null; }
            base.ClearItems();
        }
    }

    public class XamDataChart : SeriesViewer
    {
        /// <summary>
        /// HorizontalZoomable, VerticalZoomable and AnimateSeriesWhenAxisRangeChanges are only
        /// stored in this stub, and nothing here acts on them. Setting the two zoomable flags to
        /// true therefore never lets the mouse zoom or change WindowRect, unlike the Infragistics
        /// XamDataChart, where they let the user zoom in that direction. Series also never animate
        /// when an axis range changes.
        /// </summary>
        public static readonly DependencyProperty HorizontalZoomableProperty = DependencyProperty.Register(
            "HorizontalZoomable", typeof(bool), typeof(XamDataChart), new PropertyMetadata(false));
        public static readonly DependencyProperty VerticalZoomableProperty = DependencyProperty.Register(
            "VerticalZoomable", typeof(bool), typeof(XamDataChart), new PropertyMetadata(false));
        public static readonly DependencyProperty AnimateSeriesWhenAxisRangeChangesProperty = DependencyProperty.Register(
            "AnimateSeriesWhenAxisRangeChanges", typeof(bool), typeof(XamDataChart), new PropertyMetadata(false));

        public XamDataChart()
        {
            Axes = new AxisCollection { Owner = this };
        }

        public AxisCollection Axes { get; }
        public bool HorizontalZoomable { get { return (bool)GetValue(HorizontalZoomableProperty); } set { SetValue(HorizontalZoomableProperty, value); } }
        public bool VerticalZoomable { get { return (bool)GetValue(VerticalZoomableProperty); } set { SetValue(VerticalZoomableProperty, value); } }
        public bool AnimateSeriesWhenAxisRangeChanges { get { return (bool)GetValue(AnimateSeriesWhenAxisRangeChangesProperty); } set { SetValue(AnimateSeriesWhenAxisRangeChangesProperty, value); } }
    }

    public class Legend : ContentControl { }
}
