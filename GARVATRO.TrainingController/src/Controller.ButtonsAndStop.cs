/*
 * Turns key events from the training hardware (left, right, up, down, plus, minus) into actions
 * during a running training. It also ends a training, estimates how much of a course a user cannot
 * ride within their power limits, and removes pacer users. The arrow-key handlers look up the
 * training user whose device handle matches the key's handle in keyExec, honour a per-user menu
 * lock, and then branch on the course type and device kind. Depending on that branch, a key
 * changes the camera view, a gear, the auto-gear power cap, the graph scale, or the course's
 * target pulse, power, speed, pitch or brake level. Every course edit sets both the local
 * courseChanged flag and the data model's TrainingCourseChanged flag. All handlers share _users,
 * _course, keyExec and the GARVATRODataModel and Config singletons.
 */
using GARVATRO.CourseManager;
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using GARVATRO.Device;
using GARVATRO.DataModel;
using GARVATRO.OnlineClient;
using System;
using System.Linq;
using PELLERIX.CommonPCL;
using static GARVATRO.Device.Common;

namespace GARVATRO.TrainingController
{
	public partial class Controller : PropertyNotifyBase, IDisposable
    {
        /// <summary>
        /// Increments GraphViewScale by one, but only while IsRunning is true and the training view
        /// is shown. Otherwise nothing changes and it returns false, so the return value tells the
        /// caller whether the key was consumed.
        /// </summary>
        public bool ScaleDownKeyPress()
        {
            bool handled = false;
            if (IsRunning && GARVATRODataModel.Instance.ViewIsInTraining)
            {
                GARVATRODataModel.Instance.GraphViewScale++;
                handled = true;
            }
            return handled;
        }
        
