/*
 * Hosts a Direct2D chart inside a WPF content control: a Viewport2DX whose Canvas2D holds an
 * AxisGrid, the axes and the series. The axis and series collections are given this graph, and the
 * internal Add, Remove and Clear methods attach or detach canvas children, then request a
 * relayout. DoRefresh posts at most one pending layout pass at Render priority. _Refresh measures
 * the horizontal axes, then the vertical ones against the height left over, and places the axes
 * around a central plot rectangle that the grid and each series fill. One EffectsManager is shared
 * by every instance and counted through a static usage counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using PELLERIX.Chart.DX.Elements2D;
using PELLERIX.Chart.DX.Model.Scene2D;

namespace PELLERIX.Chart.DX
{
    public class Graph : ContentControl, IDisposable
    {
        private Viewport2DX viewport;
        private Canvas2D canvas;
        /// <summary>
        /// Shared by every Graph; created by the first constructor that finds it null and disposed
        /// once eManagerUsage drops back to zero.
        /// </summary>
        private static EffectsManager eManager;
        static int eManagerUsage = 0;
        private bool disposedValue;
        private AxisGrid axisGrid;
        private AxisCollection _axes;
        private SeriesCollection _series;
        /// <summary>
        /// Native brush for base lines; released in Dispose.
        /// </summary>
        internal SharpDX.Direct2D1.Brush D2DBaseLineBrush;
        /// <summary>
        /// Starts true and is set again whenever BaseLineBrush changes, marking D2DBaseLineBrush as
        /// out of date.
        /// </summary>
        internal bool D2DBaseLineBrushChanged = true;
        /// <summary>
        /// Last layout pass posted to the dispatcher; DoRefresh checks its status so duplicate
        /// passes are not queued.
        /// </summary>
        private DispatcherOperation RefreshOperation;

        public Graph()
        {
            this.Background = null;
            viewport = new Viewport2DX();
            viewport.Background = null;
            viewport.BackgroundColor = Colors.White;
            viewport.EnableDesignModeRendering = false;
            viewport.EnableDeferredRendering = true;
            viewport.EnableSwapChainRendering = false;
            viewport.EnableDesignModeRendering = false;
            viewport.EnableD2DRendering = true;
            // Clearing the viewport's input bindings leaves it with no built-in key or mouse
            // commands.
            viewport.InputBindings.Clear();

            // Each constructor increments eManagerUsage after reusing or creating the shared
            // manager, and Dispose decrements it.
            if (eManager == null)
            {
                eManager = new EffectsManager();
            }

            viewport.EffectsManager = eManager;
            eManagerUsage++;
            canvas = new Canvas2D() { Background = null };
            viewport.Content2D = canvas;
            _axes = new AxisCollection(this);
            _series = new SeriesCollection(this);
            Content = viewport;
            // The grid is added as the first canvas child, before any axis or series.
            axisGrid = new AxisGrid();
            axisGrid.ParentGraph = this;
            canvas.Children.Add(axisGrid);
            // Both a size change and the first load trigger a relayout, because axis and plot
            // sizes are derived from RenderSize.
            SizeChanged += Graph_SizeChanged;
            Loaded += Graph_Loaded;
        }

        /// <summary>
        /// Changing the color only forwards the new value to the inner viewport; no refresh is
        /// requested.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty =
        DependencyProperty.Register("BackgroundColor", typeof(Color), typeof(Graph), new PropertyMetadata(Colors.White, (o, e) =>
        {
            var box = o as Graph;
            box.viewport.BackgroundColor = (Color)e.NewValue;
        }));
        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        /// <summary>
        /// Runs its body once, guarded by disposedValue. It releases the native base-line brush and
        /// gives back this instance's share of the EffectsManager. The last graph to be disposed
        /// disposes the manager and nulls the static field, so a Graph created afterwards builds a
        /// new one.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (D2DBaseLineBrush != null)
                {
                    D2DBaseLineBrush.Dispose();
                    D2DBaseLineBrush = null;
                }
                if (eManager != null)
                {
                    eManagerUsage--;
                    if (eManagerUsage == 0)
                    {
                        // Copied into a local because the ref parameter needs an IDisposable
                        // variable; the eManager field is cleared afterwards.
                        var oldEm = (IDisposable)eManager;
                        Disposer.RemoveAndDispose(ref oldEm);
                        eManager = null;
                    }
                }
                disposedValue = true;
                GC.SuppressFinalize(this);
            }
        }

        ~Graph()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #region Event handling.
        private void Graph_Loaded(object sender, RoutedEventArgs e)
        {
            DoRefresh();
        }

        private void Graph_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DoRefresh();
        }
        #endregion
        #region Properties.
        public AxisCollection Axes { get { return _axes; } }
        public SeriesCollection Series { get { return _series; } }
        public static readonly DependencyProperty BaseLinesProperty =
DependencyProperty.Register("BaseLines", typeof(bool), typeof(Graph), new PropertyMetadata(true, (o, e) =>
{
    var box = o as Graph;
    box.DoRefresh();
}));

        public bool BaseLines
        {
            get { return (bool)GetValue(BaseLinesProperty); }
            set { SetValue(BaseLinesProperty, value); }
        }
        public static readonly DependencyProperty BaseLineBrushProperty =
DependencyProperty.Register("BaseLineBrush", typeof(Brush), typeof(Graph), new PropertyMetadata(Brushes.Black, (o, e) =>
{
    var box = o as Graph;
    box.D2DBaseLineBrushChanged = true;
    box.DoRefresh();
}));

        public Brush BaseLineBrush
        {
            get { return (Brush)GetValue(BaseLineBrushProperty); }
            set { SetValue(BaseLineBrushProperty, value); }
        }

        /// <summary>
        /// Only visible axes count here, whereas UpdateAxis picks the first axis of an orientation
        /// whether visible or not.
        /// </summary>
        public bool HasLeftAxis
        {
            get
            {
                foreach (var ax in _axes)
                {
                    if (ax.Orientation == AxisOrientation.Left && ax.Visibility == Visibility.Visible)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool HasRightAxis
        {
            get
            {
                foreach (var ax in _axes)
                {
                    if (ax.Orientation == AxisOrientation.Right && ax.Visibility == Visibility.Visible)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool HasTopAxis
        {
            get
            {
                foreach (var ax in _axes)
                {
                    if (ax.Orientation == AxisOrientation.Top && ax.Visibility == Visibility.Visible)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool HasBottomAxis
        {
            get
            {
                foreach (var ax in _axes)
                {
                    if (ax.Orientation == AxisOrientation.Bottom && ax.Visibility == Visibility.Visible)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Written by UpdateAxis with the first left axis in collection order; AddSeries uses it as
        /// a series' default YAxis.
        /// </summary>
        public static readonly DependencyProperty FirstLeftAxisProperty =
        DependencyProperty.Register("FirstLeftAxis", typeof(Axis), typeof(Graph), new PropertyMetadata(null));
        public Axis FirstLeftAxis
        {
            get { return (Axis)GetValue(FirstLeftAxisProperty); }
            internal set { SetValue(FirstLeftAxisProperty, value); }
        }
        /// <summary>
        /// Written by UpdateAxis with the first bottom axis in collection order; AddSeries uses it
        /// as a series' default XAxis.
        /// </summary>
        public static readonly DependencyProperty FirstBottomAxisProperty =
        DependencyProperty.Register("FirstBottomAxis", typeof(Axis), typeof(Graph), new PropertyMetadata(null));

        public Axis FirstBottomAxis
        {
            get { return (Axis)GetValue(FirstBottomAxisProperty); }
            internal set { SetValue(FirstBottomAxisProperty, value); }
        }
        /// <summary>Update the first axis, bool intern set to true when the refresh is called be the Graph without any update need.</summary>
        internal bool UpdateAxis(bool intern = false)
        {
            var resf = false;
            Axis firstY1 = null;
            Axis firstX1 = null;
            Axis firstY2 = null;
            Axis firstX2 = null;
            // Keeps the first axis of each orientation in collection order, ignoring visibility;
            // for example, axes [Bottom A, Left B, Bottom C] give firstX1 = A and firstY1 = B.
            foreach (var axi in _axes)
            {
                switch (axi.Orientation)
                {
                    case AxisOrientation.Bottom:
                        if (firstX1 == null)
                        {
                            firstX1 = axi;
                        }
                        break;
                    case AxisOrientation.Top:
                        if (firstX2 == null)
                        {
                            firstX2 = axi;
                        }
                        break;
                    case AxisOrientation.Left:
                        if (firstY1 == null)
                        {
                            firstY1 = axi;
                        }
                        break;
                    case AxisOrientation.Right:
                        if (firstY2 == null)
                        {
                            firstY2 = axi;
                        }

                        break;
                    default:
                        break;
                }
            }
            // Only the left and bottom choices are published, and each property is written only
            // when the chosen axis differs from the current one.
            if (FirstLeftAxis != firstY1)
            {
                FirstLeftAxis = firstY1;
            }
            if (FirstBottomAxis != firstX1)
            {
                FirstBottomAxis = firstX1;
            }
            if (resf && !intern)
            {
                DoRefresh();
            }
            return resf;
        }

        /// <summary>
        /// The Contains check keeps an axis that is added again from appearing twice on the canvas.
        /// </summary>
        internal void AddAxis(Axis ax)
        {
            ax.ParentGraph = this;
            if (!canvas.Children.Contains(ax))
            {
                canvas.Children.Add(ax);
            }
            DoRefresh();
        }

        /// <summary>
        /// Only detaches the axis from the canvas; unlike ClearAxis, the axis is not disposed.
        /// </summary>
        internal void RemoveAxis(Axis ax)
        {
            if (canvas.Children.Contains(ax))
            {
                canvas.Children.Remove(ax);
            }
            DoRefresh();
        }

        internal void ClearAxis()
        {
            // Each axis is taken off the canvas, unlinked from this graph and disposed.
            foreach (var ax in _axes)
            {
                if (canvas.Children.Contains(ax))
                {
                    canvas.Children.Remove(ax);
                }
                ax.ParentGraph = null;
                ax.Dispose();
            }
            DoRefresh();
        }

        internal void AddSeries(Series s, int index)
        {
            s.ParentGraph = this;
            // The defaults are the values UpdateAxis last computed during a layout pass, so an
            // axis added after the most recent _Refresh is not yet considered.
            if (s.XAxis == null)
            {
                s.XAxis = FirstBottomAxis;
            }
            if (s.YAxis == null)
            {
                s.YAxis = FirstLeftAxis;
            }
            // Parent and axes are assigned first, so they are in place when Attach runs.
            s.Attach();
            if (!canvas.Children.Contains(s))
            {
                // The index applies to the canvas child list, which also contains the axis grid
                // and the axes.
                canvas.Children.Insert(index, s);
            }
            DoRefresh();
        }

        /// <summary>
        /// The series leaves the canvas before Remove is called and its parent is cleared; unlike
        /// ClearSeries, it is not disposed.
        /// </summary>
        internal void RemoveSeries(Series s)
        {
            if (canvas.Children.Contains(s))
            {
                canvas.Children.Remove(s);
            }
            s.Remove();
            s.ParentGraph = null;
            DoRefresh();
        }

        internal void ClearSeries()
        {
            foreach (var s in _series)
            {
                if (canvas.Children.Contains(s))
                {
                    canvas.Children.Remove(s);
                }
                s.Remove();
                s.ParentGraph = null;
                s.Dispose();
            }
            DoRefresh();
        }
        #endregion
        #region Layout, refresh, ...
        private void _Refresh()
        {
            // Passing intern = true means UpdateAxis never schedules another refresh from inside
            // this pass.
            UpdateAxis(true);
            // Ht sums the heights of visible top axes and HG those of visible bottom axes, with HG
            // starting at 1. Every horizontal axis is measured against the full render size and
            // keeps its measured height even when hidden.
            double Ht = 0, HG = 1;
            foreach (var ax in _axes)
            {
                if (ax.Orientation == AxisOrientation.Bottom)
                {
                    var s = ax.AxisSceneNode.MeasureAxis(new SharpDX.Size2F((float)RenderSize.Width, (float)RenderSize.Height));
                    ax.Height = s.Height;
                    if (ax.Visibility == Visibility.Visible)
                    {
                        HG += ax.Height;
                    }
                }
                else if (ax.Orientation == AxisOrientation.Top)
                {
                    var s = ax.AxisSceneNode.MeasureAxis(new SharpDX.Size2F((float)RenderSize.Width, (float)RenderSize.Height));
                    ax.Height = s.Height;
                    if (ax.Visibility == Visibility.Visible)
                    {
                        Ht += ax.Height;
                    }
                }
            }
            // Example: a 400x300 graph with one 30-high bottom axis and no top axis gives HG = 31,
            // Ht = 0 and gHeight = 269.
            var gHeight = RenderSize.Height - (HG + Ht);

            // Vertical axes are measured against gHeight, so they depend on the horizontal axes
            // having been measured first.
            double Wl = 0, Wr = 0;
            foreach (var ax in _axes)
            {
                if (ax.Orientation == AxisOrientation.Left)
                {
                    var s = ax.AxisSceneNode.MeasureAxis(new SharpDX.Size2F((float)RenderSize.Width, (float)gHeight));
                    ax.Width = s.Width;
                    if (ax.Visibility == Visibility.Visible)
                    {
                        Wl += s.Width;
                    }
                }
                else if (ax.Orientation == AxisOrientation.Right)
                {
                    var s = ax.AxisSceneNode.MeasureAxis(new SharpDX.Size2F((float)RenderSize.Width, (float)gHeight));
                    ax.Width = s.Width;
                    if (ax.Visibility == Visibility.Visible)
                    {
                        Wr += s.Width;
                    }
                }
            }
            // Continuing the example, one 50-wide left axis and no right axis give Wl = 50, Wr = 0
            // and gWidth = 350.
            var gWidth = RenderSize.Width - (Wl + Wr);

            // Left and top axes stack inward from the outer edge, so the first one is outermost.
            // Right axes start at the plot's right edge and bottom axes at its bottom edge, so the
            // first of those sits next to the plot. In the example, the left axis goes to (0, 0)
            // at 269 high and the bottom axis to (50, 269) at 350 wide.
            double xLeft = 0, xRight = RenderSize.Width - Wr, yTop = 0, yBottom = RenderSize.Height - HG;
            foreach (var ax in _axes)
            {
                if (ax.Visibility == Visibility.Visible)
                {
                    switch (ax.Orientation)
                    {
                        case AxisOrientation.Left:
                            Canvas2D.SetLeft(ax, xLeft); Canvas2D.SetTop(ax, Ht); ax.Height = gHeight;
                            xLeft += ax.Width;
                            break;
                        case AxisOrientation.Right:
                            Canvas2D.SetLeft(ax, xRight); Canvas2D.SetTop(ax, Ht); ax.Height = gHeight;
                            xRight += ax.Width;
                            break;
                        case AxisOrientation.Top:
                            Canvas2D.SetLeft(ax, Wl); Canvas2D.SetTop(ax, yTop); ax.Width = gWidth;
                            yTop += ax.Height;
                            break;
                        case AxisOrientation.Bottom:
                            Canvas2D.SetLeft(ax, Wl); Canvas2D.SetTop(ax, yBottom); ax.Width = gWidth;
                            yBottom += ax.Height;
                            break;
                        default:
                            break;
                    }
                    ax.Refresh();
                }
                else
                {
                    // Hidden axes still take the plot's length along their side, but they are
                    // neither positioned nor refreshed.
                    switch (ax.Orientation)
                    {
                        case AxisOrientation.Left:
                        case AxisOrientation.Right:
                            ax.Height = gHeight;
                            break;
                        case AxisOrientation.Top:
                        case AxisOrientation.Bottom:
                            ax.Width = gWidth;
                            break;
                        default:
                            break;
                    }
                }
            }

            // The grid fills the plot rectangle, which in the example is at (50, 0) with size
            // 350x269.
            Canvas2D.SetLeft(axisGrid, Wl); Canvas2D.SetTop(axisGrid, Ht); axisGrid.Width = gWidth; axisGrid.Height = gHeight; axisGrid.Refresh();

            // Every series gets the same rectangle as the grid, so all series and the grid overlap
            // exactly.
            foreach (var s in _series)
            {
                Canvas2D.SetLeft(s, Wl); Canvas2D.SetTop(s, Ht); s.Width = gWidth; s.Height = gHeight; s.Refresh();
            }
        }

        /// <summary>
        /// Coalesces requests: a new pass is posted only when none has been posted yet or the last
        /// one has completed. Many changes made before the Render-priority dispatch therefore
        /// produce a single _Refresh, which sees the latest state.
        /// </summary>
        public void DoRefresh()
        {
            if (RefreshOperation == null || RefreshOperation.Status == DispatcherOperationStatus.Completed)
            {
                RefreshOperation = Dispatcher.BeginInvoke(new Action(() =>
                 {
                     _Refresh();
                 }), DispatcherPriority.Render, Array.Empty<object>());
            }
        }
        #endregion
    }
}
