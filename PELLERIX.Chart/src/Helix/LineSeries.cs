/*
 * Defines a line series drawn by a LineSeriesSceneNode2D, with dependency properties for a
 * progress position, same-X reduction, area filling with gradient bounds and a brush for the
 * passed area. Most properties forward each new value straight to the scene node in their change
 * callbacks. The passed-area brush instead sets a flag, and OnUpdate converts it to a Direct2D
 * brush on the render context. GetHeightAt interpolates the data at a given X from a cached point
 * list and returns the result on the Y axis scale.
 */
namespace PELLERIX.Chart.Helix
{
    using PELLERIX.Chart.Helix.SceneNode;
    using HelixToolkit.Wpf.SharpDX.Model.Scene2D;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using HelixToolkit.Wpf.SharpDX.Extensions;
    using System.Windows.Media;
    using HelixToolkit.Wpf.SharpDX;

    public class LineSeries : Series
    {
        public delegate void MousePositionEvent(object sender, double x, double y);

        public event MousePositionEvent MousePosition;

        public LineSeries() : base() { }

        /// <summary>
        /// Each input override in this class is empty, so a line series does nothing on these
        /// canvas mouse and key events.
        /// </summary>
        protected override void chartCanvas_MouseMove(object sender, MouseEventArgs e)
        {

        }

        protected override void chartCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        protected override void chartCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        protected override void chartCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {

        }

        protected override void chartCanvas_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        protected override void chartCanvas_KeyUp(object sender, KeyEventArgs e)
        {

        }

        protected override void chartCanvas_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Returns null when the scene node is not a LineSeriesSceneNode2D; OnCreateSceneNode below
        /// always supplies one.
        /// </summary>
        public PELLERIX.Chart.Helix.SceneNode.LineSeriesSceneNode2D LSScene
        {
            get { return SceneNode as PELLERIX.Chart.Helix.SceneNode.LineSeriesSceneNode2D; }
        }

        #region Proiezione cursore

        public static readonly DependencyProperty ProgressPositionProperty =
            DependencyProperty.Register("ProgressPosition", typeof(double), typeof(LineSeries), new PropertyMetadata(0.0, (o, e) => (((LineSeries)o).LSScene.ProgressPosition = (double)e.NewValue)));

        public double ProgressPosition
        {
            get { return (double)GetValue(ProgressPositionProperty); }
            set { SetValue(ProgressPositionProperty, value); }
        }

        /// <summary>
        /// X/Y pairs read from Data after member lookup and the optional converters; GetHeightAt
        /// rebuilds the list when it is null or when DataChanged is set.
        /// </summary>
        private List<Point> HeightCache = null;

        /// <summary>
        /// Expects Data sorted by ascending X: it stops at the first point whose X exceeds
        /// position, interpolates linearly between that point and the previous one, then scales the
        /// value with YAxis. Before the first X it returns the first Y; at or past the last X it
        /// returns the last Y; on empty data it returns 0, unscaled.
        /// </summary>
        public double GetHeightAt(double position)
        {
            // Data stays locked for both the cache rebuild and the walk; each of the two return
            // paths releases it.
            LockData();
            bool one = true;
            double old_x = 0, old_y = 0, lasth = 0;
            // DataChanged is not cleared in this method, so the cache is rebuilt on every call for
            // as long as the flag stays set.
            if (HeightCache == null || DataChanged)
            {
                HeightCache = new System.Collections.Generic.List<Point>();
                foreach (var o in Data)
                {

                    double x = (double)getValue(o, _xMemberProperty);
                    if (XMemberConverter != null)
                        x = (double)XMemberConverter.Convert((object)x, typeof(double), null, null);

                    double y = (double)getValue(o, _yMemberProperty);
                    if (_yMemberConverter != null)
                        y = (double)_yMemberConverter.Convert((object)y, typeof(double), null, null);
                    HeightCache.Add(new Point(x, y));
                }
            }

            foreach (Point p in HeightCache)
            {
                double x = p.X;
                double y = p.Y;

                // The first point seeds old_x and old_y with itself, so a position before the
                // first X gives dx = 0 and returns that point's Y.
                if (one)
                {
                    one = false;
                    old_x = x;
                    old_y = y;
                }

                // Scaled Y of the latest point visited; this is the result when position is at or
                // beyond every X.
                lasth = YAxis.GetScaled(y);

                // Rising example with points (0,10) and (10,30) at position 4: dx = 10, dy = 20,
                // ds = 4, incr = 8, so currh = 18.
                if (x > position)
                {
                    double currh = y;
                    double dx = x - old_x;
                    if (dx == 0)
                        currh = y;
                    else if (y > old_y)
                    {
                        double dy = y - old_y;
                        double ds = position - old_x;
                        double incr = dy * ds / dx;
                        currh = old_y + incr;
                    }
                    else
                    {
                        // A falling segment is measured from its right end: points (0,30) and
                        // (10,10) at position 4 give dy = 20, ds = 6, incr = 12 and currh = 22,
                        // the same point on the line that the rising formula would give.
                        double dy = old_y - y;
                        double ds = x - position;
                        double incr = dy * ds / dx;
                        currh = y + incr;
                    }

                    ReleaseData();
                    return YAxis.GetScaled(currh);
                }
                old_x = x;
                old_y = y;
            }
            ReleaseData();
            return lasth;
        }