        /// <summary>
        /// Handles the left key; press is true for the press event and false for the release. It
        /// walks _users in list order and acts for a user whose device matches keyExec.HandleLeft.
        /// Many branches return after acting. The gear shift on press and some press events fall
        /// through instead, so later matching users are checked too.
        /// </summary>
        private void ButtonLeftPressed(bool press)
        {
            for (int i=0;i<_users.Count;i++)
            {
                TrainingUser u = _users[i];

                // A user matches in three cases: their device handle equals the key's handle; the
                // key handle is 0, the device is a demo device and no remote client is connected
                // for that handle; or the key handle is 0, studio mode is off and the device is
                // not a demo device.
                if ((u.Device.Handle == keyExec.HandleLeft) || (u.Device.isDemoDevice() && (keyExec.HandleLeft == 0) && !RemoteControl.Instance.HasConnectedClient(u.Device.Handle))
                    || (!GARVATRODataModel.Instance.StudioModus && !u.Device.isDemoDevice() && (keyExec.HandleLeft == 0)))
                {
                    // A matching user with MenuFunction set swallows the key. The method returns
                    // before any later user is looked at.
                    if (_users[i].MenuFunction == true)
                        return;  // menu-lock

                    // FreeRide, HillClimbing and WindCourse form the route-style group, where the
                    // side keys control gears or the camera. All other course types adjust course
                    // targets or the graph scale.
                    if ((_course.CourseType == CourseType.FreeRide) || (_course.CourseType == CourseType.HillClimbing) || (_course.CourseType == CourseType.WindCourse))
                    {
                        // Manual front gears apply only to devices with gear panels whose matching
                        // auto-gear option is off. Cross ergometers check UseAutoGearCross and
                        // wheel ergometers check UseAutoGear. A device that is neither kind skips
                        // this branch and gets camera control.
                        if (u.Device.HasGearPanels && (((u.Device.IsCrossErgometer == true) && (u.UserData.UseAutoGearCross == false)) ||
                            ((u.Device.IsWheelErgometer == true) && (u.UserData.UseAutoGear == false))))
                        {
                            // The front gear is set on press only, and the release is ignored.
                            // Left selects front gear 1, and the right key selects gear 2.
                            if (press)
                                ((DeviceErgoMeter)u.Device).setFrontGear(1);
                        }
                        else
                        {
                            // Camera changes happen on the key release, so the hold time is known
                            // by then.
                            if (!press)
                            {
                                long pressedTime = keyExec.PressedTimeLeft;
                                // A long hold raises changeViewEvent, marshalled to the main
                                // thread, instead of stepping the camera. A key with handle 0
                                // never counts as a long hold. With no subscriber, a long hold
                                // does nothing.
                                if (((keyExec.HandleLeft != 0) && (pressedTime > 20000000)))   // 2 sec.
                                {
                                    if (changeViewEvent != null)
                                    {
                                        Helper.CallDelegateOnMainThread(changeViewEvent, new object[] { this, null });
                                    }
                                }
                                else
                                {
                                    // Steps the camera index backwards. Values 0 and up index
                                    // Config.CameraPositions, and -1 and -2 are the extra views
                                    // below them. Example with 3 positions, video and 2D map
                                    // enabled: 0 goes to -1, -1 goes to -2, and -2 becomes -3,
                                    // which wraps to 2.
                                    int currentView = GARVATRODataModel.Instance.CurrentCamera;

                                    currentView--;
                                    // With the 2D map disabled, -1 is skipped and the step lands
                                    // on -2.
                                    if ((Config.Instance.EnableBingMaps2D == false) && (currentView == -1))
                                        currentView = -2;
                                    // With video present, -2 is the lowest view. Without video, -1
                                    // is the lowest, so -2 wraps to the last camera position.
                                    if (GARVATRODataModel.Instance.HasVideo)
                                    {
                                        if (currentView < -2)
                                            currentView = Config.Instance.CameraPositions.Count - 1;
                                    }
                                    else
                                    {
                                        if (currentView < -1)
                                            currentView = Config.Instance.CameraPositions.Count - 1;
                                    }
                                    GARVATRODataModel.Instance.CurrentCamera = currentView;
                                }
                                return;
                            }
                        }
                    }
                    else
                    {
                        // On a treadmill outside the route courses, only the release acts. The
                        // press event does nothing and the loop goes on.
                        if (u.Device.getType() == DeviceType.dtLaufband)
                        {
                            if (!press)
                            {
                                // For a single user in a speed-test course, a long hold with a
                                // real handle starts the cool-down instead of changing the scale.
                                if ((_users.Count == 1) && (_course.CourseType == CourseType.SpeedCheck || _course.CourseType == CourseType.SpeedInterval || _course.CourseType == CourseType.IPN_SpeedTest))
                                {
                                    if ((keyExec.HandleLeft != 0) && (keyExec.PressedTimeLeft > 20000000))    // 2 sec.
                                    {
                                        CoolDownKeyPress();
                                        return;
                                    }
                                }
                                ScaleDownKeyPress();
                                return;
                            }
                        }
                        else if (u.Device.getType() == DeviceType.dtPitchCrossTrainer)
                        {
                            // Ellipsentrainer
                            if ((_course.CourseType == CourseType.PulseInterval) || (_course.CourseType == CourseType.Interval) || (_course.CourseType == CourseType.Program))
                            {
                                // Lowers the pitch only when LeftCounter is 1, 6, 11, … (one of
                                // every five counted events), never below MinInclination. The
                                // position passed in is the first user's elapsed time for
                                // time-based courses, or HeightDistance times 1000 otherwise. For
                                // example, 2.345 becomes 2345 after the int cast.
                                if (press && ((keyExec.LeftCounter % 5) == 1))
                                    if (_course.decPitch((int)(_course.IsTimeBased ? _users[0].Device.getTime() : _users[0].Device.HeightDistance*1000), _users[0].Device.MinInclination, 1))
                                    {
                                        // Course edits always set both flags: the controller's own
                                        // courseChanged and the model's TrainingCourseChanged,
                                        // which other parts watch.
                                        courseChanged = true;
                                        GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                    }
                            }
                            else
                            {
                                // On other course types the key only rescales the graph, and it
                                // does so on both press and release.
                                ScaleDownKeyPress();
                            }
                            return;
                        }
                        else if (u.Device.getType() == DeviceType.dtPitchCrossTrainer)
                        {
                            // In speed-test courses the pitch step happens on every odd
                            // LeftCounter value (1, 3, 5, …), so once per two counted events.
                            if ((_course.CourseType == CourseType.SpeedCheck) || (_course.CourseType == CourseType.SpeedInterval) || (_course.CourseType == CourseType.IPN_SpeedTest))
                            {
                                if (press && ((keyExec.LeftCounter % 2) == 1))
                                    if (_course.decPitch((int)(_course.IsTimeBased ? _users[0].Device.getTime() : _users[0].Device.HeightDistance*1000), _users[0].Device.MinInclination, 1))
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
                        else if (u.Device.getType() == DeviceType.dtErgoMeter)
                        {
                            // Ergometers outside the route courses rescale the graph on both the
                            // press and the release event.
                            ScaleDownKeyPress();
                            return;
                        }
                    }
                }     
            }
        }

        /// <summary>
        /// Mirror of ButtonLeftPressed for the right key. It uses the Right handle, counter and
        /// hold time, selects front gear 2, steps the camera forward, raises pitch, and scales up.
        /// </summary>
        private void ButtonRightPressed(bool press)
        {
            for (int i = 0; i < _users.Count; i++)
            {
                TrainingUser u = _users[i];
                // Same three-way handle match as the left key, applied to keyExec.HandleRight.
                if ((u.Device.Handle == keyExec.HandleRight) || (u.Device.isDemoDevice() && (keyExec.HandleRight == 0) && !RemoteControl.Instance.HasConnectedClient(u.Device.Handle))
                    || (!GARVATRODataModel.Instance.StudioModus && !u.Device.isDemoDevice() && (keyExec.HandleRight == 0)))
                {
                    if (_users[i].MenuFunction == true)
                        return;  // menu-lock

                    if ((_course.CourseType == CourseType.FreeRide) || (_course.CourseType == CourseType.HillClimbing) || (_course.CourseType == CourseType.WindCourse))
                    {
                        if (u.Device.HasGearPanels && (((u.Device.IsCrossErgometer == true) && (u.UserData.UseAutoGearCross == false)) ||
                            ((u.Device.IsWheelErgometer == true) && (u.UserData.UseAutoGear == false))))
                        {
                            // Front gear 2 is the right-key counterpart of the left key's gear 1
                            // and is also set on press only.
                            if (press)
                                ((DeviceErgoMeter)u.Device).setFrontGear(2);
                        }
                        else
                        {
                            if (!press)
                            {
                                // A hold past the limit with a non-zero handle raises
                                // changeViewEvent instead of stepping the camera.
                                if ((keyExec.HandleRight != 0) && (keyExec.PressedTimeRight > 20000000))    // 2 sec.
                                {
                                    if (changeViewEvent != null)
                                    {
                                        Helper.CallDelegateOnMainThread(changeViewEvent, new object[] { this, null });
                                    }
                                }
                                else
                                {
                                    // Steps the camera index forward. Example with 3 positions,
                                    // video and both maps enabled: -2 goes to -1, then 0, 1 and 2;
                                    // 3 is out of range, so it resets to -2.
                                    int currentView = GARVATRODataModel.Instance.CurrentCamera;
                                    currentView++;
                                    // With the 2D map off, -1 is skipped and the step goes
                                    // straight to camera position 0.
                                    if ((currentView == -1) && (Config.Instance.EnableBingMaps2D == false))
                                        currentView = 0;
                                    // Camera positions are only reachable when the 3D map is
                                    // enabled. Otherwise any index of 0 or more counts as past the
                                    // end. On wrap, the first extra view is picked in this order:
                                    // -2 with video, else -1 with the 2D map, else 0.
                                    if ((currentView >= Config.Instance.CameraPositions.Count) || ((currentView >= 0) && (Config.Instance.EnableBingMaps3D == false)))
                                    {
                                        currentView = 0;
                                        if (GARVATRODataModel.Instance.HasVideo)
                                            currentView = -2;
                                        else if (Config.Instance.EnableBingMaps2D)
                                            currentView = -1;
                                    }
                                    GARVATRODataModel.Instance.CurrentCamera = currentView;
                                }
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Treadmills rescale upward on release only. The press event is consumed
                        // without effect.
                        if (u.Device.getType() == DeviceType.dtLaufband)
                        {
                            if (!press)
                                ScaleUpKeyPress();
                            return;
                        }
                        else if (u.Device.getType() == DeviceType.dtPitchCrossTrainer)
                        {
                            // Ellipsentrainer
                            if ((_course.CourseType == CourseType.PulseInterval) ||  (_course.CourseType == CourseType.Interval) || (_course.CourseType == CourseType.Program))
                            {
                                // Raises the pitch on RightCounter values 1, 6, 11, …, never above
                                // MaxInclination. The position comes from the first user's device,
                                // as on the left key.
                                if (press && ((keyExec.RightCounter % 5) == 1))
                                {
                                    if (_course.incPitch((int)(_course.IsTimeBased ? _users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000), _users[0].Device.MaxInclination, 1))
                                    {
                                        courseChanged = true;
                                        GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                    }
                                            
                                }
                            }
                            else
                            {
                                ScaleUpKeyPress();
                            }
                            return;
                        }
                        else if (u.Device.getType() == DeviceType.dtPitchCrossTrainer)
                        {
                            if ((_course.CourseType == CourseType.SpeedCheck) || (_course.CourseType == CourseType.SpeedInterval) || (_course.CourseType == CourseType.IPN_SpeedTest))
                            {
                                // In speed-test courses the pitch rises on every odd RightCounter
                                // value.
                                if (press && ((keyExec.RightCounter % 2) == 1))
                                    if (_course.incPitch((int)(_course.IsTimeBased ? _users[0].Device.getTime() : _users[0].Device.HeightDistance*1000), _users[0].Device.MaxInclination, 1))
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
                        else if (u.Device.getType() == DeviceType.dtErgoMeter)
                        {
                            // Ergometers outside the route courses scale the graph up on both
                            // press and release events.
                            ScaleUpKeyPress();
                            return;
                        }
                    }
                }     
            }
        }

        /// <summary>
        /// Handles the down key, and only on press; release events do nothing. Device kinds are
        /// tested in order: ergometer, rower, treadmill. In route courses it lowers the auto-gear
        /// cap or shifts gears. In other courses it lowers the course target.
        /// </summary>
        private void ButtonDownPressed(bool press)
        {
            for (int i = 0; i < _users.Count; i++)
            {
                TrainingUser u = _users[i];
                // Same handle-match rule as the other arrow keys, here with keyExec.HandleDown.
                if ((u.Device.Handle == keyExec.HandleDown) || (u.Device.isDemoDevice() && (keyExec.HandleDown == 0) && !RemoteControl.Instance.HasConnectedClient(u.Device.Handle))
                    || (!GARVATRODataModel.Instance.StudioModus && !u.Device.isDemoDevice() && (keyExec.HandleDown == 0)))
                {
                    if (_users[i].MenuFunction == true)
                        return;  // menu-lock

                    if (press)
                    {
                        if (u.Device.IsErgometer == true)
                        {
                            if ((_course.CourseType == CourseType.FreeRide) || (_course.CourseType == CourseType.HillClimbing) || (_course.CourseType == CourseType.WindCourse))
                            {
                                if (u.Device.IsCrossErgometer == true)
                                {
                                    if (u.UserData.UseAutoGearCross == true)
                                    {
                                        // Lowers the cross auto-gear power cap by IncreasePower,
                                        // clamps it at the device minimum, then at minPowerLimit
                                        // when that is positive. Example: 100 − 25 = 75 with
                                        // MinValue 50 stays 75, and minPowerLimit 80 lifts it to
                                        // 80. The result is stored on the user and shown as
                                        // vkMaxPower for user index i.
                                        int autoPower = u.UserData.MaxAutoGearPowerCross;
                                        autoPower -= u.IncreasePower;
                                        if (autoPower < u.Device.MinValue)
                                            autoPower = (int)u.Device.MinValue;
                                        // This clamp runs after the device minimum, so a positive
                                        // minPowerLimit wins when it is the higher bound.
                                        if ((minPowerLimit > 0) && (autoPower < minPowerLimit))
                                            autoPower = minPowerLimit;
                                        u.UserData.MaxAutoGearPowerCross = autoPower;
                                        GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkMaxPower, i, autoPower);
                                    }
                                    else if (keyExec.DownNewEvent)
                                    {
                                        // Manual gear shifts happen only when DownNewEvent is set.
                                        // The auto-gear cap above changes on every press event.
                                        DeviceErgoMeter dev = (DeviceErgoMeter)u.Device;
                                        // With gear panels and no reversed-panel setting for this
                                        // handle, down moves the back gear up by one. Otherwise,
                                        // for example with reversed panels, it moves the main gear
                                        // down by one.
                                        bool switchPanels = GARVATRODataModel.Instance.PanelConfiguration.GetReverseGearPanel(dev.Handle);
                                        if (dev.HasGearPanels && !switchPanels)
                                            dev.setBackGear(dev.getBackGear() + 1);
                                        else
                                            dev.setGear(dev.getGear() - 1);
                                    }
                                }
                                else
                                {
                                    if (u.UserData.UseAutoGear == true)
                                    {
                                        // Same cap adjustment as the cross case, but on
                                        // MaxPowerAutoGear for wheel ergometers.
                                        int autoPower = u.UserData.MaxPowerAutoGear;
                                        autoPower -= u.IncreasePower;
                                        if (autoPower < u.Device.MinValue)
                                            autoPower = (int)u.Device.MinValue;
                                        if ((minPowerLimit > 0) && (autoPower < minPowerLimit))
                                            autoPower = minPowerLimit;
                                        u.UserData.MaxPowerAutoGear = autoPower;
                                        GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkMaxPower, i, autoPower);
                                    }
                                    else if (keyExec.DownNewEvent)
                                    {
                                        DeviceErgoMeter dev = (DeviceErgoMeter)u.Device;
                                        bool switchPanels = GARVATRODataModel.Instance.PanelConfiguration.GetReverseGearPanel(dev.Handle);
                                        if (dev.HasGearPanels && !switchPanels)
                                            dev.setBackGear(dev.getBackGear() + 1);
                                        else
                                            dev.setGear(dev.getGear() - 1);
                                    }
                                }
                            }
                            else
                            {
                                // In pulse-based courses that are not IPN courses, down lowers the
                                // target pulse by 5 at the user's current time.
                                if (baseIsPulse && !_course.IsIPNCourse)
                                {
                                    if (_course.decPulse((int)u.Device.getTime(), (int)5))
                                    {
                                        courseChanged = true;
                                        GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                    }
                                    return;
                                }
                                else
                                {
                                    if (_course.CourseType != CourseType.WBalanceTest)
                                    {
                                        // Outside the WBalanceTest, the target power drops by
                                        // IncreasePower at the current position, never below the
                                        // device's MinValue.
                                        if (_course.decPower((int)(_course.IsTimeBased ? _users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000), (int)u.Device.MinValue, u.IncreasePower))
                                        {
                                            courseChanged = true;
                                            GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                        }
                                        return;
                                    }
                                    else if (baseIsBrakeLevel)
                                    {
                                        // In a brake-level-based WBalanceTest, the brake level
                                        // drops only on odd DownCounter values. A WBalanceTest
                                        // without brake-level base does nothing here and lets the
                                        // loop continue.
                                        if (((keyExec.DownCounter % 2) == 1))
                                        if (_course.decBrakeLevel((int)u.Device.getTime()))
                                        {
                                            courseChanged = true;
                                            GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                        }
                                        return;
                                    }
                                }
                            }
                        }
                        else if (u.Device.IsRower == true)
                        {
                            if ((_course.CourseType == CourseType.FreeRide) || (_course.CourseType == CourseType.HillClimbing) || (_course.CourseType == CourseType.WindCourse))
                            {
                                // In route courses, rowers change their own power by 1.0 on every
                                // odd DownCounter value, without touching the course.
                                if ((keyExec.DownCounter % 2) == 1)
                                {
                                    DeviceRower rower = (DeviceRower)u.Device;
                                    rower.setPower(rower.getPower() - 1.0);
                                }
                            }
                            else
                            {
                                // Outside the route courses, rowers lower the target pulse in
                                // pulse-based non-IPN courses. In other non-WBalanceTest courses
                                // they lower the brake level on odd DownCounter values.
                                if (baseIsPulse && !_course.IsIPNCourse)
                                {
                                    if (_course.decPulse((int)u.Device.getTime(), (int)5))
                                    {
                                        courseChanged = true;
                                        GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                    }
                                    return;
                                }
                                else
                                {
                                    if (_course.CourseType != CourseType.WBalanceTest)
                                    {
                                        if ((keyExec.DownCounter % 2) == 1)
                                            if (_course.decBrakeLevel((int)u.Device.getTime()))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                        return;
                                    }
                                }
                            }
                        }
                        else if (u.Device.IsTreadmill == true)
                        {
                            if ((_course.CourseType == CourseType.FreeRide) || (_course.CourseType == CourseType.HillClimbing) || (_course.CourseType == CourseType.WindCourse))
                            {
                                // In route courses, the treadmill speed is set directly to the
                                // last target speed minus IncreaseSpeed. This branch itself
                                // applies no lower bound.
                                DeviceLaufband treadmill = (DeviceLaufband)u.Device;
                                treadmill.setSpeed(treadmill.LastTargetSpeed - u.IncreaseSpeed);
                            }
                            else
                            {
                                if (baseIsPulse && !_course.IsIPNCourse)
                                {
                                    if (_course.decPulse((int)u.Device.getTime(), (int)5))
                                    {
                                        courseChanged = true;
                                        GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                    }
                                }
                                else
                                {
                                    if (_course.CourseType != CourseType.WBalanceTest)
                                    {
                                        // Lowers the course's target speed at the current position
                                        // by IncreaseSpeed, never below the device's MinValue.
                                        if (_course.decSpeed((int)(_course.IsTimeBased ? _users[0].Device.getTime() : _users[0].Device.HeightDistance*1000), u.Device.MinValue, u.IncreaseSpeed))
                                        {
                                            courseChanged = true;
                                            GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                        }
                                    }
                                }
                            }
                            // The treadmill branch always returns, whichever sub-branch ran and
                            // whether or not the course changed.
                            return;
                        }
                    }
                }     
            }
        }


        /// <summary>
        /// Handles the up key, and only on press. It mirrors ButtonDownPressed with caps bounded
        /// from above, reversed gear directions, and inc* course calls.
        /// </summary>
        private void ButtonUpPressed(bool press)
        {
            for (int i = 0; i < _users.Count; i++)
            {
                TrainingUser u = _users[i];
                if ((u.Device.Handle == keyExec.HandleUp) || (u.Device.isDemoDevice() && (keyExec.HandleUp == 0) && !RemoteControl.Instance.HasConnectedClient(u.Device.Handle))
                    || (!GARVATRODataModel.Instance.StudioModus && !u.Device.isDemoDevice() && (keyExec.HandleUp == 0)))
                {
                    if (_users[i].MenuFunction == true)
                        return;  // menu-lock

                    if (press)
                    {
                        if (u.Device.IsErgometer == true)
                        {
                            if ((_course.CourseType == CourseType.FreeRide) ||  (_course.CourseType == CourseType.HillClimbing) || (_course.CourseType == CourseType.WindCourse))
                            {
                                if (u.Device.IsCrossErgometer == true)
                                {
                                    if (u.UserData.UseAutoGearCross == true)
                                    {
                                        // Raises the cross auto-gear cap by IncreasePower, clamps
                                        // it to the device MaxValue, then to LimitPowerCross when
                                        // that is positive. Example: 180 + 25 = 205 with MaxValue
                                        // 400 and LimitPowerCross 200 gives 200.
                                        int autoPower = u.UserData.MaxAutoGearPowerCross;
                                        autoPower += u.IncreasePower;
                                        if (autoPower > u.Device.MaxValue)
                                            autoPower = (int)u.Device.MaxValue;
                                        if ((u.UserData.LimitPowerCross > 0) && (autoPower > u.UserData.LimitPowerCross))
                                            autoPower = u.UserData.LimitPowerCross;
                                        u.UserData.MaxAutoGearPowerCross = autoPower;
                                        GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkMaxPower, i, autoPower);
                                    }
                                    else if (keyExec.UpNewEvent)
                                    {
                                        // Gear directions are the reverse of the down key: with
                                        // non-reversed panels the back gear goes down by one,
                                        // otherwise the main gear goes up by one. Either way it
                                        // happens only when UpNewEvent is set.
                                        DeviceErgoMeter dev = (DeviceErgoMeter)u.Device;
                                        bool switchPanels = GARVATRODataModel.Instance.PanelConfiguration.GetReverseGearPanel(dev.Handle);
                                        if (dev.HasGearPanels && !switchPanels)
                                            dev.setBackGear(dev.getBackGear() - 1);
                                        else
                                            dev.setGear(dev.getGear() + 1);
                                    }
                                }
                                else
                                {
                                    if (u.UserData.UseAutoGear == true)
                                    {
                                        int autoPower = u.UserData.MaxPowerAutoGear;
                                        autoPower += u.IncreasePower;
                                        if (autoPower > u.Device.MaxValue)
                                            autoPower = (int)u.Device.MaxValue;
                                        // For wheel ergometers, the upper limit comes from
                                        // LimitPower instead of LimitPowerCross.
                                        if ((u.UserData.LimitPower > 0) && (autoPower > u.UserData.LimitPower))
                                            autoPower = u.UserData.LimitPower;
                                        u.UserData.MaxPowerAutoGear = autoPower;
                                        GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkMaxPower, i, autoPower);
                                    }
                                    else if (keyExec.UpNewEvent)
                                    {
                                        DeviceErgoMeter dev = (DeviceErgoMeter)u.Device;
                                        bool switchPanels = GARVATRODataModel.Instance.PanelConfiguration.GetReverseGearPanel(dev.Handle);
                                        if (dev.HasGearPanels && !switchPanels)
                                            dev.setBackGear(dev.getBackGear() - 1);
                                        else
                                            dev.setGear(dev.getGear() + 1);
                                    }

                                }
                            }
                            else
                            {
                                if (baseIsPulse && !_course.IsIPNCourse)
                                {
                                    // The pulse target rises by 5 and is capped at the user's
                                    // custom maximum pulse when one is set, otherwise at MaxPulse.
                                    if (_course.incPulse((int)u.Device.getTime(), (int)(u.UserData.HasCustomMaxPulse ? u.UserData.CustomMaxPulse : u.UserData.MaxPulse), (int)5))
                                    {
                                        courseChanged = true;
                                        GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                    }
                                    return;
                                }
                                else
                                {
                                    if (_course.CourseType != CourseType.WBalanceTest)
                                    {
                                        // Raises the target power by IncreasePower at the current
                                        // position, capped at the device's MaxValue.
                                        if (_course.incPower((int)(_course.IsTimeBased ? _users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000), (int)u.Device.MaxValue, u.IncreasePower))
                                        {
                                            courseChanged = true;
                                            GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                        }
                                        return;
                                    }
                                    else if (baseIsBrakeLevel)
                                    {
                                        // In a brake-level-based WBalanceTest, the brake level
                                        // rises on odd UpCounter values, bounded by the device's
                                        // MaxValue.
                                        if (((keyExec.UpCounter % 2) == 1))
                                        if (_course.incBrakeLevel((int)u.Device.getTime(), (int)u.Device.MaxValue))
                                        {
                                            courseChanged = true;
                                            GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                        }
                                        return;
                                    }
                                }
                            }
                        }
                        else if (u.Device.IsRower == true)
                        {
                            if ((_course.CourseType == CourseType.FreeRide) ||  (_course.CourseType == CourseType.HillClimbing) || (_course.CourseType == CourseType.WindCourse))
                            {
                                if ((keyExec.UpCounter % 2) == 1)
                                {
                                    DeviceRower rower = (DeviceRower)u.Device;
                                    // Rowers in route courses gain 1.0 power on every odd
                                    // UpCounter value.
                                    rower.setPower(rower.getPower() + 1.0);
                                }
                            }
                            else
                            {
                                if (baseIsPulse && !_course.IsIPNCourse)
                                {
                                    if (_course.incPulse((int)u.Device.getTime(), (int)(u.UserData.HasCustomMaxPulse ? u.UserData.CustomMaxPulse : u.UserData.MaxPulse), (int)5))
                                    {
                                        courseChanged = true;
                                        GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                    }
                                    return;
                                }
                                else
                                {
                                    if (_course.CourseType != CourseType.WBalanceTest)
                                    {
                                        // Rowers outside route courses raise the brake level on
                                        // odd UpCounter values, bounded by MaxValue.
                                        if ((keyExec.UpCounter % 2) == 1)
                                            if (_course.incBrakeLevel((int)u.Device.getTime(), (int)u.Device.MaxValue))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                        return;
                                    }
                                }
                            }
                        }
                        else if (u.Device.IsTreadmill == true)
                        {
                            if ((_course.CourseType == CourseType.FreeRide) ||  (_course.CourseType == CourseType.HillClimbing) || (_course.CourseType == CourseType.WindCourse))
                            {
                                DeviceLaufband treadmill = (DeviceLaufband)u.Device;
                                // Treadmill route courses set the speed to the last target plus
                                // IncreaseSpeed, with no cap in this branch.
                                treadmill.setSpeed(treadmill.LastTargetSpeed + u.IncreaseSpeed);
                            }
                            else
                            {
                                if (baseIsPulse && !_course.IsIPNCourse)
                                {
                                    if (_course.incPulse((int)u.Device.getTime(), (int)(u.UserData.HasCustomMaxPulse ? u.UserData.CustomMaxPulse : u.UserData.MaxPulse), (int)5))
                                    {
                                        courseChanged = true;
                                        GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                     }
                                }
                                else
                                {
                                    if (_course.CourseType != CourseType.WBalanceTest)
                                    {
                                        // Raises the target speed at the current position by
                                        // IncreaseSpeed, capped at the device's MaxValue.
                                        if (_course.incSpeed((int)(_course.IsTimeBased ? _users[0].Device.getTime() : _users[0].Device.HeightDistance*1000), u.Device.MaxValue, u.IncreaseSpeed))
                                        {
                                            courseChanged = true;
                                            GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                        }
                                    }
                                }
                            }
                            return;
                        }
                    }
                }     
            }
        }

        /// <summary>
        /// Handles the minus key without any user or handle lookup; only the course type matters.
        /// It acts on release only. In route courses it steps the camera back, skipping positions
        /// whose map kind is disabled. Elsewhere it scales the graph down.
        /// </summary>
        public void ButtonMinusPressed(bool press)
        {
            if ((_course.CourseType == CourseType.FreeRide) || (_course.CourseType == CourseType.HillClimbing) || (_course.CourseType == CourseType.WindCourse))
            {
                if (!press)
                {
                    long pressedTime = keyExec.PressedTimeMinus;
                    // A hold past the limit with a non-zero HandleMinus raises changeViewEvent
                    // instead of stepping the camera.
                    if ((keyExec.HandleMinus != 0) && (pressedTime > 20000000))    // 2 sec.
                    {
                        if (changeViewEvent != null)
                        {
                            Helper.CallDelegateOnMainThread(changeViewEvent, new object[] { this, null });
                        }
                    }
                    else
                    {
                        int currentView = GARVATRODataModel.Instance.CurrentCamera;
                        currentView--;
                        // With both 2D and 3D maps disabled, the view is always forced to -2,
                        // whatever the current one was.
                        if ((Config.Instance.EnableBingMaps2D == false) && (Config.Instance.EnableBingMaps3D == false))
                            currentView = -2;
                        else
                        {
                            // Otherwise it uses the same backward step and wrap as the left key,
                            // before the extra filtering below.
                            if ((Config.Instance.EnableBingMaps2D == false) && (currentView == -1))
                                currentView = -2;
                            if (GARVATRODataModel.Instance.HasVideo)
                            {
                                if (currentView < -2)
                                    currentView = Config.Instance.CameraPositions.Count - 1;
                            }
                            else
                            {
                                if (currentView < -1)
                                    currentView = Config.Instance.CameraPositions.Count - 1;
                            }

                            // For an index above 0, the loop walks backwards and wraps from below
                            // 0 to the last position. It stops at the first camera position whose
                            // map kind is enabled: UseMap2D positions need the 2D map, the others
                            // need the 3D map.
                            if (currentView > 0)
                            {
                                int loopCheck = currentView;
                                bool vFound = false;
                                while (vFound == false)
                                {
                                    if ((currentView >= 0) && (currentView < Config.Instance.CameraPositions.Count))
                                    {
                                        CameraPosition camPos = Config.Instance.CameraPositions[currentView];
                                        if (((Config.Instance.EnableBingMaps3D == false) && (camPos.UseMap2D == false)) || ((Config.Instance.EnableBingMaps2D == false) && (camPos.UseMap2D == true)))
                                        {
                                            currentView--;
                                            if (currentView < 0)
                                                currentView = Config.Instance.CameraPositions.Count - 1;
                                        }
                                        else
                                            vFound = true;
                                    }
                                    // The walk stops once it comes back to the starting index, so
                                    // a full circle of disabled positions cannot loop forever. A
                                    // usable start position also ends here, on the first pass.
                                    if (loopCheck == currentView)
                                        break;
                                }
                                // If no usable position was found, it falls back to -1 when the 2D
                                // map is on, else -2.
                                if (vFound == false)
                                    currentView = Config.Instance.EnableBingMaps2D == true ? -1 : -2;
                            }
                        }
                        GARVATRODataModel.Instance.CurrentCamera = currentView;
                    }
                }
            }
            else
            {
                if (!press)
                {
                    ScaleDownKeyPress();
                }
            }
        }

        /// <summary>
        /// Handles the plus key on release, without a user lookup. In route courses it steps the
        /// camera forward like the right key. Elsewhere it scales the graph up.
        /// </summary>
        public void ButtonPlusPressed(bool press)
        {
            if ((_course.CourseType == CourseType.FreeRide) || (_course.CourseType == CourseType.HillClimbing) || (_course.CourseType == CourseType.WindCourse))
            {
                if (!press)
                {
                    if ((keyExec.HandlePlus != 0) && (keyExec.PressedTimePlus > 20000000))    // 2 sec.
                    {
                        if (changeViewEvent != null)
                        {
                            Helper.CallDelegateOnMainThread(changeViewEvent, new object[] { this, null });
                        }
                    }
                    else
                    {
                        int currentView = GARVATRODataModel.Instance.CurrentCamera;
                        currentView++;
                        if ((Config.Instance.EnableBingMaps2D == false) && (currentView == -1))
                            currentView = 0;
                        // Unlike the right key, there is no 3D-map check here, so every camera
                        // position is reachable. Wrapping goes to -2 with video, else -1 with the
                        // 2D map, else 0.
                        if (currentView >= Config.Instance.CameraPositions.Count)
                        {
                            currentView = 0;
                            if (GARVATRODataModel.Instance.HasVideo)
                                currentView = -2;
                            else if (Config.Instance.EnableBingMaps2D)
                                currentView = -1;
                        }
                        GARVATRODataModel.Instance.CurrentCamera = currentView;
                    }
                }
            }
            else
            {
                if (!press)
                {
                    ScaleUpKeyPress();
                }
            }
        }

        // stop training
        public void stopTraining(bool force, bool recoveryStarted=false) 
        {
            // Ends the training. With force set, it stops all devices and key handling
            // immediately. In every call it then checks whether all real users are finished.
            // Results are saved or deleted and the keep-awake state is reset when all are finished
            // or the stop is forced, unless recoveryStarted. The end-of-training state and voice
            // are set only when all are finished.
            if (force)
            {
                IsRunning = false;
                for (int i = 0; i < _users.Count; i++)
                {
                    _users[i].Device.stopTraining();
                }
                // A forced stop also disables key input, clears any queued voice replay and leaves
                // the model's in-training state.
                keyExec.setInactive();
                voiceReplayIdentifier = "";
                GARVATRODataModel.Instance.TrainingValues.InTraining = false;
            }
            // allEnd stays true unless some non-ghost user has a started device and has not
            // reached the end. Users who never started do not block it.
            bool allEnd = true;
            foreach(TrainingUser u in _users)
            {
                if (u.Device.isTrainingStarted() && !u.IsAtEnd && !u.IsGhost)
                {
                    allEnd = false;
                    break;
                }
            }
            foreach (TrainingUser u in _users)
            {
                // Ghost devices are stopped only once all real users are done. A forced stop
                // before that already stopped them in the loop above.
                if (u.IsGhost & allEnd)
                    u.Device.stopTraining();
            }    
            if (allEnd || force)
            {
                if (!recoveryStarted)
                {
                    // TrainingResult is cleared first and only set again for a qualifying
                    // single-user training below.
                    GARVATRODataModel.Instance.TrainingResult = null;
                    foreach (TrainingUser u in _users)
                    {
                        u.CourseInfoData.update();
                        // Trainings with 10 or fewer data records are deleted rather than kept.
                        // Longer ones trigger a statistics recalculation for each user that
                        // qualifies.
                        if (u.TrainingDataRecords.Count <= 10)
                        {
                            u.deleteTraining();
                        }
                        else
                        {
                            DB.Instance.calculateStatistics(true);
                            // Only a single-user training without PWC or IPN is offered as the
                            // last result.
                            if ((_users.Count == 1) && !u.TrainingRecord.WithPWC && !u.TrainingRecord.WithIPN) // save last
                                GARVATRODataModel.Instance.TrainingResult = u.TrainingRecord;
                        }
                    }
                    // Passing only ES_CONTINUOUS to the Windows function of this name clears
                    // earlier system- or display-required requests.
                    Controller.Platform.SetThreadExecutionState(0x80000000 /* ES_CONTINUOUS */);
                    UseHeadwind = false;
                }
            }
            if (allEnd)
            {
                // The training-end flags and the device text are updated only when every user is
                // done. A forced stop with users still riding does not set them.
                trainingEnd = true;
                GARVATRODataModel.Instance.TrainingEnd = true;
                updateDeviceText();

                // The end-of-training announcement is queued only for a natural end with speech
                // on. It is replayed under the identifier TrainingEnd after a wait of 10000 ms.
                if (Config.Instance.SpeechActive && !force)
                {
                    GARVATRODataModel.Instance.Voice.Reset();
                    voiceReplayIdentifier = "TrainingEnd";
                    voiceWaitMS = 10000;
                }
            }
        }

        // check course for available power
        public double checkTour(Course c, DeviceBase dev, User user, GearSet gs, int powerFactor)
        {
            // Returns the fraction of the course length (0.0 to 1.0) on which the power needed at
            // the device's 60 rpm speed exceeds the user's power limit or the device maximum. It
            // returns 0.0 for null input, non-ergometers, courses without points, non-route
            // courses, or any exception.
            double ret = 0.0;

            if ((c != null) && (dev != null) && dev.IsErgometer && (user != null))
            {
                if ((c.getNumberOfPoints(0) > 0) && ((c.CourseType == CourseType.FreeRide) || (c.CourseType == CourseType.HillClimbing) || (c.CourseType == CourseType.WindCourse)))
                {
                    double missedPower = 0.0;
                    // calculatePower reads useRealistic and PowerFactor, so both are overridden
                    // for this estimate and restored in the finally block, even on failure.
                    bool saveUseRealistic = this.useRealistic;
                    int savePowerFactor = PowerFactor;
                    PowerFactor = powerFactor;
                    this.useRealistic = true;
                    try
                    {
                        DeviceErgoMeter devErgo = (DeviceErgoMeter)dev;
                        // The course points are read under a reader lock that waits with no
                        // timeout and is released in the finally block.
                        c.PointsMutex.AcquireReaderLock(-1);
                        double speed = dev.getSpeedAt60RPM();
                        // Wheel ergometers use the speed at 80 rpm instead of 60. For example, 30
                        // at 60 rpm becomes 30 / 60 × 80 = 40.
                        if (devErgo.IsWheelErgometer)
                            speed = (speed / 60.0) * 80.0;
                        for (int i = 1; i < c.Points.Count; i++)
                        {
                            double dist = c.Points[i].DistanceFromStart - c.Points[i - 1].DistanceFromStart;
                            double h1 = c.Points[i - 1].Height;
                            double h2 = c.Points[i].Height;
                            double inc = 0.0;
                            // The slope is the height change over the segment length. A
                            // zero-length segment counts as flat, so there is no division by zero.
                            if (dist != 0.0)
                                inc = (h2 - h1) / dist;
                            double fw = 0.0;
                            double power = calculatePower(devErgo, speed, user.Weight, inc, ref fw, gs, false, 0.0, double.NaN);

                            if (dev.IsCrossErgometer)
                            {
                                // Cross ergometers use the cross limit settings and others the
                                // normal ones. A segment counts when its power is above the active
                                // user limit or above the device's MaxValue, and its full length
                                // is added.
                                if (((user.LimitPowerCrossOn == true) && (power > user.LimitPowerCross)) || (power > dev.MaxValue))
                                    missedPower += dist;
                            }
                            else
                            {
                                if (((user.LimitPowerOn == true) && (power > user.LimitPower)) || (power > dev.MaxValue))
                                    missedPower += dist;
                            }
                        }
                        // Example: 500 m of segments over the limit on a 2000 m course gives 0.25.
                        ret = missedPower / c.getLengthInMeter();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        c.PointsMutex.ReleaseReaderLock();
                        this.useRealistic = saveUseRealistic;
                        PowerFactor = savePowerFactor;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Removes all pacer (ghost) data: stored ghost trainings, ghost devices, ghost users and
        /// their screen positions. User 0 is never removed. The name column is then hidden.
        /// </summary>
        public void removePacer()
        {
            _ghostTrainings.Clear();
            DeviceFactory.Instance.clearGhost();
            // Iterating from the end keeps lower indices valid while RemoveAt shifts later
            // entries.
            for (int i = _users.Count - 1; i >= 1; i--)
            {
                if (_users[i].IsGhost)
                    _users.RemoveAt(i);
                // At every index from the last user down to 1, the UserPositions entry is removed
                // under the write lock whether or not that user was a ghost. The lock is taken and
                // released once per index.
                GARVATRODataModel.Instance.UserPositionsMutex.AcquireWriterLock(-1);
                if (i < GARVATRODataModel.Instance.UserPositions.Count)
                    GARVATRODataModel.Instance.UserPositions.RemoveAt(i);
                GARVATRODataModel.Instance.UserPositionsMutex.ReleaseWriterLock();
            }
            // Drops the ghost rows from the training values and hides the vkName column.
            GARVATRODataModel.Instance.TrainingValues.removeGhostUsers();
            GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkName, false);
        }
    }
}
