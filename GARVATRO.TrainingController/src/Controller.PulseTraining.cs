using System;
using PELLERIX.CommonPCL;
using GARVATRO.OnlineClient;
using GARVATRO.Device;
using GARVATRO.CourseManager;
using GARVATRO.DataModel;
using static GARVATRO.Database.Common;
using GARVATRO.Database;

namespace GARVATRO.TrainingController
{
    public partial class Controller : PropertyNotifyBase, IDisposable
    {
        /// <summary>
        /// tu supplies the device, the user's limits, the target-pulse controller and the records;
        /// userIndex picks this user's slot in TrainingValues and UserPositions; tdata receives
        /// this step's readings and, on the ergometer and rower paths, the load that was set.
        /// </summary>
        private void calculatePulseTraining(
                TrainingUser tu, 
                int userIndex,
                TrainingData tdata)
        {
            // IsErgometer is tested first, so a device that also reports IsTreadmill or IsRower is
            // still handled here as a DeviceErgoMeter.
            if (tu.Device.IsErgometer)
            {
                DeviceErgoMeter device;
                DevicePitchCrosstrainer ptdevice;
                int time;
                int currentPower;
                int power;
                double distance;

                device = (DeviceErgoMeter)tu.Device;
                ptdevice = null;

                // This is an exact type comparison, so a subclass of DevicePitchCrosstrainer
                // leaves ptdevice null and gets no pitch handling below.
                if (tu.Device.GetType() == typeof(DevicePitchCrosstrainer))
                {
                    ptdevice = (DevicePitchCrosstrainer)tu.Device;
                }

                // The speed override is reset to -1 on every ergometer step, before any reading is
                // taken.
                device.setSpeedOverride(-1);

                // All readings are taken once at the start, so every later decision in this step
                // sees the same snapshot even though setPower is called further down.
                time = (int)device.getTime();
                currentPower = (int)device.getCurrentPower();
                power = (int)device.getPower();
                // The raw device distance is divided by 1000, so a reading of 2500 is published
                // and recorded as 2.5.
                distance = device.getDistance() / 1000.0;

                double currentSpeed = device.getCurrentSpeed(false);

                // The net effect is that WasInRecovery is always false once an ergometer step has
                // run.
                if (tu.WasInRecovery)
                {
                    tu.WasInRecovery = false;
                }

                // A course without an end has no remaining time, so the value is cleared; when a
                // target duration is active, the remaining time is left for that setting to drive
                // and is not written here.
                if (_course.NoEnd)
                {
                    GARVATRODataModel.Instance.TrainingValues.clearAverage(
                        ValueKey.vkTime,
                        userIndex);
                }
                else if (!GARVATRODataModel.Instance.Settings.TargetDurationOn)
                {
                    // Remaining time is the end position minus the current position: with no
                    // target position, a course length of 1800, no start offset and time 600, this
                    // gives 1200. The value can go negative once the end is passed and is
                    // truncated to int.
                    double tineRemaining = (_courseTargetPosition > -1 ? _courseTargetPosition : _course.getLengthFromStepLength())
                        - ((double)time + (_courseStartPosition > -1 ? _courseStartPosition : 0));

                    GARVATRODataModel.Instance.TrainingValues.setTimeAverage(
                        ValueKey.vkTime,
                        userIndex,
                        (int)tineRemaining);
                }

                // The user's marker on the course is placed at elapsed time plus the start offset;
                // an offset of -1 means none, so it counts as 0.
                GARVATRODataModel.Instance.UserPositions[userIndex].Distance 
                    = (double)time + (_courseStartPosition > -1 ? _courseStartPosition : 0);
                GARVATRODataModel.Instance.UpdatePositionBindings();

                // vkPower shows the power set on the device, while tdata.Power below records the
                // measured current power.
                GARVATRODataModel.Instance.TrainingValues.setIntValue(
                    ValueKey.vkPower,
                    userIndex,
                    power);

                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(
                    ValueKey.vkDistance,
                    userIndex,
                    distance);

                // With a target distance active, the average slot holds the distance still to go,
                // e.g. 10 − 2.5 = 7.5; it turns negative after the target is passed.
                if (GARVATRODataModel.Instance.Settings.TargetDistanceOn)
                {
                    GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(
                        ValueKey.vkDistance,
                        userIndex,
                        GARVATRODataModel.Instance.Settings.TargetDistance - distance);
                }
                else
                {
                    GARVATRODataModel.Instance.TrainingValues.clearAverage(
                        ValueKey.vkDistance,
                        userIndex);
                }

                // On the ergometer, vkSpeed and vkCurrentSpeed both carry the current speed.
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(
                    ValueKey.vkSpeed,
                    userIndex,
                    currentSpeed);

                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(
                    ValueKey.vkCurrentSpeed,
                    userIndex,
                    currentSpeed);

                tdata.Distance = distance;
                tdata.Power = currentPower;
                tdata.Speed = currentSpeed;

                // Only an exact DevicePitchCrosstrainer publishes pitch and records the current
                // pitch as the grade.
                if (ptdevice != null)
                {
                    double currentPitch = ptdevice.getCurrentPitch();
                    tdata.Grade = currentPitch;

                    double pitch = ptdevice.getPitch();
                    GARVATRODataModel.Instance.TrainingValues.setPercentValue(
                        ValueKey.vkPitch,
                        userIndex,
                        pitch);
                    GARVATRODataModel.Instance.TrainingValues.setPercentValue(
                        ValueKey.vkCurrentPitch,
                        userIndex,
                        currentPitch);
                }


                // While the cooldown runs, the course and the pulse controller are bypassed and
                // power is stepped down on a fixed schedule.
                if (inCooldown)
                {
                    // A step is taken only when at least 2 time units have passed since the
                    // previous one. Ticks in between only check whether the cooldown has finished.
                    if (time - coolDownLastTime >= 2)
                    {
                        // The counter keeps falling by 5 per step. The user and norm limits below
                        // only cap the copy sent to the device, so they never hold the counter up.
                        coolDownCurrentPower -= 5;
                        double thepower = coolDownCurrentPower;

                        if (device.isCrossErgo())
                        {
                            // For cross ergometers the cross-specific user limit applies; 0 or
                            // less means no limit.
                            if (tu.UserData.LimitPowerCross > 0 && thepower > tu.UserData.LimitPowerCross)
                            {
                                thepower = tu.UserData.LimitPowerCross;
                            }
                        }
                        else
                        {
                            if (tu.UserData.LimitPower > 0 && thepower > tu.UserData.LimitPower)
                            {
                                thepower = tu.UserData.LimitPower;
                            }
                        }

                        // normMaxPower caps the cooldown power only when it is positive.
                        if (normMaxPower > 0 && thepower > normMaxPower)
                        {
                            thepower = normMaxPower;
                        }

                        // Power is applied only while the counter is still at or above the
                        // cooldown target. Starting at 100 with a target of 80, the device gets
                        // 95, 90, 85 and 80; at 75 nothing is sent, so the device stays at the
                        // last applied value.
                        if (coolDownCurrentPower >= GARVATRODataModel.Instance.Settings.CoolDownTarget)
                        {
                            device.setPower(thepower);
                            tdata.TargetPower = (int)thepower;
                        }

                        coolDownLastTime = time;

                        // The cooldown's end time follows the last step taken, not every tick.
                        tu.CoolDownValue.End = time;
                    }

                    // The cooldown ends when the time since coolDownStartTime reaches
                    // coolDownDuration. The early return skips position tracking and all test
                    // evaluation for this call.
                    if (coolDownDuration - (time - coolDownStartTime) <= 0) // length
                    {
                        tu.endTraining();
                        inCooldown = false;
                        return;
                    }
                }
                else
                {
                    // The path index is looked up for the current course position; a negative
                    // result means the position is not covered by the course.
                    int pathIndex = _course.getPathIndex(
                       (double)time + (_courseStartPosition > -1 ? _courseStartPosition : 0.0));

                    // Because && binds tighter than ||, the training ends either when the position
                    // is off the course or when a target position is set and has been passed. A
                    // position exactly equal to the target still runs one more step here.
                    if (pathIndex < 0 || _courseTargetPosition > -1
                        && (double)time + (_courseStartPosition > -1 ? _courseStartPosition : 0.0) > _courseTargetPosition) // position
                    {
                        // Running out of course in an IPN test before the target pulse was reached
                        // marks the test invalid, which later blocks its evaluation.
                        if (_course.IsIPNTest && !tu.TargetPulseReached)
                        {
                            testInvalid = true;
                            ipnNotReached = true;
                        }

                        tu.endTraining();
                    }
                    else
                    {
                        // The device pulse is the default source for the controller.
                        int pulse = (int)device.getPulse();

                        // Outside studio mode, an available heart-rate source replaces the device
                        // pulse.
                        if (!GARVATRODataModel.Instance.StudioModus
                            && GARVATRODataModel.Instance.CurrentHeartRate != null)
                        {
                            int hr = GARVATRODataModel.Instance.CurrentHeartRate.HeartRate;
                            // A reading of 0 is used only when the user treats the heart-rate
                            // device as the single source; otherwise 0 keeps the device's value.
                            if (hr > 0 || tu.UserData.HeartRateDeviceAsSingleSource)
                            {
                                pulse = hr;
                            }
                        }

                        // In pulse mode, the course point supplies a target pulse and the
                        // controller derives the power from it.
                        if (baseIsPulse)
                        {
                            // After the device was stopped, the controller's power is reset: IPN
                            // tests restart at the course's HRCStartPower, other courses at the
                            // configured StartPower unless StartWithLastValue keeps the
                            // controller's previous power.
                            if (tu.DeviceWasStopped)
                            {
                                if (_course.IsIPNTest)
                                {
                                    tu.targetPulse().setPower(_course.HRCStartPower);
                                }
                                else if (!GARVATRODataModel.Instance.Settings.StartWithLastValue)
                                {
                                    tu.targetPulse().setPower(
                                        GARVATRODataModel.Instance.Settings.StartPower);
                                }
                            }

                            // Path 0 of the course is the one consulted for the point at the
                            // current index.
                            CoursePoint cp = _course.getPoint(0, pathIndex);
                            int targetPulse = (int)cp.Pulse;

                            // The user's pulse limit caps the course target only when it is
                            // positive; e.g. a course value of 160 with a limit of 150 gives 150.
                            if (tu.UserData.LimitPulse > 0 && targetPulse > tu.UserData.LimitPulse)
                            {
                                targetPulse = tu.UserData.LimitPulse;
                            }
                            // The target must be set before trigger, and the power is read only
                            // after trigger has processed the current pulse and time.
                            tu.targetPulse().setTargetPulse(targetPulse);
                            tu.targetPulse().trigger(pulse, time);

                            int thePower = (int)tu.targetPulse().getPower();

                            // Cross ergometers use LimitPowerCross and others LimitPower; either
                            // applies only when positive.
                            if (device.isCrossErgo())
                            {
                                if (tu.UserData.LimitPowerCross > 0 && thePower > tu.UserData.LimitPowerCross)
                                {
                                    thePower = tu.UserData.LimitPowerCross;
                                }
                            }
                            else 
                            {
                                if (tu.UserData.LimitPower > 0 && thePower > tu.UserData.LimitPower)
                                {
                                    thePower = tu.UserData.LimitPower;
                                }
                            }
                            device.setPower(thePower);
                            tdata.TargetPower = thePower;
                            // The displayed target band is the target pulse ±5, so a target of 140
                            // shows 135 to 145.
                            GARVATRODataModel.Instance.Settings.ShowTargetPulseArea = true;
                            GARVATRODataModel.Instance.Settings.MinTargetPulse = targetPulse - 5;
                            GARVATRODataModel.Instance.Settings.MaxTargetPulse = targetPulse + 5;
                            // The RPM band is shown only when the current point has both a
                            // positive minimum and a positive maximum; otherwise it is hidden.
                            if (_course.AnyPointsWithMinMaxRPM)
                            {
                                cp = _course.getPoint(0, pathIndex);
                                int minRPM = cp.MinRPM;
                                cp = _course.getPoint(0, pathIndex);
                                int maxRPM = cp.MaxRPM;
                                if (minRPM > 0 && maxRPM > 0)
                                {
                                    GARVATRODataModel.Instance.Settings.ShowTargetRPMArea = true;
                                    GARVATRODataModel.Instance.Settings.MinTargetRPM = minRPM;
                                    GARVATRODataModel.Instance.Settings.MaxTargetRPM = maxRPM;
                                }
                                else
                                {
                                    GARVATRODataModel.Instance.Settings.ShowTargetRPMArea = false;
                                }
                            }
                            // A cross ergometer with inclination has its pitch set to 0 in pulse
                            // mode.
                            if (device.IsCrossErgometerWithInclination)
                            {
                                ((DevicePitchCrosstrainer)device).setPitch(0);
                            }
                        }
                        else if (baseIsPower)
                        {
                            // In power mode, the power comes from the current course point's Watt,
                            // truncated to int.
                            CoursePoint cp = _course.getPoint(0, pathIndex);
                            int hrcPower = (int)cp.Watt;
                            int thePower;

                            // The course's target pulse counts as reached at or above TargetPulse,
                            // and the flag stays set on later steps.
                            if (_course.WithTargetPulse)
                            {
                                if (pulse >= _course.TargetPulse)
                                {
                                    tu.TargetPulseReached = true;

                                    // In an IPN test, reaching the target pulse before time 180
                                    // invalidates the test, flags it as reached in the first step
                                    // and ends the training.
                                    if (_course.IsIPNTest && time < 180)
                                    {
                                        testInvalid = true;
                                        ipnTPFirstStep = true;
                                        tu.endTraining();
                                    }
                                }

                                // Once the target is reached, the training ends when the power
                                // read at the start of this call is below the current point's
                                // Watt, e.g. when the course has moved to a higher step than the
                                // one still set.
                                if (tu.TargetPulseReached && power < hrcPower)
                                {
                                    tu.endTraining();
                                }
                            }

                            // For max-pulse courses the pulse must be strictly above
                            // MaxPulseValue, unlike the ≥ comparison used for the target pulse.
                            if (_course.MaxPulse)
                            {
                                if (pulse > GARVATRODataModel.Instance.Settings.MaxPulseValue)
                                {
                                    tu.TargetPulseReached = true;
                                }

                                if (tu.TargetPulseReached && power < hrcPower)
                                {
                                    tu.endTraining();
                                }
                            }

                            // With a fixed target pulse, the controller uses the configured
                            // TargetPulseValue, and its resulting power is written back into the
                            // course so that the course records the load actually used.
                            if (_course.FixTargetPulse)
                            {
                                tu.targetPulse().setTargetPulse(
                                    GARVATRODataModel.Instance.Settings.TargetPulseValue);
                                if (tu.DeviceWasStopped
                                    && !GARVATRODataModel.Instance.Settings.StartWithLastValue)
                                {
                                    tu.targetPulse().setPower(
                                        GARVATRODataModel.Instance.Settings.StartPower);
                                }
                                tu.targetPulse().trigger(pulse, time);
                                int newPower = (int)tu.targetPulse().getPower();
                                // len is how far the current position is into the current point;
                                // it is 0 at the point's start.
                                double len = (double)time + (_courseStartPosition > -1 ? _courseStartPosition : 0.0) - _course.getPoint(0, pathIndex).DistanceFromStart;

                                // If at least 5 units of the point have been used and the
                                // controller wants a different power, the current point is cut to
                                // the rounded elapsed length (e.g. 37.4 becomes 37) and a new
                                // point with the new power is added.
                                if (len >= 5 && hrcPower != newPower)
                                {
                                    CoursePoint npc = _course.getPoint(0, pathIndex);
                                    npc.StepLength = (double)System.Math.Round(len);
                                    _course.replacePoint(pathIndex, npc);

                                    CoursePoint cp2 = new CoursePoint();
                                    cp2.Watt = (double)newPower;
                                    // The added point's step length is taken from DeviceWeight.
                                    cp2.StepLength = DeviceWeight;
                                    _course.addPoint(cp2);
                                }
                                else
                                {
                                    // Otherwise the current point keeps its length and just takes
                                    // the controller's power.
                                    CoursePoint npc = _course.getPoint(0, pathIndex);
                                    npc.Watt = (double)newPower;
                                    _course.replacePoint(pathIndex, npc);
                                }

                                // Point positions are recomputed after each rewrite so that
                                // getPathIndex and DistanceFromStart match the changed course on
                                // the next call; courseChanged and TrainingCourseChanged report
                                // the rewrite.
                                _course.calculateDistances();
                                courseChanged = true;

                                GARVATRODataModel.Instance.TrainingCourseChanged = true;

                                // On the last point the course is extended before the position can
                                // run off its end, which would otherwise end the training through
                                // the check above.
                                if (pathIndex == _course.getNumberOfPoints(0) - 1)
                                {
                                    double len2 = (double)time + (_courseStartPosition > -1 ? _courseStartPosition : 0.0) - _course.getPoint(0, pathIndex).DistanceFromStart;

                                    // Extension happens within 5 units of the point's end: a point
                                    // starting at 600 with StepLength 100 qualifies from position
                                    // 695 on.
                                    if (len2 >= _course.getPoint(0, pathIndex).StepLength - 5)
                                    {
                                        newPower = (int)tu.targetPulse().getPower();

                                        CoursePoint cpn = _course.getPoint(0, pathIndex);

                                        // Long points are continued by a new point with the
                                        // current controller power, and shorter ones are
                                        // lengthened by 5.
                                        if (cpn.StepLength >= 300) // max. Einzellänge 300 m
                                        {
                                            CoursePoint cpn2 = new CoursePoint();
                                            cpn2.Watt = (double)newPower;
                                            cpn2.StepLength = DeviceWeight;
                                            _course.addPoint(cpn2);
                                        }
                                        else
                                        {
                                            cpn.StepLength += 5;
                                            _course.replacePoint(pathIndex, cpn);
                                        }

                                        _course.calculateDistances();
                                        courseChanged = true;

                                        GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                    }

                                }
                            }

                            // hrcPower still holds the value read before the course was rewritten,
                            // and the rewritten values take effect when a later call reads the
                            // point again. Here that value is capped by the user's limit for this
                            // device kind.
                            if (device.isCrossErgo())
                            {
                                if (tu.UserData.LimitPowerCross > 0 && hrcPower > tu.UserData.LimitPowerCross)
                                {
                                    hrcPower = tu.UserData.LimitPowerCross;
                                }
                            }
                            else 
                            {
                                if (tu.UserData.LimitPower > 0 && hrcPower > tu.UserData.LimitPower)
                                {
                                    hrcPower = tu.UserData.LimitPower;
                                }
                            }

                            // The norm limit caps the course power only when positive.
                            if (normMaxPower > 0 && hrcPower > normMaxPower)
                            {
                                hrcPower = normMaxPower;
                            }

                            device.setPower(hrcPower);

                            if (_course.AnyPointsWithMinMaxRPM)
                            {
                                cp = _course.getPoint(0, pathIndex);
                                int minRPM = cp.MinRPM;
                                cp = _course.getPoint(0, pathIndex);
                                int maxRPM = cp.MaxRPM;
                                if (minRPM > 0 && maxRPM > 0)
                                {
                                    GARVATRODataModel.Instance.Settings.ShowTargetRPMArea = true;
                                    GARVATRODataModel.Instance.Settings.MinTargetRPM = minRPM;
                                    GARVATRODataModel.Instance.Settings.MaxTargetRPM = maxRPM;
                                }
                                else 
                                {
                                    GARVATRODataModel.Instance.Settings.ShowTargetRPMArea = false;
                                }
                            }

                            // The recorded target power is the capped value actually sent to the
                            // device.
                            tdata.TargetPower = hrcPower;

                            if (device.IsCrossErgometerWithInclination)
                            {
                                ((DevicePitchCrosstrainer)device).setPitch(0);
                            }
                        }
                    }

                    // IsAtEnd is checked after this step's work, so a training ended above in the
                    // same call is evaluated immediately.
                    if (tu.IsAtEnd)
                    {
                        if (_course.WithTargetPulse || _course.MaxPulse)
                        {
                            // PWC-Test
                            if (!_course.IsIPNTest)
                            {
                                double q1tp = 0.0;
                                double q2tp = 0.0;
                                double wlpwc = 0.0;
                                double hrpwc = 0.0;
                                double targethr = 0.0;

                                // The reference pulse is MaxPulseValue for max-pulse courses and
                                // the course's TargetPulse otherwise, and only the matching PWC
                                // field is set while the other is zeroed.
                                if (_course.MaxPulse)
                                {
                                    targethr = GARVATRODataModel.Instance.Settings.MaxPulseValue;
                                    GARVATRODataModel.Instance.PWC.MaxPulse = (int)targethr;
                                    GARVATRODataModel.Instance.PWC.TargetPulse = 0;
                                }
                                else
                                {
                                    targethr = _course.TargetPulse;
                                    GARVATRODataModel.Instance.PWC.MaxPulse = 0;
                                    GARVATRODataModel.Instance.PWC.TargetPulse = (int)targethr;
                                }

                                // wlpwc is the power of the first record whose pulse reached the
                                // reference; it stays 0 if no record did.
                                for (int i = 0; i < tu.TrainingDataRecords.Count; i++)
                                {
                                    if (tu.TrainingDataRecords[i].Pulse >= targethr)
                                    {
                                        wlpwc = tu.TrainingDataRecords[i].Power;
                                        break;
                                    }
                                }

                                bool w3 = false;

                                // q1tp is the pulse of the first record at wlpwc (within ±1 W) and
                                // q2tp is the pulse of the last record from that point on. If
                                // these two are equal, the interpolation below is skipped and
                                // wlpwc is used as the power at the target.
                                for (int i = 0; i < tu.TrainingDataRecords.Count; i++)
                                {
                                    // On the ergometer, the power match uses a tolerance of ±1, so
                                    // for wlpwc 100 the values 99.5 to 100.5 match.
                                    if (!w3 && tu.TrainingDataRecords[i].Power < wlpwc + 1
                                        && tu.TrainingDataRecords[i].Power > wlpwc - 1)
                                    {
                                        q1tp = tu.TrainingDataRecords[i].Pulse;
                                        w3 = true;
                                    }

                                    if (w3)
                                    {
                                        q2tp = tu.TrainingDataRecords[i].Pulse;
                                    }
                                }

                                int p1 = 0;
                                int p2 = 0;
                                bool p1s = false;
                                bool p2s = false;

                                // One pass over the course points finds the next higher step above
                                // wlpwc and the shape of the step profile.
                                for (int i = 0; i < _course.getNumberOfPoints(0); i++)
                                {
                                    if (!p1s)
                                    {
                                        CoursePoint cp = _course.getPoint(0, i);
                                        // hrpwc is the Watt of the first point more than 0.2 above
                                        // wlpwc, i.e. the next step up; it stays 0 if none exists.
                                        if (cp.Watt > wlpwc + 0.2)
                                        {
                                            cp = _course.getPoint(0, i);
                                            hrpwc = cp.Watt;
                                            p1s = true;
                                        }
                                    }

                                    // p1 is the Watt of the first point with a nonzero truncated
                                    // Watt. Points at 0 are skipped, and the point that set p1 is
                                    // not compared with itself.
                                    if (p1 == 0)
                                    {
                                        CoursePoint cp = _course.getPoint(0, i);
                                        p1 = (int)cp.Watt;
                                    }
                                    else if (!p2s)
                                    {
                                        // p2 is the index of the first later point whose Watt
                                        // differs from p1. For points 50, 50, 50, 75 this gives p1
                                        // = 50 and p2 = 3, so StepWidth counts points, not watts.
                                        if (p1 != _course.getPoint(0, i).Watt)
                                        {
                                            p2 = i;
                                            p2s = true;
                                        }
                                    }
                                }

                                GARVATRODataModel.Instance.PWC.StepHeight = p1;
                                GARVATRODataModel.Instance.PWC.StepWidth = p2;

                                // The power at the reference pulse is interpolated between the two
                                // steps: with wlpwc 100, hrpwc 125, reference 150, q1tp 145 and
                                // q2tp 155, ptps = 100 + 25 × 5 / 10 = 112.5.
                                double ptps = q2tp != q1tp ? wlpwc + (hrpwc - wlpwc) * (targethr - q1tp) / (q2tp - q1tp) : wlpwc;
                                double ls = 1;
                                PWCResultMode resultMode;

                                // A target-pulse course, or a max pulse below 170, is rated
                                // against fixed pulse bands; otherwise an age-based reference is
                                // used.
                                if (_course.WithTargetPulse || GARVATRODataModel.Instance.Settings.MaxPulseValue < 170)
                                {
                                    double br = _course.TargetPulse;

                                    if (_course.MaxPulse)
                                    {
                                        br = GARVATRODataModel.Instance.Settings.MaxPulseValue;
                                    }

                                    // The band follows br: above 165, above 145, or 145 and below,
                                    // with a separate weight factor for men and for everyone else.
                                    if (br > 165)
                                    {
                                        if (tu.UserData.Gender == UserGender.ForMan)
                                        {
                                            ls = 2 * tu.UserData.Weight;
                                        }
                                        else
                                        {
                                            ls = 2.5 * tu.UserData.Weight;
                                        }

                                        resultMode = PWCResultMode.PWCRMOverThreshold;
                                    }
                                    else if (br > 145)
                                    {
                                        if (tu.UserData.Gender == UserGender.ForMan)
                                        {
                                            // For a man of 80 kg with br 150, ls = 1.6 × 80 = 128.
                                            ls = 1.6 * tu.UserData.Weight;
                                        }
                                        else
                                        {
                                            ls = 2 * tu.UserData.Weight;
                                        }

                                        resultMode = PWCResultMode.PWCRMWholeThreshold;
                                    }
                                    else
                                    {
                                        if (tu.UserData.Gender == UserGender.ForMan)
                                        {
                                            ls = 1.25 * tu.UserData.Weight;
                                        }
                                        else
                                        {
                                            ls = 1.5 * tu.UserData.Weight;
                                        }

                                        resultMode = PWCResultMode.PWCRMUnderThreshold;
                                    }
                                }
                                else
                                {
                                    // The age-based reference is 2.5 × weight × (124 − 0.8 × age)
                                    // / 100 for men, so 80 kg at age 40 gives 200 × 92 / 100 =
                                    // 184.
                                    int a = tu.UserData.Age;

                                    if (tu.UserData.Gender == UserGender.ForMan)
                                    {
                                        ls = 2.5 * tu.UserData.Weight * (124.0 - 0.8 * a) / 100;
                                    }
                                    else
                                    {
                                        ls = 3.0 * tu.UserData.Weight * (130.0 - a) / 100;
                                    }

                                    resultMode = PWCResultMode.PWCRMMaxPulse;
                                }

                                // The result is the interpolated power as a percentage of the
                                // reference: 112.5 / 128 × 100 ≈ 87.9.
                                GARVATRODataModel.Instance.PWC.Result = ptps / ls * 100;
                                GARVATRODataModel.Instance.PWC.ResultMode = resultMode;

                                // The same values go into the training record, which update()
                                // stores before the record is exposed through the PWC model.
                                tu.TrainingRecord.WithPWC = true;
                                tu.TrainingRecord.StepHeight = p1;
                                tu.TrainingRecord.StepWidth = p2;
                                tu.TrainingRecord.TargetPulse = GARVATRODataModel.Instance.PWC.TargetPulse;
                                tu.TrainingRecord.MaxPulse = GARVATRODataModel.Instance.PWC.MaxPulse;
                                tu.TrainingRecord.ResultMode = resultMode;
                                tu.TrainingRecord.PWCResult = GARVATRODataModel.Instance.PWC.Result;
                                tu.TrainingRecord.update();

                                GARVATRODataModel.Instance.PWC.Training = tu.TrainingRecord;
                                GARVATRODataModel.Instance.PWC.WithPWC = true;

                                // Returning here means the IPN evaluation below is not reached
                                // after a PWC result.
                                return;
                            }
                        }

                        // IPN-Test
                        if (_course.IsIPNTest && !testInvalid)
                        {
                            // IPN evaluation runs only for IPN tests that were not invalidated,
                            // either by reaching the target pulse too early or by running out of
                            // course before reaching it.
                            tu.TrainingRecord.TargetPulse = _course.TargetPulse;

                            // The test object is built from the device, the user data and the
                            // localized test name.
                            IPNTest ipn = new IPNTest(tu.Device, tu.UserData, 
                                GARVATRODataModel.Instance.getSR("IPN_TestName"));

                            int pr = -1;
                            int bf = -1;
                            int powerResult = -1;

                            // The -1 start values for the out parameters are replaced by the
                            // values evaluateTest assigns. Nothing is published when it returns
                            // false, and the method falls through to its end.
                            if (ipn.evaluateTest(tu.TrainingRecord, _course, out pr, out bf, out powerResult))
                            {
                                GARVATRODataModel.Instance.IPN.WithIPN = true;

                                // The fat-burning result is divided by 1000 for display, so 1234
                                // becomes 1.234.
                                GARVATRODataModel.Instance.IPN.BF = bf / 1000.0;

                                int start;
                                int end;

                                // The same pulse result is turned into three coaching ranges, one
                                // for each of the categories CC_LIBID, CC_BASIC and CC_SPEED,
                                // stored as start/end pairs.
                                ipn.coachingScalePulseRate(pr, CoachCategory.CC_LIBID, out start, out end);

                                GARVATRODataModel.Instance.IPN.FSTStart = start;
                                GARVATRODataModel.Instance.IPN.FSTEnd = end;

                                ipn.coachingScalePulseRate(pr, CoachCategory.CC_BASIC, out start, out end);

                                GARVATRODataModel.Instance.IPN.GLTStart = start;
                                GARVATRODataModel.Instance.IPN.GLTEnd = end;

                                ipn.coachingScalePulseRate(pr, CoachCategory.CC_SPEED, out start, out end);

                                GARVATRODataModel.Instance.IPN.TTStart = start;
                                GARVATRODataModel.Instance.IPN.TTEnd = end;

                                // WithIPN is cleared while the result fields are filled and set
                                // again before update and updateIPN store the record.
                                tu.TrainingRecord.WithIPN = false;
                                IPNTestResult res = tu.TrainingRecord.IPN;

                                res.PulseResult = pr;
                                res.BFResult = bf;
                                res.PowerResult = powerResult;
                                // The seed is the low 32 bits of the current tick count.
                                res.RandomSeed = (int)DateTime.Now.Ticks;

                                tu.TrainingRecord.WithIPN = true;
                                tu.TrainingRecord.update();
                                tu.TrainingRecord.updateIPN();

                                return;
                            }
                        }
                    }
                }
            }
            else if (tu.Device.IsTreadmill)
            {
                // The treadmill path drives speed and incline instead of power and never sets
                // tdata.TargetPower.
                DeviceLaufband device = (DeviceLaufband)tu.Device;

                int time = (int)device.getTime();

                double currentSpeed = device.getCurrentSpeed(false);

                double speed = device.getSpeed();

                double currentPitch = device.getCurrentPitch();

                double pitch = device.getPitch();

                double distance = device.getDistance() / 1000.0;

                // The pulse is resolved as on the ergometer: the heart-rate source replaces the
                // device value outside studio mode if it is positive or is the user's single
                // source.
                int pulse = (int)device.getPulse();

                if (!GARVATRODataModel.Instance.StudioModus
                            && GARVATRODataModel.Instance.CurrentHeartRate != null)
                {
                    int hr = GARVATRODataModel.Instance.CurrentHeartRate.HeartRate;
                    if (hr > 0 || tu.UserData.HeartRateDeviceAsSingleSource)
                    {
                        pulse = hr;
                    }
                }

                tdata.Distance = distance;
                tdata.Speed = currentSpeed;
                // The current incline is recorded as the grade.
                tdata.Grade = currentPitch;


                if (_course.NoEnd)
                {
                    GARVATRODataModel.Instance.TrainingValues.clearAverage(
                        ValueKey.vkTime,
                        userIndex);
                }
                else if (!GARVATRODataModel.Instance.Settings.TargetDurationOn)
                {
                    // Remaining time is computed the same way as on the ergometer, as the end
                    // position minus the current position.
                    double tineRemaining = (_courseTargetPosition > -1 ? _courseTargetPosition : _course.getLengthFromStepLength())
                        - ((double)time + (_courseStartPosition > -1 ? _courseStartPosition : 0));

                    GARVATRODataModel.Instance.TrainingValues.setTimeAverage(
                        ValueKey.vkTime,
                        userIndex,
                        (int)tineRemaining);
                }

                GARVATRODataModel.Instance.UserPositions[userIndex].Distance
                    = (double)time + (_courseStartPosition > -1 ? _courseStartPosition : 0);
                GARVATRODataModel.Instance.UpdatePositionBindings();

                // Unlike the ergometer, vkSpeed shows the set speed and vkCurrentSpeed the
                // measured one.
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(
                    ValueKey.vkSpeed,
                    userIndex,
                    speed);

                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(
                    ValueKey.vkCurrentSpeed,
                    userIndex,
                    currentSpeed);

                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(
                    ValueKey.vkDistance,
                    userIndex,
                    distance);

                if (GARVATRODataModel.Instance.Settings.TargetDistanceOn)
                {
                    // Remaining distance, e.g. a target of 5 with 3.2 covered leaves 1.8.
                    GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(
                        ValueKey.vkDistance,
                        userIndex,
                        GARVATRODataModel.Instance.Settings.TargetDistance - distance);
                }
                else
                {
                    GARVATRODataModel.Instance.TrainingValues.clearAverage(
                        ValueKey.vkDistance,
                        userIndex);
                }

                // Set and current incline are published as percentage values.
                GARVATRODataModel.Instance.TrainingValues.setPercentValue(
                    ValueKey.vkPitch,
                    userIndex,
                    pitch);

                GARVATRODataModel.Instance.TrainingValues.setPercentValue(
                    ValueKey.vkCurrentPitch,
                    userIndex,
                    currentPitch);

                int pathIndex = _course.getPathIndex(
                        (double)time + (_courseStartPosition > -1 ? _courseStartPosition : 0.0));

                // The treadmill keeps running only while the position is on the course and
                // strictly before the target position, so it ends exactly at the target, one step
                // earlier than the ergometer check.
                if (pathIndex > -1
                    && (_courseTargetPosition < 0 || (double)time + (_courseStartPosition > -1 ? _courseStartPosition : 0.0) < _courseTargetPosition))
                {

                    if (baseIsPulse)
                    {
                        CoursePoint cp = _course.getPoint(0, pathIndex);
                        // The course point's target pulse is capped by the user's pulse limit when
                        // that limit is positive.
                        int targetPulse = (int)cp.Pulse;

                        if (tu.UserData.LimitPulse > 0 && targetPulse > tu.UserData.LimitPulse)
                        {
                            targetPulse = tu.UserData.LimitPulse;
                        }

                        // After a stop, an IPN test starts at the lowest speed/incline pair that
                        // the power calculator gives for HRCStartPower, or at StartSpeed if it
                        // gives none. Other courses restart at StartSpeed unless
                        // StartWithLastValue is set.
                        if (tu.DeviceWasStopped)
                        {
                            if (_course.IsIPNTest)
                            {
                                SpeedPitchPair? pair = tu.TreadmillPowerCalculator.GetLowestSpeedPitchPair(_course.HRCStartPower);
                                if (pair != null)
                                {
                                    tu.targetPulse().setSpeed(pair.Value.Speed);
                                    tu.targetPulse().setPitch(pair.Value.Pitch);
                                }
                                else
                                {
                                    tu.targetPulse().setSpeed(GARVATRODataModel.Instance.Settings.StartSpeed);
                                }
                            }
                            else if (!GARVATRODataModel.Instance.Settings.StartWithLastValue)
                            {
                                tu.targetPulse().setSpeed(
                                    GARVATRODataModel.Instance.Settings.StartSpeed);
                            }
                        }

                        tu.targetPulse().setTargetPulse(targetPulse);

                        // The controller's incline and speed ranges are set on every step before
                        // trigger, using the device minimums and the configured maximums.
                        tu.targetPulse().setMinMaxPitch(
                            device.MinInclination,
                            GARVATRODataModel.Instance.Settings.MaxPitch);

                        tu.targetPulse().setMinMaxSpeed(
                            device.MinValue,
                            GARVATRODataModel.Instance.Settings.MaxSpeed);

                        tu.targetPulse().trigger(pulse, time);

                        // The controller's speed is capped by the user's speed limit and then the
                        // norm limit, each only when positive.
                        double targetSpeed = tu.targetPulse().getSpeed();

                        if (tu.UserData.LimitSpeed > 0 && targetSpeed > tu.UserData.LimitSpeed)
                        {
                            targetSpeed = tu.UserData.LimitSpeed;
                        }

                        if (normMaxSpeed > 0 && targetSpeed > normMaxSpeed)
                        {
                            targetSpeed = normMaxSpeed;
                        }

                        device.setSpeed(targetSpeed);
                        // The incline comes straight from the controller, bounded only by the
                        // range given to it above.
                        device.setPitch(
                            tu.targetPulse().getPitch());

                        // The pulse band is again the target ±5.
                        GARVATRODataModel.Instance.Settings.ShowTargetPulseArea = true;
                        GARVATRODataModel.Instance.Settings.MinTargetPulse = targetPulse - 5;
                        GARVATRODataModel.Instance.Settings.MaxTargetPulse = targetPulse + 5;
                    }
                    else
                    {
                        CoursePoint cp = _course.getPoint(0, pathIndex);

                        // In course mode, the current point supplies both speed and incline.
                        double hrcSpeed = cp.Speed;

                        cp = _course.getPoint(0, pathIndex);

                        double hrcIncline = cp.Inclination;

                        if (_course.WithTargetPulse)
                        {
                            if (pulse >= _course.TargetPulse)
                            {
                                tu.TargetPulseReached = true;

                                if (_course.IsIPNTest && time < 180)
                                {
                                    testInvalid = true;
                                    ipnTPFirstStep = true;
                                    tu.endTraining();
                                }
                            }

                            if (tu.TargetPulseReached)
                            {
                                // After the target pulse is reached, the training ends when either
                                // the set speed or the set incline is below the current point's
                                // value.
                                if (speed < hrcSpeed || pitch < hrcIncline)
                                {
                                    tu.endTraining();
                                }
                            }
                        }

                        if (_course.MaxPulse)
                        {
                            // The max pulse must be exceeded strictly before the reached flag is
                            // set.
                            if (pulse > GARVATRODataModel.Instance.Settings.MaxPulseValue)
                            {
                                tu.TargetPulseReached = true;
                            }

                            if (tu.TargetPulseReached)
                            {
                                if (speed < hrcSpeed || pitch < hrcIncline)
                                {
                                    tu.endTraining();
                                }
                            }
                        }

                        // With a fixed target pulse, the controller's speed and incline are
                        // written back into the course, as on the ergometer.
                        if (_course.FixTargetPulse)
                        {
                            tu.targetPulse().setTargetPulse(
                                GARVATRODataModel.Instance.Settings.TargetPulseValue);
                            if (tu.DeviceWasStopped
                                && !GARVATRODataModel.Instance.Settings.StartWithLastValue)
                            {
                                tu.targetPulse().setSpeed(
                                    GARVATRODataModel.Instance.Settings.StartSpeed);
                            }
                            tu.targetPulse().setMinMaxPitch(
                                device.MinInclination,
                                GARVATRODataModel.Instance.Settings.MaxPitch);

                            tu.targetPulse().setMinMaxSpeed(
                                device.MinValue,
                                GARVATRODataModel.Instance.Settings.MaxSpeed);

                            tu.targetPulse().trigger(pulse, time);

                            double newSpeed = tu.targetPulse().getSpeed();
                            double newIncline = tu.targetPulse().getPitch();

                            double len = (double)time + (_courseStartPosition > -1 ? _courseStartPosition : 0.0) - _course.getPoint(0, pathIndex).DistanceFromStart;

                            // Once at least 5 units into the point, a change in either speed or
                            // incline splits the point at the rounded elapsed length and adds a
                            // new point that takes its step length from DeviceWeight.
                            if (len >= 5)
                            {
                                if (hrcSpeed != newSpeed || hrcIncline != newIncline)
                                {
                                    CoursePoint npc = _course.getPoint(0, pathIndex);
                                    npc.StepLength = (double)System.Math.Round(len);
                                    _course.replacePoint(pathIndex, npc);

                                    CoursePoint cp2 = new CoursePoint();
                                    cp2.Speed = newSpeed;
                                    cp2.Inclination = newIncline;
                                    cp2.StepLength = DeviceWeight;
                                    _course.addPoint(cp2);
                                }
                                else
                                {
                                    CoursePoint npc = _course.getPoint(0, pathIndex);
                                    npc.Speed = newSpeed;
                                    npc.Inclination = newIncline;
                                    _course.replacePoint(pathIndex, npc);
                                }
                            }
                            else
                            {
                                // Within the first 5 units, the current point is always
                                // overwritten with the controller's values and keeps its length.
                                CoursePoint npc = _course.getPoint(0, pathIndex);
                                npc.Speed = newSpeed;
                                npc.Inclination = newIncline;
                                _course.replacePoint(pathIndex, npc);
                            }

                            // Distances are recomputed so that the next getPathIndex call sees the
                            // rewritten course.
                            _course.calculateDistances();
                            courseChanged = true;

                            GARVATRODataModel.Instance.TrainingCourseChanged = true;

                            // The last point is extended within 5 units of its end, by a new point
                            // if its step length has reached 300 and by 5 more units otherwise.
                            if (pathIndex == _course.getNumberOfPoints(0) - 1)
                            {
                                double len2 = (double)time + (_courseStartPosition > -1 ? _courseStartPosition : 0.0) - _course.getPoint(0, pathIndex).DistanceFromStart;

                                if (len2 >= _course.getPoint(0, pathIndex).StepLength - 5)
                                {
                                    // In this case hrcSpeed and hrcIncline take the controller's
                                    // values, so the device gets them in this same call; otherwise
                                    // it gets the values read from the course before the rewrite.
                                    hrcSpeed = tu.targetPulse().getSpeed();
                                    hrcIncline = tu.targetPulse().getPitch();

                                    CoursePoint cpn = _course.getPoint(0, pathIndex);

                                    if (cpn.StepLength >= 300) // max. Einzellänge 300 m
                                    {
                                        CoursePoint cpn2 = new CoursePoint();
                                        cpn2.Speed = hrcSpeed;
                                        cpn2.Inclination = hrcIncline;
                                        cpn2.StepLength = DeviceWeight;
                                        _course.addPoint(cpn2);
                                    }
                                    else
                                    {
                                        cpn.StepLength += 5;
                                        _course.replacePoint(pathIndex, cpn);
                                    }

                                    _course.calculateDistances();
                                    courseChanged = true;

                                    GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                }
                            }
                        }

                        // The course speed is capped by the user's limit and then the norm limit;
                        // the incline is not capped.
                        if (tu.UserData.LimitSpeed > 0 && hrcSpeed > tu.UserData.LimitSpeed)
                        {
                            hrcSpeed = tu.UserData.LimitSpeed;
                        }

                        if (normMaxSpeed > 0 && hrcSpeed > normMaxSpeed)
                        {
                            hrcSpeed = normMaxSpeed;
                        }

                        device.setSpeed(hrcSpeed);
                        device.setPitch(hrcIncline);
                    }
                }
                else
                {
                    // Leaving the course during an IPN test without having reached the target
                    // pulse invalidates the test.
                    if (_course.IsIPNTest && !tu.TargetPulseReached)
                    {
                        testInvalid = true;
                        ipnNotReached = true;
                    }

                    tu.endTraining();
                }

                // End-of-training evaluation mirrors the ergometer path, with power derived from
                // speed and grade.
                if (tu.IsAtEnd)
                {
                    if (_course.WithTargetPulse || _course.MaxPulse)
                    {
                        // PWC-Test
                        if (!_course.IsIPNTest)
                        {
                            double q1tp = 0.0;
                            double q2tp = 0.0;
                            double wlpwc = 0.0;
                            double hrpwc = 0.0;
                            double targethr = 0.0;

                            if (_course.MaxPulse)
                            {
                                targethr = GARVATRODataModel.Instance.Settings.MaxPulseValue;
                                GARVATRODataModel.Instance.PWC.MaxPulse = (int)targethr;
                                GARVATRODataModel.Instance.PWC.TargetPulse = 0;
                            }
                            else
                            {
                                targethr = _course.TargetPulse;
                                GARVATRODataModel.Instance.PWC.MaxPulse = 0;
                                GARVATRODataModel.Instance.PWC.TargetPulse = (int)targethr;
                            }

                            for (int i = 0; i < tu.TrainingDataRecords.Count; i++)
                            {
                                if (tu.TrainingDataRecords[i].Pulse >= targethr)
                                {
                                    // wlpwc is the calculator's power for the speed and grade of
                                    // the first record whose pulse reached the reference.
                                    wlpwc = tu.TreadmillPowerCalculator.GetPower(tu.TrainingDataRecords[i].Speed,
                                        tu.TrainingDataRecords[i].Grade);
                                    break;
                                }
                            }

                            bool w3 = false;

                            for (int i = 0; i < tu.TrainingDataRecords.Count; i++)
                            {
                                double power = tu.TreadmillPowerCalculator.GetPower(tu.TrainingDataRecords[i].Speed,
                                        tu.TrainingDataRecords[i].Grade);

                                // The match tolerance here is ±0.1 rather than the ergometer's ±1,
                                // since calculated powers are not whole watts.
                                if (!w3 && power < wlpwc + 0.1 && power > wlpwc - 0.1)
                                {
                                    q1tp = tu.TrainingDataRecords[i].Pulse;
                                    w3 = true;
                                }

                                if (w3)
                                {
                                    q2tp = tu.TrainingDataRecords[i].Pulse;
                                }
                            }

                            int p1 = 0;
                            int p2 = 0;
                            bool p1s = false;
                            bool p2s = false;

                            for (int i = 0; i < _course.getNumberOfPoints(0); i++)
                            {
                                // Course point powers are likewise computed from each point's
                                // speed and incline.
                                double power = tu.TreadmillPowerCalculator.GetPower(_course.getPoint(0, i).Speed,
                                    _course.getPoint(0, i).Inclination);

                                if (!p1s)
                                {
                                    if (power > wlpwc + 0.2)
                                    {
                                        hrpwc = power;
                                        p1s = true;
                                    }
                                }

                                if (p1 == 0)
                                {
                                    // p1 and the comparison for p2 use truncated powers, so 101.3
                                    // and 101.9 count as the same step.
                                    p1 = (int)power;
                                }
                                else if (!p2s)
                                {
                                    if (p1 != (int)power)
                                    {
                                        p2 = i;
                                        p2s = true;
                                    }
                                }
                            }

                            GARVATRODataModel.Instance.PWC.StepHeight = p1;
                            GARVATRODataModel.Instance.PWC.StepWidth = p2;

                            // The interpolation and the reference bands that follow are the same
                            // as on the ergometer.
                            double ptps = q2tp != q1tp ? wlpwc + (hrpwc - wlpwc) * (targethr - q1tp) / (q2tp - q1tp) : wlpwc;
                            double ls = 1;
                            PWCResultMode resultMode;

                            if (_course.WithTargetPulse || GARVATRODataModel.Instance.Settings.MaxPulseValue < 170)
                            {
                                double br = _course.TargetPulse;

                                if (_course.MaxPulse)
                                {
                                    br = GARVATRODataModel.Instance.Settings.MaxPulseValue;
                                }

                                if (br > 165)
                                {
                                    if (tu.UserData.Gender == UserGender.ForMan)
                                    {
                                        ls = 2 * tu.UserData.Weight;
                                    }
                                    else
                                    {
                                        ls = 2.5 * tu.UserData.Weight;
                                    }

                                    resultMode = PWCResultMode.PWCRMOverThreshold;
                                }
                                else if (br > 145)
                                {
                                    if (tu.UserData.Gender == UserGender.ForMan)
                                    {
                                        ls = 1.6 * tu.UserData.Weight;
                                    }
                                    else
                                    {
                                        ls = 2 * tu.UserData.Weight;
                                    }

                                    resultMode = PWCResultMode.PWCRMWholeThreshold;
                                }
                                else
                                {
                                    if (tu.UserData.Gender == UserGender.ForMan)
                                    {
                                        ls = 1.25 * tu.UserData.Weight;
                                    }
                                    else
                                    {
                                        ls = 1.5 * tu.UserData.Weight;
                                    }

                                    resultMode = PWCResultMode.PWCRMUnderThreshold;
                                }
                            }
                            else
                            {
                                int a = tu.UserData.Age;

                                if (tu.UserData.Gender == UserGender.ForMan)
                                {
                                    ls = 2.5 * tu.UserData.Weight * (124.0 - 0.8 * a) / 100;
                                }
                                else
                                {
                                    ls = 3.0 * tu.UserData.Weight * (130.0 - a) / 100;
                                }

                                resultMode = PWCResultMode.PWCRMMaxPulse;
                            }

                            // The result is the power at the reference pulse as a percentage of
                            // the band or age reference.
                            GARVATRODataModel.Instance.PWC.Result = ptps / ls * 100;
                            GARVATRODataModel.Instance.PWC.ResultMode = resultMode;
                            tu.TrainingRecord.WithPWC = true;
                            tu.TrainingRecord.StepHeight = p1;
                            tu.TrainingRecord.StepWidth = p2;
                            tu.TrainingRecord.TargetPulse = GARVATRODataModel.Instance.PWC.TargetPulse;
                            tu.TrainingRecord.MaxPulse = GARVATRODataModel.Instance.PWC.MaxPulse;
                            tu.TrainingRecord.ResultMode = resultMode;
                            tu.TrainingRecord.PWCResult = GARVATRODataModel.Instance.PWC.Result;
                            tu.TrainingRecord.update();

                            GARVATRODataModel.Instance.PWC.Training = tu.TrainingRecord;
                            GARVATRODataModel.Instance.PWC.WithPWC = true;

                            // As on the ergometer, a stored PWC result skips the IPN evaluation.
                            return;
                        }
                    }

                    // IPN-Test
                    if (_course.IsIPNTest && !testInvalid)
                    {
                        // The treadmill IPN evaluation follows the ergometer one.
                        tu.TrainingRecord.TargetPulse = _course.TargetPulse;

                        IPNTest ipn = new IPNTest(tu.Device, tu.UserData, 
                            GARVATRODataModel.Instance.getSR("IPN_TestName"));

                        int pr = -1;
                        int bf = -1;
                        int power = -1;

                        // A false result leaves the IPN model untouched.
                        if (ipn.evaluateTest(tu.TrainingRecord, _course, out pr, out bf, out power))
                        {
                            GARVATRODataModel.Instance.IPN.WithIPN = true;
                            // The fat-burning result is divided by 1000 for display.
                            GARVATRODataModel.Instance.IPN.BF = bf / 1000.0;

                            int start;
                            int end;

                            ipn.coachingScalePulseRate(pr, CoachCategory.CC_LIBID, out start, out end);

                            GARVATRODataModel.Instance.IPN.FSTStart = start;
                            GARVATRODataModel.Instance.IPN.FSTEnd = end;

                            ipn.coachingScalePulseRate(pr, CoachCategory.CC_BASIC, out start, out end);

                            GARVATRODataModel.Instance.IPN.GLTStart = start;
                            GARVATRODataModel.Instance.IPN.GLTEnd = end;

                            ipn.coachingScalePulseRate(pr, CoachCategory.CC_SPEED, out start, out end);

                            GARVATRODataModel.Instance.IPN.TTStart = start;
                            GARVATRODataModel.Instance.IPN.TTEnd = end;

                            // WithIPN is cleared while the result is filled and set again before
                            // the record is stored.
                            tu.TrainingRecord.WithIPN = false;
                            IPNTestResult res = tu.TrainingRecord.IPN;

                            res.PulseResult = pr;
                            res.BFResult = bf;
                            res.PowerResult = power;
                            // The seed is the truncated tick count, as on the ergometer.
                            res.RandomSeed = (int)DateTime.Now.Ticks;

                            tu.TrainingRecord.WithIPN = true;
                            tu.TrainingRecord.update();
                            tu.TrainingRecord.updateIPN();

                            return;
                        }
                    }
                }
            }
            else if (tu.Device.IsRower)
            {
                // The rower path controls a brake level; it has no cooldown handling and no
                // end-of-training test evaluation.
                DeviceRower device = (DeviceRower)tu.Device;

                int time = (int)device.getTime();

                double currentPower = device.getCurrentPower();

                // The rower's getPower value is handled as its brake level: it is published as
                // vkBrakeLevel and recorded as tdata.BrakeLevel.
                int power = (int)device.getPower();

                double distance = device.getDistance() / 1000.0;

                // The pulse is resolved the same way as on the other devices.
                int pulse = (int)device.getPulse();

                if (!GARVATRODataModel.Instance.StudioModus
                            && GARVATRODataModel.Instance.CurrentHeartRate != null)
                {
                    int hr = GARVATRODataModel.Instance.CurrentHeartRate.HeartRate;
                    if (hr > 0 || tu.UserData.HeartRateDeviceAsSingleSource)
                    {
                        pulse = hr;
                    }
                }

                double currentSpeed = device.getCurrentSpeed(false);
                double strokesPerMinute = device.getStrokesPerMinute();
                double strokes = device.getStrokes();
                double avPower = device.getAvPower();
                double maxPower = device.getMaxPower();

                if (_course.NoEnd)
                {
                    GARVATRODataModel.Instance.TrainingValues.clearAverage(
                        ValueKey.vkTime,
                        userIndex);
                }
                else if (!GARVATRODataModel.Instance.Settings.TargetDurationOn)
                {
                    // Remaining time is the end position minus the current position.
                    double timeRemaining = (_courseTargetPosition > -1 ? _courseTargetPosition : _course.getLengthFromStepLength())
                        - ((double)time + (_courseStartPosition > -1 ? _courseStartPosition : 0));

                    GARVATRODataModel.Instance.TrainingValues.setTimeAverage(
                        ValueKey.vkTime,
                        userIndex,
                        (int)timeRemaining);
                }

                GARVATRODataModel.Instance.UserPositions[userIndex].Distance
                    = (double)time + (_courseStartPosition > -1 ? _courseStartPosition : 0);
                GARVATRODataModel.Instance.UpdatePositionBindings();

                // Average power, maximum power, strokes and stroke rate are truncated to int for
                // display.
                GARVATRODataModel.Instance.TrainingValues.setIntValue(
                    ValueKey.vkAvPower,
                    userIndex,
                    (int)avPower);
                GARVATRODataModel.Instance.TrainingValues.setIntValue(
                    ValueKey.vkMaxPower,
                    userIndex,
                    (int)maxPower);
                GARVATRODataModel.Instance.TrainingValues.setIntValue(
                    ValueKey.vkStrokes,
                    userIndex,
                    (int)strokes);

                GARVATRODataModel.Instance.TrainingValues.setIntValue(
                    ValueKey.vkStrokesPerMinute,
                    userIndex,
                    (int)strokesPerMinute);

                GARVATRODataModel.Instance.TrainingValues.setIntValue(
                    ValueKey.vkBrakeLevel,
                    userIndex,
                    power);

                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(
                    ValueKey.vkDistance,
                    userIndex,
                    distance);

                // The remaining distance is published only while a target distance is active.
                if (GARVATRODataModel.Instance.Settings.TargetDistanceOn)
                {
                    GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(
                        ValueKey.vkDistance,
                        userIndex,
                        GARVATRODataModel.Instance.Settings.TargetDistance - distance);
                }
                else
                {
                    GARVATRODataModel.Instance.TrainingValues.clearAverage(
                        ValueKey.vkDistance,
                        userIndex);
                }
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(
                    ValueKey.vkSpeed,
                    userIndex,
                    currentSpeed);

                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(
                    ValueKey.vkCurrentSpeed,
                    userIndex,
                    currentSpeed);

                // The rower record carries brake level and stroke data in addition to distance and
                // speed.
                tdata.Distance = distance;
                tdata.BrakeLevel = power;
                tdata.Speed = currentSpeed;
                tdata.Strokes = (int)strokes;
                tdata.AvPower = avPower;
                tdata.MaxPower = maxPower;
                tdata.StrokesPerMinute = (int)strokesPerMinute;

                int pathIndex = _course.getPathIndex(
                       (double)time + (_courseStartPosition > -1 ? _courseStartPosition : 0.0));

                // The end condition matches the ergometer: off the course, or past a set target
                // position.
                if (pathIndex < 0 || _courseTargetPosition > -1
                        && (double)time + (_courseStartPosition > -1 ? _courseStartPosition : 0.0) > _courseTargetPosition) // position
                {
                    tu.endTraining();
                }
                else
                {
                    // In pulse mode the controller returns a brake level directly. This path has
                    // no restart handling after a stop and applies no user or norm limit before
                    // setting it.
                    if (baseIsPulse)
                    {

                        CoursePoint cp = _course.getPoint(0, pathIndex);
                        int targetPulse = (int)cp.Pulse;

                        if (tu.UserData.LimitPulse > 0 && targetPulse > tu.UserData.LimitPulse)
                        {
                            targetPulse = tu.UserData.LimitPulse;
                        }

                        tu.targetPulse().setTargetPulse(targetPulse);

                        tu.targetPulse().trigger(pulse, time);

                        int newPower = tu.targetPulse().getBrakeLevel();

                        device.setPower(newPower);

                        // The displayed pulse band is the target ±5.
                        GARVATRODataModel.Instance.Settings.ShowTargetPulseArea = true;
                        GARVATRODataModel.Instance.Settings.MinTargetPulse = targetPulse - 5;
                        GARVATRODataModel.Instance.Settings.MaxTargetPulse = targetPulse + 5;
                    }
                    else if (baseIsBrakeLevel)
                    {
                        CoursePoint cp = _course.getPoint(0, pathIndex);
                        // In brake-level mode, the current point's BrakeLevel is the load.
                        int power2 = cp.BrakeLevel;

                        if (_course.FixTargetPulse)
                        {
                            // With a fixed target pulse, the controller's brake level is written
                            // back into the course; after a stop it restarts at StartBrakeLevel
                            // unless StartWithLastValue is set.
                            tu.targetPulse().setTargetPulse(
                                    GARVATRODataModel.Instance.Settings.TargetPulseValue);
                            if (tu.DeviceWasStopped
                                && !GARVATRODataModel.Instance.Settings.StartWithLastValue)
                            {
                                tu.targetPulse().setBrakeLevel(
                                    GARVATRODataModel.Instance.Settings.StartBrakeLevel);
                            }
                            tu.targetPulse().trigger(pulse, time);
                            int newPower = tu.targetPulse().getBrakeLevel();

                            double len = (double)time + (_courseStartPosition > -1 ? _courseStartPosition : 0.0) - _course.getPoint(0, pathIndex).DistanceFromStart;

                            // Once at least 5 units into the point, a changed level splits the
                            // point at the rounded elapsed length and adds a new point; otherwise
                            // the current point is overwritten.
                            if (len >= 5 && power2 != newPower)
                            {
                                CoursePoint npc = _course.getPoint(0, pathIndex);
                                npc.StepLength = (double)System.Math.Round(len);
                                _course.replacePoint(pathIndex, npc);

                                CoursePoint cp2 = new CoursePoint();
                                cp2.BrakeLevel = newPower;
                                cp2.StepLength = DeviceWeight;
                                _course.addPoint(cp2);
                            }
                            else
                            {
                                CoursePoint npc = _course.getPoint(0, pathIndex);
                                npc.BrakeLevel = newPower;
                                _course.replacePoint(pathIndex, npc);
                            }

                            // Distances are recomputed and the change is flagged so that later
                            // calls and observers see the rewritten course.
                            _course.calculateDistances();
                            courseChanged = true;

                            GARVATRODataModel.Instance.TrainingCourseChanged = true;

                            // On the last point, within 5 units of its end, the course grows by a
                            // new point once the step length reaches 300, and otherwise by 5
                            // units.
                            if (pathIndex == _course.getNumberOfPoints(0) - 1)
                            {
                                double len2 = (double)time + (_courseStartPosition > -1 ? _courseStartPosition : 0.0) - _course.getPoint(0, pathIndex).DistanceFromStart;

                                if (len2 >= _course.getPoint(0, pathIndex).StepLength - 5)
                                {
                                    // power2 takes the controller's level here, so that level is
                                    // applied in this call instead of the value read from the
                                    // course.
                                    power2 = tu.targetPulse().getBrakeLevel();

                                    CoursePoint cpn = _course.getPoint(0, pathIndex);

                                    if (cpn.StepLength >= 300) // max. Einzellänge 300 m
                                    {
                                        CoursePoint cpn2 = new CoursePoint();
                                        cpn2.BrakeLevel = power2;
                                        cpn2.StepLength = DeviceWeight;
                                        _course.addPoint(cpn2);
                                    }
                                    else
                                    {
                                        cpn.StepLength += 5;
                                        _course.replacePoint(pathIndex, cpn);
                                    }

                                    _course.calculateDistances();
                                    courseChanged = true;

                                    GARVATRODataModel.Instance.TrainingCourseChanged = true;
                                }
                            }
                        }

                        // The course's brake level is set without a user or norm limit and
                        // recorded as this step's target.
                        device.setPower(power2);

                        tdata.TargetPower = power2;
                    }
                }

            }
        }
    }
}