        #endregion

        #region Reduce Same X Values

        public static readonly DependencyProperty ReduceSameXValuesProperty =
            DependencyProperty.Register("ReduceSameXValues", typeof(bool), typeof(LineSeries), new PropertyMetadata(false, (o, e) => (((LineSeries)o).LSScene.ReduceSameXValues = (bool)e.NewValue)));

        public bool ReduceSameXValues
        {
            get { return (bool)GetValue(ReduceSameXValuesProperty); }
            set { SetValue(ReduceSameXValuesProperty, value); }
        }

        #endregion

        /// <summary>
        /// Supplies the node type that LSScene and every forwarding callback cast to, passing this
        /// series to it.
        /// </summary>
        protected override SceneNode2D OnCreateSceneNode()
        {
            return new PELLERIX.Chart.Helix.SceneNode.LineSeriesSceneNode2D(this);
        }


        #region Colore area passata

        /// <summary>
        /// Starts true, and both the property callback and OnAttached set it again; OnUpdate clears
        /// it after building the Direct2D brush.
        /// </summary>
        private bool passedFillBrushChanged = true;

        public static readonly DependencyProperty PassedFillBrushProperty =
            DependencyProperty.Register("PassedFillBrush", typeof(Brush), typeof(LineSeries), new PropertyMetadata(Brushes.Lime, (o, e) => (o as LineSeries).passedFillBrushChanged = true));


        public Brush PassedFillBrush
        {
            get { return (Brush)GetValue(PassedFillBrushProperty); }
            set { SetValue(PassedFillBrushProperty, value); }
        }

        #endregion

        #region Riempimento area

        public static readonly DependencyProperty FillAreaProperty =
            DependencyProperty.Register("FillArea", typeof(bool), typeof(LineSeries), new PropertyMetadata(false, (o, e) => (o as LineSeries).LSScene.FillArea = (bool)e.NewValue));

        public bool FillArea
        {
            get { return (bool)GetValue(FillAreaProperty); }
            set { SetValue(FillAreaProperty, value); }
        }

        public static readonly DependencyProperty FillGradientMinProperty =
            DependencyProperty.Register("FillGradientMin", typeof(double), typeof(LineSeries), new PropertyMetadata(0.0, (o, e) => (o as LineSeries).LSScene.FillGradientMin = (double)e.NewValue));

        public double FillGradientMin
        {
            get { return (double)GetValue(FillGradientMinProperty); }
            set { SetValue(FillGradientMinProperty, value); }
        }

        public static readonly DependencyProperty FillGradientMaxProperty =
            DependencyProperty.Register("FillGradientMax", typeof(double), typeof(LineSeries), new PropertyMetadata(1.0, (o, e) => (o as LineSeries).LSScene.FillGradientMax = (double)e.NewValue));

        public double FillGradientMax
        {
            get { return (double)GetValue(FillGradientMaxProperty); }
            set { SetValue(FillGradientMaxProperty, value); }
        }

        #endregion

        /// <summary>
        /// RemoveSeries and ClearSeries call this; a line series releases nothing extra here.
        /// </summary>
        public override void Remove()
        {
        }

        protected override void OnUpdate(RenderContext2D context)
        {
            base.OnUpdate(context);

            // Conversion needs the render target from the context, so it waits for the first
            // update after a change; a null PassedFillBrush hands null to the scene node.
            if (this.passedFillBrushChanged)
            {
                LSScene.PassedFillBrush = PassedFillBrush != null ? PassedFillBrush.ToD2DBrush((SharpDX.Direct2D1.RenderTarget)context.DeviceContext) : null;
                passedFillBrushChanged = false;
            }
        }

        /// <summary>
        /// Raises the flag so the next OnUpdate builds the Direct2D brush again after the series is
        /// attached.
        /// </summary>
        protected override void OnAttached()
        {
            this.passedFillBrushChanged = true;
        }

        /// <summary>
        /// Copies ProgressPosition, ReduceSameXValues and FillArea onto the new node on top of the
        /// base defaults; the passed-area brush reaches the node through the OnUpdate flag instead.
        /// </summary>
        protected override void AssignDefaultValuesToSceneNode(SceneNode2D node)
        {
            base.AssignDefaultValuesToSceneNode(node);
            ((PELLERIX.Chart.Helix.SceneNode.LineSeriesSceneNode2D)node).ProgressPosition = this.ProgressPosition;
            ((PELLERIX.Chart.Helix.SceneNode.LineSeriesSceneNode2D)node).ReduceSameXValues = this.ReduceSameXValues;
            ((PELLERIX.Chart.Helix.SceneNode.LineSeriesSceneNode2D)node).FillArea = this.FillArea;
        }
    }
}
