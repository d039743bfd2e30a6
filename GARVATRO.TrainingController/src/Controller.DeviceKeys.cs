/*
 * Maps controller key presses and wheel steps onto training adjustments, and provides the
 * cool-down, demo start and graph scale key actions. ControllerEvent finds the user whose device
 * handle raised the event. It then picks an action from the key, the course type in _course and
 * the kind of device. The action is one of: stepping the camera in the data model, changing gears
 * or the auto-gear power target on the device and user settings, or editing the course through
 * _course's inc and dec methods, which set courseChanged and TrainingCourseChanged when they
 * report success. Course positions for those edits come from the first user's device, and the
 * baseIsPulse and baseIsBrakeLevel fields choose whether pulse or brake level is edited.
 * CoolDownKeyPress toggles inCooldown and fills the cool-down timing fields, and DemoStartKeyPress
 * switches all demo devices in one direction.
 */
using System;
using PELLERIX.CommonPCL;
using GARVATRO.OnlineClient;
using GARVATRO.DataModel;
using GARVATRO.CourseManager;
using GARVATRO.Device;
using static GARVATRO.Database.Common;
using static GARVATRO.Device.Common;
using GARVATRO.Database;
using PELLERIX.BinaryPCL;
using WMGeo;

namespace GARVATRO.TrainingController
{
    public partial class Controller : PropertyNotifyBase, IDisposable
    {
        /// <summary>
        /// Handles a key event from the controller identified by handle. For each user whose device
        /// has that handle and who is not in MenuFunction mode, the key selects an action based on
        /// the course type and device kind. In the virtual and free course types the panel keys
        /// step the camera, and the wheel, info and back keys shift gears or the auto-gear power
        /// target. In other course types they edit the course, raising courseChanged and the
        /// model's TrainingCourseChanged flag when the edit succeeds. Many branches return after
        /// acting, which ends the scan of later users.
        /// </summary>
        private void ControllerEvent(int handle, ControllerKeys key, int state)
        {
            // A zero state is ignored entirely. For the wheel key, the sign and size of state
            // carry the direction and the number of steps; the other keys only need it to be
            // non-zero.
            if (state != 0)
            {
                // Users are scanned by index because i doubles as the user index when auto-gear
                // power is published to TrainingValues.
                for (int i = 0; i < _users.Count; i++)
                {
                    TrainingUser user = _users[i];

                    // Only a user whose device handle matches the event is acted on, and a user
                    // with MenuFunction set gets no adjustment from these keys.
                    if (user.Device.Handle == handle && !user.MenuFunction)
                    {
                        if (key == ControllerKeys.ckLeftPanelLeft)
                        {
                            // In the virtualCourse, virtualCourseB and free course types, the left
                            // panel left key steps the camera backwards instead of touching the
                            // course.
                            if (_course.CourseType == CourseType.virtualCourse || _course.CourseType == CourseType.virtualCourseB || _course.CourseType == CourseType.free)
                            {
                                // Camera positions run from -2 up to CameraPositions.Count - 1.
                                // Stepping down from 0 lands on -1, which is skipped to -2 when
                                // EnableBingMaps2D is off.
                                int cameraPosition = GARVATRODataModel.Instance.CurrentCamera;
                                cameraPosition--;
                                if (!Config.Instance.EnableBingMaps2D && cameraPosition == -1)
                                    cameraPosition = -2;
                                // Wraps to the last configured camera below the lowest allowed
                                // stop. With video, -2 is the lowest stop: from -2 the step gives
                                // -3 and wraps to Count - 1. Without video, -1 is the lowest stop,
                                // so with 2D maps off the -2 produced above also wraps, e.g. 0 ->
                                // -2 -> Count - 1.
                                if (GARVATRODataModel.Instance.HasVideo)
                                {
                                    if (cameraPosition < -2)
                                        cameraPosition = Config.Instance.CameraPositions.Count - 1;
                                }
                                else
                                {
                                    if (cameraPosition < -1)
                                        cameraPosition = Config.Instance.CameraPositions.Count - 1;
                                }
                                // Writing the position into the shared data model is the only
                                // effect, and returning here ends the scan of users.
                                GARVATRODataModel.Instance.CurrentCamera = cameraPosition;
                                return;
                            }
                            else if (user.Device.getType() == DeviceType.dtErgoMeter)
                            {
                                // On an ergometer outside the virtual and free course types, the
                                // key is handed to ScaleDownKeyPress.
                                ScaleDownKeyPress();
                                return;
                            }
                            else if(user.Device.getType() == DeviceType.dtLaufband)
                            {
                                // Treadmills edit the incline only in trinomial, classicCourse and
                                // profil courses; any other course type falls back to
                                // ScaleDownKeyPress.
                                if (_course.CourseType == CourseType.trinomial || _course.CourseType == CourseType.classicCourse || _course.CourseType == CourseType.profil)
                                {
                                    // The position is the first user's device time when the course
                                    // is time based, otherwise its HeightDistance times 1000
                                    // truncated to int, e.g. 2.345 becomes 2345. The pitch drops
                                    // by 1, with MinInclination as the bound. The first user's
                                    // position and limits are used even when another user pressed
                                    // the key.
                                    if (_course.decPitch((int)(_course.IsTimeBased ? (double)_users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000), _users[0].Device.MinInclination, 1))
                                    {
                                        // A true result from decPitch means the course was
                                        // altered, so both the controller's courseChanged and the
                                        // model-wide TrainingCourseChanged are raised. A false
                                        // result leaves both untouched.
                                        courseChanged = true;
                                        GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                    }
                                }
                                else
                                {
                                    ScaleDownKeyPress();
                                }
                                return;
                            }
                            else if (user.Device.getType() == DeviceType.dtTrainer)
                            {
                                // Trainers edit the pitch only in inclineCourse, freeRampenCourse
                                // and glockenCourse; other course types fall back to
                                // ScaleDownKeyPress.
                                if (_course.CourseType == CourseType.inclineCourse || _course.CourseType == CourseType.freeRampenCourse || _course.CourseType == CourseType.glockenCourse)
                                {
                                    // Same position rule as the treadmill branch, lowering the
                                    // pitch by 1 toward the first user's MinInclination.
                                    if (_course.decPitch((int)(_course.IsTimeBased ? (double)_users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000), _users[0].Device.MinInclination, 1))
                                    {
                                        courseChanged = true;
                                        GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                    }
                                }
                                else
                                {
                                    ScaleDownKeyPress();
                                }
                                return;
                            }
                            else if (user.Device.getType() == DeviceType.dtErgoMeter)
                            {
                                ScaleDownKeyPress();
                                return;
                            }
                        }
                        else if (key == ControllerKeys.ckLeftPanelRight)
                        {
                            // The right panel right key mirrors the left one: in the virtual and
                            // free course types it steps the camera forward.
                            if (_course.CourseType == CourseType.virtualCourse || _course.CourseType == CourseType.virtualCourseB || _course.CourseType == CourseType.free)
                            {
                                int cameraPosition = GARVATRODataModel.Instance.CurrentCamera;
                                cameraPosition++;
                                // Stepping up from -2 reaches -1; when EnableBingMaps2D is off,
                                // that stop is skipped straight to camera 0.
                                if (cameraPosition == -1 && !Config.Instance.EnableBingMaps2D)
                                    cameraPosition = 0;
                                // Passing the last configured camera, or reaching any index of 0
                                // or more while EnableBingMaps3D is off, wraps to the lowest
                                // allowed stop: -2 with video, else -1 with 2D maps, else 0.
                                // Example with video, 2D on and 3D off: -2 -> -1 -> 0, which fails
                                // the 3D test and wraps back to -2.
                                if (cameraPosition >= Config.Instance.CameraPositions.Count || (cameraPosition >= 0 && !Config.Instance.EnableBingMaps3D))
                                {
                                    cameraPosition = 0;
                                    if (GARVATRODataModel.Instance.HasVideo)
                                        cameraPosition = -2;
                                    else if (Config.Instance.EnableBingMaps2D)
                                        cameraPosition = -1;
                                }
                                // The new position is stored in the data model and the scan ends.
                                GARVATRODataModel.Instance.CurrentCamera = cameraPosition;
                                return;
                            }
                            else if (user.Device.getType() == DeviceType.dtErgoMeter)
                            {
                                // Ergometers outside the virtual and free course types hand the
                                // key to ScaleUpKeyPress, which lowers GraphViewScale while
                                // training is shown.
                                ScaleUpKeyPress();
                                return;
                            }
                            else if (user.Device.getType() == DeviceType.dtLaufband)
                            {
                                // The treadmill incline rises by 1 toward MaxInclination in
                                // trinomial, classicCourse and profil courses, using the first
                                // user's time or scaled HeightDistance as position. Other course
                                // types fall back to ScaleUpKeyPress.
                                if (_course.CourseType == CourseType.trinomial || _course.CourseType == CourseType.classicCourse || _course.CourseType == CourseType.profil)
                                {
                                    if (_course.incPitch((int)(_course.IsTimeBased ? (double)_users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000), _users[0].Device.MaxInclination, 1))
                                    {
                                        courseChanged = true;
                                        GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                    }
                                }
                                else
                                {
                                    ScaleUpKeyPress();
                                }
                                return;
                            }
                            else if (user.Device.getType() == DeviceType.dtTrainer)
                            {
                                // Trainers raise the pitch in the incline-style course types with
                                // the same position rule; the flags are set only when incPitch
                                // reports a change.
                                if (_course.CourseType == CourseType.inclineCourse || _course.CourseType == CourseType.freeRampenCourse || _course.CourseType == CourseType.glockenCourse)
                                {
                                    if (_course.incPitch((int)(_course.IsTimeBased ? (double)_users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000), _users[0].Device.MaxInclination, 1))
                                    {
                                        courseChanged = true;
                                        GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                    }
                                }
                                else
                                {
                                    ScaleUpKeyPress();
                                }
                                return;
                            }
                            else if (user.Device.getType() == DeviceType.dtErgoMeter)
                            {
                                ScaleUpKeyPress();
                                return;
                            }
                        }
                        else if (key == ControllerKeys.ckWheel)
                        {
                            // Positive wheel steps raise the load and negative steps lower it,
                            // each scaled by the absolute value of state.
                            if (state > 0)
                            {
                                // Ergometers are tested before rowers and treadmills, so a device
                                // reporting more than one kind takes the first matching branch. A
                                // device of none of these kinds is left unchanged.
                                if (user.Device.IsErgometer)
                                {
                                    // In the virtual and free course types, the wheel changes the
                                    // rider's gearing or auto-gear target rather than the course.
                                    if (_course.CourseType == CourseType.virtualCourse || _course.CourseType == CourseType.virtualCourseB || _course.CourseType == CourseType.free)
                                    {
                                        // Cross ergometers use UseAutoGearCross,
                                        // MaxAutoGearPowerCross and LimitPowerCross, kept apart
                                        // from the UseAutoGear settings used by other ergometers.
                                        if (user.Device.IsCrossErgometer)
                                        {
                                            if (user.UserData.UseAutoGearCross)
                                            {
                                                // The auto-gear target rises by IncreasePower per
                                                // wheel step, is clamped to the device MaxValue, and
                                                // then to LimitPowerCross when that is positive.
                                                // Example: 150 + 10 * 2 = 170; MaxValue 400 keeps
                                                // 170; LimitPowerCross 160 gives 160.
                                                int toGear = user.UserData.MaxAutoGearPowerCross;
                                                toGear = toGear + user.IncreasePower * state;
                                                if (toGear > user.Device.MaxValue)
                                                {
                                                    toGear = (int)user.Device.MaxValue;
                                                }
                                                if (user.UserData.LimitPowerCross > 0 && toGear > user.UserData.LimitPowerCross)
                                                {
                                                    toGear = user.UserData.LimitPowerCross;
                                                }
                                                // The new target is kept in the user's settings and
                                                // also published as vkAutoGearPower for user index
                                                // i. No return follows, so the scan of users
                                                // continues.
                                                user.UserData.MaxAutoGearPowerCross = toGear;
                                                GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkAutoGearPower, i, toGear, false);
                                            }
                                            else
                                            {

                                                // Manual gearing with gear panels that are not
                                                // reversed for this handle moves the back gear by
                                                // subtracting state; otherwise the plain gear is
                                                // raised by state. A +2 step takes back gear 5 to 3,
                                                // or gear 5 to 7.
                                                DeviceErgoMeter dev = (DeviceErgoMeter)user.Device;
                                                bool reverseGearPanel = GARVATRODataModel.Instance.PanelConfiguration.GetReverseGearPanel(dev.Handle);
                                                if (dev.HasGearPanels && !reverseGearPanel)
                                                {
                                                    dev.setBackGear(dev.getBackGear() - state);
                                                }
                                                else
                                                {
                                                    dev.setGear(dev.getGear() + state);
                                                }
                                            }
                                        }
                                        else if (user.UserData.UseAutoGear)
                                        {
                                            // Same clamp order as the cross case, using
                                            // MaxPowerAutoGear and LimitPower: device maximum
                                            // first, then the user limit when positive. The
                                            // smaller bound therefore wins.
                                            int toGear = user.UserData.MaxPowerAutoGear;
                                            toGear = toGear + user.IncreasePower * state;
                                            if (toGear > user.Device.MaxValue)
                                            {
                                                toGear = (int)user.Device.MaxValue;
                                            }
                                            if (user.UserData.LimitPower > 0 && toGear > user.UserData.LimitPower)
                                            {
                                                toGear = user.UserData.LimitPower;
                                            }
                                            user.UserData.MaxPowerAutoGear = toGear;
                                            GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkAutoGearPower, i, toGear, false);
                                        }
                                        else
                                        {
                                            // Manual gearing for non-cross ergometers follows the
                                            // cross case exactly: back gear minus state with
                                            // unreversed gear panels, otherwise gear plus state.
                                            DeviceErgoMeter dev = (DeviceErgoMeter)user.Device;
                                            bool reverseGearPanel = GARVATRODataModel.Instance.PanelConfiguration.GetReverseGearPanel(dev.Handle);
                                            if (dev.HasGearPanels && !reverseGearPanel)
                                            {
                                                dev.setBackGear(dev.getBackGear() - state);
                                            }
                                            else
                                            {
                                                dev.setGear(dev.getGear() + state);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Outside the virtual and free course types, the wheel
                                        // edits the course; with baseIsPulse set, the edit targets
                                        // the pulse.
                                        if (baseIsPulse)
                                        {
                                            // The target pulse rises by 5 per wheel step at the
                                            // device's current time, capped by CustomMaxPulse when
                                            // HasCustomMaxPulse is set, else by MaxPulse. For
                                            // example, state 3 requests +15.
                                            if (_course.incPulse((int)user.Device.getTime(), user.UserData.HasCustomMaxPulse ? user.UserData.CustomMaxPulse : user.UserData.MaxPulse, 5 * state))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                            return;
                                        }
                                        else
                                        {
                                            // Non-ramp courses raise power at the first user's
                                            // position by IncreasePower per step, capped at the
                                            // device MaxValue.
                                            if (_course.CourseType != CourseType.rampenCourse)
                                            {
                                                if (_course.incPower((int)(_course.IsTimeBased ? (double)_users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000), (int)user.Device.MaxValue, user.IncreasePower * state))
                                                {
                                                    courseChanged = true;
                                                    GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                                }
                                                return;
                                            }
                                            else if(baseIsBrakeLevel)
                                            {
                                                // In a rampenCourse, power is not edited. Only with
                                                // baseIsBrakeLevel set is incBrakeLevel called at
                                                // the current time. It gets no step argument, so the
                                                // size of state has no effect. A ramp course without
                                                // that flag ignores the wheel, and the loop keeps
                                                // going.
                                                if (_course.incBrakeLevel((int)user.Device.getTime(), (int)user.Device.MaxValue))
                                                {
                                                    courseChanged = true;
                                                    GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                                }
                                                return;
                                            }
                                        }
                                    }
                                }
                                else if (user.Device.IsRower)
                                {
                                    // Rowers in the virtual and free course types get their power
                                    // setting shifted by state itself, one unit per wheel step,
                                    // with no return.
                                    if (_course.CourseType == CourseType.virtualCourse || _course.CourseType == CourseType.virtualCourseB || _course.CourseType == CourseType.free)
                                    {
                                        DeviceRower dev = (DeviceRower)user.Device;
                                        dev.setPower(dev.getPower() + state);
                                    }
                                    else
                                    {
                                        if (baseIsPulse)
                                        {
                                            // Pulse-based courses raise the rower's target pulse
                                            // by 5 per step under the same maximum pulse rule as
                                            // ergometers.
                                            if (_course.incPulse((int)user.Device.getTime(), user.UserData.HasCustomMaxPulse ? user.UserData.CustomMaxPulse : user.UserData.MaxPulse, 5 * state))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                            return;
                                        }
                                        else
                                        {
                                            if (_course.CourseType != CourseType.rampenCourse)
                                            {
                                                // Other non-ramp courses raise the rower's brake
                                                // level at the current time, capped by MaxValue,
                                                // without passing on the size of state. In a ramp
                                                // course, the wheel does nothing for rowers.
                                                if (_course.incBrakeLevel((int)user.Device.getTime(), (int)user.Device.MaxValue))
                                                {
                                                    courseChanged = true;
                                                    GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                                }
                                                return;
                                            }
                                        }
                                    }
                                }
                                else if (user.Device.IsTreadmill)
                                {
                                    if (_course.CourseType == CourseType.virtualCourse || _course.CourseType == CourseType.virtualCourseB || _course.CourseType == CourseType.free)
                                    {
                                        DeviceLaufband dev = (DeviceLaufband)user.Device;
                                        // Treadmills in the virtual and free course types get a
                                        // new speed from LastTargetSpeed plus IncreaseSpeed per
                                        // step.
                                        dev.setSpeed(dev.LastTargetSpeed + user.IncreaseSpeed * state);
                                    }
                                    else
                                    {
                                        // Pulse edits on treadmills use the same 5-per-step rule.
                                        // There is no return inside; the shared return after this
                                        // block ends the scan.
                                        if (baseIsPulse)
                                        {
                                            if (_course.incPulse((int)user.Device.getTime(), user.UserData.HasCustomMaxPulse ? user.UserData.CustomMaxPulse : user.UserData.MaxPulse, 5 * state))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                        }
                                        else
                                        {
                                            if (_course.CourseType != CourseType.rampenCourse)
                                            {
                                                // Non-ramp courses raise speed at the first user's
                                                // position by IncreaseSpeed per step, with the
                                                // device MaxValue passed as the limit.
                                                if (_course.incSpeed((int)(_course.IsTimeBased ? (double)_users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000), user.Device.MaxValue, user.IncreaseSpeed * state))
                                                {
                                                    courseChanged = true;
                                                    GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                                }
                                            }
                                        }
                                    }
                                    // Every treadmill wheel-up path returns here, including the
                                    // ramp case that changes nothing.
                                    return;
                                }
                            }
                            else if (user.Device.IsErgometer)
                            {
                                // For negative wheel steps, the ergometer branches mirror the
                                // positive ones, with lower bounds in place of upper ones.
                                if (_course.CourseType == CourseType.virtualCourse || _course.CourseType == CourseType.virtualCourseB || _course.CourseType == CourseType.free)
                                {
                                    if (user.Device.IsCrossErgometer)
                                    {
                                        if (user.UserData.UseAutoGearCross)
                                        {
                                            int toGear = user.UserData.MaxAutoGearPowerCross;
                                            // Since state is negative here, -state is the step
                                            // count and the target falls by IncreasePower times
                                            // that count. For example, state -3 with IncreasePower
                                            // 10 lowers 120 to 90.
                                            toGear -= user.IncreasePower * -state;
                                            // The target is raised to the device MinValue, and
                                            // then to minPowerLimit when that field is positive,
                                            // so the larger bound wins. Example: 60 - 30 = 30;
                                            // MinValue 25 keeps 30; minPowerLimit 40 gives 40.
                                            if (toGear < user.Device.MinValue)
                                            {
                                                toGear = (int)user.Device.MinValue;
                                            }
                                            if (minPowerLimit > 0 && toGear < minPowerLimit)
                                            {
                                                toGear = minPowerLimit;
                                            }
                                            user.UserData.MaxAutoGearPowerCross = toGear;
                                            GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkAutoGearPower, i, toGear, false);
                                        }
                                        else
                                        {
                                            // The gear expressions are the same as for the
                                            // positive wheel. With state negative the back gear
                                            // rises and the plain gear falls, e.g. state -1 takes
                                            // back gear 3 to 4 or gear 3 to 2.
                                            DeviceErgoMeter dev = (DeviceErgoMeter)user.Device;
                                            bool reverseGearPanel = GARVATRODataModel.Instance.PanelConfiguration.GetReverseGearPanel(dev.Handle);
                                            if (dev.HasGearPanels && !reverseGearPanel)
                                            {
                                                dev.setBackGear(dev.getBackGear() - state);
                                            }
                                            else
                                            {
                                                dev.setGear(dev.getGear() + state);
                                            }
                                        }
                                    }
                                    else if (user.UserData.UseAutoGear)
                                    {
                                        // The non-cross auto-gear target drops the same way,
                                        // stored in MaxPowerAutoGear and published as
                                        // vkAutoGearPower for user i.
                                        int toGear = user.UserData.MaxPowerAutoGear;
                                        toGear -= user.IncreasePower * -state;
                                        if (toGear < user.Device.MinValue)
                                        {
                                            toGear = (int)user.Device.MinValue;
                                        }
                                        if (minPowerLimit > 0 && toGear < minPowerLimit)
                                        {
                                            toGear = minPowerLimit;
                                        }
                                        user.UserData.MaxPowerAutoGear = toGear;
                                        GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkAutoGearPower, i, toGear, false);
                                    }
                                    else
                                    {
                                        // Manual gearing without auto-gear follows the cross
                                        // branch above, back gear minus state or gear plus state.
                                        DeviceErgoMeter dev = (DeviceErgoMeter)user.Device;
                                        bool reverseGearPanel = GARVATRODataModel.Instance.PanelConfiguration.GetReverseGearPanel(dev.Handle);
                                        if (dev.HasGearPanels && !reverseGearPanel)
                                        {
                                            dev.setBackGear(dev.getBackGear() - state);
                                        }
                                        else
                                        {
                                            dev.setGear(dev.getGear() + state);
                                        }
                                    }
                                }
                                else
                                {
                                    if (baseIsPulse)
                                    {
                                        // The target pulse falls by 5 per step, and decPulse
                                        // receives no lower limit; for example, state -2 requests
                                        // 10 less.
                                        if (_course.decPulse((int)user.Device.getTime(), 5 * -state))
                                        {
                                            courseChanged = true;
                                            GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                        }
                                        return;
                                    }
                                    else
                                    {
                                        if (_course.CourseType != CourseType.rampenCourse)
                                        {
                                            // Non-ramp courses lower power at the first user's
                                            // position by IncreasePower per step, bounded by the
                                            // device MinValue.
                                            if (_course.decPower((int)(_course.IsTimeBased ? (double)_users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000), (int)user.Device.MinValue, user.IncreasePower * -state))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                            return;
                                        }
                                        else if (baseIsBrakeLevel)
                                        {
                                            // Ramp courses with baseIsBrakeLevel call
                                            // decBrakeLevel once per event at the current time,
                                            // whatever the size of state.
                                            if (_course.decBrakeLevel((int)user.Device.getTime()))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                            return;
                                        }
                                    }
                                }
                            }
                            else if (user.Device.IsRower)
                            {
                                if (_course.CourseType == CourseType.virtualCourse || _course.CourseType == CourseType.virtualCourseB || _course.CourseType == CourseType.free)
                                {
                                    DeviceRower dev = (DeviceRower)user.Device;
                                    // For rowers in the virtual and free course types, subtracting
                                    // -state equals adding the negative state, so power falls by
                                    // one unit per step.
                                    dev.setPower(dev.getPower() - (-state));
                                }
                                else
                                {
                                    if (baseIsPulse)
                                    {
                                        // Pulse-based courses lower the rower's target pulse by 5
                                        // per step.
                                        if (_course.decPulse((int)user.Device.getTime(), 5 * -state))
                                        {
                                            courseChanged = true;
                                            GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                        }
                                        return;
                                    }
                                    else
                                    {
                                        if (_course.CourseType != CourseType.rampenCourse)
                                        {
                                            // The rower's brake level drops at the current time in
                                            // non-ramp, non-pulse courses; in ramp courses the
                                            // wheel is unused.
                                            if (_course.decBrakeLevel((int)user.Device.getTime()))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                            return;
                                        }
                                    }
                                }
                            }
                            else if (user.Device.IsTreadmill)
                            {
                                if (_course.CourseType == CourseType.virtualCourse || _course.CourseType == CourseType.virtualCourseB || _course.CourseType == CourseType.free)
                                {
                                    DeviceLaufband dev = (DeviceLaufband)user.Device;
                                    // Treadmill speed falls from LastTargetSpeed by IncreaseSpeed
                                    // per step; e.g. state -2 with IncreaseSpeed 5 subtracts 10.
                                    dev.setSpeed(dev.LastTargetSpeed - user.IncreaseSpeed * -state);
                                }
                                else
                                {
                                    if (baseIsPulse)
                                    {
                                        // There is no return here either; the scan ends at the
                                        // treadmill block's shared return.
                                        if (_course.decPulse((int)user.Device.getTime(), 5 * -state))
                                        {
                                            courseChanged = true;
                                            GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                        }
                                    }
                                    else
                                    {
                                        if (_course.CourseType != CourseType.rampenCourse)
                                        {
                                            // Speed is lowered at the first user's position toward
                                            // the device MinValue by IncreaseSpeed per step.
                                            if (_course.decSpeed((int)(_course.IsTimeBased ? (double)_users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000), user.Device.MinValue, user.IncreaseSpeed * -state))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                        }
                                    }
                                }
                                // Every treadmill wheel-down path, including ramp courses that
                                // change nothing, ends the scan here.
                                return;
                            }
                        }
                        else if (key == ControllerKeys.ckRightPanelLeft)
                        {
                            // In the virtual and free course types, the right panel left key
                            // selects front gear 1 when the rider shifts manually on a gear-panel
                            // ergometer. Otherwise it steps the camera backwards like the left
                            // panel left key.
                            if (_course.CourseType == CourseType.virtualCourse || _course.CourseType == CourseType.virtualCourseB || _course.CourseType == CourseType.free)
                            {
                                // && binds tighter than ||, so the test reads: gear panels
                                // present, and either a cross ergometer without UseAutoGearCross
                                // or a wheel ergometer without UseAutoGear. The cast requires any
                                // device passing it to be a DeviceErgoMeter, and the front gear
                                // path does not return.
                                if (user.Device.HasGearPanels && (user.Device.IsCrossErgometer && !user.UserData.UseAutoGearCross || user.Device.IsWheelErgometer && !user.UserData.UseAutoGear))
                                    ((DeviceErgoMeter)user.Device).setFrontGear(1);
                                else
                                {
                                    // Same backward camera rule as the left panel, skipping -1
                                    // without 2D maps and wrapping to Count - 1 below the lowest
                                    // allowed stop.
                                    int cameraPosition = GARVATRODataModel.Instance.CurrentCamera;
                                    cameraPosition--;
                                    if (!Config.Instance.EnableBingMaps2D && cameraPosition == -1)
                                        cameraPosition = -2;
                                    if (GARVATRODataModel.Instance.HasVideo)
                                    {
                                        if (cameraPosition < -2)
                                            cameraPosition = Config.Instance.CameraPositions.Count - 1;
                                    }
                                    else
                                    {
                                        if (cameraPosition < -1)
                                            cameraPosition = Config.Instance.CameraPositions.Count - 1;
                                    }
                                    GARVATRODataModel.Instance.CurrentCamera = cameraPosition;
                                    return;
                                }
                            }
                            else if (user.Device.getType() == DeviceType.dtErgoMeter)
                            {
                                // Outside the virtual and free course types, only ergometers
                                // react, through ScaleDownKeyPress; other devices let the loop
                                // continue.
                                ScaleDownKeyPress();
                                return;
                            }
                        }
                        else if (key == ControllerKeys.ckRightPanelRight)
                        {
                            if (_course.CourseType == CourseType.virtualCourse || _course.CourseType == CourseType.virtualCourseB || _course.CourseType == CourseType.free)
                            {
                                // Mirrors the right panel left key: front gear 2 for manual
                                // gear-panel shifting, otherwise the forward camera step.
                                if (user.Device.HasGearPanels && ((user.Device.IsCrossErgometer && !user.UserData.UseAutoGearCross) || (user.Device.IsWheelErgometer && !user.UserData.UseAutoGear)))
                                    ((DeviceErgoMeter)user.Device).setFrontGear(2);
                                else
                                {
                                    // Same forward camera rule and wrap targets as the left panel
                                    // right key.
                                    int cameraPosition = GARVATRODataModel.Instance.CurrentCamera;
                                    cameraPosition++;
                                    if (cameraPosition == -1 && !Config.Instance.EnableBingMaps2D)
                                        cameraPosition = 0;
                                    if (cameraPosition >= Config.Instance.CameraPositions.Count || (cameraPosition >= 0 && !Config.Instance.EnableBingMaps3D))
                                    {
                                        cameraPosition = 0;
                                        if (GARVATRODataModel.Instance.HasVideo)
                                            cameraPosition = -2;
                                        else if (Config.Instance.EnableBingMaps2D)
                                            cameraPosition = -1;
                                    }
                                    GARVATRODataModel.Instance.CurrentCamera = cameraPosition;
                                    return;
                                }
                            }
                            else if (user.Device.getType() == DeviceType.dtErgoMeter)
                            {
                                // Ergometers outside the virtual and free course types hand this
                                // key to ScaleUpKeyPress.
                                ScaleUpKeyPress();
                                return;
                            }
                        }
                        else if (key == ControllerKeys.ckInfo)
                        {
                            // The info key acts as a single positive wheel step for ergometers;
                            // other devices ignore it.
                            if (user.Device.IsErgometer)
                            {
                                if (_course.CourseType == CourseType.virtualCourse || _course.CourseType == CourseType.virtualCourseB || _course.CourseType == CourseType.free)
                                {
                                    if (user.Device.IsCrossErgometer)
                                    {
                                        if (user.UserData.UseAutoGearCross)
                                        {
                                            // The auto-gear target rises by one IncreasePower,
                                            // clamped to MaxValue and then to LimitPowerCross when
                                            // positive.
                                            int toGear = user.UserData.MaxAutoGearPowerCross;
                                            toGear = toGear + user.IncreasePower;
                                            if (toGear > user.Device.MaxValue)
                                            {
                                                toGear = (int)user.Device.MaxValue;
                                            }
                                            if (user.UserData.LimitPowerCross > 0 && toGear > user.UserData.LimitPowerCross)
                                            {
                                                toGear = user.UserData.LimitPowerCross;
                                            }
                                            user.UserData.MaxAutoGearPowerCross = toGear;
                                            GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkAutoGearPower, i, toGear, false);
                                        }
                                        else
                                        {
                                            DeviceErgoMeter dev = (DeviceErgoMeter)user.Device;
                                            bool reverseGearPanel = GARVATRODataModel.Instance.PanelConfiguration.GetReverseGearPanel(dev.Handle);
                                            // Manual gearing by one step: back gear minus 1 with
                                            // unreversed gear panels, else gear plus 1.
                                            if (dev.HasGearPanels && !reverseGearPanel)
                                                dev.setBackGear(dev.getBackGear() - 1);
                                            else
                                                dev.setGear(dev.getGear() + 1);
                                        }
                                    }
                                    else if (user.UserData.UseAutoGear)
                                    {
                                        // Non-cross auto-gear uses MaxPowerAutoGear, with
                                        // LimitPower as the user cap after the device MaxValue.
                                        int toGear = user.UserData.MaxPowerAutoGear;
                                        toGear = toGear + user.IncreasePower;
                                        if (toGear > user.Device.MaxValue)
                                        {
                                            toGear = (int)user.Device.MaxValue;
                                        }
                                        if (user.UserData.LimitPower > 0 && toGear > user.UserData.LimitPower)
                                        {
                                            toGear = user.UserData.LimitPower;
                                        }
                                        user.UserData.MaxPowerAutoGear = toGear;
                                        GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkAutoGearPower, i, toGear, false);
                                    }
                                    else
                                    {
                                        // Manual gearing by one step for non-cross ergometers,
                                        // using the same reverse-panel test.
                                        DeviceErgoMeter dev = (DeviceErgoMeter)user.Device;
                                        bool reverseGearPanel = GARVATRODataModel.Instance.PanelConfiguration.GetReverseGearPanel(dev.Handle);
                                        if (dev.HasGearPanels && !reverseGearPanel)
                                            dev.setBackGear(dev.getBackGear() - 1);
                                        else
                                            dev.setGear(dev.getGear() + 1);
                                    }
                                }
                                else
                                {
                                    if (baseIsPulse)
                                    {
                                        // Pulse-based courses raise the target pulse by a fixed 5
                                        // at the current time, capped by the custom or default
                                        // maximum pulse.
                                        if (_course.incPulse((int)user.Device.getTime(), user.UserData.HasCustomMaxPulse ? user.UserData.CustomMaxPulse : user.UserData.MaxPulse, 5))
                                        {
                                            courseChanged = true;
                                            GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                        }
                                        return;
                                    }
                                    else
                                    {
                                        if (_course.CourseType != CourseType.rampenCourse)
                                        {
                                            // Power rises by one IncreasePower at the first user's
                                            // position, capped by the device MaxValue.
                                            if (_course.incPower((int)(_course.IsTimeBased ? (double)_users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000), (int)user.Device.MaxValue, user.IncreasePower))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                            return;
                                        }
                                        else if (baseIsBrakeLevel)
                                        {
                                            // In ramp courses, the brake level moves only when
                                            // keyExec.UpCounter is odd, so it changes on every
                                            // other such event. The && short-circuits, so
                                            // incBrakeLevel is not called on even counts.
                                            if (keyExec.UpCounter % 2 == 1 && _course.incBrakeLevel((int)user.Device.getTime(), (int)user.Device.MaxValue))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        else if (key == ControllerKeys.ckBack)
                        {
                            // The back key is the single negative step for ergometers: it lowers
                            // power, pulse or brake level and shifts gears the other way from the
                            // info key.
                            if (user.Device.IsErgometer)
                            {
                                if (_course.CourseType == CourseType.virtualCourse || _course.CourseType == CourseType.virtualCourseB || _course.CourseType == CourseType.free)
                                {
                                    if (user.Device.IsCrossErgometer)
                                    {
                                        if (user.UserData.UseAutoGearCross)
                                        {
                                            int toGear = user.UserData.MaxAutoGearPowerCross;
                                            // The target drops by one IncreasePower, then is
                                            // raised to MinValue and to minPowerLimit when
                                            // positive. For example, 50 - 10 = 40 with MinValue 25
                                            // and minPowerLimit 45 gives 45.
                                            toGear = toGear - user.IncreasePower;
                                            if (toGear < user.Device.MinValue)
                                            {
                                                toGear = (int)user.Device.MinValue;
                                            }
                                            if (minPowerLimit > 0 && toGear < minPowerLimit)
                                            {
                                                toGear = minPowerLimit;
                                            }
                                            user.UserData.MaxAutoGearPowerCross = toGear;
                                            GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkAutoGearPower, i, toGear, false);
                                        }
                                        else
                                        {
                                            DeviceErgoMeter dev = (DeviceErgoMeter)user.Device;
                                            bool reverseGearPanel = GARVATRODataModel.Instance.PanelConfiguration.GetReverseGearPanel(dev.Handle);
                                            // Back gear plus 1 with unreversed gear panels, else
                                            // gear minus 1, the reverse of the info key.
                                            if (dev.HasGearPanels && !reverseGearPanel)
                                                dev.setBackGear(dev.getBackGear() + 1);
                                            else
                                                dev.setGear(dev.getGear() - 1);
                                        }
                                    }
                                    else if (user.UserData.UseAutoGear)
                                    {
                                        // The non-cross auto-gear target falls by one
                                        // IncreasePower with the same lower clamps.
                                        int toGear = user.UserData.MaxPowerAutoGear;
                                        toGear = toGear - user.IncreasePower;
                                        if (toGear < user.Device.MinValue)
                                        {
                                            toGear = (int)user.Device.MinValue;
                                        }
                                        if (minPowerLimit > 0 && toGear < minPowerLimit)
                                        {
                                            toGear = minPowerLimit;
                                        }
                                        user.UserData.MaxPowerAutoGear = toGear;
                                        GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkAutoGearPower, i, toGear, false);
                                    }
                                    else
                                    {
                                        // Manual gearing one step down for non-cross ergometers,
                                        // mirroring the info key.
                                        DeviceErgoMeter dev = (DeviceErgoMeter)user.Device;
                                        bool reverseGearPanel = GARVATRODataModel.Instance.PanelConfiguration.GetReverseGearPanel(dev.Handle);
                                        if (dev.HasGearPanels && !reverseGearPanel)
                                            dev.setBackGear(dev.getBackGear() + 1);
                                        else
                                            dev.setGear(dev.getGear() - 1);
                                    }
                                }
                                else
                                {
                                    if (baseIsPulse)
                                    {
                                        // The target pulse falls by a fixed 5 at the current time.
                                        if (_course.decPulse((int)user.Device.getTime(), 5))
                                        {
                                            courseChanged = true;
                                            GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                        }
                                        return;
                                    }
                                    else
                                    {
                                        if (_course.CourseType != CourseType.rampenCourse)
                                        {
                                            // Power falls by one IncreasePower at the first user's
                                            // position, bounded by the device MinValue.
                                            if (_course.decPower((int)(_course.IsTimeBased ? (double)_users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000), (int)user.Device.MinValue, user.IncreasePower))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                            return;
                                        }
                                        else if (baseIsBrakeLevel)
                                        {
                                            // In ramp courses, the brake level falls only on odd
                                            // DownCounter values, mirroring the info key's
                                            // UpCounter rule.
                                            if (keyExec.DownCounter % 2 == 1 && _course.decBrakeLevel((int)user.Device.getTime()))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                            return;
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Toggles a cool-down phase and returns true only when it actually starts or ends one.
        /// Starting records the first device's current power and time and computes
        /// coolDownDuration; ending stamps every user's cool-down end time. Both decisions rest on
        /// the first user's device, and nothing happens unless training is running with at least
        /// one user.
        /// </summary>
        public bool CoolDownKeyPress()
        {
            bool ret = false;
            if (IsRunning && _users.Count > 0)
            {
                // A press while in cool-down ends it. The flag is cleared first, so even when the
                // course test below fails the cool-down state is dropped and false is returned.
                if (inCooldown)
                {
                    inCooldown = false;
                    if (_users[0].Device.IsErgometer)
                    {
                        // Allowed courses exclude the virtual and free types; ramp courses qualify
                        // only when they use neither WithTargetPulse nor MaxPulse.
                        if (_course != null && _course.CourseType != CourseType.virtualCourse && _course.CourseType != CourseType.virtualCourseB && _course.CourseType != CourseType.free && (_course.CourseType != CourseType.rampenCourse || (_course.CourseType == CourseType.rampenCourse && !_course.WithTargetPulse && !_course.MaxPulse)))
                        {
                            for (int i = 0; i < _users.Count; i++)
                            {
                                // Each user's cool-down span is closed at that user's own device
                                // time before appendCoolDown is called for it.
                                _users[i].CoolDownValue.End = (int)_users[i].Device.getTime();
                                _users[i].appendCoolDown();
                            }
                            ret = true;                          }
                    }
                }
                else
                {

                    // Starting needs the first user on an ergometer in a non-virtual, non-free
                    // course, with the same ramp-course restriction as for ending.
                    if (_users[0].Device.IsErgometer && _course != null && _course.CourseType != CourseType.virtualCourse && _course.CourseType != CourseType.virtualCourseB && _course.CourseType != CourseType.free)
                    {
                        if (_course.CourseType != CourseType.rampenCourse || (_course.CourseType == CourseType.rampenCourse && !_course.WithTargetPulse && !_course.MaxPulse))
                        {
                            DeviceErgoMeter dev = (DeviceErgoMeter)_users[0].Device;
                            // The first device's current power, truncated to int, is the starting
                            // point for the duration.
                            coolDownCurrentPower = (int)dev.getCurrentPower();
                            // Cool-down starts only if the configured CoolDownTarget lies below
                            // that power. At or under the target nothing changes and false is
                            // returned.
                            if (GARVATRODataModel.Instance.Settings.CoolDownTarget < coolDownCurrentPower)
                            {
                                inCooldown = true;
                                coolDownStartTime = (int)(dev.getTime());
                                coolDownLastTime = coolDownStartTime;
                                // The duration adds 2 for each full 5 of power above the target to
                                // a base of 20, using integer division. Power 200 with target 50
                                // gives 150 / 5 * 2 + 20 = 80; power 54 gives 0 * 2 + 20 = 20.
                                // Start and last time both take the first device's current time.
                                coolDownDuration = ((coolDownCurrentPower - GARVATRODataModel.Instance.Settings.CoolDownTarget) / 5) * 2 + 20;                                for (int i = 0; i < _users.Count; i++)
                                {
                                    // Every user's cool-down value begins as an empty span at the
                                    // shared start time, with a title fetched by getSR and a fixed
                                    // marker colour, before startCoolDown is called for that user.
                                    _users[i].CoolDownValue.Start = coolDownStartTime;
                                    _users[i].CoolDownValue.End = coolDownStartTime;
                                    _users[i].CoolDownValue.Title = GARVATRODataModel.Instance.getSR("DeviceText_CoolDownShort");
                                    _users[i].CoolDownValue.MarkerColor = 0xff0000ff;
                    
                                    _users[i].startCoolDown();
                                }
                                ret = true;
                            }
                        }
                    }
                }
            }
            // Returns true only if a cool-down was started, or ended in a qualifying course.
            return ret;
        }

        /// <summary>
        /// Starts or stops all demo devices together while training runs and has not ended. Returns
        /// true in that case even if no user has a demo device, and false otherwise.
        /// </summary>
        public bool DemoStartKeyPress()
        {
            if (IsRunning && !trainingEnd)
            {
                bool first = false;
                bool started = false;
                foreach(TrainingUser user in _users)
                {
                    // The first demo device found decides the direction: if it is not running,
                    // every demo device gets setDemoStopped(false), otherwise every one gets
                    // setDemoStopped(true). Later demo devices are not re-evaluated, so mixed
                    // states are brought into line with the first.
                    if (user.Device.isDemoDevice())
                    {
                        if (!started)
                            first = !user.Device.isRunning();
                        started = true;
                        user.Device.setDemoStopped(!first);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Decrements GraphViewScale when training runs and the view is in training, and reports
        /// whether it did. ControllerEvent routes the rightward panel keys for ergometers outside
        /// the virtual and free course types here.
        /// </summary>
        public bool ScaleUpKeyPress()
        {
            bool ret = false;
            if (IsRunning && GARVATRODataModel.Instance.ViewIsInTraining)
            {
                GARVATRODataModel.Instance.GraphViewScale--;
                ret = true;
            }
            return ret;
        }
    }
}
