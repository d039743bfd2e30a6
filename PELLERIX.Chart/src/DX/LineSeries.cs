/*
 * Exposes a line chart series as WPF dependency properties and mirrors each change onto its
 * LineSeriesSceneNode2D, which does the drawing. Most properties are forwarded at once, but the
 * passed-fill brush is only flagged and then converted in OnUpdate, since the Direct2D brush needs
 * the render context's device. AssignDefaultValuesToSceneNode pushes the current property values
 * onto a node. GetHeightAt reads the bound data under LockData/ReleaseData, caches it as points,
 * and linearly interpolates a scaled Y value for an X position.
 */
using System;
using System.Collections.Generic;
using PELLERIX.Chart.DX.Model.Scene2D;
 
 
namespace PELLERIX.Chart.DX
{
	using System.Windows;
	using System.Windows.Media;
    
	using System.Windows.Input;
    using System.Windows.Interop;
    using PELLERIX.Chart.DX.Model.Scene2D.Chart;

    public class LineSeries : Series
    {
        /// <summary>
        /// Raw X/Y pairs after the member converters, but before axis scaling. Rebuilt by
        /// GetHeightAt when null or when DataChanged is set.
        /// </summary>
        private List<Point> HeightCache = null;

        public LineSeries() : base()
        {
        }

        /// <summary>
        /// The as-cast yields null when SceneNode is not a LineSeriesSceneNode2D.
        /// </summary>
        public LineSeriesSceneNode2D LSScene
        {
            get { return SceneNode as LineSeriesSceneNode2D; }
        }

        /// <summary>
        /// The change callback writes straight to the scene node, so the value takes effect without
        /// a re-read in OnUpdate.
        /// </summary>
        public static readonly DependencyProperty ProgressPositionProperty =
           DependencyProperty.Register(
               "ProgressPosition",
               typeof(double),
               typeof(LineSeries),
               new PropertyMetadata(0.0, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
               {
                   (o as LineSeries).LSScene.ProgressPosition = (double)e.NewValue;
               }));

        public double ProgressPosition
        {
            get { return (double)GetValue(ProgressPositionProperty); }
            set { SetValue(ProgressPositionProperty, value); }
        }

        public static readonly DependencyProperty ReduceSameXValuesProperty =
           DependencyProperty.Register(
               "ReduceSameXValues",
               typeof(bool),
               typeof(LineSeries),
               new PropertyMetadata(false, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
               {
                   (o as LineSeries).LSScene.ReduceSameXValues = (bool)e.NewValue;
               }));

        public bool ReduceSameXValues
        {
            get { return (bool)GetValue(ReduceSameXValuesProperty); }
            set { SetValue(ReduceSameXValuesProperty, value); }
        }

        /// <summary>
        /// Starts true so the first OnUpdate builds the Direct2D brush even if the property was
        /// never set.
        /// </summary>
        private bool passedFillBrushChanged = true;

        /// <summary>
        /// The callback only raises the flag; the conversion to a Direct2D brush needs a device
        /// context, which is available only in OnUpdate.
        /// </summary>
        public static readonly DependencyProperty PassedFillBrushProperty =
           DependencyProperty.Register(
               "PassedFillBrush",
               typeof(Brush),
               typeof(LineSeries),
               new PropertyMetadata(Brushes.Lime,
               delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
               {
                    (o as LineSeries).passedFillBrushChanged = true;
               }));

        public Brush PassedFillBrush
        {
            get { return ((Brush)GetValue(PassedFillBrushProperty)); }
            set { SetValue(PassedFillBrushProperty, value); }
        }

        public static readonly DependencyProperty FillAreaProperty =
           DependencyProperty.Register(
               "FillArea",
               typeof(bool),
               typeof(LineSeries),
               new PropertyMetadata(false, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
               {
                   (o as LineSeries).LSScene.FillArea = (bool)e.NewValue;
               }));

        public bool FillArea
        {
            get { return (bool)GetValue(FillAreaProperty); }
            set { SetValue(FillAreaProperty, value); }
        }

        public static readonly DependencyProperty FillGradientMinProperty =
           DependencyProperty.Register(
               "FillGradientMin",
               typeof(double),
               typeof(LineSeries),
               new PropertyMetadata(0.0, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
               {
                   (o as LineSeries).LSScene.FillGradientMin = (double)e.NewValue;
               }));

        public double FillGradientMin
        {
            get { return (double)GetValue(FillGradientMinProperty); }
            set { SetValue(FillGradientMinProperty, value); }
        }

        public static readonly DependencyProperty FillGradientMaxProperty =
           DependencyProperty.Register(
               "FillGradientMax",
               typeof(double),
               typeof(LineSeries),
               new PropertyMetadata(1.0, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
               {
                   (o as LineSeries).LSScene.FillGradientMax = (double)e.NewValue;
               }));

