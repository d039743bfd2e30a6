/*
 * Starts or resumes a studio training session tied to the race the online client has joined, for a
 * list of local users paired with devices. Both methods follow the same path. First they reset
 * rankings, positions and users in the shared data model. Then they load the race's course and
 * apply its start/target range, route points and headwind. Next they configure and start each
 * user's device and send that user's gear, pulse and FTP data to the online client. Only when
 * every device starts do they build one UserPosition per race member, start the TrainingUser
 * objects, mark the controller running and call readyForRace; otherwise every device collected so
 * far is stopped. The continue variant also seeds distance, energy, time and gear from each user's
 * saved Training record, and it skips entries whose Use flag is off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WMGeo;
using GARVATRO.DataModel;
using GARVATRO.CourseManager;
using PELLERIX.CommonPCL;
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using GARVATRO.Device;
using GARVATRO.OnlineClient;

namespace GARVATRO.TrainingController
{
    public partial class Controller : PropertyNotifyBase, IDisposable
    {
        /// <summary>
        /// Starts training from studio with online course
        /// </summary>
        /// <returns></returns>
        public int startStudioOnlineTraining(UserToDeviceList users)
        {
            // A null or empty list returns START_RACE before any shared state is touched; the
            // later early returns (START_PARAM, START_COURSE) happen after rankings and _users
            // have already been cleared.
            if (users == null || users.Count == 0)
                return START_RACE;

            // A value of -1 in both fields means no partial range; they stay -1 unless the race
            // supplies a valid start/target pair below.
            _courseStartPosition = -1;
            _courseTargetPosition = -1;

            trainingContinued = false;

            // AcquireWriterLock(-1) waits without a timeout, and both ranking lists are cleared
            // inside the same lock.
            GARVATRODataModel.Instance.RaceRankingsMutex.AcquireWriterLock(-1);
            GARVATRODataModel.Instance.RaceRankings.Clear();
            GARVATRODataModel.Instance.RaceResultRankings.Clear();
            GARVATRODataModel.Instance.RaceRankingsMutex.ReleaseWriterLock();
            GARVATRODataModel.Instance.RangeText = "";
            _users.Clear();

            // Get online arrangement course
            Client onlineClient = GARVATRODataModel.Instance.OnlineClient;
            // Without a joined race there is no course or member list to start from, so the call
            // returns START_PARAM.
            Race race = onlineClient.JoinedRace;

            if (race == null)
                return START_PARAM;

            // The course is looked up through the course manager by the race's CourseID; if it is
            // missing, the call returns START_COURSE.
            Course course = Manager.Instance.getCourse(race.CourseID);

            if (course == null)
                return START_COURSE;
            // The coordinate system is switched before any distances or path points are computed
            // from this course.
            Manager.changeCoordSystem(course);
            // The range is accepted only when both ends are set and the target lies beyond the
            // start; for example, StartDistance 5 with TargetDistance 3 is ignored and the whole
            // course is used.
            if (race.StartDistance > -1 && race.TargetDistance > -1 && race.TargetDistance > race.StartDistance)
            {
                _courseStartPosition = race.StartDistance;
                _courseTargetPosition = race.TargetDistance;
            }

            // Route courses take their start and end point IDs from the race, and their route is
            // recalculated between them before distances are computed.
            if (course.CourseType == CourseType.CourseTypeRoute)
            {
                course.StartPointID = race.RouteStartPointID;
                course.EndPointID = race.RouteEndPointID;
                course.calculateRoute(course.StartPointID, course.EndPointID);
            }

            // Headwind
            UseHeadwind = race.HeadwindDirection >= 0 &&
                race.HeadwindSpeed > 0;
            // Headwind counts as used only with a non-negative direction and a positive speed, yet
            // direction and speed are stored either way; per-user records receive them only when
            // UseHeadwind is true.
            HeadwindDirection = race.HeadwindDirection;
            HeadwindSpeed = race.HeadwindSpeed;

            _course = course;
            // Distances are calculated after the route has been set, so they follow the chosen
            // route.
            _course.calculateDistances();

            GARVATRODataModel.Instance.TrainingCourseChanged = false;

            // There is one value slot per entry in users, and the loop writes each user's name
            // into slot i.
            GARVATRODataModel.Instance.TrainingValues.setUserValueCount(users.Count);

            // Positions are cleared here and rebuilt further down only if every device starts.
            GARVATRODataModel.Instance.UserPositionsMutex.AcquireWriterLock(-1);
            GARVATRODataModel.Instance.UserPositions.Clear();
            GARVATRODataModel.Instance.UserPositionsMutex.ReleaseWriterLock();

            // Defaults to the first course point and is overwritten whenever the start-range
            // lookup succeeds; the value left at the end is shared by every UserPosition.
            Point2D startGeoPosition = _course.Points[0].GeoPosition;
            Point3D startPosition = _course.Points[0].Position3D;
            // startCount doubles as the return value: 1 when every device started, -1 after the
            // first failed start.
            Int32 startCount = 1;

            // A value of -1 marks each norm value as not yet set; the loop fills them from the
            // devices.
            normSpeedAt60RPM = -1;
            normMaxPower = -1;
            normMaxSpeed = -1;

            // Collects each local user's OnlinePlayerIndex in the same order as _users, so a
            // position in this list is that user's value index.
            List<int> ownUserIndex = new List<int>();

            // Set by the start lookup; its final value also seeds every UserPosition.
            int lastCourseIndex = 0;
            double userStartPos = 0;
            for (int i = 0; i < users.Count; i++)
            {
                // Users are spread across the main line and the alternate lines in turn; with two
                // alternate lines, users 0 to 4 get line indexes 0, 1, 2, 0, 1.
                int alternateLineIndex = i % (_course.AlternatePoints.Count + 1);

                if (_courseStartPosition > -1)
                {
                    double startDistanceInMeter = 0;
                    _courseStartHeightUp = 0;
                    CoursePoint startPathPoint = new CoursePoint();
                    Vector2D outPathVec = new Vector2D();
                    // The start point is looked up on this user's own line; if the lookup fails,
                    // the previous positions are kept, but lastCourseIndex still takes the value
                    // written to the out parameter.
                    if (_course.calculatePathPoint(alternateLineIndex, _courseStartPosition, out lastCourseIndex, out startPathPoint, out startDistanceInMeter, out outPathVec))
                    {
                        _courseStartHeightUp = startPathPoint.HeightUpFromStart;
                        startGeoPosition = startPathPoint.GeoPosition;
                        startPosition = startPathPoint.Position3D;
                    }

                    // userStartPos keeps the raw start distance, which is later multiplied by 1000
                    // for every UserPosition.
                    userStartPos = _courseStartPosition;
                }

                // The target height defaults to the course's whole climb and is narrowed to the
                // climb at the target distance when a range is set.
                _courseTargetHeightUp = _course.HeightUp;

                if (_courseTargetPosition > -1 && !_course.IsTimeBased) // if time based course, the heightup is ignored -> not useful
                {
                    double targetDistanceInMeter = 0;
                    CoursePoint targetPathPoint = new CoursePoint();
                    Vector2D targetOutPathVec = new Vector2D();
                    int targetIndex;
                    if (_course.calculatePathPoint(0, _courseTargetPosition, out targetIndex, out targetPathPoint, out targetDistanceInMeter, out targetOutPathVec))
                    {
                        _courseTargetHeightUp = targetPathPoint.HeightUpFromStart;
                    }
                }

                User user = users[i].UserData;
                GARVATRO.Device.DeviceBase device = users[i].Device;
                Database.CourseInfo courseInfo = new Database.CourseInfo();
                // Fetches the stored course info for this user; when it is not valid, a fresh
                // record linked to the course ID and the user is inserted, so TrainingUser always
                // receives a CourseInfo.
                DB.Instance.getInfoByCourseAndUser(course.ID.ToString(), user.ID, ref courseInfo);
                if (!courseInfo.Valid)
                {
                    courseInfo = new CourseInfo();
                    courseInfo.CourseID = course.ID.ToString();
                    courseInfo.ParentUser = user;
                    courseInfo.insert();
                }

                // The norm speed at 60 RPM comes from the first user's device only: 9.5 for a
                // cross ergometer, 21.3 for anything else.
                if (i == 0)
                {
                    if (device.IsCrossErgometer)
                    {
                        normSpeedAt60RPM = 9.5;
                    }
                    else
                    {
                        normSpeedAt60RPM = 21.3;
                    }
                }

                // The user is added to _users before its device is started, so a failed start
                // still leaves it in the list that the failure branch stops.
                TrainingUser tmpTUser = new TrainingUser(user, device, courseInfo,false);
                _users.Add(tmpTUser);

                if (UseHeadwind)
                {
                    tmpTUser.TrainingRecord.HeadwindSpeed = HeadwindSpeed;
                    tmpTUser.TrainingRecord.HeadwindDirection = HeadwindDirection;
                }

                tmpTUser.AlternateLineIndex = alternateLineIndex;

                // normMaxPower and normMaxSpeed end up as the lowest MaxValue among ergometers and
                // among treadmills respectively; for ergometers rated 400 and 600 the result is
                // 400, and -1 remains when no such device is present.
                if (device.IsErgometer)
                {
                    if (normMaxPower < 0)
                        normMaxPower = (int)device.MaxValue;
                    else if (normMaxPower > device.MaxValue)
                        normMaxPower = (int)device.MaxValue;
                }
                else if (device.IsTreadmill)
                {
                    if (normMaxSpeed < 0)
                        normMaxSpeed = device.MaxValue;
                    else if (normMaxSpeed > device.MaxValue)
                        normMaxSpeed = device.MaxValue;
                }
                
                // Wheel and cross ergometers set the shared minPowerLimit from the studio
                // configuration; other devices leave it as it was.
                if (device.IsWheelErgometer)
                {
                    minPowerLimit = Config.Instance.StudioMinPower;

                    tmpTUser.TrainingRecord.UseAutoPower = user.UseAutoGear;
                    // A race-wide gear set overrides the user's own. OnlineGearSet runs one step
                    // ahead of GearSet, so online value k maps to GearSet k-1, and ogsNone means
                    // no override.
                    if (race.GearSet != OnlineGearSet.ogsNone)
                    {
                        tmpTUser.TrainingRecord.GearSet = (GearSet)((int)race.GearSet - 1);
                        tmpTUser.UsedGearSet = (GearSet)((int)race.GearSet - 1);
                    }
                    else
                    {
                        tmpTUser.TrainingRecord.GearSet = user.GearSet;
                        tmpTUser.UsedGearSet = user.GearSet;
                    }
                }
                else if (device.IsCrossErgometer)
                {
                    minPowerLimit = Config.Instance.StudioMinPower;

                    tmpTUser.TrainingRecord.UseAutoPower = user.UseAutoGearCross;
                    // Cross ergometers always use the Cross gear set and ignore any race gear set.
                    tmpTUser.TrainingRecord.GearSet = GearSet.Cross;
                    tmpTUser.UsedGearSet = GearSet.Cross;
                }

                // useRealistic is a shared field reset on every pass; when Reality is 0 or less,
                // PowerFactor keeps whatever value it already held, and that value is still copied
                // into the record.
                useRealistic = false;
                if (race.Reality > 0)
                {
                    useRealistic = true;
                    PowerFactor = race.Reality;
                }

                tmpTUser.TrainingRecord.RealisticCalculation = useRealistic;
                tmpTUser.TrainingRecord.PowerFactor = PowerFactor;
                tmpTUser.TrainingRecord.StartPosition = _courseStartPosition;
                tmpTUser.TrainingRecord.TargetPosition = _courseTargetPosition;
                // The online identity is found from the user's portal username, and the member
                // index found with it links this local user to an entry of race.UserList.
                tmpTUser.OnlineUserID = onlineClient.getLoginUserIDByUsername(tmpTUser.UserData.PortalUsername);
                tmpTUser.OnlinePlayerIndex = race.getMemberIndex(race.getMemberByID(tmpTUser.OnlineUserID));
                ownUserIndex.Add(tmpTUser.OnlinePlayerIndex);

                // The displayed name is the race member's username, not the local user name, and
                // it goes into value slot i.
                GARVATRODataModel.Instance.TrainingValues.setStringValue(ValueKey.vkName, i, race.getMemberByID(tmpTUser.OnlineUserID).Username);
                bool startOk;

                // The memory slot and the option passed to startTraining are also stored on the
                // TrainingUser once the start succeeds.
                int iUser = (int)tmpTUser.UserData.MemorySlot;

                // Option 2 applies only to treadmills on ergometer-distance, short-distance or
                // route courses; every other combination uses 0.
                int iOpt = (_course.CourseType == CourseType.CourseTypeErgometerDistance || _course.CourseType == CourseType.CourseTypeShortDistances || _course.CourseType == CourseType.CourseTypeRoute) && device.IsTreadmill ? 2 : 0;
                // Body weight and device geometry are configured before startTraining is called.
                device.SetUserConfiguration(tmpTUser.UserData.Weight, DeviceWeight, DeviceWheelDiameter, DeviceGearRatio);
                startOk = device.startTraining(iUser, iOpt);
                    
                if (startOk)
                {
                    // After a successful start, the device's height distance, last distance and
                    // last speed are zeroed, so measuring begins from nothing.
                    device.HeightDistance = 0;
                    device.LastDistance = 0;
                    device.LastSpeed = 0;                        

                    tmpTUser.iUser = iUser;
                    tmpTUser.iOpt = iOpt;

                    // The gear set is converted back to online numbering by adding 1; cross
                    // ergometers and treadmills report ogsNone, and treadmills also report no
                    // automatic mode.
                    OnlineGearSet tmpOnlineGearSet = (OnlineGearSet)((int)tmpTUser.UsedGearSet + 1);
                    OnlineAutomatic tmpOnlineAutomatic = tmpTUser.UserData.UseAutoGear ? OnlineAutomatic.oaOn : OnlineAutomatic.oaOff;
                    if (device.IsCrossErgometer)
                    {
                        tmpOnlineAutomatic = tmpTUser.UserData.UseAutoGearCross ? OnlineAutomatic.oaOn : OnlineAutomatic.oaOff;
                        tmpOnlineGearSet = OnlineGearSet.ogsNone;
                    }
                    else if (device.IsTreadmill)
                    {
                        tmpOnlineAutomatic = OnlineAutomatic.oaNone;
                        tmpOnlineGearSet = OnlineGearSet.ogsNone;
                    }

                    // A non-zero global MaxPulseValue takes priority; a value of 0 falls back to
                    // the user's custom max pulse when one is set, and otherwise to the standard
                    // one.
                    int provPulse = GARVATRODataModel.Instance.Settings.MaxPulseValue;
                    if (provPulse == 0)
                    {
                        provPulse = tmpTUser.UserData.HasCustomMaxPulse ? tmpTUser.UserData.CustomMaxPulse : tmpTUser.UserData.MaxPulse;
                    }

                    // FTP is read from the field that matches the device type and stays 0 for
                    // treadmills and any other device.
                    int provFtp = 0;
                    if (tmpTUser.Device.IsWheelErgometer)
                    {
                        provFtp = tmpTUser.UserData.FunctionalThresholdPowerErgo;
                    }
                    else if (tmpTUser.Device.IsCrossErgometer)
                    {
                        provFtp = tmpTUser.UserData.FunctionalThresholdPowerCross;
                    }
                    else if (tmpTUser.Device.IsRower)
                    {
                        provFtp = tmpTUser.UserData.FunctionalThresholdPowerRower;
                    }
                    // Each user's data is sent right after its device starts, before the next user
                    // is handled.
                    onlineClient.sendRaceUserData(tmpOnlineGearSet, tmpOnlineAutomatic, tmpTUser.OnlineUserID, provFtp, provPulse);

                }
                else
                {
                    // Stop all started users
                    startCount = -1;
                    // The loop stops at the first device that fails to start, and users after it
                    // are neither created nor started.
                    break;
                }
            }

            // Positions and the session are set up only when every device started.
            if (startCount == 1)
            {
                // Resetting to -1 lets the loop below choose the first own user in race order as
                // the camera player.
                GARVATRODataModel.Instance.CurrentCameraPlayer = -1;
                GARVATRODataModel.Instance.UserPositionsMutex.AcquireWriterLock(-1);
                // One UserPosition is created per race member, local or remote, all at the same
                // start position and with the device type of the first local user.
                for (int i = 0; i < race.UserList.Count; i++)
                {
                    UserPosition upos = new UserPosition(i, race.UserList[i].Username, race.UserList[i].TeamID, race.UserList[i].TeamShortName, startGeoPosition, -1, startPosition, users[0].Device.getType(), null);
                    upos.OnlineUserID = race.UserList[i].id;
                    upos.AvatarFilename = race.UserList[i].Avatar;
                    // A start distance of 2.5 gives a position distance of 2500; without a range
                    // it is 0.
                    upos.Distance = userStartPos * 1000;
                    upos.LastCourseIndex = lastCourseIndex; // Set index for calculation guessing at beginning
                    // For own users, ValueIndex is the member index's position in ownUserIndex,
                    // which is also its index in _users, so the alternate line matches the one
                    // chosen in the loop.
                    if (ownUserIndex.Contains(i))
                    {
                        upos.MarkAsOwnUser = true;
                        upos.ValueIndex = ownUserIndex.IndexOf(i);
                        upos.AlternateLineIndex = _users[upos.ValueIndex].AlternateLineIndex;

                        if (GARVATRODataModel.Instance.CurrentCameraPlayer == -1)
                            GARVATRODataModel.Instance.CurrentCameraPlayer = i;
                    }

                    GARVATRODataModel.Instance.UserPositions.Add(upos);
                }
                GARVATRODataModel.Instance.UserPositionsMutex.ReleaseWriterLock();

                // Start training
                foreach (TrainingUser trainingUser in _users)
                {
                    // Each TrainingUser is started on the course and set up for remote control
                    // only after all positions exist.
                    trainingUser.startTraining(course);

                    setupRemoteControl(trainingUser);
                }

                // Flags from any earlier session are cleared before IsRunning is set.
                trainingEnd = false;
                testInvalid = false;
                ipnNotReached = false;
                ipnTPFirstStep = false;
                GARVATRODataModel.Instance.TrainingEnd = false;
                IsRunning = true;
                courseChanged = true;

                // The online client is told this side is ready only after devices, positions and
                // users are all in place.
                onlineClient.readyForRace();
                GARVATRODataModel.Instance.UpdatePositionBindings();

                initTrainingValueVisibility();

                initSpeaker();
            }
            else
            {
                // Disable all started training
                foreach (TrainingUser trainingUser in _users)
                {
                    // This includes the user whose start failed, because it was added to _users
                    // before startTraining was called.
                    trainingUser.Device.stopTraining();
                }
            }

            return startCount;
        }

        /// <summary>
        /// These static tick counters are set from DateTime.Now.Ticks when Controller's static
        /// fields are initialized and are shared by every Controller instance.
        /// </summary>
        private static long lastonlineRaceRankingUpdate = System.DateTime.Now.Ticks;

        private static long driverChangeCounter = System.DateTime.Now.Ticks;

        private static long reconnectCounter = System.DateTime.Now.Ticks;

        private static long lastCall = 0;

        /// <summary>
        /// Continues studio online training with a list of users
        /// </summary>
        /// <returns></returns>
        public int continueStudioOnlineTraining(UserToDeviceList users)
        {
            // The early exits follow the same rules as the start method: a null or empty list
            // returns START_RACE, no joined race returns START_PARAM, and an unknown course
            // returns START_COURSE.
            if (users == null || users.Count == 0)
                return START_RACE;
            
            _courseStartPosition = -1;
            _courseTargetPosition = -1;

            // Marks the session as resumed rather than freshly started.
            trainingContinued = true;

            GARVATRODataModel.Instance.RaceRankingsMutex.AcquireWriterLock(-1);
            GARVATRODataModel.Instance.RaceRankings.Clear();
            GARVATRODataModel.Instance.RaceResultRankings.Clear();
            GARVATRODataModel.Instance.RaceRankingsMutex.ReleaseWriterLock();
            GARVATRODataModel.Instance.RangeText = "";
            _users.Clear();

            // Get online arrangement course
            Client onlineClient = GARVATRODataModel.Instance.OnlineClient;
            Race race = onlineClient.JoinedRace;

            if (race == null)
                return START_PARAM;

            Course course = Manager.Instance.getCourse(race.CourseID);

            if (course == null)
                return START_COURSE;

            if (race.StartDistance > -1 && race.TargetDistance > -1 && race.TargetDistance > race.StartDistance)
            {
                _courseStartPosition = race.StartDistance;
                _courseTargetPosition = race.TargetDistance;
            }

            if (course.CourseType == CourseType.CourseTypeRoute)
            {
                course.StartPointID = race.RouteStartPointID;
                course.EndPointID = race.RouteEndPointID;
                course.calculateRoute(course.StartPointID, course.EndPointID);
            }

            // Headwind
            UseHeadwind = race.HeadwindDirection >= 0 &&
                race.HeadwindSpeed > 0;
            HeadwindDirection = race.HeadwindDirection;
            HeadwindSpeed = race.HeadwindSpeed;

            // Here the coordinate system is switched after the route and headwind are set, still
            // before distances are computed.
            Manager.changeCoordSystem(course);
            _course = course;
            _course.calculateDistances();

            GARVATRODataModel.Instance.TrainingCourseChanged = false;

            // Slots are counted for every entry, including those with Use off, so names keep their
            // original index i.
            GARVATRODataModel.Instance.TrainingValues.setUserValueCount(users.Count);

            GARVATRODataModel.Instance.UserPositionsMutex.AcquireWriterLock(-1);
            GARVATRODataModel.Instance.UserPositions.Clear();
            GARVATRODataModel.Instance.UserPositionsMutex.ReleaseWriterLock();

            Point2D startGeoPosition = _course.Points[0].GeoPosition;
            Point3D startPosition = _course.Points[0].Position3D;
            Int32 startCount = 1;

            normSpeedAt60RPM = -1;
            normMaxPower = -1;
            normMaxSpeed = -1;
            
            List<int> ownUserIndex = new List<int>();

            // Takes its final value from the last iteration that runs a start lookup, including
            // entries with Use off, because the lookup runs before the Use check.
            int lastCourseIndex = 0;
            double userStartPos = 0;
            for (int i = 0; i < users.Count; i++)
            {
                // Line indexes follow list position, so entries with Use off still take a place in
                // the line rotation.
                int alternateLineIndex = i % (_course.AlternatePoints.Count + 1);

                if (_courseStartPosition > -1)
                {
                    double startDistanceInMeter = 0;
                    _courseStartHeightUp = 0;
                    CoursePoint startPathPoint = new CoursePoint();
                    Vector2D outPathVec = new Vector2D();
                    if (_course.calculatePathPoint(alternateLineIndex, _courseStartPosition, out lastCourseIndex, out startPathPoint, out startDistanceInMeter, out outPathVec))
                    {
                        _courseStartHeightUp = startPathPoint.HeightUpFromStart;
                        startGeoPosition = startPathPoint.GeoPosition;
                        startPosition = startPathPoint.Position3D;
                    }

                    userStartPos = _courseStartPosition;
                }

                _courseTargetHeightUp = _course.HeightUp;

                if (_courseTargetPosition > -1 && !_course.IsTimeBased) // if time based course, the heightup is ignored -> not useful
                {
                    double targetDistanceInMeter = 0;
                    CoursePoint targetPathPoint = new CoursePoint();
                    Vector2D targetOutPathVec = new Vector2D();
                    int targetIndex;
                    if (_course.calculatePathPoint(0, _courseTargetPosition, out targetIndex, out targetPathPoint, out targetDistanceInMeter, out targetOutPathVec))
                    {
                        _courseTargetHeightUp = targetPathPoint.HeightUpFromStart;
                    }
                }

                // Entries with Use off take part only in the range lookups above; no TrainingUser,
                // device start or online data is created for them.
                if (users[i].Use)
                {

                    User user = users[i].UserData;
                    // The saved Training record supplies the distance, energy, duration and gear
                    // to resume from.
                    Training continueRecord = users[i].TrainingForContinue;
                    GARVATRO.Device.DeviceBase device = users[i].Device;
                    Database.CourseInfo courseInfo = new Database.CourseInfo();
                    DB.Instance.getInfoByCourseAndUser(course.ID.ToString(), user.ID, ref courseInfo);
                    if (!courseInfo.Valid)
                    {
                        courseInfo = new CourseInfo();
                        courseInfo.CourseID = course.ID.ToString();
                        courseInfo.ParentUser = user;
                        courseInfo.insert();
                    }

                    // Unlike in the start method, the norm speed comes from the first entry with
                    // Use on, since earlier entries may be skipped.
                    if (normSpeedAt60RPM < 0)
                    {
                        if (device.IsCrossErgometer)
                        {
                            normSpeedAt60RPM = 9.5;
                        }
                        else
                        {
                            normSpeedAt60RPM = 21.3;
                        }
                    }

                    TrainingUser tmpTUser = new TrainingUser(user, device, courseInfo, false);
                    tmpTUser.AlternateLineIndex = alternateLineIndex;
                    // continueTraining runs before headwind and range are written to the record,
                    // so those assignments below are applied on top of the resumed record.
                    tmpTUser.continueTraining(continueRecord);
                    _users.Add(tmpTUser);

                    if (UseHeadwind)
                    {
                        tmpTUser.TrainingRecord.HeadwindSpeed = HeadwindSpeed;
                        tmpTUser.TrainingRecord.HeadwindDirection = HeadwindDirection;
                    }

                    tmpTUser.TrainingRecord.StartPosition = _courseStartPosition;
                    tmpTUser.TrainingRecord.TargetPosition = _courseTargetPosition;

                    // Saved distance and energy are multiplied by 1000 before they reach the
                    // device, so a saved distance of 3.2 gives a device start distance of 3200;
                    // the duration is passed unchanged.
                    device.setStartDistance(continueRecord.Distance * 1000.0);
                    device.setStartEnergy(continueRecord.EnergyUse * 1000.0);
                    device.setStartTime(continueRecord.Duration);

                    // startTimeForContinue is a single field, so with several users it ends up
                    // holding the last resumed user's duration.
                    startTimeForContinue = continueRecord.Duration;

                    if (device.IsErgometer)
                    {
                        if (normMaxPower < 0)
                            normMaxPower = (int)device.MaxValue;
                        else if (normMaxPower > device.MaxValue)
                            normMaxPower = (int)device.MaxValue;
                    }
                    else if (device.IsTreadmill)
                    {
                        if (normMaxSpeed < 0)
                            normMaxSpeed = device.MaxValue;
                        else if (normMaxSpeed > device.MaxValue)
                            normMaxSpeed = device.MaxValue;
                    }

                    if (device.IsWheelErgometer)
                    {
                        minPowerLimit = Config.Instance.StudioMinPower;

                        tmpTUser.TrainingRecord.UseAutoPower = user.UseAutoGear;
                        if (race.GearSet != OnlineGearSet.ogsNone)
                        {
                            tmpTUser.TrainingRecord.GearSet = (GearSet)((int)race.GearSet - 1);
                            tmpTUser.UsedGearSet = (GearSet)((int)race.GearSet - 1);
                        }
                        else
                        {
                            // Without a race gear set, the gear comes from the saved record
                            // instead of the user's current setting.
                            tmpTUser.TrainingRecord.GearSet = continueRecord.GearSet;
                            tmpTUser.UsedGearSet = continueRecord.GearSet;
                        }
                    }
                    else if (device.IsCrossErgometer)
                    {
                        minPowerLimit = Config.Instance.StudioMinPower;

                        tmpTUser.TrainingRecord.UseAutoPower = user.UseAutoGearCross;
                        tmpTUser.TrainingRecord.GearSet = GearSet.Cross;
                        tmpTUser.UsedGearSet = GearSet.Cross;
                    }

                    useRealistic = false;
                    if (race.Reality > 0)
                    {
                        useRealistic = true;
                        PowerFactor = race.Reality;
                    }

                    tmpTUser.TrainingRecord.RealisticCalculation = useRealistic;
                    tmpTUser.TrainingRecord.PowerFactor = PowerFactor;
                    tmpTUser.OnlineUserID = onlineClient.getLoginUserIDByUsername(tmpTUser.UserData.PortalUsername);
                    tmpTUser.OnlinePlayerIndex = race.getMemberIndex(race.getMemberByID(tmpTUser.OnlineUserID));
                    ownUserIndex.Add(tmpTUser.OnlinePlayerIndex);

                    GARVATRODataModel.Instance.TrainingValues.setStringValue(ValueKey.vkName, i, race.getMemberByID(tmpTUser.OnlineUserID).Username);
                    bool startOk;

                    int iUser = (int)tmpTUser.UserData.MemorySlot;

                    int iOpt = (_course.CourseType == CourseType.CourseTypeErgometerDistance || _course.CourseType == CourseType.CourseTypeShortDistances || _course.CourseType == CourseType.CourseTypeRoute) && device.IsTreadmill ? 2 : 0;
                    device.SetUserConfiguration(tmpTUser.UserData.Weight, DeviceWeight, DeviceWheelDiameter, DeviceGearRatio);
                    startOk = device.startTraining(iUser, iOpt);

                    if (startOk)
                    {
                        // On resume, height distance and last distance receive the saved distance
                        // without scaling, whereas setStartDistance above received it multiplied
                        // by 1000.
                        device.HeightDistance = continueRecord.Distance;
                        device.LastDistance = continueRecord.Distance;
                        device.LastSpeed = 0;

                        tmpTUser.iUser = iUser;
                        tmpTUser.iOpt = iOpt;

                        OnlineGearSet tmpOnlineGearSet = (OnlineGearSet)((int)tmpTUser.UsedGearSet + 1);
                        OnlineAutomatic tmpOnlineAutomatic = tmpTUser.UserData.UseAutoGear ? OnlineAutomatic.oaOn : OnlineAutomatic.oaOff;
                        if (device.IsCrossErgometer)
                        {
                            tmpOnlineAutomatic = tmpTUser.UserData.UseAutoGearCross ? OnlineAutomatic.oaOn : OnlineAutomatic.oaOff;
                            tmpOnlineGearSet = OnlineGearSet.ogsNone;
                        }
                        else if (device.IsTreadmill)
                        {
                            tmpOnlineAutomatic = OnlineAutomatic.oaNone;
                            tmpOnlineGearSet = OnlineGearSet.ogsNone;
                        }

                        int provPulse = GARVATRODataModel.Instance.Settings.MaxPulseValue;
                        if (provPulse == 0)
                        {
                            provPulse = tmpTUser.UserData.HasCustomMaxPulse ? tmpTUser.UserData.CustomMaxPulse : tmpTUser.UserData.MaxPulse;
                        }

                        int provFtp = 0;
                        if (tmpTUser.Device.IsWheelErgometer)
                        {
                            provFtp = tmpTUser.UserData.FunctionalThresholdPowerErgo;
                        }
                        else if (tmpTUser.Device.IsCrossErgometer)
                        {
                            provFtp = tmpTUser.UserData.FunctionalThresholdPowerCross;
                        }
                        else if (tmpTUser.Device.IsRower)
                        {
                            provFtp = tmpTUser.UserData.FunctionalThresholdPowerRower;
                        }
                        onlineClient.sendRaceUserData(tmpOnlineGearSet, tmpOnlineAutomatic, tmpTUser.OnlineUserID, provFtp, provPulse);

                    }
                    else
                    {
                        // Stop all started users 
                        startCount = -1;
                        break;
                    }
                }
            }

            // ownUserIndex and _users both grow only for entries with Use on, so IndexOf in the
            // loop below still gives the matching _users index.
            if (startCount == 1)
            {
                GARVATRODataModel.Instance.CurrentCameraPlayer = -1;
                GARVATRODataModel.Instance.UserPositionsMutex.AcquireWriterLock(-1);

                for (int i = 0; i < race.UserList.Count; i++)
                {
                    UserPosition upos = new UserPosition(i, race.UserList[i].Username, race.UserList[i].TeamID, race.UserList[i].TeamShortName, startGeoPosition, -1, startPosition, users[0].Device.getType(), null);

                    upos.OnlineUserID = race.UserList[i].id;
                    upos.AvatarFilename = race.UserList[i].Avatar;
                    upos.LastCourseIndex = lastCourseIndex;
                    upos.Distance = userStartPos * 1000;
                    if (ownUserIndex.Contains(i))
                    {
                        upos.MarkAsOwnUser = true;
                        upos.ValueIndex = ownUserIndex.IndexOf(i);
                        upos.AlternateLineIndex = _users[upos.ValueIndex].AlternateLineIndex;

                        if (GARVATRODataModel.Instance.CurrentCameraPlayer == -1)
                            GARVATRODataModel.Instance.CurrentCameraPlayer = i;
                    }

                    GARVATRODataModel.Instance.UserPositions.Add(upos);
                }
                GARVATRODataModel.Instance.UserPositionsMutex.ReleaseWriterLock();

                // Start training
                foreach (TrainingUser trainingUser in _users)
                {
                    // Instead of calling startTraining, this increases each resumed record's
                    // continue count before remote control is set up.
                    trainingUser.TrainingRecord.addContinues(); // Count as continue

                    setupRemoteControl(trainingUser);
                }
                trainingEnd = false;
                testInvalid = false;
                ipnNotReached = false;
                ipnTPFirstStep = false;
                GARVATRODataModel.Instance.TrainingEnd = false;
                IsRunning = true;
                courseChanged = true;

                onlineClient.readyForRace();
                GARVATRODataModel.Instance.UpdatePositionBindings();

                initTrainingValueVisibility();

                initSpeaker();
            }
            else
            {
                // Disable all started training
                foreach (TrainingUser trainingUser in _users)
                {
                    // Stops every device collected so far, including the one whose start failed.
                    trainingUser.Device.stopTraining();
                }
            }

            // Returns 1 on success, or -1 after a failed device start.
            return startCount;
        }
    }
}
