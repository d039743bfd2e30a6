/*
 * Starts a training session on a course in one of three ways: one user, several users sharing one
 * course, or one user resuming a stored training. Each entry point returns 1 on success, -1 when a
 * device will not start and -3 on invalid arguments. Each resets the shared race rankings and user
 * positions in the GARVATRODataModel singleton under their writer locks and clears _users. It also
 * ensures a CourseInfo database record exists for each user and prepares the course with
 * Manager.changeCoordSystem and calculateDistances. It then builds a TrainingUser per user and
 * maps the start and target positions onto course points to get the starting position and height
 * values. Finally it configures and starts each device, and only after a successful start marks
 * the controller running and initialises value visibility, speaker and remote control.
 */
using System;
using System.Linq;
using PELLERIX.CommonPCL;
using WMGeo;
using GARVATRO.Device;
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using GARVATRO.CourseManager;
using GARVATRO.DataModel;
using GARVATRO.OnlineClient;

namespace GARVATRO.TrainingController
{
    public partial class Controller : PropertyNotifyBase, IDisposable
    {
        /// <summary>
        /// Prepares and starts a session for one user on one device. start and target are course
        /// positions, and a value of -1 or less counts as unset. It returns -3 before touching any
        /// state if an argument is null, the course has no points on path index 0, or a set target
        /// lies before the start. For example, start 5 with target 3 fails, while start 5 with
        /// target -1 passes because no target is set. Returns -1 if the device will not start and 1
        /// on success.
        /// </summary>
        public int startSingleUserTraining(User user, DeviceBase device, Course course, double start, double target,bool useHeadwind, double headwindDir, double headwindSpeed)
        {
            if(user == null || device == null || course == null || course.getNumberOfPoints(0) == 0 || (start > target && target > -1))
            {
                return -3;
            }

            // Stored first because the path lookups below and the training record both read these
            // fields.
            _courseStartPosition = start;
            _courseTargetPosition = target;

            // Marks this as a fresh start; continueTraining sets the same flag to true instead.
            trainingContinued = false;

            // The rankings are cleared under the writer lock; a timeout of -1 waits without limit
            // for the lock.
            GARVATRODataModel.Instance.RaceRankingsMutex.AcquireWriterLock(-1);

            GARVATRODataModel.Instance.RaceRankings.Clear();
            GARVATRODataModel.Instance.RaceResultRankings.Clear();
            
            GARVATRODataModel.Instance.RaceRankingsMutex.ReleaseWriterLock();

            GARVATRODataModel.Instance.RangeText = "";

            // _users holds the session's TrainingUser objects; after this clear it will contain
            // only this user.
            _users.Clear();

            CourseInfo courseInfo = new CourseInfo();
            // Looks up the record for this course and user, passing the course ID as a string.
            // When none is found (Valid is false), a fresh CourseInfo is created, linked to the
            // user and inserted, so TrainingUser receives a record in both cases.
            DB.Instance.getInfoByCourseAndUser(course.ID + "", user.ID , ref courseInfo);
            if(courseInfo.Valid == false)
            {
                courseInfo = new CourseInfo();
                courseInfo.CourseID = course.ID + "";
                courseInfo.ParentUser = user;
                courseInfo.insert();
            }
            
            // The course is switched to its coordinate system and its distances are computed
            // before any calculatePathPoint lookup below uses it.
            Manager.changeCoordSystem(course);
            _course = course;
            _course.calculateDistances();
            
            GARVATRODataModel.Instance.TrainingCourseChanged = false;

            // Copied from the course's AllPointsWith flags and kept on the controller for the
            // session.
            baseIsPower = _course.AllPointsWithWatt;
            baseIsPulse = _course.AllPointsWithPulse;
            baseIsSpeed = _course.AllPointsWithSpeed;
            baseIsBrakeLevel = _course.AllPointsWithBrakeLevel;


            // A MaxPulse course uses the user's custom maximum when HasCustomMaxPulse is set,
            // otherwise the user's MaxPulse. The target-pulse block runs after this one, so on a
            // course with both flags TargetPulse is the value that remains.
            if(_course.MaxPulse)
            {
                GARVATRODataModel.Instance.Settings.MaxPulseValue = user.HasCustomMaxPulse ? user.CustomMaxPulse : user.MaxPulse;
                GARVATRODataModel.Instance.Settings.MaxPulseOn = true;
            }

            if (_course.WithTargetPulse)
            {
                GARVATRODataModel.Instance.Settings.MaxPulseValue = _course.TargetPulse;
                GARVATRODataModel.Instance.Settings.MaxPulseOn = true;
            }

            inCooldown = false;
            
            // The value table is sized for one user before the name is written into slot 0.
            GARVATRODataModel.Instance.TrainingValues.setUserValueCount(1);
            GARVATRODataModel.Instance.TrainingValues.setStringValue(ValueKey.vkName, 0, user.GetAliasOrName());

            TrainingUser trainingUser = new TrainingUser(user, device, courseInfo, false);
            _users.Add(trainingUser);

            // Start and target go into the record exactly as given, including -1 for unset.
            trainingUser.TrainingRecord.StartPosition = _courseStartPosition;
            trainingUser.TrainingRecord.TargetPosition = _courseTargetPosition;

            // The headwind values are always stored on the controller, but they are copied into
            // the record only when headwind is on.
            UseHeadwind = useHeadwind;

            HeadwindSpeed = headwindSpeed;
            HeadwindDirection = headwindDir;

            if (UseHeadwind)
            {
                trainingUser.TrainingRecord.HeadwindDirection = HeadwindDirection;
                trainingUser.TrainingRecord.HeadwindSpeed = HeadwindSpeed;
            }

            // Single-user normalisation uses no speed-at-60-RPM value (-1); both the speed and
            // power limits come from this device's MaxValue, with power truncated to int.
            normSpeedAt60RPM = -1.0;
            normMaxSpeed = device.MaxValue;
            normMaxPower = (int)device.MaxValue;


            // Wheel ergometers take power factor, minimum power, auto-gear flag and gear set from
            // the user profile. Cross ergometers use the Cross variants of those values and the
            // Big gear set, and write no gear set to the record. Other device types keep the
            // controller's existing PowerFactor and minPowerLimit.
            if (device.IsWheelErgometer)
            {
                useRealistic = true;
                PowerFactor = user.PowerFactor;
                minPowerLimit = user.MinLimitPower;
                trainingUser.TrainingRecord.UseAutoPower = user.UseAutoGear;
                trainingUser.TrainingRecord.GearSet = user.GearSet;
                trainingUser.UsedGearSet = user.GearSet;
            }
            else if (device.IsCrossErgometer)
            {
                
                useRealistic = true;
                PowerFactor = user.PowerFactorCross;
                minPowerLimit = user.MinLimitPowerCross;
                trainingUser.TrainingRecord.UseAutoPower = user.UseAutoGearCross;
                trainingUser.UsedGearSet = GearSet.Big;

            }

            useRealistic = true;

            // The record stores useRealistic as set just above, and the PowerFactor chosen by the
            // device branch.
            trainingUser.TrainingRecord.RealisticCalculation = useRealistic;
            trainingUser.TrainingRecord.PowerFactor = PowerFactor;

            // The data model is handed this user's data and cool-down record collections.
            GARVATRODataModel.Instance.SingleUserTrainingData = trainingUser.TrainingDataRecords;
            GARVATRODataModel.Instance.SingleCoolDownData = trainingUser.TrainingCoolDownData;

            // Default start is the first point of the main path. It is replaced below when a start
            // position is set on a distance-based course and the lookup succeeds.
            WMGeo.Point2D coursePos = course.Points[0].GeoPosition;
            WMGeo.Point3D coursePos3D = course.Points[0].Position3D;

            int pointIndex = 0;
            // pointIndex and distance stay 0 unless a start position applies.
            double distance = 0;
            {
                CoursePoint startPoint;


                // Start positions are used only on courses that are not time based. The lookup on
                // path index 0 returns the point at that position: its HeightUpFromStart becomes
                // _courseStartHeightUp, and its positions replace the defaults. If the lookup
                // fails, the defaults remain but distance still becomes the start position.
                if (_courseStartPosition > -1 && _course.IsTimeBased == false)
                {
                    double pointDist = 0;

                    _courseStartHeightUp = 0;

                    Vector2D dir;

                    // pointIndex is left at the start point's index, and that value is what
                    // ends up in LastCourseIndex; the target lookup below has its own index.
                    if (_course.calculatePathPoint(0, _courseStartPosition, out pointIndex, out startPoint, out pointDist, out dir))
                    {
                        _courseStartHeightUp = startPoint.HeightUpFromStart;

                        coursePos = startPoint.GeoPosition;
                        coursePos3D = startPoint.Position3D;
                    }

                    distance = _courseStartPosition;
                }

                // Target height defaults to the course's HeightUp. It is replaced by the height at
                // the target point when a target is set on a distance-based course and the lookup
                // succeeds; the index that lookup finds is not used further.
                _courseTargetHeightUp = _course.HeightUp;
                {
                    CoursePoint endPoint;

                    if (_courseTargetPosition > -1 && _course.IsTimeBased == false)
                    {
                        double pointDist = 0;

                        Vector2D dir;

                        int targetIndex;
                        if (_course.calculatePathPoint(0, _courseTargetPosition, out targetIndex, out endPoint, out pointDist, out dir))
                        {
                            _courseTargetHeightUp = endPoint.HeightUpFromStart;
                        }
                    }
                    // Under the writer lock, the position list is reset to exactly one entry for
                    // this user, at the chosen start point.
                    GARVATRODataModel.Instance.UserPositionsMutex.AcquireWriterLock(-1);
                    GARVATRODataModel.Instance.UserPositions.Clear();
                    GARVATRODataModel.Instance.UserPositions.Add(new UserPosition(0, user.GetAliasOrName(), -1, null, coursePos, 0, coursePos3D, device.getType(), user));
                    GARVATRODataModel.Instance.UserPositionsMutex.ReleaseWriterLock();

                    // Example: a start position of 2.5 on a distance-based course gives Distance
                    // 2500 and LastCourseIndex at the start point. With no start position, or on a
                    // time-based course, both stay 0.
                    GARVATRODataModel.Instance.SingleUserPosition.LastCourseIndex = pointIndex;
                    GARVATRODataModel.Instance.SingleUserPosition.Distance = distance * 1000;

                    GARVATRODataModel.Instance.CurrentCameraPlayer = 0;

                    int memorySlot = (int)trainingUser.UserData.MemorySlot;

                  
                    // Device mode is 2 only for a treadmill on a GPS, GPS3D or Virtual course;
                    // every other case passes 0.
                    int deviceMode = 0;
                    if (device.IsTreadmill)
                    {
                        if (_course.CourseType == CourseType.GPS || _course.CourseType == CourseType.GPS3D || _course.CourseType == CourseType.Virtual)
                        {
                            deviceMode = 2;
                        }
                    }

                    // The device receives the user's weight plus the controller's DeviceWeight,
                    // DeviceWheelDiameter and DeviceGearRatio before it is started.
                    device.SetUserConfiguration(trainingUser.UserData.Weight, DeviceWeight, DeviceWheelDiameter, DeviceGearRatio);

                    // If the device starts, the user's training starts and the session state is
                    // reset. Otherwise stopTraining is called and -1 is returned, and the model
                    // state set above stays as it is.
                    if (device.startTraining(memorySlot, deviceMode))
                    {
                        trainingUser.startTraining(course);

                        GARVATRODataModel.Instance.UpdatePositionBindings();
                        GARVATRODataModel.Instance.UpdateUserDataBindings();

                        // Session flags are cleared and courseChanged is raised before IsRunning
                        // is set.
                        trainingEnd = false;
                        testInvalid = false;
                        ipnNotReached = false;
                        ipnTPFirstStep = false;
                        courseChanged = true;
                        GARVATRODataModel.Instance.TrainingEnd = false;

                        IsRunning = true;


                        // init
                        device.HeightDistance = 0;
                        // Device counters are zeroed for a fresh start; continueTraining seeds
                        // them from the stored training instead.
                        device.LastDistance = 0;
                        device.LastSpeed = 0;

                        initTrainingValueVisibility();

                        initSpeaker();

                        setupRemoteControl(trainingUser);

                        return 1;
                    }
                    else
                    {
                        device.stopTraining();
                        return -1;
                    }

                }
            }
        }

