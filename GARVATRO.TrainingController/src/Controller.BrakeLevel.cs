/*
 * Drives a rower's training from a course whose positions are counted in elapsed time plus an
 * optional start offset. Each call reads the rower's readings, writes them into the shared data
 * model for display and into the training record, then looks up the current course point. Past the
 * course end or the stop point the training ends; otherwise the point's brake level is sent to the
 * device. For courses without an end, the last step keeps being lengthened or a new one is
 * appended, so a path point is always found.
 */
namespace GARVATRO.TrainingController
{
    using Database;
    using static GARVATRO.Database.Common;
    using Device;
    using DataModel;
    using CourseManager;
    using PELLERIX.CommonPCL;
    using System;

    public partial class Controller : PropertyNotifyBase, IDisposable
    {
        /// <summary>
        /// Does nothing unless the user's device is a rower.
        /// </summary>
        private void calculateBrakeLevelTraining(TrainingUser tu, int userIndex, TrainingData tdata)
        {
            if (tu.Device.IsRower)
            {
                var device = (DeviceRower)tu.Device;
                int timeCount = (int)device.getTime();
                device.getCurrentPower();
                int brakeLevel = (int)device.getPower();
                // The device distance is divided by 1000 before it is shown, compared with the
                // target and stored.
                double distance = device.getDistance() / 1000;
                double speed = device.getCurrentSpeed(false);
                double strokesPerMinute = device.getStrokesPerMinute();
                double strokes = device.getStrokes();
                double avPower = device.getAvPower();
                double maxPower = device.getMaxPower();
                
                // Without an end there is no remaining time, so it is cleared. Otherwise remaining
                // time is the stop point or course length minus the position: with no stop point,
                // length 600, start offset 100 and 50 elapsed, this gives 450.
                if (_course.NoEnd)
                {
                    GARVATRODataModel.Instance.TrainingValues.clearAverage(ValueKey.vkTime, userIndex);
                }
                else if (!GARVATRODataModel.Instance.Settings.TargetDurationOn)
                {
                    // Set max coursetime to end or stop point
                    double _timeToStop = (_courseTargetPosition > -1 ? _courseTargetPosition : _course.getLengthFromStepLength()) - (timeCount + (_courseStartPosition > -1 ? _courseStartPosition : 0));
                    GARVATRODataModel.Instance.TrainingValues.setTimeAverage(ValueKey.vkTime, userIndex, (int)_timeToStop);
                }

                // The position uses the same elapsed-plus-offset value as the course lookup, so
                // the displayed position matches the active course point.
                GARVATRODataModel.Instance.UserPositions[userIndex].Distance = timeCount + (_courseStartPosition > -1 ? _courseStartPosition : 0);
                GARVATRODataModel.Instance.UpdatePositionBindings();

                GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkAvPower, userIndex, (int)avPower);
                GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkMaxPower, userIndex, (int)maxPower);

                GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkStrokes, userIndex, (int)strokes);
                GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkStrokesPerMinute, userIndex, (int)strokesPerMinute);

                GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkBrakeLevel, userIndex, brakeLevel);
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkDistance, userIndex, distance);

                // Remaining distance is the target minus the current distance, for example 5 minus
                // 1.2 gives 3.8.
                if (GARVATRODataModel.Instance.Settings.TargetDistanceOn)
                {
                  GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(ValueKey.vkDistance, userIndex, GARVATRODataModel.Instance.Settings.TargetDistance - distance);
                }
                else
                {
                  GARVATRODataModel.Instance.TrainingValues.clearAverage(ValueKey.vkDistance, userIndex);
                }

                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkCurrentSpeed, userIndex, speed);
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkSpeed, userIndex, speed);

                tdata.Distance = distance;
                tdata.BrakeLevel = brakeLevel;
                tdata.Speed = speed;
                tdata.Strokes = (int)strokes;
                tdata.AvPower = avPower;
                tdata.MaxPower = maxPower;
                tdata.StrokesPerMinute = (int)strokesPerMinute;

                // calculate target power using course
                int i = _course.getPathIndex(timeCount + (_courseStartPosition > -1 ? _courseStartPosition : 0));


                // See if end of course or stop at end

                if (i < 0 || (_courseTargetPosition > -1 && (timeCount + (_courseStartPosition > -1 ? _courseStartPosition : 0)) > _courseTargetPosition))
                {
                    // A negative path index means the position lies outside the course. The return
                    // skips setting power and any course extension.
                    tu.endTraining();
                    return;
                }


                // The target is read from path 0 and sent to the device on every call, so brake
                // changes take effect as the position crosses points.
                int targetPower = _course.getPoint(0, i).BrakeLevel;
                device.setPower(targetPower);

                tdata.TargetPower = targetPower;// passed for display

                // if no finish, add step if the end is nearly reached.
                if (_course.NoEnd)
                {
                    // Only the last point is extended, so earlier steps keep their lengths.
                    if (i == _course.getNumberOfPoints(0) - 1)
                    {
                        // Triggers within 5 of the step's end: with DistanceFromStart 1000 and
                        // StepLength 120, position 1115 gives 115, which reaches 115.
                        if (((timeCount + (_courseStartPosition > -1 ? _courseStartPosition : 0)) - _course.getPoint(0,i).DistanceFromStart) >= (_course.getPoint(0, i).StepLength - 5.0))
                        {
                            var cp = _course.getPoint(0, i);
                            // Steps of 300 or more get a new point appended at the same brake
                            // level. Shorter steps grow by 5 each time, which pushes the trigger
                            // forward again.
                            if(cp.StepLength >= 300.0)
                            {

                                // add a point forcing recalculation
                                var cp1 = new CoursePoint();
                                cp1.StepLength = DeviceWeight;
                                cp1.BrakeLevel = targetPower;
                                _course.addPoint(cp1);
                            } else
                            {
                                cp.StepLength += 5.0;
                                _course.replacePoint(i, cp);
                            }

                            // Recalculating refreshes DistanceFromStart and the course length
                            // after the edit. The two flags tell other code the course has
                            // changed.
                            _course.calculateDistances();
                            courseChanged = true;
                            GARVATRODataModel.Instance.TrainingCourseChanged = true;
                        }
                    }
                }
            }
        }
    }
}
