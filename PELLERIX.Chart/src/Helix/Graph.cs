/*
 * Hosts a chart inside a WPF user control. A Helix SharpDX viewport, with every camera gesture
 * turned off, draws a 2D canvas that holds the axis grid, the axes and the series. Axes and series
 * arrive through the two collections built in the constructor, and these call back into AddAxis,
 * RemoveAxis, AddSeries and the other internal methods. Each change ends in DoRefresh, which
 * queues a single layout pass on the dispatcher. That pass measures the axes, stacks them along
 * the four edges and gives the remaining rectangle to the grid and to every series. All instances
 * share one effects manager through a static field and a usage count.
 */
namespace PELLERIX.Chart.Helix
{
    using HelixToolkit.Wpf.SharpDX;
    using HelixToolkit.Wpf.SharpDX.Elements2D;
    using System;
    using System.Windows;
    using System.Windows.Media;
    using SharpDX.Mathematics.Interop;

    /// <summary>
    /// Class per la gestione del grafico
    /// </summary>
    public class Graph : System.Windows.Controls.UserControl, System.IDisposable
    {

        #region Demo

        /// <summary>
        /// The change callback copies each new value straight onto the viewport, so the viewport
        /// colour follows this property; the constructor also starts the viewport at white,
        /// matching the default here.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.Register("BackgroundColor", typeof(Color), typeof(Graph), new PropertyMetadata(Colors.White, (o, e) => (o as Graph).viewport.BackgroundColor = (Color)e.NewValue));

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        #endregion

        /// <summary>
        /// Created in the constructor and set as this control's Content; the grid, axes and series
        /// are all drawn through its 2D content.
        /// </summary>
        private Viewport3DX viewport;

        private Canvas2D canvas;

        /// <summary>
        /// Counts the Graph instances holding sharedEManager: each constructor adds one and each
        /// first Dispose takes one off; at zero the shared manager is disposed and the static field
        /// cleared, so the next Graph builds a fresh one.
        /// </summary>
        private static int eManagerUsage = 0;

        /// <summary>
        /// This instance's reference to the shared manager; the constructor always sets it, so a
        /// non-null value means this instance was counted in eManagerUsage.
        /// </summary>
        private HelixToolkit.Wpf.SharpDX.EffectsManager eManager;

        private static HelixToolkit.Wpf.SharpDX.EffectsManager sharedEManager;

        #region Implementazione IDisposable

        private bool disposedValue = false; // Per rilevare chiamate ridondanti

        /// <summary>
        /// The body runs once per instance because of disposedValue. The disposing flag is not
        /// consulted, so a finalizer call releases the Direct2D brush and decrements the shared
        /// count exactly as an explicit Dispose does.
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
                    // Example: three graphs created and then disposed bring the count from 3 to 2
                    // to 1 to 0; only the third dispose releases the manager, while the earlier
                    // two leave it to the graphs still using it.
                    if (eManagerUsage == 0)
                    {
                        IDisposable e = eManager;
                        // RemoveAndDispose gets a local copy of the reference, so it can only
                        // clear that local; this instance's eManager field keeps pointing at the
                        // disposed object, and the static field is what gets cleared.
                        Disposer.RemoveAndDispose(ref e);
                        sharedEManager = null;
                    }
                }

