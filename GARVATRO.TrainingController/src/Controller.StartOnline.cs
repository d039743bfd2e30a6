/*
 * Sets up one local user for an online race the client has already joined, either as a fresh start
 * or as a resumption of a stored training. Each method clears the shared rankings and player
 * markers and loads the race's course. It then applies the race's distance window, route,
 * headwind, gear and realism settings to a single TrainingUser. It builds one position marker per
 * race member and starts the device, reporting gear, automatic mode, FTP and maximum pulse to the
 * online client before signalling ready. Both return 1 on success and a negative code otherwise,
 * and they set the same controller fields that the running training later reads.
 */
using System;

using WMGeo;
using PELLERIX.CommonPCL;

using GARVATRO.Device;
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using GARVATRO.CourseManager;
using GARVATRO.DataModel;

namespace GARVATRO.TrainingController
{
    public partial class Controller : PropertyNotifyBase, IDisposable
    {
        //+++ singleuser +++
        public int startSingleUserOnlineTraining(User user, DeviceBase device)
        {
            // Result codes: -4 when user or device is null, -5 when the client has joined no race,
            // -3 when the race's course is not known to the course manager, -1 when the device
            // refuses to start and 1 on success.
            if (user == null || device == null)
                return -4;

            // Reset the distance window to -1 ("no window") before reading the race, so a window
            // from an earlier training never carries over.
            _courseStartPosition = -1;
            _courseTargetPosition = -1;
            trainingContinued = false;

            // The rankings are shared with other readers, so they are cleared under the writer
            // lock; a timeout of -1 makes the call wait for as long as it takes.
            GARVATRODataModel.Instance.RaceRankingsMutex.AcquireWriterLock(-1);
            GARVATRODataModel.Instance.RaceRankings.Clear();
            GARVATRODataModel.Instance.RaceResultRankings.Clear();
            GARVATRODataModel.Instance.RaceRankingsMutex.ReleaseWriterLock();
            GARVATRODataModel.Instance.RangeText = "";

            // Only one TrainingUser is held for an online race; all other racers appear only as
            // UserPosition markers below.
            _users.Clear();

            // Load the selected online course
            var onClient = GARVATRODataModel.Instance.OnlineClient;
            var race = onClient.JoinedRace;
            if (race == null)
            {
                return -5;
            }

            var course = CourseManager.Manager.Instance.getCourse(race.CourseID);
            if (course == null)
                return -3;

            // The window is used only when both ends are set and the target lies beyond the start.
            // For example, start 2 and target 7 are taken, while start 5 and target 3 leave both
            // at -1 and the whole course is used.
            if (race.StartDistance > -1 && race.TargetDistance > -1 && race.TargetDistance > race.StartDistance)
            {
                _courseStartPosition = race.StartDistance;
                _courseTargetPosition = race.TargetDistance;
            }
            // Route-based courses take their start and end points from the race, and
            // calculateRoute runs before changeCoordSystem and calculateDistances, so those later
            // steps work on the route picked for this race.
            if (course.CourseType == GARVATRO.Database.Common.CourseType.RouteBased)
            {
                course.StartPointID = race.RouteStartPointID;
                course.EndPointID = race.RouteEndPointID;
                course.calculateRoute(course.StartPointID, course.EndPointID);
            }

            var courseInfo = new CourseInfo();
            DB.Instance.getInfoByCourseAndUser(course.ID.ToString(), user.ID, ref courseInfo);
            // When no stored info exists for this course and user, a fresh record is inserted, so
            // the TrainingUser below always gets a CourseInfo tied to both.
            if (!courseInfo.Valid)
            {
                courseInfo = new CourseInfo();
                courseInfo.CourseID = course.ID.ToString();
                courseInfo.ParentUser = user;
                courseInfo.insert();
            }

            CourseManager.Manager.changeCoordSystem(course);

            _course = course;
            _course.calculateDistances();
            GARVATRODataModel.Instance.TrainingCourseChanged = false;

            // Init values count
            GARVATRODataModel.Instance.TrainingValues.setUserValueCount(1);
            // One value slot is reserved, and slot 0 shows the online username; the own marker
            // later gets ValueIndex 0 to point at this slot.
            GARVATRODataModel.Instance.TrainingValues.setStringValue(ValueKey.vkName, 0, GARVATRODataModel.Instance.OnlineClient.getMyUsername());

            // Init users and user values
            var trainingUser = new TrainingUser(user, device, courseInfo, false);
            _users.Add(trainingUser);

            trainingUser.TrainingRecord.StartPosition = _courseStartPosition;
            trainingUser.TrainingRecord.TargetPosition = _courseTargetPosition;

            // Headwind is on only when the direction is 0 or more and the speed is above 0.
            // Direction 0 with speed 5 enables it, while any direction with speed 0 disables it;
            // direction and speed are still copied into the controller either way.
            UseHeadwind = race.HeadwindDirection >= 0 && race.HeadwindSpeed > 0;
            HeadwindDirection = race.HeadwindDirection;
            HeadwindSpeed = race.HeadwindSpeed;
            if (UseHeadwind)
            {
                trainingUser.TrainingRecord.HeadwindSpeed = HeadwindSpeed;
                trainingUser.TrainingRecord.HeadwindDirection = HeadwindDirection;
            }
            
            //Устанавливаем нормы для тренировки
            normSpeedAt60RPM = -1; //Норма скорости при 60об/мин
            // Cross ergometers get one norm value and every other device type gets the other.
            if (device.IsCrossErgometer)
            {
                normSpeedAt60RPM = 9.5;
            }
            else
            {
                normSpeedAt60RPM = 21.3;
            }
            normMaxSpeed = device.MaxValue;
            normMaxPower = (int)device.MaxValue;
            // Only wheel and cross ergometers set a minimum power limit and gear here; other
            // device types keep the controller's previous minPowerLimit and the TrainingUser's own
            // gear values.
            if (device.IsWheelErgometer) //Вело эргометр
            {
                //Устанавливаем минимальный лимит
                minPowerLimit = user.MinLimitPower;
                trainingUser.TrainingRecord.UseAutoPower = user.UseAutoGear;
                // A race GearSet of 0 means the race fixes no gear, so the user's own setting is
                // used. Any other value is shifted down by one into the database enum, e.g. race
                // value 3 becomes enum value 2.
                if (race.GearSet != 0)
                {
                    trainingUser.TrainingRecord.GearSet = (GARVATRO.Database.Common.GearSet)(race.GearSet - 1);
                    trainingUser.UsedGearSet = (GARVATRO.Database.Common.GearSet)(race.GearSet - 1);
                }
                else
                {
                    trainingUser.TrainingRecord.GearSet = user.GearSet;
                    trainingUser.UsedGearSet = user.GearSet;
                }
            }
            else if (device.IsCrossErgometer) //Эллиптический эргометр
            {
                minPowerLimit = user.MinLimitPowerCross;
                trainingUser.TrainingRecord.UseAutoPower = user.UseAutoGearCross;
                trainingUser.TrainingRecord.GearSet = GARVATRO.Database.Common.GearSet.Disabled;
                trainingUser.UsedGearSet = GARVATRO.Database.Common.GearSet.Disabled;
            }
            // Realistic mode is enabled only when the race's Reality is above 0, and that value
            // becomes the PowerFactor. Otherwise PowerFactor keeps whatever value the controller
            // already held, and that value is still written to the record.
            useRealistic = false;
            if (race.Reality > 0)
            {
                useRealistic = true;
                PowerFactor = race.Reality;
            }
            trainingUser.TrainingRecord.RealisticCalculation = useRealistic;
            trainingUser.TrainingRecord.PowerFactor = PowerFactor;

            // The index and ID stored here are compared with every race member below to find the
            // marker that belongs to this user.
            trainingUser.OnlinePlayerIndex = race.getMemberIndex(onClient.getMyRaceUser());
            trainingUser.OnlineUserID = onClient.getMyID();

            // Init graphvalues for the chart
            GARVATRODataModel.Instance.SingleUserTrainingData = trainingUser.TrainingDataRecords;

            // Init values for cooldown
            inCooldown = false;
            GARVATRODataModel.Instance.SingleCoolDownData = trainingUser.TrainingCoolDownData;

            // Init player positions
            GARVATRODataModel.Instance.UserPositionsMutex.AcquireWriterLock(-1);
            GARVATRODataModel.Instance.UserPositions.Clear();
            // Markers start at the first course point unless a start distance moves them further
            // along.
            Point2D pos0 = course.Points[0].GeoPosition;
            Point3D pos3d = course.Points[0].Position3D;
            double startDist = 0;
            int courseIndex = 0;
            if (_courseStartPosition > -1)
            {
                double left = 0;
                CoursePoint cpStart;
                Vector2D v;
                _courseStartHeightUp = 0;
                // calculatePathPoint converts the start distance into a course index and a point.
                // If it fails, the markers keep the first point's position and
                // _courseStartHeightUp stays 0, but courseIndex still receives whatever value the
                // call wrote.
                if (_course.calculatePathPoint(0, _courseStartPosition, out courseIndex, out cpStart, out left, out v))
                {
                    _courseStartHeightUp = cpStart.HeightUpFromStart;
                    pos0 = cpStart.GeoPosition;
                    pos3d = cpStart.Position3D;
                }
                startDist = _courseStartPosition;
            }
            // The target height defaults to the full course height and is only narrowed for
            // distance-limited, non-time-based courses. The markers keep the start courseIndex
            // as LastCourseIndex.
            _courseTargetHeightUp = _course.HeightUp;
            if (_courseTargetPosition > -1 && !_course.IsTimeBased)
            {
                double left = 0;
                CoursePoint cpTarget;
                Vector2D v;
                int targetIndex;
                if (_course.calculatePathPoint(0, _courseTargetPosition, out targetIndex, out cpTarget, out left, out v))
                {
                    _courseTargetHeightUp = cpTarget.HeightUpFromStart;
                }
            }
            for (int i = 0; i < race.UserList.Count; i++)
            {
                UserPosition pos = new UserPosition(i, race.UserList[i].Username, race.UserList[i].TeamID, race.UserList[i].TeamShortName, pos0, -1, pos3d, device.getType(), null);
                pos.OnlineUserID = race.UserList[i].id;
                pos.AvatarFilename = race.UserList[i].Avatar;
                // Distances are scaled by 1000 for the markers, e.g. a start distance of 2.5
                // becomes 2500, and without a window they start at 0.
                pos.Distance = startDist * 1000.0;
                pos.LastCourseIndex = courseIndex;
                // A marker is treated as this user's only when both the member index and the
                // online ID match. If either differs, no marker is marked and the camera player is
                // left unchanged.
                if (i == trainingUser.OnlinePlayerIndex && race.UserList[i].id == trainingUser.OnlineUserID)
                {
                    pos.MarkAsOwnUser = true;
                    pos.ValueIndex = 0;
                    GARVATRODataModel.Instance.CurrentCameraPlayer = i;
                }
                GARVATRODataModel.Instance.UserPositions.Add(pos);
            }
            GARVATRODataModel.Instance.UserPositionsMutex.ReleaseWriterLock();

            // Start the device
            var memorySlot = trainingUser.UserData.MemorySlot;
            // Option 2 is passed only for a treadmill on a distance-based, interval or route-based
            // course; every other combination uses 0.
            var opt = ((course.CourseType == Database.Common.CourseType.DistanceBased || course.CourseType == Database.Common.CourseType.IntervalTraining
                || course.CourseType == Database.Common.CourseType.RouteBased) && (device.IsTreadmill)) ? 2 : 0;

            device.SetUserConfiguration(trainingUser.UserData.Weight, Controller.DeviceWeight, Controller.DeviceWheelDiameter, Controller.DeviceGearRatio);
            // The memory slot and option are kept on the TrainingUser after a successful start,
            // next to the device.
            if (device.startTraining((int)memorySlot, opt))
            {
                trainingUser.startTraining(course);
                trainingUser.iUser = (int)memorySlot;
                trainingUser.iOpt = opt;
                // The online gear is the inverse of the shift above, the used gear plus one. Cross
                // ergometers and treadmills override it with ogsNone, and treadmills also report
                // no automatic mode.
                GARVATRO.OnlineClient.OnlineGearSet gs = (OnlineClient.OnlineGearSet)((int)trainingUser.UsedGearSet + 1);
                GARVATRO.OnlineClient.OnlineAutomatic auto = trainingUser.UserData.UseAutoGear ? GARVATRO.OnlineClient.OnlineAutomatic.oaOn : GARVATRO.OnlineClient.OnlineAutomatic.oaOff;
                if (device.IsCrossErgometer)
                {
                    auto = trainingUser.UserData.UseAutoGearCross ? GARVATRO.OnlineClient.OnlineAutomatic.oaOn : GARVATRO.OnlineClient.OnlineAutomatic.oaOff;
                    gs = GARVATRO.OnlineClient.OnlineGearSet.ogsNone;
                }
                else if (device.IsTreadmill)
                {
                    auto = GARVATRO.OnlineClient.OnlineAutomatic.oaNone;
                    gs = GARVATRO.OnlineClient.OnlineGearSet.ogsNone;
                }
                // A maximum pulse of 0 in the settings means "not set", so the user's custom
                // maximum is used when they have one, otherwise their stored MaxPulse.
                int maxPulse = GARVATRODataModel.Instance.Settings.MaxPulseValue;
                if (maxPulse == 0)
                {
                    maxPulse = trainingUser.UserData.HasCustomMaxPulse ? trainingUser.UserData.CustomMaxPulse : trainingUser.UserData.MaxPulse;
                }
                // FTP is chosen per device type and stays 0 for any device that is not a wheel
                // ergometer, cross ergometer or rower, such as a treadmill.
                int ftp = 0;
                if (trainingUser.Device.IsWheelErgometer)
                {
                    ftp = trainingUser.UserData.FunctionalThresholdPowerErgo;
                }
                else if (trainingUser.Device.IsCrossErgometer)
                {
                    ftp = trainingUser.UserData.FunctionalThresholdPowerCross;
                }
                else if (trainingUser.Device.IsRower)
                {
                    ftp = trainingUser.UserData.FunctionalThresholdPowerRower;
                }
                // The user data is sent before readyForRace, so the server has gear, automatic
                // mode, FTP and pulse limits when it sees this user as ready.
                onClient.sendRaceUserData(gs, auto, ftp, maxPulse);
                onClient.readyForRace();
                GARVATRODataModel.Instance.UpdatePositionBindings();
                GARVATRODataModel.Instance.UpdateUserDataBindings();
                // These flags clear end and test state left from an earlier training before
                // IsRunning switches on.
                trainingEnd = false;
                testInvalid = false;
                ipnNotReached = false;
                ipnTPFirstStep = false;
                GARVATRODataModel.Instance.TrainingEnd = false;
                IsRunning = true;
                courseChanged = true;

                // A fresh start resets the device's distance and speed trackers to zero, while a
                // resumed training seeds them with the stored distance.
                device.HeightDistance = 0;
                device.LastDistance = 0;
                device.LastSpeed = 0;

                initTrainingValueVisibility();
                initSpeaker();
                setupRemoteControl(trainingUser);
                return 1;
            }
            else
            {
                // A failed start stops the device so it is not left half-started; the TrainingUser
                // stays in _users, but IsRunning is not set.
                device.stopTraining();
                return -1;
            }
        }


