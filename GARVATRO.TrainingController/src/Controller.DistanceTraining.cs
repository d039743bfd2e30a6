/*
 * Run one update tick of distance-based course training for a single user, with one method for
 * ergometers and pitch crosstrainers and one for treadmills. Each works out the user's distance by
 * extrapolating from the previous speed sample and snapping to the device's own distance whenever
 * that grows. It then publishes remaining distance, estimated remaining time and course position
 * to the shared data model. Next it looks up the course point at that position and drives the
 * device's target power or speed, and its pitch. State carried between ticks lives on the device
 * (LastSpeed, HeightDistance, LastDistance) and in controller fields such as the cooldown values
 * and courseChanged. Endless courses are lengthened at their last point so the user never runs off
 * the end.
 */
using System;
using System.Linq;
using PELLERIX.CommonPCL;
using GARVATRO.Device;
using GARVATRO.DataModel;
using GARVATRO.CourseManager;
using GARVATRO.Database;
using static GARVATRO.Database.Common;

namespace GARVATRO.TrainingController
{
    public partial class Controller : PropertyNotifyBase, IDisposable
    {
        #region calculate training (speed, steps and power)
        /// <summary>
        /// Ergometer tick: the exact-type check means only DeviceErgoMeter and
        /// DevicePitchCrosstrainer instances are handled, and any other device leaves this method
        /// without effect. Distances here are in km, and are multiplied by 1000 wherever the course
        /// or UserPositions need metres.
        /// </summary>
        private void calculatePowerDistanceTraining(TrainingUser tu, int userIndex, TrainingData tdata)
        {
            if (tu.Device.GetType() == typeof(DeviceErgoMeter) || tu.Device.GetType() == typeof(DevicePitchCrosstrainer))
            {
                DeviceErgoMeter d = (DeviceErgoMeter)tu.Device;
                DevicePitchCrosstrainer pd = null;
                if (tu.Device.GetType() == typeof(DevicePitchCrosstrainer))
                    pd = (DevicePitchCrosstrainer)tu.Device;

                d.setSpeedOverride(-1);

                int time = (int)d.getTime();
                int power = (int)(int)d.getCurrentPower();
                int target = (int)d.getPower();

                double distance = d.getDistance() / 1000;
                double speed = d.getCurrentSpeed(false);
                
                // After recovery, a measured power more than 10 W above target is reported as the
                // target. The flag clears on the first sample within that margin. Example: target
                // 100, power 115 gives 100; power 108 clears the flag and keeps 108.
                if (tu.WasInRecovery)
                {
                    if (power > target + 10)
                    {
                        power = target;
                    }
                    else
                    {
                        tu.WasInRecovery = false;
                    }
                }

                // LastSpeed is in km/h; dividing by 3.6 gives m/s, so with TimeDiff in
                // seconds the step below adds kilometres. Example: 18 km/h for 500 ms adds 5
                // m/s * 0.5 s = 2.5 m = 0.0025 km.
                double lastSpeedMS = d.LastSpeed / 3.6;

                // Between device distance updates, the position advances from the previous tick's
                // speed. The speed read now is stored for use on the next tick.
                double heightDistance = d.HeightDistance + lastSpeedMS * tu.TimeDiff / 1000;
                d.LastSpeed = speed;
                d.HeightDistance = heightDistance;

                // Once the device distance moves past the last value seen, it replaces the
                // extrapolated value, so the estimate cannot drift further than one device update.
                if (distance > d.LastDistance)
                {
                    d.HeightDistance = distance;
                    heightDistance = distance;
                    d.LastDistance = distance;
                }


                // An endless course has no remaining distance or time to show, so both averages
                // are cleared.
                if (_course.NoEnd)
                {
                    GARVATRODataModel.Instance.TrainingValues.clearAverage(ValueKey.vkTime, userIndex);
                    GARVATRODataModel.Instance.TrainingValues.clearAverage(ValueKey.vkDistance, userIndex);
                }
                else
                {
                    // Remaining km are the target position, or else the course length, minus the
                    // absolute position (start offset plus distance). Example: course 5000 m, no
                    // offsets, 1.2 km ridden gives 3.8 km. At an average of 19 km/h that is 3.8 /
                    // 19 * 3600 = 720 s, floored at 0.
                    double dif = (_courseTargetPosition > -1 ? _courseTargetPosition : (_course.getLengthFromStepLength() / 1000)) - (heightDistance + (_courseStartPosition > -1 ? _courseStartPosition : 0));
                    if (!GARVATRODataModel.Instance.Settings.TargetDurationOn)
                        GARVATRODataModel.Instance.TrainingValues.setTimeAverage(ValueKey.vkTime, userIndex, Math.Max(0, (int)Math.Round(dif / tu.SpeedAvMinMax.Average * 3600)));
                    GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(ValueKey.vkDistance, userIndex, dif);
                }

                //set position values
                GARVATRODataModel.Instance.UserPositions[userIndex].Distance = (heightDistance + (_courseStartPosition > -1 ? _courseStartPosition : 0)) * 1000;
                GARVATRODataModel.Instance.UpdatePositionBindings();

                // vkPower shows the target, while tdata.Power below receives the measured,
                // possibly recovery-clamped, value.
                GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkPower, userIndex, (int)target);
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkDistance, userIndex, heightDistance);
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkSpeed, userIndex, speed);
                // value from device
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkCurrentSpeed, userIndex, speed);
                tdata.Distance = heightDistance;
                tdata.Power = power;
                tdata.Speed = speed;

                if (pd != null)
                {
                    // Measured and target pitch are recorded only when the device is a pitch
                    // crosstrainer.
                    double grade = pd.getCurrentPitch();
                    tdata.Grade = grade;


                    double target_grade = pd.getPitch();
                    GARVATRODataModel.Instance.TrainingValues.setPercentValue(ValueKey.vkPitch, userIndex, target_grade);
                    //value from device
                    GARVATRODataModel.Instance.TrainingValues.setPercentValue(ValueKey.vkCurrentPitch, userIndex, grade);
                }

                // Cooldown ramps the power down instead of following the course; inCooldown and
                // the cooldown fields are set outside this method.
                if (inCooldown)
                {
                    // At most once per 2 units of device time, the ramp value drops by 5 W and is
                    // capped by the user's cross or normal limit and by normMaxPower.
                    if (time - coolDownLastTime >= 2)
                    {
                        coolDownCurrentPower -= 5;
                        double newPower = coolDownCurrentPower;

                        if (d.isCrossErgo())
                        {
                            if (tu.UserData.LimitPowerCross > 0 && newPower > tu.UserData.LimitPowerCross)
                                newPower = tu.UserData.LimitPowerCross;
                        }
                        else
                        {
                            if (tu.UserData.LimitPower > 0 && newPower > tu.UserData.LimitPower)
                                newPower = tu.UserData.LimitPower;
                        }

                        if (normMaxPower > 0 && newPower > normMaxPower)
                            newPower = normMaxPower;

                        // The comparison uses the ramp value, not the capped one. Example:
                        // CoolDownTarget 50, ramp 55 then 50 sets the device to 50; at 45 nothing
                        // is sent, so the device stays at 50. The step timestamp still advances.
                        if (coolDownCurrentPower >= GARVATRODataModel.Instance.Settings.CoolDownTarget)
                        {
                            d.setPower(newPower);
                            tdata.TargetPower = (int)newPower;
                        }

                        coolDownLastTime = time;
                        tu.CoolDownValue.End = time;
                    }

                    // The whole session ends once the time since coolDownStartTime reaches
                    // coolDownDuration.
                    if ((coolDownDuration - (time - coolDownStartTime)) <= 0)
                    {
                        tu.endTraining();
                        inCooldown = false;
                    }
                }
                else
                {
                    // Get course position by distance from start of this course
                    int coursePos = _course.getPathIndex((heightDistance + (_courseStartPosition > -1 ? _courseStartPosition : 0)) * 1000);

                    // A negative index or a position past the target ends training and returns
                    // before any power, RPM or pitch is set.
                    if (coursePos < 0 || (_courseTargetPosition > -1 && (heightDistance + (_courseStartPosition > -1 ? _courseStartPosition : 0)) > _courseTargetPosition))
                    {
                        tu.endTraining();
                        return;
                    }

                    // this is the limit of the given performance
                    int maxPower = (int)_course.getPoint(0, coursePos).Watt;

                    if (d.isCrossErgo()) {
                        if (tu.UserData.LimitPowerCross > 0 && maxPower > tu.UserData.LimitPowerCross)
                            maxPower = tu.UserData.LimitPowerCross;
                    }
                    else {
                        if (tu.UserData.LimitPower > 0 && maxPower > tu.UserData.LimitPower)
                            maxPower = tu.UserData.LimitPower;
                    }

                    if (normMaxPower > 0 && maxPower > normMaxPower)
                        maxPower = normMaxPower;

                    d.setPower(maxPower); // Set watt value at actual position of course trail
                    tdata.TargetPower = maxPower;


                    // The RPM band is shown only when the current point has both a positive
                    // minimum and a positive maximum. Otherwise it is hidden, and settings are
                    // untouched on courses without such points.
                    if (_course.AnyPointsWithMinMaxRPM)
                    {
                        int minRPM = _course.getPoint(0, coursePos).MinRPM;
                        int maxRPM = _course.getPoint(0, coursePos).MaxRPM;
                        if (minRPM > 0 && maxRPM > 0)
                        {
                            GARVATRODataModel.Instance.Settings.ShowTargetRPMArea = true;
                            GARVATRODataModel.Instance.Settings.MinTargetRPM = minRPM;
                            GARVATRODataModel.Instance.Settings.MaxTargetRPM = maxRPM;
                        }
                        else
                            GARVATRODataModel.Instance.Settings.ShowTargetRPMArea = false;
                    }

                    // The -999 marker stays in place unless the device can pitch, and it decides
                    // below whether a new endless-course point copies an inclination.
                    double inclination = -999; // No inclination
                    if (pd != null)
                    {
                        inclination = _course.getPoint(0, coursePos).Inclination;
                        pd.setPitch(inclination);
                    }


                    // Endless course: at the last point, extend once the distance into it reaches
                    // its StepLength minus 50 m. Example: point at 4000 m with StepLength 200,
                    // position 4150 m gives 150 >= 150, so it extends.
                    if (_course.NoEnd)
                    {
                        // Check whether the actual position in the course is the last one in the array
                        if (coursePos == _course.getNumberOfPoints(0) - 1)
                        {
                            // Check whether the stride has been passed, then extend the course
                            if ((heightDistance + (_courseStartPosition > -1 ? _courseStartPosition : 0)) * 1000 - _course.getPoint(0, coursePos).DistanceFromStart >= _course.getPoint(0, coursePos).StepLength - 50)
                            {
                                // A last point of 3000 m or more gets a new 100 m point appended
                                // with the already capped power. A shorter one grows by 50 m.
                                // calculateDistances then rebuilds DistanceFromStart, and both
                                // flags report the change.
                                CoursePoint kp = _course.getPoint(0, coursePos);
                                // Last course position is too long, split them in two steps
                                if (kp.StepLength >= 3000)
                                {
                                    CoursePoint kpp = new CoursePoint
                                    {
                                        StepLength = 100
                                    };
                                    // Just copy inclination if there is one
                                    if (inclination > -999)
                                        kpp.Inclination = inclination;
                                    kpp.Watt = (int)maxPower;
                                    _course.addPoint(kpp);
                                }
                                // Otherwise add 50 meter to the end of the course
                                else
                                {
                                    kp.StepLength += 50;
                                    _course.replacePoint(coursePos, kp);
                                }

                                _course.calculateDistances();
                                courseChanged = true;
                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Treadmill tick, chosen by IsTreadmill rather than exact type. It follows the ergometer
        /// flow, but drives speed and incline and has no recovery or cooldown handling.
        /// </summary>
        private void calculateSpeedDistanceTraining(TrainingUser tu, int userIndex, TrainingData tdata)
        {
            if (tu.Device.IsTreadmill)
            {
                DeviceLaufband d = (DeviceLaufband)tu.Device;

                double time = d.getTime();
                double speed = d.getCurrentSpeed(false);
                double target = d.getSpeed();
                double grade = d.getCurrentPitch();
                double target_grade = d.getPitch();
                double distance = d.getDistance() / 1000;

                tdata.Speed = speed;
                tdata.Grade = grade;


                // Same extrapolation as the ergometer: km/h to m/s, times TimeDiff in s, divided
                // by 1000 gives km.
                double lastSpeedMS = d.LastSpeed / 3.6;

                double heightDistance = d.HeightDistance + lastSpeedMS * tu.TimeDiff / 1000;
                d.LastSpeed = speed;
                d.HeightDistance = heightDistance;

                // As with the ergometer, the device distance overrides the extrapolation as soon
                // as it grows.
                if (distance > d.LastDistance)
                {
                    d.HeightDistance = distance;
                    heightDistance = distance;
                    d.LastDistance = distance;
                }
                tdata.Distance = heightDistance;

                if (_course.NoEnd)
                {
                    GARVATRODataModel.Instance.TrainingValues.clearAverage(ValueKey.vkTime, userIndex);
                    GARVATRODataModel.Instance.TrainingValues.clearAverage(ValueKey.vkDistance, userIndex);
                }
                else
                {
                    // Same remaining-distance and time estimate as the ergometer: km left divided
                    // by average km/h, times 3600, gives seconds.
                    double dif = (_courseTargetPosition > -1 ? _courseTargetPosition : (_course.getLengthFromStepLength() / 1000)) - (heightDistance + (_courseStartPosition > -1 ? _courseStartPosition : 0));
                    if(!GARVATRODataModel.Instance.Settings.TargetDurationOn)
                        GARVATRODataModel.Instance.TrainingValues.setTimeAverage(ValueKey.vkTime, userIndex, Math.Max(0, (int)Math.Round(dif / tu.SpeedAvMinMax.Average * 3600)));
                    GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(ValueKey.vkDistance, userIndex, dif);
                }

                //set position values
                GARVATRODataModel.Instance.UserPositions[userIndex].Distance =(heightDistance + (_courseStartPosition > -1 ? _courseStartPosition : 0)) * 1000;
                GARVATRODataModel.Instance.UpdatePositionBindings();

                //set training values
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkSpeed, userIndex, target);
                // value from device
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkCurrentSpeed, userIndex, speed);

                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkDistance, userIndex, heightDistance);
                GARVATRODataModel.Instance.TrainingValues.setPercentValue(ValueKey.vkPitch, userIndex, target_grade);
                // value from device
                GARVATRODataModel.Instance.TrainingValues.setPercentValue(ValueKey.vkCurrentPitch, userIndex, grade);


                int coursePos = _course.getPathIndex((heightDistance + (_courseStartPosition > -1 ? _courseStartPosition : 0)) * 1000);

                // The course is followed only while the index is valid and the position is still
                // short of any target position. Otherwise training ends.
                if (coursePos > -1 && (_courseTargetPosition < 0 || (heightDistance + (_courseStartPosition > -1 ? _courseStartPosition : 0)) < _courseTargetPosition))
                {
                    double maxSpeed = _course.getPoint(0, coursePos).Speed;
                    double maxIncl = _course.getPoint(0, coursePos).Inclination;

                    // Only speed is capped by the user's limit. The point's inclination is sent
                    // unchanged.
                    if (tu.UserData.LimitSpeed > 0 && maxSpeed > tu.UserData.LimitSpeed)
                        maxSpeed = tu.UserData.LimitSpeed;

                    d.setSpeed(maxSpeed);
                    d.setPitch(maxIncl);
                    
                    // Endless treadmill course: extension triggers within 15 m of the end of the
                    // last point. A point of 1000 m or more gets a 50 m point appended, copying
                    // the capped speed and the inclination; a shorter one grows by 50 m.
                    if (_course.NoEnd)
                    {
                        // Check whether the actual position in the course is the last one in the array
                        if (coursePos == _course.getNumberOfPoints(0) - 1)
                        {
                            // Check whether the stride has been passed, then extend the course
                            if ((heightDistance + (_courseStartPosition > -1 ? _courseStartPosition : 0)) * 1000 - _course.getPoint(0, coursePos).DistanceFromStart >= _course.getPoint(0, coursePos).StepLength - 15)
                            {
                                CoursePoint kp = _course.getPoint(0, coursePos);
                                // Last course position is too long, split them in two steps
                                if (kp.StepLength >= 1000)
                                {
                                    CoursePoint kpp = new CoursePoint
                                    {
                                        StepLength = 50,
                                        Inclination = maxIncl,
                                        Speed = maxSpeed
                                    };
                                    _course.addPoint(kpp);
                                }
                                // Otherwise add 50 meter to the end of the course
                                else
                                {
                                    kp.StepLength += 50;
                                    _course.replacePoint(coursePos, kp);
                                }

                                // Recompute DistanceFromStart so the next getPathIndex sees the
                                // longer course.
                                _course.calculateDistances();

                                courseChanged = true;
                                GARVATRODataModel.Instance.TrainingCourseChanged = true;
                            }
                        }
                    }
                }
                else
                    tu.endTraining();
            } //Treadmill
        }
        #endregion
    }
}
