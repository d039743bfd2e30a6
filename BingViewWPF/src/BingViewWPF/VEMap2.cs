/*
 * Hosts a 3D globe engine inside a WPF control by running the engine on its own STA thread and
 * presenting each frame through a D3DImage. On Loaded, a long-running task on an STA scheduler
 * builds that thread's dispatcher, an Image and a 5 ms render timer, while the UI thread blocks on
 * a static event until the dispatcher exists and then queues globe creation onto it. Most public
 * members store their argument and queue an underscore-prefixed private method onto that
 * dispatcher, so globe, plug-in, actor and camera work runs on the render thread. Each tick
 * resizes the globe to a quality-capped size or renders one frame by hand; after each frame,
 * PostRender copies the render target into a private surface whose native pointer becomes the
 * D3DImage back buffer. The line plug-in's load sets doneLoading, which gates many setters, and a
 * list of camera steps drives scripted flights by chaining the path camera's arrival events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using GARVATRO.BingView;
using Microsoft.MapPoint.Binding;
using Microsoft.MapPoint.CoordinateSystems;
using Microsoft.MapPoint.Geometry.Geometry2;
using Microsoft.MapPoint.Geometry.VectorMath;
using Microsoft.MapPoint.Graphics3D;
using Microsoft.MapPoint.HiResModelsPlugin;
using Microsoft.MapPoint.PlugIns;
using Microsoft.MapPoint.Rendering3D;
using Microsoft.MapPoint.Rendering3D.Atmospherics;
using Microsoft.MapPoint.Rendering3D.Atmospherics.Clouds;
using Microsoft.MapPoint.Rendering3D.Cameras;
using Microsoft.MapPoint.Rendering3D.Control;
using Microsoft.MapPoint.Rendering3D.GraphicsProxy;
using Microsoft.MapPoint.Rendering3D.NavigationControl;
using Microsoft.MapPoint.Rendering3D.Steps.Actors;
using Microsoft.MapPoint.Rendering3D.Utility;
using Microsoft.MapPoint.Rendering3D.WorldMemoryDataStore;
using Microsoft.MapPoint.StreetLevelGeometry;
using Microsoft.MapPoint.Utilities;
using WMGeo;
using PELLERIX.Common;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Helper = PELLERIX.Common.Helper;
using Vector3D = Microsoft.MapPoint.Geometry.VectorMath.Vector3D;

namespace BingViewWPF
{
    /// <summary>
    /// The template must supply a VisualWrapper named PART_WRAPPER; OnApplyTemplate puts the shared
    /// HostVisual into it. If the part is missing or of another type, the lookup throws inside
    /// OnApplyTemplate's try, isTemplateLoaded stays false, and StartVERendering returns before
    /// hooking PostRender, so no frames are ever presented.
    /// </summary>
    [TemplatePart(Name = "PART_WRAPPER", Type = typeof(VisualWrapper))]
    public class VEMap2 : Control, INotifyPropertyChanged, IDisposable
    {
        private const String ElementWrapper = "PART_WRAPPER";

        #region Constants

        private const string ElevationDataSourceUri = "http://tiles.example/ve/v30/HD2.xml";               
        private const string RoadMapDataSourceUri = "http://tiles.example/ve/v30/RT2.xml";
        private const string AerialMapDataSourceUri = "http://tiles.example/ve/v30/AT2.xml";
        private const string HybridMapDataSourceUri = "http://tiles.example/ve/v30/HT2.xml";
        private const string ModelsDataSourceUri = "http://tiles.example/ve/v30/MO2.xml";
        private const string TreesDataSourceUri = "http://tiles.example/ve/v30/SM2.xml";
        private const string WeartherDataSourceUri = "http://tiles.example/ve/v30/WE.xml";
        #endregion

        #region Proxy variables
        /// <summary>
        /// Read by each data-source method at the moment it runs on the render thread, so changing
        /// it only affects layers added later; ReinitDataSources re-adds elevation, models, texture
        /// and trees with the current setting.
        /// </summary>
        private Boolean useProxy;
        public Boolean UseProxy { get { return useProxy; } set { useProxy = value; } }

        private String proxyBaseURL = "";
        public String ProxyBaseURL { get { return proxyBaseURL; } set { proxyBaseURL = value; } }
        #endregion

        #region MapPoint Variables
        /// <summary>
        /// Created on the render thread in executer and set as the root visual of the presentation
        /// source built on _hostVisual; its size follows the control's size while the D3DImage
        /// behind it holds the smaller globe-sized surface, and Stretch.Fill scales one onto the
        /// other.
        /// </summary>
        private System.Windows.Controls.Image _targetImage;
        /// <summary>
        /// Its back buffer is the native pointer of surfCpy; InvalidateVESurface is the only place
        /// that locks it and sets that buffer.
        /// </summary>
        private D3DImage _d3dImage;
        /// <summary>
        /// Bound to threadDispatcher at Render priority, so every tick, and therefore every resize
        /// and manual frame, runs on the render thread.
        /// </summary>
        private DispatcherTimer _renderTimer;

        /// <summary>
        /// One instance bridges the two threads: OnApplyTemplate puts it into the UI thread's
        /// wrapper, and executer hosts the render thread's visual tree on it.
        /// </summary>
        private HostVisual _hostVisual;

        private VisualWrapper wrapper;

        /// <summary>
        /// Native pointer of surfCpy, refreshed after every engine frame in
        /// graphicsEngine_PostRender; zero means nothing can be shown, and InvalidateVESurface then
        /// clears the back buffer.
        /// </summary>
        private IntPtr veSurface;
        private IntPtr veSurfaceSrc;

        private bool isTemplateLoaded;
        /// <summary>
        /// Set once InitRenderEngine succeeds, so a later InitGlobeControl call skips engine
        /// initialization and runs GlobeInitialized straight away.
        /// </summary>
        private bool isControlLoaded;

        /// <summary>
        /// Each value picks a maximum globe width in pixels, used by resized and both resize
        /// branches of _CompositionTarget_Rendering: rqLowest 800, rqLow 1024, rqMedium 1280,
        /// rqHigh 1600, rqHighest 1920, rqUHD 3840.
        /// </summary>
        public enum RenderQuality
        {
            rqLowest = 0,
            rqLow = 1,
            rqMedium = 2,
            rqHigh = 3,
            rqHighest = 4,
            rqUHD = 5
        }

        /// <summary>
        /// Starts true so the first timer tick sizes the globe from ActualWidth and ActualHeight
        /// before any frame is rendered.
        /// </summary>
        private bool sizeChanged = true;
        /// <summary>
        /// Set by GetSourceSurfacePtr when the engine's render target size differs from the globe
        /// size; the next eligible tick then sets the globe size again.
        /// </summary>
        private bool sizeFailed;
        private bool disposed;

        /// <summary>
        /// Set at the end of GlobeInitialized; the mouse overrides forward input to the globe only
        /// after it is true.
        /// </summary>
        private bool _IsInitialized = false;

        /// <summary>
        /// Task running executer for the control's lifetime; a non-null value also stops a second
        /// Loaded event from starting another render thread.
        /// </summary>
        Task _executionTask;
        /// <summary>
        /// Only set when this control created its own scheduler, which Dispose then disposes; a
        /// shared StaTaskScheduler.Scheduler is left alone.
        /// </summary>
        StaTaskScheduler _staScheduler;

        /// <summary>
        /// Render target owned by this control, created lazily in GetSourceSurfacePtr at the
        /// engine's render target size and format; it is disposed and set to null on every resize,
        /// size mismatch and StopVERendering, so the next frame recreates it at the new size.
        /// </summary>
        private Microsoft.MapPoint.Graphics3D.Types.Surface surfCpy = null;

        /// <summary>
        /// Time since the last tick that did work; compared with waitTime and with the 500 ms
        /// fallback in _CompositionTarget_Rendering.
        /// </summary>
        private Stopwatch stopwatch = new Stopwatch();

        private Globe globeControl;

        /// <summary>
        /// Stored immediately by the MapStyle setter and SetCustomMapStyle, so a style chosen
        /// before the globe exists is still applied by GlobeInitialized.
        /// </summary>
        private MapStyleEnum currentMapStyle = MapStyleEnum.msRoadMap;

        private RenderQuality _Quality = RenderQuality.rqLow;

        private CourseSelectedEventHandler _courseSelected;

        /// <summary>
        /// Static, so every instance shares it: Loaded resets it and blocks on it, and executer
        /// sets it once threadDispatcher, the image and the timer exist.
        /// </summary>
        private static AutoResetEvent s_event = new AutoResetEvent(false);

        /// <summary>
        /// Dispatcher of the render thread, null until executer runs; almost every public method
        /// checks it, so calls made before Loaded are dropped.
        /// </summary>
        private Dispatcher threadDispatcher;

        /// <summary>
        /// Set and cleared within the same resize branch of _CompositionTarget_Rendering on the
        /// render thread.
        /// </summary>
        private bool stopRender;
        private const int DefaultWaitTime = 0;
        /// <summary>
        /// Minimum milliseconds between ticks that do work: 300 after a resize gives the engine
        /// time to apply the new size, and 0 after a rendered frame lets the next tick run at once.
        /// </summary>
        private int waitTime;
        /// <summary>
        /// Counts manually rendered frames and resets to zero once at least one second has passed
        /// since m_SecondStart.
        /// </summary>
        private int m_FrameCounter;
        private DateTime m_SecondStart;

        private delegate void DelegateGlobeInitialized();
        private delegate void DelegateGlobeRedraw();
        #endregion

        private int _CompassMarginRight;
        private int _CompassMarginTop;

        #region Render Quality
        /// <summary>
        /// The setter flags a size change, so the next eligible tick resizes the globe to the new
        /// width cap; it does not reposition the compass and wind actors until resized runs.
        /// </summary>
        public RenderQuality Quality { get { return _Quality; } set { _Quality = value; sizeChanged = true; } }
        #endregion

        /// <summary>
        /// Attached as RequestToken to the elevation, models and imagery layers built from the
        /// default URIs; the proxy-built layers and the custom and QuadDataSource imagery get no
        /// token.
        /// </summary>
        internal static String BingKey = "YOUR_BING_MAPS_KEY";

        /// <summary>
        /// Occurs when the map control is finished loading.
        /// </summary>
        public event System.EventHandler MapLoaded;

        /// <summary>
        /// Cached value of MaxSegmentVisibility, so a value set before the line plug-in loads is
        /// copied onto it in PlugInLoaded; -1 is also the getter's result while no plug-in exists.
        /// </summary>
        private double linePlugin_MaxSegmentVisibility = -1;

        /// <summary>
        /// Base address handed to MMDataSource for the msCustom style, by both _setCustomMapStyle
        /// and _UpdateMapStyle.
        /// </summary>
        private string _CustomUrl = "";
        /// <summary>
        /// Set by SetCustomElevation before its queued work runs; _setCustomElevation reads this
        /// field, not its url argument, when building the DEMDataSource.
        /// </summary>
        private string _customElevation = "";

        /// <summary>
        /// Last pointer passed to SetBackBuffer; the back buffer is reset only when surfCpy is
        /// recreated and its pointer changes, not on every frame.
        /// </summary>
        IntPtr lastVeSurface = IntPtr.Zero;

        private string token;
        private WeatherEnum curWeather;
        private CameraModeEnum curCameraMode;
        private PathCamera pathCamera;
        private WorldCamera worldCamera;
        private DriveCamera driveCamera;
        private LinePlugIn linePlugin;
        private CompassActor compassActor;
        private WindActor windActor;
        private PositionMarker positionMarker;
        private int DriverCount;
        /// <summary>
        /// Driver actors keyed by caller-chosen id; written on the render thread by _SetDriver and
        /// _ClearDrivers.
        /// </summary>
        private Dictionary<Int64, Driver> drivers;

        /// <summary>
        /// Camera steps queued between BeginFlightPath and EndFlightPath, then played in order by
        /// activateCameraStep and c_Arrived.
        /// </summary>
        private List<CameraStep> FlyCameras = new List<CameraStep>();
        /// <summary>
        /// Labels added through AddLabel or AddLabelNR; RemoveLabel only queues removal for actors
        /// found here.
        /// </summary>
        private List<LabelActor> _labels = new List<LabelActor>();

        /// <summary>
        /// Points the default style key at this type, so the theme style whose template carries
        /// PART_WRAPPER is applied.
        /// </summary>
        static VEMap2()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VEMap2), new FrameworkPropertyMetadata(typeof(VEMap2)));
        }

        /// <summary>
        /// Only sets defaults and hooks Loaded; the render thread and the globe are created later,
        /// once the control is loaded. The HostVisual is built here so OnApplyTemplate and executer
        /// both use the same instance.
        /// </summary>
        public VEMap2()
        {
            TrajectoryFlightTime = 4;
            TrackFlightTimeKMperSeconds = 2;
            _Quality = RenderQuality.rqLow;
            customMapStyle = 0;
            doneLoading = false;
            this.lineChanged = false;
            this.pathCamera = null;
            this.worldCamera = null;
            this.driveCamera = null;
            this.compassActor = null;
            this.windActor = null;
            this.linePlugin = null;
            this.lineEditMode = LineEditModeEnum.lemNone;
            this.drivers = new Dictionary<Int64, Driver>();
            this.DriverCount = 0;
            this.curWeather = WeatherEnum.wClear;
            this.curCameraMode = CameraModeEnum.cmNormal;
            this.showBuildings = true;
            this.showTrees = true;
            this.useAnisotropicFiltering = true;
            this.showAtmosphere = true;
            Focusable = true;
            _targetImage = null;
            _d3dImage = null;
            _hostVisual = new HostVisual();
            isTemplateLoaded = false;
            isControlLoaded = false;
            _executionTask = null;
            Loaded += new RoutedEventHandler(VEMap2_Loaded);
        }

        private void _setGlobePosition(int left, int top)
        {
            if (globeControl != null)
            {
                globeControl.Left = left;
                globeControl.Top = top;
            }
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            return base.ArrangeOverride(arrangeBounds);
        }

        /// <summary>
        /// Loaded may fire again when the control re-enters a tree; the null check on
        /// _executionTask keeps it to one render thread per control. Uses the shared
        /// StaTaskScheduler.Scheduler when one exists, otherwise a private two-thread scheduler.
        /// </summary>
        void VEMap2_Loaded(object sender, RoutedEventArgs e)
        {
            if (_executionTask == null)
            {
                s_event.Reset();
                StaTaskScheduler sts = null;
                if (StaTaskScheduler.Scheduler == null)
                {
                    _staScheduler = new StaTaskScheduler(2);
                    sts = _staScheduler;
                }
                else
                    sts = StaTaskScheduler.Scheduler;
                // LongRunning because executer blocks in Dispatcher.Run until Dispose shuts the
                // dispatcher down, holding one STA thread of the scheduler the whole time.
                _executionTask = Task.Factory.StartNew(executer, CancellationToken.None, TaskCreationOptions.LongRunning, sts);

                // Blocks the UI thread until executer has assigned threadDispatcher and built the
                // image and timer; without the wait, the check below could see null and the globe
                // would never be created.
                s_event.WaitOne();
                // Globe creation runs on the render thread because the engine objects and the
                // D3DImage must be used from the thread that owns them.
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke(new Action(_VEMap2), DispatcherPriority.Normal, null);
            }
        }

        /// <summary>
        /// Runs on the render thread; any exception from building the globe is only traced, so the
        /// control stays blank and globeControl may be left partly set up.
        /// </summary>
        private void _VEMap2()
        {
            try
            {
                InitVEMap();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("VEMap2::VEMap: " + e.Message);
            }
        }

        /// <summary>
        /// Builds everything the render thread owns; WPF objects belong to the thread that creates
        /// them, so the Image, D3DImage and timer must be made here rather than on the UI thread.
        /// </summary>
        private void executer()
        {
            threadDispatcher = Dispatcher.CurrentDispatcher;
            threadDispatcher.UnhandledException += new DispatcherUnhandledExceptionEventHandler(threadDispatcher_UnhandledException);
            VisualTargetPresentationSource pSource = new VisualTargetPresentationSource(_hostVisual);
            _targetImage = new System.Windows.Controls.Image();
            _targetImage.HorizontalAlignment = HorizontalAlignment.Stretch;
            _targetImage.VerticalAlignment = VerticalAlignment.Stretch;
            _targetImage.Stretch = Stretch.Fill;

            _d3dImage = new D3DImage();
            // Front-buffer changes start and stop the copy-and-present chain, see
            // d3dImage_IsFrontBufferAvailableChanged.
            _d3dImage.IsFrontBufferAvailableChanged += new DependencyPropertyChangedEventHandler(d3dImage_IsFrontBufferAvailableChanged);
            _targetImage.Source = _d3dImage;
            pSource.RootVisual = _targetImage;
            // This constructor starts the timer at once; renderTimer_Tick returns early until
            // globeControl exists, so ticks before InitVEMap do nothing.
            _renderTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(5), DispatcherPriority.Render, new EventHandler(renderTimer_Tick), threadDispatcher);            
            // Signalled only after every field the UI thread will read is assigned.
            s_event.Set();
            // Pumps the render thread's queue until Dispose calls InvokeShutdown, after which
            // executer returns and the task completes.
            Dispatcher.Run();
        }

        /// <summary>
        /// Traces the exception and its inner exception and marks it handled, so an exception in
        /// any queued operation does not end the render thread's dispatcher loop.
        /// </summary>
        void threadDispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Trace.WriteLine("VEMap2::Dispatcher -> " + e.Exception.Message);
            Trace.WriteLine("    Stack: " + e.Exception.StackTrace);
            if (e.Exception.InnerException != null)
            {
                Trace.WriteLine("      InnerException: " + e.Exception.InnerException.Message);
                Trace.WriteLine("        Stack: " + e.Exception.InnerException.StackTrace);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Disposes any earlier globe and its copy surface, then builds a new globe at 800x600; the
        /// real size comes from the first timer tick, because sizeChanged starts true.
        /// </summary>
        private void InitVEMap()
        {
            if (globeControl != null)
            {
                globeControl.Dispose();
                globeControl = null;
            }
            surfCpy = null;

            veSurface = IntPtr.Zero;
            veSurfaceSrc = IntPtr.Zero;
            Microsoft.MapPoint.Rendering3D.GlobeControl.GlobeControlInitializationOptions gcio = new Microsoft.MapPoint.Rendering3D.GlobeControl.GlobeControlInitializationOptions();
            gcio.DelayRenderThreadCreation = true;
            gcio.AllowImmersiveAds = false;
            gcio.UseMultithreadedDevice = true;
            globeControl = new Globe(gcio);
            globeControl.SaveUserSettings = false;
            globeControl.PersistentCacheFileSize = 4294967295L;
            globeControl.UseDefaultConfiguration = false;
            globeControl.Left = 0;
            globeControl.Top = 0;
            globeControl.Size = new System.Drawing.Size(800, 600);

            // The plug-in loader must exist before InitGlobeControl, since GlobeInitialized and
            // PlugInLoaded use it to load and activate plug-ins.
            loader = Microsoft.MapPoint.PlugIns.PlugInLoader.CreateLoader(globeControl.Host);
            globeControl.FixedView = false;
            InitGlobeControl();
        }

        #region Variables

        /// <summary>
        /// The setter repositions the overlays right away through resized, on the caller's thread.
        /// </summary>
        public int CompassMarginRight
        {
            get { return _CompassMarginRight; }
            set { _CompassMarginRight = value; resized(); }
        }

        public int CompassMarginTop
        {
            get { return _CompassMarginTop; }
            set { _CompassMarginTop = value; resized(); }
        }

        /// <summary>
        /// Places the compass and wind overlays at the right margin in globe pixels. The control
        /// width is capped at the quality width, matching the globe width set in
        /// _CompositionTarget_Rendering. Example: rqLow caps at 1024, ActualWidth 1500 becomes
        /// 1024, and a 64-pixel-wide compass with margin 10 lands at x = 1024 - (64 + 10) = 950, y
        /// = CompassMarginTop.
        /// </summary>
        private void resized()
        {
            int width = 1920;
            switch (_Quality)
            {
                case RenderQuality.rqLowest:
                    width = 800;
                    break;
                case RenderQuality.rqLow:
                    width = 1024;
                    break;
                case RenderQuality.rqMedium:
                    width = 1280;
                    break;
                case RenderQuality.rqHigh:
                    width = 1600;
                    break;
                case RenderQuality.rqHighest:
                    width = 1920;
                    break;
                case RenderQuality.rqUHD:
                    width = 3840;
                    break;
            }
            int actWidth = (int)this.ActualWidth;
            if (actWidth > width)
                actWidth = width;

            if (compassActor != null)
                compassActor.Position = new System.Drawing.Point(actWidth - (compassActor.Size.Width + CompassMarginRight), CompassMarginTop);
            if (windActor != null)
                windActor.Position = new System.Drawing.Point(actWidth - (windActor.Size.Width + CompassMarginRight), CompassMarginTop);
            // Re-arranges the wrapper hosting the HostVisual so its layout follows the control's
            // new size.
            if (wrapper != null)
                wrapper.InvalidateArrange();
        }

        /// <summary>
        /// Only flags the change; the globe is resized on the render thread by the next eligible
        /// timer tick, which reads ActualWidth and ActualHeight then.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            sizeChanged = true;
            resized();
        }        

        #endregion

        #region Hostclass implementation

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            try
            {
                // A missing part gives null and a wrong type throws; both end in the catch,
                // leaving isTemplateLoaded false so rendering never starts.
                wrapper = (VisualWrapper)GetTemplateChild(ElementWrapper);
                wrapper.Child = _hostVisual;                
                isTemplateLoaded = true;
           }
            catch (Exception)
            {
                isTemplateLoaded = false;
            }
            
            // In a designer no render thread runs, so a green "VE" text brush stands in for the
            // globe.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                TextBlock tb = new TextBlock();
                tb.Text = "VE";
                tb.FontSize = 24;
                tb.Background = new SolidColorBrush(Colors.Green);
                Background = new VisualBrush(tb);
            }
        }
        #endregion

        #region Maps

        /// <summary>
        /// The Initialized handler is attached before InitRenderEngine so the event cannot be
        /// missed; if InitRenderEngine throws, the error is traced and isControlLoaded stays false.
        /// </summary>
        private void InitGlobeControl()
        {
            if (!isControlLoaded)
            {
                globeControl.Host.RenderEngine.Initialized += new EventHandler(RenderEngine_Initialized);

                
                try
                {
                    globeControl.InitRenderEngine();
                    isControlLoaded = true;
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("VEMap2::InitGlobeControl: " + e.Message);
                }
            }
            else
            {
                this.GlobeInitialized();
            }
        }

        /// <summary>
        /// Queues GlobeInitialized on the render dispatcher at Render priority, so the setup that
        /// follows always runs on that thread, whichever thread raised the event.
        /// </summary>
        void RenderEngine_Initialized(object sender, EventArgs e)
        {
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(DispatcherPriority.Render, new DelegateGlobeInitialized(GlobeInitialized));
        }

        /// <summary>
        /// Lets callers run any work on the render thread, where the globe objects live; the action
        /// is dropped if the thread has not started.
        /// </summary>
        public void CallOnDispatcher(Action action)
        {
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(action, null);
        }

        /// <summary>
        /// Removes the current Texture layer first, then adds one built from _CustomUrl under the
        /// same ids.
        /// </summary>
        private void _setCustomMapStyle()
        {
            globeControl.Host.DataSources.Remove("Texture", "Texture");
            DataSourceLayerData ds = new DataSourceLayerData("Texture", "Texture", new MMDataSource(globeControl.Host, _CustomUrl), DataSourceUsage.Imagery);
            globeControl.Host.DataSources.Add(ds);
        }

        /// <summary>
        /// Stores the address and the style before queueing, so if the render thread is not up yet,
        /// GlobeInitialized still applies msCustom from these fields.
        /// </summary>
        public void SetCustomMapStyle(String url)
        {
            _CustomUrl = url;
            this.currentMapStyle = MapStyleEnum.msCustom;
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action(_setCustomMapStyle), DispatcherPriority.Normal, null);
        }

        /// <summary>
        /// When on, replaces the Elevation layer with a DEMDataSource built from _customElevation,
        /// level and 5. When off, removes both the Elevation and Elevation2 ids and re-adds the
        /// default or proxy elevation layer.
        /// </summary>
        private void _setCustomElevation(bool on, String url, int level)
        {
            if (on)
            {
                globeControl.Host.DataSources.Remove("Elevation", "Elevation");
                             
                DataSourceLayerData ds = new DataSourceLayerData("Elevation", "Elevation", new DEMDataSource(globeControl.Host, _customElevation, level, 5), DataSourceUsage.Terrain);
                globeControl.Host.DataSources.Add(ds);            
            }
            else
            {
                globeControl.Host.DataSources.Remove("Elevation", "Elevation");
                globeControl.Host.DataSources.Remove("Elevation", "Elevation2");

                if (!useProxy)
                    globeControl.Host.DataSources.Add(new DataSourceLayerData("Elevation", "Elevation", ElevationDataSourceUri, DataSourceUsage.Terrain));
                else
                    globeControl.Host.DataSources.Add(new DataSourceLayerData("Elevation", "Elevation", "http://" + proxyBaseURL + "/HD2.xml", DataSourceUsage.Terrain));                    
            }            
        }

        /// <summary>
        /// The address is stored on the caller's thread before the queued call, which then reads
        /// the field.
        /// </summary>
        public void SetCustomElevation(bool on, String url, int level)
        {
            _customElevation = url;
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action<bool, String, int>(this._setCustomElevation), DispatcherPriority.Normal, on, url, level);
        }

        /// <summary>
        /// Replaces the Texture layer. Styles without a case here have no Texture layer after the
        /// removal. CUSTOM_1 imagery comes from _CustomUrl, as in _setCustomMapStyle.
        /// </summary>
        private void _UpdateMapStyle(MapStyleEnum value)
        {
            // Removing before adding keeps a single Texture layer under these ids.
            globeControl.Host.DataSources.Remove("Texture", "Texture");
            DataSourceLayerData ds = null;
            switch (value)
            {
                case MapStyleEnum.msRoadMap:
                    if (!useProxy)
                    {
                        ds = new DataSourceLayerData("Texture", "Texture", RoadMapDataSourceUri, DataSourceUsage.Imagery);
                        ds.RequestToken = BingKey;
                    }
                    else
                    {
                        ds = new DataSourceLayerData("Texture", "Texture", "http://" + proxyBaseURL + "/RT2.xml", DataSourceUsage.Imagery);                        
                    }
                    break;

                case MapStyleEnum.msAerialMap:
                    if (!useProxy)
                    {
                        ds = new DataSourceLayerData("Texture", "Texture", AerialMapDataSourceUri, DataSourceUsage.Imagery);
                        ds.RequestToken = BingKey;
                        }
                    else
                    {
                        ds = new DataSourceLayerData("Texture", "Texture", "http://" + proxyBaseURL + "/AT2.xml", DataSourceUsage.Imagery);
                    }
                    break;

                case MapStyleEnum.msHybridMap:
                    if (!useProxy)
                    {
                        ds = new DataSourceLayerData("Texture", "Texture", HybridMapDataSourceUri, DataSourceUsage.Imagery);
                        ds.RequestToken = BingKey;
                    }
                    else
                    {
                        ds = new DataSourceLayerData("Texture", "Texture", "http://" + proxyBaseURL + "/HT2.xml", DataSourceUsage.Imagery);
                    }
                    break;

                case MapStyleEnum.msCustomAerialMap:
                    ds = new DataSourceLayerData("Texture", "Texture", new QuadDataSource(globeControl.Host, "http://ecn.t{1}.tiles.virtualearth.net/tiles/a{0}.jpeg?g=15384", 4), DataSourceUsage.Imagery);
                    break;

                case MapStyleEnum.msCustom:
                    ds = new DataSourceLayerData("Texture", "Texture", new MMDataSource(globeControl.Host, _CustomUrl), DataSourceUsage.Imagery);
                    break;
            }
            if (ds != null)
                globeControl.Host.DataSources.Add(ds);            
        }

        /// <summary>
        /// Drops the request until the engine is initialized, the line plug-in has set doneLoading
        /// and the render thread exists; MapStyle has already stored the value, so it is applied by
        /// the next MapStyle set or ReinitDataSources.
        /// </summary>
        private void UpdateMapStyle(MapStyleEnum value)
        {
            if (this.isControlLoaded && doneLoading && threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action<MapStyleEnum>(this._UpdateMapStyle), DispatcherPriority.Normal, value);
        }

        /// <summary>
        /// Rebuilds the terrain, models, imagery and trees sources with the current proxy settings.
        /// UpdateMapStyle queues a separate operation, so the texture swap runs after this method
        /// returns and only once doneLoading is set.
        /// </summary>
        private void _reinitDataSources()
        {
            globeControl.Host.DataSources.Remove("Elevation", "Elevation");
            if (!useProxy)
            {
                DataSourceLayerData ds = new DataSourceLayerData("Elevation", "Elevation", ElevationDataSourceUri, DataSourceUsage.Terrain);
                ds.RequestToken = BingKey;
                globeControl.Host.DataSources.Add(ds);
            }
            else
            {
                globeControl.Host.DataSources.Add(new DataSourceLayerData("Elevation", "Elevation", "http://" + proxyBaseURL + "/HD2.xml", DataSourceUsage.Terrain));                
            }

            globeControl.Host.DataSources.Remove("Models", "Models");
            if (!useProxy)
            {
                DataSourceLayerData ds = new DataSourceLayerData("Models", "Models", ModelsDataSourceUri, DataSourceUsage.Models);
                ds.RequestToken = BingKey;
                globeControl.Host.DataSources.Add(ds);
            }
            else
            {
                globeControl.Host.DataSources.Add(new DataSourceLayerData("Models", "Models", "http://" + proxyBaseURL + "/MO2.xml", DataSourceUsage.Models));
            }
            
            UpdateMapStyle(MapStyle);

            if (showTrees)
            {
                // Deactivating first makes the following activation use the current trees source
                // address.
                loader.DeactivatePlugInOnRenderThread(new Guid("c9f0b259-0b78-464a-bec4-b4e90cf0bc8d"));
                if (!useProxy)
                    loader.ActivatePlugInOnRenderThread(new Guid("c9f0b259-0b78-464a-bec4-b4e90cf0bc8d"), TreesDataSourceUri);
                else
                    loader.ActivatePlugInOnRenderThread(new Guid("c9f0b259-0b78-464a-bec4-b4e90cf0bc8d"), "http://"+this.proxyBaseURL+"/SM2.xml");
            }
            else
                loader.DeactivatePlugInOnRenderThread(new Guid("c9f0b259-0b78-464a-bec4-b4e90cf0bc8d"));
        }

        public void ReinitDataSources()
        {
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action(_reinitDataSources), DispatcherPriority.Normal);
        }

        /// <summary>
        /// Runs once on the render thread after the engine initializes: adds the terrain, imagery
        /// and models sources, sets world flags, hooks engine events, starts plug-in loads, builds
        /// overlay actors and cameras, sizes the memory cache, then starts presentation and raises
        /// MapLoaded, whose handlers therefore run on the render thread.
        /// </summary>
        private void GlobeInitialized()
        {
            // The engine is read from a non-public field; if that fails, the method returns and
            // the map stays without layers, actors or rendering.
            GraphicsEngine3D graphicsEngine3D = GetGraphicsEngine();

            if (graphicsEngine3D == null)
            {
                return;
            }
            // The frame rate is left uncapped because frames are requested one by one from
            // renderTimer_Tick.
            graphicsEngine3D.CapFrameRate = false;
            graphicsEngine3D.Device.Settings.TargetFramesPerSecond = 0;
                       
            Stream s;
            Bitmap bm;

            if (!useProxy)
            {
                DataSourceLayerData ds = new DataSourceLayerData("Elevation", "Elevation", ElevationDataSourceUri, DataSourceUsage.Terrain);
                ds.RequestToken = BingKey;
                globeControl.Host.DataSources.Add(ds);
            }
            else
            {
                globeControl.Host.DataSources.Add(new DataSourceLayerData("Elevation", "Elevation", "http://" + proxyBaseURL + "/HD2.xml", DataSourceUsage.Terrain));      
            }

            // UpdateMapStyle only queues work once doneLoading is true, and the line plug-in sets
            // that later in PlugInLoaded, so the stored style is added here directly.
            _UpdateMapStyle(currentMapStyle);

            if (!useProxy)
            {
                DataSourceLayerData ds = new DataSourceLayerData("Models", "Models", ModelsDataSourceUri, DataSourceUsage.Models);
                ds.RequestToken = BingKey;
                globeControl.Host.DataSources.Add(ds);
            }
            else
            {
                globeControl.Host.DataSources.Add(new DataSourceLayerData("Models", "Models", "http://" + proxyBaseURL + "/MO2.xml", DataSourceUsage.Models));
            }
            
            globeControl.Host.WorldEngine.ShowCursorLocationInformation = true;
            globeControl.Host.WorldEngine.DisplayTileInformation = displayTileInformation;
            globeControl.Host.WorldEngine.UseMetric = true;
            globeControl.Host.WorldEngine.EnableInertia = false;
            globeControl.Host.WorldEngine.EnableScreenDragRegions = false;
            globeControl.Host.WorldEngine.EnableStreetLevelAltitudeAdjustment = false;
            globeControl.Host.WorldEngine.EnableStreetLevelPitchAdjustment = false;
            globeControl.Host.WorldEngine.ShowImmersiveAdvertising = false;
            globeControl.Host.WorldEngine.UseLoadingAnimations = false;
            globeControl.Host.WorldEngine.ShowLoadingErrorFeedback = false;
            globeControl.Host.WorldEngine.ShowBuildings = this.showBuildings;
            globeControl.Host.WorldEngine.ShowBuildingTextures = this.showBuildings;
            try
            {
                if (this.showAtmosphere)
                {
                    globeControl.Host.WorldEngine.Environment.AtmosphereDisplay = Microsoft.MapPoint.Rendering3D.Atmospherics.EnvironmentManager.AtmosphereStyle.HighFidelity;
                }
                else
                    globeControl.Host.WorldEngine.Environment.AtmosphereDisplay = Microsoft.MapPoint.Rendering3D.Atmospherics.EnvironmentManager.AtmosphereStyle.Off;
            } catch (Exception)
            {

            }
            globeControl.Host.WorldEngine.Environment.CelestialDisplay = Microsoft.MapPoint.Rendering3D.Atmospherics.EnvironmentManager.CelestialStyle.Skybox;
            globeControl.Host.WorldEngine.Environment.LocalWeatherEnabled = false;
            globeControl.Host.RenderEngine.Graphics.Settings.UseAnisotropicFiltering = this.useAnisotropicFiltering;
            globeControl.Host.WorldEngine.Environment.ShadowsEnabled = this.ShowShadows;

            // PlugInLoaded is attached before any load is queued, so no load completion is missed.
            globeControl.Host.CommunicationManager.AttachToEvent(EngineEvents.Group, "OnPlugInLoaded", "Loaded", new CommunicationManager.EngineEvent(PlugInLoaded));

            globeControl.Host.CommunicationManager.AttachToEvent(EngineEvents.Group, "OnMouseOver", "MouseOver", new CommunicationManager.EngineEvent(this.ObjectEvent));
            globeControl.Host.CommunicationManager.AttachToEvent(EngineEvents.Group, "OnMouseOut", "MouseOut", new CommunicationManager.EngineEvent(this.ObjectEvent));
            globeControl.Host.CommunicationManager.AttachToEvent(EngineEvents.Group, "OnClick", "Click", new CommunicationManager.EngineEvent(this.ObjectEvent));

            //Load Navigation Control
            ThreadPool.QueueUserWorkItem(new WaitCallback(LoadPlugIn), typeof(NavigationPlugIn));

            ThreadPool.QueueUserWorkItem(new WaitCallback(LoadPlugIn), typeof(StreetLevelGeometryPlugin));
            ThreadPool.QueueUserWorkItem(new WaitCallback(LoadPlugIn), typeof(HiResModelsPlugIn));

            // A wrong resource name gives a null stream and Bitmap.FromStream then fails, ending
            // GlobeInitialized before the actors, cameras and rendering are set up.
            s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("BingViewWPF.res.Information_big.png");
            // Copying into a new Bitmap detaches the image from the stream, which GDI+ otherwise
            // needs to keep open, so the stream can be closed on the next line.
            courseMarkerImage = new Bitmap(Bitmap.FromStream(s));
            s.Close();
            s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("BingViewWPF.res.Information_big_hover.png");
            courseMarkerHoverImage = new Bitmap(Bitmap.FromStream(s));
            s.Close();

            s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("BingViewWPF.res.RoutePoint.png");
            routePointImage = new Bitmap(Bitmap.FromStream(s));
            s.Close();
            s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("BingViewWPF.res.RoutePoint_hover.png");
            routePointHoverImage = new Bitmap(Bitmap.FromStream(s));
            s.Close();

            s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("BingViewWPF.res.wind.png");
            bm = new Bitmap(Bitmap.FromStream(s));
            s.Close();
            // Shown at half the bitmap's size, first placed 210 pixels plus that width from the
            // right edge; resized later moves it to the margin-based position.
            windActor = new WindActor(globeControl.Host, bm, new System.Drawing.Point((int)this.ActualWidth - bm.Width / 2 - 210, 0), new System.Drawing.Size(bm.Width / 2, bm.Height / 2), null);
            globeControl.Host.Actors.Add(windActor);
            // Hidden until ShowWind is set; the compass and position marker below start hidden in
            // the same way.
            windActor.Enabled = false;


            s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("BingViewWPF.res.compass.png");
            bm = new Bitmap(Bitmap.FromStream(s));
            s.Close();
            compassActor = new CompassActor(globeControl.Host, bm, new System.Drawing.Point((int)this.ActualWidth - bm.Width / 2 - 210, 0), new System.Drawing.Size(bm.Width / 2, bm.Height / 2), null);
            globeControl.Host.Actors.Add(compassActor);
            compassActor.Enabled = false;

            positionMarker = new PositionMarker(globeControl.Host, LatLonAlt.Empty, null);
            globeControl.Host.Actors.Add(positionMarker);
            positionMarker.Enabled = false;

            // This load's completion sets doneLoading in PlugInLoaded, which opens the gated
            // setters and the marker and label methods.
            ThreadPool.QueueUserWorkItem(new WaitCallback(LoadPlugIn), typeof(LinePlugIn));
            
            pathCamera = new PathCamera(globeControl.Host);
            worldCamera = new WorldCamera(globeControl.Host);
            driveCamera = new DriveCamera(globeControl.Host);
                       

            globeControl.Host.WorldEngine.BaseCopyrightText = "© " + DateTime.Now.Year.ToString() + " Microsoft Corporation";            

            // Clear weather adds no cloud layers, so only other stored values need applying here.
            if (curWeather != WeatherEnum.wClear)
                _SetWeather();

                       
            WorldMemoryDataSource WorldMemDataSource = Host.GetWorldMemoryDataSource(globeControl.Host);

            // IntPtr.Size is 8 in a 64-bit process, giving a 512 MiB memory cache instead of 128
            // MiB.
            if (IntPtr.Size == 8)
            {
                WorldMemDataSource.CacheSizeBytes = 512 * 1024 * 1024;
            }
            else
            {
                WorldMemDataSource.CacheSizeBytes = 128 * 1024 * 1024;
            }
            WorldMemDataSource.PrimaryThreadCount = 6;
            WorldMemDataSource.SecondaryThreadCount = 6;
                        
            // Hooks PostRender and queues a first presentation; frames then start on the next
            // eligible tick.
            StartVERendering();
            _IsInitialized = true;
            OnMapLoaded(EventArgs.Empty);            
        }

        /// <summary>
        /// Handles plug-in load completions; entries missing success, plugInPath or guid, or
        /// reporting failure, are ignored. The trees plug-in is activated with its source address
        /// only when showTrees is true; the line plug-in is activated, captured, wired for updates
        /// and marks loading done; any other plug-in is simply activated.
        /// </summary>
        private void PlugInLoaded(String functionName, CommunicationParameter param)
        {
            CommunicationParameterSet cps = (CommunicationParameterSet)param.Value;
            CommunicationParameter resultSuccess;
            CommunicationParameter resultPath;
            CommunicationParameter resultGuid;

            if (cps.TryGetValue("success", out resultSuccess)
                && cps.TryGetValue("plugInPath", out resultPath)
                && cps.TryGetValue("guid", out resultGuid)
                )
            {
                if ((bool)resultSuccess.Value)
                {
                    String guid = (String)resultGuid.Value;
                    // Compared ordinally and case-sensitively, so a differently cased guid string
                    // falls through to the final else and is activated without a source address.
                    if (guid == "c9f0b259-0b78-464a-bec4-b4e90cf0bc8d")
                    {
                        if (this.showTrees)
                        {
                            if (!useProxy)
                                loader.ActivatePlugInOnRenderThread(new Guid((String)resultGuid.Value), TreesDataSourceUri);
                            else
                                loader.ActivatePlugInOnRenderThread(new Guid((String)resultGuid.Value), "http://" + proxyBaseURL + "/SM2.xml");
                        }
                    }
                    else if (String.Compare(guid, "8910DFD4-61D5-48fb-B964-9402666E3243", true) == 0) //LinePlugIn
                    {
                        loader.ActivatePlugIn(new Guid(guid), null);
                        PlugInInfo plugInInfo = loader.GetPlugInInfo(new Guid(guid));
                        linePlugin = (LinePlugIn)plugInInfo.PlugIn;
                        linePlugin.OnUpdated += new LinePluginUpdate(OnLinePluginUpdate);
                        // Applies a value set through MaxSegmentVisibility before this plug-in
                        // existed.
                        linePlugin.MaxSegmentVisibility = linePlugin_MaxSegmentVisibility;

                        doneLoading = true;
                        // Listeners of OnDoneLoading run here, on whatever thread raised the
                        // plug-in event.
                        Helper.callDelegate(doneLoadingEvent, this, null);
                    }
                    else
                        loader.ActivatePlugIn(new Guid((String)resultGuid.Value), null);                    
                }
            }            
        }

        /// <summary>
        /// The work item state is the plug-in's Type, as queued in GlobeInitialized.
        /// </summary>
        private void LoadPlugIn(object state)
        {
            loader.LoadPlugIn((Type)state);
        }       

        private void OnLinePluginUpdate(object sender, EventArgs e)
        {
            lineChanged = true;
        }

        /// <summary>
        /// Raises the <see cref="MapLoaded" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected virtual void OnMapLoaded(EventArgs e)
        {
            if (this.MapLoaded != null)
            {
                this.MapLoaded(this, e);
            }            
        }

        /// <summary>
        /// Reads a non-public instance field through reflection. GetType().GetField does not return
        /// private fields declared on base classes, and any failure, such as a missing field (null
        /// from GetField) or a wrong cast, yields default(E), which is null for reference types.
        /// </summary>
        internal static E ReadPrivateVariable<C, E>(C myClass, string element)
        {
            try
            {
                return (E)myClass.GetType().GetField(element, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(myClass);
            }
            catch (Exception)
            {
                return default(E);
            }
        }

        /// <summary>
        /// Calls a non-public instance method through reflection; a missing method, an ambiguous
        /// overload, an exception in the call or a wrong result type all give default(E).
        /// </summary>
        internal static E InvokePrivateMethod<C, E>(C myClass, string methodName, object[] paramList)
        {
            try
            {
                return (E)myClass.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(myClass, paramList);
            }
            catch (Exception)
            {
                return default(E);
            }
        }

        #endregion

        #region MSCS

        /// <summary>
        /// Null until the globe and its host exist, or when the host's graphicsEngine field cannot
        /// be read.
        /// </summary>
        private GraphicsEngine3D GetGraphicsEngine()
        {
            if (globeControl != null && globeControl.Host != null)
            {
                return ReadPrivateVariable<Host, GraphicsEngine3D>(globeControl.Host, "graphicsEngine");
            }
            return null;
        }

        /// <summary>
        /// Copies the engine's current render target into surfCpy and returns surfCpy's native
        /// surface pointer, or zero. A render target whose size differs from the globe size sets
        /// sizeFailed and returns zero, so presentation clears until the next tick sets the size
        /// again. The wrapper for render target 0 is disposed in finally on every path, including
        /// that early return.
        /// </summary>
        private IntPtr GetSourceSurfacePtr()
        {
            GraphicsEngine3D graphicsEngine3D = GetGraphicsEngine();

            if (graphicsEngine3D == null)
            {
                return IntPtr.Zero;
            }

            Microsoft.MapPoint.Graphics3D.Types.Surface sRT = null;
            IntPtr ptr = IntPtr.Zero;
            try
            {
                sRT = graphicsEngine3D.Device.GetRenderTarget(0);

                if (sRT != null)
                {
                    if (sRT.Description.Width != globeControl.Width || sRT.Description.Height != globeControl.Height)
                    {
                        sizeFailed = true;
                        return IntPtr.Zero;
                    }
                    else
                    {
                        // Created once per size at the render target's exact width, height, format
                        // and multisample type; it is recreated only after a resize or stop sets
                        // it to null.
                        if (surfCpy == null)
                            surfCpy = graphicsEngine3D.Device.CreateRenderTarget(sRT.Description.Width, sRT.Description.Height, sRT.Description.Format, sRT.Description.MultipleSampleType, 0, true);
                    }                    
                }

                if (sRT != null && surfCpy != null)
                {
                    // Copies the whole frame rectangle to rectangle, which is a plain copy since
                    // both surfaces have the same size.
                    graphicsEngine3D.Device.StretchRectangle(sRT, new Rectangle(0, 0, sRT.Description.Width, sRT.Description.Height), surfCpy, new Rectangle(0, 0, surfCpy.Description.Width, surfCpy.Description.Height));
                    Microsoft.MapPoint.GraphicsAPI.Graphics.Surface internalSurface = null;

                    // The native pointer is taken from surfCpy's non-public internalSurface field;
                    // if that read fails, zero is returned and nothing is shown.
                    internalSurface = ReadPrivateVariable<Microsoft.MapPoint.Graphics3D.Types.Surface, Microsoft.MapPoint.GraphicsAPI.Graphics.Surface>(surfCpy, "internalSurface");

                    if (internalSurface != null)
                    {

                        ptr = internalSurface.NativePointer;
                    }
                }
            }
            finally
            {
                if (sRT != null)
                {
                    sRT.Dispose();
                }
            }
            return ptr;
        }

        /// <summary>
        /// When the front buffer is lost, stops the copy chain and frees surfCpy; when it returns,
        /// restarts the chain. Both run on the render thread at Render priority.
        /// </summary>
        void d3dImage_IsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_d3dImage.IsFrontBufferAvailable)
            {
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke(new Action(StartVERendering), DispatcherPriority.Render);
            }
            else
            {
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke(new Action(StopVERendering), DispatcherPriority.Render);
            }
        }

        /// <summary>
        /// True once a frame has been requested and false again after InvalidateVESurface runs, so
        /// a tick renders only when the previous frame was presented or 500 ms have passed.
        /// </summary>
        private bool imageRendered;

        /// <summary>
        /// Does nothing until the template part is loaded; otherwise hooks PostRender and queues a
        /// presentation so the image updates before the first new frame.
        /// </summary>
        private void StartVERendering()
        {
            if (!isTemplateLoaded)
                return;
            imageRendered = false;
            GraphicsEngine3D graphicsEngine3D = GetGraphicsEngine();
            
            if (graphicsEngine3D != null)
            {
                graphicsEngine3D.PostRender += new EventHandler(graphicsEngine_PostRender);
                InvokeInvalidateVESurface();
            }
        }

        /// <summary>
        /// Unhooking with a new delegate works because delegates to the same method and target
        /// compare equal. Zeroing veSurface and freeing surfCpy make the next presentation clear
        /// the back buffer.
        /// </summary>
        private void StopVERendering()
        {
            stopwatch.Stop();
            GraphicsEngine3D graphicsEngine3D = GetGraphicsEngine();
            if (graphicsEngine3D != null)
            {
                graphicsEngine3D.PostRender -= new EventHandler(graphicsEngine_PostRender);
            }
            veSurface = IntPtr.Zero;
            if (surfCpy != null)
            {
                surfCpy.Dispose();
                surfCpy = null;
            }
        }

        /// <summary>
        /// Called on every tick. Does work only after waitTime has elapsed, while the control is
        /// visible, and when the last frame was presented or 500 ms have passed. A pending size
        /// change or size mismatch resizes the globe and waits 300 ms; otherwise one frame is
        /// rendered by hand.
        /// </summary>
        private void _CompositionTarget_Rendering()
        {
            if (this.waitTime == 0 || stopwatch.ElapsedMilliseconds >= this.waitTime)
            {
                if (this.IsVisible)
                {
                    if (!imageRendered || stopwatch.ElapsedMilliseconds > 500)
                    {
                        stopwatch.Restart();
                        // The aspect ratio is kept when the width is capped. Example: ActualWidth
                        // 1500, ActualHeight 900 at rqLow gives div = 1.6667, width 1024 and
                        // height (int)(1024 / 1.6667) = 614. With ActualHeight 0 and a width over
                        // the cap, div is infinite and the height becomes 0.
                        if (this.sizeChanged)
                        {
                            stopRender = true;
                            if (surfCpy != null)
                            {
                                // The copy surface has the old size, so it is freed here and
                                // rebuilt at the new size after the next frame.
                                surfCpy.Dispose();
                            }
                            surfCpy = null;
                            veSurface = IntPtr.Zero;

                            System.Drawing.Size size = new System.Drawing.Size((int)Math.Round(this.ActualWidth), (int)Math.Round(this.ActualHeight));

                            int width = 1920;
                            switch (_Quality)
                            {
                                case RenderQuality.rqLowest:
                                    width = 800;
                                    break;
                                case RenderQuality.rqLow:
                                    width = 1024;
                                    break;
                                case RenderQuality.rqMedium:
                                    width = 1280;
                                    break;
                                case RenderQuality.rqHigh:
                                    width = 1600;
                                    break;
                                case RenderQuality.rqHighest:
                                    width = 1920;
                                    break;
                                case RenderQuality.rqUHD:
                                    width = 3840;
                                    break;
                            }
                            if (size.Width > width)
                            {
                                double div = (double)size.Width / (double)size.Height;
                                size.Width = width;
                                size.Height = (int)((double)width / div);
                            }

                            globeControl.Size = size;
                            globeControl.Host.NeedUpdate();
                            // Gives the engine 300 ms to take on the new size before the next
                            // frame is requested.
                            waitTime = 300;
                            stopRender = false;
                            sizeChanged = false;
                            // The image keeps the control's full size, so the smaller globe
                            // surface is stretched to fill it.
                            _targetImage.Width = this.ActualWidth;
                            _targetImage.Height = this.ActualHeight;
                            
                        }
                        else if (sizeFailed)
                        {
                            stopRender = true;
                            if (surfCpy != null)
                            {
                                surfCpy.Dispose();
                            }
                            surfCpy = null;
                            veSurface = IntPtr.Zero;

                            System.Drawing.Size size = new System.Drawing.Size((int)Math.Round(this.ActualWidth), (int)Math.Round(this.ActualHeight));

                            int width = 1920;
                            switch (_Quality)
                            {
                                case RenderQuality.rqLowest:
                                    width = 800;
                                    break;
                                case RenderQuality.rqLow:
                                    width = 1024;
                                    break;
                                case RenderQuality.rqMedium:
                                    width = 1280;
                                    break;
                                case RenderQuality.rqHigh:
                                    width = 1600;
                                    break;
                                case RenderQuality.rqHighest:
                                    width = 1920;
                                    break;
                                case RenderQuality.rqUHD:
                                    width = 3840;
                                    break;
                            }
                            if (size.Width > width)
                            {
                                double div = (double)size.Width / (double)size.Height;
                                size.Width = width;
                                size.Height = (int)((double)width / div);
                            }
                            // One pixel is added to the width, so the size set here differs from
                            // the one set before. Example: a capped width of 1024 is sent as 1025.
                            size.Width = size.Width + 1;
                            globeControl.Size = size;
                            globeControl.Host.NeedUpdate();
                            waitTime = 300;
                            sizeFailed = false;
                            stopRender = false;
                        }
                        else if (!stopRender)
                        {
                            waitTime = 0;
                            
                            imageRendered = true;
                            try
                            {
                                globeControl.Host.RenderEngine.ManuallyRenderNextFrame();
                            }
                            catch (Exception e)
                            {
                                Trace.WriteLine("ManuallyRenderNextFrame: " + e.Message);
                            }

                            m_FrameCounter++;
                            DateTime m_SecondEnd = DateTime.Now;
                            if ((m_SecondEnd - m_SecondStart).TotalSeconds >= 1)
                            {
                                m_FrameCounter = 0;
                                m_SecondStart = m_SecondEnd;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing before InitVEMap creates the globe or after Dispose; otherwise starts the
        /// throttle stopwatch on the first tick, then renders and releases memory on schedule.
        /// </summary>
        private void renderTimer_Tick(object sender, EventArgs e)
        {
            if (globeControl == null || disposed)
                return;
            if (!stopwatch.IsRunning)
            {
                stopwatch.Start();
            }
            _CompositionTarget_Rendering();
            _checkMemory();
        }

        /// <summary>
        /// Runs after each engine frame: copies the frame and queues its presentation.
        /// </summary>
        private void graphicsEngine_PostRender(object sender, EventArgs e)
        {
            veSurface = GetSourceSurfacePtr();
            InvokeInvalidateVESurface();
        }

        DispatcherOperation InvalidateVESurfaceOp = null;
        /// <summary>
        /// Queues a presentation only when none is pending, so frames produced faster than the
        /// dispatcher presents them collapse into one queued update.
        /// </summary>
        void InvokeInvalidateVESurface()
        {
            if (InvalidateVESurfaceOp == null || InvalidateVESurfaceOp.Status == DispatcherOperationStatus.Completed)
            {
                if (threadDispatcher != null)
                    InvalidateVESurfaceOp = threadDispatcher.BeginInvoke(new DelegateGlobeRedraw(InvalidateVESurface), DispatcherPriority.Render);
            }
        }

        #region Render Update
        /// <summary>
        /// Runs on the render thread inside Lock and Unlock. A new surface pointer is installed
        /// with software fallback allowed, and the whole surface is marked dirty. When no surface
        /// exists, the back buffer is set to zero and the image goes blank. imageRendered is reset
        /// even when the front buffer is unavailable, so ticks keep requesting frames.
        /// </summary>
        void InvalidateVESurface()
        {
            if (_d3dImage.IsFrontBufferAvailable)
            {
                try
                {
                    _d3dImage.Lock();
                    if (surfCpy != null && veSurface.ToInt64() != 0)
                    {
                        if (veSurface != this.lastVeSurface)
                        {
                            _d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, veSurface, true);
                            this.lastVeSurface = veSurface;
                        }

                        _d3dImage.AddDirtyRect(new Int32Rect(0, 0, surfCpy.Description.Width, surfCpy.Description.Height));
                    }
                    else
                    {
                        _d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                        this.lastVeSurface = IntPtr.Zero;
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("InvalidateVESurface: " + e.Message);
                }
                finally
                {
                    _d3dImage.Unlock();
                }   
            }
            imageRendered = false;
        }

        Stopwatch MemoryStopWatch = new Stopwatch();

        /// <summary>
        /// Every 30 seconds of ticking, asks the world engine and the memory data source to release
        /// memory; the interval counts only while ticks run.
        /// </summary>
        private void _checkMemory()
        {
            if (!MemoryStopWatch.IsRunning)
                MemoryStopWatch.Start();

            if (MemoryStopWatch.Elapsed.TotalSeconds > 30)
            {
                globeControl.Host.WorldEngine.ReleaseMemory();
                Host.GetWorldMemoryDataSource(globeControl.Host).ReleaseMemory();                
                MemoryStopWatch.Restart();
            }
        }
        #endregion
        #endregion

        #region MouseHandlers
        /// <summary>
        /// The private _Invoke* methods run on the render thread, where the globe must receive its
        /// input.
        /// </summary>
        private void _InvokeDoMouseDown(System.Windows.Forms.MouseEventArgs eventArgs)
        {
            globeControl.DoMouseDown(eventArgs);
        }

        /// <summary>
        /// Handles mouse clicks in the control.
        /// </summary>
        /// <param name="p">The <see cref="Point"/> that was clicked.</param>
        protected virtual void DoControlInputDown(Point p)
        {
            if (globeControl != null)
            {
                // Control coordinates are rescaled from the range 0 to ActualWidth (and
                // ActualHeight) to 0 to the globe's pixel width (and height), because the globe is
                // smaller than the control when the quality cap applies.
                int x = (int)MathHelper.MapValue(p.X, 0.0, this.ActualWidth, 0.0, globeControl.Width);
                int y = (int)MathHelper.MapValue(p.Y, 0.0, this.ActualHeight, 0.0, globeControl.Height);

                // Every press is sent as a left-button single click, whatever button the control
                // received.
                System.Windows.Forms.MouseEventArgs args = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, x, y, 0);
                if (threadDispatcher != null)
                {
                    threadDispatcher.BeginInvoke(new Action<System.Windows.Forms.MouseEventArgs>(_InvokeDoMouseDown), DispatcherPriority.Input, args);
                }
            }
        }

        /// <summary>
        /// Up and click are sent in one queued operation, so nothing queued in between can separate
        /// them.
        /// </summary>
        private void _InvokeDoMouseUpAndClick(System.Windows.Forms.MouseEventArgs eventArgs)
        {
            globeControl.DoMouseUp(eventArgs);
            globeControl.DoMouseClick(eventArgs);
        }

        /// <summary>
        /// Handles mouse up events for the control.
        /// </summary>
        /// <param name="p">The <see cref="Point"/> where the mouse up occurred.</param>
        protected virtual void DoControlInputUp(Point p)
        {
            if (globeControl != null)
            {
                int x = (int)MathHelper.MapValue(p.X, 0.0, this.ActualWidth, 0.0, globeControl.Width);
                int y = (int)MathHelper.MapValue(p.Y, 0.0, this.ActualHeight, 0.0, globeControl.Height);

                System.Windows.Forms.MouseEventArgs args = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, x, y, 0);
                if (threadDispatcher != null)
                {
                    threadDispatcher.BeginInvoke(new Action<System.Windows.Forms.MouseEventArgs>(_InvokeDoMouseUpAndClick), DispatcherPriority.Input, args);
                }
            }
        }

        private void _InvokeDoMouseMove(System.Windows.Forms.MouseEventArgs eventArgs)
        {
            globeControl.DoMouseMove(eventArgs);
        }

        /// <summary>
        /// During a drag each move first queues a fresh mouse-down at the same point, then a
        /// left-button move; a hover sends a move with no buttons.
        /// </summary>
        protected virtual void DoControlInputMove(Point p, bool isHover)
        {
            if (!isHover)
            {
                DoControlInputDown(p);
            }
            if (globeControl != null)
            {
                int x = (int)MathHelper.MapValue(p.X, 0.0, this.ActualWidth, 0.0, globeControl.Width);
                int y = (int)MathHelper.MapValue(p.Y, 0.0, this.ActualHeight, 0.0, globeControl.Height);
                System.Windows.Forms.MouseEventArgs args;
                if (isHover)
                {
                    args =
                        new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, x, y, 0);
                }
                else
                {
                    args =
                        new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, x, y, 0);
                }

                if (threadDispatcher != null)
                {
                    threadDispatcher.BeginInvoke(new Action<System.Windows.Forms.MouseEventArgs>(_InvokeDoMouseMove), DispatcherPriority.Input, args);
                }
            }
        }

        private void _InvokeDoMouseDoubleClick(System.Windows.Forms.MouseEventArgs eventArgs)
        {
            globeControl.DoMouseDoubleClick(eventArgs);
        }

        protected virtual void DoControlInputDoubleClick(Point p)
        {
            if (globeControl != null)
            {
                int x = (int)MathHelper.MapValue(p.X, 0.0, this.ActualWidth, 0.0, globeControl.Width);
                int y = (int)MathHelper.MapValue(p.Y, 0.0, this.ActualHeight, 0.0, globeControl.Height);

                // The click count of 2 marks this as a double click for the globe.
                System.Windows.Forms.MouseEventArgs args = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 2, x, y, 0);
                if (threadDispatcher != null)
                {
                    threadDispatcher.BeginInvoke(new Action<System.Windows.Forms.MouseEventArgs>(_InvokeDoMouseDoubleClick), DispatcherPriority.Input, args);
                }
            }
        }

        /// <summary>
        /// The wheel goes through the binding manager; the pointer position is not passed on.
        /// </summary>
        private void _InvokeWheel(int delta)
        {
            globeControl.Host.BindingsManager.Mouse.Wheel(delta);            
        }

        /// <summary>
        /// Handles mouse wheel scrolling in the control.
        /// </summary>
        /// <param name="p">The position of the mouse</param>
        /// <param name="delta">The amount the mouse wheel has moved</param>
        protected virtual void DoControlInputWheelZoom(Point p, int delta)
        {
            if (globeControl != null && threadDispatcher != null)
            {                
                threadDispatcher.BeginInvoke(new Action<int>(_InvokeWheel), DispatcherPriority.Input, delta);
            }
        }

        /// <summary>
        /// Raises the 
        /// <see cref="E:System.Windows.FrameworkElement.PreviewMouseDown"/> event.
        /// </summary>
        /// <param name="e">An 
        /// <see cref="T:System.Windows.Input.MouseButtonEventArgs"/> that contains the event data.
        /// </param>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // EnableInput reads the engine flag from the UI thread; when it is false the event is
            // neither forwarded nor passed to the base class.
            if (!EnableInput)
                return;
            if (globeControl != null && _IsInitialized && globeControl.Host != null && globeControl.Host.CameraControllers != null && globeControl.Host.CameraControllers.Current != null)
            {
                // Any press while the world camera from ShowGlobe is active switches back to the
                // default camera, so the user can take over.
                if (globeControl.Host.CameraControllers.Current == worldCamera)
                {
                    globeControl.Host.CameraControllers.Current = globeControl.Host.CameraControllers.Default;
                }
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    DoControlInputDown(e.GetPosition(this));
                    e.Handled = true;
                }
                else
                {
                    base.OnPreviewMouseDown(e);
                }
            }
            else
            {
                base.OnPreviewMouseDown(e);
            }
        }

        /// <summary>
        /// Raises the 
        /// <see cref="E:System.Windows.FrameworkElement.PreviewMouseUp"/> event.
        /// </summary>
        /// <param name="e">An 
        /// <see cref="T:System.Windows.Input.MouseButtonEventArgs"/> that contains the event data.
        /// </param>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            if (!EnableInput)
                return;
            // LeftButton reports the state after the release, so any button release while the left
            // button is up is forwarded as a left up plus click.
            if (globeControl != null && _IsInitialized)
            {
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    DoControlInputUp(e.GetPosition(this));
                    e.Handled = true;
                }
                else
                {
                    base.OnPreviewMouseUp(e);
                }
            }
            else
            {
                base.OnPreviewMouseUp(e);
            }
        }

        /// <summary>
        /// Raises the 
        /// <see cref="E:System.Windows.FrameworkElement.PreviewMouseMove"/> event.
        /// </summary>
        /// <param name="e">An 
        /// <see cref="T:System.Windows.Input.MouseEventArgs"/> that contains the event data.
        /// </param>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (!EnableInput)
                return;
            // Moves with the left button up are hovers, which drive the globe's mouse-over
            // handling; with it down they are drags.
            bool isHover = (e.LeftButton == MouseButtonState.Released);

            if (globeControl != null && _IsInitialized)
            {
                DoControlInputMove(e.GetPosition(this), isHover);
                e.Handled = true;
            }
            else
            {
                base.OnPreviewMouseMove(e);
            }
        }

        /// <summary>
        /// Invoked when an unhandled 
        /// <see cref="E:System.Windows.Input.Mouse.MouseDoubleClick"/> attached event reaches an element in its route that is derived from this class.
        /// </summary>
        /// <param name="e">The event data for the <see cref="MouseDoubleClick"/> event.</param>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            if (!EnableInput)
                return;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (globeControl != null && _IsInitialized)
                {
                    DoControlInputDoubleClick(e.GetPosition(this));
                    e.Handled = true;
                }
                else
                {
                    base.OnMouseDoubleClick(e);
                }
            }
            else
            {
                base.OnMouseDoubleClick(e);
            }
        }

        /// <summary>
        /// Invoked when an unhandled 
        /// <see cref="E:System.Windows.Input.Mouse.MouseWheel"/> attached event reaches an element in its route that is derived from this class. 
        /// Implement this method to add class handling for this event. 
        /// </summary>
        /// <param name="e">The <see cref="MouseWheelEventArgs"/> that contains the event data.</param>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (!EnableInput)
                return;
            if (globeControl != null && _IsInitialized)
            {
                DoControlInputWheelZoom(e.GetPosition(this), e.Delta);
                e.Handled = true;
            }
            else
            {
                base.OnMouseWheel(e);
            }
        }
        #endregion

        #region Geometry

        #region VELatLong
        /// <summary>
        /// Gets the geographical position of the map.
        /// </summary>
        /// <value>The VE latitude, longitude.</value>
        public WMGeo.Point3D VELatLong
        {
            get
            {
                // Built from the LatLong and Altitude dependency properties, with X as the first
                // and Y as the second coordinate.
                return new Point3D(this.LatLong.X, this.LatLong.Y, this.Altitude);
            }
        }
        #endregion

        #region LatLong
        /// <summary>
        /// Gets or sets a value determining the position of the map relative to the observer in latitude and longitude.
        /// </summary>
        /// <value>The map position in lat/lon.</value>
        public Point LatLong
        {
            get { return (Point)GetValue(LatLongProperty); }
            set { SetValue(LatLongProperty, value); }
        }

        /// <summary>
        /// Defaults to (0, 0).
        /// </summary>
        public static readonly DependencyProperty LatLongProperty =
             DependencyProperty.Register("LatLong", typeof(Point), typeof(VEMap2),
             new UIPropertyMetadata(new Point(0, 0), OnMapPositionPropertyChanged));
        #endregion

        #region Altitude
        /// <summary>
        /// Gets or sets a value determining the position of the map relative to the observer in altitude.
        /// </summary>
        /// <value>The map alttitude.</value>
        public double Altitude
        {
            get { return (double)GetValue(AltitudeProperty); }
            set { SetValue(AltitudeProperty, value); }
        }

        /// <summary>
        /// Defaults to 10,000,000.
        /// </summary>
        public static readonly DependencyProperty AltitudeProperty =
             DependencyProperty.Register("Altitude", typeof(double), typeof(VEMap2),
             new UIPropertyMetadata(10000000d, OnMapPositionPropertyChanged));
        #endregion

        #region Roll
        /// <summary>
        /// Gets or sets the roll angle of the camera.
        /// </summary>
        /// <value>The roll angle of the camera</value>
        public double Roll
        {
            get { return (double)GetValue(RollProperty); }
            set { SetValue(RollProperty, value); }
        }

        public static readonly DependencyProperty RollProperty =
             DependencyProperty.Register("Roll", typeof(double), typeof(VEMap2),
             new UIPropertyMetadata(0.0, OnMapPositionPropertyChanged));
        #endregion

        #region Pitch
        /// <summary>
        /// Gets or sets the pitch angle of the camera.
        /// </summary>
        /// <value>The pitch angle of the camera</value>
        public double Pitch
        {
            get { return (double)GetValue(PitchProperty); }
            set { SetValue(PitchProperty, value); }
        }

        /// <summary>
        /// Defaults to -90.
        /// </summary>
        public static readonly DependencyProperty PitchProperty =
             DependencyProperty.Register("Pitch", typeof(double), typeof(VEMap2),
             new UIPropertyMetadata(-90.0, OnMapPositionPropertyChanged));
        #endregion

        #region Yaw
        /// <summary>
        /// Gets or sets the yaw angle of the camera.
        /// </summary>
        /// <value>The yaw angle of the camera</value>
        public double Yaw
        {
            get { return (double)GetValue(YawProperty); }
            set { SetValue(YawProperty, value); }
        }

        public static readonly DependencyProperty YawProperty =
            DependencyProperty.Register("Yaw", typeof(double), typeof(VEMap2),
            new UIPropertyMetadata(0.0, OnMapPositionPropertyChanged));
        #endregion

        #region OnMapPositionPropertyChanged
        static void OnMapPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VEMap2 obj = d as VEMap2;
            if (obj == null)
                return;
        }
        #endregion
        #endregion

        public double GlobeWidth
        {
            get
            {
                // Before the template is applied, fixed sizes of 1024 by 768 are reported;
                // afterwards, the globe's current pixel size, which the quality cap may make
                // smaller than the control.
                if (isTemplateLoaded)
                    return globeControl.Width;
                return 1024;
            }
        }

        public double GlobeHeight
        {
            get
            {
                if (isTemplateLoaded)
                    return globeControl.Height;
                return 768.0;
            }
        }

		#region MapStyle
        /// <summary>
        /// The setter stores the style, queues the texture swap if loading is done, and raises
        /// PropertyChanged on the caller's thread.
        /// </summary>
        public MapStyleEnum MapStyle
        {
            get
            {
                return this.currentMapStyle;
            }
            set
            {
                this.currentMapStyle = value;
                UpdateMapStyle(value);
                NotifyPropertyChanged("MapStyle");
            }
        }
        #endregion

        #region Property Handling

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Releases all resources used by this <see cref="VEMap2"/>.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Runs on the render thread: shuts the engine's render thread down, tracing any error, and
        /// disposes the globe in either case.
        /// </summary>
        void _ShutDown()
        {
            try
            {
                globeControl.Host.RenderEngine.ManuallyUninitializeRender();
                globeControl.Host.RenderEngine.ShutDownRenderThread();
            }
            catch (Exception e)
            {
                Trace.WriteLine("VEMap2::Dispose: " + e.Message);
            }
            globeControl.Dispose();
        }

        /// <summary>
        /// Releases the unmanaged resources used by this <see cref="VEMap2"/> and 
        /// optionally disposes of the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only 
        /// unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Stops presenting and shuts the globe down, both synchronously on the render thread,
            // then ends that thread's dispatcher loop, which lets executer return. Later calls do
            // nothing.
            if (disposed)
                return;
            if (disposing)
            {
                if (threadDispatcher != null)
                    threadDispatcher.Invoke(new Action(StopVERendering), DispatcherPriority.Normal);
                if (globeControl != null && threadDispatcher != null)
                {
                    threadDispatcher.Invoke(new Action(_ShutDown), DispatcherPriority.Normal);
                    // Ends Dispatcher.Run in executer, so the STA thread is released.
                    threadDispatcher.InvokeShutdown();
                    globeControl = null;
                }
                if (_staScheduler != null)
                    _staScheduler.Dispose();
            }
            disposed = true;
        }

        #endregion

        #region Pin render

        /// <summary>
        /// Loading a line clears lineChanged. The line's point markers are hidden when it has
        /// points, and each evaluation range colors the segment from StartIndex to EndIndex.
        /// </summary>
        private void _loadLine(int index, Vector3D[] points, bool[] renderPoints, double[] distances, string name, List<EvaluationRange> ranges)
        {
            lineChanged = false;
            linePlugin.loadLine(index, points, renderPoints, distances, name);
            if (linePlugin.Actors[index].Points.Count > 0)
                linePlugin.Actors[index].ShowLinePoints = false;
            foreach (EvaluationRange er in ranges)
            {
                linePlugin.Actors[index].AddEvaluationSegment(er.Color, er.StartIndex, er.EndIndex);
            }
        }

        

        /// <summary>
        /// Arguments are passed by reference to the queued call, so arrays and the range list must
        /// not be changed before it runs.
        /// </summary>
        public void LoadLine(int index, Vector3D[] points, bool[] renderPoints, double[] distances, string name, List<EvaluationRange> ranges)
        {
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action<int, Vector3D[], bool[], double[], string, List<EvaluationRange>>(_loadLine), DispatcherPriority.Normal, index, points, renderPoints, distances, name, ranges);
        }

        private void _loadSecondaryLine(Vector3D[] points)
        {
            if (linePlugin != null)
                linePlugin.loadSecondaryLine(points);
        }

        public void LoadSecondaryLine(Vector3D[] points)
        {
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action<Vector3D[]>(_loadSecondaryLine), DispatcherPriority.Normal, points);
        }

        private void _ClearSecondaryLines()
        {
            if (linePlugin != null)
                linePlugin.ClearSecondary();
        }

        public void ClearSecondary()
        {
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action(_ClearSecondaryLines), DispatcherPriority.Normal);
        }

        private void _showPositionMarker(LatLon pos)
        {
            if (positionMarker != null)
            {
                positionMarker.Enabled = true;
                positionMarker.Position = pos;
            }
        }

        public void ShowPositionMarker(LatLon pos)
        {
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action<LatLon>(_showPositionMarker), DispatcherPriority.Normal, pos);
        }

        private void _hidePositionMarker()
        {
            if (positionMarker != null)
            {
                positionMarker.Enabled = false;
            }
        }

        public void HidePositionMarker()
        {
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action(_hidePositionMarker), DispatcherPriority.Normal);
        }
        #endregion

        #region Driver

        /// <summary>
        /// Ignores unknown ids; a null bitmap sets a null texture. Errors are traced, not thrown.
        /// </summary>
        private void _SetDriverImage(long id, Bitmap marker3D)
        {
            try
            {
                if (drivers.ContainsKey(id))
                {
                    Texture texture3D = null;
                    if (marker3D != null)
                    {
                        texture3D = Texture.FromBitmap(marker3D, false, TextureCreationOptions.OneTimeUse);
                    }
                    drivers[id].MainActor.setTexture(texture3D);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("VEMap2::_SetDriverImage: " + e.Message);
            }
        }

        /// <summary>
        /// nur vor dem Rennen benutzen
        /// </summary>
        /// <param name="id"></param>
        /// <param name="marker3D"></param>
        public void SetDriverImage(long id, Bitmap marker3D)
        {
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action<long, Bitmap>(_SetDriverImage), DispatcherPriority.Send, id, marker3D);
        }

        /// <summary>
        /// Builds and adds the new actor first, then removes and disposes any actor already stored
        /// under the id, so repeated calls replace a driver. A null marker3D makes marker3D.Width
        /// throw; the catch traces it and no driver is added.
        /// </summary>
        private void _SetDriver(long id, LatLonAlt pos, Bitmap marker3D, Bitmap marker2D, Bitmap text)
        {
            try
            {
                Texture texture3D = null;
                if (marker3D != null)
                {
                    texture3D = Texture.FromBitmap(marker3D, false, TextureCreationOptions.OneTimeUse);
                }

                Texture textureLabel = null;
                if (text != null)
                {
                    textureLabel = Texture.FromBitmap(text, false, TextureCreationOptions.OneTimeUse);
                }

                DriverActor driverActor = new DriverActor(globeControl.Host, texture3D, null, marker3D.Width, pos, textureLabel, null);
                globeControl.Host.Actors.Add(driverActor);

                if (drivers.ContainsKey(id))
                {
                    Driver driver2 = drivers[id];

                    driver2.MainActor.remove();
                    globeControl.Host.Actors.Remove(driver2.MainActor);
                    driver2.MainActor.Dispose();
                }

                Driver driver = new Driver(driverActor);
                drivers[id] = driver;
                // The count is resynchronized with the dictionary, overwriting the early increment
                // made in SetDriver.
                this.DriverCount = drivers.Count;
            }
            catch (Exception e)
            {
                Trace.WriteLine("VEMap2::SetDriver: " + e.Message);
            }
        }

        /// <summary>
        /// nur vor dem Rennen benutzen
        /// </summary>
        /// <param name="id"></param>
        /// <param name="pos"></param>
        /// <param name="marker3D"></param>
        /// <param name="marker2D"></param>
        public void SetDriver(long id, LatLonAlt pos, Bitmap marker3D, Bitmap marker2D, Bitmap text)
        {
            // Incremented on the caller's thread so GetDriverCount counts a new driver before the
            // queued call runs; it runs at Send priority, ahead of Normal work already queued.
            if (!drivers.ContainsKey(id))
                this.DriverCount++;
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action<long, LatLonAlt, Bitmap, Bitmap, Bitmap>(_SetDriver), DispatcherPriority.Send, id, pos, marker3D, marker2D, text);
        }

        /// <summary>
        /// Removes and disposes every driver actor; the driver label layer is removed only once
        /// loading is done.
        /// </summary>
        private void _ClearDrivers()
        {
            foreach (KeyValuePair<Int64, Driver> pair in drivers)
            {
                pair.Value.MainActor.remove();
                globeControl.Host.Actors.Remove(pair.Value.MainActor);
                pair.Value.MainActor.Dispose();
            }
            drivers.Clear();
            this.DriverCount = 0;
            if (doneLoading)
                globeControl.Host.Geometry.RemoveLayer("DriverLabelLayer");
        }

        public void ClearDrivers()
        {
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action(_ClearDrivers), DispatcherPriority.Send);
        }

        public int GetDriverCount()
        {
            return this.DriverCount;
        }

        /// <summary>
        /// Unknown ids are skipped. The position is built with Y as latitude and X as longitude,
        /// and the line height comes from the line plug-in at the driver's line index and distance,
        /// or 0 before it loads.
        /// </summary>
        private void _SetDriverPositions(List<DriverPosition> positions)
        {
            foreach (DriverPosition pos in positions)
            {
                if (drivers.ContainsKey(pos.ID))
                {
                    double height = _LinePluginGetHeightAt2(pos.LineIndex, pos.Distance);
                    drivers[pos.ID].setPosition(LatLon.CreateUsingDegrees(pos.Position.Y, pos.Position.X), pos.Height, height);
                }
            }
        }

        DispatcherOperation SetDriverPositionsOp = null;
        /// <summary>
        /// A still-pending earlier update is aborted, so when calls outpace the render thread only
        /// the newest positions are applied.
        /// </summary>
        public void SetDriverPositions(List<DriverPosition> positions)
        {
            if (SetDriverPositionsOp != null && SetDriverPositionsOp.Status == DispatcherOperationStatus.Pending)
                SetDriverPositionsOp.Abort();
            if (threadDispatcher != null)
            {
                SetDriverPositionsOp = threadDispatcher.BeginInvoke(new Action<List<DriverPosition>>(_SetDriverPositions), DispatcherPriority.Normal, positions);
            }
        }

        /// <summary>
        /// Position holds longitude in X and latitude in Y; Distance is measured along the line
        /// chosen by LineIndex.
        /// </summary>
        public struct DriverPosition
        {
            public Int64 ID
            {
                get;
                set;
            }

            public Point2D Position
            {
                get;
                set;
            }

            public double Height
            {
                get;
                set;
            }

            public double Distance
            {
                get;
                set;
            }

            public Int32 LineIndex
            {
                get;
                set;
            }
        }

        private DriveCamera CameraController
        {
            get { return driveCamera; }
        }

        private Dictionary<Int64, Driver> Drivers
        {
            get { return drivers; }
        }

        #endregion

        /// <summary>
        /// Event that is fired once the map has finished loading and the map
        /// variables have been initialized.
        /// </summary>
        public event EventHandler OnDoneLoading
        {
            add
            {
                doneLoadingEvent += value;
            }
            remove
            {
                doneLoadingEvent -= value;
            }
        }

        public bool DoneLoading
        {
            get
            {
                return doneLoading;
            }
        }

        public string Token
        {
            get
            {
                return token;
            }
            set
            {
                token = value;
            }
        }

        #region Events

        private EventHandler doneLoadingEvent;

        #endregion

        #region additional Events and Properties

        private LineEditModeEnum lineEditMode;

        public LineEditModeEnum LineEditMode
        {
            get
            {
                return lineEditMode;
            }
            set
            {
                lineEditMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the max segment visibility.
        /// </summary>
        /// <value>The max segment visibility.</value>
        public double MaxSegmentVisibility
        {
            get
            {
                if (linePlugin != null)
                    return linePlugin.MaxSegmentVisibility;
                return -1;
            }
            set
            {
                if (linePlugin != null)
                {
                    linePlugin.MaxSegmentVisibility = value;
                }
                this.linePlugin_MaxSegmentVisibility = value;
            }
        }

        #endregion

        #region Public Functions

        private PlugInLoader loader;

        private bool doneLoading;
        private bool lineChanged;

        /// <summary>
        /// Reading returns the flag and clears it, so of two readers only the first sees true.
        /// OnLinePluginUpdate sets it and _loadLine clears it.
        /// </summary>
        public bool LineHasChanged
        {
            get
            {
                bool hasChanged = lineChanged;
                lineChanged = false;
                return hasChanged;
            }
        }

        /// <summary>
        /// Clears the line plugin.
        /// </summary>
        private void _ClearLinePlugin()
        {
            if (linePlugin != null)
                linePlugin.Clear();
        }

        public void ClearLinePlugin()
        {
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action(_ClearLinePlugin), DispatcherPriority.Send);
        }

        /// <summary>
        /// Returns 0 while the line plug-in is absent.
        /// </summary>
        private double _LinePluginGetHeightAt2(int index, double dist)
        {
            if (linePlugin == null)
                return 0.0;
            return this.linePlugin.getHeightAt2(index, dist);
        }

        private double _LinePluginGetHeightAt(double dist)
        {
            if (linePlugin == null)
                return 0.0;
            return this.linePlugin.getHeightAt(dist);
        }

        /// <summary>
        /// Progress entries beyond the number of line actors are ignored.
        /// </summary>
        private void _SetLineActorProgress(List<double> progress)
        {
            if (linePlugin != null)
            {
                for (int i = 0; i < progress.Count; i++)
                {
                    if (i < linePlugin.Actors.Count)
                        linePlugin.Actors[i].ProgressValue = progress[i];
                }
            }
        }

        private DispatcherOperation SetLineActorProgressOperation = null;
        public void SetLineActorProgress(List<double> progress)
        {
            if (SetLineActorProgressOperation != null && SetLineActorProgressOperation.Status == DispatcherOperationStatus.Pending)
                SetLineActorProgressOperation.Abort();
            if (threadDispatcher != null)
                SetLineActorProgressOperation = threadDispatcher.BeginInvoke(new Action<List<double>>(_SetLineActorProgress), DispatcherPriority.Normal, progress);
        }

        
        /// <summary>
        /// Index of the flight step being played; reset by BeginFlightPath and at the end of a
        /// flight.
        /// </summary>
        int currentStep = 0;
        DispatcherOperation SetCamPositionOperation = null;
        /// <summary>
        /// Aborts a still-pending earlier call, so only the newest camera position is applied, at
        /// Send priority.
        /// </summary>
        public void SetCamPosition(int lineIndex, Point2D lookat, double height, double dist, double angle, double pitch, bool isEgo, int index, Point3D drivingDirectionPoint1, Point3D drivingDirectionPoint2)
        {
            if (SetCamPositionOperation != null && SetCamPositionOperation.Status == DispatcherOperationStatus.Pending)
                SetCamPositionOperation.Abort();
            if (threadDispatcher != null)
                SetCamPositionOperation = threadDispatcher.BeginInvoke(new Action<int, Point2D, double, double, double, double, bool, int, Point3D, Point3D>(_setCamPosition), DispatcherPriority.Send, lineIndex, lookat, height, dist, angle, pitch, isEgo, index, drivingDirectionPoint1, drivingDirectionPoint2);
        }

        /// <summary>
        /// Aims the drive camera at a ground point and sets its driving direction from the line
        /// ahead, as a sum of unit vectors from the point to successive line points, cut off after
        /// 150 (ego) or 300 of path length. A point within 10 of line point index starts the sum at
        /// index+1; if no term was taken, the last segment's direction is used. Errors are
        /// swallowed.
        /// </summary>
        private void _setCamPosition(int lineIndex, Point2D lookat, double height, double dist, double angle, double pitch, bool isEgo, int index, Point3D drivingDirectionPoint1, Point3D drivingDirectionPoint2)
        {
            try
            {
                if (linePlugin == null)
                    return;

                LatLonAlt pos = LatLonAlt.CreateUsingDegrees(lookat.Y, lookat.X, 0);

                double elevation = _GetSurfaceElevation(pos.LatLon);
                pos.Altitude = elevation;

                Vector3D directionVector = new Vector3D();
                Vector3D d = pos.GetVector();
                bool firstRecursion = true;
                                
                // Example without drive mode: the point is 50 from line point index and segments
                // are 100 long. Index adds its direction (50), index+1 brings it to 150, index+2
                // to 250, and index+3 would reach 350 > 300, so a point 50 along that segment is
                // added and the loop stops: four unit vectors in total.
                if (linePlugin.Actors.Count > lineIndex && index < linePlugin.Actors[lineIndex].Points.Count)
                {
                    double maxCumDist = (isEgo ? 150.0 : 300.0);
                    Vector3D startPos = linePlugin.Actors[lineIndex].Points[index].Position.GetVector();

                    double cumDist = Vector3D.Distance(d, startPos);
                    bool driveCamMode = false;

                    if (cumDist < 10)
                        driveCamMode = true;

                    for (int i = index; i < linePlugin.Actors[lineIndex].Points.Count; i++)
                    {
                        Vector3D pos2 = linePlugin.Actors[lineIndex].Points[i].Position.GetVector();

                        if (i > index)
                        {

                            Vector3D lastPos = linePlugin.Actors[lineIndex].Points[i - 1].Position.GetVector();
                            double newDist = Vector3D.Distance(lastPos, pos2);
                            if (newDist + cumDist > maxCumDist)
                            {
                                Vector3D dir2 = pos2 - lastPos;
                                dir2.Normalize();
                                Vector3D newDirection = lastPos + dir2 * (maxCumDist - cumDist);

                                Vector3D lastDirection = newDirection - d;
                                lastDirection.Normalize();
                                // The first term replaces the zero vector instead of being added
                                // to it: in drive mode at index+1, otherwise at index itself.
                                if ((i == index + 1) & driveCamMode)
                                {
                                    directionVector = lastDirection;
                                    firstRecursion = false;
                                }
                                else
                                    directionVector += lastDirection;
                                break;
                            }
                            else
                                cumDist += newDist;
                        }
                        Vector3D dir3 = pos2 - d;
                        dir3.Normalize();
                        if ((i == index) && !driveCamMode)
                        {
                            directionVector = dir3;
                            firstRecursion = false;
                        }
                        else if ((i == (index + 1)) & driveCamMode)
                        {
                            directionVector = dir3;
                            firstRecursion = false;
                        }
                        else
                        {
                            directionVector += dir3;
                        }
                    }
                    // No term replaced the start value, so the direction of the line's last
                    // segment is used; this needs at least two points.
                    if (firstRecursion)
                    {
                        Vector3D vec1 = linePlugin.Actors[lineIndex].Points[linePlugin.Actors[lineIndex].Points.Count - 1].Position.GetVector();
                        Vector3D vec2 = linePlugin.Actors[lineIndex].Points[linePlugin.Actors[lineIndex].Points.Count - 2].Position.GetVector();
                        Vector3D dir2 = vec1 - vec2;
                        dir2.Normalize();
                        directionVector = dir2;
                    }
                    CameraController.DrivingDirection = directionVector;                    
                }
                // Setting CameraMode queues _SetCameraMode; from here on the render thread it runs
                // after this method finishes.
                if (isEgo)
                    this.CameraMode = CameraModeEnum.cmRaceEgo;
                else
                    this.CameraMode = CameraModeEnum.cmRaceHeli;

                CameraController.OverviewMode = false;
                CameraController.Angle = angle;
                CameraController.Height = height;
                CameraController.Distance = dist;
                CameraController.Pitch = pitch;
                CameraController.EgoMode = isEgo;
                CameraController.LookAtPosition = pos;
                // Makes the drive camera current only when it is not already active, then moves it
                // over 0.3 as the time argument.
                if (!CameraController.Active)
                    globeControl.Host.CameraControllers.Current = CameraController;
                CameraController.MoveTo(new GeodeticViewpoint(), CameraController, 0.3);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses the engine's own surface elevation, whereas GetHeightValue asks ElevationData level
        /// by level.
        /// </summary>
        private double _GetSurfaceElevation(Microsoft.MapPoint.Rendering3D.LatLon pos)
        {
            return globeControl.Host.WorldEngine.GetSurfaceElevation(pos);
        }

        /// <summary>
        /// Switches to the world camera and moves it toward the default camera's view with 84000 as
        /// the time argument; the next mouse press in OnPreviewMouseDown leaves it.
        /// </summary>
        private void _showGlobe()
        {
            globeControl.Host.CameraControllers.Current = worldCamera;
            worldCamera.MoveTo(new GeodeticViewpoint(), globeControl.Host.CameraControllers.Default, 84000);
        }

        public void ShowGlobe()
        {
            if (!doneLoading)
                return;
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action(_showGlobe), DispatcherPriority.Normal);
        }

        /// <summary>
        /// Rebuilds the whole route point layer: the old one is removed, and an empty list leaves
        /// none. Each point becomes a pushpin whose id is data.ID and whose tag is the data, used
        /// by ObjectEvent; a failing point is traced and the rest are still added.
        /// </summary>
        private void _showRoutePoints(List<RoutePointData> points)
        {
            globeControl.Host.Geometry.RemoveLayer("RoutePointLayer");
            if (points.Count > 0)
            {
                globeControl.Host.Geometry.AddLayer("RoutePointLayer");
                
                foreach(RoutePointData data in points)
                {
                    try
                    {
                        PushpinInfo info = PushpinInfo.Default;
                        info.AltitudeMode = AltitudeMode.GroundAbsolute;
                        info.HighlightImage = new SingleBitmapProvider(routePointHoverImage);
                        info.HitDetect = HitDetectMode.ShapeStrict;
                        info.Image = new SingleBitmapProvider(routePointImage);
                        info.MaintainScreenSize = true;

                        PushpinGeometry pg = new PushpinGeometry("RoutePointLayer", data.ID.ToString(), data, data.Position, info);
                        globeControl.Host.Geometry.AddGeometry(pg);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(e.Message);
                    }
                }                
            }
        }

        public void ShowRoutePoints(List<RoutePointData> points)
        {
            if (!doneLoading)
                return;
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action<List<RoutePointData>>(_showRoutePoints), DispatcherPriority.Normal, points);
        }

        private void _clearRoutePoints()
        {
            globeControl.Host.Geometry.RemoveLayer("RoutePointLayer");
        }

        public void ClearRoutePoints()
        {
            if (!doneLoading)
                return;
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action(_clearRoutePoints), DispatcherPriority.Send);
        }

        /// <summary>
        /// Rebuilds the course marker layer like _showRoutePoints, but duplicate CourseIDs get a
        /// numeric suffix until the id is free. Example: markers with CourseIDs 71, 7 and 7 become
        /// "71", "7" and then "72", because "71" is already taken.
        /// </summary>
        private void _showCourseMarker(List<CourseMarkerData> markers)
        {
            globeControl.Host.Geometry.RemoveLayer("CourseInfoLayer");
            if (markers.Count > 0)
            {                
                List<String> ids = new List<string>();
                globeControl.Host.Geometry.AddLayer("CourseInfoLayer");
                for (int i = 0; i < markers.Count; i++)
                {
                    try
                    {
                        PushpinInfo info = PushpinInfo.Default;
                        info.AltitudeMode = AltitudeMode.GroundAbsolute;
                        info.HighlightImage = new SingleBitmapProvider(courseMarkerHoverImage);
                        info.HitDetect = HitDetectMode.ShapeStrict;
                        info.Image = new SingleBitmapProvider(courseMarkerImage);
                        info.MaintainScreenSize = true;

                        CourseMarkerData data = markers[i];
                        String id = data.CourseID.ToString();
                        int cnt = 1;
                        while (ids.Contains(id))
                        {
                            id = data.CourseID.ToString() + (cnt++).ToString();
                        }
                        ids.Add(id);
                        PushpinGeometry pg = new PushpinGeometry("CourseInfoLayer", id, data, data.Position, info);
                        globeControl.Host.Geometry.AddGeometry(pg);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(e.Message);
                    }
                }                
            }
        }

        public void ShowCourseMarker(List<CourseMarkerData> markers)
        {
            if (!doneLoading)
                return;
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action<List<CourseMarkerData>>(_showCourseMarker), DispatcherPriority.Normal, markers);
        }

        private void _clearCourseMarker()
        {
            globeControl.Host.Geometry.RemoveLayer("CourseInfoLayer");
        }

        public void ClearCourseMarker()
        {
            if (!doneLoading)
                return;
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action(_clearCourseMarker), DispatcherPriority.Send);
        }
        #endregion

        /// <summary>
        /// Start flight path begins Camera movement path.
        /// </summary>
        public void BeginFlightPath()
        {
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action(_BeginFlightPath), DispatcherPriority.Normal);            
        }

        private void _BeginFlightPath()
        {
            if (globeControl.Host.CameraControllers.Current == worldCamera)
            {
                globeControl.Host.CameraControllers.Current = globeControl.Host.CameraControllers.Default;
            }
            FlyCameras.Clear();
            currentStep = 0;
        }

        /// <summary>
        /// Raised on the render thread with a caption: the 1-based line number and name for a track
        /// flight, otherwise an empty string.
        /// </summary>
        public event CameraFlightEvent CameraFlightMessage;

        /// <summary>
        /// Switches to the default camera to read the current view as the start point, then plays
        /// step index with the path camera. Type 1 flies a trajectory over a box, type 4 flies to
        /// the line's first point, type 2 flies along the line, and type 3 returns to a high
        /// overview. A missing snapshot leaves the default camera active and ends the flight
        /// without firing OnCameraFlightEnd.
        /// </summary>
        private void activateCameraStep(int index)
        {            
            currentStep = index;
            globeControl.Host.CameraControllers.Current = globeControl.Host.CameraControllers.Default;
            Microsoft.MapPoint.Rendering3D.Cameras.GeodeticCameraSnapshot snapshot = globeControl.Host.Navigation.CameraSnapshot;
            if (snapshot == null)
                return;
            GeodeticViewpoint before = new GeodeticViewpoint();
            before.Position.Location = snapshot.Position.Location;
            before.LocalOrientation.RollPitchYaw = snapshot.LocalOrientation.RollPitchYaw;

            globeControl.Host.CameraControllers.Current = pathCamera;
            CameraStep cs = FlyCameras[index];
            switch (cs.Type)
            {
                case 1:
                    if (CameraFlightMessage != null)
                        CameraFlightMessage("");
                    pathCamera.calculateTrajectory(cs.Trajectory_Box, before, cs.Trajectory_Baseheight);
                    pathCamera.MoveTo(new GeodeticViewpoint(), globeControl.Host.CameraControllers.Default, TrajectoryFlightTime);
                    break;

                case 2:                
                    if (CameraFlightMessage != null)
                        CameraFlightMessage(((int)(cs.TrackFlight_LineIndex + 1)).ToString() + ": " + linePlugin.Actors[cs.TrackFlight_LineIndex].Name);
                    pathCamera.Path.Clear();
                    pathCamera.Path.AddPoint(before);
                    LineActorPoint lap = linePlugin.Actors[cs.TrackFlight_LineIndex].Points[0];
                    GeodeticViewpoint point = getPathPointForTrackFlight(cs.TrackFlight_LineIndex, new WMGeo.Point2D(lap.Position.LongitudeDegrees, lap.Position.LatitudeDegrees), cs.TrackFlight_Height, cs.TrackFlight_Dist, cs.TrackFlight_Angle, 0, false, 0, 0.0);
                    pathCamera.Path.AddPoint(point);
                    // Adds a path point at the first line point whose distance from start passes
                    // each 3000 step. Several steps crossed by one long segment still add only one
                    // point, since dist2 grows by 3000 per added point.
                    double dist2 = 3000;
                    for (int i = 1; i < linePlugin.Actors[cs.TrackFlight_LineIndex].Points.Count; i++)
                    {
                        if (linePlugin.Actors[cs.TrackFlight_LineIndex].Points[i].DistanceFromStart > dist2)
                        {
                            lap = linePlugin.Actors[cs.TrackFlight_LineIndex].Points[i];
                            point = getPathPointForTrackFlight(cs.TrackFlight_LineIndex, new WMGeo.Point2D(lap.Position.LongitudeDegrees, lap.Position.LatitudeDegrees), cs.TrackFlight_Height, cs.TrackFlight_Dist, cs.TrackFlight_Angle, 0, false, i, lap.DistanceFromStart);
                            pathCamera.Path.AddPoint(point);
                            dist2 += 3000;
                        }
                    }
                    lap = linePlugin.Actors[cs.TrackFlight_LineIndex].Points[linePlugin.Actors[cs.TrackFlight_LineIndex].Points.Count - 2];
                    point = getPathPointForTrackFlight(cs.TrackFlight_LineIndex, new WMGeo.Point2D(lap.Position.LongitudeDegrees, lap.Position.LatitudeDegrees), cs.TrackFlight_Height, cs.TrackFlight_Dist, cs.TrackFlight_Angle, 0, false, linePlugin.Actors[cs.TrackFlight_LineIndex].Points.Count - 2, lap.DistanceFromStart);
                    pathCamera.Path.AddPoint(point);
                    // Duration is the distance of the second-to-last point divided by the speed in
                    // meters per second. Example: 12000 at 2 km/s gives 12000 / 2000 = 6.
                    double time = lap.DistanceFromStart / (1000.0*this.TrackFlightTimeKMperSeconds);
                    pathCamera.MoveTo(new GeodeticViewpoint(), globeControl.Host.CameraControllers.Default, time);
                    break;

                case 3:
                    if (CameraFlightMessage != null)
                        CameraFlightMessage("");
                    pathCamera.Path.Clear();
                    pathCamera.Path.AddPoint(before);
                    GeodeticViewpoint end = new GeodeticViewpoint();
                    LatLonAlt latLonAlt = LatLonAlt.CreateUsingDegrees(20, 0, 15000000);
                    end.Position.Location = latLonAlt;
                    // The view direction points from the overview position straight down to the
                    // ground point beneath it, with the Z axis as up.
                    Vector3D vector3D = LatLonAlt.CreateUsingDegrees(latLonAlt.LatitudeDegrees, latLonAlt.LongitudeDegrees, 0).GetVector() - latLonAlt.GetVector();
                    end.Orientation.LookAtLookUp = new LookAtLookUp(vector3D, new Vector3D(0.0, 0.0, 1.0));

                    pathCamera.Path.AddPoint(end);
                    // This pause blocks the render thread, so no ticks or presentations run during
                    // it.
                    Thread.Sleep(300);
                    pathCamera.MoveTo(new GeodeticViewpoint(), globeControl.Host.CameraControllers.Default, TrajectoryFlightTime);
                    break;

                case 4: //Set First Point of the Trackflight
                    pathCamera.Path.Clear();
                    pathCamera.Path.AddPoint(before);
                    lap = linePlugin.Actors[cs.TrackFlight_LineIndex].Points[0];
                    point = getPathPointForTrackFlight(cs.TrackFlight_LineIndex, new WMGeo.Point2D(lap.Position.LongitudeDegrees, lap.Position.LatitudeDegrees), cs.TrackFlight_Height, cs.TrackFlight_Dist, cs.TrackFlight_Angle, 0, false, 0, 0.0);
                    pathCamera.Path.AddPoint(point);
                    pathCamera.MoveTo(new GeodeticViewpoint(), globeControl.Host.CameraControllers.Default, TrajectoryFlightTime);
                    break;
            }
        }

        /// <summary>
        /// Duration of trajectory, line-start and overview steps; the constructor sets it to 4.
        /// </summary>
        public double TrajectoryFlightTime
        {
            get;
            set;
        }

        /// <summary>
        /// Speed of track flights in kilometers per second; the constructor sets it to 2.
        /// </summary>
        public double TrackFlightTimeKMperSeconds
        {
            get;
            set;
        }

        /// <summary>
        /// Each path camera arrival plays the next step. After the last one, it unhooks itself,
        /// clears the steps and raises OnCameraFlightEnd with null event arguments, on the render
        /// thread.
        /// </summary>
        private void c_Arrived(object sender)
        {
            currentStep++;
            if (currentStep < FlyCameras.Count)
            {
                activateCameraStep(currentStep);
            }
            else
            {
                pathCamera.Arrived -= new CameraArrivedEventHandler(this.c_Arrived);
                FlyCameras.Clear();
                currentStep = 0;
                if (this.OnCameraFlightEnd != null)
                    this.OnCameraFlightEnd(this, null);
            }
        }

        /// <summary>
        /// Type 1 uses the Trajectory fields, types 2 and 4 use the TrackFlight fields, and type 3
        /// uses none.
        /// </summary>
        private class CameraStep
        {
            public int Type
            {
                get;
                set;
            }

            public Box2 Trajectory_Box
            {
                get;
                set;
            }

            public double Trajectory_Baseheight
            {
                get;
                set;
            }

            public int TrackFlight_LineIndex
            {
                get;
                set;
            }

            public double TrackFlight_Height
            {
                get;
                set;
            }

            public double TrackFlight_Dist
            {
                get;
                set;
            }

            public double TrackFlight_Angle
            {
                get;
                set;
            }
        }

        public event EventHandler OnCameraFlightEnd;

        /*
         *Flugstrecke BoundingBox
         */
        public void AddTrajectory(Box2 box, double baseheight)
        {
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action<Box2, double>(this._AddTrajectory), DispatcherPriority.Normal, box, baseheight);            
        }
        
        //Perspektive (Trajectoy Path)
        private void _AddTrajectory(Box2 box, double baseheight)
        {
            CameraStep step = new CameraStep();
            step.Type = 1;
            step.Trajectory_Box = box;
            step.Trajectory_Baseheight = baseheight;
            FlyCameras.Add(step);
        }

        /* Track Flight vom Index zum Ende fliegen
         */
        public void AddTrackFlight(int lineIndex, double height, double dist, double angle)
        {
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action<int, double, double, double>(this._AddTrackFlight), DispatcherPriority.Normal, lineIndex, height, dist, angle);            
        }

        /// <summary>
        /// Adds two steps: type 4 flies to the line's first point, then type 2 flies along the line
        /// with the same height, distance and angle.
        /// </summary>
        private void _AddTrackFlight(int lineIndex, double height, double dist, double angle)
        {
            CameraStep step = new CameraStep();
            step.Type = 4;
            step.TrackFlight_LineIndex = lineIndex;
            step.TrackFlight_Height = height;
            step.TrackFlight_Dist = dist;
            step.TrackFlight_Angle = angle;
            FlyCameras.Add(step);

            step = new CameraStep();
            step.Type = 2;
            step.TrackFlight_LineIndex = lineIndex;
            step.TrackFlight_Height = height;
            step.TrackFlight_Dist = dist;
            step.TrackFlight_Angle = angle;
            FlyCameras.Add(step);
        }
        
        /*
         *Flugstrecke Ende 
         */
        public void EndFlightPath()
        {
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action(_EndFlightPath), DispatcherPriority.Normal);            
        }

        /// <summary>
        /// Appends the overview step, hooks arrivals and starts the first step; c_Arrived unhooks
        /// at the end, so each flight hooks once.
        /// </summary>
        private void _EndFlightPath()
        {
            CameraStep step = new CameraStep();
            step.Type = 3;
            FlyCameras.Add(step);
            
            pathCamera.Arrived += new CameraArrivedEventHandler(this.c_Arrived);
            activateCameraStep(0);
        }

        /// <summary>
        /// Tries ElevationData from level 14 down to 1 and takes the first value returned,
        /// converted to altitude above sea level; an exception counts as no value. Example: level
        /// 14 gives null, level 13 a value, so level 13 is used. If every level fails,
        /// NO_ELEVATION_VALUE is returned.
        /// </summary>
        public double GetHeightValue(Microsoft.MapPoint.Rendering3D.LatLon ll)
        {
            double height = WMGeo.WMGeo.NO_ELEVATION_VALUE;
            int level = 14;
            bool done = false;
            
            while (!done && level > 0)
            {
                double? result = null;

                try
                {
                    result = ElevationData.Instance.getHeightValue(ll, level);
                }
                catch (Exception)
                {
                }
                
                if (result != null)
                {
                    height = result.Value;
                    height = LatLonAlt.CreateUsingDegrees(ll.LatitudeDegrees, ll.LongitudeDegrees, height).AltitudeAboveSeaLevel;
                    done = true;
                }
                else
                {
                    level--;
                }
            }            
            return height;
        }

        /// <summary>
        /// Computes a camera viewpoint behind a line point using the look-ahead sum from
        /// _setCamPosition, but with a 1500 reach outside ego mode and heights from GetHeightValue,
        /// clamped to at least 0. Returns null if anything throws.
        /// </summary>
        private GeodeticViewpoint getPathPointForTrackFlight(int lineIndex, WMGeo.Point2D lookat, double height, double dist, double angle, double pitch, bool isEgo, int index, double driverDistance)
        {
            try
            {
                Vector3D directionVector = new Vector3D();
                LatLonAlt pos = LatLonAlt.CreateUsingDegrees(lookat.Y, lookat.X, 0);
                double elevation = GetHeightValue(pos.LatLon);
                pos.Altitude = (elevation > 0 ? elevation : 0);

                Vector3D normal = new Vector3D();
                Vector3D d = pos.GetVector();
                bool firstRecursion = true;
                
                if (linePlugin.Actors.Count > lineIndex && index < linePlugin.Actors[lineIndex].Points.Count)
                {
                    double maxCumDist = (isEgo ? 150.0 : 1500.0);
                    Vector3D startPos = linePlugin.Actors[lineIndex].Points[index].Position.GetVector();

                    double cumDist = Vector3D.Distance(d, startPos);
                    bool driveCamMode = false;

                    if (cumDist < 10)
                        driveCamMode = true;

                    for (int i = index; i < linePlugin.Actors[lineIndex].Points.Count; i++)
                    {
                        Vector3D pos2 = linePlugin.Actors[lineIndex].Points[i].Position.GetVector();

                        if (i > index)
                        {

                            Vector3D lastPos = linePlugin.Actors[lineIndex].Points[i - 1].Position.GetVector();
                            double newDist = Vector3D.Distance(lastPos, pos2);
                            if (newDist + cumDist > maxCumDist)
                            {
                                Vector3D dir2 = pos2 - lastPos;
                                dir2.Normalize();
                                Vector3D newDirection = lastPos + dir2 * (maxCumDist - cumDist);

                                Vector3D lastDirection = newDirection - d;
                                lastDirection.Normalize();
                                if ((i == index + 1) & driveCamMode)
                                {
                                    directionVector = lastDirection;
                                    firstRecursion = false;
                                }
                                else
                                    directionVector += lastDirection;
                                break;
                            }
                            else
                                cumDist += newDist;
                        }
                        Vector3D dir3 = pos2 - d;
                        dir3.Normalize();
                        if ((i == index) && !driveCamMode)
                        {
                            directionVector = dir3;
                            firstRecursion = false;
                        }
                        else if ((i == (index + 1)) & driveCamMode)
                        {
                            directionVector = dir3;
                            firstRecursion = false;
                        }
                        else
                        {
                            directionVector += dir3;
                        }
                    }
                    if (firstRecursion)
                    {
                        Vector3D vec1 = linePlugin.Actors[lineIndex].Points[linePlugin.Actors[lineIndex].Points.Count - 1].Position.GetVector();
                        Vector3D vec2 = linePlugin.Actors[lineIndex].Points[linePlugin.Actors[lineIndex].Points.Count - 2].Position.GetVector();
                        Vector3D dir2 = vec1 - vec2;
                        dir2.Normalize();
                        directionVector = dir2;
                    }
                    normal = directionVector;
                }
                // The look-at point is raised by a tenth of the distance. The camera goes dist
                // along the reversed direction, rotated by angle degrees about the part of the Z
                // axis perpendicular to it, and sits height above the look-at point. Example:
                // ground 300, dist 500, height 200 puts the look-at at 350 and the camera at 550,
                // or terrain plus 50 if that is higher.
                LatLonAlt lookAtPos = pos;
                lookAtPos.Altitude += dist / 10.0;
                Vector3D diff3 = -normal;
                diff3.Normalize();
                Vector3D axis = new Vector3D(0.0, 0.0, 1.0);
                Vector3D axis2 = diff3;

                Vector3D a3 = Vector3D.Cross(axis, axis2);


                Matrix4x4D rotation = Matrix4x4D.RotationAxis(Vector3D.Cross(axis2, a3), angle * Math.PI / 180.0);
                diff3 = rotation.Transform(diff3);
                Vector3D v3 = pos.GetVector() + diff3 * dist;
                GeodeticViewpoint endPoint = new GeodeticViewpoint();
                LatLonAlt pos3 = new LatLonAlt(v3);
                pos3.Altitude = lookAtPos.Altitude + height;
                if (pos3.Altitude < GetHeightValue(pos3.LatLon))
                    pos3.Altitude = GetHeightValue(pos3.LatLon) + 50;
                endPoint.Position.Location = pos3;
                diff3 = lookAtPos.GetVector() - pos3.GetVector();
                Vector3D upVector = DatumWGS84.Instance.GetNormalVector(endPoint.Position.Latitude, endPoint.Position.Longitude);
                // The up vector is the WGS84 ellipsoid normal at the camera position, so the view
                // stays level with the ground.
                endPoint.Orientation.LookAtLookUp = new LookAtLookUp(diff3, upVector);
                return endPoint;
            }
            catch (Exception e)
            {
                Trace.WriteLine("MoveToCamStart: " + e.Message);
            }
            return null;
        }

        /// <summary>
        /// Flight Path Animation to SetCamPosition
        /// </summary>
        /// <param name="lineIndex"></param>
        /// <param name="lookat"></param>
        /// <param name="height"></param>
        /// <param name="dist"></param>
        /// <param name="angle"></param>
        /// <param name="pitch"></param>
        /// <param name="isEgo"></param>
        /// <param name="index"></param>
        public void MoveToCamStart(Box2 box, double baseheight, int lineIndex, WMGeo.Point2D lookat, double height, double dist, double angle, double pitch, bool isEgo, int index, double driverDistance)
        {
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action<Box2, double, int, WMGeo.Point2D, double, double, double, double, bool, int, double>(this._MoveToCamStart), DispatcherPriority.Normal, box, baseheight, lineIndex, lookat, height, dist, angle, pitch, isEgo, index, driverDistance);
        }

        /// <summary>
        /// Flies a trajectory over the box and then to a viewpoint behind the given line point,
        /// computed as in getPathPointForTrackFlight but with a 300 reach, the line plug-in's
        /// height at driverDistance, and the engine's surface elevation for the terrain check. If
        /// that computation throws, the flight still runs on the trajectory alone, over 5.
        /// </summary>
        private void _MoveToCamStart(Box2 box, double baseheight, int lineIndex, WMGeo.Point2D lookat, double height, double dist, double angle, double pitch, bool isEgo, int index, double driverDistance)
        {
            if (globeControl.Host.CameraControllers.Current == worldCamera)
            {
                globeControl.Host.CameraControllers.Current = globeControl.Host.CameraControllers.Default;
            }
            Microsoft.MapPoint.Rendering3D.Cameras.GeodeticCameraSnapshot snapshot = globeControl.Host.Navigation.CameraSnapshot;
            if (snapshot == null)
                return;
            GeodeticViewpoint before = new GeodeticViewpoint();
            before.Position.Location = snapshot.Position.Location;
            before.LocalOrientation.RollPitchYaw = snapshot.LocalOrientation.RollPitchYaw;
            
            globeControl.Host.CameraControllers.Current = pathCamera;
            pathCamera.calculateTrajectory(box, before, baseheight);
            try
            {
                Vector3D directionVector = new Vector3D();
                LatLonAlt pos = LatLonAlt.CreateUsingDegrees(lookat.Y, lookat.X, 0);
                double elevation = linePlugin.getHeightAt2(lineIndex, driverDistance);
                pos.Altitude = (elevation > 0 ? elevation : 0);

                Vector3D normal = new Vector3D();
                Vector3D d = pos.GetVector();
                bool firstRecursion = true;
                if (linePlugin.Actors.Count > lineIndex && index < linePlugin.Actors[lineIndex].Points.Count)
                {
                    double maxCumDist = (isEgo ? 150.0 : 300.0);
                    Vector3D startPos = linePlugin.Actors[lineIndex].Points[index].Position.GetVector();

                    double cumDist = Vector3D.Distance(d, startPos);
                    bool driveCamMode = false;

                    if (cumDist < 10)
                        driveCamMode = true;

                    for (int i = index; i < linePlugin.Actors[lineIndex].Points.Count; i++)
                    {
                        Vector3D pos2 = linePlugin.Actors[lineIndex].Points[i].Position.GetVector();

                        if (i > index)
                        {

                            Vector3D lastPos = linePlugin.Actors[lineIndex].Points[i - 1].Position.GetVector();
                            double newDist = Vector3D.Distance(lastPos, pos2);
                            if (newDist + cumDist > maxCumDist)
                            {
                                Vector3D dir2 = pos2 - lastPos;
                                dir2.Normalize();
                                Vector3D newDirection = lastPos + dir2 * (maxCumDist - cumDist);

                                Vector3D lastDirection = newDirection - d;
                                lastDirection.Normalize();
                                if ((i == index + 1) & driveCamMode)
                                {
                                    directionVector = lastDirection;
                                    firstRecursion = false;
                                }
                                else
                                    directionVector += lastDirection;
                                break;
                            }
                            else
                                cumDist += newDist;
                        }
                        Vector3D dir3 = pos2 - d;
                        dir3.Normalize();
                        if ((i == index) && !driveCamMode)
                        {
                            directionVector = dir3;
                            firstRecursion = false;
                        }
                        else if ((i == (index + 1)) & driveCamMode)
                        {
                            directionVector = dir3;
                            firstRecursion = false;
                        }
                        else
                        {
                            directionVector += dir3;
                        }
                    }
                    if (firstRecursion)
                    {
                        Vector3D vec1 = linePlugin.Actors[lineIndex].Points[linePlugin.Actors[lineIndex].Points.Count - 1].Position.GetVector();
                        Vector3D vec2 = linePlugin.Actors[lineIndex].Points[linePlugin.Actors[lineIndex].Points.Count - 2].Position.GetVector();
                        Vector3D dir2 = vec1 - vec2;
                        dir2.Normalize();
                        directionVector = dir2;
                    }
                    normal = directionVector;
                }
                LatLonAlt lookAtPos = pos;
                lookAtPos.Altitude += dist / 10.0;
                Vector3D diff3 = -normal;
                diff3.Normalize();
                Vector3D axis = new Vector3D(0.0, 0.0, 1.0);
                Vector3D axis2 = diff3;

                Vector3D a3 = Vector3D.Cross(axis, axis2);


                Matrix4x4D rotation = Matrix4x4D.RotationAxis(Vector3D.Cross(axis2, a3), angle * Math.PI / 180.0);
                diff3 = rotation.Transform(diff3);
                Vector3D v3 = pos.GetVector() + diff3 * dist;
                GeodeticViewpoint after = new GeodeticViewpoint();
                LatLonAlt pos3 = new LatLonAlt(v3);
                pos3.Altitude = lookAtPos.Altitude + height;
                if (pos3.Altitude < _GetSurfaceElevation(pos3.LatLon))
                    pos3.Altitude = _GetSurfaceElevation(pos3.LatLon)+50;
                after.Position.Location = pos3;
                diff3 = lookAtPos.GetVector() - pos3.GetVector();
                Vector3D vectorNormal = DatumWGS84.Instance.GetNormalVector(after.Position.Latitude, after.Position.Longitude);
                after.Orientation.LookAtLookUp = new LookAtLookUp(diff3, vectorNormal);
                pathCamera.Path.AddPoint(after);
            }
            catch (Exception e)
            {
                Trace.WriteLine("MoveToCamStart: " + e.Message);
            }
            pathCamera.MoveTo(new GeodeticViewpoint(), globeControl.Host.CameraControllers.Default, 5);
        }

        #region Weather
        
        /// <summary>
        /// Clears all weather, then adds the cloud layers for the stored style at LatLon.Empty;
        /// wClear adds nothing.
        /// </summary>
        private void _SetWeather()
        {
            globeControl.Host.WorldEngine.Environment.Weather.Clear();
            switch (curWeather)
            {
                case WeatherEnum.wClear:
                    break;
                case WeatherEnum.wFairWeather:
                    WeatherLayer weatherLayer = new WeatherLayer(new CloudLayer(CloudType.Scattered6, 0.3f, 2000f), CloudLayerLevel.Low, DateTime.Now);
                    WeatherPoint p = new WeatherPoint(LatLon.Empty, weatherLayer);
                    globeControl.Host.WorldEngine.Environment.Weather.AddPoint(p);                 
                    break;
                case WeatherEnum.wOvercast:
                    WeatherPoint weatherPoint = new WeatherPoint(LatLon.Empty, new WeatherLayer(new CloudLayer(CloudType.Scattered2, 1f, 1500f), CloudLayerLevel.Low, DateTime.Now));
                    globeControl.Host.WorldEngine.Environment.Weather.AddPoint(weatherPoint);          
                    break;
                case WeatherEnum.wStormyWeather:
                    WeatherPoint weatherPoint2 = new WeatherPoint(LatLon.Empty, new WeatherLayer(new CloudLayer(CloudType.Layers2, 1f, 2000f), CloudLayerLevel.Low, DateTime.Now));
                    globeControl.Host.WorldEngine.Environment.Weather.AddPoint(weatherPoint2);                   
                    break;
                case WeatherEnum.wDualLayer:
                    WeatherPoint weatherPoint3 = new WeatherPoint(LatLon.Empty, new WeatherLayer(new CloudLayer(CloudType.Scattered6, 0.2f, 600f), CloudLayerLevel.Low, DateTime.Now));
                    WeatherPoint weatherPoint4 = new WeatherPoint(LatLon.Empty, new WeatherLayer(new CloudLayer(CloudType.WispyHigh3, 0.8f, 2800f), CloudLayerLevel.High, DateTime.Now));
                    globeControl.Host.WorldEngine.Environment.Weather.AddPoint(weatherPoint3);
                    globeControl.Host.WorldEngine.Environment.Weather.AddPoint(weatherPoint4);
                    break;
            }
        }

        /// <summary>
        /// gets and sets the current weather conditions of the program
        /// </summary>
        public WeatherEnum Weather
        {
            get
            {
                return curWeather;
            }
            // Before loading is done the value is only stored; GlobeInitialized applies it when it
            // is not clear.
            set
            {
                curWeather = value;
                if(!this.doneLoading)
                    return;
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke(new Action(_SetWeather), DispatcherPriority.Normal);
            }
        }

        private void _SetWorldDateTime(DateTime value)
        {
            globeControl.Host.WorldEngine.WorldDateTime = value;
        }

        /// <summary>
        /// gets and sets the current date and time of the program
        /// </summary>
        public DateTime WorldDateTime
        {
            get
            {
                // Reads the engine directly on the caller's thread.
                return globeControl.Host.WorldEngine.WorldDateTime;
            }
            set
            {
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke(new Action<DateTime>(_SetWorldDateTime), DispatcherPriority.Normal, value);
            }
        }

        private int customMapStyle;

        /// <summary>
        /// Gets or sets the custom map style. When the custom map style is active it is applied again.
        /// </summary>
        public int CustomMapStyle
        {
            get
            {
                return customMapStyle;
            }
            set
            {
                customMapStyle = value;                
                if (MapStyle == MapStyleEnum.msCustom)
                {
                    MapStyle = MapStyleEnum.msCustom;
                }
            }
        }

        /// <summary>
        /// set the current working mode
        /// </summary>
        public CameraModeEnum CameraMode
        {
            get
            {
                return curCameraMode;
            }
            // Both race modes select the drive camera; ego and heli differ through the EgoMode
            // value set in _setCamPosition. The change runs at Send priority.
            set
            {
                curCameraMode = value;
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke(new Action(_SetCameraMode), DispatcherPriority.Send);            
            }
        }

        private void _SetCameraMode()
        {
            switch (curCameraMode)
            {
                case CameraModeEnum.cmNormal:
                    globeControl.Host.CameraControllers.Current = globeControl.Host.CameraControllers.Default;
                    break;

                case CameraModeEnum.cmRaceHeli:
                    globeControl.Host.CameraControllers.Current = driveCamera;
                    break;

                case CameraModeEnum.cmRaceEgo:
                    globeControl.Host.CameraControllers.Current = driveCamera;
                    break;
            }
        }

        /// <summary>
        /// One switch toggles the navigation control, scale, location display and 3D cursor
        /// together.
        /// </summary>
        private void _SetShowNavigationControl(bool value)
        {
            globeControl.Host.WorldEngine.ShowNavigationControl = value;
            globeControl.Host.WorldEngine.ShowScale = value;
            globeControl.Host.WorldEngine.ShowLocation = value;
            globeControl.Host.WorldEngine.Display3DCursor = value;
        }
        
        /// <summary>
        /// shows or hides the navigation control
        /// </summary>
        public bool ShowNavigationControl
        {
            get
            {
                return globeControl.Host.WorldEngine.ShowNavigationControl;
            }
            set
            {
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke(new Action<bool>(_SetShowNavigationControl), DispatcherPriority.Normal, value);
            }
        }

        private void _SetShowCompass(bool value)
        {
            compassActor.Enabled = value;
        }

        private void _SetShowWind(bool value)
        {
            windActor.Enabled = value;
        }

        /// <summary>
        /// Setting is ignored until GlobeInitialized has created the compass; the setter also
        /// repositions the overlays through resized.
        /// </summary>
        public bool ShowCompass
        {
            get
            {
                if (compassActor != null)
                    return compassActor.Enabled;
                else
                    return false;
            }
            set
            {
                if (compassActor != null)
                {
                    if (threadDispatcher != null)
                        threadDispatcher.BeginInvoke(new Action<bool>(_SetShowCompass), DispatcherPriority.Normal, value);
                    resized();
                }
            }
        }

        public bool ShowWind
        {
            get
            {
                if (windActor != null)
                    return windActor.Enabled;
                else
                    return false;
            }
            set
            {
                if (windActor != null)
                {
                    if (threadDispatcher != null)
                        threadDispatcher.BeginInvoke(new Action<bool>(_SetShowWind), DispatcherPriority.Normal, value); 
                    resized();
                }
            }
        }

        /// <summary>
        /// Unlike the other overlay setters, this one changes the actor directly on the caller's
        /// thread.
        /// </summary>
        public double WindHeading
        {
            get
            {
                if (windActor != null)
                    return windActor.WindAngle;
                else
                    return 0.0;
            }
            set
            {
                if (windActor != null)
                {
                    windActor.WindAngle = value;
                }
            }
        }

        private void _SetEnableInput(bool value)
        {
            globeControl.Host.WorldEngine.EnableInput = value;      
        }

        /// <summary>
        /// Dis-/enables the Input of the element
        /// </summary>
        public bool EnableInput
        {
            // Returns false before the globe exists, which makes the mouse overrides ignore all
            // input.
            get
            {
                if (globeControl != null)
                    return globeControl.Host.WorldEngine.EnableInput;
                return false;
            }
            set
            {
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke(new Action<bool>(_SetEnableInput), DispatcherPriority.Normal, value);
            }
        }

        private void _SetDisplayTileInformation()
        {
            globeControl.Host.WorldEngine.DisplayTileInformation = displayTileInformation;   
        }

        /// <summary>
        /// Gets and Sets if the current tile information should be displayed
        /// </summary>
        public bool DisplayTileInformation
        {
            get
            {
                return displayTileInformation;
            }
            // The value is stored at once, and GlobeInitialized reads it, so it applies even when
            // set before loading; later changes are queued only once loading is done.
            set
            {                
                displayTileInformation = value;                
                if (!doneLoading)
                    return;
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke(new Action(_SetDisplayTileInformation), DispatcherPriority.Normal);
            }
        }

        private void _SetShowBuildings()
        {
            globeControl.Host.WorldEngine.ShowBuildings = showBuildings;
            globeControl.Host.WorldEngine.ShowBuildingTextures = showBuildings;
        }

        /// <summary>
        /// shows or hides the buildings on the map
        /// </summary>
        public bool ShowBuildings
        {
            get
            {
                return showBuildings;
            }
            // Stored for GlobeInitialized, which applies the building and building texture flags
            // together; later changes are queued after loading.
            set
            {
                showBuildings = value;
                if (!doneLoading)
                    return;
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke(new Action(_SetShowBuildings), DispatcherPriority.Normal);
            }
        }
        
        ///<summary>
        ///shows or hides 3d trees on the map
        ///</summary>
        private void _SetShowTrees()
        {
            if (showTrees)
            {
                if (!useProxy)
                    loader.ActivatePlugInOnRenderThread(new Guid("c9f0b259-0b78-464a-bec4-b4e90cf0bc8d"), TreesDataSourceUri);
                else
                    loader.ActivatePlugInOnRenderThread(new Guid("c9f0b259-0b78-464a-bec4-b4e90cf0bc8d"), "http://" + proxyBaseURL + "/SM2.xml");

            }
            else
                loader.DeactivatePlugInOnRenderThread(new Guid("c9f0b259-0b78-464a-bec4-b4e90cf0bc8d"));
        }

        public bool ShowTrees
        {
            get
            {
                return showTrees;
            }
            set
            {
                showTrees = value;
                if (!doneLoading)
                    return;
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke(new Action(_SetShowTrees), DispatcherPriority.Normal);
            }
        }


        private void _SetUseAnisotropicFiltering()
        {
            globeControl.Host.RenderEngine.Graphics.Settings.UseAnisotropicFiltering = useAnisotropicFiltering;
        }

        /// <summary>
        /// can turn anisotropic texture filtering on or off.
        /// </summary>
        public bool UseAnisotropicFiltering
        {
            get
            {
                return useAnisotropicFiltering;
            }
            set
            {
                useAnisotropicFiltering = value;
                if (!doneLoading)
                    return;
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke(new Action(_SetUseAnisotropicFiltering), DispatcherPriority.Normal);
            }
        }

        private void _SetShowAtmosphere()
        {
            try
            {
                if (showAtmosphere)
                {
                    globeControl.Host.WorldEngine.Environment.AtmosphereDisplay = Microsoft.MapPoint.Rendering3D.Atmospherics.EnvironmentManager.AtmosphereStyle.HighFidelity;
                }
                else
                    globeControl.Host.WorldEngine.Environment.AtmosphereDisplay = Microsoft.MapPoint.Rendering3D.Atmospherics.EnvironmentManager.AtmosphereStyle.Off;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// shows or hides the atmosphere
        /// </summary>
        public bool ShowAtmosphere
        {
            get { return showAtmosphere; }
            set
            {
                showAtmosphere = value;
                if (doneLoading)
                {
                    if (threadDispatcher != null)
                        threadDispatcher.BeginInvoke(new Action(_SetShowAtmosphere), DispatcherPriority.Normal);
                }
            }
        }

        private void _SetShowShadows()
        {
            globeControl.Host.WorldEngine.Environment.ShadowsEnabled = showShadows;
        }

        /// <summary>
        /// shows or hides shadows
        /// </summary>
        public bool ShowShadows
        {
            get { return showShadows; }
            // GlobeInitialized reads ShowShadows, so a value set before loading still applies.
            set
            {
                showShadows = value;
                if (doneLoading)
                {
                    if (threadDispatcher != null)
                        threadDispatcher.BeginInvoke(new Action(_SetShowShadows), DispatcherPriority.Normal);
                }
            }
        }

        private bool showBuildings;
        private bool showTrees;
        private bool useAnisotropicFiltering;
        private bool showAtmosphere;
        private bool showShadows;
        private bool displayTileInformation;

        private Bitmap courseMarkerImage;
        private Bitmap courseMarkerHoverImage;
        private Bitmap routePointImage;
        private Bitmap routePointHoverImage;


        /// <summary>
        /// Leaves the world camera if needed, starts from the current view and flies the path
        /// camera over the box's trajectory in 2.
        /// </summary>
        private void _panToBox(Box2 box, double baseheight)
        {
            if (globeControl.Host.CameraControllers.Current == worldCamera)
            {
                globeControl.Host.CameraControllers.Current = globeControl.Host.CameraControllers.Default;
            }

            Microsoft.MapPoint.Rendering3D.Cameras.GeodeticCameraSnapshot snapshot = globeControl.Host.Navigation.CameraSnapshot;
            if (snapshot == null)
                return;
            GeodeticViewpoint before = new GeodeticViewpoint();
            before.Position.Location = snapshot.Position.Location;
            before.LocalOrientation.RollPitchYaw = snapshot.LocalOrientation.RollPitchYaw;

            globeControl.Host.CameraControllers.Current = pathCamera;
            pathCamera.calculateTrajectory(box, before, baseheight);
            pathCamera.MoveTo(new GeodeticViewpoint(), globeControl.Host.CameraControllers.Default, 2);
        }

        public void PanToBox(Box2 box, double baseheight)
        {
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action<Box2, double>(this._panToBox), DispatcherPriority.Normal, box, baseheight);
        }

        #endregion

        #region Labels

        /// <summary>
        /// Adds a label and discards the actor; used by AddLabelNR, which does not wait for the
        /// result.
        /// </summary>
        private void _AddLabelNR(Bitmap labelBmp, LatLon position, double heightOverGround)
        {
            _AddLabel(labelBmp, position, heightOverGround);
        }

        /// <summary>
        /// The label's altitude is the engine's surface elevation plus heightOverGround. Example:
        /// ground 120 and height 30 give 150.
        /// </summary>
        private LabelActor _AddLabel(Bitmap labelBmp, LatLon position, double heightOverGround)
        {
            LabelActor label = null;
            Texture texture = Texture.FromBitmap(labelBmp, false, TextureCreationOptions.OneTimeUse);
            label = new LabelActor(globeControl.Host, texture, LatLonAlt.CreateUsingDegrees(position.LatitudeDegrees, position.LongitudeDegrees, _GetSurfaceElevation(position) + heightOverGround), null, heightOverGround);
            globeControl.Host.Actors.Add(label);
            _labels.Add(label);
            return label;
        }

        public void AddLabelNR(Bitmap labelBmp, LatLon position, double heightOverGround)
        {
            if (labelBmp == null)
                return;
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action<Bitmap, LatLon, double>(_AddLabelNR), DispatcherPriority.Normal, labelBmp, position, heightOverGround);
        }

        /// <summary>
        /// Returns the created actor. Off the render thread it queues the work and blocks until it
        /// completes; on the render thread it runs directly. It returns null for a null bitmap,
        /// before the thread exists, or when the operation did not complete.
        /// </summary>
        public LabelActor AddLabel(Bitmap labelBmp, LatLon position, double heightOverGround)
        {
            if (labelBmp == null)
                return null;
            if (threadDispatcher != null)
            {
                if (Dispatcher.CurrentDispatcher != threadDispatcher)
                {
                    DispatcherOperation op = threadDispatcher.BeginInvoke(new Func<Bitmap, LatLon, double, LabelActor>(_AddLabel), DispatcherPriority.Normal, labelBmp, position, heightOverGround);
                    op.Wait();
                    if (op.Status == DispatcherOperationStatus.Completed)
                        return (LabelActor)op.Result;
                }
                else
                {
                    return _AddLabel(labelBmp, position, heightOverGround);
                }
            }
            return null;
        }

        private void _removeLabel(LabelActor actor)
        {
            actor.remove();
            globeControl.Host.Actors.Remove(actor);
            _labels.Remove(actor);
            actor.Dispose();
        }

        /// <summary>
        /// Only actors in _labels are removed; the membership check runs on the caller's thread.
        /// </summary>
        public void RemoveLabel(LabelActor actor)
        {
            if (_labels.Contains(actor) && threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action<LabelActor>(_removeLabel), DispatcherPriority.Normal, actor);
        }

        /// <summary>
        /// Removes and disposes every label actor, then empties the list.
        /// </summary>
        private void _ClearLabels()
        {
            foreach (LabelActor label in _labels)
            {
                label.remove();
                globeControl.Host.Actors.Remove(label);
                label.Dispose();
            }
            _labels.Clear();
        }

        public void ClearLabels()
        {
            if (threadDispatcher != null)
                threadDispatcher.BeginInvoke(new Action(_ClearLabels), DispatcherPriority.Send);
        }

        #endregion

        /// <summary>
        /// Handles engine events for pushpins. MouseOver on a course marker visible on screen opens
        /// its tooltip on the UI dispatcher, because ToolTip is a UI-thread element. MouseOut
        /// always hides it. Click raises CourseSelected or RoutePointClick from the pushpin's tag,
        /// on the thread that raised the engine event.
        /// </summary>
        private void ObjectEvent(String functionName, CommunicationParameter param)
        {            
            if (functionName == "MouseOver")
            {
                CommunicationParameterSet cps = (CommunicationParameterSet)param.Value;
                CommunicationParameter resultLayerId;
                CommunicationParameter resultShapeId;

                if (cps.TryGetValue("layerId", out resultLayerId) &&
                    cps.TryGetValue("shapeId", out resultShapeId))
                {
                    WorldGeometry wg = globeControl.Host.Geometry.GetGeometry((String)resultLayerId.Value, (String)resultShapeId.Value);

                    if(wg != null && wg is PushpinGeometry)
                    {
                        PushpinGeometry pg = (PushpinGeometry)wg;
                        if (pg.Tag != null && pg.Tag is CourseMarkerData)
                        {
                            CourseMarkerData data = (CourseMarkerData)pg.Tag;
                            System.Drawing.Point? p = (globeControl.Host.Navigation.ScreenPositionFromLatLon(pg.Geometry.LatLon));
                            if (p.HasValue)
                            {
                                this.Dispatcher.BeginInvoke(new Action<CourseMarkerData>(showToolTip), data);
                            }
                        }
                    }                    
                }
            }
            else if (functionName == "MouseOut")
            {
                CommunicationParameterSet cps = (CommunicationParameterSet)param.Value;

                this.Dispatcher.BeginInvoke(new Action(hideToolTip));
            }
            else if (functionName == "Click")
            {
                CommunicationParameterSet cps = (CommunicationParameterSet)param.Value;
                CommunicationParameter resultLayerId;
                CommunicationParameter resultShapeId;

                if (cps.TryGetValue("layerId", out resultLayerId) &&
                    cps.TryGetValue("shapeId", out resultShapeId) &&
                    globeControl.Host.Geometry.ContainsGeometry((String)resultLayerId.Value, (String)resultShapeId.Value))
                {
                    WorldGeometry wg = globeControl.Host.Geometry.GetGeometry((String)resultLayerId.Value, (String)resultShapeId.Value);                    

                    if (wg != null && wg is PushpinGeometry)
                    {
                        PushpinGeometry pg = (PushpinGeometry)wg;
                        if (pg.Tag != null)
                        {                            
                            if (pg.Tag is CourseMarkerData)
                            {
                                CourseMarkerData data = (CourseMarkerData)pg.Tag;
                                Helper.callDelegate(_courseSelected, data);
                            }
                            else if (pg.Tag is RoutePointData)
                            {
                                RoutePointData data = (RoutePointData)pg.Tag;
                                Helper.callDelegate(_RoutePointClick, data);
                            }
                        }                        
                    }
                }
            }
        }

        #region CourseMarkerTooltip

        /// <summary>
        /// Needs an application resource "CourseMarkerTooltip" that is a DataTemplate with a
        /// ToolTip root. An open tooltip for the same data is kept; one for other data is closed
        /// and replaced by a new one, shown 10 pixels right of and below the mouse.
        /// </summary>
        private void showToolTip(CourseMarkerData data)
        {            
            if (System.Windows.Application.Current.Resources["CourseMarkerTooltip"] != null)
            {
                try
                {
                    if (this.ToolTip != null && this.ToolTip is ToolTip)
                    {
                        if (((ToolTip)this.ToolTip).DataContext != data)
                        {
                            ((ToolTip)this.ToolTip).IsOpen = false;
                            this.ToolTip = null;
                        }
                    }
                    if (this.ToolTip == null)
                    {

                        DataTemplate dt = (DataTemplate)System.Windows.Application.Current.Resources["CourseMarkerTooltip"];
                        Object obj = dt.LoadContent();
                        if (obj != null && obj is ToolTip)
                        {
                            ToolTip tt = (ToolTip)obj;
                            tt.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                            tt.HorizontalOffset = 10;
                            tt.VerticalOffset = 10;
                            tt.DataContext = data;
                            this.ToolTip = tt;
                            tt.IsOpen = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("VEMap2::showToolTip() -> " + e.Message + "\r\n" + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Closes and detaches the tooltip so the next hover creates a fresh one.
        /// </summary>
        private void hideToolTip()
        {
            if (this.ToolTip != null && this.ToolTip is ToolTip)
            {
                ((ToolTip)this.ToolTip).IsOpen = false;
                this.ToolTip = null;
            }
        }
        #endregion

        #region RoutePointTooltip
        public delegate void RoutePointClickHandler(RoutePointData data);

        private RoutePointClickHandler _RoutePointClick;

        public event RoutePointClickHandler RoutePointClick
        {
            add
            {
                _RoutePointClick += value;
            }
            remove
            {
                _RoutePointClick -= value;
            }
        }
        #endregion

        /// <summary>
        /// Leaving the control hides any course tooltip, since the engine may send no MouseOut when
        /// the pointer leaves the control.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            hideToolTip();
        }

        public event CourseSelectedEventHandler CourseSelected
        {
            add
            {
                _courseSelected += value;
            }
            remove
            {
                _courseSelected -= value;
            }
        }

        /// <summary>
        /// Color and index range handed to AddEvaluationSegment for one stretch of a loaded line.
        /// </summary>
        public class EvaluationRange
        {
            public System.Drawing.Color Color
            {
                get;
                set;
            }

            public Int32 StartIndex
            {
                get;
                set;
            }

            public Int32 EndIndex
            {
                get;
                set;
            }
        }
    }
}
