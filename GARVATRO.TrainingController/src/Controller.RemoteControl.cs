/*
 * Turns actions from remote controls and the key mapper into changes to the running session.
 * RemoteControl_UserAction handles camera and graph-scale actions once for the whole screen. Every
 * other action is handled per training user whose device matches the sending handle: it adjusts
 * gears, auto-gear power, treadmill speed or rower brake level, or edits the course program
 * through _course. The method reads and writes shared singletons (GARVATRODataModel.Instance,
 * Config.Instance, RemoteControl.Instance) and controller fields such as _users, _course, keyExec,
 * minPowerLimit and courseChanged. Status and current values are pushed back through RemoteControl
 * only while no training is running, and startStudioCountDown arms the studio countdown fields.
 */
using System;
using GARVATRO.Device;
using GARVATRO.Database;
using GARVATRO.DataModel;
using PELLERIX.BinaryPCL;
using static GARVATRO.Database.Common;
using WMGeo;
using static GARVATRO.Device.Common;

namespace GARVATRO.TrainingController
{
    public partial class Controller : PELLERIX.CommonPCL.PropertyNotifyBase, IDisposable
    {
        /// <summary>
        /// Handles one user action coming from the device with the given handle. Nothing is
        /// returned; the effect is written into the data model, the users' devices or _course, or
        /// sent out through RemoteControl.Instance, so callers see it only through that shared
        /// state.
        /// </summary>
        private void RemoteControl_UserAction(int deviceHandle, GARVATRO.DataModel.UserActions action)
        {

            // Camera and graph-scale actions act on the shared display and ignore deviceHandle;
            // every other action falls to the default branch, which works user by user.
            switch (action)
            {
                case GARVATRO.DataModel.UserActions.uaIncCamera:

                    // Camera indexes use -2 for the video view (see the note below) and -1 for the
                    // view offered only when EnableBingMaps2D is set; 0 and above index
                    // Config.Instance.CameraPositions, which are reachable only while
                    // EnableBingMaps3D is set.
                    int newCameraIndex = GARVATRODataModel.Instance.CurrentCamera;

                    newCameraIndex++;

                    // Stepping up from video (-2) lands on -1; when EnableBingMaps2D is off that
                    // slot is skipped and the index moves on to 0.
                    if (newCameraIndex == -1 && Config.Instance.EnableBingMaps2D == false) newCameraIndex = 0;

                    // Wrap check: the index has passed the last camera position, or it points at
                    // any position while the 3D map is off. Example with three positions and
                    // everything enabled: 2 steps to 3, which is not below Count, so the index
                    // wraps.
                    if (newCameraIndex >= Config.Instance.CameraPositions.Count ||
                        (newCameraIndex >= 0 && Config.Instance.EnableBingMaps3D == false))
                    {
                        // The wrap target is the lowest available view: video if present, else the
                        // -1 view if the 2D map is on, else camera position 0. With the 3D map off
                        // and both video and the 2D map present, repeated presses alternate
                        // between -2 and -1.
                        newCameraIndex = 0;
                        if (GARVATRODataModel.Instance.HasVideo)
                        {
                            newCameraIndex = -2;
                        }
                        else if (Config.Instance.EnableBingMaps2D)
                        {
                            newCameraIndex = -1;
                        }
                    }

                    // The new index is stored only once, after all adjustments, so no intermediate
                    // value such as a skipped -1 is ever written to CurrentCamera.
                    GARVATRODataModel.Instance.CurrentCamera = newCameraIndex;

                    // Outside a training the remote side is told the new state at once; during
                    // training no status is sent from this method.
                    if (!GARVATRODataModel.Instance.TrainingValues.InTraining)
                    {
                        RemoteControl.Instance.SendStatus();
                    }

                    break;
                case GARVATRO.DataModel.UserActions.uaDecCamera:
                    int newCameraIndexP = GARVATRODataModel.Instance.CurrentCamera;

                    // Stepping down mirrors the increment: when the 2D map is off, the -1 slot is
                    // skipped and the index goes straight to -2.
                    newCameraIndexP--;

                    if (Config.Instance.EnableBingMaps2D == false && newCameraIndexP == -1)
                    {
                        newCameraIndexP = -2;
                    }

                    // Below the lowest available view the index wraps to the last camera position.
                    // Example with video and three positions: -2 steps to -3, which is below -2,
                    // so it becomes 2.
                    if (GARVATRODataModel.Instance.HasVideo)
                    {
                        if (newCameraIndexP < -2) // video is -2
                        {
                            newCameraIndexP = Config.Instance.CameraPositions.Count - 1;
                        }
                    }
                    else
                    {
                        // Without video the lowest view is -1, so -2 already wraps; this also
                        // covers the case where the 2D map is off and the step above produced -2.
                        if (newCameraIndexP < -1)
                        {
                            newCameraIndexP = Config.Instance.CameraPositions.Count - 1;
                        }
                    }
                    // With the 3D map disabled the 3D positions are never selected; the wrap goes
                    // to the highest available view instead (2D map, then video, then camera 0).
                    if (newCameraIndexP >= 0 && Config.Instance.EnableBingMaps3D == false)
                    {
                        // Example with the 3D map off, the 2D map off and video present: from -2
                        // the step gives -3, which wraps to Count-1 and is then pulled back to -2,
                        // so the view stays on video.
                        newCameraIndexP = Config.Instance.EnableBingMaps2D ? -1 : (GARVATRODataModel.Instance.HasVideo ? -2 : 0);
                    }
                    GARVATRODataModel.Instance.CurrentCamera = newCameraIndexP;

                    if (!GARVATRODataModel.Instance.TrainingValues.InTraining)
                    {
                        RemoteControl.Instance.SendStatus();
                    }

                    break;

                case GARVATRO.DataModel.UserActions.uaIncGraphScale:
                    // Graph-scale actions are forwarded to the key-press handlers
                    // ScaleDownKeyPress and ScaleUpKeyPress. Like camera changes, they are
                    // reported to the remote side only outside a training.
                    ScaleDownKeyPress();
                    if (!GARVATRODataModel.Instance.TrainingValues.InTraining)
                    {
                        RemoteControl.Instance.SendStatus();
                    }
                    break;
                case GARVATRO.DataModel.UserActions.uaDecGraphScale:
                    ScaleUpKeyPress();
                    if (!GARVATRODataModel.Instance.TrainingValues.InTraining)
                    {
                        RemoteControl.Instance.SendStatus();
                    }
                    break;
                default:
                    // Walks every training user by index. The index i is also the slot used when
                    // auto-gear power is written into TrainingValues, so a user's position in
                    // _users decides which slot is written.
                    for (int i = 0; i < _users.Count; i++)
                    {
                        // The user's Device decides both whether the action applies (by handle)
                        // and which device-specific case below can act.
                        TrainingUser u = _users[i];

                        // nur die nehmen, die vom anforderer kommen
                        // device handle = 0 : virtuelle steuerung (key mapper)
                        bool fromRequester = u.Device.Handle == deviceHandle;

                        // wenn es demo device ist dann nehemn wir das immer als 0
                        bool demoDevice = u.Device.isDemoDevice() && deviceHandle == 0;

                        // bei 0 ausserhalb des studio modus nehmen wir das geraet einfach
                        bool singleDevice = GARVATRODataModel.Instance.StudioModus == false && u.Device.isDemoDevice() == false && deviceHandle == 0;

                        // A user is handled if its own device sent the action, or if the action
                        // came from handle 0 and the device is a demo device, or if it came from
                        // handle 0 outside studio mode. Example: with studio mode off and two real
                        // devices, a handle-0 action reaches both users; in studio mode it reaches
                        // only demo devices and any device whose own handle is 0.
                        if (!fromRequester && !demoDevice && !singleDevice) continue;

                        // Inside this switch, continue skips the rest of the current user and
                        // moves to the next one, while break only leaves the switch. Both keep the
                        // loop over _users running.
                        switch (action)
                        {
                            case GARVATRO.DataModel.UserActions.uaIncGear:
                                // Manual gear changes apply only to ergometers and only in
                                // Training, Race or Test courses; any other user falls through to
                                // break and is left unchanged.
                                if (u.Device.IsErgometer && (_course.CourseType == CourseType.Training || _course.CourseType == CourseType.Race ||_course.CourseType == CourseType.Test))
                                {
                                    // Cross ergometers have their own auto-gear flag and power
                                    // fields (UseAutoGearCross, MaxAutoGearPowerCross); the other
                                    // ergometers use UseAutoGear and MaxPowerAutoGear. Each case
                                    // below picks the pair that matches the device.
                                    if (u.Device.IsCrossErgometer)
                                    {
                                        // While auto gear is on for this device kind, manual gear
                                        // keys are ignored for this user.
                                        if (u.UserData.UseAutoGearCross) continue;

                                        // The cast relies on IsErgometer; a device that reports
                                        // IsErgometer but is not a DeviceErgoMeter would throw
                                        // InvalidCastException here.
                                        DeviceErgoMeter eCross = (DeviceErgoMeter)u.Device;
                                        // Raises the gear by one from the device's current value;
                                        // no range check is done in this method before setGear.
                                        eCross.setGear(eCross.getGear() + 1);

                                        // During training nothing is sent back; continue jumps
                                        // straight to the next user.
                                        if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                        //web
                                        RemoteControl.Instance.SetCurrentGear(eCross.Handle, eCross.getGear());
                                    }
                                    else
                                    {
                                        if (u.UserData.UseAutoGear) continue;

                                        DeviceErgoMeter e = (DeviceErgoMeter)u.Device;
                                        // Same one-step change for a standard ergometer. The gear
                                        // is read back from the device afterwards, so the update
                                        // reports whatever setGear kept.
                                        e.setGear(e.getGear() + 1);

                                        if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                        //web
                                        RemoteControl.Instance.SetCurrentGear(e.Handle, e.getGear());
                                    }
                                }

                                break;
                            case GARVATRO.DataModel.UserActions.uaDecGear:
                                if (u.Device.IsErgometer && (_course.CourseType == CourseType.Training || _course.CourseType == CourseType.Race ||_course.CourseType == CourseType.Test))
                                {
                                    if (u.Device.IsCrossErgometer)
                                    {
                                        if (u.UserData.UseAutoGearCross) continue;

                                        DeviceErgoMeter eCross = (DeviceErgoMeter)u.Device;
                                        // Mirror of the increment: lowers the gear by one, again
                                        // with no range check here.
                                        eCross.setGear(eCross.getGear() - 1);

                                        if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                        //web
                                        RemoteControl.Instance.SetCurrentGear(eCross.Handle, eCross.getGear());
                                    }
                                    else
                                    {
                                        if (u.UserData.UseAutoGear) continue;

                                        DeviceErgoMeter e = (DeviceErgoMeter)u.Device;
                                        // Same one-step decrease for a standard ergometer,
                                        // reported only outside a training.
                                        e.setGear(e.getGear() - 1);

                                        if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                        //web
                                        RemoteControl.Instance.SetCurrentGear(e.Handle, e.getGear());
                                    }
                                }
                                break;
                            case GARVATRO.DataModel.UserActions.uaIncFrontGear:
                                if (u.Device.IsErgometer && (_course.CourseType == CourseType.Training || _course.CourseType == CourseType.Race ||_course.CourseType == CourseType.Test))
                                {
                                    if (u.Device.IsCrossErgometer)
                                    {
                                        if (u.UserData.UseAutoGearCross) continue;

                                        DeviceErgoMeter e = (DeviceErgoMeter)u.Device;
                                        // Only devices with gear panels take separate front and
                                        // back gears; without them this key changes nothing for
                                        // the user and sends nothing.
                                        if (e.HasGearPanels)
                                        {
                                            // Steps the back gear by one. The status sent
                                            // afterwards still reports the combined value from
                                            // getGear, not the back gear alone.
                                            e.setBackGear(e.getBackGear() + 1);

                                            if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                            //web
                                            RemoteControl.Instance.SetCurrentGear(e.Handle, e.getGear());
                                        }
                                    }
                                    else
                                    {
                                        if (u.UserData.UseAutoGear) continue;

                                        DeviceErgoMeter e = (DeviceErgoMeter)u.Device;

                                        if (e.HasGearPanels)
                                        {
                                            // Same back-gear step for a standard ergometer,
                                            // guarded by the same gear-panel test.
                                            e.setBackGear(e.getBackGear() + 1);

                                            if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                            //web
                                            RemoteControl.Instance.SetCurrentGear(e.Handle, e.getGear());
                                        }
                                    }
                                }
                                break;
                            case GARVATRO.DataModel.UserActions.uaDecFrontGear:
                                if (u.Device.IsErgometer && (_course.CourseType == CourseType.Training || _course.CourseType == CourseType.Race ||_course.CourseType == CourseType.Test))
                                {
                                    if (u.Device.IsCrossErgometer)
                                    {
                                        if (u.UserData.UseAutoGearCross) continue;
                                        DeviceErgoMeter e = (DeviceErgoMeter)u.Device;
                                        if (e.HasGearPanels)
                                        {
                                            // Lowers the back gear by one, again only on devices
                                            // with gear panels and only while auto gear is off.
                                            e.setBackGear(e.getBackGear() - 1);

                                            if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                            //web
                                            RemoteControl.Instance.SetCurrentGear(e.Handle, e.getGear());
                                        }
                                    }
                                    else
                                    {
                                        if (u.UserData.UseAutoGear) continue;

                                        DeviceErgoMeter e = (DeviceErgoMeter)u.Device;
                                        if (e.HasGearPanels)
                                        {
                                            // Same back-gear decrease for a standard ergometer.
                                            e.setBackGear(e.getBackGear() - 1);

                                            if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                            //web
                                            RemoteControl.Instance.SetCurrentGear(e.Handle, e.getGear());
                                        }
                                    }
                                }
                                break;


                            case GARVATRO.DataModel.UserActions.uaIncBackGear:
                                if (u.Device.IsErgometer && (_course.CourseType == CourseType.Training || _course.CourseType == CourseType.Race ||_course.CourseType == CourseType.Test))
                                {
                                    if (u.Device.IsCrossErgometer)
                                    {
                                        if (u.UserData.UseAutoGearCross) continue;

                                        DeviceErgoMeter e = (DeviceErgoMeter)u.Device;
                                        if (e.HasGearPanels)
                                        {
                                            // Sets the front gear to the fixed value 2 instead of
                                            // stepping it, so pressing again passes the same
                                            // value.
                                            e.setFrontGear(2);

                                            if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                            //web
                                            RemoteControl.Instance.SetCurrentGear(e.Handle, e.getGear());
                                        }
                                    }
                                    else
                                    {
                                        if (u.UserData.UseAutoGear) continue;

                                        DeviceErgoMeter e = (DeviceErgoMeter)u.Device;
                                        if (e.HasGearPanels)
                                        {
                                            // Same fixed front-gear value 2 for a standard
                                            // ergometer with gear panels.
                                            e.setFrontGear(2);

                                            if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                            //web
                                            RemoteControl.Instance.SetCurrentGear(e.Handle, e.getGear());
                                        }
                                    }
                                }
                                break;
                            case GARVATRO.DataModel.UserActions.uaDecBackGear:
                                if (u.Device.IsErgometer && (_course.CourseType == CourseType.Training || _course.CourseType == CourseType.Race ||_course.CourseType == CourseType.Test))
                                {
                                    if (u.Device.IsCrossErgometer)
                                    {
                                        if (u.UserData.UseAutoGearCross) continue;

                                        DeviceErgoMeter e = (DeviceErgoMeter)u.Device;
                                        if (e.HasGearPanels)
                                        {
                                            // Sets the front gear to the fixed value 1. Together
                                            // with the value 2 above, these two keys switch
                                            // between two front-gear values rather than counting.
                                            e.setFrontGear(1);

                                            if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                            //web
                                            RemoteControl.Instance.SetCurrentGear(e.Handle, e.getGear());
                                        }
                                    }
                                    else
                                    {
                                        if (u.UserData.UseAutoGear) continue;

                                        DeviceErgoMeter e = (DeviceErgoMeter)u.Device;
                                        if (e.HasGearPanels)
                                        {
                                            e.setFrontGear(1);

                                            if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                            //web
                                            RemoteControl.Instance.SetCurrentGear(e.Handle, e.getGear());
                                        }
                                    }
                                }
                                break;
                            // Auto-gear power keys act only while auto gear is on for this device
                            // kind, which is the reverse of the manual gear cases; both need an
                            // ergometer in a Training, Race or Test course.
                            case GARVATRO.DataModel.UserActions.uaIncAutoGear:
                                if (u.Device.IsErgometer && (_course.CourseType == CourseType.Training || _course.CourseType == CourseType.Race ||_course.CourseType == CourseType.Test))
                                {
                                    if (u.Device.IsCrossErgometer)
                                    {
                                        if (u.UserData.UseAutoGearCross == false) continue;

                                        int newMaxPower = u.UserData.MaxAutoGearPowerCross;

                                        // The new target power is the stored auto-gear power plus
                                        // the user's IncreasePower step. It is then capped first
                                        // by the device maximum and then by the user's own limit
                                        // when that limit is above 0. Example: 180 + 10 = 190,
                                        // device maximum 400, LimitPowerCross 185, so 185 is kept.
                                        newMaxPower += u.IncreasePower;

                                        if (newMaxPower > u.Device.MaxValue)
                                        {
                                            // The (int) cast truncates a fractional device
                                            // maximum, so the cap never exceeds MaxValue.
                                            newMaxPower = (int)u.Device.MaxValue;
                                        }

                                        if (u.UserData.LimitPowerCross > 0 && newMaxPower > u.UserData.LimitPowerCross)
                                        {
                                            newMaxPower = u.UserData.LimitPowerCross;
                                        }

                                        // The value is stored twice, in the user's data and in the
                                        // TrainingValues slot at index i under vkAutoGearPower, so
                                        // both hold the same number.
                                        u.UserData.MaxAutoGearPowerCross = newMaxPower;
                                        GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkAutoGearPower, i, newMaxPower, false);

                                        if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                        //web
                                        RemoteControl.Instance.SetCurrentAutoGear(u.Device.Handle, newMaxPower);
                                    }
                                    else
                                    {
                                        if (u.UserData.UseAutoGear == false) continue;

                                        int newMaxPower = u.UserData.MaxPowerAutoGear;

                                        // Same steps using MaxPowerAutoGear and LimitPower. A
                                        // LimitPower of 0 means there is no user cap, so only the
                                        // device maximum applies.
                                        newMaxPower += u.IncreasePower;

                                        if (newMaxPower > u.Device.MaxValue)
                                        {
                                            newMaxPower = (int)u.Device.MaxValue;
                                        }

                                        if (u.UserData.LimitPower > 0 && newMaxPower > u.UserData.LimitPower)
                                        {
                                            newMaxPower = u.UserData.LimitPower;
                                        }

                                        u.UserData.MaxPowerAutoGear = newMaxPower;
                                        // Written to the same vkAutoGearPower slot as for cross
                                        // ergometers; the slot is chosen by the user's index, not
                                        // by the device kind.
                                        GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkAutoGearPower, i, newMaxPower, false);

                                        if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                        //web
                                        RemoteControl.Instance.SetCurrentAutoGear(u.Device.Handle, newMaxPower);
                                    }
                                }
                                break;
                            case GARVATRO.DataModel.UserActions.uaDecAutoGear:
                                if (u.Device.IsErgometer && (_course.CourseType == CourseType.Training || _course.CourseType == CourseType.Race ||_course.CourseType == CourseType.Test))
                                {
                                    if (u.Device.IsCrossErgometer)
                                    {
                                        if (u.UserData.UseAutoGearCross == false) continue;

                                        int newMaxPower = u.UserData.MaxAutoGearPowerCross;

                                        // Lowering subtracts the same IncreasePower step. The
                                        // result is floored at the device minimum and then at
                                        // minPowerLimit when that is above 0. Example: 55 - 10 =
                                        // 45, device minimum 25, minPowerLimit 50, so 50 is kept.
                                        newMaxPower -= u.IncreasePower;

                                        if (newMaxPower < u.Device.MinValue)
                                        {
                                            newMaxPower = (int)u.Device.MinValue;
                                        }

                                        // Unlike the upper cap, the lower floor is not per user:
                                        // minPowerLimit is a single controller field applied to
                                        // cross and standard ergometers alike.
                                        if (minPowerLimit > 0 && newMaxPower < minPowerLimit)
                                        {
                                            newMaxPower = minPowerLimit;
                                        }

                                        u.UserData.MaxAutoGearPowerCross = newMaxPower;
                                        GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkAutoGearPower, i, newMaxPower, false);

                                        if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                        //web
                                        RemoteControl.Instance.SetCurrentAutoGear(u.Device.Handle, newMaxPower);
                                    }
                                    else
                                    {
                                        if (u.UserData.UseAutoGear == false) continue;

                                        int newMaxPower = u.UserData.MaxPowerAutoGear;

                                        // Same decrease and floors for standard ergometers,
                                        // writing MaxPowerAutoGear.
                                        newMaxPower -= u.IncreasePower;

                                        if (newMaxPower < u.Device.MinValue)
                                        {
                                            newMaxPower = (int)u.Device.MinValue;
                                        }

                                        if (minPowerLimit > 0 && newMaxPower < minPowerLimit)
                                        {
                                            newMaxPower = minPowerLimit;
                                        }

                                        u.UserData.MaxPowerAutoGear = newMaxPower;
                                        GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkAutoGearPower, i, newMaxPower, false);

                                        if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                        //web
                                        RemoteControl.Instance.SetCurrentAutoGear(u.Device.Handle, newMaxPower);
                                    }
                                }
                                break;
                            case GARVATRO.DataModel.UserActions.uaIncSpeed:
                                // Treadmill speed keys work only in Training, Race or Test
                                // courses, like the gear keys.
                                if (
                                    u.Device.IsTreadmill && (_course.CourseType == CourseType.Training || _course.CourseType == CourseType.Race ||_course.CourseType == CourseType.Test))
                                {
                                    // The cast relies on IsTreadmill matching a DeviceLaufband
                                    // instance.
                                    DeviceLaufband d = (DeviceLaufband)u.Device;

                                    // The new target is LastTargetSpeed plus the user's
                                    // IncreaseSpeed step, not the measured speed. The status sent
                                    // afterwards reports getSpeed, and no bound is applied in this
                                    // method.
                                    d.setSpeed(d.LastTargetSpeed + u.IncreaseSpeed);

                                    if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                    //web
                                    RemoteControl.Instance.SetCurrentSpeed(u.Device.Handle, d.getSpeed());
                                }