        public double FillGradientMax
        {
            get { return (double)GetValue(FillGradientMaxProperty); }
            set { SetValue(FillGradientMaxProperty, value); }
        }


        public delegate void MousePositionEvent(object sender, double x, double y);
        
        public event MousePositionEvent MousePosition;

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
        /// Returns the Y axis-scaled value of the line at X = position, assuming Data is ordered by
        /// X. Before the first point, it returns the first point's Y, because posx starts equal to
        /// that X and xSize is 0. After the last point, it returns the last point's scaled Y. With
        /// no data, it returns 0.0 unscaled.
        /// </summary>
        public double GetHeightAt(double position)
        {
            LockData();
            bool setup = true;
            double posx = 0;
            double posy = 0;
            double retval = 0.0;
            // Each item's X and Y are read through the member properties and optional converters,
            // and both are cast to double, so the converters must return doubles.
            if (this.HeightCache == null || DataChanged)
            {
                HeightCache = new List<Point>();
                try
                {
                    foreach (var item in Data)
                    {
                        var x = (double)getValue(item, _xMemberProperty);
                        if (XMemberConverter != null) x = (double)XMemberConverter.Convert(x, typeof(double), null, null);
                        var y = (double)getValue(item, _yMemberProperty);
                        if (_yMemberConverter != null) y = (double)_yMemberConverter.Convert(y, typeof(double), null, null);
                        this.HeightCache.Add(new Point(x, y));
                    }
                }
                catch
                {
                    // Clearing the cache stops a partly filled list from being reused, and the
                    // data lock is released before rethrowing so it is not left held.
                    HeightCache = null;
                    ReleaseData();
                    throw;
                }
            }
            foreach (var item in this.HeightCache)
            {
                var x = item.X;
                var y = item.Y;

                // The first point seeds the previous point, so the segment is zero-width if
                // position already lies before it.
                if (setup)
                {
                    setup = false;
                    posx = x;
                    posy = y;
                }
                // Keeps the latest point's scaled Y as the fallback when no point lies past the
                // position.
                retval = YAxis.GetScaled(y);
                // The comparison is strict, so a point exactly at position does not end the
                // search. The value then comes from the segment to the next point.
                if (x > position)
                {
                    double res = y;
                    var xSize = (x - posx);
                    // Consecutive points with equal X (for example, the first point, or
                    // duplicates) take the current point's Y and avoid dividing by zero.
                    if (xSize == 0)
                    {
                        res = y;
                    }
                    else if (y > posy)
                    {
                        var ySize = (y - posy);
                        var pos = position - posx;
                        // Rising segment interpolated from the left end: for (0,10) to (10,20) at
                        // position 5, 10 + 10*5/10 = 15.
                        res = posy + (ySize * pos) / xSize;
                    }
                    else
                    {
                        // Falling or flat segment interpolated from the right end: for (0,20) to
                        // (10,10) at position 4, 10 + 10*(10-4)/10 = 16.
                        var ySize = posy - y;
                        var pos = x - position;
                        res = y + (ySize * pos) / xSize;
                    }
                    // Every exit path releases the lock taken at entry.
                    ReleaseData();
                    return YAxis.GetScaled(res);
                }
                posx = x;
                posy = y;
            }
            ReleaseData();
            return retval;
        }

        public override void Remove()
        {

        }

        protected override SceneNode2D OnCreateSceneNode()
        {
            var node = new LineSeriesSceneNode2D(this);
            return node;
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Forces the brush to be rebuilt for the node attached now, since a brush built
            // earlier would belong to a different device context.
            this.passedFillBrushChanged = true;
        }

        protected override void OnUpdate(RenderContext2D context)
        {
            base.OnUpdate(context);

            if (this.passedFillBrushChanged)
            {
                // A null WPF brush clears the node's brush instead of converting.
                this.LSScene.PassedFillBrush = this.PassedFillBrush != null ? this.PassedFillBrush.ToD2DBrush(context.DeviceContext) : null;
                this.passedFillBrushChanged = false;
            }
        }

        /// <summary>
        /// Copies the current dependency values onto a node. Values set before the node existed
        /// were not forwarded, because the change callbacks only write to the node present at that
        /// moment.
        /// </summary>
        protected override void AssignDefaultValuesToSceneNode(SceneNode2D node)
        {
            base.AssignDefaultValuesToSceneNode(node);
            (node as LineSeriesSceneNode2D).ProgressPosition = this.ProgressPosition;
            (node as LineSeriesSceneNode2D).ReduceSameXValues = this.ReduceSameXValues;
            (node as LineSeriesSceneNode2D).FillArea = this.FillArea;
            (node as LineSeriesSceneNode2D).FillGradientMin = this.FillGradientMin;
            (node as LineSeriesSceneNode2D).FillGradientMax = this.FillGradientMax;
        }
    }
}