        /// <summary>
        /// Resumes a stored training in the current online race with the same result codes as a
        /// fresh start. The stored distance, energy and duration are carried into the device and
        /// the markers, and any exception is traced and turned into -1.
        /// </summary>
        public int continueSingleUserOnlineTraining(User user, DeviceBase device, Training training)
        {
            if (user == null || device == null || training == null)
                return -4;

            // The early returns inside this block (-5 and -3) leave without stopping the device,
            // whereas an exception or a refused start falls through to stopTraining and -1.
            try
            {
                _courseStartPosition = -1;
                _courseTargetPosition = -1;
                // Marks this run as a resumption.
                trainingContinued = true;

                GARVATRODataModel.Instance.RaceRankingsMutex.AcquireWriterLock(-1);
                GARVATRODataModel.Instance.RaceRankings.Clear();
                GARVATRODataModel.Instance.RaceResultRankings.Clear();
                GARVATRODataModel.Instance.RaceRankingsMutex.ReleaseWriterLock();
                GARVATRODataModel.Instance.RangeText = "";

                _users.Clear();

                // Load the selected online course
                var onClient = GARVATRODataModel.Instance.OnlineClient;
                var race = onClient.JoinedRace;
                if (race == null)
                {
                    return -5;
                }

                var course = CourseManager.Manager.Instance.getCourse(race.CourseID);
                if (course == null)
                    return -3;

                if (race.StartDistance > -1 && race.TargetDistance > -1 && race.TargetDistance > race.StartDistance)
                {
                    _courseStartPosition = race.StartDistance;
                    _courseTargetPosition = race.TargetDistance;
                }
                if (course.CourseType == GARVATRO.Database.Common.CourseType.RouteBased)
                {
                    course.StartPointID = race.RouteStartPointID;
                    course.EndPointID = race.RouteEndPointID;
                    course.calculateRoute(course.StartPointID, course.EndPointID);
                }

                // Headwind is read before the TrainingUser exists here, so its values can be put
                // on the record before continueTraining runs.
                UseHeadwind = race.HeadwindDirection >= 0 && race.HeadwindSpeed > 0;
                HeadwindDirection = race.HeadwindDirection;
                HeadwindSpeed = race.HeadwindSpeed;

                var courseInfo = new CourseInfo();
                DB.Instance.getInfoByCourseAndUser(course.ID.ToString(), user.ID, ref courseInfo);
                if (!courseInfo.Valid)
                {
                    courseInfo = new CourseInfo();
                    courseInfo.CourseID = course.ID.ToString();
                    courseInfo.ParentUser = user;
                    courseInfo.insert();
                }

                CourseManager.Manager.changeCoordSystem(course);

                _course = course;
                _course.calculateDistances();
                GARVATRODataModel.Instance.TrainingCourseChanged = false;

                // Init values count
                GARVATRODataModel.Instance.TrainingValues.setUserValueCount(1);
                GARVATRODataModel.Instance.TrainingValues.setStringValue(ValueKey.vkName, 0, GARVATRODataModel.Instance.OnlineClient.getMyUsername());

                // Init users and user values
                var trainingUser = new TrainingUser(user, device, courseInfo, false);
                if (UseHeadwind)
                {
                    trainingUser.TrainingRecord.HeadwindSpeed = HeadwindSpeed;
                    trainingUser.TrainingRecord.HeadwindDirection = HeadwindDirection;
                }
                // continueTraining runs before the user is added and takes the place of the
                // startTraining call that a fresh start makes after the device starts.
                trainingUser.continueTraining(training);
                _users.Add(trainingUser);

                trainingUser.TrainingRecord.StartPosition = _courseStartPosition;
                trainingUser.TrainingRecord.TargetPosition = _courseTargetPosition;

                // The device is seeded with the stored totals, with distance and energy scaled by
                // 1000. For example, 3.2 distance becomes 3200 and 0.45 energy becomes 450, and
                // the stored duration is also kept in startTimeForContinue.
                device.setStartDistance(training.Distance * 1000.0);
                device.setStartEnergy(training.EnergyUse * 1000.0);
                device.setStartTime((double)training.Duration);
                startTimeForContinue = training.Duration;

                //Устанавливаем нормы для тренировки
                normSpeedAt60RPM = -1; //Норма скорости при 60об/мин
                if (device.IsCrossErgometer)
                {
                    normSpeedAt60RPM = 9.5;
                }
                else
                {
                    normSpeedAt60RPM = 21.3;
                }
                normMaxSpeed = device.MaxValue;
                normMaxPower = (int)device.MaxValue;

                if (device.IsWheelErgometer) //Вело эргометр
                {
                    //Устанавливаем минимальный лимит
                    minPowerLimit = user.MinLimitPower;
                    trainingUser.TrainingRecord.UseAutoPower = user.UseAutoGear;
                    if (race.GearSet != 0)
                    {
                        trainingUser.TrainingRecord.GearSet = (GARVATRO.Database.Common.GearSet)(race.GearSet - 1);
                        trainingUser.UsedGearSet = (GARVATRO.Database.Common.GearSet)(race.GearSet - 1);
                    }
                    else
                    {
                        // Without a race-fixed gear, the resumed training keeps the gear stored in
                        // the training rather than the user's current setting.
                        trainingUser.TrainingRecord.GearSet = training.GearSet;
                        trainingUser.UsedGearSet = training.GearSet;
                    }
                }
                else if (device.IsCrossErgometer) //Эллиптический эргометр
                {
                    minPowerLimit = user.MinLimitPowerCross;
                    trainingUser.TrainingRecord.UseAutoPower = user.UseAutoGearCross;
                    trainingUser.TrainingRecord.GearSet = GARVATRO.Database.Common.GearSet.Disabled;
                    trainingUser.UsedGearSet = GARVATRO.Database.Common.GearSet.Disabled;
                }
                useRealistic = false;
                if (race.Reality > 0)
                {
                    useRealistic = true;
                    PowerFactor = race.Reality;
                }
                trainingUser.TrainingRecord.RealisticCalculation = useRealistic;
                trainingUser.TrainingRecord.PowerFactor = PowerFactor;

                trainingUser.OnlinePlayerIndex = race.getMemberIndex(onClient.getMyRaceUser());
                trainingUser.OnlineUserID = onClient.getMyID();

                // Init graphvalues for the chart
                GARVATRODataModel.Instance.SingleUserTrainingData = trainingUser.TrainingDataRecords;

                // Init values for cooldown
                inCooldown = false;
                GARVATRODataModel.Instance.SingleCoolDownData = trainingUser.TrainingCoolDownData;

                // Init player positions
                GARVATRODataModel.Instance.UserPositionsMutex.AcquireWriterLock(-1);
                // Unlike the fresh start, the writer lock here is released in finally, so an
                // exception while building markers does not leave it held.
                try
                {
                GARVATRODataModel.Instance.UserPositions.Clear();
                Point2D pos0 = course.Points[0].GeoPosition;
                Point3D pos3d = course.Points[0].Position3D;
                int courseIndex = 0;
                // Markers start from the distance already covered. A start window adds its offset,
                // e.g. a stored distance of 3 with a window start of 2 gives 5, which becomes 5000
                // on the markers.
                double startDist = (double)training.Distance;
                if (_courseStartPosition > -1)
                {
                    double left = 0;
                    CoursePoint cpStart;
                    Vector2D v;
                    _courseStartHeightUp = 0;
                    if (_course.calculatePathPoint(0, _courseStartPosition, out courseIndex, out cpStart, out left, out v))
                    {
                        _courseStartHeightUp = cpStart.HeightUpFromStart;
                        pos0 = cpStart.GeoPosition;
                        pos3d = cpStart.Position3D;
                    }
                    startDist += _courseStartPosition;
                }
                _courseTargetHeightUp = _course.HeightUp;
                if (_courseTargetPosition > -1 && !_course.IsTimeBased)
                {
                    double left = 0;
                    CoursePoint cpTarget;
                    Vector2D v;
                    int targetIndex;
                    if (_course.calculatePathPoint(0, _courseTargetPosition, out targetIndex, out cpTarget, out left, out v))
                    {
                        _courseTargetHeightUp = cpTarget.HeightUpFromStart;
                    }
                }
                for (int i = 0; i < race.UserList.Count; i++)
                {
                    UserPosition pos = new UserPosition(i, race.UserList[i].Username, race.UserList[i].TeamID, race.UserList[i].TeamShortName, pos0, -1, pos3d, device.getType(), null);
                    pos.OnlineUserID = race.UserList[i].id;
                    pos.AvatarFilename = race.UserList[i].Avatar;
                    pos.Distance = startDist * 1000.0;
                    pos.LastCourseIndex = courseIndex;
                    if (i == trainingUser.OnlinePlayerIndex && race.UserList[i].id == trainingUser.OnlineUserID)
                    {
                        pos.MarkAsOwnUser = true;
                        pos.ValueIndex = 0;
                        GARVATRODataModel.Instance.CurrentCameraPlayer = i;
                    }
                    GARVATRODataModel.Instance.UserPositions.Add(pos);
                }
                }
                finally
                {
                    GARVATRODataModel.Instance.UserPositionsMutex.ReleaseWriterLock();
                }

                // Start the device
                var memorySlot = trainingUser.UserData.MemorySlot;
                var opt = ((course.CourseType == Database.Common.CourseType.DistanceBased || course.CourseType == Database.Common.CourseType.IntervalTraining
                    || course.CourseType == Database.Common.CourseType.RouteBased) && (device.IsTreadmill)) ? 2 : 0;

                device.SetUserConfiguration(trainingUser.UserData.Weight, Controller.DeviceWeight, Controller.DeviceWheelDiameter, Controller.DeviceGearRatio);
                // A refused start skips this block and falls through to stopTraining and -1 after
                // the try.
                if (device.startTraining((int)memorySlot, opt))
                {
                    trainingUser.iUser = (int)memorySlot;
                    trainingUser.iOpt = opt;
                    GARVATRO.OnlineClient.OnlineGearSet gs = (OnlineClient.OnlineGearSet)((int)trainingUser.UsedGearSet + 1);
                    GARVATRO.OnlineClient.OnlineAutomatic auto = trainingUser.UserData.UseAutoGear ? GARVATRO.OnlineClient.OnlineAutomatic.oaOn : GARVATRO.OnlineClient.OnlineAutomatic.oaOff;
                    if (device.IsCrossErgometer)
                    {
                        auto = trainingUser.UserData.UseAutoGearCross ? GARVATRO.OnlineClient.OnlineAutomatic.oaOn : GARVATRO.OnlineClient.OnlineAutomatic.oaOff;
                        gs = GARVATRO.OnlineClient.OnlineGearSet.ogsNone;
                    } else if (device.IsTreadmill)
                    {
                        auto = GARVATRO.OnlineClient.OnlineAutomatic.oaNone;
                        gs = GARVATRO.OnlineClient.OnlineGearSet.ogsNone;
                    }
                    int maxPulse = GARVATRODataModel.Instance.Settings.MaxPulseValue;
                    if (maxPulse == 0)
                    {
                        maxPulse = trainingUser.UserData.HasCustomMaxPulse ? trainingUser.UserData.CustomMaxPulse : trainingUser.UserData.MaxPulse;
                    }
                    int ftp = 0;
                    if (trainingUser.Device.IsWheelErgometer)
                    {
                        ftp = trainingUser.UserData.FunctionalThresholdPowerErgo;
                    }
                    else if (trainingUser.Device.IsCrossErgometer)
                    {
                        ftp = trainingUser.UserData.FunctionalThresholdPowerCross;
                    }
                    else if (trainingUser.Device.IsRower)
                    {
                        ftp = trainingUser.UserData.FunctionalThresholdPowerRower;
                    }
                    onClient.sendRaceUserData(gs, auto, ftp, maxPulse);
                    onClient.readyForRace();
                    GARVATRODataModel.Instance.UpdatePositionBindings();
                    GARVATRODataModel.Instance.UpdateUserDataBindings();
                    trainingEnd = false;
                    testInvalid = false;
                    ipnNotReached = false;
                    ipnTPFirstStep = false;
                    GARVATRODataModel.Instance.TrainingEnd = false;
                    IsRunning = true;
                    courseChanged = true;
                    // The resumption is recorded on the stored training only once the device has
                    // started and the client has been told it is ready.
                    training.addContinues();

                    // The height and distance trackers begin at the stored distance, so progress
                    // continues from where the training stopped.
                    device.HeightDistance = training.Distance;
                    device.LastDistance = training.Distance;
                    device.LastSpeed = 0;

                    initTrainingValueVisibility();
                    initSpeaker();
                    setupRemoteControl(trainingUser);
                    return 1;
                }
            }
            catch (Exception ex)
            {
                // Only the message is traced; the method then stops the device and returns -1 like
                // a refused start.
                Platform.TraceWriteLine("Controller.continueSingleUserOnlineTraining: " + ex.Message);
            }
            device.stopTraining();
            return -1;
        }
    }
}
