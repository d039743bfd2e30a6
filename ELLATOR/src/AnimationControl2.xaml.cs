/*
 * Hosts a 3D globe map (VEMap2), a 2D tile map and a video player in one WPF control, and switches
 * which of them fills the main view and which appear as fullscreen overlays. The Loaded handler
 * creates the maps that the configuration enables, creates the video player and binds the overlay
 * text blocks to it. Until the 3D map reports it is done loading, course, pan and map-style
 * requests are parked in the *OnLoad fields, and the done-loading handler replays them. setPath
 * draws a course on both maps and loads its video. UserPositionsChanged runs under the data
 * model's reader lock: it syncs driver markers, picks the camera and advances map and video
 * progress. Route points clicked on either map open a context menu whose commands change the
 * route's start or target.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Bitmap = System.Drawing.Bitmap;
using System.IO;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using WMGeo;
using BingViewWPF;
using Microsoft.MapPoint.Geometry.Geometry2;
using Microsoft.MapPoint.Geometry.VectorMath;
using Microsoft.MapPoint.Rendering3D;
using Microsoft.MapPoint.CMS;
using Microsoft.MapPoint.Geometry;
using Microsoft.MapPoint.CoordinateSystems;
using PELLERIX.Maps;
using PELLERIX.Common;
using System.Windows.Documents;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using PELLERIX.Controls;
using PELLERIX.VideoWrapper;
using EvvoVan;
using PELLERIX.Controls;
using System.Windows.Media.Effects;
using GARVATRO.BingView;
using GARVATRO.Database;
using PELLERIX.CommonPCL;
using GARVATRO.CourseManager;
using GARVATRO.Controls;
using GARVATRO.DataModel;
using System.Windows.Navigation;
using System.Windows.Shapes;
using static GARVATRO.Device.Common;
using Helper = PELLERIX.Common.Helper;
using Vector3D = Microsoft.MapPoint.Geometry.VectorMath.Vector3D;
using System.Windows.Threading;
using System.Windows.Markup;
using CourseTypes = GARVATRO.Database.Common.CourseType;



namespace GARVATRO
{
    public partial class AnimationControl2 : UserControl {
        /// <summary>
        /// State object handed to the data model's getAvatar call and passed back to
        /// setAvatarImage, so an avatar that arrives later can be drawn onto the right driver
        /// marker. It carries the same number, own-driver flag, team and device type that setPlayer
        /// used for the first marker.
        /// </summary>
        public class AvatarData {
            public int PlayerNum { get; set; }
            public bool OwnDriver { get; set; }
            public Int64 TeamId { get; set; }
            public GARVATRO.Device.Common.DeviceType DeviceType { get; set; }

            public AvatarData() { }
        }

        /// <summary>
        /// Holds the player that the Loaded handler creates. The overlay bindings use this instance
        /// as their Source, and AppClosed disposes it and sets the property back to null.
        /// </summary>
        public static readonly DependencyProperty VideoControlProperty = DependencyProperty.Register("VideoControl", typeof(VideoPlayerControl), typeof(AnimationControl2), new PropertyMetadata(null));

        public VideoPlayerControl VideoControl {
            get { return (VideoPlayerControl)GetValue(VideoControlProperty); }
            set { SetValue(VideoControlProperty, value); }
        }

        /// <summary>
        /// Set by UserPositionsChanged to the chosen camera's Name, or to the overview or video
        /// label from the application resources when camera -1 or -2 is active.
        /// </summary>
        public static readonly DependencyProperty CurrentCameraTextProperty = DependencyProperty.Register("CurrentCameraText", typeof(string), typeof(AnimationControl2), new PropertyMetadata(""));

        public string CurrentCameraText {
            get { return (string)GetValue(CurrentCameraTextProperty); }
            set { SetValue(CurrentCameraTextProperty, value); }
        }


        /// <summary>
        /// arrangeView collapses this while fullscreen is on and sets it back to Visible on the
        /// first arrange after fullscreen ends.
        /// </summary>
        public static readonly DependencyProperty CurrentCameraVisibilityProperty = DependencyProperty.Register("CurrentCameraVisibility", typeof(Visibility), typeof(AnimationControl2), new PropertyMetadata(Visibility.Visible));

        public Visibility CurrentCameraVisibility {
            get { return (Visibility)GetValue(CurrentCameraVisibilityProperty); }
            set { SetValue(CurrentCameraVisibilityProperty, value); }
        }


        /// <summary>
        /// Name of the driver the camera follows. A change in this text, in CurrentUserIndex or in
        /// the device type makes UserPositionsChanged render CurrentUserImage again.
        /// </summary>
        public static readonly DependencyProperty CurrentUserTextProperty = DependencyProperty.Register("CurrentUserText", typeof(string), typeof(AnimationControl2), new PropertyMetadata(""));

        public string CurrentUserText {
            get { return (string)GetValue(CurrentUserTextProperty); }
            set { SetValue(CurrentUserTextProperty, value); }
        }

        public static readonly DependencyProperty CurrentUserVisibilityProperty = DependencyProperty.Register("CurrentUserVisibility", typeof(Visibility), typeof(AnimationControl2), new PropertyMetadata(Visibility.Visible));

        public Visibility CurrentUserVisibility {
            get { return (Visibility)GetValue(CurrentUserVisibilityProperty); }
            set { SetValue(CurrentUserVisibilityProperty, value); }
        }

        public static readonly DependencyProperty CurrentUserImageProperty = DependencyProperty.Register("CurrentUserImage", typeof(BitmapSource), typeof(AnimationControl2), new PropertyMetadata(null));

        public BitmapSource CurrentUserImage {
            get { return (BitmapSource)GetValue(CurrentUserImageProperty); }
            set { SetValue(CurrentUserImageProperty, value); }
        }

        /// <summary>
        /// Pixel size of the followed driver's marker, computed in UserPositionsChanged as 24 times
        /// the font size factor and rounded. It is used for both width and height, so a factor of
        /// 1.25 gives a 30 by 30 marker.
        /// </summary>
        public static readonly DependencyProperty CurrentUserImageWidthProperty = DependencyProperty.Register("CurrentUserImageWidth", typeof(double), typeof(AnimationControl2), new PropertyMetadata(null));

        public double CurrentUserImageWidth {
            get { return (double)GetValue(CurrentUserImageWidthProperty); }
            set { SetValue(CurrentUserImageWidthProperty, value); }
        }

        /// <summary>
        /// Copied from the followed driver's DriveDirection on each update while training runs, and
        /// written only when the value differs.
        /// </summary>
        public static readonly DependencyProperty CurrentUserDriveDirectionProperty = DependencyProperty.Register("CurrentUserDriveDirection", typeof(double), typeof(AnimationControl2), new PropertyMetadata((double)0));

        public double CurrentUserDriveDirection {
            get { return (double)GetValue(CurrentUserDriveDirectionProperty); }
            set { SetValue(CurrentUserDriveDirectionProperty, value); }
        }

        public static readonly DependencyProperty DeviceTextVisibilityProperty = DependencyProperty.Register("DeviceTextVisibility", typeof(Visibility), typeof(AnimationControl2), new PropertyMetadata(Visibility.Visible));

        public Visibility DeviceTextVisibility {
            get { return (Visibility)GetValue(DeviceTextVisibilityProperty); }
            set { SetValue(DeviceTextVisibilityProperty, value); }
        }

        /// <summary>
        /// One 2D LineObject per course line, added by setPath in line order: index 0 is the main
        /// line and index i holds AlternatePoints[i - 1]. UserPositionsChanged indexes it with
        /// AlternateLineIndex to set ProgressValue, so it has to stay in step with the course's
        /// line count.
        /// </summary>
        private List<LineObject> path2D = new List<LineObject>();

        public delegate void CourseSelectedEventHandler(GARVATRO.BingView.CourseMarkerData data);

        /// <summary>
        /// Backing delegate for the CourseSelected event, raised when the 3D map reports a clicked
        /// course marker.
        /// </summary>
        private CourseSelectedEventHandler _courseSelected = null;

        /// <summary>
        /// First course point, stored by setPath as (Y, X, height) of the GeoPosition. setPlayer2D
        /// places each new 2D driver marker here until setPlayerPositions moves it.
        /// </summary>
        private Point3D start;

        /// <summary>
        /// Becomes true in _map3D_OnDoneLoading. While it is false, CourseChanged, showPath2D and
        /// CurrentMapStyle store their requests instead of touching the 3D map.
        /// </summary>
        private Boolean _map3DLoaded = false;

        /// <summary>
        /// Course remembered by CourseChanged while the 3D map is still loading. The done-loading
        /// handler draws it with setPath and then clears it.
        /// </summary>
        private Course courseToLoad = null;

        /// <summary>
        /// Set by showPath2D before the 3D map has loaded. The 2D size and layer handlers zoom to
        /// panToBoxOnLoad and then clear it, and the 3D done-loading handler pans to the same box
        /// using baseHeightOnLoad.
        /// </summary>
        private Boolean panOnLoad = false;

        private Box2D panToBoxOnLoad = null;

        private Double baseHeightOnLoad = 0;

        /// <summary>
        /// Map style requested before the 3D map loaded. The CurrentMapStyle getter returns it
        /// until then, and the done-loading and 2D handlers apply it once the maps are ready.
        /// </summary>
        private int mapStyleOnLoad = 0;


        private BingViewWPF.VEMap2 map3D;
        private PELLERIX.Maps.Map map2D;
        /// <summary>
        /// 2D driver markers, indexed by driver number. setPlayer2D appends to it, hideAll2D
        /// empties it and setPlayerPositions moves its entries.
        /// </summary>
        private List<PELLERIX.Maps.PointObject> playerList2D = new List<PELLERIX.Maps.PointObject>();

        /// <summary>
        /// Index of the driver whose marker is shown in CurrentUserImage. The starting value of -1
        /// matches no driver, so the first update always renders a marker.
        /// </summary>
        private int CurrentUserIndex = -1;
        /// <summary>
        /// Element that shows the video, taken from VideoControl.Wrapper. UserPositionsChanged
        /// makes it the ActiveControl when the video camera (-2) is selected.
        /// </summary>
        private FrameworkElement meVideo;

        private bool _enableRoutePointSelection = false;
        /// <summary>
        /// ID of the last route point clicked on either map. The start and target commands act only
        /// when it is above -1, and it is not reset after use, so running a command again reuses
        /// the same point.
        /// </summary>
        private int pointID = -1;

        private ICommand _SetStartPointCommand;
        private ICommand _SetTargetPointCommand;

        private GARVATRO.Device.Common.DeviceType _currentUserDeviceType;

        /// <summary>
        /// Makes the clicked route point the route's start. It acts only when a point was picked
        /// and the selected course is a route network with a Course object. It recalculates the
        /// route between the new start and the existing end, then calls UpdateBindings so bound
        /// views show the new route.
        /// </summary>
        private void SetStartPoint()
        {
            if (pointID > -1 && GARVATROModel.Instance.DataModel.SelectedCourse != null
                && GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj != null
                && (GARVATROModel.Instance.DataModel.SelectedCourse.CourseType == CourseTypes.ctRouteNetwork))
            {

                Course c = GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj;
                c.StartPointID = pointID;
                c.calculateRoute(c.StartPointID, c.EndPointID);
                GARVATROModel.Instance.DataModel.UpdateBindings();
            }
        }

        /// <summary>
        /// Built on first read and reused afterwards. The command parameter is ignored. The context
        /// menu can bind to this command because both click handlers set the menu's DataContext to
        /// this control.
        /// </summary>
        public ICommand SetStartPointCommand
        {
            get
            {
                if (_SetStartPointCommand == null)
                {
                    _SetStartPointCommand = new RelayCommand(
                     (param) =>
                     {
                         SetStartPoint();
                     }
                     );
                }

                return _SetStartPointCommand;
            }
        }

        /// <summary>
        /// Mirror of SetStartPoint that replaces EndPointID and keeps the existing start before the
        /// route is recalculated.
        /// </summary>
        private void SetTargetPoint()
        {
            if (pointID > -1 && GARVATROModel.Instance.DataModel.SelectedCourse != null
                && GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj != null
                && (GARVATROModel.Instance.DataModel.SelectedCourse.CourseType == CourseTypes.ctRouteNetwork))
            {

                Course c = GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj;
                c.EndPointID = pointID;
                c.calculateRoute(c.StartPointID, c.EndPointID);
                GARVATROModel.Instance.DataModel.UpdateBindings();
            }
        }

        /// <summary>
        /// Built lazily like SetStartPointCommand and reused on each later read.
        /// </summary>
        public ICommand SetTargetPointCommand
        {
            get
            {
                if (_SetTargetPointCommand == null)
                {
                    _SetTargetPointCommand = new RelayCommand(
                     (param) =>
                     {
                         SetTargetPoint();
                     }
                     );
                }

                return _SetTargetPointCommand;
            }
        }

        

        /// <summary>
        /// Reads the last used map style into both style fields, so the CurrentMapStyle getter
        /// returns it before the 3D map exists. Maps, player and bindings are created later in the
        /// Loaded handler, once the control has its size.
        /// </summary>
        public AnimationControl2() {
            InitializeComponent();
            this.videoInfo.Visibility = Visibility.Hidden;
            _currentMapStyle = GARVATROModel.Instance.Configuration.LastUsedMapStyle;
            mapStyleOnLoad = _currentMapStyle;
            this.Loaded += new RoutedEventHandler(AnimationControl_Loaded);
        }

        /// <summary>
        /// Forwards course-marker clicks from the 3D map to subscribers through
        /// map3D_CourseSelected.
        /// </summary>
        public event CourseSelectedEventHandler CourseSelected
        {
            add { _courseSelected += value; }
            remove { _courseSelected -= value; }
        }

        /// <summary>
        /// Wraps the marker data in an object array and passes it, together with the subscriber
        /// delegate, to Helper.callDelegate.
        /// </summary>
        private void map3D_CourseSelected(CourseMarkerData data) {
            Helper.callDelegate(_courseSelected, new object[] {data});
        }

        /// <summary>
        /// Shows the no-video image when playback fails. setPath sets this image's visibility again
        /// each time it loads a course.
        /// </summary>
        void _videoControl_OnMediaFailed(object sender, EventArgs e) {
            this.noVideoImage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// A pan that showPath2D requested before the 3D map loaded also needs the 2D map to be
        /// measured. Whichever of this handler and the layer-initialized handler first sees a valid
        /// measure zooms to the box, applies the style and clears panOnLoad, so the other one does
        /// nothing.
        /// </summary>
        private void map2D_RenderSizeChanged(object sender, EventArgs e) {
            if (panOnLoad && map2D != null && map2D.IsMeasureValid) {
                map2D.zoomToGeo(panToBoxOnLoad);
                CurrentMapStyle = mapStyleOnLoad;
                panOnLoad = false;
            }
        }

        /// <summary>
        /// Same deferred zoom as map2D_RenderSizeChanged, run when the 2D map's layer becomes ready
        /// rather than when its size changes.
        /// </summary>
        private void map2D_MapLayerInitialized(object sender, EventArgs e) {
            if (panOnLoad && map2D != null && map2D.IsMeasureValid) {
                map2D.zoomToGeo(panToBoxOnLoad);
                CurrentMapStyle = mapStyleOnLoad;
                panOnLoad = false;
            }
        }

        /// <summary>
        /// Camera or followed-player changes rerun UserPositionsChanged so the view switches at
        /// once. A fullscreen change rearranges the borders and overlays.
        /// </summary>
        private void DataModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {

            if (e.PropertyName == "CurrentCamera" || e.PropertyName == "CurrentCameraPlayer") {
                UserPositionsChanged();
            } else if (e.PropertyName == "InFullscreen") {
                arrangeView();
            } 
        }

        /// <summary>
        /// Reports whether the 3D map has finished loading. It stays false when 3D maps are
        /// disabled, because map3D is then never created.
        /// </summary>
        public bool IsDoneLoaded
        {
            get
            {
                return _map3DLoaded;
            }
        }

        /// <summary>
        /// Disposes the maps and the player and sets each reference to null, so the null checks in
        /// every other method skip them afterwards.
        /// </summary>
        public void AppClosed() {
            if (map2D != null) {
                map2D.Dispose();
                map2D = null;
            }
            if (map3D != null) {
                map3D.Dispose();
                map3D = null;
            }
            if (VideoControl != null) {
                VideoControl.Dispose();
                VideoControl = null;
            }
        }

        /// <summary>
        /// Passes input enabling through to the 2D map. Without a 2D map the getter returns false
        /// and the setter does nothing.
        /// </summary>
        public bool EnableInput
        {
            get {
                if (map2D == null) {
                    return false;
                }
                return map2D.EnableInput;
            }
            set {
                if (map2D != null) {
                    map2D.EnableInput = value;
                }
            }
        }

        /// <summary>
        /// Creates each map only if the configuration enables it, so map3D or map2D may stay null
        /// for the control's lifetime, and later code checks both before use. The handler
        /// unsubscribes itself at the end, so adding the control to a tree again (the ParentGrid
        /// setter can move it) does not create a second set of maps and player. SizeChanged is
        /// subscribed only after VideoControl exists, because arrangeView reads it.
        /// </summary>
        private void AnimationControl_Loaded(object sender, RoutedEventArgs e) {

            _currentMapStyle = GARVATROModel.Instance.Configuration.LastUsedMapStyle;
            mapStyleOnLoad = _currentMapStyle;

            // Clears the flag so UserPositionsChanged processes updates again after the control is
            // loaded.
            StopPositionUpdate = false;

            if (Config.Instance.EnableBingMaps3D) {
                
                this.map3D = new BingViewWPF.VEMap2();
                SetMap3DTargetBorder(this.map3DBorder);

                // The rest of the 3D setup waits for this event, because render settings, the
                // course and the camera can only be applied once the map is ready.
                map3D.OnDoneLoading += new EventHandler(_map3D_OnDoneLoading);
                map3D.CourseSelected += new BingViewWPF.CourseSelectedEventHandler(map3D_CourseSelected);
                // Route point clicks on the 3D map record the point's ID and may open the
                // start/target context menu.
                map3D.RoutePointClick += Map3D_RoutePointClick;
            }

            if (Config.Instance.EnableBingMaps2D) {

                this.map2D = new PELLERIX.Maps.Map();
                this.map2D.CoordsVisibility = Visibility.Hidden;
                SetMap2DTargetBorder(this.map2DBorder);
                

                map2D.MapLayerInitialized += new EventHandler(map2D_MapLayerInitialized);
                map2D.RenderSizeChanged += new EventHandler(map2D_RenderSizeChanged);

                // Gives the 2D map a DBMapCaching instance for its caching.
                map2D.Caching = new DBMapCaching();

                map2D.EnableEdit = false;

                // Right-button releases on the 2D map are hit-tested against route points in
                // Map2D_PreviewMouseUp.
                this.map2D.PreviewMouseUp += Map2D_PreviewMouseUp;


                // Hidden 32 by 32 marker image that ShowPositionMarker and HidePositionMarker move
                // and toggle.
                ImagePointObject pos = new ImagePointObject();

                pos.Image = new System.Windows.Controls.Image();
                pos.Image.Source = new BitmapImage(new System.Uri("/GARVATRORes;component/MapEditor/res/marker.png", UriKind.Relative));
                pos.Image.Width = 32;

                pos.ImageSize = new System.Windows.Size(32, 32);
                pos.Visible = false;

                map2D.PositionMarker = pos;

            }

            // From here on, data model property changes can call UserPositionsChanged and
            // arrangeView, both of which read the maps and VideoControl set up above.
            GARVATROModel.Instance.DataModel.PropertyChanged += new PropertyChangedEventHandler(DataModel_PropertyChanged);

            // create during loaded, because we have the desired size
            if (LibVLC.canUseVLC()) {
                // The two branches differ only in the flag passed to CreatePlayer, which depends
                // on whether VLC can be used. Both place the wrapper in mediaGrid and keep it as
                // meVideo for the video camera.
                VideoControl = VideoPlayerControl.CreatePlayer(true);
                this.SetVideoTargetBorder(mediaGrid);
                this.meVideo = VideoControl.Wrapper;
            } else {
                VideoControl = VideoPlayerControl.CreatePlayer(false);
                this.SetVideoTargetBorder(mediaGrid);
                this.meVideo = VideoControl.Wrapper;
            }

            VideoControl.OnMediaFailed += new EventHandler(_videoControl_OnMediaFailed);

            // The 2D map is loaded only after its caching, position marker and event handlers are
            // in place, so its layer-initialized event reaches map2D_MapLayerInitialized.
            if (map2D != null) {
                map2D.ApplyTemplate();
                map2D.Load();
            }

            // Each of these bindings is one-way with Source set to the player instance created
            // above. A player assigned to VideoControl later would not be picked up by these text
            // blocks.
            otbInfoBox.SetBinding(OutlinedTextBlock.TextProperty, new System.Windows.Data.Binding() {
                Path = new PropertyPath("InfoBox"),
                Source = VideoControl,
                Mode = System.Windows.Data.BindingMode.OneWay
            });

            tbVideoError.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding() {
                Path = new PropertyPath("ErrorMessage"),
                Source = VideoControl,
                Mode = System.Windows.Data.BindingMode.OneWay
            });

            tbVideoError.SetBinding(TextBlock.VisibilityProperty, new System.Windows.Data.Binding() {
                Path = new PropertyPath("ErrorMessageVisible"),
                Source = VideoControl,
                Mode = System.Windows.Data.BindingMode.OneWay
            });

            // Joins two SpeedToString results, average speed first and then the video's own speed,
            // into one "{0} / {1}" text.
            System.Windows.Data.MultiBinding speedbinding = new System.Windows.Data.MultiBinding();
            speedbinding.Bindings.Add(
                new System.Windows.Data.Binding() {
                    Path = new PropertyPath("AverageSpeed"),
                    Source = VideoControl,
                    Mode = System.Windows.Data.BindingMode.OneWay,
                    Converter = new SpeedToString()
                });
            speedbinding.Bindings.Add(
                new System.Windows.Data.Binding() {
                    Path = new PropertyPath("VideoSpeedKMH"),
                    Source = VideoControl,
                    Mode = System.Windows.Data.BindingMode.OneWay,
                    Converter = new SpeedToString()
                });

            speedbinding.StringFormat = "{0} / {1}";

            tbVideoSpeed.SetBinding(OutlinedTextBlock.TextProperty, speedbinding);

            // F1 shows the distance with one decimal, so 1234.56 is shown as 1234.6. SpeedRatio
            // below uses F3, so 0.98765 is shown as 0.988.
            tbDistance.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding() {
                Path = new PropertyPath("Distance"),
                StringFormat = "F1",
                Source = VideoControl,
                Mode = System.Windows.Data.BindingMode.OneWay
            });


            tbFrameSync.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding() {
                Path = new PropertyPath("FrameSync"),
                Source = VideoControl,
                Mode = System.Windows.Data.BindingMode.OneWay
            });


            tbSyncTolerance.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding() {
                Path = new PropertyPath("SyncTolerance"),
                Source = VideoControl,
                Mode = System.Windows.Data.BindingMode.OneWay
            });

            tbCurFrame.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding() {
                Path = new PropertyPath("CurrentVideoFrame"),
                Source = VideoControl,
                Mode = System.Windows.Data.BindingMode.OneWay
            });

            tbFrameCount.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding() {
                Path = new PropertyPath("FrameCount"),
                Source = VideoControl,
                Mode = System.Windows.Data.BindingMode.OneWay
            });

            tbSpeedRatio.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding() {
                Path = new PropertyPath("SpeedRatio"),
                StringFormat = "F3",
                Source = VideoControl,
                Mode = System.Windows.Data.BindingMode.OneWay
            });

            // Unsubscribing keeps a second Loaded event from running the setup again. Subscribing
            // SizeChanged here means arrangeView first runs once the player exists.
            this.Loaded -= new RoutedEventHandler(AnimationControl_Loaded);
            this.SizeChanged += new SizeChangedEventHandler(AnimationControl_SizeChanged);
        }

        /// <summary>
        /// Controls whether clicking a route point opens the start/target menu, and whether setPath
        /// draws route points on the 3D map. Changing it does not redraw the current course.
        /// </summary>
        public bool EnableRoutePointSelection
        {
            get
            {
                return _enableRoutePointSelection;
            }
            set
            {
                _enableRoutePointSelection = value;
            }
        }

        void Map3D_RoutePointClick(RoutePointData data)
        {
            
            // The ID is recorded even when selection is off, so a later command could use a point
            // that was clicked while the menu stayed closed.
            pointID = data.ID;

            if (_enableRoutePointSelection)
            {
                // The menu comes from this control's resources. Setting its DataContext to the
                // control lets its items bind to SetStartPointCommand and SetTargetPointCommand.
                // It is placed relative to the whole control, not at the click.
                ContextMenu cm = (ContextMenu)this.Resources["map2DContextMenu"];
                if (cm != null)
                {
                    cm.DataContext = this;
                    cm.PlacementTarget = this;
                    cm.IsOpen = true;
                }
            }
        }

        private void Map2D_PreviewMouseUp(object sender, MouseButtonEventArgs e) {
            // Acts only on a released right button, with route point selection on and a 2D map
            // present.
            if (e.ChangedButton == MouseButton.Right && e.ButtonState == MouseButtonState.Released && _enableRoutePointSelection && map2D != null) {

                PELLERIX.Maps.RouteNetwork rn = null;
                // Takes the first RouteNetwork in the object list. setPath adds one route network
                // object when it draws a route-network course.
                foreach (PELLERIX.Maps.GeoObject geo in map2D.GeoObjectList) {
                    if (geo is PELLERIX.Maps.RouteNetwork) {
                        rn = geo as PELLERIX.Maps.RouteNetwork;
                        break;
                    }
                }

                if (rn != null) {
                    // Picks the first visible route point under the mouse. A click that misses
                    // every point opens nothing and leaves pointID unchanged.
                    foreach (PELLERIX.Maps.PointObject rp in rn.RoutePoints) {
                        if (rp.Visible && rp.IsMouseOver) {
                            pointID = rp.ID;

                            ContextMenu cm = (ContextMenu)this.Resources["map2DContextMenu"];
                            if (cm != null) {
                                cm.DataContext = this;
                                cm.PlacementTarget = this;
                                cm.IsOpen = true;
                            }
                            break;
                        }
                    }
                }

            }
        }

        private EventHandler _doneLoading;

        public event EventHandler DoneLoading
        {
            add { _doneLoading += value; }
            remove { _doneLoading -= value; }
        }


        /// <summary>
        /// Runs once the 3D map is ready. Setting _map3DLoaded first lets setPath, CurrentMapStyle
        /// and the label code below take their 3D branches. After that it applies the configured
        /// display flags, draws any deferred course, performs a deferred pan, applies the deferred
        /// map style and finally raises DoneLoading.
        /// </summary>
        private void _map3D_OnDoneLoading(object sender, EventArgs e) {
            if (map3D == null) {
                return;
            }

            _map3DLoaded = true;
            map3D.ShowNavigationControl = false;

            map3D.ShowAtmosphere = GARVATROModel.Instance.Configuration.ShowAtmosphere;
            map3D.ShowBuildings = GARVATROModel.Instance.Configuration.ShowBuildings;
            map3D.ShowShadows = GARVATROModel.Instance.Configuration.ShowShadows;
            map3D.ShowTrees = GARVATROModel.Instance.Configuration.ShowTrees;
            map3D.UseAnisotropicFiltering = GARVATROModel.Instance.Configuration.UseAnisotropicFiltering;

            // Only RenderQuality values from 0 to 5 are cast to the map's quality enum. Other
            // values leave the map's current quality unchanged.
            if (Config.Instance.RenderQuality >= 0 && Config.Instance.RenderQuality <= 5) {
                map3D.Quality = (BingViewWPF.VEMap2.RenderQuality)DataModel.Config.Instance.RenderQuality;
            }

            // Only the two height-profile types and route networks are drawn. The deferred course
            // is cleared in every case.
            if (courseToLoad != null) {
                switch (courseToLoad.CourseType) {
                    case CourseTypes.ctHeightProfile:
                    case CourseTypes.ctHeightProfile2: 
                    case CourseTypes.ctRouteNetwork:
                        setPath(courseToLoad);
                        break;
                }
                courseToLoad = null;
            }

            if (panOnLoad) {
                // Builds a WGS84 Box2 from the Box2D's minimum and maximum corners, then pans the
                // 3D map to it using the stored base height.
                Box2 box = new Box2(Wgs84CoordinateReferenceSystem.Instance, new Coordinate2D(panToBoxOnLoad.XMin, panToBoxOnLoad.YMin), new Coordinate2D(panToBoxOnLoad.XMax, panToBoxOnLoad.YMax));
                map3D.PanToBox(box, baseHeightOnLoad);
                if (map2D != null) {
                    map2D.zoomToGeo(panToBoxOnLoad);
                }
            }
            // With _map3DLoaded now true, the setter takes its loaded branch and applies the
            // stored style to both maps.
            CurrentMapStyle = mapStyleOnLoad;


            if (_doneLoading != null) {
                PELLERIX.Common.Helper.callDelegate(_doneLoading, new object[] { this, null });
            }
        }

        /// <summary>
        /// Unloads the video and removes drivers, labels, lines, secondary lines and route points
        /// from the 3D map, and every object from the 2D map.
        /// </summary>
        public void ClearView() {
            if (VideoControl != null) {
                VideoControl.Unload();
            }
            if (map3D != null) {
                map3D.ClearDrivers();
                map3D.ClearLabels();
                map3D.ClearLinePlugin();
                map3D.ClearSecondary();
                map3D.ClearRoutePoints();
            }
            if (map2D != null) {
                map2D.GeoObjectList.Clear();
            }
        }

        /// <summary>
        /// Only height-profile and route-network courses are drawn, and any other type leaves the
        /// current drawing in place. Before the 3D map loads, the course is kept in courseToLoad
        /// and drawn at once as well: that pass builds the 2D map and the video while skipping 3D,
        /// and the done-loading handler draws it again for 3D.
        /// </summary>
        public void CourseChanged(Course c) {
            if (this._map3DLoaded == true) {
                if (c != null && (c.CourseType == CourseTypes.ctHeightProfile || c.CourseType == CourseTypes.ctHeightProfile2 ||
                    c.CourseType == CourseTypes.ctRouteNetwork)) {
                    setPath(c);
                }
            }else {
                if (c != null && (c.CourseType == CourseTypes.ctHeightProfile || c.CourseType == CourseTypes.ctHeightProfile2 ||
                    c.CourseType == CourseTypes.ctRouteNetwork)) {
                    courseToLoad = c;
                    setPath(c);
                }else{
                    courseToLoad = null;
                }
            }
        }

        /// <summary>
        /// When true, UserPositionsChanged returns at once. The Loaded handler sets it back to
        /// false.
        /// </summary>
        public Boolean StopPositionUpdate
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the data model's reader lock for the whole pass, and the finally block releases it
        /// even when an exception is caught and traced. First it rebuilds the 3D, 2D and video
        /// markers when their count no longer matches the positions. Then, for each position, it
        /// collects moved drivers, tracks the own driver's distance and each line's progress, and
        /// moves the camera for the followed driver. Last, it applies line progress, triggers the
        /// video and pushes the 3D positions.
        /// </summary>
        public void UserPositionsChanged() {
            if (StopPositionUpdate) {
                return;
            }
            
            PELLERIX.Common.FunctionDebug.BeginFunction("AnimationControl::UserPositionsChanged");

            // A timeout of -1 makes the call wait for the lock with no limit.
            GARVATROModel.Instance.DataModel.UserPositionsMutex.AcquireReaderLock(-1);
            try {
                if (GARVATROModel.Instance.TrainingController.CurrentCourse != null && GARVATROModel.Instance.TrainingController.CurrentCourse.NoMap == false) {
                    if (_map3DLoaded && map3D != null) {
                        // The 3D drivers are rebuilt only when the count differs. With fewer
                        // positions than drivers, all drivers are cleared first: for 3 drivers and
                        // 2 positions, both remaining drivers are set again from scratch. With
                        // more positions, setPlayer is called for every position.
                        if (GARVATROModel.Instance.DataModel.UserPositions.Count != getPlayerCount()) {
                            if (GARVATROModel.Instance.DataModel.UserPositions.Count < getPlayerCount()) {
                                hideAll();
                            }
                            foreach (var pos in GARVATROModel.Instance.DataModel.UserPositions) {
                                // The own-user highlight is passed through outside studio mode and
                                // in online studio mode. In offline studio mode every marker is
                                // drawn as not own.
                                setPlayer(pos.UserIndex, pos.TeamID, pos.TeamShortName, pos.Username, pos.Position, (GARVATROModel.Instance.DataModel.StudioModus == false) || (GARVATROModel.Instance.DataModel.StudioModus == true && GARVATROModel.Instance.DataModel.OnlineModus == true) ? pos.MarkAsOwnUser : false, pos.DeviceType, pos.OnlineUserID, pos.AvatarFilename, pos.User);
                            }
                        }
                    }
                    if (map2D != null) {
                        // hideAll2D empties playerList2D, so setPlayer2D then appends a marker for
                        // each position whose UserIndex is at least the list's current length.
                        // setPlayerPositions later indexes that list by driver ID.
                        if (GARVATROModel.Instance.DataModel.UserPositions.Count != playerList2D.Count) {
                            hideAll2D();
                            foreach (var pos in GARVATROModel.Instance.DataModel.UserPositions) {
                                setPlayer2D(pos.UserIndex, pos.TeamID, pos.Username, (GARVATROModel.Instance.DataModel.StudioModus == false) || (GARVATROModel.Instance.DataModel.StudioModus == true && GARVATROModel.Instance.DataModel.OnlineModus == true) ? pos.MarkAsOwnUser : false, pos.DeviceType);
                            }
                        }
                    }

                    // Handle video markers
                    if (VideoControl != null) {
                        // Video markers are rebuilt only when the player has a video and the
                        // marker count differs from the position count.
                        if (VideoControl.HasVideo) {
                            if (VideoControl.GetMarkerCount() != GARVATROModel.Instance.DataModel.UserPositions.Count) {
                                VideoControl.ClearMarkers();

                                foreach (var pos in GARVATROModel.Instance.DataModel.UserPositions) {
                                    VideoControl.AddMarker(pos.UserIndex, pos.Username, pos.UTMPosition, pos.OnlineUserID, pos.MarkAsOwnUser, pos.TeamID, pos.DeviceType, pos.AvatarFilename, pos.User);
                                }
                            }
                        }
                    }
                }


                // Only positions flagged as changed are collected here, and setPlayerPositions
                // applies them at the end.
                List<VEMap2.DriverPosition> playerPositions3D = new List<VEMap2.DriverPosition>();

                double maxDist = 0;
                double curCamSpeed = 0;
                Boolean setVideoTrigger = false;

                // Any camera other than video (-2) stops the player, unless fullscreen is on with
                // the video overlay visible. For example, camera 0 in a window stops the video,
                // while camera 0 in fullscreen with the overlay keeps it running.
                if (GARVATROModel.Instance.DataModel.CurrentCamera > -2) {
                    if (VideoControl != null) {
                        if (GARVATROModel.Instance.DataModel.InFullscreen == false || GARVATROModel.Instance.FullScreenWindow.Model.VideoOverlayVisible == false) {
                            VideoControl.Stop();
                        }
                    }
                }

                // In studio mode there is one slot per course line: the main line plus each
                // alternate, so two alternates give three slots. AlternateLineIndex picks the
                // slot, and each slot keeps the farthest distance on its line.
                List<double> playerDistances = new List<double>();
                if (GARVATROModel.Instance.DataModel.StudioModus == true) {
                    for (int i = 0; i <= GARVATROModel.Instance.TrainingController.CurrentCourse.AlternatePoints.Count; i++) {
                        playerDistances.Add(0);
                    }
                }

                bool new3DDriversSet = false;

                foreach (var pos in GARVATROModel.Instance.DataModel.UserPositions) {
                    if (GARVATROModel.Instance.TrainingController.CurrentCourse != null && GARVATROModel.Instance.TrainingController.CurrentCourse.NoMap == false) {
                        // The driver's height is looked up on the course at its distance.
                        // ResetPositionChanged clears the flag, so the next pass skips drivers
                        // that have not moved. Both happen only when the course has a map.
                        if (pos.PositionChanged) {
                            VEMap2.DriverPosition driver = new VEMap2.DriverPosition();
                            driver.ID = pos.UserIndex;
                            driver.Position = pos.Position;
                            driver.Height = GARVATROModel.Instance.TrainingController.CurrentCourse.getHeightAt(pos.Distance);
                            driver.Distance = pos.Distance;


                            playerPositions3D.Add(driver);

                            if (VideoControl != null) {
                                if (VideoControl.HasVideo) {
                                    VideoControl.SetMarkerPosition(pos.UserIndex, pos.UTMPosition);
                                }
                            }
                        }
                        pos.ResetPositionChanged();
                    }

                    // get maximum distance
                    if (pos.MarkAsOwnUser || ((GARVATROModel.Instance.DataModel.StudioModus == false) && (GARVATROModel.Instance.DataModel.OnlineModus == false) && (pos.UserIndex == 0))) {
                        // The enclosing condition covers drivers flagged as own, or driver 0 when
                        // neither studio nor online mode is on. Among these the farthest one wins,
                        // and its speed is converted from km/h to m/s, so 36 km/h becomes 10. The
                        // video trigger is armed only for the video camera, or for fullscreen with
                        // the video overlay visible.
                        if (pos.Distance > maxDist) {
                            maxDist = pos.Distance;
                            curCamSpeed = pos.CurrentSpeed / 3.6; //m/s
                            if (VideoControl != null) {
                                if (GARVATROModel.Instance.DataModel.CurrentCamera == -2 || (GARVATROModel.Instance.DataModel.InFullscreen == true && GARVATROModel.Instance.FullScreenWindow.Model.VideoOverlayVisible)) {
                                    setVideoTrigger = true;
                                }
                            }
                        }
                    }

                    // Records the farthest distance reached on each line, which the block after
                    // the loop applies to the 3D and 2D lines.
                    if (GARVATROModel.Instance.DataModel.StudioModus == true) {
                        if (pos.Distance > playerDistances[pos.AlternateLineIndex]) {
                            playerDistances[pos.AlternateLineIndex] = pos.Distance;
                        }
                    }


                    if (pos.UserIndex == GARVATROModel.Instance.DataModel.CurrentCameraPlayer && GARVATROModel.Instance.TrainingController.IsRunning == true) // Do not allow the Camera turning when start is selected like startfoto
                    {
                        if (CurrentUserDriveDirection != pos.DriveDirection) {
                            CurrentUserDriveDirection = pos.DriveDirection;
                        }
                        
                        // The header marker is re-rendered only when the name, index or device
                        // type changes, not on every update. Its number is UserIndex + 1, so
                        // driver 0 is shown as 1.
                        if (CurrentUserText != pos.Username || CurrentUserIndex != pos.UserIndex || _currentUserDeviceType != pos.DeviceType) {
                            _currentUserDeviceType = pos.DeviceType;
                            CurrentUserText = pos.Username;
                            CurrentUserIndex = pos.UserIndex;
                            CurrentUserImageWidth = (int) (Math.Round(24 * GARVATROModel.Instance.FontSizes.Factor));
                            CurrentUserImage = PositionMarkerRenderer.RenderMarkerBitmapSource(pos.UserIndex + 1, (int)CurrentUserImageWidth, (int)CurrentUserImageWidth, null, true, false, pos.TeamID, pos.DeviceType);
                        }
                        // Forces the video camera when the map license is not valid, when the
                        // course has no map, or when neither map exists. The next branch switches
                        // to the overview (-1) when only the 2D map exists, the video camera is
                        // not selected and the configuration has no 2D camera.
                        if (GARVATROModel.Instance.DataModel.IsBingLicenseValid == false || GARVATROModel.Instance.TrainingController.CurrentCourse.NoMap == true || (map2D == null && map3D == null)) {
                            GARVATROModel.Instance.DataModel.CurrentCamera = -2;
                        } else if (map3D == null && GARVATROModel.Instance.DataModel.CurrentCamera != -2 && map2D != null && GARVATROModel.Instance.Configuration.Has2DCamera() == false) {
                            GARVATROModel.Instance.DataModel.CurrentCamera = -1; // map2D for the camera position caclulation
                        }

                        // Starting from CurrentCamera, configured cameras that need a missing map
                        // are skipped, and the index wraps to 0 at the end of the list. The loop
                        // stops when a usable camera is found or when the index comes back to
                        // where it started. For example, with 3 cameras and no 3D map, a 3D-only
                        // camera 1 moves the index to 2, and the search ends there if camera 2
                        // uses the 2D map. The advanced index is written back to the data model.
                        if (GARVATROModel.Instance.DataModel.CurrentCamera >= 0) {
                            CameraPosition c = new CameraPosition();

                            bool found = false;
                            int startFrom = (GARVATROModel.Instance.DataModel.CurrentCamera);
                            while (found == false) {
                                if ((GARVATROModel.Instance.DataModel.CurrentCamera >= 0) && (GARVATROModel.Instance.DataModel.CurrentCamera < GARVATROModel.Instance.Configuration.CameraPositions.Count)) {
                                    c = GARVATROModel.Instance.Configuration.CameraPositions[GARVATROModel.Instance.DataModel.CurrentCamera];
                                    if ((map3D == null && c.UseMap2D == false) || (map2D == null && c.UseMap2D == true)) {
                                        GARVATROModel.Instance.DataModel.CurrentCamera++;
                                        if (GARVATROModel.Instance.DataModel.CurrentCamera >= GARVATROModel.Instance.Configuration.CameraPositions.Count) {
                                            GARVATROModel.Instance.DataModel.CurrentCamera = 0;
                                        }
                                    } else {
                                        found = true;
                                    }
                                }

                                if (startFrom == GARVATROModel.Instance.DataModel.CurrentCamera) {
                                    break;
                                }
                            }

                            // When no configured camera fits, a default is built: 3D at height
                            // 300, distance 800 and angle 30, or, with only a 2D map, zoom level
                            // 16.
                            if (found == false) {
                                if (map3D != null) {
                                    c = new CameraPosition();
                                    c.Name = "Cam 1";
                                    c.Height = 300;
                                    c.Distance = 800;
                                    c.Angle = 30;
                                } else if (map2D != null) {
                                    c = new CameraPosition();
                                    c.Name = "Cam 1";
                                    c.ZoomLevel = 16;
                                    c.UseMap2D = true;
                                }
                            }
                            // Outside studio mode the 3D line gets the followed driver's distance
                            // as its single progress value. Studio mode sets progress per line
                            // after the loop.
                            if (map3D != null && GARVATROModel.Instance.DataModel.StudioModus == false) {
                                map3D.SetLineActorProgress(new List<double>(1) { pos.Distance });
                            }

                            CurrentCameraText = c.Name;
                            // A 2D camera makes the 2D map the main view, advances the followed
                            // driver's line and moves the map with the camera's zoom, angle and
                            // drive-direction setting.
                            if (c.UseMap2D) {
                                ActiveControl = map2D;
                                if (path2D.Count > 0) {
                                    if (GARVATROModel.Instance.DataModel.StudioModus == false) {
                                        path2D[pos.AlternateLineIndex].ProgressValue = pos.Distance;
                                    }
                                }

                                setCamPosition2D(pos.AlternateLineIndex, pos.Distance, pos.Position, c.ZoomLevel, c.Angle, c.InDriveDirection, pos.LastCourseIndex);
                            } else {
                                // new3DDriversSet lets studio mode push per-line progress to the
                                // 3D map after the loop. In fullscreen with the mini map, the 2D
                                // map shows the whole course box and its line progress.
                                new3DDriversSet = true;
                                ActiveControl = map3D; 
                                setCamPosition(pos.AlternateLineIndex, pos.Distance, pos.Position, c.Height, c.Distance, c.Angle, c.Pitch, c.IsEgo, pos.LastCourseIndex);
                                if (GARVATROModel.Instance.DataModel.InFullscreen == true && GARVATROModel.Instance.FullScreenWindow.Model.MiniMapVisible == true) {
                                    setCamPositionOverview(GARVATROModel.Instance.TrainingController.CurrentCourse.getBox2DGeo());
                                    if (path2D.Count > 0) {
                                        if (GARVATROModel.Instance.DataModel.StudioModus == false) {
                                            path2D[pos.AlternateLineIndex].ProgressValue = pos.Distance;
                                        }
                                    }
                                }
                            }
                        } else if (GARVATROModel.Instance.DataModel.CurrentCamera == -1) {
                            // The overview fits the 2D map to the course's bounding box, and the
                            // label text comes from the application resources.
                            ActiveControl = map2D;
                            setCamPositionOverview(GARVATROModel.Instance.TrainingController.CurrentCourse.getBox2DGeo());
                            CurrentCameraText = (String)Application.Current.Resources["Label_Cam_Overview"];
                        } else if (GARVATROModel.Instance.DataModel.CurrentCamera == -2) {
                            // The video fills the main view. In fullscreen the mini map and the 3D
                            // map overlay are still updated.
                            ActiveControl = meVideo;
                            CurrentCameraText = (String)Application.Current.Resources["Label_Cam_Video"];

                            if (GARVATROModel.Instance.TrainingController.CurrentCourse != null && GARVATROModel.Instance.TrainingController.CurrentCourse.NoMap == false) {
                                if (GARVATROModel.Instance.DataModel.InFullscreen == true && GARVATROModel.Instance.FullScreenWindow.Model.MiniMapVisible == true) {
                                    setCamPositionOverview(GARVATROModel.Instance.TrainingController.CurrentCourse.getBox2DGeo());
                                }

                                // The 3D overlay uses the first configured camera, or the same
                                // default camera as above when none is configured.
                                if (GARVATROModel.Instance.DataModel.InFullscreen == true && GARVATROModel.Instance.FullScreenWindow.Model.MapOverlayVisible == true) {
                                    CameraPosition c;

                                    if (GARVATROModel.Instance.Configuration.CameraPositions.Count > 0) {
                                        c = GARVATROModel.Instance.Configuration.CameraPositions[0];
                                    } else {
                                        c = new CameraPosition();
                                        c.Name = "Cam 1";
                                        c.Height = 300;
                                        c.Distance = 800;
                                        c.Angle = 30;
                                    }

                                    setCamPosition(pos.AlternateLineIndex, pos.Distance, pos.Position, c.Height, c.Distance, c.Angle, c.Pitch, c.IsEgo, pos.LastCourseIndex);
                                    if (map3D != null) {
                                        if (GARVATROModel.Instance.DataModel.StudioModus == false) {
                                            map3D.SetLineActorProgress(new List<double>(1) { pos.Distance });
                                        }
                                    }
                                    new3DDriversSet = true;
                                }
                            }
                        }
                        // The 2D line progress is set whenever the 2D map is visible as the
                        // overview or as the mini map, including when the video camera is active.
                        if (GARVATROModel.Instance.DataModel.CurrentCamera == -1 || (GARVATROModel.Instance.DataModel.InFullscreen == true && GARVATROModel.Instance.FullScreenWindow.Model.MiniMapVisible == true)) {
                            if (path2D.Count > 0) {
                                if (GARVATROModel.Instance.DataModel.StudioModus == false) {
                                    path2D[pos.AlternateLineIndex].ProgressValue = pos.Distance;
                                }
                            }
                        }
                    }
                }

                // In studio mode the 3D map gets all per-line maxima only if a 3D camera was set
                // during this pass. Every 2D line k gets playerDistances[k].
                if (GARVATROModel.Instance.DataModel.StudioModus == true) {
                    if (map3D != null && new3DDriversSet == true) {
                        map3D.SetLineActorProgress(playerDistances);
                    }

                    for (int k = 0; k < playerDistances.Count; k++) {
                        if (path2D.Count > 0) {
                            path2D[k].ProgressValue = playerDistances[k];
                        }
                    }
                }

                // Passes the own driver's farthest distance and its speed in m/s to the player.
                if (setVideoTrigger == true && VideoControl != null) {
                    VideoControl.Trigger(maxDist, curCamSpeed);
                }

                // Called last, after all changed positions have been collected. It moves the 2D
                // markers as well as the 3D drivers.
                setPlayerPositions(playerPositions3D);
            } catch (Exception ex) {
                System.Diagnostics.Trace.WriteLine("AnimationControl::UserPositionsChanged: "  + ex.Message + Environment.NewLine + ex.StackTrace);
            } finally {
                GARVATROModel.Instance.DataModel.UserPositionsMutex.ReleaseReaderLock();
            }
            PELLERIX.Common.FunctionDebug.EndFunction("AnimationControl::UserPositionsChanged");
        }

        /// <summary>
        /// Any resize rearranges the layout, so the overlay video size follows the window size.
        /// </summary>
        private void AnimationControl_SizeChanged(object sender, SizeChangedEventArgs e) {
            arrangeView();
        }

        /// <summary>
        /// These fields track which Border currently holds each view. A WPF element can have only
        /// one parent, so a view must be detached from its old border before another border takes
        /// it.
        /// </summary>
        private Border currentMap2DBorder = null;
        private Border currentMap3DBorder = null;
        private Border currentVideoBorder = null;
        private bool wasInFullscreen = false;
        private UIElement _ActiveControl = null;
        private Grid _parentGrid = null;

        /// <summary>
        /// Does nothing when the target already holds the 2D map. Otherwise it detaches the map
        /// from the previous border and places it in the target, and a null target just detaches
        /// it.
        /// </summary>
        private void SetMap2DTargetBorder(Border target)
        {
            if (target != currentMap2DBorder)
            {
                if (currentMap2DBorder != null)
                {
                    currentMap2DBorder.Child = null;
                }

                currentMap2DBorder = target;

                if (currentMap2DBorder != null)
                {
                    currentMap2DBorder.Child = map2D;
                }
            }
        }

        /// <summary>
        /// Same detach-then-attach move as SetMap2DTargetBorder, applied to the 3D map.
        /// </summary>
        private void SetMap3DTargetBorder(Border target)
        {
            if (target != currentMap3DBorder)
            {
                if (currentMap3DBorder != null)
                {
                    currentMap3DBorder.Child = null;
                }

                currentMap3DBorder = target;

                if (currentMap3DBorder != null)
                {
                    currentMap3DBorder.Child = map3D;
                }
            }
        }

        /// <summary>
        /// Same move for the player's wrapper element. A non-null target needs VideoControl to
        /// exist, because its Wrapper is read here.
        /// </summary>
        private void SetVideoTargetBorder(Border target)
        {
            if (target != currentVideoBorder)
            {
                if (currentVideoBorder != null)
                {
                    currentVideoBorder.Child = null;
                }

                currentVideoBorder = target;

                if (currentVideoBorder != null)
                {
                    currentVideoBorder.Child = VideoControl.Wrapper;
                }
            }
        }

        /// <summary>
        /// Shows the border of the active view and hides the others. In fullscreen, while an
        /// animation runs, the remaining views move into the fullscreen window's overlay borders
        /// when the configuration enables them. The camera and user headers and the compass are
        /// hidden in fullscreen. wasInFullscreen makes sure they are made visible again only after
        /// fullscreen actually ends.
        /// </summary>
        private void arrangeView() {

            if (GARVATROModel.Instance.DataModel.InFullscreen) {
                wasInFullscreen = true;
                CurrentCameraVisibility = Visibility.Collapsed;
                CurrentUserVisibility = Visibility.Collapsed;
                compass.Visibility = Visibility.Hidden;
            } else {
                if (wasInFullscreen == true) {
                    wasInFullscreen = false;
                    CurrentCameraVisibility = Visibility.Visible;
                    CurrentUserVisibility = Visibility.Visible;
                    compass.Visibility = Visibility.Visible;
                }
            }

            // The fullscreen window's model flags are written on every call, even outside
            // fullscreen, for example MiniMapActive is set to false while the 2D map is the main
            // view.
            Fullscreen2 fs = GARVATROModel.Instance.FullScreenWindow;

            if (_ActiveControl == map2D && map2D != null) {
                SetMap2DTargetBorder(map2DBorder);
                map2DBorder.Visibility = Visibility.Visible;
                map2D.BrandVisibility = Visibility.Visible;
                map2D.CopyrightVisibility = Visibility.Visible;

                map3DBorder.Visibility = Visibility.Hidden;

                meVideoBorder.Visibility = Visibility.Hidden;

                fs.Model.MiniMapActive = false;
                fs.Model.MapOverlayActive = false;

				if (GARVATROModel.Instance.DataModel.InFullscreen && GARVATROModel.Instance.DataModel.HasVideo && fs.Model.VideoOverlayVisibleByConfig) {
                    // play overlay

				    if (GARVATROModel.Instance.TrainingController.IsAnimation) {
                        fs.Model.VideoOverlayActive = true;

                        SetVideoTargetBorder(fs.videoOverMapBorder);

                        // The aspect is height over width, and stays 1 while the video size is
                        // unknown. The width is the fullscreen width times VideoOverlayWidth minus
                        // 16. For example, 1920 times 0.25 minus 16 gives 464, a 16:9 video gives
                        // aspect 0.5625 and a height of 261, and the border is set 2 pixels
                        // taller, to 263.
                        double aspect = 1;
                        Size tmpSize = VideoControl.VideoSize;
                        if (tmpSize.Height > 0 && tmpSize.Width > 0) {
                            aspect = tmpSize.Height / tmpSize.Width;
                        }

                        // set player size
                        double aniWidth = fs.RenderSize.Width * (fs.Model.VideoOverlayWidth) - (2 * 8);
                        if (aniWidth > 0) {
                            VideoControl.SetSize(
                                        Math.Round(aniWidth),
                                        Math.Round(aspect * aniWidth)
                                        );
                            // set border height suitable 
                            fs.videoOverMapBorder.Height = Math.Round(aspect * aniWidth) + (1 * 2);
                        }
                    }
				} else {
                    fs.Model.VideoOverlayActive = false;
                }

            } else if (_ActiveControl == map3D && map3D != null) {
                SetMap3DTargetBorder(map3DBorder);
                map3DBorder.Visibility = Visibility.Visible;
                map2DBorder.Visibility = Visibility.Hidden;
                meVideoBorder.Visibility = Visibility.Hidden;

                fs.Model.MapOverlayActive = false;

                if (GARVATROModel.Instance.DataModel.InFullscreen && fs.Model.MiniMapVisibleByConfig && map2D != null) {
                    
                    if (GARVATROModel.Instance.TrainingController.IsAnimation) {
                        fs.Model.MiniMapActive = true;
                        SetMap2DTargetBorder(fs.miniMapBorder);

                        map2D.BrandVisibility = Visibility.Hidden;
                        map2D.CopyrightVisibility = Visibility.Hidden;
                    }
                } else {
                    fs.Model.MiniMapActive = false;
                }


				if (GARVATROModel.Instance.DataModel.InFullscreen && GARVATROModel.Instance.DataModel.HasVideo && fs.Model.VideoOverlayVisibleByConfig) {
                    // play overlay
					if (GARVATROModel.Instance.TrainingController.IsAnimation) {
                        // Same overlay sizing as in the 2D branch, so the video floats over the 3D
                        // map.
                        fs.Model.VideoOverlayActive = true;

                        SetVideoTargetBorder(fs.videoOverMapBorder);

                        double aspect = 1;
                        Size tmpSize = VideoControl.VideoSize;
                        if (tmpSize.Height > 0 && tmpSize.Width > 0) {
                            aspect = tmpSize.Height / tmpSize.Width;
                        }

                        // set player size
                        double aniWidth = fs.RenderSize.Width * (fs.Model.VideoOverlayWidth) - (2 * 8);
                        if (aniWidth > 0) {
                            VideoControl.SetSize(
                                        Math.Round(aniWidth),
                                        Math.Round(aspect * aniWidth)
                                        );
                            // set border height suitable 
                            fs.videoOverMapBorder.Height = Math.Round(aspect * aniWidth) + (1 * 2);
                        }
                    }
				} else {
                    fs.Model.VideoOverlayActive = false;
                }

            } else if (_ActiveControl != null && _ActiveControl == VideoControl.Wrapper) {
                // Puts the video back into the main grid, sized to the whole control.
                SetVideoTargetBorder(mediaGrid);
                meVideoBorder.Visibility = Visibility.Visible;
                map2DBorder.Visibility = Visibility.Hidden;
                map3DBorder.Visibility = Visibility.Hidden;
                fs.Model.VideoOverlayActive = false;

                VideoControl.SetSize(this.RenderSize.Width, this.RenderSize.Height);

                // The 3D map is laid over the video only when the license is valid, the course has
                // a map and a 3D map exists.
                if (GARVATROModel.Instance.DataModel.InFullscreen && fs.Model.MapOverlayVisibleByConfig && GARVATROModel.Instance.DataModel.IsBingLicenseValid == true && GARVATROModel.Instance.TrainingController.CurrentCourse.NoMap == false && map3D != null) {

                    // play overlay
					if (GARVATROModel.Instance.TrainingController.IsAnimation) { 
                        fs.Model.MapOverlayActive = true;

                        SetMap3DTargetBorder(fs.mapOverVideoBorder);
                    }
                } else {
                    fs.Model.MapOverlayActive = false;
                }

                if (GARVATROModel.Instance.DataModel.InFullscreen && fs.Model.MiniMapVisibleByConfig && map2D != null) {
                    // play overlay

					if (GARVATROModel.Instance.TrainingController.IsAnimation) {
                        fs.Model.MiniMapActive = true;

                        SetMap2DTargetBorder(fs.miniMapBorder);

                        map2D.BrandVisibility = Visibility.Hidden;
                        map2D.CopyrightVisibility = Visibility.Hidden;
                    }

                } else {
                    fs.Model.MiniMapActive = false;
                }

            } else {
                // When no known view is active, for example because the chosen map was never
                // created, all three borders are hidden.
                map2DBorder.Visibility = Visibility.Hidden;
                map3DBorder.Visibility = Visibility.Hidden;
                meVideoBorder.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Rearranges only when the value actually changes. UserPositionsChanged assigns it on
        /// every update, so the layout is rebuilt only when the view switches.
        /// </summary>
        public UIElement ActiveControl {
            get {
                return _ActiveControl;
            }
            set {
                if (_ActiveControl != value) {
                    _ActiveControl = value;
                    arrangeView();
                }
            }
        }

        /// <summary>
        /// The 3D map, or null when 3D maps are disabled, before the control has loaded, or after
        /// AppClosed.
        /// </summary>
        public VEMap2 Map3D {
            get { return map3D; }
        }

        /// <summary>
        /// The 2D map, or null when 2D maps are disabled, before the control has loaded, or after
        /// AppClosed.
        /// </summary>
        public PELLERIX.Maps.Map Map2D {
            get { return map2D; }
        }

        /// <summary>
        /// Moves the control into the given grid, removing it from the previous grid first. Setting
        /// the same grid again leaves the grid's children untouched, and null only removes it. Each
        /// set resets InTrainingSelection to false.
        /// </summary>
        public Grid ParentGrid
        {
            get
            {
                return _parentGrid;
            }
            set
            {
                if (_parentGrid == null) {
                    _parentGrid = value;
                    if (value != null) {
                        _parentGrid.Children.Add(this);
                    }
                } else {
                    if (_parentGrid != value)
                    {
                        _parentGrid.Children.Remove(this);
                        _parentGrid = value;
                        if (value != null) {
                            _parentGrid.Children.Add(this);                        
                        }
                    }
                }
                InTrainingSelection = false;
            }
        }

        /// <summary>
        /// Before the 3D map loads, the pan request is stored and the 2D map zooms right away. If
        /// the 2D map is not yet measured, its handlers zoom again later. After loading,
        /// MaxSegmentVisibility is set to -1 for the overview pan, and setCamPosition sets it back
        /// to 50000 when it follows a driver.
        /// </summary>
        public void showPath2D(Box2D box, Double baseheight) {
            if (!_map3DLoaded) {
                panOnLoad = true;
                panToBoxOnLoad = box;
                baseHeightOnLoad = baseheight;
                if (map2D != null) {
                    map2D.zoomToGeo(box);
                }
            } else {
                if (map3D != null) {
                    map3D.MaxSegmentVisibility = -1;
                    Box2 b = new Box2(Wgs84CoordinateReferenceSystem.Instance, new Coordinate2D(box.XMin, box.YMin), new Coordinate2D(box.XMax, box.YMax));
                    map3D.PanToBox(b, baseheight);
                }

                if (map2D != null) {
                    map2D.zoomToGeo(box);
                }
            }
        }

        /// <summary>
        /// Backing delegate for CurrentMapStyleChanged, raised by the CurrentMapStyle setter.
        /// </summary>
        private EventHandler _currentMapStyleChanged;

        public event EventHandler CurrentMapStyleChanged
        {
            add { _currentMapStyleChanged += value; }
            remove { _currentMapStyleChanged -= value; }
        }

        private int _currentMapStyle = 0;

        /// <summary>
        /// Style 0 selects the hybrid 3D style and the Aerial 2D layer, 1 selects road, and 2
        /// selects aerial with the labelled 2D layer. Other values select no named 2D layer. The
        /// value is saved as the configuration's last used style and CurrentMapStyleChanged is
        /// raised. Before the 3D map loads, only the 2D layer changes. Exceptions from the layer
        /// lookup are caught and ignored.
        /// </summary>
        public int CurrentMapStyle
        {
            get
            {
                if (!_map3DLoaded)
                {
                    return mapStyleOnLoad;
                }
                else
                {
                    return _currentMapStyle;
                }
            }
            set
            {
                if (!_map3DLoaded)
                {
                    mapStyleOnLoad = value;
                    _currentMapStyle = value;
                    GARVATROModel.Instance.Configuration.LastUsedMapStyle = mapStyleOnLoad;
                    if (_currentMapStyleChanged != null)
                    {
                        Helper.callDelegate(_currentMapStyleChanged, new object[] { this, null });
                    }
                    if (map2D != null) {
                        if (map2D.MapLayerConfig != null) {
                            try {
                                switch (value) {
                                    case 0:
                                        map2D.SelectedMapLayer = (map2D.MapLayerConfig as MapLayerConfig).getMapLayer("Aerial");
                                        break;
                                    case 1:
                                        map2D.SelectedMapLayer = (map2D.MapLayerConfig as MapLayerConfig).getMapLayer("RoadOnDemand");
                                        break;
                                    case 2:
                                        map2D.SelectedMapLayer = (map2D.MapLayerConfig as MapLayerConfig).getMapLayer("AerialWithLabelsOnDemand");
                                        break;
                                }
                                // Falls back to the first configured layer when the name lookup
                                // returns null.
                                if (map2D.SelectedMapLayer == null) {
                                    map2D.SelectedMapLayer = (map2D.MapLayerConfig as MapLayerConfig).Layers[0];
                                }
                            } catch (Exception) {
                            }
                        }
                    }
                    GARVATROModel.Instance.Configuration.LastUsedMapStyle = mapStyleOnLoad;
                    if (_currentMapStyleChanged != null)
                    {
                        Helper.callDelegate(_currentMapStyleChanged, new object[] { this, null });
                    }
                }
                else
                {
                    // After loading, both maps switch together and _currentMapStyle becomes the
                    // value the getter returns.
                    _currentMapStyle = value;
                    GARVATROModel.Instance.Configuration.LastUsedMapStyle = _currentMapStyle;
                    if (_currentMapStyleChanged != null)
                    {
                        Helper.callDelegate(_currentMapStyleChanged, new object[] { this, null });
                    }
                    try {
                        switch (value) {
                            case 0:
                                if (map3D != null) {
                                    map3D.MapStyle = GARVATRO.BingView.MapStyleEnum.msHybridMap;
                                }
                                if (map2D != null) {
                                    map2D.SelectedMapLayer = (map2D.MapLayerConfig as MapLayerConfig).getMapLayer("Aerial");
                                }
                                break;
                            case 1:
                                if (map3D != null) {
                                    map3D.MapStyle = GARVATRO.BingView.MapStyleEnum.msRoadMap;
                                }
                                if (map2D != null) {
                                    map2D.SelectedMapLayer = (map2D.MapLayerConfig as MapLayerConfig).getMapLayer("RoadOnDemand");
                                }
                                break;
                            case 2:
                                if (map3D != null) {
                                    map3D.MapStyle = GARVATRO.BingView.MapStyleEnum.msAerialMap;
                                }
                                if (map2D != null) {
                                    map2D.SelectedMapLayer = (map2D.MapLayerConfig as MapLayerConfig).getMapLayer("AerialWithLabelsOnDemand");
                                }
                                break;
                        }
                        if (map2D.SelectedMapLayer == null) {
                            map2D.SelectedMapLayer = (map2D.MapLayerConfig as MapLayerConfig).Layers[0];
                        }
                    } catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new empty list on each call.
        /// </summary>
        public List<String> GetCustomMapStyles()
        {
            List<String> retList = new List<String>();
            return retList;
        }

        /// <summary>
        /// Converts line index of the course into 3D vectors, with Y as latitude, X as longitude
        /// and Z as altitude. Each point keeps its DistanceFromStart and is flagged as on track.
        /// Evaluation ranges of type 2 are drawn orange and type 3 violet, the same colours the 2D
        /// map uses, and other types are skipped. If the load fails, the error is traced and the
        /// line stays undrawn.
        /// </summary>
        private void loadLine3D(int index, Course path) {
            List<Point3D> points = path.GetPointsVector3D(index);

            Vector3D[] linePoints = new Vector3D[points.Count];
            Boolean[] onTrack = new Boolean[points.Count];
            Double[] distances = new Double[points.Count];

            for (int p = 0; p < points.Count; p++) {
                Point3D pos = points[p];
                linePoints[p] = LatLonAlt.CreateUsingDegrees(pos.Y, pos.X, pos.Z).GetVector();
                distances[p] = path.getPoint(index, p).DistanceFromStart;
                onTrack[p] = true;
            }

            try {
                var evalRanges = new List<VEMap2.EvaluationRange>();

                if ( path.EvalRanges != null ) {
                    foreach ( var range in path.EvalRanges ) {
                        switch ( range.Type ) {
                            
                            case 2:
                            case 3:
                                evalRanges.Add(

                                    new VEMap2.EvaluationRange {
                                        Color = range.Type == 2 ? System.Drawing.Color.Orange : System.Drawing.Color.Violet,
                                        StartIndex = range.StartIndex,
                                        EndIndex = range.EndIndex, 

                                    }
                                    );

                                break;

                            default:
                                break;
                        }
                    }
                }

                map3D.LoadLine(index, linePoints, onTrack, distances, path.getName(), evalRanges);

            } catch (Exception ex) {
                Trace.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// A null course only clears lastPath. Otherwise the method refreshes the 3D display
        /// settings and, for courses with a map, draws the 3D lines and labels, rebuilds the 2D
        /// objects and updates the start and target labels. It then loads the course's video, or a
        /// preview image when there is no video.
        /// </summary>
        private void setPath(Course path) {

            if (path == null) {
                lastPath = null;
                return;
            }

            Boolean forceReorg = false;

            lastPath = path;

            if ((map3D != null) && _map3DLoaded == true && forceReorg == false ) {
                map3D.ShowTrees = Config.Instance.ShowTrees;
                map3D.ShowShadows = Config.Instance.ShowShadows;
                map3D.ShowBuildings = Config.Instance.ShowBuildings;
                map3D.UseAnisotropicFiltering = Config.Instance.UseAnisotropicFiltering;
                map3D.ShowAtmosphere = Config.Instance.ShowAtmosphere;
                if (Config.Instance.RenderQuality >= 0 && Config.Instance.RenderQuality <= 5) {
                    map3D.Quality = (BingViewWPF.VEMap2.RenderQuality)Config.Instance.RenderQuality;
                }
            }

            if (path.NoMap == false) {

                // The label positions come from the first and last point of the main line. With
                // one point or none, the previous positions and start are kept.
                if (path.getNumberOfPoints(0) > 1) {
                    startLabelPosition = path.getPoint(0, 0).GeoPosition;
                    targetLabelPosition = path.getPoint(0, path.getNumberOfPoints(0) - 1).GeoPosition;
                    // Stored in (Y, X, height) order. setPlayer2D uses start as the initial point
                    // of new 2D markers.
                    start = new Point3D(
                        path.getPoint(0, 0).GeoPosition.Y,
                        path.getPoint(0, 0).GeoPosition.X,
                        path.getPoint(0, 0).Height);
                }

                if (_map3DLoaded == true && map3D != null) {
                    try {
                        if (forceReorg == false) {
                            // The course goes through changeCoordSystem before any 3D line is
                            // built from it.
                            GARVATRO.CourseManager.Manager.changeCoordSystem(path);
                        }

                        if (forceReorg == false) {
                            map3D.ClearSecondary();
                            map3D.ClearRoutePoints();

                            // Route networks show every segment as a secondary line. Route points
                            // are drawn only when selection is enabled, each carrying the ID that
                            // Map3D_RoutePointClick reports.
                            if (path.CourseType == CourseTypes.ctRouteNetwork) {
                                foreach (CourseSegment segment in path.RouteSegments) {

                                    Microsoft.MapPoint.Geometry.VectorMath.Vector3D[] points_array = new Microsoft.MapPoint.Geometry.VectorMath.Vector3D[segment.Points.Count];
                                    for (int index = 0; index < segment.Points.Count; index++) {
                                        CoursePoint segmentPoint = segment.Points[index];
                                        Point3D pos = segmentPoint.GeoPosition3D;
                                        points_array[index] = LatLonAlt.CreateUsingDegrees(pos.Y, pos.X, pos.Z).GetVector();
                                    }
                                    map3D.LoadSecondaryLine(points_array);
                                }

                                if (EnableRoutePointSelection)
                                {
                                    List<RoutePointData> rpData = new List<RoutePointData>();

                                    // Show RoutePoints
                                    foreach (CourseRoutePoint rp in path.RoutePoints)
                                    {
                                        rpData.Add(new RoutePointData(LatLonAlt.CreateUsingDegrees(rp.GeoPosition3D.Y, rp.GeoPosition3D.X, 0), rp.ID));
                                    }

                                    map3D.ShowRoutePoints(rpData);
                                }
                            }
                        }

                        // The bound is inclusive so the main line at index 0 and every alternate
                        // line are drawn.
                        for (int i = 0; i <= path.AlternatePoints.Count; i++) {
                            loadLine3D(i, path);
                        }

                        if (forceReorg == false) {
                            try {
                                map3D.ClearLabels();
                                // Each sign becomes a bitmap rendered at text size 25 with the
                                // label's colours, placed with Y as latitude and X as longitude,
                                // and passed to AddLabelNR with 60. A failure here is traced
                                // without undoing the lines already drawn.
                                if (GARVATROModel.Instance.Configuration.ShowSigns) {
                                    for (int i = 0; i < path.getLabelCount(); i++) {
                                        CourseLabel lab = path.getLabel(i);
                                        WMGeo.Point2D p = lab.Position;
                                        LatLon center = LatLon.CreateUsingDegrees(p.Y, p.X);

                                        System.Drawing.Bitmap bitmap = PositionMarkerRenderer.RenderText(lab.Name, 25, lab.AsSign, Helper.UInt32ToColor(lab.ForegroundColor), Helper.UInt32ToColor(lab.BackgroundColor), Helper.UInt32ToColor(lab.BorderColor));
                                        map3D.AddLabelNR(bitmap, center, 60);
                                    }
                                }
                            } catch (Exception ex) {
                                Trace.TraceError(ex.Message);
                            }
                        }
                    } catch (Exception ex) {
                        Trace.TraceError(ex.Message);
                    }
                }

                if (map2D != null) {                    
                    if (forceReorg == true) {
                        path.PointsMutex.AcquireReaderLock(-1);

                        foreach (GeoObject go in map2D.GeoObjectList) {
                            if (go is LineObject) {
                                LineObject line = go as LineObject;
                                line.removeAllPoints();
                                line.RemoveRanges();
                                foreach (CoursePoint cp in path.Points) {
                                    line.addPoint(PELLERIX.Maps.PointObject.createWaypointGeo(cp.GeoPosition3D, "", line, cp.DistanceFromStart));
                                }

                                List<CourseRange> evalRanges = path.EvalRanges;

                                if (evalRanges != null) {
                                    foreach (CourseRange range in evalRanges) {

                                        Brush stroke = null;
                                        switch (range.Type) {
                                            case 2:
                                                stroke = Brushes.Orange;
                                                break;

                                            case 3:
                                                stroke = Brushes.Violet;
                                                break;

                                            default:
                                                break;
                                        }

                                        if (stroke != null) {
                                            LineRange lr = new LineRange(range.StartIndex, range.EndIndex, range.Type, stroke);
                                            line.addRange(lr);
                                        }

                                    }
                                }

                                line.calculateBoundingBox();
                            }

                        }
                        path.PointsMutex.ReleaseReaderLock();
                    } else {
                        // Clearing the object list also removes the player markers and labels, so
                        // playerList2D and path2D are emptied to stay in step. The empty marker
                        // list then no longer matches the position count, so UserPositionsChanged
                        // recreates the markers on its next pass.
                        map2D.GeoObjectList.Clear();
                        playerList2D.Clear();
                        path2D.Clear();

                        // The course's points are read under its reader lock, which is released
                        // after the lines are built.
                        path.PointsMutex.AcquireReaderLock(-1);
                        // Show Routenetwork if it exists
                        if (path.CourseType == CourseTypes.ctRouteNetwork) {
                            // Each route segment becomes a LineObject carrying its ID and endpoint
                            // IDs, and each route point becomes a POI with its ID, which
                            // Map2D_PreviewMouseUp hit-tests. The network is stroked in red with
                            // alpha 150 out of 255.
                            RouteNetwork rn = new RouteNetwork();
                            foreach (CourseSegment segment in path.RouteSegments) {
                                LineObject line = new LineObject();

                                line.ID = segment.ID;
                                line.StartPointID = segment.StartID;
                                line.EndPointID = segment.EndID;

                                foreach (CoursePoint cp in segment.Points) {
                                    line.addPoint(PELLERIX.Maps.PointObject.createWaypointGeo(cp.GeoPosition3D, "", line, cp.DistanceFromStart));
                                }
                                rn.RouteSegments.Add(line);
                            }

                            // Show RoutePoints
                            foreach (CourseRoutePoint rp in path.RoutePoints) {
                                PointObject po = new PointObject(PointObject.PointType.POI);

                                po.ID = rp.ID;
                                po.Point = rp.GeoPosition3D;

                                rn.RoutePoints.Add(po);
                            }
                            rn.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(150, 255, 0, 0));
                            map2D.GeoObjectList.Add(rn);


                        }

                        // One line per course line, added both to the map and to path2D, so
                        // path2D[i] matches line i. Evaluation ranges are attached only to the
                        // main line.
                        for (int i = 0; i <= path.AlternatePoints.Count; i++) {
                            LineObject line = new LineObject();

                            foreach (CoursePoint cp in i == 0 ? path.Points : path.AlternatePoints[i - 1]) {
                                line.addPoint(PELLERIX.Maps.PointObject.createWaypointGeo(cp.GeoPosition3D, "", line, cp.DistanceFromStart));
                            }

                            if (i == 0) {
                                List<CourseRange> evalRanges = path.EvalRanges;

                                if (evalRanges != null) {
                                    foreach (CourseRange range in evalRanges) {

                                        Brush stroke = null;
                                        switch (range.Type) {
                                            case 2:
                                                stroke = Brushes.Orange;
                                                break;

                                            case 3:
                                                stroke = Brushes.Violet;
                                                break;

                                            default:
                                                break;
                                        }

                                        if (stroke != null) {
                                            LineRange lr = new LineRange(range.StartIndex, range.EndIndex, range.Type, stroke);
                                            line.addRange(lr);
                                        }

                                    }
                                }

                            }


                            line.calculateBoundingBox();
                            map2D.GeoObjectList.Add(line);
                            this.path2D.Add(line);
                        }
                        path.PointsMutex.ReleaseReaderLock();

                        // Labels marked as signs become SignObjects in the label's colours. Other
                        // labels become yellow POIs of size 8 with a black outline. Both use X and
                        // Y in the same order as the course points.
                        if (GARVATROModel.Instance.Configuration.ShowSigns) {
                            for (int i = 0; i < path.getLabelCount(); i++) {
                                CourseLabel lab = path.getLabel(i);
                                if (lab.AsSign) {
                                    SignObject label = new SignObject();
                                    label.Point = new Point3D(lab.Position.X, lab.Position.Y, 0);
                                    label.Stroke = new SolidColorBrush(Helper.UInt32ToColor(lab.BorderColor));
                                    label.StrokeThickness = 1;
                                    label.Fill = new SolidColorBrush(Helper.UInt32ToColor(lab.BackgroundColor));
                                    label.TextColor = new SolidColorBrush(Helper.UInt32ToColor(lab.ForegroundColor));
                                    label.Name = lab.Name;
                                    map2D.GeoObjectList.Add(label);
                                } else {
                                    PointObject label = new PointObject(PointObject.PointType.POI);
                                    label.Point = new Point3D(lab.Position.X, lab.Position.Y, 0);
                                    label.Name = lab.Name;
                                    label.Stroke = Brushes.Black;
                                    label.StrokeThickness = 1;
                                    label.Fill = Brushes.Yellow;
                                    label.POISize = 8;
                                    map2D.GeoObjectList.Add(label);
                                }
                            }
                        }
                    }
                }

                // The clear above removed the old start and target objects, so the labels are
                // added again for the new course.
                updateStartTargetLabels();
            }

            Boolean hasImg = false;

            // Loads the course's video or camera and copies HasVideo to the data model. The
            // pending download item is reset and the no-video image is shown exactly when there is
            // no video.
            if (VideoControl != null && forceReorg == false) {
                VideoControl.LoadVideo(path); //loads video or camera according to settings
                GARVATROModel.Instance.DataModel.HasVideo = VideoControl.HasVideo;
                GARVATROModel.Instance.DataModel.RLVDownloadItem = null;

                noVideoImage.Visibility = VideoControl.HasVideo ? Visibility.Collapsed : Visibility.Visible;

                linkVideo.IsEnabled = path.HasURLToVideo;
                try {
                    // If the URL cannot be parsed, the exception is swallowed and the link keeps
                    // its previous target.
                    linkVideo.NavigateUri = path.HasURLToVideo ? new Uri(path.URLToVideo) : null;
                }catch (Exception ex) {
                }


                if (VideoControl.HasVideo == false) // Show content image if there is any
                {
                    // Uses the first image marked as preview, fetched from its ContentURL or taken
                    // from its embedded bytes. The single decoded frame is copied and frozen, so
                    // it cannot change after it is shown. Any failure ends the search without a
                    // preview.
                    if (path.Images != null) {
                        foreach (CourseImage img in path.Images) {
                            if (img.IsPreview == true) {
                                try {
                                    Byte[] data;

                                    if (!String.IsNullOrEmpty(img.ContentURL)) {                                        
                                        data = CourseThumbRenderer.GetImage(img.ContentURL);
                                    } else {
                                        data = img.Content;
                                    }

                                    MemoryStream ms = new MemoryStream(data);
                                    BitmapSource image = new WriteableBitmap(BitmapDecoder.Create(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None).Frames.Single() as BitmapSource);

                                    image.Freeze();
                                    ms.Dispose();

                                    imVideoPreview.Source = image;
                                    hasImg = true;
                                    break;

                                } catch (Exception ex) {
                                    break;
                                }
                            }
                        }
                    }


                    // A download is offered only when the online list has finished loading, the
                    // control is in training selection, and the course's GUID is not already
                    // queued. The course GUID is lowercased before it is compared with each item's
                    // GUID.
                    if (GARVATROModel.Instance.DataModel.Services.RLVListLoading == false && InTrainingSelection == true) {
                        if (GARVATRO.DataModel.DownloadManager.Instance.Contains(path.GUID.ToString().ToLower()) == false) {
                            foreach (EvvoVan.RLV.RLVItem item in GARVATROModel.Instance.DataModel.Services.RLVList) {
                                if (item.GUID == path.GUID.ToString().ToLower()) {
                                    GARVATROModel.Instance.DataModel.RLVDownloadItem = item;
                                    GARVATROModel.Instance.DataModel.RLVDownloadVideoFilename = path.RLVCourse.VideoFileName;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // The preview label is visible only when an image was decoded. When the course has a
            // video, hasImg stays false.
            if (hasImg == true) {
                lbVideoPreview.Visibility = Visibility.Visible;
            } else {
                lbVideoPreview.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Callback passed to getAvatar together with an AvatarData object. It decodes the avatar,
        /// renders a 128 by 128 marker with it and replaces that driver's image. It does nothing
        /// while the 3D map is not loaded, and traces decoding failures.
        /// </summary>
        public void setAvatarImage(Object data, MemoryStream ms) {
            if (_map3DLoaded == true && map3D != null) {
                    try {
                        AvatarData ad = (AvatarData)data;

                        WriteableBitmap image = new WriteableBitmap(BitmapDecoder.Create(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None).Frames.Single() as BitmapSource);
                        image.Freeze();

                        Bitmap markerBitmap = GARVATRO.Controls.PositionMarkerRenderer.RenderMarkerBitmap2(ad.PlayerNum + 1, 128, 128, image, false, ad.OwnDriver, ad.TeamId, ad.DeviceType);
                        map3D.SetDriverImage(ad.PlayerNum, markerBitmap);

                    } catch (Exception ex) {
                        Trace.WriteLine("AnimationControl::setAvatarImage: " + ex.Message);
                    }

            }
        }

        /// <summary>
        /// Online players with an avatar file name get their avatar asynchronously: the marker is
        /// first drawn without it and later replaced by setAvatarImage. Local users' ImageData is
        /// decoded here, and a failed decode leaves the marker without an avatar. The name label,
        /// when enabled, puts the team in brackets on its own line, so team ABC and name Rider give
        /// "[ABC]" above "Rider".
        /// </summary>
        void setPlayer(int playerNum, Int64 teamID, String teamName, String name, WMGeo.Point2D pos, Boolean ownDriver, GARVATRO.Device.Common.DeviceType devType, Int64 playerOnlineID, String avatarFilename, GARVATRO.Database.User user) {

            if (_map3DLoaded == true && map3D != null) {
                Bitmap avatarBitmap = null;

                BitmapSource avatar = null;

                if (playerOnlineID > 0 && String.IsNullOrEmpty(avatarFilename) == false) {
                    GARVATROModel.Instance.DataModel.Services.getAvatar(new AvatarData() { PlayerNum = playerNum, OwnDriver = ownDriver, TeamId = teamID, DeviceType = devType }, (int)playerOnlineID, 128, 128, avatarFilename, new DataModel.AvatarImage(setAvatarImage));
                } else if (user != null) {
                    if (user.ImageData != null) {
                        try {
                            MemoryStream ms = new MemoryStream(user.ImageData);
                            avatar = new WriteableBitmap(BitmapDecoder.Create(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None).Frames.Single() as BitmapSource);
                            ms.Dispose();
                        } catch (Exception ex) {
                        }
                    }
                }
                    

                Bitmap markerBitmap = GARVATRO.Controls.PositionMarkerRenderer.RenderMarkerBitmap2(playerNum + 1, 128, 128, avatar, false, ownDriver, teamID, devType);

                Bitmap labelBitmap = null;

                if (GARVATROModel.Instance.Configuration.ShowDriverNames) {
                    labelBitmap = GARVATRO.Controls.PositionMarkerRenderer.RenderText(
                        (!String.IsNullOrEmpty(teamName) ? "[" + teamName + "]" + Environment.NewLine : "") +
                            name, 25, false, null, null, null);

                }


                // Y is passed as latitude here, the same order as the labels, which
                // use Y as latitude.
                map3D.SetDriver(playerNum, LatLonAlt.CreateUsingDegrees(pos.Y, pos.X, 0), markerBitmap, avatarBitmap, labelBitmap);
            }
        }

        /// <summary>
        /// Appends a marker only when playerNum is at or beyond the list's length, so a repeated or
        /// lower number adds nothing. The new marker starts at the course start.
        /// </summary>
        private void setPlayer2D(int playerNum, Int64 teamID, String name, Boolean ownUser, GARVATRO.Device.Common.DeviceType devType) {
            if (playerNum >= playerList2D.Count && map2D != null) {
                ImagePointObject s = new ImagePointObject();
                s.Image.Source = PositionMarkerRenderer.RenderMarkerBitmapSource(playerNum + 1, 32, 32, null, true, ownUser, teamID, devType);
                s.ImageSize = new System.Windows.Size(32, 32);

                s.Point = start;

                s.calculateBoundingBox();

                playerList2D.Add(s);
                map2D.GeoObjectList.Add(s);
            }
        }

        /// <summary>
        /// Reports 0 when the 3D map is missing or not loaded.
        /// </summary>
        private int getPlayerCount() {
            if (_map3DLoaded == true && map3D != null) {
                return map3D.GetDriverCount();
            }
            return 0;
        }

        private void hideAll() {
            if (_map3DLoaded == true && map3D != null) {
                map3D.ClearDrivers();
            }
        }

        private void hideAll2D() {
            if (map2D != null) {
                foreach (PointObject ps in playerList2D) {
                    map2D.GeoObjectList.Remove(ps);
                }
                playerList2D.Clear();
            }
        }

        /// <summary>
        /// 3D positions are pushed only when the 3D map is the main view, or when it is shown as
        /// the fullscreen overlay on the video. 2D markers are moved for every ID inside the marker
        /// list, using X and Y.
        /// </summary>
        private void setPlayerPositions(List<VEMap2.DriverPosition> positions) {

            if (_map3DLoaded == true && map3D != null) {

                if ( ActiveControl == map3D 
                    || (ActiveControl == VideoControl.Wrapper && GARVATROModel.Instance.View.IsFullscreenActive == true && GARVATROModel.Instance.FullScreenWindow.Model.MapOverlayVisible == true)
                    ) {
                    map3D.SetDriverPositions(positions);
                }
            }

            foreach (var pos in positions) {
                if (pos.ID < playerList2D.Count) {
                    playerList2D[(int)pos.ID].Point = new Point3D(pos.Position.X, pos.Position.Y, 0);
                }
            }

        }

        public void ResetCamPosition() {
        }

        public void SetConfigCamPosition(double height, double dist, double angle, double pitch, Boolean isEgo, Boolean use2D, bool inDriveDirection) {
            if (use2D) {
                ActiveControl = map2D;
                setCamPosition2D(0, lastDistance, lastLookAt, height, angle, inDriveDirection, lastIndex);
            } else {
                ActiveControl = map3D;
                setCamPosition(0, lastDistance, lastLookAt, height, dist, angle, pitch, isEgo, lastIndex);
            }
        }

        /// <summary>
        /// The look-at point, index and distance are saved before the null check, so
        /// SetConfigCamPosition can reuse them even without a 3D map. MaxSegmentVisibility is set
        /// to 50000 before the camera is placed.
        /// </summary>
        private void setCamPosition(int lineIndex, double distance, WMGeo.Point2D lookat, double height, double dist, double angle, double pitch, Boolean isEgo, int index) {
            lastLookAt = lookat;
            lastIndex = index;
            lastDistance = distance;

            if (map3D == null) {
                return;
            }

            map3D.MaxSegmentVisibility = 50000;

            WMGeo.Point3D drivingDirection1 = lastDrivingDirectionPoint1;
            WMGeo.Point3D drivingDirection2 = lastDrivingDirectionPoint2;

            map3D.SetCamPosition(lineIndex, lookat, height, dist, angle, pitch, isEgo, index, drivingDirection1, drivingDirection2);
        }

        /// <summary>
        /// Resets the 2D map's rotation to 0 before fitting the box, so the overview is not left
        /// rotated from the last 2D camera.
        /// </summary>
        private void setCamPositionOverview(Box2D box) {
            if (map2D != null) {
                map2D.MapAngle = 0;
                map2D.zoomToGeo(box);
            }
        }

        /// <summary>
        /// Without drive direction, the camera's configured angle is used. With it, the map is
        /// rotated so the course heading at the driver points up.
        /// </summary>
        private void setCamPosition2D(int lineIndex, double distance, WMGeo.Point2D lookat, double zoom, double angle, bool inDriveDirection , int index) {
            lastLookAt = lookat;
            lastIndex = index;
            lastDistance = distance;

            double rotateAngle = angle;

            if (map2D != null) {
                if (inDriveDirection == true && GARVATROModel.Instance.TrainingController.CurrentCourse != null) {
                    int countSegsBefore = 0;
                    double lookAtDistance = 20;

                    WMGeo.Point3D posBefore;
                    WMGeo.Point3D posAfter;
                    WMGeo.Point3D position;
                    // Distances are in metres and GetPosition takes kilometres. Beyond 20 m, the
                    // first query is 20 m behind the driver and the second at the driver: at 500 m
                    // that is 0.48 and 0.5. Below 20 m the first query is at the driver and the
                    // second 20 m ahead: at 10 m that is 0.01 and 0.03.
                    if (GARVATROModel.Instance.TrainingController.CurrentCourse.GetPosition(lineIndex, ((distance - ((distance - lookAtDistance) > 0 ? lookAtDistance : 0)) / 1000.0), out countSegsBefore, out posBefore, out position) == true) {
                        int countSegsAfter = 0;

                        if (GARVATROModel.Instance.TrainingController.CurrentCourse.GetPosition(lineIndex, ((distance + ((distance - lookAtDistance) < 0 ? lookAtDistance : 0)) / 1000.0), out countSegsAfter, out posAfter, out position) == true) {
                            WMGeo.Point2D position2 = new WMGeo.Point2D(position.X, position.Y);

                            WMGeo.Vector2D vDiff = new WMGeo.Point2D(posAfter.X, posAfter.Y) - position2;
                            // Atan2 of (dx, dy) gives the heading clockwise from +Y, in degrees. A
                            // vector (1, 0) gives 90, and (-1, 0) gives -90, which the next step
                            // turns into 270.
                            double driveDirection = Math.Atan2(vDiff.X, vDiff.Y) * 180.0 / Math.PI;

                            if (driveDirection < 0) {
                                driveDirection = 360 - Math.Abs(driveDirection);
                            }

                            // The map is turned against the heading: a heading of 90 rotates it by
                            // 270, and 270 rotates it by 90.
                            rotateAngle = 360 - driveDirection;
                        }
                    }
                }

                // The look-at coordinates are rounded to 6 decimals and the angle to 1 decimal
                // before the map moves.
                map2D.moveToGeo(new Point2D(Math.Round(lookat.X, 6), Math.Round(lookat.Y, 6)), zoom, Math.Round(rotateAngle, 1));
            }
        }

        /// <summary>
        /// The 3D marker is placed with Y as latitude and X as longitude. The 2D marker is made
        /// visible and moved to (X, Y).
        /// </summary>
        public void ShowPositionMarker(WMGeo.Point2D pos) {
            if (_map3DLoaded == true && map3D != null) {
                map3D.ShowPositionMarker(LatLon.CreateUsingDegrees(pos.Y, pos.X));
            }

            if (map2D != null) {
                map2D.PositionMarker.Visible = true;
                map2D.PositionMarker.Point = new Point3D(pos.X, pos.Y, 0);
            }
        }
        /// <summary>
        /// The 2D marker is hidden only if it exists.
        /// </summary>
        public void HidePositionMarker() {
            if (_map3DLoaded == true && map3D != null) {
                map3D.HidePositionMarker();
            }
            if (map2D != null && map2D.PositionMarker != null) {
                map2D.PositionMarker.Visible = false;
            }
        }


        /// <summary>
        /// Set by setPath from the first and last course points, or through SetStartLabelPosition
        /// and SetTargetLabelPosition.
        /// </summary>
        private WMGeo.Point2D startLabelPosition;
        private WMGeo.Point2D targetLabelPosition;

        /// <summary>
        /// 2D label objects added by the last label update, kept so the next update can remove
        /// them.
        /// </summary>
        private PELLERIX.Maps.TextPointObject startTP = null;
        private PELLERIX.Maps.TextPointObject targetTP = null;

        public void SetStartLabelPosition(WMGeo.Point2D pos) {
            this.startLabelPosition = pos;
            updateStartTargetLabels();
        }

        public void SetTargetLabelPosition(WMGeo.Point2D pos) {
            this.targetLabelPosition = pos;
            updateStartTargetLabels();
        }

        /// <summary>
        /// Both positions are converted to UTM in the current zone, so their distance is in metres.
        /// When they are less than 50 m apart, one combined start/target label is shown, and
        /// otherwise separate start and target labels. For example, points 30 m apart get one
        /// label. Old labels are removed before new ones are added on both maps.
        /// </summary>
        private void updateStartTargetLabels() {
            WMGeo.Point2D startLabelUTM = CoordConvert.GeoToUTM(startLabelPosition, CoordConvert.CurrentUTMZone);
            WMGeo.Point2D targetLabelUTM = CoordConvert.GeoToUTM(targetLabelPosition, CoordConvert.CurrentUTMZone);

            if (_map3DLoaded == true) {

                if (startActor != null) {
                    map3D.RemoveLabel(startActor);
                }

                if (targetActor != null) {
                    map3D.RemoveLabel(targetActor);
                }

                startActor = null;
                targetActor = null;

                if ((startLabelUTM - targetLabelUTM).getNorm() < 50) {
                    Bitmap startLabelBitmap = GARVATRO.Controls.PositionMarkerRenderer.RenderText((string)Application.Current.Resources["Label_StartTarget"], 30, false, null, null, null);
                    if (startLabelBitmap != null) {
                        // 3D labels are rendered at text size 30 and passed to AddLabel with 80.
                        // The returned actors are kept so the next update can remove them.
                        startActor = map3D.AddLabel(startLabelBitmap, LatLon.CreateUsingDegrees(startLabelPosition.Y, startLabelPosition.X), 80);
                    }
                } else {
                    Bitmap startLabelBitmap = GARVATRO.Controls.PositionMarkerRenderer.RenderText((string)Application.Current.Resources["Label_Start"], 30, false, null, null, null);
                    if (startLabelBitmap != null) {
                        startActor = map3D.AddLabel(startLabelBitmap, LatLon.CreateUsingDegrees(startLabelPosition.Y, startLabelPosition.X), 80);
                    }
                    startLabelBitmap = GARVATRO.Controls.PositionMarkerRenderer.RenderText((string)Application.Current.Resources["Label_Target"], 30, false, null, null, null);
                    if (startLabelBitmap != null) {
                        targetActor = map3D.AddLabel(startLabelBitmap, LatLon.CreateUsingDegrees(targetLabelPosition.Y, targetLabelPosition.X), 80);
                    }
                }
            }

            if (map2D != null) {
                TextPointObject lastStartObj = null;
                TextPointObject lastTargetObj = null;

                if (startTP != null) {
                    map2D.GeoObjectList.Remove(startTP);
                }

                if (targetTP != null) {
                    map2D.GeoObjectList.Remove(targetTP);
                }

                if ((startLabelUTM - targetLabelUTM).getNorm() < 50) {

                    // 2D labels are bold white text with a black outline, using the configured
                    // start/target font size.
                    TextPointObject desc = new TextPointObject();
                    desc.Point = new Point3D(startLabelPosition.X, startLabelPosition.Y, 0);
                    desc.Label = new Label();
                    desc.Label.Content = (string)Application.Current.Resources["Label_StartTarget"];
                    desc.Label.FontSize = GARVATROModel.Instance.FontSizes.StartTargetLabelFontSize;
                    desc.Label.FontWeight = FontWeights.Bold;
                    desc.Stroke = Brushes.Black;
                    desc.StrokeThickness = 1;
                    desc.Fill = Brushes.White;
                    desc.Outline = true;
                    desc.Center = new Point2D(0.5, 1.0); // AnchorPoint is on bottom
                    map2D.GeoObjectList.Add(desc);
                    lastStartObj = desc;

                    lastTargetObj = null;
                } else {

                    TextPointObject desc = new TextPointObject();
                    desc.Point = new Point3D(startLabelPosition.X, startLabelPosition.Y, 0);
                    desc.Label = new Label();
                    desc.Label.Content = (string)Application.Current.Resources["Label_Start"];
                    desc.Label.FontSize = GARVATROModel.Instance.FontSizes.StartTargetLabelFontSize;
                    desc.Label.FontWeight = FontWeights.Bold;
                    desc.Stroke = Brushes.Black;
                    desc.StrokeThickness = 1;
                    desc.Fill = Brushes.White;
                    desc.Outline = true;
                    desc.Center = new Point2D(0.5, 1.0); // AnchorPoint is on bottom
                    map2D.GeoObjectList.Add(desc);
                    lastStartObj = desc;

                    desc = new TextPointObject();
                    desc.Point = new Point3D(targetLabelPosition.X, targetLabelPosition.Y, 0);
                    desc.Label = new Label();
                    desc.Label.Content = (string)Application.Current.Resources["Label_Target"];
                    desc.Label.FontSize = GARVATROModel.Instance.FontSizes.StartTargetLabelFontSize;
                    desc.Label.FontWeight = FontWeights.Bold;
                    desc.Stroke = Brushes.Black;
                    desc.StrokeThickness = 1;
                    desc.Fill = Brushes.White;
                    desc.Outline = true;
                    desc.Center = new Point2D(0.5, 1.0); // AnchorPoint is on bottom
                    map2D.GeoObjectList.Add(desc);
                    lastTargetObj = desc;
                }

                // In the combined case targetTP becomes null, since only the start object was
                // added.
                startTP = lastStartObj;
                targetTP = lastTargetObj;
            }
        }

        /// <summary>
        /// The last course passed to setPath, or null after a null course.
        /// </summary>
        private Course lastPath = null;

        /// <summary>
        /// setPath offers an online video download only while this is true. The ParentGrid setter
        /// resets it to false.
        /// </summary>
        public Boolean InTrainingSelection = false;

        /// <summary>
        /// Look-at point, course index and distance from the last camera move. SetConfigCamPosition
        /// reuses them when a camera is chosen from the configuration.
        /// </summary>
        private WMGeo.Point2D lastLookAt;
        private int lastIndex;
        private double lastDistance;
        private WMGeo.Point3D lastDrivingDirectionPoint1;
        private WMGeo.Point3D lastDrivingDirectionPoint2;

        /// <summary>
        /// 3D label actors from the last label update, removed before new labels are added.
        /// </summary>
        private BingView.LabelActor startActor = null;
        private BingView.LabelActor targetActor = null;

        /// <summary>
        /// Opens the link's absolute URI through Process.Start and ignores any failure. Marking the
        /// event as handled stops the hyperlink from navigating inside the application as well.
        /// </summary>
        private void linkVideo_RequestNavigate(object sender, RequestNavigateEventArgs e) {
            try {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            } catch (Exception ex) {

            }
            e.Handled = true;
        }




    }

}