                disposedValue = true;
                // Suppressing finalization inside this method, not only in the public Dispose,
                // means the finalizer is skipped after the first run, whichever path triggered it.
                GC.SuppressFinalize(this);
            }
        }

        // Questo codice viene aggiunto per implementare in modo corretto il criterio eliminabile.
        ~Graph()
        {
            Dispose(false);
        }

        // Questo codice viene aggiunto per implementare in modo corretto il criterio eliminabile.
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        /// <summary>
        /// Layout depends on RenderSize, so both loading and every resize queue a new pass;
        /// DoRefresh merges these with any pass already waiting.
        /// </summary>
        private void Graph_Loaded(object sender, RoutedEventArgs e)
        {
            DoRefresh();
        }

        private void Graph_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DoRefresh();
        }

        // Axes
        private AxisCollection _axes;
        /// <summary>
        /// Created once in the constructor and never replaced; the collection receives this graph
        /// so it can call the internal add and remove methods.
        /// </summary>
        public AxisCollection Axes
        {
            get { return _axes; }
        }

        // Series
        private SeriesCollection _series;
        public SeriesCollection Series
        {
            get { return _series; }
        }

        /// <summary>
        /// Plot-area grid placed on the canvas in the constructor; _Refresh sizes it to the
        /// rectangle left free once the axes take their bands.
        /// </summary>
        private AxisGrid axisGrid;

        /// <summary>
        /// Costruttore del grafico
        /// </summary>
        public Graph()
        {

            this.Background = null;

            // Rotation, pan, zoom, inertia and the other camera gestures are all disabled and the
            // camera mode is fixed, so the scene stays a flat chart; EnableD2DRendering is on, and
            // the Canvas2D assigned to Content2D below is where all chart content lives.
            this.viewport = new HelixToolkit.Wpf.SharpDX.Viewport3DX
            {
                Background = null,
                BackgroundColor = Colors.White,
                IsChangeFieldOfViewEnabled = false,
                IsCoordinateSystemMoverEnabled = false,
                IsInertiaEnabled = false,
                IsMoveEnabled = false,
                IsPanEnabled = false,
                IsPinchZoomEnabled = false,
                IsRotationEnabled = false,
                IsThreeFingerPanningEnabled = false,
                IsTouchRotateEnabled = false,
                IsViewCubeMoverEnabled = false,
                IsZoomEnabled = false,
                EnableDesignModeRendering = false,
                EnableRenderFrustum = false,
                EnableDeferredRendering = true,
                EnableSwapChainRendering = false,
                CameraMode = HelixToolkit.Wpf.SharpDX.CameraMode.FixedPosition,
                AllowLeftRightRotation = false,
                AllowUpDownRotation = false,
                ShowCameraTarget = false,
                ShowViewCube = false,
                ShowFrameRate = false,
                EnableD2DRendering = true
            };
            // Also removes the viewport's default mouse and keyboard bindings, so no input gesture
            // reaches the camera.
            this.viewport.InputBindings.Clear();

            // The first Graph creates the shared effects manager and later ones reuse it; the
            // increment below must stay paired with the decrement in Dispose.
            if (sharedEManager == null)
            {
                sharedEManager = new DefaultEffectsManager();
            }
            this.eManager = sharedEManager;
            this.viewport.EffectsManager = this.eManager;
            eManagerUsage++;
            this.viewport.Camera = new HelixToolkit.Wpf.SharpDX.OrthographicCamera();
            this.canvas = new HelixToolkit.Wpf.SharpDX.Elements2D.Canvas2D
            {
                Background = null
            };
            this.viewport.Content2D = this.canvas;
            _axes = new AxisCollection(this);
            _series = new SeriesCollection(this);
            this.Content = this.viewport;

            this.axisGrid = new AxisGrid();
            this.axisGrid.ParentGraph = this;
            this.canvas.Children.Add(this.axisGrid);

            // Handlers are attached last, after the viewport, canvas, collections and grid exist,
            // because each handler leads to a layout pass over all of them.
            this.SizeChanged += Graph_SizeChanged;
            this.Loaded += Graph_Loaded;
        }

        // base lines

        public static readonly DependencyProperty BaseLinesProperty =
            DependencyProperty.Register("BaseLines", typeof(bool), typeof(Graph), new PropertyMetadata(true, (o, e) => ((Graph)o).DoRefresh()));

        /// <summary>
        /// Changing it queues a layout pass through the registration callback above.
        /// </summary>
        public bool BaseLines
        {
            get { return (bool)GetValue(BaseLinesProperty); }
            set { SetValue(BaseLinesProperty, value); }
        }

        /// <summary>
        /// Marks the cached Direct2D brush as stale: it is true at start, when no brush has been
        /// built, and the BaseLineBrush callback sets it again before queuing a layout pass.
        /// </summary>
        internal bool D2DBaseLineBrushChanged = true;

        public static readonly DependencyProperty BaseLineBrushProperty =
            DependencyProperty.Register(
                "BaseLineBrush",
                typeof(Brush),
                typeof(Graph),
                new PropertyMetadata(Brushes.Black, (o, e) => { (o as Graph).D2DBaseLineBrushChanged = true; (o as Graph).DoRefresh(); })
            );

        /// <summary>
        /// Direct2D counterpart of BaseLineBrush; within this class it is only released, in
        /// Dispose, and then set to null so it cannot be disposed a second time.
        /// </summary>
        internal SharpDX.Direct2D1.Brush D2DBaseLineBrush;

        public Brush BaseLineBrush
        {

            get { return (Brush)GetValue(BaseLineBrushProperty); }
            set { SetValue(BaseLineBrushProperty, value); }
        }
        /// <summary>
        /// Controlla se è presente l'asse a sinistra del grafico
        /// </summary>
        public bool HasLeftAxis
        {
            get
            {
                // Returns true as soon as one visible left axis is found; hidden or collapsed axes
                // don't count, and an empty collection gives false. The three properties below
                // apply the same rule to their own edge.
                foreach (Axis ax in _axes)
                {
                    if (ax.Orientation == AxisOrientation.Left && ax.Visibility == System.Windows.Visibility.Visible) return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Controlla se è presente l'asse a destra del grafico
        /// </summary>
        public bool HasRightAxis
        {
            get
            {
                foreach(Axis ax in _axes)
                {
                    if (ax.Orientation == AxisOrientation.Right && ax.Visibility == System.Windows.Visibility.Visible) return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Controlla se è presente l'asse in alto del grafico
        /// </summary>
        public bool HasTopAxis
        {
            get
            {
                foreach (Axis ax in _axes)
                {
                    if (ax.Orientation == AxisOrientation.Top && ax.Visibility == System.Windows.Visibility.Visible) return true;
                }
                return false;

            }
        }
        /// <summary>
        /// Controlla se è presente l'asse in basso del grafico
        /// </summary>
        public bool HasBottomAxis
        {
            get
            {
                foreach (Axis ax in _axes)
                {
                    if (ax.Orientation == AxisOrientation.Bottom && ax.Visibility == System.Windows.Visibility.Visible) return true;
                }
                return false;

            }
        }

        // first left axis
        public static readonly DependencyProperty FirstLeftAxisProperty =
            DependencyProperty.Register("FirstLeftAxis", typeof(Axis), typeof(Graph), new PropertyMetadata(null));

        /// <summary>
        /// Only settable from inside the assembly; UpdateAxis stores here the first left-oriented
        /// axis in collection order, visible or not, or null when there is none.
        /// </summary>
        public Axis FirstLeftAxis
        {
            get { return (Axis)GetValue(FirstLeftAxisProperty); }
            internal set { SetValue(FirstLeftAxisProperty, value); }
        }

        // first bottom axis
        public static readonly DependencyProperty FirstBottomAxisProperty =
            DependencyProperty.Register("FirstBottomAxis", typeof(Axis), typeof(Graph), new PropertyMetadata(null));

        /// <summary>
        /// Follows the same rule as FirstLeftAxis for bottom-oriented axes; AddSeries uses it as
        /// the default X axis of a new series.
        /// </summary>
        public Axis FirstBottomAxis
        {
            get { return (Axis)GetValue(FirstBottomAxisProperty); }
            internal set { SetValue(FirstBottomAxisProperty, value); }
        }

        /// <summary>
        /// Controlla se gli assi sono modificati
        /// </summary>
        /// <returns>Resituisce vero se gli assi sono modificati</returns>
        internal bool UpdateAxis(bool intern = false)
        {
            bool r = false;

            Axis l = null, b = null, t = null, g = null;


            // Keeps only the first axis seen for each orientation, so later axes on the same edge
            // are ignored. Visibility is not checked here, unlike in the Has…Axis properties.
            foreach (Axis ax in _axes)
            {
                switch (ax.Orientation)
                {
                    case AxisOrientation.Bottom:
                        if (b == null) { b = ax; }
                        break;
                    case AxisOrientation.Top:
                        if (t == null) { t = ax; }
                        break;
                    case AxisOrientation.Left:
                        if (l == null) { l = ax; }
                        break;
                    case AxisOrientation.Right:
                        if (g == null) { g = ax; }
                        break;
                }
            }

            if (FirstLeftAxis != l) FirstLeftAxis = l;
            if (FirstBottomAxis != b) FirstBottomAxis = b;
            if (r && !intern) { DoRefresh(); }
            return r;
        }

        /// <summary>
        /// Aggiunge un asse al grafico da codice dietro. Il codice chiama numerose volta questa procedura
        /// durante i reset di Series e Axes
        /// </summary>
        /// <param name="ax">Oggetto asse</param>
        internal void AddAxis(Axis ax)
        {
            // ParentGraph is set before the axis joins the canvas. The Contains check stops a
            // repeated add from putting the same axis on the canvas twice.
            ax.ParentGraph = this;
            if (!this.canvas.Children.Contains(ax))
                this.canvas.Children.Add(ax);
            DoRefresh();
        }
        /// <summary>
        /// Rimuove un asse dal grafico da codice dietro. Il codice chiama numerose volta questa procedura
        /// durante i reset di Series e Axes
        /// </summary>
        /// <param name="ax">Oggetto asse</param>
        internal void RemoveAxis(Axis ax)
        {
            // Unlike ClearAxis, this leaves ParentGraph set and does not dispose the axis.
            if (this.canvas.Children.Contains(ax))
                this.canvas.Children.Remove(ax);
            DoRefresh();
        }
        /// <summary>
        /// Svuota la lista degli assi
        /// </summary>
        internal void ClearAxis()
        {
            // Removes each axis from the canvas, detaches it and disposes it, but does not empty
            // the collection itself; only one layout pass is queued, at the end.
            foreach (Axis ax in _axes)
            {
                if (this.canvas.Children.Contains(ax))
                    this.canvas.Children.Remove(ax);
                ax.ParentGraph = null;
                ax.Dispose();
            }
            DoRefresh();
        }

        /// <summary>
        /// Aggiunge una nuova serie al grafico
        /// </summary>
        /// <param name="s">Oggetto serie</param>
        internal void AddSeries(Series s)
        {
            // Default axes come from FirstBottomAxis and FirstLeftAxis as UpdateAxis last stored
            // them; they may still be null, and then the series is added without those axes.
            s.ParentGraph = this;
            if (s.XAxis == null) s.XAxis = FirstBottomAxis;
            if (s.YAxis == null) s.YAxis = FirstLeftAxis;
            if (!this.canvas.Children.Contains(s))
                this.canvas.Children.Add(s);
            DoRefresh();
        }

        /// <summary>
        /// Rimuove una serie dal grafico
        /// </summary>
        /// <param name="s">Oggetto serie</param>
        internal void RemoveSeries(Series s)
        {
            if (this.canvas.Children.Contains(s))
                this.canvas.Children.Remove(s);
            // Remove runs while ParentGraph is still set; the series is detached afterwards but
            // not disposed, unlike in ClearSeries.
            s.Remove();
            s.ParentGraph = null;
            DoRefresh();
        }
        /// <summary>
        /// Elimina tutte le serie presenti nel grafico
        /// </summary>
        internal void ClearSeries()
        {
            // Same pattern as ClearAxis: each series leaves the canvas, runs Remove, loses its
            // parent and is disposed, while the collection itself is left as is.
            foreach (Series s in _series)
            {
                if (this.canvas.Children.Contains(s))
                    this.canvas.Children.Remove(s);
                s.Remove();
                s.ParentGraph = null;
                s.Dispose();
            }
            DoRefresh();
        }

        /// <summary>
        /// The last queued layout pass; DoRefresh checks its status so it does not queue a second
        /// pass while one is still waiting.
        /// </summary>
        private System.Windows.Threading.DispatcherOperation RefreshOperation;

        /// <summary>
        /// Lays everything out in three steps: it measures the axes, places them edge by edge, then
        /// gives the leftover rectangle to the grid and the series. UpdateAxis runs first with
        /// intern set, so it cannot queue another pass from inside this one.
        /// </summary>
        private void _Refresh()
        {
            UpdateAxis(true);

            #region Calcola dimensione degli assi, posizionamento

            double left_width = 0,
                right_width = 0,
                top_height = 0,
                bottom_height = 0,
                middle_height,
                middle_width;

            //calcola la somma delle dimensioni degli assi fissi (top e bottom)

            bottom_height = 1;

            // bottom_height starts at 1, not 0, so one spare pixel stays below the bottom axes.
            // Top and bottom axes are measured against the full control size; each gets its
            // measured height, but only visible ones add to their band.
            foreach (Axis ax in _axes)
            {
                if (ax.Orientation == AxisOrientation.Bottom)
                {
                    var s = ax.AxisSceneNode.MeasureAxis(new SharpDX.Size2F((float)this.RenderSize.Width, (float)this.RenderSize.Height));
                    ax.Height = s.Height;
                    if (ax.Visibility == Visibility.Visible)
                        bottom_height += ax.Height;
                }
                else if (ax.Orientation == AxisOrientation.Top)
                {
                    var s = ax.AxisSceneNode.MeasureAxis(new SharpDX.Size2F((float)this.RenderSize.Width, (float)this.RenderSize.Height));
                    ax.Height = s.Height;
                    if (ax.Visibility == Visibility.Visible)
                        top_height += ax.Height;
                }
            }
            
            // Height left for the plot after both bands. It is not clamped, so it goes negative
            // when the axes are taller than the control.
            middle_height = (RenderSize.Height - (bottom_height + top_height));

            // Side axes are measured only now, against middle_height, because their length is the
            // plot height and that depends on the top and bottom bands.
            foreach (Axis ax in _axes)
            {
                if (ax.Orientation == AxisOrientation.Left)
                {
                    var s = ax.AxisSceneNode.MeasureAxis(new SharpDX.Size2F((float)this.RenderSize.Width, (float)middle_height));
                    ax.Width = s.Width;
                    if (ax.Visibility == Visibility.Visible)
                        left_width += s.Width;
                }
                else if (ax.Orientation == AxisOrientation.Right)
                {
                    var s = ax.AxisSceneNode.MeasureAxis(new SharpDX.Size2F((float)this.RenderSize.Width, (float)middle_height));
                    ax.Width = s.Width;
                    if (ax.Visibility == Visibility.Visible)
                        right_width += s.Width;
                }
            }

            // Example: an 800×600 control with one 20-high top axis, one 30-high bottom axis and
            // one 50-wide left axis gives bottom_height 31, top_height 20, middle_height 549,
            // left_width 50 and middle_width 750.
            middle_width = RenderSize.Width - (left_width + right_width);

            // setta a le posizini degli assi

            double l=0, b, r;

            // Four cursors: l moves right from x = 0 over the left axes, b moves right from the
            // start of the right band, r moves down from y = 0 over the top axes, and y moves down
            // from the start of the bottom band. Each axis is placed at its cursor, which then
            // advances by the axis size, so axes on the same edge stack in collection order.
            b = RenderSize.Width - right_width;
            r = 0;

            // Starting at Height minus bottom_height leaves the extra pixel under the last bottom
            // axis: with the numbers above, the bottom axis sits at (50, 569) and ends at 599.
            double y = RenderSize.Height - bottom_height;

            foreach (Axis ax in _axes)
            {
                if (ax.Visibility == Visibility.Visible)
                {
                    switch (ax.Orientation)
                    {
                        case AxisOrientation.Left:
                            HelixToolkit.Wpf.SharpDX.Elements2D.Canvas2D.SetLeft(ax, l);
                            HelixToolkit.Wpf.SharpDX.Elements2D.Canvas2D.SetTop(ax, top_height);
                            ax.Height = middle_height;
                            l += ax.Width;
                            break;
                        case AxisOrientation.Right:
                            HelixToolkit.Wpf.SharpDX.Elements2D.Canvas2D.SetLeft(ax, b);
                            HelixToolkit.Wpf.SharpDX.Elements2D.Canvas2D.SetTop(ax, top_height);
                            ax.Height = middle_height;
                            b += ax.Width;
                            break;
                        case AxisOrientation.Top:
                            HelixToolkit.Wpf.SharpDX.Elements2D.Canvas2D.SetLeft(ax, left_width);
                            HelixToolkit.Wpf.SharpDX.Elements2D.Canvas2D.SetTop(ax, r);
                            ax.Width = middle_width;
                            r += ax.Height;
                            break;
                        case AxisOrientation.Bottom:
                            HelixToolkit.Wpf.SharpDX.Elements2D.Canvas2D.SetLeft(ax, left_width);
                            HelixToolkit.Wpf.SharpDX.Elements2D.Canvas2D.SetTop(ax, y);
                            ax.Width = middle_width;
                            y += ax.Height;
                            break;
                    }
                    ax.Refresh();
                }
                else
                {
                    // Hidden axes still get the plot span on their long side, but they are neither
                    // positioned nor refreshed.
                    switch (ax.Orientation)
                    {
                        case AxisOrientation.Left:
                        case AxisOrientation.Right:
                            ax.Height = middle_height;
                            break;
                        case AxisOrientation.Top:
                        case AxisOrientation.Bottom:
                            ax.Width = middle_width;
                            break;
                    }
                }
            }


            #endregion

            #region Imposta area del grafico

            // The grid takes exactly the rectangle left between the bands; with the example
            // numbers, that is origin (50, 20) and size 750×549.
            HelixToolkit.Wpf.SharpDX.Elements2D.Canvas2D.SetLeft(axisGrid, left_width);
            HelixToolkit.Wpf.SharpDX.Elements2D.Canvas2D.SetTop(axisGrid, top_height);
            axisGrid.Width = middle_width;
            axisGrid.Height = middle_height;
            axisGrid.Refresh();
            #endregion

            #region area serie (unica, le serie sono sovrapposte)

            // Each series gets that same origin and size, whichever axes it refers to.
            foreach (Series s in _series)
            {
                HelixToolkit.Wpf.SharpDX.Elements2D.Canvas2D.SetLeft(s, left_width);
                HelixToolkit.Wpf.SharpDX.Elements2D.Canvas2D.SetTop(s, top_height);
                s.Width = middle_width;
                s.Height = middle_height;
                s.Refresh();

            }

            #endregion
        }

        /// <summary>
        /// Merges requests: a pass is queued only when none exists or the last one has completed,
        /// so any number of calls before the dispatcher runs lead to a single _Refresh. Calls made
        /// while a pass is executing are dropped too, because its status is not yet Completed. The
        /// pass runs asynchronously at Render priority, after the calling code returns.
        /// </summary>
        public void DoRefresh()
        {
            if (RefreshOperation == null || RefreshOperation.Status == System.Windows.Threading.DispatcherOperationStatus.Completed )
                RefreshOperation = this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    _Refresh();
                }), System.Windows.Threading.DispatcherPriority.Render);
        }
    }
}
