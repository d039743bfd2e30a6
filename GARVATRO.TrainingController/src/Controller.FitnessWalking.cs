/*
 * Runs one update tick for one user on course-driven equipment. One method handles ergometers and
 * pitch crosstrainers, the other treadmills. Each reads the device's current values and publishes
 * them to the shared data model's training values and user positions. Each copies them into the
 * TrainingData record, then finds the course point at the current course position (elapsed time
 * plus the resume offset in _courseStartPosition). It sends that point's target power, or speed
 * and incline, back to the device, capped by user and norm limits. Both end training once the
 * position leaves the course or passes _courseTargetPosition, and both extend endless courses when
 * the last point is nearly used up.
 */
using System;

using static GARVATRO.Database.Common;
using GARVATRO.Database;

using GARVATRO.DataModel;

using GARVATRO.Device;

using GARVATRO.CourseManager;
using GARVATRO.OnlineClient;

using PELLERIX.CommonPCL;
using WMGeo;

namespace GARVATRO.TrainingController
{
    public partial class Controller : PropertyNotifyBase, IDisposable
    {
        /**
         * Calculate training for device based fitness devices (bicycle, crosstrainer, ergo).
         */
        private void calculateFitnessTraining(TrainingUser tu, int userIndex, TrainingData tdata)
        {
            // Exact type comparison is used, so a device type derived from either of these two
            // does not enter this branch and nothing is calculated for it.
            if (tu.Device.GetType() == typeof(DeviceErgoMeter) || tu.Device.GetType() == typeof(DevicePitchCrosstrainer))
            {
                // The cast runs for both accepted types, so pitchDevice is set only in the
                // crosstrainer case and is later used as the flag for whether incline handling
                // runs.
                DeviceErgoMeter ergoDevice = (DeviceErgoMeter)tu.Device;
                DevicePitchCrosstrainer pitchDevice = null;

                if (tu.Device.GetType() == typeof(DevicePitchCrosstrainer))
                {
                    pitchDevice = (DevicePitchCrosstrainer)tu.Device;
                }

                // The override is reset to -1 on every tick before any value is read.
                ergoDevice.setSpeedOverride(-1d);

                // Time, power and distance are truncated to int where cast. The integer time is
                // then used as the position along the course.
                int time = (int)ergoDevice.getTime();
                int power = (int)ergoDevice.getCurrentPower();
                int targetPower = (int)ergoDevice.getPower();
                double distance = ergoDevice.getDistance() / 1000;
                double speed = ergoDevice.getCurrentSpeed(false);

                // While the user is flagged as coming out of recovery, a measured power more than
                // 10 W above target is reported as the target instead. For example, with target
                // 150, a reading of 165 is stored as 150. A reading of 158 clears the flag and is
                // kept, and from then on raw readings pass through.
                if (tu.WasInRecovery)
                {
                    if (power > targetPower + 10)
                    {
                        power = targetPower;
                    }
                    else
                    {
                        tu.WasInRecovery = false;
                    }
                }

                // set these values only if the REMAINING length of the course is displayed
                // otherwise we clear the value
                if (_course.NoEnd)
                {
                    GARVATRODataModel.Instance.TrainingValues.clearAverage(ValueKey.vkTime, userIndex);
                }
                else if (!GARVATRODataModel.Instance.Settings.TargetDurationOn)
                {
                    // Remaining course is the target position, or the full course length when no
                    // target is set, minus the current course position. For example, length 1800,
                    // resumed at 600 and time 300 gives 1800 - 900 = 900.
                    double remainder = (_courseTargetPosition > -1 ? _courseTargetPosition : _course.getLengthFromStepLength()) - (time + (_courseStartPosition > -1 ? _courseStartPosition : 0));
                    GARVATRODataModel.Instance.TrainingValues.setTimeAverage(ValueKey.vkTime, userIndex, (int)remainder);
                }

                // Update current distance in course.
                // This is the sum of the distance already recorded in current training + the position from where
                // course training was resumed.
                GARVATRODataModel.Instance.UserPositions[userIndex].Distance = time + (_courseStartPosition > -1 ? _courseStartPosition : 0);
                // Bindings are refreshed only after the position is written, so listeners see the
                // new distance on this tick.
                GARVATRODataModel.Instance.UpdatePositionBindings();

                // Base values are available here. Simple distance calculation is also
                // possible without path being available!
                GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkPower, userIndex, targetPower);

                // Distance traveled
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkDistance, userIndex, distance);

