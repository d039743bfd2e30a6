/*
 * Part of the Controller class: it exposes the controller's state (users, current course, headwind
 * defaults, power factor, start and target positions, rate counters) and its four events, and
 * holds two private helpers. setPlayerDiffPositions moves each local user along the course. It
 * estimates distance from device speed over the user's passive time gap and writes the result into
 * the position entries of GARVATRODataModel.Instance. It does the same for remote online race
 * users, adding entries for those it has not seen before, then refreshes position bindings and
 * bumps a call counter. setupRemoteControl works out gear, auto-gear, brake-level, speed and
 * program-value settings from the course type, the device kind and the base-mode flags, pushes
 * them to RemoteControl.Instance and ends with SendStatus. Both helpers read the shared fields
 * _users, _course, _courseStartPosition and _courseTargetPosition, and both write to the data
 * model singleton.
 */
using System;
using System.Collections.Generic;

using GARVATRO.CourseManager;
using GARVATRO.DataModel;
using GARVATRO.Database;
using WMGeo;
using static GARVATRO.Device.Common;
using static GARVATRO.Database.Common;
using PELLERIX.CommonPCL;

namespace GARVATRO.TrainingController
{
    //BasisClasses um die einzelnen Programme zu steuern
    public partial class Controller : PropertyNotifyBase, IDisposable
    {
        /// <summary>
        /// Static auto-property shared by every Controller instance; it has no validation and stays
        /// null until something assigns it.
        /// </summary>
        public static IPlatform Platform
        {
            get;
            set;
        }

        #region Public Properties Section

        // Gets all User attached to this Controller
        public List<TrainingUser> Users
        {
            // Returns the backing list itself, so any change a caller makes alters the list that
            // setPlayerDiffPositions and TrainingIDs walk through.
            get { return _users; }
        }

        // the maximum power for display
        public int MaxPowerForDisplay
        {
            get { return maxPowerForDisplay; }
            private set
            {
                // Raises PropertyChanged only when the value really changes; the setter is
                // private, so only this class can update it.
                if (maxPowerForDisplay != value)
                {
                    maxPowerForDisplay = value;
                    OnPropertyChanged("MaxPowerForDisplay");
                }
            }
        }

        // gets the currently attached Course
        public GARVATRO.CourseManager.Course CurrentCourse
        {
            get { return _course; }
        }

        /// <summary>
        /// Use Headwind by default?
        /// </summary>
        public bool UseHeadwind
        {
            get { return _useHeadwind_; }
            // Unlike MaxPowerForDisplay, this setter and the HeadwindSpeed, HeadwindDirection and
            // PowerFactor setters raise PropertyChanged on every assignment, even when the value
            // is unchanged.
            set 
            {
                _useHeadwind_ = value;
                OnPropertyChanged("UseHeadwind");
            }
        }

        /// <summary>
        /// The Headwind Speed by default
        /// </summary>
        public double HeadwindSpeed
        {
            get { return _headwindSpeed_; }
            set 
            {
                _headwindSpeed_ = value; 
                OnPropertyChanged("HeadwindSpeed");
            }
        }

        /// <summary>
        /// The Headwind Direction by default
        /// </summary>
        public double HeadwindDirection
        {
            get { return _headwindDir_; }
            set
            {
                _headwindDir_ = value;
                OnPropertyChanged("HeadwindDirection");
            }
        }

        // power factor
        public int PowerFactor
        {
            get { return _powerFactor; }
            set
            {
                _powerFactor = value;
                OnPropertyChanged("PowerFactor");
            }
        }

