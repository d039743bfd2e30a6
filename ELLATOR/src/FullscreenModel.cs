/*
 * Holds the fullscreen view's layout settings for ten display elements: for each, a dock position,
 * an opacity and a visibility flag from the saved configuration, plus width, height or a size type
 * for some of them. LoadFromConfig copies a list of Database.UserView records into the properties.
 * GetConfig builds that list back from the fields, so the two form a round trip through the same
 * record slots. Eight elements also carry a runtime Active flag, and each of their Visible
 * properties is true only when both Active and VisibleByConfig are true. SetProgramActive clears
 * every Active flag. User status and clock have no Active flag and no Visible property.
 */
using static GARVATRO.Database.Common;
using System.Collections.Generic;
using System.Security.Policy;
using System.Windows;

namespace GARVATRO
{
    /// <summary>
    /// Each public setter stores the value and then calls the base class's OnPropertyChanged with
    /// the property name, so bound views can follow changes.
    /// </summary>
    public class FullscreenModel : PELLERIX.Common.PropertyNotifyBase
    {
        /// <summary>
        /// Runtime switches, all false at start, so none of the eight Visible properties is true
        /// until code sets the matching Active flag.
        /// </summary>
        private bool _raceRankingActive = false;
        private bool _miniMapActive = false;
        private bool _courseGraphActive = false;
        private bool _videoOverlayActive = false;
        private bool _mapOverlayActive = false;
        private bool _compassActive = false;
        private bool _usernameActive = false;
        private bool _cameraActive = false;

        /// <summary>
        /// Default dock positions used until LoadFromConfig runs. User status uses its own
        /// FullscreenUserStatusDockType, while the other nine elements share
        /// FullscreenLayoutDockType.
        /// </summary>
        private FullscreenUserStatusDockType _userStatusDock = FullscreenUserStatusDockType.dtBottom;
        private FullscreenLayoutDockType _raceRankingDock = FullscreenLayoutDockType.dtTopLeft;
        private FullscreenLayoutDockType _miniMapDock = FullscreenLayoutDockType.dtTopRight;
        private FullscreenLayoutDockType _courseGraphDock = FullscreenLayoutDockType.dtBottomRight;
        private FullscreenLayoutDockType _videoOverlayDock = FullscreenLayoutDockType.dtBottomLeft;
        private FullscreenLayoutDockType _mapOverlayDock = FullscreenLayoutDockType.dtBottomLeft;
        private FullscreenLayoutDockType _compassDock = FullscreenLayoutDockType.dtTopRight;
        private FullscreenLayoutDockType _usernameDock = FullscreenLayoutDockType.dtTopRight;
        private FullscreenLayoutDockType _cameraDock = FullscreenLayoutDockType.dtTopLeft;
        private FullscreenLayoutDockType _clockDock = FullscreenLayoutDockType.dtTopCenter;

        /// <summary>
        /// Mini-map sizing. The size type travels in the record's LineNum slot, and width and
        /// height travel in ColWidth and LineHeight.
        /// </summary>
        private FullscreenLayoutSizeType _miniMapSizeType = FullscreenLayoutSizeType.stByLayoutSquared;
        private double _miniMapWidth = 0.2;
        private double _miniMapHeight = 0.2;

        /// <summary>
        /// Only the course graph, the map overlay and the mini-map keep both a width and a height.
        /// The video overlay and the compass keep only a width, and the other elements keep none.
        /// </summary>
        private double _courseGraphWidth = 0.3;
        private double _courseGraphHeight = 0.25;

        private double _videoOverlayWidth = 0.3;
        private double _mapOverlayWidth = 0.3;
        private double _mapOverlayHeight = 0.25;

        private double _compassWidth = 0.08;

        // default values
        private bool _userStatusVisibleByConfig = true;
        /// <summary>
        /// Configuration visibility flags, all true by default. They are ANDed with the Active
        /// flags in the Visible properties, so a false value here hides an element even while it is
        /// active.
        /// </summary>
        private bool _raceRankingVisibleByConfig = true;
        private bool _miniMapVisibleByConfig = true;
        private bool _courseGraphVisibleByConfig = true;
        private bool _videoOverlayVisibleByConfig = true;
        private bool _mapOverlayVisibleByConfig = true;
        private bool _compassVisibleByConfig = true;
        private bool _usernameVisibleByConfig = true;
        private bool _cameraVisibleByConfig = true;
        private bool _clockVisibleByConfig = true;