                // set the value for course remaining distance
                if (GARVATRODataModel.Instance.Settings.TargetDistanceOn)
                {
                    GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(ValueKey.vkDistance, userIndex, GARVATRODataModel.Instance.Settings.TargetDistance - distance);
                }
                else
                {
                    GARVATRODataModel.Instance.TrainingValues.clearAverage(ValueKey.vkDistance, userIndex);
                }

                // Current speed
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkCurrentSpeed, userIndex, speed);
                // The measured speed is written to both the current and the regular speed keys.
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkSpeed, userIndex, speed);

                tdata.Distance = distance;
                // tdata.Power holds the possibly recovery-adjusted power, not necessarily the raw
                // reading.
                tdata.Power = (int)power;
                tdata.Speed = speed;

                // Incline is read and published only for the pitch crosstrainer. For plain
                // ergometers tdata.Grade is left untouched.
                if (pitchDevice != null)
                {
                    double currentGrade = pitchDevice.getCurrentPitch();
                    double targetGrade = pitchDevice.getPitch();

                    tdata.Grade = currentGrade;

                    GARVATRODataModel.Instance.TrainingValues.setPercentValue(ValueKey.vkPitch, userIndex, targetGrade);
                    GARVATRODataModel.Instance.TrainingValues.setPercentValue(ValueKey.vkCurrentPitch, userIndex, currentGrade);
                }

                // During cool-down the course is not followed. Power is stepped down instead, and
                // training ends when the cool-down duration has elapsed.
                if (inCooldown)
                {
                    // For example, starting at 100 W with a cool-down target of 80, power goes 95,
                    // 90, 85, 80 at two-second steps. The next step reaches 75, which falls below
                    // 80, so the device keeps 80.
                    if (time - coolDownLastTime >= 2) // decrease every 2 seconds
                    {
                        coolDownCurrentPower -= 5;
                        double newPower = coolDownCurrentPower;

                        if (tu.Device.isCrossErgo())
                        {
                            if (tu.UserData.LimitPowerCross > 0 && newPower > tu.UserData.LimitPowerCross)
                            {
                                newPower = tu.UserData.LimitPowerCross;
                            }
                        }
                        else
                        {
                            if (tu.UserData.LimitPower > 0 && newPower > tu.UserData.LimitPower)
                            {
                                newPower = tu.UserData.LimitPower;
                            }
                        }

                        // The norm cap is applied after the user limit, so the smaller of the two
                        // positive limits wins.
                        if (normMaxPower > 0 && newPower > normMaxPower)
                        {
                            newPower = normMaxPower;
                        }

                        // Do not modify power if it has been falling below the (power) limit!
                        if (coolDownCurrentPower >= GARVATRODataModel.Instance.Settings.CoolDownTarget)
                        {
                            ergoDevice.setPower(newPower);
                            tdata.TargetPower = (int)newPower;
                        }

                        // The timestamp advances only when a step was taken, so the two-second
                        // spacing is measured from the last decrement.
                        coolDownLastTime = time;

                        // Update TrainingValue for Cool Down.
                        // This is used later to easily determine the cool down duration / start time.
                        TrainingCoolDown coolDownValue = tu.CoolDownValue;
                        // Extending End each step makes the cool-down record span from its start
                        // to the latest decrement.
                        coolDownValue.End = time;
                    }

                    // The check runs every tick, not only on decrement ticks, so training stops on
                    // the first tick at or past coolDownStartTime + coolDownDuration.
                    if (coolDownDuration - (time - coolDownStartTime) <= 0)
                    {
                        // Cool down finished, training over.
                        tu.endTraining();
                        inCooldown = false;
                        return;
                    }
                }
                else
                {
                    // A negative index means the course position lies outside the course. That is
                    // handled together with overrunning an explicit target position.
                    int pointIndex = _course.getPathIndex(time + (_courseStartPosition > -1 ? _courseStartPosition : 0));

                    if (pointIndex < 0 || (_courseTargetPosition > -1 && time + (_courseStartPosition > -1 ? _courseStartPosition : 0) > _courseTargetPosition))
                    {
                        // End training and leave method if out of index.
                        tu.endTraining();
                        return;
                    }

                    // Only path 0 of the course is used. The point's Watt is truncated to int
                    // before limits are applied.
                    int newPower = (int)_course.getPoint(0, pointIndex).Watt;

                    if (tu.Device.isCrossErgo())
                    {
                        if (tu.UserData.LimitPowerCross > 0 && newPower > tu.UserData.LimitPowerCross)
                        {
                            newPower = tu.UserData.LimitPowerCross;
                        }
                    }
                    else
                    {
                        if (tu.UserData.LimitPower > 0 && newPower > tu.UserData.LimitPower)
                        {
                            newPower = tu.UserData.LimitPower;
                        }
                    }

                    if (normMaxPower > 0 && newPower > normMaxPower)
                    {
                        newPower = normMaxPower;
                    }

                    ergoDevice.setPower(newPower);
                    tdata.TargetPower = newPower;

                    // The RPM band is shown only when the current point has both bounds above
                    // zero. A point with only one bound hides the band.
                    if (_course.AnyPointsWithMinMaxRPM)
                    {
                        int minRPM = _course.getPoint(0, pointIndex).MinRPM;
                        int maxRPM = _course.getPoint(0, pointIndex).MaxRPM;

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

                    // -999 marks that no incline was taken from the course. Without this marker, a
                    // new point added below for a plain ergometer would receive an incline it
                    // never had.
                    double newPitch = -999d;

                    if (pitchDevice != null)
                    {
                        newPitch = _course.getPoint(0, pointIndex).Inclination;
                        pitchDevice.setPitch(newPitch);
                    }

                    // For endless courses, reaching the last point triggers extension once the
                    // position is within 5 of that point's end. For example, with
                    // DistanceFromStart 1200 and StepLength 120, the extension starts at position
                    // 1315.
                    if (_course.NoEnd && pointIndex == _course.getNumberOfPoints(0) - 1)
                    {
                        // only add a new point once the current point is about to end
                        if (time + (_courseStartPosition > -1 ? _courseStartPosition : 0) - _course.getPoint(0, pointIndex).DistanceFromStart >= _course.getPoint(0, pointIndex).StepLength - 5)
                        {
                            CoursePoint lastCoursePoint = _course.getPoint(0, pointIndex);
                            // Short last points are lengthened by 5 on each tick while the
                            // condition holds. Once they reach 300, a new point is appended
                            // instead, carrying the current power and incline.
                            if (lastCoursePoint.StepLength >= 300)
                            {
                                CoursePoint newPoint = new CoursePoint();
                                newPoint.StepLength = DeviceWeight;
                                if (newPitch > -999)
                                {
                                    newPoint.Inclination = newPitch;
                                }
                                newPoint.Watt = newPower;
                                _course.addPoint(newPoint);
                            }
                            else
                            {
                                lastCoursePoint.StepLength += 5;
                                _course.replacePoint(pointIndex, lastCoursePoint);
                            }
                            // Distances are recomputed after either change so that getPathIndex
                            // and DistanceFromStart match the edited points. The flags tell other
                            // code the course was modified.
                            _course.calculateDistances();
                            courseChanged = true;
                            GARVATRODataModel.Instance.TrainingCourseChanged = true;
                        }
                    }
                }
            }
        }

        /**
         * Calculate training for device based walking devices (treadmill).
         */
        private void calculateWalkingTraining(TrainingUser tu, int userIndex, TrainingData tdata)
        {
            // IsTreadmill decides the branch, and the device is then cast directly to
            // DeviceLaufband.
            if (tu.Device.IsTreadmill)
            {
                DeviceLaufband treadmillDevice = (DeviceLaufband)tu.Device;
                int time = (int)treadmillDevice.getTime();
                double speed = treadmillDevice.getCurrentSpeed(false);
                double targetSpeed = treadmillDevice.getSpeed();
                double incl = treadmillDevice.getCurrentPitch();
                double targetIncl = treadmillDevice.getPitch();
                // Unlike the fitness branch, there is no recovery adjustment and no cool-down
                // here. Measured values go straight into tdata.
                double distance = treadmillDevice.getDistance() / 1000;

                tdata.Distance = distance;
                tdata.Speed = speed;
                tdata.Grade = incl;

                // set these values only if the REMAINING length of the course is displayed
                // otherwise we clear the value
                if (_course.NoEnd)
                {
                    GARVATRODataModel.Instance.TrainingValues.clearAverage(ValueKey.vkTime, userIndex);
                }
                else if (!GARVATRODataModel.Instance.Settings.TargetDurationOn)
                {
                    // This uses the same remaining-course calculation as the fitness branch. For
                    // example, a target position of 1200 with no resume offset and time 450 shows
                    // 750.
                    double remainder = (_courseTargetPosition > -1 ? _courseTargetPosition : _course.getLengthFromStepLength()) - (time + (_courseStartPosition > -1 ? _courseStartPosition : 0));
                    GARVATRODataModel.Instance.TrainingValues.setTimeAverage(ValueKey.vkTime, userIndex, (int)remainder);
                }

                // Update current distance in course.
                // This is the sum of the distance already recorded in current training + the position from where
                // course training was resumed.
                GARVATRODataModel.Instance.UserPositions[userIndex].Distance = time + (_courseStartPosition > -1 ? _courseStartPosition : 0);
                GARVATRODataModel.Instance.UpdatePositionBindings();

                // Base values are available here. Simple distance calculation is also
                // possible without path being available!
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkCurrentSpeed, userIndex, targetSpeed);
                // vkCurrentSpeed receives the device's target speed, while vkSpeed receives the
                // measured speed.
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkSpeed, userIndex, speed);
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkDistance, userIndex, distance);

                // set the value for course remaining distance
                if (GARVATRODataModel.Instance.Settings.TargetDistanceOn)
                {
                    GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(ValueKey.vkDistance, userIndex, GARVATRODataModel.Instance.Settings.TargetDistance - distance);
                }
                else
                {
                    GARVATRODataModel.Instance.TrainingValues.clearAverage(ValueKey.vkDistance, userIndex);
                }

                GARVATRODataModel.Instance.TrainingValues.setPercentValue(ValueKey.vkPitch, userIndex, targetIncl);
                GARVATRODataModel.Instance.TrainingValues.setPercentValue(ValueKey.vkCurrentPitch, userIndex, incl);

                int pointIndex = _course.getPathIndex(time + (_courseStartPosition > -1 ? _courseStartPosition : 0));

                // The condition is the inverse of the fitness branch's stop test, except that
                // reaching _courseTargetPosition exactly already ends training here.
                if (pointIndex > -1 && (_courseTargetPosition < 0 || time + (_courseStartPosition > -1 ? _courseStartPosition : 0) < _courseTargetPosition))
                {
                    double newSpeed = _course.getPoint(0, pointIndex).Speed;
                    double newInclin = _course.getPoint(0, pointIndex).Inclination;

                    // The user speed limit and then the norm limit are applied, each only when
                    // positive. Incline is passed to the device without any cap.
                    if (tu.UserData.LimitSpeed > 0 && newSpeed > tu.UserData.LimitSpeed)
                    {
                        newSpeed = tu.UserData.LimitSpeed;
                    }

                    if (normMaxSpeed > 0 && newSpeed > normMaxSpeed)
                    {
                        newSpeed = normMaxSpeed;
                    }

                    treadmillDevice.setSpeed(newSpeed);
                    treadmillDevice.setPitch(newInclin);

                    // This uses the same endless-course extension rule as the fitness branch,
                    // except that the new point always takes the current speed and incline.
                    if (_course.NoEnd && pointIndex == _course.getNumberOfPoints(0) - 1)
                    {
                        // only add a new point once the current point is about to end
                        if (time + (_courseStartPosition > -1 ? _courseStartPosition : 0) - _course.getPoint(0, pointIndex).DistanceFromStart >= _course.getPoint(0, pointIndex).StepLength - 5)
                        {
                            CoursePoint lastCoursePoint = _course.getPoint(0, pointIndex);
                            if (lastCoursePoint.StepLength >= 300)
                            {
                                CoursePoint newPoint = new CoursePoint();
                                newPoint.StepLength = DeviceWeight;
                                newPoint.Inclination = newInclin;
                                newPoint.Speed = newSpeed;
                                _course.addPoint(newPoint);
                            }
                            else
                            {
                                // The point is edited as a local copy and written back with
                                // replacePoint before distances are recalculated.
                                lastCoursePoint.StepLength += 5;
                                _course.replacePoint(pointIndex, lastCoursePoint);
                            }
                            _course.calculateDistances();
                            courseChanged = true;
                            GARVATRODataModel.Instance.TrainingCourseChanged = true;
                        }
                    }
                }
                else
                {
                    // end training
                    // Leave method if out of index.
                    tu.endTraining();
                    return;
                }
            }
        }
    }
}