        /// <summary>
        /// Starts one session for every entry in users on a single course. Arguments are checked as
        /// in startSingleUserTraining, and an empty list also returns -3. Each user is set up and
        /// their device started in list order. The first device that fails to start ends the loop;
        /// every device already added is then stopped and -1 is returned.
        /// TrainingUser.startTraining and remote control run only after all devices have started.
        /// </summary>
        public int startMultiUserTraining(UserToDeviceList users, Course course, double start, double target, bool useHeadwind, double headwindDir, double headwindSpeed)
        {
            if(users == null || users.Count == 0 || course == null || course.getNumberOfPoints(0) == 0 || (start > target && target > -1))
            {
                return -3;
            }

            _courseStartPosition = start;
            _courseTargetPosition = target;

            trainingContinued = false;

            GARVATRODataModel.Instance.RaceRankingsMutex.AcquireWriterLock(-1);

            GARVATRODataModel.Instance.RaceRankings.Clear();
            GARVATRODataModel.Instance.RaceResultRankings.Clear();

            GARVATRODataModel.Instance.RaceRankingsMutex.ReleaseWriterLock();

            GARVATRODataModel.Instance.RangeText = "";

            _users.Clear();

            Manager.changeCoordSystem(course);
           
            _course = course;

            _course.calculateDistances();

            GARVATRODataModel.Instance.TrainingCourseChanged = false;

            baseIsPower = _course.AllPointsWithWatt;
            baseIsPulse = _course.AllPointsWithPulse;
            baseIsSpeed = _course.AllPointsWithSpeed;
            baseIsBrakeLevel = _course.AllPointsWithBrakeLevel;

            // Here only the course's target pulse sets the pulse limit; there is no per-user
            // maximum-pulse step.
            if (_course.WithTargetPulse)
            {
                GARVATRODataModel.Instance.Settings.MaxPulseValue = _course.TargetPulse;
                GARVATRODataModel.Instance.Settings.MaxPulseOn = true;
            }

            inCooldown = false;

            GARVATRODataModel.Instance.CurrentCameraPlayer = 0;
            
            // The value table is sized for all users and the position list is emptied; the loop
            // then adds one position per user.
            GARVATRODataModel.Instance.TrainingValues.setUserValueCount(users.Count);
            GARVATRODataModel.Instance.UserPositionsMutex.AcquireWriterLock(-1);
            GARVATRODataModel.Instance.UserPositions.Clear();
            GARVATRODataModel.Instance.UserPositionsMutex.ReleaseWriterLock();

            // result starts at 1 and becomes -1 on the first device failure. All three norm values
            // start unset at -1 and are filled inside the loop.
            int result = 1;
            normSpeedAt60RPM = -1.0;
            normMaxPower = -1;
            normMaxSpeed = -1;


            UseHeadwind = useHeadwind;
            HeadwindSpeed = headwindSpeed;
            HeadwindDirection = headwindDir;

            for (int i = 0; i < users.Count; i++)
            {
                int alternateLine = i % (course.AlternatePoints.Count + 1);
                int pointIndex = 0;
                double distance = 0;
                var coursePos = course.getPoint(alternateLine, 0).GeoPosition;
                var coursePos3D = course.getPoint(alternateLine, 0).Position3D;



                // The start lookup runs on the user's own line, so each line yields its own start
                // point and index. _courseStartHeightUp is a controller field, so after the loop
                // it holds the value from the last user processed.
                if (_courseStartPosition > -1 && _course.IsTimeBased == false)
                {
                    
                    {
                        double pointDist = 0;
                        Vector2D dir;
                        CoursePoint startPoint;
                        _courseStartHeightUp = 0;
                        if (_course.calculatePathPoint(alternateLine, _courseStartPosition, out pointIndex, out startPoint, out pointDist, out dir))
                        {
                            _courseStartHeightUp = startPoint.HeightUpFromStart;
                            coursePos = startPoint.GeoPosition;
                            coursePos3D = startPoint.Position3D;
                        }
                        distance = _courseStartPosition;
                    }
                }

                // The target lookup uses path index 0 for every user. As with the start height,
                // the value from the last iteration remains.
                _courseTargetHeightUp = _course.HeightUp;

                    if (_courseTargetPosition > -1 && _course.IsTimeBased == false)
                    {

                        double pointDist = 0;
                        Vector2D dir;
                        CoursePoint endPoint;

                        int targetIndex;
                        if (_course.calculatePathPoint(0, _courseTargetPosition, out targetIndex, out endPoint, out pointDist, out dir))
                        {
                            _courseTargetHeightUp = endPoint.HeightUpFromStart;
                        }
                             
                    }

                    // Each entry supplies the user and device; the user's name goes into value
                    // slot i.
                    User user = users[i].UserData;

                    GARVATRODataModel.Instance.TrainingValues.setStringValue(ValueKey.vkName, i, user.GetAliasOrName());

                    DeviceBase device = users[i].Device;

                    CourseInfo courseInfo = new CourseInfo();

                    // Same find-or-insert CourseInfo step as the single-user path, done once per
                    // user.
                    DB.Instance.getInfoByCourseAndUser("" + course.ID, user.ID, ref courseInfo);

                    if (courseInfo.Valid == false)
                    {
                        courseInfo = new CourseInfo();
                        courseInfo.CourseID = course.ID + "";
                        courseInfo.ParentUser = user;
                        courseInfo.insert();
                    }

                    // normSpeedAt60RPM is fixed from the first user's device only: 9.5 for a cross
                    // ergometer, otherwise 21.3.
                    if(i == 0)
                    {
                        if(device.IsCrossErgometer)
                        {
                            normSpeedAt60RPM = 9.5;
                        }
                        else
                        {
                            normSpeedAt60RPM = 21.3;
                        }
                    }

                    TrainingUser trainingUser = new TrainingUser(user, device, courseInfo, false);
                    _users.Add(trainingUser);

                    trainingUser.TrainingRecord.StartPosition = _courseStartPosition;
                    trainingUser.TrainingRecord.TargetPosition = _courseTargetPosition;

                    if (UseHeadwind)
                    {
                        trainingUser.TrainingRecord.HeadwindDirection = HeadwindDirection;
                        trainingUser.TrainingRecord.HeadwindSpeed = HeadwindSpeed;
                    }

                    // normMaxPower becomes the smallest MaxValue among ergometer devices, and
                    // normMaxSpeed the smallest among treadmills. For example, ergometers with 400
                    // and 300 give 300. A limit stays -1 when no device of that kind is in the
                    // list.
                    if (device.IsErgometer)
                    {
                        if (normMaxPower < 0)
                        {
                            normMaxPower = (int)device.MaxValue;
                        }
                        else
                        {
                            if (normMaxPower > device.MaxValue)
                            {
                                normMaxPower = (int)device.MaxValue;
                            }
                        }
                    }
                    else
                    {
                        if (device.IsTreadmill)
                        {
                            if (normMaxSpeed < 0)
                            {
                                normMaxSpeed = device.MaxValue;
                            }
                            else
                            {
                                if (normMaxSpeed > device.MaxValue)
                                {
                                    normMaxSpeed = device.MaxValue;
                                }
                            }
                        }
                    }

                    // In studio mode, wheel and cross ergometers take the realistic flag, power
                    // factor and minimum power from the studio configuration, not from the user. A
                    // StudioGearSet of -1 means each user's own gear set is used. Any other value
                    // is cast to GearSet and used for both the record and the used gear set.
                    if (device.IsWheelErgometer)
                    {
                        useRealistic = GARVATRO.DataModel.Config.Instance.StudioRealisticCalculation;
                        PowerFactor = GARVATRO.DataModel.Config.Instance.StudioPowerFactor;
                        minPowerLimit = GARVATRO.DataModel.Config.Instance.StudioMinPower;

                        trainingUser.TrainingRecord.UseAutoPower = user.UseAutoGear;

                        if (GARVATRO.DataModel.Config.Instance.StudioGearSet != -1)
                        {
                            trainingUser.TrainingRecord.GearSet = (GearSet)GARVATRO.DataModel.Config.Instance.StudioGearSet;
                            trainingUser.UsedGearSet = (GearSet)GARVATRO.DataModel.Config.Instance.StudioGearSet;
                        }
                        else
                        {
                            trainingUser.TrainingRecord.GearSet = user.GearSet;
                            trainingUser.UsedGearSet = user.GearSet;
                        }
                        
                    }

                    else if (device.IsCrossErgometer)
                    {
                        useRealistic = GARVATRO.DataModel.Config.Instance.StudioRealisticCalculation;
                        PowerFactor = GARVATRO.DataModel.Config.Instance.StudioPowerFactor;
                        minPowerLimit = GARVATRO.DataModel.Config.Instance.StudioMinPower;
                        trainingUser.TrainingRecord.UseAutoPower = user.UseAutoGearCross;


                        trainingUser.UsedGearSet = GearSet.Big;
                    }

                    useRealistic = true;

                    // Each user's record gets the flag set just above and the power factor current
                    // at this point in the loop.
                    trainingUser.TrainingRecord.RealisticCalculation = useRealistic;
                    trainingUser.TrainingRecord.PowerFactor = PowerFactor;

                    // Each position uses the user's index for both index arguments, is marked as
                    // the user's own, and carries the same alternate line as its TrainingUser.
                    UserPosition userPos = new UserPosition(i, user.GetAliasOrName(), -1, null, coursePos, i, coursePos3D, device.getType(), user);

                    userPos.LastCourseIndex = pointIndex;
                    userPos.MarkAsOwnUser = true;

                    // As in the single-user path, the course-unit distance is multiplied by 1000.
                    userPos.Distance = distance * 1000;

                    trainingUser.AlternateLineIndex = alternateLine;
                    userPos.AlternateLineIndex = alternateLine;

                    // Each position is added under its own acquisition of the writer lock.
                    GARVATRODataModel.Instance.UserPositionsMutex.AcquireWriterLock(-1);
                    GARVATRODataModel.Instance.UserPositions.Add(userPos);
                    GARVATRODataModel.Instance.UserPositionsMutex.ReleaseWriterLock();


                    int memorySlot = (int)trainingUser.UserData.MemorySlot;


                    int deviceMode = 0;
                    if (device.IsTreadmill)
                    {
                        if (_course.CourseType == CourseType.GPS || _course.CourseType == CourseType.GPS3D || _course.CourseType == CourseType.Virtual)
                        {
                            deviceMode = 2;
                        }
                    }

                    // Same device configuration and mode rules as the single-user path, applied
                    // per device.
                    device.SetUserConfiguration(trainingUser.UserData.Weight, DeviceWeight, DeviceWheelDiameter, DeviceGearRatio);

                    // On a successful start, the device counters are zeroed and a rower is given
                    // the studio's starting brake level. On failure, result becomes -1 and the
                    // loop ends. The failing user is already in _users, so its device is stopped
                    // with the others below; users after it never had a device started.
                    if (device.startTraining(memorySlot, deviceMode))
                    {
                        // init
                        device.HeightDistance = 0;
                        device.LastDistance = 0;
                        device.LastSpeed = 0;

                        if (device.IsRower)
                        {
                            ((DeviceRower)device).setPower(GARVATRO.DataModel.Config.Instance.StudioStartBrakeLevel);
                        }
                    }
                    else
                    {
                        result = -1;
                        break;
                    }
               
            }

            // All TrainingUsers are started and given remote control only once every device has
            // started, so no user begins alone.
            if (result == 1)
            {
                foreach (TrainingUser trainingUser in _users)
                {
                    trainingUser.startTraining(course);
                    setupRemoteControl(trainingUser);
                }

                trainingEnd = false;
                testInvalid = false;
                ipnNotReached = false;
                ipnTPFirstStep = false;

                GARVATRODataModel.Instance.TrainingEnd = false;

                IsRunning = true;

                // A studio countdown is armed at value 5, with the current UtcNow ticks as its
                // reference. studioInCountDown is set while studioCountDownStarted stays false.
                studioCountDownStart = DateTime.UtcNow.Ticks;

                studioCountDownValue = 5;

                studioInCountDown = true;
                studioCountDownStarted = false;

                courseChanged = true;

                GARVATRODataModel.Instance.UpdatePositionBindings();

                initTrainingValueVisibility();

                initSpeaker();
            }
            else
            {
                // Stops every device added to _users, including the one whose start failed.
                foreach (TrainingUser trainingUser in _users)
                {
                    trainingUser.Device.stopTraining();
                }
            }

            return result;
        }