        /// <summary>
        /// Default opacities: race ranking, course graph and compass start at 0.8, and the rest
        /// start at 1.0.
        /// </summary>
        private double _userStatusOpacity = 1.0;
        private double _raceRankingOpacity = 0.8;
        private double _miniMapOpacity = 1.0;
        private double _courseGraphOpacity = 0.8;
        private double _videoOverlayOpacity = 1.0;
        private double _mapOverlayOpacity = 1.0;
        private double _compassOpacity = 0.8;
        private double _usernameOpacity = 1.0;
        private double _cameraOpacity = 1.0;
        private double _clockOpacity = 1.0;

        /// <summary>
        /// Does nothing beyond the field initializers, so a fresh instance always holds the
        /// defaults above. LoadFromConfig relies on this to supply a default configuration.
        /// </summary>
        public FullscreenModel()
        {
        }

        /// <summary>
        /// Applies each record to the properties selected by its ElementType. Elements with no
        /// record keep their current values. If two records share a type, the later one wins. Types
        /// not listed in the switch are ignored. A null list throws at the Count check. Every
        /// assignment goes through a setter, so each one raises its change notifications.
        /// </summary>
        public void LoadFromConfig(List<Database.UserView> uvl)
        {
            // An empty list stands for "nothing saved yet" and is replaced by the full default
            // set.
            if (uvl.Count == 0)
            {
                // A new instance is used instead of this one, so the list carries the
                // field-initializer defaults and not this object's current values. For example,
                // CompassWidth becomes 0.08 even if this instance held 0.15.
                FullscreenModel m = new FullscreenModel();
                uvl = m.GetConfig();
            }
            foreach (var uv in uvl)
            {
                switch (uv.ElementType)
                {
                    case ElementType.etCamera:
                        // The int cast accepts any number, so the stored ColNum must match the
                        // enum's member values for the dock to mean anything.
                        CameraDock = (FullscreenLayoutDockType)uv.ColNum;
                        CameraVisibleByConfig = uv.Visible;
                        CameraOpacity = uv.Opacity;
                        break;
                    case ElementType.etClock:
                        ClockDock = (FullscreenLayoutDockType)uv.ColNum;
                        ClockVisibleByConfig = uv.Visible;
                        ClockOpacity = uv.Opacity;
                        break;
                    case ElementType.etCompass:
                        CompassDock = (FullscreenLayoutDockType)uv.ColNum;
                        CompassVisibleByConfig = uv.Visible;
                        // Only the compass, the map overlay, the mini-map, the course graph and
                        // the video overlay read ColWidth. For the others the value GetConfig
                        // writes there is 0 and is ignored on load.
                        CompassWidth = uv.ColWidth;
                        CompassOpacity = uv.Opacity;
                        break;
                    case ElementType.etMapOverlay:
                        MapOverlayDock = (FullscreenLayoutDockType)uv.ColNum;
                        MapOverlayVisibleByConfig = uv.Visible;
                        MapOverlayWidth = uv.ColWidth;
                        MapOverlayHeight = uv.LineHeight;
                        MapOverlayOpacity = uv.Opacity;
                        break;
                    case ElementType.etMiniMap:
                        MiniMapDock = (FullscreenLayoutDockType)uv.ColNum;
                        // LineNum is used only by the mini-map, where it holds the size type.
                        // GetConfig writes 0 there for every other element.
                        MiniMapSizeType = (FullscreenLayoutSizeType)uv.LineNum;
                        MiniMapHeight = uv.LineHeight;
                        MiniMapWidth = uv.ColWidth;
                        MiniMapVisibleByConfig = uv.Visible;
                        MiniMapOpacity = uv.Opacity;
                        break;
                    case ElementType.etCourseGraph:
                        CourseGraphDock = (FullscreenLayoutDockType)uv.ColNum;
                        CourseGraphHeight = uv.LineHeight;
                        CourseGraphWidth = uv.ColWidth;
                        CourseGraphVisibleByConfig = uv.Visible;
                        CourseGraphOpacity = uv.Opacity;
                        break;
                    case ElementType.etRaceRanking:
                        RaceRankingDock = (FullscreenLayoutDockType)uv.ColNum;
                        RaceRankingVisibleByConfig = uv.Visible;
                        RaceRankingOpacity = uv.Opacity;
                        break;
                    case ElementType.etUserName:
                        UsernameDock = (FullscreenLayoutDockType)uv.ColNum;
                        UsernameVisibleByConfig = uv.Visible;
                        UsernameOpacity = uv.Opacity;
                        break;
                    case ElementType.etUserStatus:
                        // The cast here targets the user-status enum, not the layout enum used by
                        // the other cases.
                        UserStatusDock = (FullscreenUserStatusDockType)uv.ColNum;
                        UserStatusVisibleByConfig = uv.Visible;
                        UserStatusOpacity = uv.Opacity;
                        break;
                    case ElementType.etVideoOverlay:
                        VideoOverlayDock = (FullscreenLayoutDockType)uv.ColNum;
                        VideoOverlayWidth = uv.ColWidth;
                        VideoOverlayVisibleByConfig = uv.Visible;
                        VideoOverlayOpacity = uv.Opacity;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns one record per element, ten in all, built directly from the fields, so no change
        /// notification is raised. The constructor arguments are given in this order: type, height,
        /// size type, dock, width, visible, opacity. Slots that an element does not use get 0.
        /// LoadFromConfig reads LineHeight, LineNum, ColNum and ColWidth for the same elements.
        /// </summary>
        public List<Database.UserView> GetConfig()
        {
            return new List<Database.UserView>
            {
                new Database.UserView(ElementType.etUserStatus, 0, 0, (int)_userStatusDock, 0, _userStatusVisibleByConfig, _userStatusOpacity),
                new Database.UserView(ElementType.etRaceRanking, 0, 0, (int)_raceRankingDock, 0, _raceRankingVisibleByConfig, _raceRankingOpacity),
                new Database.UserView(ElementType.etMiniMap, _miniMapHeight, (int)_miniMapSizeType, (int)_miniMapDock, _miniMapWidth ,_miniMapVisibleByConfig, _miniMapOpacity),
                new Database.UserView(ElementType.etCourseGraph, _courseGraphHeight, 0, (int)_courseGraphDock, _courseGraphWidth, _courseGraphVisibleByConfig, _courseGraphOpacity),
                new Database.UserView(ElementType.etVideoOverlay, 0, 0, (int)_videoOverlayDock, _videoOverlayWidth, _videoOverlayVisibleByConfig, _videoOverlayOpacity),
                new Database.UserView(ElementType.etMapOverlay, _mapOverlayHeight, 0, (int)_mapOverlayDock, _mapOverlayWidth,  _mapOverlayVisibleByConfig, _mapOverlayOpacity),
                new Database.UserView(ElementType.etCompass, 0, 0, (int)_compassDock, _compassWidth, _compassVisibleByConfig, _compassOpacity),
                new Database.UserView(ElementType.etUserName, 0, 0, (int)_usernameDock, 0, _usernameVisibleByConfig, _usernameOpacity),
                new Database.UserView(ElementType.etCamera, 0, 0, (int)_cameraDock, 0, _cameraVisibleByConfig, _cameraOpacity),
                new Database.UserView(ElementType.etClock, 0, 0, (int)_clockDock, 0, _clockVisibleByConfig, _clockOpacity),
            };
        }

        /// <summary>
        /// Clears all eight Active flags, so all eight Visible properties become false whatever the
        /// configuration flags say. User status and clock have no Active flag and are left
        /// untouched. Each assignment raises both the Active and the Visible notification.
        /// </summary>
        public void SetProgramActive()
        {
            RaceRankingActive = false;
            UsernameActive = false;
            CameraActive = false;
            MiniMapActive = false;
            CourseGraphActive = false;
            VideoOverlayActive = false;
            MapOverlayActive = false;
            CompassActive = false;
        }
        /// <summary>
        /// Dock setters raise the notification even when the new value equals the old one.
        /// </summary>
        public FullscreenUserStatusDockType UserStatusDock { get { return _userStatusDock; } set { _userStatusDock = value; OnPropertyChanged("UserStatusDock"); } }
        public FullscreenLayoutDockType RaceRankingDock { get { return _raceRankingDock; } set { _raceRankingDock = value; OnPropertyChanged("RaceRankingDock"); } }
        public FullscreenLayoutDockType MiniMapDock { get { return _miniMapDock; } set { _miniMapDock = value; OnPropertyChanged("MiniMapDock"); } }
        public FullscreenLayoutDockType CourseGraphDock { get { return _courseGraphDock; } set { _courseGraphDock = value; OnPropertyChanged("CourseGraphDock"); } }
        public FullscreenLayoutDockType VideoOverlayDock { get { return _videoOverlayDock; } set { _videoOverlayDock = value; OnPropertyChanged("VideoOverlayDock"); } }
        public FullscreenLayoutDockType MapOverlayDock { get { return _mapOverlayDock; } set { _mapOverlayDock = value; OnPropertyChanged("MapOverlayDock"); } }
        public FullscreenLayoutDockType CompassDock { get { return _compassDock; } set { _compassDock = value; OnPropertyChanged("CompassDock"); } }
        public FullscreenLayoutDockType UsernameDock { get { return _usernameDock; } set { _usernameDock = value; OnPropertyChanged("UsernameDock"); } }
        public FullscreenLayoutDockType CameraDock { get { return _cameraDock; } set { _cameraDock = value; OnPropertyChanged("CameraDock"); } }
        public FullscreenLayoutDockType ClockDock { get { return _clockDock; } set { _clockDock = value; OnPropertyChanged("ClockDock"); } }

        /// <summary>
        /// The size type and dimensions raise only their own names, because no computed property
        /// depends on them.
        /// </summary>
        public FullscreenLayoutSizeType MiniMapSizeType { get { return _miniMapSizeType; } set { _miniMapSizeType = value; OnPropertyChanged("MiniMapSizeType"); } }
        public double MiniMapWidth { get { return _miniMapWidth; } set { _miniMapWidth = value; OnPropertyChanged("MiniMapWidth"); } }
        public double MiniMapHeight { get { return _miniMapHeight; } set { _miniMapHeight = value; OnPropertyChanged("MiniMapHeight"); } }

        public double CourseGraphWidth { get { return _courseGraphWidth; } set { _courseGraphWidth = value; OnPropertyChanged("CourseGraphWidth"); } }
        public double CourseGraphHeight { get { return _courseGraphHeight; } set { _courseGraphHeight = value; OnPropertyChanged("CourseGraphHeight"); } }

        public double VideoOverlayWidth { get { return _videoOverlayWidth; } set { _videoOverlayWidth = value; OnPropertyChanged("VideoOverlayWidth"); } }
        public double MapOverlayWidth { get { return _mapOverlayWidth; } set { _mapOverlayWidth = value; OnPropertyChanged("MapOverlayWidth"); } }
        public double MapOverlayHeight { get { return _mapOverlayHeight; } set { _mapOverlayHeight = value; OnPropertyChanged("MapOverlayHeight"); } }

        public double CompassWidth { get { return _compassWidth; } set { _compassWidth = value; OnPropertyChanged("CompassWidth"); } }

        /// <summary>
        /// User status and clock raise only their own name because they have no Visible
        /// counterpart. The other eight also raise their Visible name, since that value is derived
        /// from this flag.
        /// </summary>
        public bool UserStatusVisibleByConfig { get { return _userStatusVisibleByConfig; } set { _userStatusVisibleByConfig = value; OnPropertyChanged("UserStatusVisibleByConfig"); } }
        public bool RaceRankingVisibleByConfig { get { return _raceRankingVisibleByConfig; } set { _raceRankingVisibleByConfig = value; OnPropertyChanged("RaceRankingVisibleByConfig"); OnPropertyChanged("RaceRankingVisible"); } }
        public bool MiniMapVisibleByConfig { get { return _miniMapVisibleByConfig; } set { _miniMapVisibleByConfig = value; OnPropertyChanged("MiniMapVisibleByConfig"); OnPropertyChanged("MiniMapVisible"); } }
        public bool CourseGraphVisibleByConfig { get { return _courseGraphVisibleByConfig; } set { _courseGraphVisibleByConfig = value; OnPropertyChanged("CourseGraphVisibleByConfig"); OnPropertyChanged("CourseGraphVisible"); } }
        public bool VideoOverlayVisibleByConfig { get { return _videoOverlayVisibleByConfig; } set { _videoOverlayVisibleByConfig = value; OnPropertyChanged("VideoOverlayVisibleByConfig"); OnPropertyChanged("VideoOverlayVisible");  } }
        public bool MapOverlayVisibleByConfig { get { return _mapOverlayVisibleByConfig; } set { _mapOverlayVisibleByConfig = value; OnPropertyChanged("MapOverlayVisibleByConfig"); OnPropertyChanged("MapOverlayVisible"); } }
        public bool CompassVisibleByConfig { get { return _compassVisibleByConfig; } set { _compassVisibleByConfig = value; OnPropertyChanged("CompassVisibleByConfig"); OnPropertyChanged("CompassVisible"); } }
        public bool UsernameVisibleByConfig { get { return _usernameVisibleByConfig; } set { _usernameVisibleByConfig = value; OnPropertyChanged("UsernameVisibleByConfig"); OnPropertyChanged("UsernameVisible"); } }
        public bool CameraVisibleByConfig { get { return _cameraVisibleByConfig; } set { _cameraVisibleByConfig = value; OnPropertyChanged("CameraVisibleByConfig"); OnPropertyChanged("CameraVisible"); } }
        public bool ClockVisibleByConfig { get { return _clockVisibleByConfig; } set { _clockVisibleByConfig = value; OnPropertyChanged("ClockVisibleByConfig"); } }

        /// <summary>
        /// Like the configuration flags, each Active setter also raises the matching Visible name.
        /// Otherwise a bound view would keep a stale Visible value.
        /// </summary>
        public bool RaceRankingActive { get { return _raceRankingActive; } set { _raceRankingActive = value; OnPropertyChanged("RaceRankingActive"); OnPropertyChanged("RaceRankingVisible"); } }
        public bool MiniMapActive { get { return _miniMapActive; } set { _miniMapActive = value; OnPropertyChanged("MiniMapActive"); OnPropertyChanged("MiniMapVisible"); } }
        public bool CourseGraphActive { get { return _courseGraphActive; } set { _courseGraphActive = value; OnPropertyChanged("CourseGraphActive"); OnPropertyChanged("CourseGraphVisible"); } }
        public bool VideoOverlayActive { get { return _videoOverlayActive; } set { _videoOverlayActive = value; OnPropertyChanged("VideoOverlayActive"); OnPropertyChanged("VideoOverlayVisible"); } }
        public bool MapOverlayActive { get { return _mapOverlayActive; } set { _mapOverlayActive = value; OnPropertyChanged("MapOverlayActive"); OnPropertyChanged("MapOverlayVisible"); } }
        public bool CompassActive { get { return _compassActive; } set { _compassActive = value; OnPropertyChanged("CompassActive"); OnPropertyChanged("CompassVisible"); } }
        public bool UsernameActive { get { return _usernameActive; } set { _usernameActive = value; OnPropertyChanged("UsernameActive"); OnPropertyChanged("UsernameVisible"); } }
        public bool CameraActive { get { return _cameraActive; } set { _cameraActive = value; OnPropertyChanged("CameraActive"); OnPropertyChanged("CameraVisible"); } }

        /// <summary>
        /// Computed on each read and never stored. For example, MiniMapActive true with
        /// MiniMapVisibleByConfig false gives false. Change notifications for these names come only
        /// from the two setters that feed each one.
        /// </summary>
        public bool RaceRankingVisible { get { return _raceRankingActive && _raceRankingVisibleByConfig; } }
        public bool MiniMapVisible { get { return _miniMapActive && _miniMapVisibleByConfig; } }
        public bool CourseGraphVisible { get { return _courseGraphActive && _courseGraphVisibleByConfig; } }
        public bool VideoOverlayVisible { get { return _videoOverlayActive && _videoOverlayVisibleByConfig; } }
        public bool MapOverlayVisible { get { return _mapOverlayActive && _mapOverlayVisibleByConfig; } }
        public bool CompassVisible { get { return _compassActive && _compassVisibleByConfig; } }
        public bool UsernameVisible { get { return _usernameVisibleByConfig && _usernameActive; } }
        public bool CameraVisible { get { return _cameraActive && _cameraVisibleByConfig; } }

        /// <summary>
        /// Opacities are stored as given. LoadFromConfig copies the record's Opacity into them
        /// without clamping.
        /// </summary>
        public double UserStatusOpacity { get { return _userStatusOpacity; } set { _userStatusOpacity = value; OnPropertyChanged("UserStatusOpacity"); } }
        public double RaceRankingOpacity { get { return _raceRankingOpacity; } set { _raceRankingOpacity = value; OnPropertyChanged("RaceRankingOpacity"); } }
        public double MiniMapOpacity { get { return _miniMapOpacity; } set { _miniMapOpacity = value; OnPropertyChanged("MiniMapOpacity"); } }
        public double CourseGraphOpacity { get { return _courseGraphOpacity; } set { _courseGraphOpacity = value; OnPropertyChanged("CourseGraphOpacity"); } }
        public double VideoOverlayOpacity { get { return _videoOverlayOpacity; } set { _videoOverlayOpacity = value; OnPropertyChanged("VideoOverlayOpacity"); } }
        public double MapOverlayOpacity { get { return _mapOverlayOpacity; } set { _mapOverlayOpacity = value; OnPropertyChanged("MapOverlayOpacity"); } }
        public double CompassOpacity { get { return _compassOpacity; } set { _compassOpacity = value; OnPropertyChanged("CompassOpacity"); } }
        public double UsernameOpacity { get { return _usernameOpacity; } set { _usernameOpacity = value; OnPropertyChanged("UsernameOpacity"); } }
        public double CameraOpacity { get { return _cameraOpacity; } set { _cameraOpacity = value; OnPropertyChanged("CameraOpacity"); } }
        public double ClockOpacity { get { return _clockOpacity; } set { _clockOpacity = value; OnPropertyChanged("ClockOpacity"); } }
    }
}
