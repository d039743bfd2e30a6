/*
 * Draws a chart axis as a 2D text element backed by an AxisSceneNode2D. Most dependency property
 * callbacks copy the new value into that scene node, and some also ask the owning Graph to refresh
 * or re-lay out its axes. Brush properties only raise a flag, and OnUpdate later turns the flagged
 * brushes into Direct2D brushes using the render device context. The scaling methods convert
 * between axis values and pixels, measuring along Height for Top and Right orientations and along
 * Width otherwise. AxisCollection passes every add, remove, replace and reset on to the owning
 * Graph.
 */
using HelixToolkit.Wpf.SharpDX.Elements2D;
using HelixToolkit.Wpf.SharpDX.Extensions;
using PELLERIX.Chart.Helix.SceneNode;
using SharpDX.Direct2D1;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using DW = System.Windows.Media;

namespace PELLERIX.Chart.Helix
{
    public class Axis : TextModel2DBase
    {
        #region Dependency Properties
        /// <summary>
        /// Only the scene node receives the caption; the parent graph is not refreshed.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(Axis), new PropertyMetadata(null,(o,e)=>
            {
                (o as Axis).AxisSceneNode.Caption = (String)e.NewValue;
            }));

        public static readonly DependencyProperty ShowMinorLinesProperty =
            DependencyProperty.Register("ShowMinorLines", typeof(bool), typeof(Axis), new PropertyMetadata(true,(o, e) =>
            {
                (o as Axis).AxisSceneNode.ShowMinorLines = (bool)e.NewValue;
            }));

        public static readonly DependencyProperty MinorLineCountProperty =
            DependencyProperty.Register("MinorLineCount", typeof(int), typeof(Axis), new PropertyMetadata(4, (o, e) =>
            {
                (o as Axis).AxisSceneNode.MinorLineCount = (int)e.NewValue;
            }));

        /// <summary>
        /// Besides updating the scene node, an orientation change asks the parent graph to re-lay
        /// out its axes, because the orientation decides whether the scaling methods measure along
        /// Height or Width.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(AxisOrientation), typeof(Axis), 
                new PropertyMetadata(AxisOrientation.Left,
                    (o,e) =>
                    {
                        (o as Axis).AxisSceneNode.Orientation = (AxisOrientation)e.NewValue;
                        if ((o as Axis).ParentGraph != null)
                        {
                            (o as Axis).ParentGraph.UpdateAxis(false);
                        }
                    }));

        /// <summary>
        /// Minimum, Maximum and Interval are each copied into the scene node first, and then
        /// UpdateGrid refreshes the parent graph so the grid follows the new range.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(Axis), 
                new PropertyMetadata(0.0,(o, e) =>
                    {
                        (o as Axis).AxisSceneNode.Minimum = (double)e.NewValue;
                        (o as Axis).UpdateGrid();
                    }));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(Axis), 
                new PropertyMetadata(100.0, 
                    (o, e) =>
                    {
                        (o as Axis).AxisSceneNode.Maximum = (double)e.NewValue;
                        (o as Axis).UpdateGrid();
                    }));

        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register("Interval", typeof(double), typeof(Axis), 
                new PropertyMetadata(10.0, 
                    (o, e) =>
                    {
                        (o as Axis).AxisSceneNode.Interval = (double)e.NewValue;
                        (o as Axis).UpdateGrid();
                    }));

        /// <summary>
        /// Brush callbacks only set a flag, because a Direct2D brush needs a device context and
        /// that is only available inside OnUpdate.
        /// </summary>
        public static readonly DependencyProperty MainStrokesBrushProperty =
            DependencyProperty.Register("MainStrokesBrush", typeof(DW.Brush), typeof(Axis),
                new PropertyMetadata(DW.Brushes.Black, (o, e) =>
                {
                    (o as Axis).mainStrokesBrushChanged = true;
                }));

        /// <summary>
        /// All flags start true so that the first OnUpdate builds every brush, including ones left
        /// at their default values.
        /// </summary>
        private bool mainStrokesBrushChanged = true;
        private bool minorStrokeBrushChanged = true;
        private bool gridBrushChanged = true;
        private bool mainIntervalBrushChanged = true; 

        public static readonly DependencyProperty MinorStrokesBrushProperty =
            DependencyProperty.Register("MinorStrokesBrush", typeof(DW.Brush), typeof(Axis),
                new PropertyMetadata(DW.Brushes.Black, (o, e) =>
                {
                    (o as Axis).minorStrokeBrushChanged = true;
                }));
        
        public static readonly DependencyProperty ValueStringFormatProperty = DependencyProperty.Register("ValueStringFormat", typeof(string), typeof(Axis), 
            new PropertyMetadata("F0", (o, e) =>
            {
                (o as Axis).AxisSceneNode.ValueStringFormat = (string)e.NewValue;
            }));

        public static readonly DependencyProperty GridThicknessProperty =
            DependencyProperty.Register("GridThickness", typeof(double), typeof(Axis), 
                new PropertyMetadata(1.0, (o, e) =>
                {
                    (o as Axis).AxisSceneNode.GridThickness = (double)e.NewValue;
                    (o as Axis).UpdateGrid();
                }));

        /// <summary>
        /// ShowGrid, MainInterval and ShowMainInterval are never copied into the scene node; their
        /// callbacks only refresh the parent graph, so they take effect only through code that
        /// reads them from this Axis.
        /// </summary>
        public static readonly DependencyProperty ShowGridProperty =
            DependencyProperty.Register("ShowGrid", typeof(bool), typeof(Axis), 
            new PropertyMetadata(true, (o, e) =>
            {
                (o as Axis).UpdateGrid();
            }));

        public static readonly DependencyProperty MainIntervalProperty =
            DependencyProperty.Register("MainInterval", typeof(double), typeof(Axis),
            new PropertyMetadata(1.0, (o, e) =>
            {
                (o as Axis).UpdateGrid();
            }));

        /// <summary>
        /// Sets the rebuild flag and also refreshes the graph so the main-interval band is redrawn
        /// with the new brush.
        /// </summary>
        public static readonly DependencyProperty MainIntervalBrushProperty =
            DependencyProperty.Register("MainIntervalBrush", typeof(DW.Brush), typeof(Axis),
                new PropertyMetadata(DW.Brushes.White, (o, e) =>
                {
                    (o as Axis).mainIntervalBrushChanged = true;
                    (o as Axis).UpdateGrid();
                }));

        public static readonly DependencyProperty ShowMainIntervalProperty =
            DependencyProperty.Register("ShowMainInterval", typeof(bool), typeof(Axis),
                new PropertyMetadata(false, (o, e) =>
                {
                    (o as Axis).UpdateGrid();
                }));

        public static readonly DependencyProperty GridBrushProperty =
            DependencyProperty.Register("GridBrush", typeof(DW.Brush), typeof(Axis),
                new PropertyMetadata(DW.Brushes.Black, (o, e) =>
                {
                    (o as Axis).gridBrushChanged = true;
                    (o as Axis).UpdateGrid();
                }));
        #endregion

        /// <summary>
        /// Stays null until assigned; every use in this class checks for null before touching it.
        /// </summary>
        private Graph _parent = null;
        internal Graph ParentGraph
        {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// Invalidates the scene node so that it redraws on the next render pass.
        /// </summary>
        public void Refresh()
        {
            this.SceneNode.InvalidateAll();
        }

        #region Property Wrappers
        public String Caption
        {
            get { return (String)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public bool ShowMinorLines
        {
            get { return (bool)GetValue(ShowMinorLinesProperty); }
            set { SetValue(ShowMinorLinesProperty, value); }
        }

        public int MinorLineCount
        {
            get { return (int)GetValue(MinorLineCountProperty); }
            set { SetValue(MinorLineCountProperty, value); }
        }

        public new AxisOrientation Orientation
        {
            get { return (AxisOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Moves the visible window while keeping its width. For example, with Minimum 0 and
        /// Maximum 100, setting Offset to 20 gives Minimum 20 and Maximum 120.
        /// </summary>
        public double Offset
        {
            get 
            {
                return Minimum; 
            }
            set
            {
                // Range must be read before Minimum changes, because it is computed from Minimum;
                // read afterwards, it would give 100 - 20 = 80 in the example, and Maximum would
                // stay at 100.
                double lenght = Range;
                Minimum = value;
                Maximum = Minimum + lenght;
            }
        }

        /// <summary>
        /// Setting Range keeps Minimum fixed and moves only Maximum.
        /// </summary>
        public double Range
        {
            get 
            {
                return Maximum - Minimum;
            }
            set
            {
                Maximum = Minimum + value;
            }
        }

        public double Interval
        {
            get { return (double)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        public DW.Brush MainStrokesBrush
        {
            get { return (DW.Brush)GetValue(MainStrokesBrushProperty); }
            set { SetValue(MainStrokesBrushProperty, value); }
        }

        public DW.Brush MinorStrokesBrush
        {
            get { return (DW.Brush)GetValue(MinorStrokesBrushProperty); }
            set { SetValue(MinorStrokesBrushProperty, value); }
        }

        public string ValueStringFormat
        {
            get { return (string)GetValue(ValueStringFormatProperty); }
            set { SetValue(ValueStringFormatProperty, value); }
        }

        public double GridThickness
        {
            get { return (double)GetValue(GridThicknessProperty); }
            set { SetValue(GridThicknessProperty, value); }
        }

        public bool ShowGrid
        {
            get { return (bool)GetValue(ShowGridProperty); }
            set { SetValue(ShowGridProperty, value); }
        }

        public double MainInterval
        {
            get { return (double)GetValue(MainIntervalProperty); }
            set { SetValue(MainIntervalProperty, value); }
        }

        public DW.Brush MainIntervalBrush
        {
            get { return (DW.Brush)GetValue(MainIntervalBrushProperty); }
            set { SetValue(MainIntervalBrushProperty, value); }
        }

        public bool ShowMainInterval
        {
            get { return (bool)GetValue(ShowMainIntervalProperty); }
            set { SetValue(ShowMainIntervalProperty, value); }
        }

        public DW.Brush GridBrush
        {
            get { return (DW.Brush)GetValue(GridBrushProperty); }
            set { SetValue(GridBrushProperty, value); }
        }
        #endregion

        /// <summary>
        /// Maps a value to a pixel position, floored. With Top or Right orientation the axis is
        /// inverted, so Minimum lands at Height: with range 0..100 and Height 200, step is 2 and
        /// value 25 gives 200 - 50 = 150. Otherwise Minimum lands at 0: with Width 400, value 25
        /// gives 100. It returns 0 while the measured size is infinite.
        /// </summary>
        public double GetScaled(double value)
        {
            double range = (Maximum - Minimum);

            if (Orientation == AxisOrientation.Top || Orientation == AxisOrientation.Right)
            {
                if (double.IsInfinity(this.Height))
                {
                    return 0;
                }
                double Len = this.Height;    //Total number of points
                double step = Len / range;
                return Math.Floor(Len - ((value - Minimum) * step));
            }
            else
            {
                if (Double.IsInfinity(this.Width))
                {
                    return 0;
                }
                double step = (this.Width / range);
                return Math.Floor(((value - Minimum) * step));
            }
        }

        /// <summary>
        /// Inverse of GetScaled, without flooring. With range 0..100 and Height 200 on a Top or
        /// Right axis, screen 150 gives 0 + (200 - 150) / 2 = 25; on other orientations, Width 400
        /// and screen 100 give 0 + 100 / 4 = 25.
        /// </summary>
        public double GetValueFromScreen(double screen)
        {
            double range = (Maximum - Minimum);
            double Len = 0;

            if (Orientation == AxisOrientation.Top || Orientation == AxisOrientation.Right)
            {
                if (double.IsInfinity(this.Height))
                {
                    return 0;
                }
                Len = this.Height;    //Total number of points
                double step = Len / range;
                return (Minimum + (Len - screen) / step);
            }
            else
            {
                if (Double.IsInfinity(this.Width))
                {
                    return 0;
                }
                Len = this.Width;    
                double step = (this.Width / range);
                return (Minimum + ((screen) / step));
            }
        }

        /// <summary>
        /// Converts a pixel length into a value span, ignoring Minimum and flooring the result.
        /// With range 100 and Width 400, step is 4, so 50 pixels give floor(12.5) = 12.
        /// </summary>
        public double GetValueFromLen(double screen)
        {
            double range = (Maximum - Minimum);

            if (Orientation == AxisOrientation.Top || Orientation == AxisOrientation.Right)
            {
                if (double.IsInfinity(this.Height))
                {
                    return 0;
                }
                double step = (this.Height / range);
                return Math.Floor(screen / step);
            }
            else
            {
                if (Double.IsInfinity(this.Width))
                {
                    return 0;
                }
                double step = (this.Width / range);
                return Math.Floor(screen / step);
            }
        }

        /// <summary>
        /// Converts a value span into a pixel length, the counterpart of GetValueFromLen. With
        /// range 100 and Height 200, a span of 7.3 gives floor(14.6) = 14.
        /// </summary>
        public double GetLenScaled(double value)
        {
            double range = (Maximum - Minimum);

            if (Orientation == AxisOrientation.Top || Orientation == AxisOrientation.Right)
            {
                if (double.IsInfinity(this.Height))
                {
                    return 0;
                }
                double step = (this.Height / range);
                return Math.Floor(value * step);
            }
            else
            {
                if (Double.IsInfinity(this.Width))
                {
                    return 0;
                }
                double step = (this.Width / range);
                return Math.Floor(value * step);
            }
        }

        /// <summary>
        /// Virtual so that subclasses can change how tick values are turned into text; the default
        /// formats the number with ValueStringFormat, which defaults to "F0".
        /// </summary>
        internal virtual string ValueToString(double val)
        {
            return val.ToString(ValueStringFormat);
        }


        /// <summary>
        /// Does nothing while the axis has no parent graph.
        /// </summary>
        internal void UpdateGrid()
        {
            if (_parent != null)
                _parent.DoRefresh();
        }


        #region HelixToolkit Stuff
        /// <summary>
        /// These brushes are built in OnUpdate and registered with the scene node through Collect,
        /// so the scene node releases them. When a brush changes, the previous one is disposed
        /// before it is replaced.
        /// </summary>
        internal SharpDX.Direct2D1.Brush D2DGridBrush = null;
        internal SharpDX.Direct2D1.Brush D2DMainIntervalBrush = null;

        /// <summary>
        /// A transparent fill keeps the element's background from covering the plot behind it.
        /// </summary>
        public Axis()
        {
            Fill = DW.Brushes.Transparent;
        }

        /// <summary>
        /// A visibility change refreshes the parent graph before the base class handles the change.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == VisibilityProperty)
            {
                if (ParentGraph != null)
                {
                    ParentGraph.DoRefresh();
                }
            }
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Attaching can mean a new render context, so all four flags are raised again to rebuild
        /// every brush against it on the next update.
        /// </summary>
        protected override void OnAttached()
        {
            minorStrokeBrushChanged = true;
            mainStrokesBrushChanged = true;
            gridBrushChanged = true;
            mainIntervalBrushChanged = true;
        }

        /// <summary>
        /// Rebuilds only the brushes whose flag is set, then clears that flag, so unchanged brushes
        /// are not recreated on every frame.
        /// </summary>
        protected override void OnUpdate(HelixToolkit.Wpf.SharpDX.RenderContext2D context)
        {
            base.OnUpdate(context);

            if (mainStrokesBrushChanged)
            {
                // The stroke brushes are handed straight to the scene node. A null WPF brush
                // short-circuits the call through ?. and leaves the scene node brush null.
                AxisSceneNode.MainStrokeBrush = MainStrokesBrush?.ToD2DBrush(context.DeviceContext);
                mainStrokesBrushChanged = false;
            }

            if (minorStrokeBrushChanged)
            {
                AxisSceneNode.MinorStrokeBrush = MinorStrokesBrush?.ToD2DBrush(context.DeviceContext);
                minorStrokeBrushChanged = false;
            }

            if (gridBrushChanged)
            {
                // The old grid brush is disposed and removed first, and the new one is registered
                // with Collect so the scene node owns its lifetime.
                SceneNode.RemoveAndDispose(ref D2DGridBrush);
                D2DGridBrush = GridBrush != null ? SceneNode.Collect(GridBrush.ToD2DBrush(context.DeviceContext)) : null;
                gridBrushChanged = false;
            }
            if (mainIntervalBrushChanged)
            {
                SceneNode.RemoveAndDispose(ref D2DMainIntervalBrush);
                D2DMainIntervalBrush = MainIntervalBrush != null ? SceneNode.Collect(MainIntervalBrush.ToD2DBrush(context.DeviceContext)) : null;
                mainIntervalBrushChanged = false;
            }

            // The axis also rebuilds the parent graph's baseline brush because it has a device
            // context here. When several axes share one graph, the first to update clears the flag
            // and the rest skip this step.
            if (ParentGraph!=null && ParentGraph.D2DBaseLineBrushChanged)
            {
                if (ParentGraph.D2DBaseLineBrush != null)
                {
                    ParentGraph.D2DBaseLineBrush.Dispose();
                }
                ParentGraph.D2DBaseLineBrush = ParentGraph.BaseLineBrush?.ToD2DBrush(context.DeviceContext);
                ParentGraph.D2DBaseLineBrushChanged = false;
            }

        }

        /// <summary>
        /// Property callbacks fire only on change, so a new scene node would otherwise miss values
        /// that were set earlier or left at their defaults. Brushes are not copied here; the flags
        /// handle them in OnUpdate.
        /// </summary>
        protected override void AssignDefaultValuesToSceneNode(HelixToolkit.Wpf.SharpDX.Model.Scene2D.SceneNode2D node)
        {
            base.AssignDefaultValuesToSceneNode(node);
            (node as AxisSceneNode2D).Caption = this.Caption;
            (node as AxisSceneNode2D).ValueStringFormat = this.ValueStringFormat;
            (node as AxisSceneNode2D).Minimum = this.Minimum;
            (node as AxisSceneNode2D).Maximum = this.Maximum;
            (node as AxisSceneNode2D).Interval = this.Interval;
            (node as AxisSceneNode2D).MinorLineCount = this.MinorLineCount;
            (node as AxisSceneNode2D).ShowMinorLines = this.ShowMinorLines;
            (node as AxisSceneNode2D).Orientation = this.Orientation;
            (node as AxisSceneNode2D).GridThickness = this.GridThickness;
        }

        /// <summary>
        /// AxisSceneNode relies on this factory, because it casts SceneNode with as and would yield
        /// null for any other node type.
        /// </summary>
        protected override HelixToolkit.Wpf.SharpDX.Model.Scene2D.SceneNode2D OnCreateSceneNode()
        {
            return new AxisSceneNode2D(this);
        }

        public AxisSceneNode2D AxisSceneNode
        {
            get 
            {
                return (SceneNode as AxisSceneNode2D);
            }
        }
        #endregion
    }

    /// <summary>
    /// Keeps the owning Graph in step with the collection by turning collection events into
    /// AddAxis, RemoveAxis and ClearAxis calls.
    /// </summary>
    public class AxisCollection : ObservableCollection<Axis>
    {
        private Graph _parent = null;
        internal Graph ParentGraph
        {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// The parent is fixed at construction, and the handler is subscribed here so that every
        /// later change is forwarded.
        /// </summary>
        internal AxisCollection(Graph parent)
        {
            _parent = parent;
            this.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(AxisCollection_CollectionChanged);
        }

        /// <summary>
        /// Because this hides Clear with new, only calls made through an AxisCollection reference
        /// run it. Through this method ClearAxis runs once before the items are removed and once
        /// more when base.Clear raises Reset and the handler runs.
        /// </summary>
        public new void Clear()
        {
            _parent.ClearAxis();
            base.Clear();
        }

        /// <summary>
        /// Move is not handled, so reordering axes does not notify the graph. With no parent, every
        /// event is ignored.
        /// </summary>
        private void AxisCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (_parent == null) return;

            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (Axis item in e.NewItems)
                        _parent.AddAxis(item);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (Axis item in e.OldItems)
                        _parent.RemoveAxis(item);
                    break;
                // Old items are removed from the graph before the new ones are added.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    foreach (Axis item in e.OldItems)
                        _parent.RemoveAxis(item);
                    foreach (Axis item in e.NewItems)
                        _parent.AddAxis(item);
                    break;
                // Reset carries no OldItems, so the graph is told to drop all of its axes instead.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    _parent.ClearAxis();
                    break;
            }
        }
    }
}
