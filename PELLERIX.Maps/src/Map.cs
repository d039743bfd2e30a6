/*
 * Shows a tiled web map as a WPF control. The view state is a geographic centre, a zoom level and
 * a turn angle, from which geoToScreen and screenToGeo convert between degrees and control pixels
 * through Mercator world pixels. Every change of view or content invalidates the drawing surface.
 * A tile that isn't loaded is fetched on a worker, from the tile store first and then from the
 * layer's address, and is recorded on the UI thread, which then redraws. Layers are created once
 * when the control is loaded, and can be shared between maps through a static dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WMGeo;

namespace PELLERIX.Maps
{
    /// <summary>
    /// The 2D map: tiles of the selected layer in the web Mercator projection, with the geo objects
    /// of GeoObjectList, the search results, the routing and a position marker drawn on top. It can
    /// be panned, zoomed and turned (MapAngle); with EnableEdit its objects are drawn and edited
    /// with the mouse as CurrentMouseAction says.
    /// </summary>
    public partial class Map : UserControl, IDisposable
    {
        /// <summary>What a click on the map does.</summary>
        public enum MouseAction
        {
            None,
            MoveMap,
            MoveObject,
            AddPointAtFront,
            AddPointAtEnd,
            AddPointInBetween,
            AddWayPoint,
            AddSign,
            CreateRouteWayPoint
        }

        /// <summary>
        /// Side of one tile in pixels. At zoom z the world is 256·2^z pixels wide, e.g. 256 at zoom
        /// 0 and 8192 at zoom 5.
        /// </summary>
        internal const double TileSize = 256;
        /// <summary>
        /// Bounds applied by moveTo, e.g. a zoom of 25 becomes 21 and 0.5 becomes 1.
        /// </summary>
        internal const double MinZoom = 1;
        internal const double MaxZoom = 21;

        /// <summary>
        /// Defaults that hold for every map until the host sets these static properties.
        /// </summary>
        static Map()
        {
            MapCulture = "en-US";
            BingMapsKey = "";
            ThunderforestUrl = "https://tile.thunderforest.com/cycle/{z}/{x}/{y}.png";
        }

        /// <summary>Culture of the map labels and the search (e.g. "de-DE").</summary>
        public static string MapCulture { get; set; }

        /// <summary>Key for the Bing Maps services.</summary>
        public static string BingMapsKey { get; set; }

        /// <summary>Offers the Thunderforest cycle map as a further layer.</summary>
        public static bool AddThunderforest { get; set; }

        /// <summary>Setting: tile address of the Thunderforest layer ({x}, {y}, {z}).</summary>
        public static string ThunderforestUrl { get; set; }

        #region Dependency properties

        /// <summary>
        /// Two-way by default, so a selection made on the map is written back to the binding's
        /// source. Each change resets the vertex and range line and raises SelectedObjectChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register("SelectedObject", typeof(GeoObject), typeof(Map),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, e) => ((Map)o).selectedObjectChanged()));

        public static readonly DependencyProperty SelectedSearchResultProperty =
            DependencyProperty.Register("SelectedSearchResult", typeof(GeoObject), typeof(Map),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, e) => ((Map)o).selectedSearchResultChanged()));

        public static readonly DependencyProperty SelectedMapLayerProperty =
            DependencyProperty.Register("SelectedMapLayer", typeof(MapLayer), typeof(Map),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, e) => ((Map)o).selectedMapLayerChanged()));

        /// <summary>
        /// Changing this only redraws; the results stay in SearchResultList either way.
        /// </summary>
        public static readonly DependencyProperty SearchResultVisibleProperty =
            DependencyProperty.Register("SearchResultVisible", typeof(bool), typeof(Map),
                new PropertyMetadata(false, (o, e) => ((Map)o)._surface.InvalidateVisual()));

        /// <summary>
        /// Both routing options ask for a new route, but only when there are at least two way
        /// points.
        /// </summary>
        public static readonly DependencyProperty UseWalkingModeProperty =
            DependencyProperty.Register("UseWalkingMode", typeof(bool), typeof(Map),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, e) => ((Map)o).routingOptionChanged()));

        public static readonly DependencyProperty UseShortestWayProperty =
            DependencyProperty.Register("UseShortestWay", typeof(bool), typeof(Map),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, e) => ((Map)o).routingOptionChanged()));

        public GeoObject SelectedObject
        {
            get { return (GeoObject)GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        public GeoObject SelectedSearchResult
        {
            get { return (GeoObject)GetValue(SelectedSearchResultProperty); }
            set { SetValue(SelectedSearchResultProperty, value); }
        }

        public MapLayer SelectedMapLayer
        {
            get { return (MapLayer)GetValue(SelectedMapLayerProperty); }
            set { SetValue(SelectedMapLayerProperty, value); }
        }

        /// <summary>Draws the search results.</summary>
        public bool SearchResultVisible
        {
            get { return (bool)GetValue(SearchResultVisibleProperty); }
            set { SetValue(SearchResultVisibleProperty, value); }
        }

        /// <summary>Routing asks for foot paths instead of roads.</summary>
        public bool UseWalkingMode
        {
            get { return (bool)GetValue(UseWalkingModeProperty); }
            set { SetValue(UseWalkingModeProperty, value); }
        }

        /// <summary>Routing asks for the shortest instead of the fastest route.</summary>
        public bool UseShortestWay
        {
            get { return (bool)GetValue(UseShortestWayProperty); }
            set { SetValue(UseShortestWayProperty, value); }
        }

        #endregion

        #region Events

        public event EventHandler SelectedObjectChanged;
        /// <summary>The geometry of the selected object was changed on the map.</summary>
        public event EventHandler SelectedObjectGeoChanged;
        public event EventHandler SelectedSearchResultChanged;
        /// <summary>An object was added, removed or changed on the map.</summary>
        public event EventHandler GeoObjectChanged;
        public event EventHandler MouseActionChanged;
        /// <summary>The layers are known (MapLayerConfig).</summary>
        public event EventHandler MapLayerInitialized;
        /// <summary>A way point was put on the map for the routing.</summary>
        public event EventHandler RoutePointAdded;
        /// <summary>Heights asked for by resetHeightData have arrived.</summary>
        public event EventHandler HeightDataLoaded;
        public event EventHandler RenderSizeChanged;

        #endregion

        /// <summary>
        /// Drawing layer at the bottom of the grid; it is invalidated after every change of view or
        /// content.
        /// </summary>
        private readonly MapSurface _surface;
        private readonly TextBlock _coords;
        private readonly TextBlock _brand;
        private readonly TextBlock _copyright;

        /// <summary>
        /// X is longitude and Y latitude, as worldPixel reads them, so the map starts at 10° E, 51°
        /// N at zoom 5.
        /// </summary>
        private Point2D _center = new Point2D(10.0, 51.0);
        private double _zoom = 5;
        private double _angle;
        /// <summary>
        /// A box asked for by zoomToGeo before the control had a size. OnRenderSizeChanged applies
        /// it and clears it.
        /// </summary>
        private Box2D _pendingZoomBox;
        private MouseAction _mouseAction = MouseAction.MoveMap;
        private PointObject _positionMarker;
        private MapCaching _caching;
        /// <summary>
        /// Makes Load run at most once, although Loaded fires again whenever the control is put
        /// back into the visual tree.
        /// </summary>
        private bool _loaded;
        private bool _disposed;

        /// <summary>
        /// Builds the visual tree in code: the surface fills a Grid, with three text overlays above
        /// it in the bottom corners. The collections are created and observed here, but layers are
        /// only made in Load.
        /// </summary>
        public Map()
        {
            GeoObjectList = new ObservableCollection<GeoObject>();
            SearchResultList = new ObservableCollection<GeoObject>();
            Routing = new Routing();
            MapLayerConfig = new MapLayerConfig();
            EnableEdit = true;
            EnableInput = true;
            Focusable = true;
            ClipToBounds = true;

            Grid root = new Grid();
            _surface = new MapSurface(this);
            root.Children.Add(_surface);

            _coords = overlayText(HorizontalAlignment.Right, VerticalAlignment.Bottom);
            _copyright = overlayText(HorizontalAlignment.Right, VerticalAlignment.Bottom);
            _copyright.Margin = new Thickness(4, 4, 4, 22);
            _brand = overlayText(HorizontalAlignment.Left, VerticalAlignment.Bottom);
            _brand.FontWeight = FontWeights.Bold;
            _brand.FontSize = 16;
            root.Children.Add(_coords);
            root.Children.Add(_copyright);
            root.Children.Add(_brand);
            Content = root;

            GeoObjectList.CollectionChanged += GeoObjectList_CollectionChanged;
            SearchResultList.CollectionChanged += (s, e) => _surface.InvalidateVisual();
            // Routing changes only redraw, while changes to the way point list start a route
            // request.
            Routing.Changed += geo_Changed;
            Routing.WayPoints.CollectionChanged += WayPoints_CollectionChanged;

            Loaded += (s, e) => Load();
        }

        /// <summary>
        /// Builds a label on a half-transparent white background (alpha 160). It doesn't take hit
        /// tests, so mouse input reaches the map underneath.
        /// </summary>
        private static TextBlock overlayText(HorizontalAlignment h, VerticalAlignment v)
        {
            TextBlock t = new TextBlock();
            t.HorizontalAlignment = h;
            t.VerticalAlignment = v;
            t.Margin = new Thickness(4);
            t.Padding = new Thickness(3, 1, 3, 1);
            t.Background = new SolidColorBrush(Color.FromArgb(160, 255, 255, 255));
            t.Foreground = Brushes.Black;
            t.IsHitTestVisible = false;
            return t;
        }

        #region Properties

        public ObservableCollection<GeoObject> GeoObjectList { get; private set; }

        public ObservableCollection<GeoObject> SearchResultList { get; private set; }

        public Routing Routing { get; private set; }

        public MapLayerConfig MapLayerConfig { get; private set; }

        /// <summary>Source of heights for new points and resetHeightData.</summary>
        public ElevationProvider Elevation { get; set; }

        /// <summary>Store for the downloaded tiles.</summary>
        public MapCaching Caching
        {
            get { return _caching; }
            set { _caching = value; }
        }

        /// <summary>Shares the layers' tile addresses between the maps of this program run.</summary>
        public bool UseSession { get; set; }

        /// <summary>Objects may be selected and changed with the mouse.</summary>
        public bool EnableEdit { get; set; }

        /// <summary>The map reacts to the mouse at all.</summary>
        public bool EnableInput { get; set; }

        public MouseAction CurrentMouseAction
        {
            get { return _mouseAction; }
            // Goes through setMouseAction, which raises MouseActionChanged only when the action
            // really changes.
            set { setMouseAction(value, false); }
        }

        /// <summary>A point drawn above everything (the current position); null for none.</summary>
        public PointObject PositionMarker
        {
            get { return _positionMarker; }
            set
            {
                // The handler moves from the old marker to the new one, so only the current
                // marker's changes cause redraws.
                if (_positionMarker != null)
                    _positionMarker.Changed -= geo_Changed;
                _positionMarker = value;
                if (_positionMarker != null)
                    _positionMarker.Changed += geo_Changed;
                _surface.InvalidateVisual();
            }
        }

        /// <summary>Geographic position of the map's centre.</summary>
        public Point2D MapCenter
        {
            get { return _center; }
        }

        public double ZoomLevel
        {
            get { return _zoom; }
        }

        /// <summary>Turn of the map in degrees, clockwise.</summary>
        public double MapAngle
        {
            get { return _angle; }
            // The angle is stored as given. geoToScreen uses it only through sine and cosine, so
            // 370 draws the same as 10.
            set { _angle = value; _surface.InvalidateVisual(); }
        }

        public Visibility CoordsVisibility
        {
            get { return _coords.Visibility; }
            set { _coords.Visibility = value; }
        }

        public Visibility BrandVisibility
        {
            get { return _brand.Visibility; }
            set { _brand.Visibility = value; }
        }

        public Visibility CopyrightVisibility
        {
            get { return _copyright.Visibility; }
            set { _copyright.Visibility = value; }
        }

        #endregion

        /// <summary>
        /// The actions that add points drop _rangeLine, while MoveMap, MoveObject and None keep it.
        /// raiseAlways lets a caller announce the action even when it didn't change.
        /// </summary>
        private void setMouseAction(MouseAction action, bool raiseAlways)
        {
            bool changed = _mouseAction != action;
            _mouseAction = action;
            if (action != MouseAction.MoveMap && action != MouseAction.MoveObject && action != MouseAction.None)
                _rangeLine = null;
            if (changed || raiseAlways)
                raise(MouseActionChanged);
            _surface.InvalidateVisual();
        }

        /// <summary>
        /// Uses the map as sender; an event without handlers is skipped.
        /// </summary>
        internal void raise(EventHandler h)
        {
            if (h != null)
                h(this, EventArgs.Empty);
        }

        #region Layers

        /// <summary>
        /// Layers shared by all maps that have UseSession set, keyed by layer key; lookup and
        /// insert happen under a lock on the dictionary.
        /// </summary>
        private static readonly Dictionary<string, MapLayer> _sessionLayers = new Dictionary<string, MapLayer>();

        /// <summary>Sets the layers up (once) and raises MapLayerInitialized.</summary>
        public void Load()
        {
            // Returns at once after the first call or after Dispose.
            if (_loaded || _disposed)
                return;
            _loaded = true;
            // The three Bing sets come first, then Thunderforest if AddThunderforest is set, so
            // index 0 is the road layer.
            string[] bingSets = new string[] { "RoadOnDemand", "Aerial", "AerialWithLabelsOnDemand" };
            foreach (string set in bingSets)
                MapLayerConfig.Layers.Add(createLayer(set, true, null, 1, 19, "© Microsoft Corporation"));
            if (AddThunderforest)
                MapLayerConfig.Layers.Add(createLayer("Thunderforest", false, ThunderforestUrl, 1, 18, "Maps © Thunderforest, Data © OpenStreetMap contributors"));
            if (SelectedMapLayer == null && MapLayerConfig.Layers.Count > 0)
                SelectedMapLayer = MapLayerConfig.Layers[0];
            _brand.Text = SelectedMapLayer != null && SelectedMapLayer.IsBing ? "bing" : "";
            // Raised through the dispatcher, so handlers run after Load has returned and see the
            // finished layer list.
            Dispatcher.BeginInvoke(new Action(() => raise(MapLayerInitialized)));
        }

        /// <summary>
        /// Without UseSession, each call gives a new layer. With it, the first layer made under a
        /// key is returned to every later map, and the other arguments of later calls are not used
        /// for that key. Example: two maps both get the same "Aerial" object.
        /// </summary>
        private MapLayer createLayer(string key, bool bing, string url, int min, int max, string copyright)
        {
            if (!UseSession)
                return new MapLayer(key, bing, url, min, max, copyright);
            lock (_sessionLayers)
            {
                MapLayer l;
                if (!_sessionLayers.TryGetValue(key, out l))
                {
                    l = new MapLayer(key, bing, url, min, max, copyright);
                    _sessionLayers[key] = l;
                }
                return l;
            }
        }

        private void selectedMapLayerChanged()
        {
            MapLayer l = SelectedMapLayer;
            _copyright.Text = l != null ? l.Copyright : "";
            _brand.Text = l != null && l.IsBing ? "bing" : "";
            _surface.InvalidateVisual();
        }

        #endregion

        #region View

        /// <summary>Position of geo in world pixels at zoom (web Mercator, 256 pixels at zoom 0).</summary>
        internal static Point worldPixel(Point2D geo, double zoom)
        {
            // Latitude is clamped to ±85.05112878°, where the Mercator square ends, so a pole
            // doesn't make the logarithm infinite.
            double lat = Math.Max(-85.05112878, Math.Min(85.05112878, geo.Y));
            double size = TileSize * Math.Pow(2, zoom);
            // Example at zoom 0 (size 256): longitude 0, latitude 0 gives (128, 128), and
            // longitude 90 gives x = 270/360·256 = 192. y grows southwards.
            double x = (geo.X + 180.0) / 360.0 * size;
            double s = Math.Sin(lat * Math.PI / 180.0);
            double y = (0.5 - Math.Log((1 + s) / (1 - s)) / (4 * Math.PI)) * size;
            return new Point(x, y);
        }

        /// <summary>
        /// Inverse of worldPixel at the same zoom, with latitude from atan(sinh(n)). Example at
        /// zoom 0: (128, 128) gives n = 0 and so (0, 0). There is no clamping, so a pixel outside
        /// the world gives a longitude outside ±180.
        /// </summary>
        internal static Point2D geoFromWorld(Point p, double zoom)
        {
            double size = TileSize * Math.Pow(2, zoom);
            double lon = p.X / size * 360.0 - 180.0;
            double n = Math.PI - 2.0 * Math.PI * p.Y / size;
            double lat = 180.0 / Math.PI * Math.Atan(Math.Sinh(n));
            return new Point2D(lon, lat);
        }

        /// <summary>
        /// Takes the point's offset in world pixels from the centre at the current zoom, turns it
        /// by MapAngle and adds the control's middle. Example: angle 90 on a 400×300 control, with
        /// the point 10 world pixels east of the centre (dx 10, dy 0). The point lands at (200,
        /// 160), below the middle, which is a clockwise turn.
        /// </summary>
        internal Point geoToScreen(Point2D geo)
        {
            Point w = worldPixel(geo, _zoom);
            Point c = worldPixel(_center, _zoom);
            double dx = w.X - c.X;
            double dy = w.Y - c.Y;
            double a = _angle * Math.PI / 180.0;
            double cos = Math.Cos(a), sin = Math.Sin(a);
            return new Point(ActualWidth / 2 + dx * cos - dy * sin, ActualHeight / 2 + dx * sin + dy * cos);
        }

        internal Point geoToScreen(Point3D geo)
        {
            return geoToScreen(new Point2D(geo.X, geo.Y));
        }

        /// <summary>
        /// Undoes geoToScreen: the offset from the control's middle is turned back by the negative
        /// angle and added to the centre's world pixel. Continuing the example: (200, 160) at angle
        /// 90 gives dx 0, dy 10, which turns back to 10 pixels east of the centre.
        /// </summary>
        internal Point2D screenToGeo(Point s)
        {
            double dx = s.X - ActualWidth / 2;
            double dy = s.Y - ActualHeight / 2;
            double a = -_angle * Math.PI / 180.0;
            double cos = Math.Cos(a), sin = Math.Sin(a);
            Point c = worldPixel(_center, _zoom);
            return geoFromWorld(new Point(c.X + dx * cos - dy * sin, c.Y + dx * sin + dy * cos), _zoom);
        }

        /// <summary>Centres the map on a geographic position at a zoom level.</summary>
        public void moveTo(Point2D center, double zoom)
        {
            // The centre is taken as given; only the zoom is clamped, and fractional zooms are
            // kept.
            _center = center;
            _zoom = Math.Max(MinZoom, Math.Min(MaxZoom, zoom));
            _surface.InvalidateVisual();
        }

        /// <summary>Centres the map on a geographic position at a zoom level, turned by angle degrees.</summary>
        public void moveToGeo(Point2D center, double zoom, double angle)
        {
            // The angle is set before moveTo so that the single redraw there already uses it.
            _angle = angle;
            moveTo(center, zoom);
        }

        /// <summary>Shows the whole geographic box.</summary>
        public void zoomTo(Box2D box)
        {
            zoomToGeo(box);
        }

        /// <summary>
        /// Shows the whole geographic box; before the map has a size, this happens as soon as it
        /// gets one.
        /// </summary>
        public void zoomToGeo(Box2D box)
        {
            if (box == null || box.IsEmpty)
                return;
            // Before the first layout, the control has no size to fit the box into, so the box
            // waits for OnRenderSizeChanged.
            if (ActualWidth < 1 || ActualHeight < 1)
            {
                _pendingZoomBox = box;
                return;
            }
            _pendingZoomBox = null;
            // At zoom 0 the world is 256 pixels wide, so w and h say how many times the box fits
            // into that. A box of a single point gives zero size and zoom 17.
            Point a = worldPixel(box.Min, 0);
            Point b = worldPixel(box.Max, 0);
            double w = Math.Abs(b.X - a.X);
            double h = Math.Abs(b.Y - a.Y);
            double zoom = 17;
            if (w > 1e-9 || h > 1e-9)
            {
                // Each zoom makes the box fill 90% of that side. Example: 800×600 control, box
                // 10×5 world pixels. zx = log2(720/10) ≈ 6.17 and zy = log2(540/5) ≈ 6.75, so zoom
                // is 6.17. A side of zero size doesn't limit the zoom.
                double zx = w > 1e-9 ? Math.Log(ActualWidth * 0.9 / w, 2) : MaxZoom;
                double zy = h > 1e-9 ? Math.Log(ActualHeight * 0.9 / h, 2) : MaxZoom;
                // Capped at 18; a result below 1 is raised to 1 by moveTo.
                zoom = Math.Min(Math.Min(zx, zy), 18);
            }
            // The midpoint is taken in world pixels rather than degrees, so the box sits in the
            // middle of the screen even though Mercator stretches latitudes.
            Point m = new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2);
            moveTo(geoFromWorld(m, 0), zoom);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The first real size applies a zoom request that arrived too early, before
            // RenderSizeChanged is raised.
            if (_pendingZoomBox != null)
                zoomToGeo(_pendingZoomBox);
            raise(RenderSizeChanged);
        }

        #endregion

        #region Objects

        /// <summary>
        /// Keeps _watched equal to the objects whose Changed event the map has subscribed. A
        /// Replace carries both old and new items and runs both branches below.
        /// </summary>
        private void GeoObjectList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset, as from Clear, carries no old items, so all subscriptions are dropped from
            // _watched. The undo history and the selection go too.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (GeoObject g in _watched)
                    g.Changed -= geo_Changed;
                _watched.Clear();
                clearUndo();
                if (SelectedObject != null)
                    SelectedObject = null;
            }
            if (e.OldItems != null)
            {
                foreach (GeoObject g in e.OldItems)
                {
                    g.Changed -= geo_Changed;
                    _watched.Remove(g);
                    // Removing the selected object also clears the selection, so it never points
                    // at an object outside the list.
                    if (SelectedObject == g)
                        SelectedObject = null;
                }
            }
            if (e.NewItems != null)
            {
                foreach (GeoObject g in e.NewItems)
                {
                    g.Changed += geo_Changed;
                    _watched.Add(g);
                    // Objects put back by an undo don't record a new undo step.
                    if (!_inUndo)
                        StoreUndoStep(g);
                }
            }
            _surface.InvalidateVisual();
            raise(GeoObjectChanged);
        }

        /// <summary>
        /// Needed because a Reset event doesn't tell which objects were in the list.
        /// </summary>
        private readonly List<GeoObject> _watched = new List<GeoObject>();

        private void geo_Changed(object sender, EventArgs e)
        {
            // A change can be reported on any thread, but the surface belongs to the UI thread, so
            // the redraw is dispatched when needed.
            if (Dispatcher.CheckAccess())
                _surface.InvalidateVisual();
            else
                Dispatcher.BeginInvoke(new Action(() => _surface.InvalidateVisual()));
        }

        private void selectedObjectChanged()
        {
            // _selectedVertex and _rangeLine belong to the previous selection and are reset before
            // handlers see the new one.
            _selectedVertex = -1;
            _rangeLine = null;
            _surface.InvalidateVisual();
            raise(SelectedObjectChanged);
        }

        private void selectedSearchResultChanged()
        {
            _surface.InvalidateVisual();
            raise(SelectedSearchResultChanged);
        }

        #endregion

        #region Tiles

        /// <summary>
        /// Loaded tile images by key; they are added only on the UI thread, through the dispatcher
        /// in loadTile.
        /// </summary>
        private readonly Dictionary<string, ImageSource> _tiles = new Dictionary<string, ImageSource>();
        /// <summary>
        /// Keys with a load in progress, so a tile drawn again meanwhile doesn't start a second
        /// load.
        /// </summary>
        private readonly HashSet<string> _tilesLoading = new HashSet<string>();
        /// <summary>
        /// Tiles the source has no image for, from an empty download or the store. They are not
        /// asked for again by this map.
        /// </summary>
        private readonly HashSet<string> _noTiles = new HashSet<string>();
        /// <summary>Tiles whose loading failed, with the time they may be tried again.</summary>
        private readonly Dictionary<string, DateTime> _failedTiles = new Dictionary<string, DateTime>();
        /// <summary>
        /// Static, so at most six tile loads run at once across all maps.
        /// </summary>
        private static readonly SemaphoreSlim _downloads = new SemaphoreSlim(6);
        /// <summary>
        /// Serialises access to the tile store between the loader tasks and Dispose.
        /// </summary>
        private readonly object _cacheLock = new object();

        /// <summary>The tile image if loaded; otherwise starts loading it and returns null.</summary>
        internal ImageSource getTile(MapLayer layer, int x, int y, int level)
        {
            string culture = MapCulture;
            // Example key: "Aerial/en-US/5/16/10". Since the culture is part of the key, changing
            // MapCulture makes every tile load again under new keys.
            string key = layer.Key + "/" + culture + "/" + level + "/" + x + "/" + y;
            ImageSource img;
            if (_tiles.TryGetValue(key, out img))
                return img;
            DateTime retry;
            // No load is started for a tile known to be empty, one already loading, after Dispose,
            // or within the 30 seconds after a failure. Once that time has passed, the next call
            // loads it again.
            if (_noTiles.Contains(key) || _tilesLoading.Contains(key) || _disposed
                || (_failedTiles.TryGetValue(key, out retry) && DateTime.UtcNow < retry))
                return null;
            // The key is marked before the task starts, so the next draw doesn't start a second
            // load.
            _tilesLoading.Add(key);
            Task.Run(() => loadTile(layer, x, y, level, culture, key));
            return null;
        }

        /// <summary>Drops the tiles not drawn last time once there are too many.</summary>
        internal void trimTiles(HashSet<string> used)
        {
            // Below 400 tiles nothing is dropped. From 400 on, every tile not in used is removed,
            // however many that are. The loading, no-tile and failure records are left alone.
            if (_tiles.Count < 400)
                return;
            List<string> drop = new List<string>();
            foreach (string k in _tiles.Keys)
            {
                if (!used.Contains(k))
                    drop.Add(k);
            }
            foreach (string k in drop)
                _tiles.Remove(k);
        }

        /// <summary>
        /// Waits for one of the six download slots, tries the tile store, then the layer's address,
        /// writes the answer back to the store, and decodes the bytes. The outcome is handed to the
        /// UI thread, where the key leaves _tilesLoading and lands in _tiles, _noTiles or
        /// _failedTiles.
        /// </summary>
        private async Task loadTile(MapLayer layer, int x, int y, int level, string culture, string key)
        {
            ImageSource img = null;
            bool none = false;
            bool failed = false;
            // The slot is released in finally, so an exception doesn't use up a slot for good.
            await _downloads.WaitAsync().ConfigureAwait(false);
            try
            {
                string quad = MapLayer.QuadKey(x, y, level);
                byte[] data = null;
                MapCaching c = _caching;
                if (c != null)
                {
                    // The store is used only while open and under the lock, so Dispose can't close
                    // it in the middle of a read.
                    lock (_cacheLock)
                    {
                        if (c.IsOpen())
                            data = c.getTile(layer.Key, quad, culture, out none);
                    }
                }
                // A "none" answer from the store means the source is known to have no tile, so
                // nothing is downloaded.
                if (data == null && !none && !_disposed)
                {
                    // The layer's metadata is awaited before its address is built. A null address
                    // counts as a failure and is retried after 30 seconds.
                    await layer.ensureMetadata(culture, BingMapsKey).ConfigureAwait(false);
                    string url = layer.getTileUrl(x, y, level, culture);
                    if (url == null)
                    {
                        failed = true;
                    }
                    else
                    {
                        data = await RestServices.getBytes(url).ConfigureAwait(false);
                        // A null or empty download is stored as "no tile", so the store also
                        // answers "none" next time.
                        none = data == null || data.Length == 0;
                        if (c != null)
                        {
                            lock (_cacheLock)
                            {
                                if (c.IsOpen())
                                    c.setTile(layer.Key, quad, culture, data, none);
                            }
                        }
                    }
                }
                if (data != null && data.Length > 0)
                {
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    // OnLoad reads the whole stream during EndInit. Freeze makes the image usable
                    // on the UI thread even though it was built on a worker.
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.StreamSource = new MemoryStream(data);
                    bmp.EndInit();
                    bmp.Freeze();
                    img = bmp;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Map::loadTile " + key + ": " + ex.Message);
                failed = true;
            }
            finally
            {
                _downloads.Release();
            }
            // After Dispose nothing is handed back, so the cleared tile table stays empty.
            if (_disposed)
                return;
            bool noTile = none;
            ImageSource loaded = img;
            // Awaited, so the task only ends once the UI thread has recorded the outcome.
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                _tilesLoading.Remove(key);
                if (loaded != null)
                    _tiles[key] = loaded;
                else if (noTile)
                    _noTiles.Add(key);
                // A failed tile gets no redraw of its own. It is tried again at the next draw that
                // asks for it after the 30 seconds.
                if (failed)
                    _failedTiles[key] = DateTime.UtcNow.AddSeconds(30);
                else
                    _surface.InvalidateVisual();
            }));
        }

        #endregion

        /// <summary>Stops loading tiles and closes the tile store.</summary>
        public void Dispose()
        {
            // A second call does nothing.
            if (_disposed)
                return;
            _disposed = true;
            _tiles.Clear();
            if (_caching != null)
            {
                // The same lock as the loaders, so a store access in progress finishes before the
                // store is closed. Loaders check IsOpen under this lock.
                lock (_cacheLock)
                {
                    _caching.Dispose();
                }
            }
        }
    }
}
