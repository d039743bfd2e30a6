/*
 * Holds the display and tracking state of one participant: name, team, distance, speed, device
 * type, avatar file and linked User, plus a 2D position and a UTM position. Distance, Username,
 * TeamShortName and DriveDirection raise change notifications through PropertyNotifyBase. The
 * position setters raise no notification and only set the PositionChanged flag, which a caller
 * reads and then clears with ResetPositionChanged. The remaining properties are plain fields with
 * no notification.
 */
using GARVATRO.Database;
using static GARVATRO.Device.Common;
using WMGeo;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    public class UserPosition : PropertyNotifyBase
    {
        private int _valueIndex;
        private int _userIndex;
        private int _lastCourseIndex;
        private string username;
        private string _teamShortName;
        private long _teamID;
        private double _distance;
        private double _curSpeed;
        private bool _markAsOwnUser;
        private bool _isInShadown;
        private long _onlineUserID;
        private Point2D _position;
        private int altLineIndex;
        private Point3D _utmPosition;
        private DeviceType _devType;
        private string _avatarFilename;
        private User _user;
        private bool _posChanged;
        private double _driveDirection;

        /// <summary>
        /// Distance and speed start at zero, OnlineUserID at -1, AvatarFilename as an empty string
        /// and PositionChanged as false, so the starting positions do not count as a change.
        /// </summary>
        public UserPosition(int index,
                            string name, 
                            long teamID, 
                            string teamShortName, 
                            Point2D startPosition, 
                            int vIndex,
                            Point3D utmStartPosition,
                            DeviceType devType, 
                            User user)
        {
            _userIndex = index;
            _lastCourseIndex = 0;
            username = name;
            _teamShortName = teamShortName;
            _teamID = teamID;
            _distance = 0;
            _curSpeed = 0;
            _valueIndex = vIndex;
            _position = startPosition;
            _markAsOwnUser = false;
            _isInShadown = false;
            _onlineUserID = -1;
            altLineIndex = 0;
            _utmPosition = utmStartPosition;

            _devType = devType;
            _avatarFilename = "";

            _user = user;
        }

        /// <summary>
        /// Only a different value notifies, and it notifies DistanceConverted as well, because that
        /// value is derived from this one.
        /// </summary>
        public double Distance 
        { 
            get 
            { 
                return _distance; 
            } 
            set 
            {
                if (value != _distance)
                {
                    _distance = value;
                    OnPropertyChanged("Distance");
                    OnPropertyChanged("DistanceConverted");
                }
            } 
        }

        /// <summary>
        /// Divides Distance by 1000 and, when a current user is set, passes the result to that
        /// user's getDistance; with Distance 2500 the value is 2.5 before conversion. It has no
        /// field of its own, so it refreshes only through the Distance setter's notification.
        /// </summary>
        public double DistanceConverted
        {
            get
            {
                if (GARVATRODataModel.Instance.CurrentUser != null)
                    return GARVATRODataModel.Instance.CurrentUser.getDistance(_distance / 1000.0);
                return _distance / 1000.0;
            }
        }

        public string Username
        {
            get { return username; }
            // Notifies on every assignment, even when the name is unchanged.
            set
            {
                username = value;
                OnPropertyChanged("Username");
            }
        }

        public string TeamShortName
        {
            get { return _teamShortName; }
            // Like Username, this notifies on every assignment, changed or not.
            set 
            {
                _teamShortName = value;
                OnPropertyChanged("TeamShortName");
            }
        }

        public long TeamID
        {
            get { return _teamID; }
            set { _teamID = value; }
        }

        public int UserIndex
        {
            get { return _userIndex; }
            set { _userIndex = value; }
        }

        public bool MarkAsOwnUser
        {
            get { return _markAsOwnUser; }
            set { _markAsOwnUser = value; }
        }

        public Point2D Position
        {
            get { return _position; }
            // Setting the position sets PositionChanged instead of raising a property
            // notification; the flag stays true until ResetPositionChanged, however often the
            // position is set.
            set 
            {
                _position = value;
                PositionChanged = true;
            }
        }

        public Point3D UTMPosition
        {
            get { return _utmPosition; }
            // Shares the flag with Position, so a change to either position marks the user as
            // moved.
            set
            {
                _utmPosition = value;
                PositionChanged = true;
            }
        }

        public int LastCourseIndex
        {
            get { return _lastCourseIndex; }
            set { _lastCourseIndex = value; }
        }

        /// <summary>
        /// Unlike Distance, setting the speed raises no notification.
        /// </summary>
        public double CurrentSpeed
        {
            get { return _curSpeed; }
            set { _curSpeed = value; }
        }

        public int ValueIndex
        {
            get { return _valueIndex; }
            set { _valueIndex = value; }
        }

        public bool IsInShadow
        {
            get { return _isInShadown; }
            set { _isInShadown = value; }
        }

        public long OnlineUserID
        {
            get { return _onlineUserID; }
            set { _onlineUserID = value; }
        }

        public int AlternateLineIndex
        {
            get { return altLineIndex; }
            set { altLineIndex = value; }
        }

        public DeviceType DeviceType
        {
            get { return _devType; }
            set { _devType = value; }
        }

        public string AvatarFilename
        {
           get { return _avatarFilename; }
           set { _avatarFilename = value; }
        }

        public User User
        {
            get { return _user; }
            set { _user = value; }
        }

        /// <summary>
        /// Set by both position setters and cleared only by ResetPositionChanged or by assigning
        /// false here.
        /// </summary>
        public bool PositionChanged
        {
            get { return _posChanged; }
            set { _posChanged = value; }
        }

        public double DriveDirection
        {
            get { return _driveDirection; }
            // Notifies on every assignment, whether or not the value changed.
            set
            {
                _driveDirection = value;
                OnPropertyChanged("DriveDirection");
            }
        }

        /// <summary>
        /// Clears the flag without any notification; until this is called, every check of
        /// PositionChanged reports the same move again.
        /// </summary>
        public void ResetPositionChanged()
        {
            _posChanged = false;
        }
    }
}