        /// <summary>
        /// gets all training IDs of all current users
        /// </summary>
        public List<int> TrainingIDs
        {
            get
            {
                // Builds a new list on every read. Ghost users and users with no TrainingRecord
                // are left out, so the count can be lower than Users.Count, and the list is empty
                // when no user qualifies.
                List<int> ret = new List<int>();
                foreach (TrainingUser u in _users)
                {
                    if (u.IsGhost == false && null != u.TrainingRecord)
                    {
                        ret.Add(u.TrainingRecord.ID);
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// returns true if current selected course is from type video
        /// </summary>
        public bool IsAnimation
        {
            get
            {
                if (null != _course)
                {
                    // Only VIDEO, SIMVIDEO and MOVIE count as animation; WORLDMAP, GOOGLEEARTH and
                    // other types return false, and so does a null course.
                    if (_course.CourseType == CourseType.VIDEO || _course.CourseType == CourseType.SIMVIDEO || _course.CourseType == CourseType.MOVIE)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// returns true if video camera can be change by front end (automatic by remote control or front end control)
        /// </summary>
        public bool CanChangeAutomatic
        {
            get
            {
                // All three conditions must hold: studio mode off, an animation course and the
                // data model's ergometer flag set; otherwise false.
                if (GARVATRODataModel.Instance.StudioModus == false && IsAnimation == true && GARVATRODataModel.Instance.IsErgometer == true)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// returns true if training controller ist running
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
            private set
            {
                // The field is set first and then copied into SyncManager, so the sync manager
                // always sees the same running flag as this controller.
                _isRunning = value;
                GARVATRODataModel.Instance.SyncManager.TrainingControllerIsRunning = _isRunning;
            }
        }

        /// <summary>
        /// gets the course start position
        /// -1 equals no start position, so start position is the course beginning
        /// </summary>
        public double CourseStartPosition
        {
            get
            {
                // Every use in this file applies the test "> -1 ? value : 0.0", so any value of -1
                // or below makes the course begin at 0. Values are in the same unit as the device
                // distance, which is turned into metres by multiplying by 1000.
                return _courseStartPosition;
            }
        }

        /// <summary>
        /// gets the course target position
        /// -1 equals no target position, so users are running till the end of the course
        /// </summary>
        public double CourseTargetPosition
        {
            get
            {
                // setPlayerDiffPositions treats any value above -1 as a finish threshold. A local
                // user whose computed position reaches it is handled as finished even when the
                // path lookup succeeded.
                return _courseTargetPosition;
            }
        }

        /// <summary>
        /// Gets a Value in which Cooldown Mode we are
        /// </summary>
        public bool InCoolDown
        {
            get { return inCooldown; }
        }

        /// <summary>
        /// Gets the Real (Realtime) Calculations per second
        /// (controller intern calculation, not dependent on the times of change events)
        /// </summary>
        public int CalculationsPerSecond
        {
            // Returns the stored rate without calculating anything in the getter.
            get { return realPositionsPerSecond; }
        }

        /// <summary>
        /// Gets the Real (Realtime) Calculations per second for the difference
        /// (controller intern calculation, not dependent on the times of change events)
        /// </summary>
        public int DifferenceCalculationsPerSecond
        {
            // Returns the stored rate; the matching counter, diffPositionsPerSecondCounter, is
            // increased once per setPlayerDiffPositions call.
            get { return diffPositionsPerSecond; }
        }

        #endregion

        #region Events Section

        // Notifies that the Data would like to switch to the other view
        public event EventHandler ChangeViewEvent
        {
            // Explicit accessors forward to private delegate fields, so code in this class raises
            // these events through changeViewEvent, showMenuEvent, newDataEvent and
            // userIsAtEndEvent.
            add { changeViewEvent += value; }
            remove { changeViewEvent -= value; }
        }

        // Notifies that the user wants to see the menu on the training
        public event EventHandler ShowMenuEvent
        {
            add { showMenuEvent += value; }
            remove { showMenuEvent -= value; }
        }

        // Notifies that there is new data for the screen
        public event NewDataEventHandler NewDataEvent
        {
            add { newDataEvent += value; }
            remove { newDataEvent -= value; }
        }

        // Notifies that an user is at target position
        public event UserIsAtEndEventHandler UserIsAtEndEvent
        {
            add { userIsAtEndEvent += value; }
            remove { userIsAtEndEvent -= value; }
        }

        #endregion

        #region Private Methods Section

        //Berechnet die neuen Positionen und informiert den aufrufenden über die neuen Positionen
        private void setPlayerDiffPositions()
        {
            // This flag decides whether UpdatePositionBindings runs at the end. It becomes true
            // for any local user that passes the validity test, even if the device is none of the
            // three handled kinds, and for every running remote user, even if that user's time gap
            // is later rejected.
            bool hasUserMoved = false;

            // local users
            for (int i = 0; i < _users.Count; i++)
            {
                // Used as seconds in the distance formula below, where speed in m/s times pdiff
                // gives metres.
                double pdiff = _users[i].PassiveTimeDiff;

                // skip invalid time diffs
                if (pdiff < 3.0 && !_users[i].DeviceWasStopped && !_users[i].WasInRecovery && !_users[i].IsAtEnd)
                {
                    hasUserMoved = true;

                    // nur eine Bewegungsberechnung für WorldMap wenn ein Ergoempfänger vorhanden ist.
                    if (_users[i].Device.IsErgometer)
                    {

                        // Converts LastSpeed from km/h to m/s. The next line adds speed × gap /
                        // 1000 to HeightDistance to get the distance in km.
                        double currentSpeed = _users[i].Device.LastSpeed / 3.6;

                        // neue gefahrene Höhenmeter
                        double newHeightDist = _users[i].Device.HeightDistance + currentSpeed * pdiff / 1000d;

                        int coursePathID = 0;
                        CoursePoint pathPointRet = new CoursePoint();
                        double heightDist = 0.0;
                        Vector2D dirPerPixel = new Vector2D();
                        // Example: start 2.5, HeightDistance 0.3, speed 36 km/h (10 m/s), pdiff
                        // 0.5 s gives 0.3 + 10·0.5/1000 = 0.305, so the path is looked up at
                        // 2.805. The path ID and the point are used below; heightDist and
                        // dirPerPixel are not read here.
                        bool ret = _course.calculatePathPoint(_users[i].AlternateLineIndex, (CourseStartPosition > -1 ? CourseStartPosition : 0.0) + newHeightDist, out coursePathID, out pathPointRet, out heightDist, out dirPerPixel);

                        // Example: with no start position (treated as 0) and target 5.0, a
                        // computed position of 5.0 sets ret to false, so the user's position is
                        // not updated and the finished branch runs instead.
                        if (CourseTargetPosition > -1 && (CourseStartPosition > -1 ? CourseStartPosition : 0.0) + newHeightDist >= CourseTargetPosition)
                        {
                            ret = false;
                        }

                        // neu berechnen wurde ausgeführt
                        if (ret == true)
                        {
                            // In online mode the entry is found by OnlinePlayerIndex. Offline it
                            // is UserPositions[i], which relies on UserPositions having the same
                            // order as _users.
                            if (GARVATRODataModel.Instance.OnlineModus)
                            {
                                UserPosition up = GARVATRODataModel.Instance.getByUserIndex(_users[i].OnlinePlayerIndex);

                                // When no entry matches the player index, this user's update is
                                // skipped without any error.
                                if (up != null)
                                {
                                    // Höhenmeter
                                    up.Distance = ((CourseStartPosition > -1 ? CourseStartPosition : 0.0) + newHeightDist) * 1000;

                                    // PathPoint
                                    up.Position = pathPointRet.GeoPosition;
                                    // Distance was just stored in metres (position in km × 1000,
                                    // e.g. 2.805 → 2805), and the geo and UTM positions both come
                                    // from the same path point.
                                    up.UTMPosition = pathPointRet.Position3D;

                                    up.LastCourseIndex = coursePathID;
                                    up.AlternateLineIndex = _users[i].AlternateLineIndex;
                                }
                            }
                            else
                            {
                                // Höhenmeter
                                GARVATRODataModel.Instance.UserPositions[i].Distance = ((CourseStartPosition > -1 ? CourseStartPosition : 0.0) + newHeightDist) * 1000;

                                // PathPoint
                                GARVATRODataModel.Instance.UserPositions[i].Position = pathPointRet.GeoPosition;
                                GARVATRODataModel.Instance.UserPositions[i].UTMPosition = pathPointRet.Position3D;

                                GARVATRODataModel.Instance.UserPositions[i].LastCourseIndex = coursePathID;
                                // Storing the user's line index keeps the data model entry on the
                                // same alternate line that was used for the path lookup.
                                GARVATRODataModel.Instance.UserPositions[i].AlternateLineIndex = _users[i].AlternateLineIndex;
                            }
                        }
                        else // positon outside course quasi finished
                        {
                            // only for online race, send user as finished if spectator mode is used
                            if (GARVATRODataModel.Instance.OnlineModus)
                            {
                                // In studio mode the finish message names this user's
                                // OnlineUserID; otherwise the overload without arguments is used.
                                // When not online, nothing is sent and the position simply stops
                                // updating.
                                if (GARVATRODataModel.Instance.StudioModus)
                                {
                                    GARVATRODataModel.Instance.OnlineClient.sendRaceFinished(_users[i].OnlineUserID);
                                }
                                else
                                {
                                    GARVATRODataModel.Instance.OnlineClient.sendRaceFinished();
                                }
                            }
                        }
                    }
                    else if (_users[i].Device.IsTreadmill)
                    {
                        double currentSpeed = _users[i].Device.LastSpeed / 3.6;

                        // neue gefahrene Höhenmeter
                        double newHeightDist = _users[i].Device.HeightDistance + currentSpeed * pdiff / 1000d;

                        int coursePathID = 0;
                        CoursePoint pathPointRet = new CoursePoint();
                        double heightDist = 0.0;
                        Vector2D dirPerPixel = new Vector2D();
                        bool ret = _course.calculatePathPoint(_users[i].AlternateLineIndex, (CourseStartPosition > -1 ? CourseStartPosition : 0.0) + newHeightDist, out coursePathID, out pathPointRet, out heightDist, out dirPerPixel);

                        if (CourseTargetPosition > -1 && (CourseStartPosition > -1 ? CourseStartPosition : 0.0) + newHeightDist >= CourseTargetPosition)
                        {
                            ret = false;
                        }

                        // neu berechnen wurde ausgeführt
                        if (ret == true)
                        {
                            // Same online/offline split as the ergometer branch: lookup by
                            // OnlinePlayerIndex when online, by list index i when offline.
                            if (GARVATRODataModel.Instance.OnlineModus)
                            {
                                UserPosition up = GARVATRODataModel.Instance.getByUserIndex(_users[i].OnlinePlayerIndex);

                                if (up != null)
                                {
                                    // Höhenmeter
                                    up.Distance = ((CourseStartPosition > -1 ? CourseStartPosition : 0.0) + newHeightDist) * 1000;

                                    // PathPoint
                                    up.Position = pathPointRet.GeoPosition;
                                    up.UTMPosition = pathPointRet.Position3D;

                                    up.LastCourseIndex = coursePathID;
                                    up.AlternateLineIndex = _users[i].AlternateLineIndex;
                                }
                            }
                            else
                            {
                                // Höhenmeter
                                GARVATRODataModel.Instance.UserPositions[i].Distance = ((CourseStartPosition > -1 ? CourseStartPosition : 0.0) + newHeightDist) * 1000;

                                // PathPoint
                                GARVATRODataModel.Instance.UserPositions[i].Position = pathPointRet.GeoPosition;
                                GARVATRODataModel.Instance.UserPositions[i].UTMPosition = pathPointRet.Position3D;

                                GARVATRODataModel.Instance.UserPositions[i].LastCourseIndex = coursePathID;
                                GARVATRODataModel.Instance.UserPositions[i].AlternateLineIndex = _users[i].AlternateLineIndex;
                            }
                        }
                        else // positon outside course quasi finished
                        {
                            // only for online race, send user as finished if spectator mode is used
                            if (GARVATRODataModel.Instance.OnlineModus)
                            {
                                // Same finish reporting as the ergometer branch: studio mode sends
                                // this user's OnlineUserID, other online modes send the call with
                                // no arguments.
                                if (GARVATRODataModel.Instance.StudioModus)
                                {
                                    GARVATRODataModel.Instance.OnlineClient.sendRaceFinished(_users[i].OnlineUserID);
                                }
                                else
                                {
                                    GARVATRODataModel.Instance.OnlineClient.sendRaceFinished();
                                }
                            }
                        }
                    }
                    else if (_users[i].Device.IsRower)
                    {
                        // Rower branch: the same speed conversion, distance formula, target test
                        // and data model writes as the ergometer and treadmill branches.
                        double currentSpeed = _users[i].Device.LastSpeed / 3.6;

                        // neue gefahrene Höhenmeter
                        double newHeightDist = _users[i].Device.HeightDistance + currentSpeed * pdiff / 1000d;

                        int coursePathID = 0;
                        CoursePoint pathPointRet = new CoursePoint();
                        double heightDist = 0.0;
                        Vector2D dirPerPixel = new Vector2D();
                        bool ret = _course.calculatePathPoint(_users[i].AlternateLineIndex, (CourseStartPosition > -1 ? CourseStartPosition : 0.0) + newHeightDist, out coursePathID, out pathPointRet, out heightDist, out dirPerPixel);

                        if (CourseTargetPosition > -1 && (CourseStartPosition > -1 ? CourseStartPosition : 0.0) + newHeightDist >= CourseTargetPosition)
                        {
                            ret = false;
                        }

                        // neu berechnen wurde ausgeführt
                        if (ret == true)
                        {
                            if (GARVATRODataModel.Instance.OnlineModus)
                            {
                                UserPosition up = GARVATRODataModel.Instance.getByUserIndex(_users[i].OnlinePlayerIndex);

                                if (up != null)
                                {
                                    // Höhenmeter
                                    up.Distance = ((CourseStartPosition > -1 ? CourseStartPosition : 0.0) + newHeightDist) * 1000;

                                    // PathPoint
                                    up.Position = pathPointRet.GeoPosition;
                                    up.UTMPosition = pathPointRet.Position3D;

                                    up.LastCourseIndex = coursePathID;
                                    up.AlternateLineIndex = _users[i].AlternateLineIndex;
                                }
                            }
                            else
                            {
                                // Höhenmeter
                                GARVATRODataModel.Instance.UserPositions[i].Distance = ((CourseStartPosition > -1 ? CourseStartPosition : 0.0) + newHeightDist) * 1000;

                                // PathPoint
                                GARVATRODataModel.Instance.UserPositions[i].Position = pathPointRet.GeoPosition;
                                GARVATRODataModel.Instance.UserPositions[i].UTMPosition = pathPointRet.Position3D;

                                GARVATRODataModel.Instance.UserPositions[i].LastCourseIndex = coursePathID;
                                GARVATRODataModel.Instance.UserPositions[i].AlternateLineIndex = _users[i].AlternateLineIndex;
                            }
                        }
                        else // positon outside course quasi finished
                        {
                            // only for online race, send user as finished if spectator mode is used
                            if (GARVATRODataModel.Instance.OnlineModus)
                            {
                                // Same finish reporting as the other two device branches.
                                if (GARVATRODataModel.Instance.StudioModus)
                                {
                                    GARVATRODataModel.Instance.OnlineClient.sendRaceFinished(_users[i].OnlineUserID);
                                }
                                else
                                {
                                    GARVATRODataModel.Instance.OnlineClient.sendRaceFinished();
                                }
                            }
                        }
                    }
                }
            }

            // check all online users that aren't in UserList, yet
            if (GARVATRODataModel.Instance.OnlineModus)
            {
                // Remote racers are moved forward from their last reported distance and speed,
                // because no local device data exists for them.
                GARVATRO.OnlineClient.Race race = GARVATRODataModel.Instance.OnlineClient.JoinedRace;

                if (race != null)
                {
                    for (int i = 0; i < race.UserList.Count; i++)
                    {
                        // Skipped entries: null, the local player's own ID, studio users of this
                        // client (which are handled in the local loop), racers not running, racers
                        // who left and racers who finished.
                        GARVATRO.OnlineClient.RaceUser user = race.UserList[i];

                        // if not myself, not studio user and is running
                        if (user != null && user.id != GARVATRODataModel.Instance.OnlineClient.getMyID() && !GARVATRODataModel.Instance.OnlineClient.hasStudioUser(user.id) && user.isRunning && !user.raceLeaved && !user.finished)
                        {
                            hasUserMoved = true;

                            // Ticks are 100 ns, so dividing by 10,000,000 gives seconds. Example:
                            // received 1.2 s ago with a server data age of 0.3 s gives pdiff = 1.5
                            // s; a value of 3 s or more is ignored.
                            double pdiff = (System.DateTime.UtcNow.Ticks - user.incomingTime + user.serverDataAge) / 10000000.0;

                            // skip invalid time diffs
                            if (pdiff < 3.0)
                            {
                                // Unlike the local branches, newHeightDist here already includes
                                // the start offset. Example: start 1.0, Distance 0.4, 18 km/h (5
                                // m/s), pdiff 1.5 gives 1.4075, stored as 1407.5 m.
                                double currentSpeed = user.speed / 3.6;

                                // neue gefahrene Höhenmeter
                                double newHeightDist = (CourseStartPosition > -1 ? CourseStartPosition : 0.0) + user.Distance + currentSpeed * pdiff / 1000d;

                                int coursePathID = 0;
                                CoursePoint pathPointRet = new CoursePoint();
                                double heightDist = 0.0;
                                Vector2D dirPerPixel = new Vector2D();
                                // Remote users are always placed on line index 0 and are not
                                // checked against CourseTargetPosition.
                                if (_course.calculatePathPoint(0, newHeightDist, out coursePathID, out pathPointRet, out heightDist, out dirPerPixel) == true)
                                {
                                    // Remote entries are looked up by their index in
                                    // race.UserList, not by OnlinePlayerIndex, so this lookup
                                    // depends on that list's order.
                                    UserPosition up = GARVATRODataModel.Instance.getByUserIndex(i);

                                    if (up != null)
                                    {
                                        // Höhenmeter
                                        up.Distance = newHeightDist * 1000;

                                        // PathPoint
                                        up.Position = pathPointRet.GeoPosition;
                                        up.UTMPosition = pathPointRet.Position3D;
                                    }
                                    else
                                    {
                                        // dtErgoMeter is the default and stays in place for any
                                        // online device type the switch does not list.
                                        GARVATRO.Device.Common.DeviceType device = DeviceType.dtErgoMeter;

                                        switch (race.DeviceType)
                                        {
                                            case GARVATRO.OnlineClient.OnlineDeviceType.odtCrossErgo:
                                                device = DeviceType.dtPitchCrossTrainer;
                                                break;
                                            case GARVATRO.OnlineClient.OnlineDeviceType.odtRadErgo:
                                                device = DeviceType.dtErgoMeter;
                                                break;
                                            case GARVATRO.OnlineClient.OnlineDeviceType.odtLaufband:
                                                device = DeviceType.dtLaufband;
                                                break;
                                            case GARVATRO.OnlineClient.OnlineDeviceType.odtRower:
                                                device = DeviceType.dtRuderGeraet;
                                                break;
                                        }

                                        // A first sighting creates the entry with race index i and
                                        // the position of the current path point; Distance is set
                                        // separately just below.
                                        up = new UserPosition(i, user.Username, user.TeamID, user.TeamShortName, pathPointRet.GeoPosition, -1, pathPointRet.Position3D, device, null);
                                        up.OnlineUserID = user.id;
                                        up.AvatarFilename = user.Avatar;

                                        up.Distance = newHeightDist * 1000;

                                        // mark own user
                                        if (user.id == GARVATRODataModel.Instance.OnlineClient.getMyID() && GARVATRODataModel.Instance.StudioModus == false)
                                        {
                                            up.MarkAsOwnUser = true;
                                            up.ValueIndex = 0;

                                            GARVATRODataModel.Instance.CurrentCameraPlayer = i;
                                        }

                                        // The writer lock with timeout -1 waits with no time
                                        // limit, so the Add does not overlap other holders of
                                        // UserPositionsMutex.
                                        GARVATRODataModel.Instance.UserPositionsMutex.AcquireWriterLock(-1);
                                        GARVATRODataModel.Instance.UserPositions.Add(up);
                                        GARVATRODataModel.Instance.UserPositionsMutex.ReleaseWriterLock();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (hasUserMoved == true)
            {
                // Bindings are refreshed at most once per call, and only when at least one local
                // or remote user was processed.
                GARVATRODataModel.Instance.UpdatePositionBindings();
            }

            // count every call of this method
            diffPositionsPerSecondCounter++;
        }

        /// <summary>
        /// sends status to remote controller if enabled
        /// </summary>
        /// <param name="tu"></param>
        void setupRemoteControl(TrainingUser tu)
        {
            // Does nothing unless remote control is switched on and a course is loaded. The
            // defaults below are sent unchanged for any feature no branch turns on.
            if (GARVATRODataModel.ActivateRemoteControl == true && null != _course)
            {
                // gear
                bool gearLevel = false;
                bool gearPanels = false;

                // auto gear
                bool autoGear = false;
                // Default auto-gear power range; it is replaced only when auto gear is active on
                // an ergometer in an animation course.
                int autoGearMaxPower = 400;
                int autoGearMinPower = 0;

                // brake level
                bool brakeLevel = false;
                int brakeLevelMax = 10;

                // speed
                bool speed = false;
                double speedMin = 2.0;
                double speedMax = 15.0;

                // programm value
                bool programmValue = false;

                ValueKey programmValueMain = ValueKey.vkDistance;
                bool programmValueMainChangeDir = false;

                ValueKey programmValueSecond = ValueKey.vkDistance;

                // Animation courses set device controls (gear, auto gear, brake level, speed); all
                // other course types set only the program-value settings.
                if (_course.CourseType == CourseType.VIDEO ||
                    _course.CourseType == CourseType.SIMVIDEO ||
                    _course.CourseType == CourseType.MOVIE)
                {
                    if (tu.Device.IsErgometer == true)
                    {
                        // Cross ergometers read the cross-specific user settings, and other
                        // ergometers read the plain ones; apart from that the two paths are the
                        // same.
                        if (tu.Device.IsCrossErgometer == true)
                        {
                            if (tu.UserData.UseAutoGearCross == true)
                            {
                                autoGear = true;

                                // The device MaxValue is capped by LimitPowerCross only when the
                                // limit is positive and lower. Example: MaxValue 600 with limit
                                // 350 gives 350; with limit 0 it stays 600.
                                autoGearMaxPower = (int)tu.Device.MaxValue;

                                if (tu.UserData.LimitPowerCross > 0 && autoGearMaxPower > tu.UserData.LimitPowerCross)
                                {
                                    autoGearMaxPower = tu.UserData.LimitPowerCross;
                                }

                                // The lower bound of the auto-gear range is taken from
                                // MaxAutoGearPowerCross.
                                autoGearMinPower = tu.UserData.MaxAutoGearPowerCross;
                            }
                            else
                            {
                                // Manual gear is turned on only when auto gear is off, so the two
                                // are never both active.
                                gearLevel = true;

                                gearPanels = tu.Device.HasGearPanels;
                            }
                        }
                        else
                        {
                            if (tu.UserData.UseAutoGear == true)
                            {
                                autoGear = true;

                                autoGearMaxPower = (int)tu.Device.MaxValue;

                                if (tu.UserData.LimitPower > 0 && autoGearMaxPower > tu.UserData.LimitPower)
                                {
                                    autoGearMaxPower = tu.UserData.LimitPower;
                                }

                                autoGearMinPower = tu.UserData.MaxPowerAutoGear;
                            }
                            else
                            {
                                gearLevel = true;

                                gearPanels = tu.Device.HasGearPanels;
                            }
                        }
                    }
                    else if (tu.Device.IsRower == true)
                    {
                        // A rower gets a brake level range whose upper end is the device MaxValue
                        // truncated to int.
                        brakeLevel = true;

                        brakeLevelMax = (int)tu.Device.MaxValue;
                    }
                    else if(tu.Device.IsTreadmill == true)
                    {
                        // A treadmill's speed range comes from the device; speedMin is also sent
                        // as the starting value in SetSpeed.
                        speed = true;
                        speedMin = tu.Device.MinValue;
                        speedMax = tu.Device.MaxValue;
                    }
                }
                else
                {
                    // The base flags are checked in the order brake level, power, pulse, speed,
                    // and the first true one wins; if none is set, programmValue stays false.
                    if (baseIsBrakeLevel == true)
                    {
                        programmValue = true;

                        programmValueMain = ValueKey.vkBrakeLevel;
                        programmValueMainChangeDir = false;

                        programmValueSecond = ValueKey.vkDistance;
                    }
                    else if (baseIsPower == true)
                    {
                        // A cross ergometer with inclination gets power as the main value with
                        // change-direction on and pitch second; any other device gets power and
                        // distance.
                        if (tu.Device.IsCrossErgometerWithInclination == true)
                        {
                            programmValue = true;

                            programmValueMain = ValueKey.vkPower;
                            programmValueMainChangeDir = true;

                            programmValueSecond = ValueKey.vkPitch;
                        }
                        else
                        {
                            programmValue = true;

                            programmValueMain = ValueKey.vkPower;
                            programmValueMainChangeDir = false;

                            programmValueSecond = ValueKey.vkDistance;
                        }
                    }
                    else if (baseIsPulse == true)
                    {
                        programmValue = true;

                        programmValueMain = ValueKey.vkPulse;
                        programmValueMainChangeDir = false;

                        programmValueSecond = ValueKey.vkDistance;
                    }
                    else if (baseIsSpeed == true)
                    {
                        programmValue = true;

                        programmValueMain = ValueKey.vkSpeed;
                        programmValueMainChangeDir = true;

                        programmValueSecond = ValueKey.vkPitch;
                    }
                }

                // VIDEO, SIMVIDEO, MOVIE, WORLDMAP and GOOGLEEARTH count as distance-based; every
                // other course type is marked time-based.
                if (_course.CourseType == CourseType.VIDEO ||
                    _course.CourseType == CourseType.SIMVIDEO ||
                    _course.CourseType == CourseType.MOVIE ||
                    _course.CourseType == CourseType.WORLDMAP ||
                    _course.CourseType == CourseType.GOOGLEEARTH)
                {
                    RemoteControl.Instance.CourseIsTimeBased = false;
                }
                else
                {
                    RemoteControl.Instance.CourseIsTimeBased = true;
                }

                // All five setters are called on every invocation; turned-off features carry false
                // together with the defaults declared above.
                RemoteControl.Instance.SetGear(tu.Device.Handle, gearLevel, 1, 20, 1, gearPanels);

                RemoteControl.Instance.SetAutoGear(tu.Device.Handle, autoGear, 25, autoGearMaxPower, autoGearMinPower);

                RemoteControl.Instance.SetSpeed(tu.Device.Handle, speed, speedMin, speedMax, speedMin);

                RemoteControl.Instance.SetBrakeLevel(tu.Device.Handle, brakeLevel, 1, brakeLevelMax, 1);

                RemoteControl.Instance.SetProgramValue(tu.Device.Handle, programmValue, programmValueMain, programmValueMainChangeDir, programmValueSecond);

                // The camera flag follows IsAnimation only, not CanChangeAutomatic, so studio mode
                // and device kind do not affect it.
                RemoteControl.Instance.CanChangeCamera = IsAnimation;

                // The status is sent last, after every setting above has been assigned.
                RemoteControl.Instance.SendStatus();
            }
        }

        #endregion
    }
}