        /// <summary>
        /// Resumes a stored Training for one user. Start and target positions, headwind, power
        /// factor, realistic flag and gear set come from the training. The device is seeded with
        /// the training's distance, energy, time and strokes, so counting carries on from those
        /// values. Returns -3, -1 or 1 under the same conditions as startSingleUserTraining, with a
        /// null training also giving -3.
        /// </summary>
        public int continueTraining(User user, DeviceBase device, Course course, Training training)
        {
            if (user == null || device == null || course == null || course.getNumberOfPoints(0) == 0 || training == null)
            {
                return -3;
            }

            trainingContinued = true;

            _courseStartPosition = training.StartPosition;
            _courseTargetPosition = training.TargetPosition;

            // Headwind counts as on only if the stored speed is positive and the direction is not
            // negative; a speed of 0 gives off whatever the direction.
            UseHeadwind = training.HeadwindSpeed > 0 && training.HeadwindDirection >= 0;

            HeadwindSpeed = training.HeadwindSpeed;
            HeadwindDirection = training.HeadwindDirection;

            GARVATRODataModel.Instance.RaceRankingsMutex.AcquireWriterLock(-1);

            GARVATRODataModel.Instance.RaceRankings.Clear();
            GARVATRODataModel.Instance.RaceResultRankings.Clear();

            GARVATRODataModel.Instance.RaceRankingsMutex.ReleaseWriterLock();

            GARVATRODataModel.Instance.RangeText = "";

            _users.Clear();

            CourseInfo courseInfo = new CourseInfo();
            DB.Instance.getInfoByCourseAndUser(course.ID + "", user.ID, ref courseInfo);
            if (courseInfo.Valid == false)
            {
                courseInfo = new CourseInfo();
                courseInfo.CourseID = course.ID + "";
                courseInfo.ParentUser = user;
                courseInfo.insert();
            }

            Manager.changeCoordSystem(course);
            _course = course;
            _course.calculateDistances();

            GARVATRODataModel.Instance.TrainingCourseChanged = false;

            GARVATRODataModel.Instance.TrainingValues.setUserValueCount(1);
            GARVATRODataModel.Instance.TrainingValues.setStringValue(ValueKey.vkName, 0, user.GetAliasOrName());

            TrainingUser trainingUser = new TrainingUser(user, device, courseInfo, false);
            // The TrainingUser is loaded from the stored training before it joins _users.
            trainingUser.continueTraining(training);
            _users.Add(trainingUser);

            // Distance and energy are multiplied by 1000 when passed to the device, while duration
            // and strokes are passed unchanged. startTimeForContinue keeps the duration for the
            // controller.
            device.setStartDistance(training.Distance * 1000);
            device.setStartEnergy(training.EnergyUse * 1000);
            device.setStartTime(training.Duration);
            device.setStartStrokes(training.Strokes);

            startTimeForContinue = training.Duration;


            normSpeedAt60RPM = -1;
            normMaxSpeed = device.MaxValue;
            normMaxPower = (int)device.MaxValue;


            // For wheel and cross ergometers, the stored realistic flag and power factor are
            // reused, while minimum power and auto gear come from the current user profile.
            // useRealistic keeps the stored training's value here.
            if (device.IsWheelErgometer)
            {
                useRealistic = training.RealisticCalculation;
                PowerFactor = training.PowerFactor;
                minPowerLimit = user.MinLimitPower;
                trainingUser.TrainingRecord.UseAutoPower = user.UseAutoGear;

                trainingUser.TrainingRecord.GearSet = training.GearSet;
                trainingUser.UsedGearSet = training.GearSet;
            }
            else if (device.IsCrossErgometer)
            {

                useRealistic = training.RealisticCalculation;
                PowerFactor = training.PowerFactor;
                minPowerLimit = user.MinLimitPowerCross;
                trainingUser.TrainingRecord.UseAutoPower = user.UseAutoGearCross;
                trainingUser.UsedGearSet = GearSet.Big;

            }

            GARVATRODataModel.Instance.SingleUserTrainingData = trainingUser.TrainingDataRecords;

            inCooldown = false;
            GARVATRODataModel.Instance.SingleCoolDownData = trainingUser.TrainingCoolDownData;

            WMGeo.Point2D coursePos = course.Points[0].GeoPosition;
            WMGeo.Point3D coursePos3D = course.Points[0].Position3D;

            int pointIndex = 0;
            // distance starts at the stored training distance, and the start position is added
            // when one applies. For example, a training of 1.5 begun at 2.0 gives 3.5, so Distance
            // becomes 3500.
            double distance = training.Distance;
            {
                CoursePoint startPoint;


                if (_courseStartPosition > -1 && _course.IsTimeBased == false)
                {
                    double pointDist = 0;

                    _courseStartHeightUp = 0;

                    Vector2D dir;
                    if (_course.calculatePathPoint(0, _courseStartPosition, out pointIndex, out startPoint, out pointDist, out dir))
                    {
                        _courseStartHeightUp = startPoint.HeightUpFromStart;

                        coursePos = startPoint.GeoPosition;
                        coursePos3D = startPoint.Position3D;
                    }

                    distance += _courseStartPosition;
                }

                _courseTargetHeightUp = _course.HeightUp;
                {
                    CoursePoint endPoint;

                    if (_courseTargetPosition > -1 && _course.IsTimeBased == false)
                    {
                        double pointDist = 0;
                        Vector2D dir;
                        int targetIndex;
                        if (_course.calculatePathPoint(0, _courseTargetPosition, out targetIndex, out endPoint, out pointDist, out dir))
                        {
                            _courseTargetHeightUp = endPoint.HeightUpFromStart;
                        }
                    }
                    // Under the writer lock, the position list is reset to a single entry at the
                    // start point, as in a fresh single-user start.
                    GARVATRODataModel.Instance.UserPositionsMutex.AcquireWriterLock(-1);
                    GARVATRODataModel.Instance.UserPositions.Clear();
                    GARVATRODataModel.Instance.UserPositions.Add(new UserPosition(0, user.GetAliasOrName(), -1, null, coursePos, 0, coursePos3D, device.getType(), user));
                    GARVATRODataModel.Instance.UserPositionsMutex.ReleaseWriterLock();

                    GARVATRODataModel.Instance.SingleUserPosition.LastCourseIndex = pointIndex;
                    GARVATRODataModel.Instance.SingleUserPosition.Distance = distance * 1000;

                    GARVATRODataModel.Instance.CurrentCameraPlayer = 0;

                    int memorySlot = (int)trainingUser.UserData.MemorySlot;


                    int deviceMode = 0;
                    if (device.IsTreadmill)
                    {
                        if (_course.CourseType == CourseType.GPS || _course.CourseType == CourseType.GPS3D || _course.CourseType == CourseType.Virtual)
                        {
                            deviceMode = 2;
                        }
                    }

                    device.SetUserConfiguration(trainingUser.UserData.Weight, DeviceWeight, DeviceWheelDiameter, DeviceGearRatio);

                    // training.addContinues is called only after the device has started, so a
                    // failed resume never reaches it.
                    if (device.startTraining(memorySlot, deviceMode))
                    {
                        trainingEnd = false;
                        testInvalid = false;
                        ipnNotReached = false;
                        ipnTPFirstStep = false;
                        GARVATRODataModel.Instance.TrainingEnd = false;

                        IsRunning = true;
                        courseChanged = true;

                        GARVATRODataModel.Instance.UpdatePositionBindings();
                        GARVATRODataModel.Instance.UpdateUserDataBindings();

                        training.addContinues();

                        // init
                        device.HeightDistance = training.Distance;
                        device.LastDistance = training.Distance;
                        device.LastSpeed = 0;

                        initTrainingValueVisibility();

                        initSpeaker();

                        setupRemoteControl(trainingUser);

                        return 1;
                    }
                    else
                    {
                        // A failed device start is stopped and reported as -1; the controller
                        // fields and model state set above remain as they are.
                        device.stopTraining();
                        return -1;
                    }

                }
            }
        }


    }
}