                                break;
                            case GARVATRO.DataModel.UserActions.uaDecSpeed:
                                if (
                                    u.Device.IsTreadmill && (_course.CourseType == CourseType.Training || _course.CourseType == CourseType.Race ||_course.CourseType == CourseType.Test))
                                {
                                    DeviceLaufband d = (DeviceLaufband)u.Device;

                                    // Lowers the target by the same IncreaseSpeed step; no lower
                                    // bound is applied in this method.
                                    d.setSpeed(d.LastTargetSpeed - u.IncreaseSpeed);

                                    if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                    //web
                                    RemoteControl.Instance.SetCurrentSpeed(u.Device.Handle, d.getSpeed());
                                }
                                break;
                            case GARVATRO.DataModel.UserActions.uaIncBrakeLevel:
                                // Rower brake-level keys act only on odd values of
                                // keyExec.UpCounter; on even values the level is left as it is and
                                // nothing is sent.
                                if (
                                    u.Device.IsRower && (_course.CourseType == CourseType.Training || _course.CourseType == CourseType.Race ||_course.CourseType == CourseType.Test) &&
                                    keyExec.UpCounter % 2 == 1)
                                {
                                    DeviceRower d = (DeviceRower)u.Device;

                                    // The brake level is stepped by one unit through setPower and
                                    // getPower, and it is reported cast to int.
                                    d.setPower(d.getPower() + 1);

                                    if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                    //web
                                    RemoteControl.Instance.SetCurrentBrakeLevel(u.Device.Handle, (int)d.getPower());
                                }
                                break;
                            case GARVATRO.DataModel.UserActions.uaDecBrakeLevel:
                                // The decrement uses keyExec.DownCounter for the same odd-value
                                // gate.
                                if (
                                    u.Device.IsRower && (_course.CourseType == CourseType.Training || _course.CourseType == CourseType.Race ||_course.CourseType == CourseType.Test) &&
                                    keyExec.DownCounter % 2 == 1)
                                {
                                    DeviceRower d = (DeviceRower)u.Device;

                                    d.setPower(d.getPower() - 1);

                                    if (GARVATRODataModel.Instance.TrainingValues.InTraining) continue;

                                    //web
                                    RemoteControl.Instance.SetCurrentBrakeLevel(u.Device.Handle, (int)d.getPower());
                                }
                                break;

                            // Program keys edit the course itself instead of setting the device
                            // directly. Each device kind edits a different quantity: pulse, power,
                            // brake level or speed.
                            case GARVATRO.DataModel.UserActions.uaIncProgram1:

                                #region nächste steigung bzw nextpower

                                if (u.Device.IsErgometer)
                                {
                                    // This test passes for every course type other than Training
                                    // and Race, Test included. It is the opposite of the direct
                                    // device keys above: in Training and Race only direct keys
                                    // act, and in Test both do.
                                    if ((_course.CourseType != CourseType.Training && _course.CourseType != CourseType.Race) || _course.CourseType == CourseType.Test)
                                    {
                                        // baseIsPulse is a controller field, not a property of the
                                        // user, so it switches every device kind to pulse edits at
                                        // once.
                                        if (baseIsPulse)
                                        {
                                            // incPulse gets the device time truncated to int, the
                                            // user's maximum pulse (the custom value when
                                            // HasCustomMaxPulse is set) and a step of 5. The
                                            // course counts as changed only when it returns true.
                                            if (_course.incPulse(
                                                   (int)u.Device.getTime(),
                                                   (u.UserData.HasCustomMaxPulse) ? u.UserData.CustomMaxPulse : u.UserData.MaxPulse,
                                                   5))
                                            {

                                                // Both the controller's courseChanged field and the
                                                // data model's TrainingCourseChanged flag are set,
                                                // so readers of either see the edit.
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                        }
                                        else
                                        {
                                            if (_course.CourseType != CourseType.BrakeLevel)
                                            {
                                                // The course position comes from the first user's
                                                // device, not from u: the time for time-based
                                                // courses, otherwise HeightDistance times 1000,
                                                // truncated. Example: a HeightDistance of 2.3456
                                                // gives 2345. _users[0] always exists here because
                                                // the loop has reached at least index 0.
                                                if (_course.incPower(
                                                        (int)(_course.IsTimeBased ? _users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000),
                                                            (int)u.Device.MaxValue,
                                                            (int)u.IncreasePower))
                                                {
                                                    courseChanged = true;
                                                    GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                                }
                                            }
                                            else
                                            {
                                                // On BrakeLevel courses the ergometer edits the
                                                // brake level only when baseIsBrakeLevel is set and
                                                // UpCounter is odd. The && chain evaluates left to
                                                // right, so incBrakeLevel is not called at all
                                                // otherwise.
                                                if (baseIsBrakeLevel && (keyExec.UpCounter % 2 == 1) &&
                                                    _course.incBrakeLevel(
                                                            (int)u.Device.getTime(),
                                                            (int)u.Device.MaxValue
                                                            ))
                                                {
                                                    courseChanged = true;
                                                    GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (u.Device.IsRower)
                                {
                                    if ((_course.CourseType != CourseType.Training && _course.CourseType != CourseType.Race) || _course.CourseType == CourseType.Test)
                                    {
                                        // Rowers edit pulse the same way as ergometers. Otherwise
                                        // they edit the course brake level, but only when the
                                        // course type is not BrakeLevel, which is the reverse of
                                        // the ergometer test.
                                        if (baseIsPulse)
                                        {
                                            // nächssten pulswert setzen wenn eine pulsunabhängige leistungssteuerung vorhanden ist
                                            if (_course.incPulse(
                                                    (int)u.Device.getTime(),
                                                        (u.UserData.HasCustomMaxPulse) ? u.UserData.CustomMaxPulse : u.UserData.MaxPulse,
                                                        5))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                        }
                                        else
                                        {
                                            // nicht im programmmodus und nur bei der ersten taste (gerüatespeziefisch)
                                            if (_course.CourseType != CourseType.BrakeLevel &&
                                                    (keyExec.UpCounter % 2 == 1) &&
                                                    _course.incBrakeLevel(
                                                    (int)u.Device.getTime(),
                                                    (int)u.Device.MaxValue
                                                    ))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                        }
                                    }
                                }
                                else if (u.Device.IsTreadmill)
                                {
                                    if ((_course.CourseType != CourseType.Training && _course.CourseType != CourseType.Race) || _course.CourseType == CourseType.Test)
                                    {
                                        if (baseIsPulse)
                                        {
                                            if (_course.incPulse(
                                                   (int)u.Device.getTime(),
                                                   (u.UserData.HasCustomMaxPulse) ? u.UserData.CustomMaxPulse : u.UserData.MaxPulse,
                                                   5))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                        }
                                        else
                                        {
                                            // Treadmills change the course speed instead of power,
                                            // passing the device maximum and IncreaseSpeed without
                                            // int casts. On BrakeLevel courses the treadmill
                                            // branch makes no edit.
                                            if (_course.CourseType != CourseType.BrakeLevel)
                                            {
                                                if (_course.incSpeed(
                                                        (int)(_course.IsTimeBased ? _users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000),
                                                            u.Device.MaxValue,
                                                            u.IncreaseSpeed))
                                                {
                                                    courseChanged = true;
                                                    GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                                }
                                            }
                                        }
                                    }
                                }

                                #endregion

                                break;

                            case GARVATRO.DataModel.UserActions.uaDecProgram1:

                                #region vorherige steigung bzw power

                                // Program decrement mirrors the increment, but several of its
                                // branches return instead of break.
                                if (u.Device.IsErgometer)
                                {
                                    if ((_course.CourseType != CourseType.Training && _course.CourseType != CourseType.Race) || _course.CourseType == CourseType.Test)
                                    {
                                        if (baseIsPulse)
                                        {
                                            // nächssten pulswert setzen wenn eine pulsunabhängige leistungssteuerung vorhanden ist
                                            if (_course.decPulse(
                                                (int)u.Device.getTime(),
                                                5))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                            // return leaves RemoteControl_UserAction entirely,
                                            // whether or not the course changed, so users after
                                            // this one in _users are not visited for this action.
                                            return;
                                        }
                                        else
                                        {
                                            if (_course.CourseType != CourseType.BrakeLevel)
                                            {
                                                // decPower is bounded by the device MinValue and
                                                // steps by IncreasePower, at the same first-user
                                                // position as incPower.
                                                if (_course.decPower(
                                                        (int)(_course.IsTimeBased ? _users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000),
                                                            (int)u.Device.MinValue,
                                                            (int)u.IncreasePower))
                                                {
                                                    courseChanged = true;
                                                    GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                                }
                                                // This branch also returns, so on non-BrakeLevel
                                                // courses only the first handled ergometer user
                                                // reaches decPower.
                                                return;
                                            }
                                            else
                                            {
                                                // The brake-level branch does not return, so the
                                                // loop goes on to further users.
                                                if (baseIsBrakeLevel && (keyExec.DownCounter % 2 == 1) &&
                                                    _course.decBrakeLevel(
                                                            (int)u.Device.getTime()
                                                            ))
                                                {
                                                    courseChanged = true;
                                                    GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (u.Device.IsRower)
                                {
                                    if ((_course.CourseType != CourseType.Training && _course.CourseType != CourseType.Race) || _course.CourseType == CourseType.Test)
                                    {
                                        if (baseIsPulse)
                                        {
                                            // nächssten pulswert setzen wenn eine pulsunabhängige leistungssteuerung vorhanden ist
                                            if (_course.decPulse(
                                                (int)u.Device.getTime(),
                                                5))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                            // Rower pulse edits also return, ending the loop after
                                            // a single edit attempt.
                                            return;
                                        }
                                        else
                                        {
                                            if (_course.CourseType != CourseType.BrakeLevel &&
                                                    keyExec.DownCounter % 2 == 1 &&
                                                    _course.decBrakeLevel(
                                                    (int)u.Device.getTime()))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                        }
                                    }
                                }
                                else if (u.Device.IsTreadmill)
                                {
                                    if ((_course.CourseType != CourseType.Training && _course.CourseType != CourseType.Race) || _course.CourseType == CourseType.Test)
                                    {
                                        // The treadmill pulse branch does not return, unlike the
                                        // ergometer and rower ones, so later users are still
                                        // visited.
                                        if (baseIsPulse)
                                        {
                                            // nächssten pulswert setzen wenn eine pulsunabhängige leistungssteuerung vorhanden ist
                                            if (_course.decPulse(
                                                (int)u.Device.getTime(),
                                                5))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                        }
                                        else
                                        {
                                            if (_course.CourseType != CourseType.BrakeLevel)
                                            {
                                                // decSpeed is bounded by the device MinValue and
                                                // uses IncreaseSpeed as the step.
                                                if (_course.decSpeed(
                                                        (int)(_course.IsTimeBased ? _users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000),
                                                            u.Device.MinValue,
                                                            u.IncreaseSpeed))
                                                {

                                                    courseChanged = true;
                                                    GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                                }
                                            }

                                        }

                                    }
                                }

                                #endregion

                                break;

                            // Program 2 edits the course pitch, and only on gradient-type courses
                            // that match the device: Profile, Gradient or Compact for treadmills,
                            // and the Rower variants for rowers. Other device types and course
                            // types are left alone.
                            case GARVATRO.DataModel.UserActions.uaIncProgram2:
                                if ((_course.CourseType != CourseType.Training && _course.CourseType != CourseType.Race) || _course.CourseType == CourseType.Test)
                                {
                                    // The device kind is checked here with getType against
                                    // DeviceType values, rather than with IsTreadmill or IsRower
                                    // as in the cases above.
                                    if (u.Device.getType() == DeviceType.dtLaufband)
                                    {
                                        if (_course.CourseType == CourseType.Profile || _course.CourseType == CourseType.Gradient || _course.CourseType == CourseType.Compact)
                                        {
                                            // Pitch moves by 1 within the first user's
                                            // MaxInclination, at the same first-user position as
                                            // the program 1 edits.
                                            if (_course.incPitch(
                                                (int)(_course.IsTimeBased ? _users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000),
                                                    _users[0].Device.MaxInclination,
                                                    1))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                        }
                                    }
                                    else if (u.Device.getType() == DeviceType.dtRuderGeraet)
                                    {
                                        if (_course.CourseType == CourseType.RowerProfile || _course.CourseType == CourseType.RowerGradient || _course.CourseType == CourseType.RowerCompact)
                                        {
                                            if (_course.incPitch(
                                                (int)(_course.IsTimeBased ? _users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000),
                                                    _users[0].Device.MaxInclination,
                                                    1))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                        }
                                    }
                                }
                                break;
                            case GARVATRO.DataModel.UserActions.uaDecProgram2:

                                // The decrement mirrors the increment with MinInclination as the
                                // lower bound; no branch here returns early.
                                if ((_course.CourseType != CourseType.Training && _course.CourseType != CourseType.Race) || _course.CourseType == CourseType.Test)
                                {
                                    if (u.Device.getType() == DeviceType.dtLaufband)
                                    {
                                        if (_course.CourseType == CourseType.Profile || _course.CourseType == CourseType.Gradient || _course.CourseType == CourseType.Compact)
                                        {
                                            // nur bei gefällekurs
                                            if (_course.decPitch(
                                                (int)(_course.IsTimeBased ? _users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000),
                                                    _users[0].Device.MinInclination,
                                                    1))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                        }
                                    }
                                    else if (u.Device.getType() == DeviceType.dtRuderGeraet)
                                    {
                                        if (_course.CourseType == CourseType.RowerProfile || _course.CourseType == CourseType.RowerGradient || _course.CourseType == CourseType.RowerCompact)
                                        {
                                            // nur bei gefällekurs
                                            if (_course.decPitch(
                                                (int)(_course.IsTimeBased ? _users[0].Device.getTime() : _users[0].Device.HeightDistance * 1000),
                                                    _users[0].Device.MinInclination,
                                                    1))
                                            {
                                                courseChanged = true;
                                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                            }
                                        }
                                    }
                                }
                                break;


                        }
                    }
                    // Ends the default branch once all users have been visited, unless a return
                    // above ended the method earlier.
                    break;
            }
        }

        /// <summary>
        /// Arms the studio countdown. The flag marks it as running, the start is taken as UTC ticks
        /// (100-nanosecond units, unaffected by time-zone changes) and the value starts at 5. The
        /// fields are only set here; this method does not count down.
        /// </summary>
        public void startStudioCountDown()
        {
            studioCountDownStarted = true;
            studioCountDownStart = DateTime.UtcNow.Ticks;
            studioCountDownValue = 5;
        }
    }
}
