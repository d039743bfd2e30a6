/*
 * Advances one user's position along the course for a single training tick and publishes the
 * resulting telemetry. calculateHeightProfileTraining branches on the device kind. Ergometers run
 * a physical power model to set speed, gear and target power. Treadmills take speed from the belt
 * and send the course grade back as pitch. Rowers derive speed from stroke power through an energy
 * balance. Each branch advances distance with the speed stored on the device in the previous call,
 * appends a time-distance sample, maps the distance onto the course, and writes values into the
 * shared data model, user positions and the TrainingData record; past the course end or target it
 * snaps the user to the final point and calls endTraining.
 */
using System;
using GARVATRO.Device;
using GARVATRO.DataModel;
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using GARVATRO.OnlineClient;
using PELLERIX.CommonPCL;
using GARVATRO.CourseManager;
using WMGeo;


namespace GARVATRO.TrainingController
{
    public partial class Controller : PropertyNotifyBase, IDisposable
    {
       #region calculate new heights

        /// <summary>
        /// Called once per tick for each user. tu carries per-user state kept across calls, such as
        /// the time difference, the time-distance list and the range clocks. userIndex selects the
        /// slot in TrainingValues and UserPositions, and tdata receives this tick's values.
        /// _courseStartPosition and _courseTargetPosition are used as kilometres, and -1 counts as
        /// unset. A device that is neither ergometer, treadmill nor rower is left untouched.
        /// </summary>
        private void calculateHeightProfileTraining(TrainingUser tu, Int32 userIndex, TrainingData tdata)
        {
           
            // The ergometer and rower branches use these as out targets of calculatePathPoint. The
            // treadmill keeps its own point, index and grade but also writes direction.
            CoursePoint newCoursePoint = default(CoursePoint);
            Double newGrade = 0;
            Vector2D direction = default(Vector2D);
            
            #region ergometer

            if (tu.Device.IsErgometer)
            {
                //------------------------------------------------------------
                // ERGOMETER PART
                //------------------------------------------------------------
                
               DevicePitchCrosstrainer crossErgoWithPitch = null;
                // The cast holds for every ergometer. The second reference is set only for cross
                // trainers with inclination, and later drives their pitch.
                DeviceErgoMeter er = (DeviceErgoMeter)tu.Device;

                if (tu.Device.IsCrossErgometerWithInclination)
                {
                    crossErgoWithPitch = (DevicePitchCrosstrainer)(tu.Device);
                }

                #region get telemetry data and Device speed calcualte

                // The results of getTime and getRPM are discarded here.
                er.getTime();
                Int32 curPower = (Int32)er.getCurrentPower();
                Int32 targetPower = (Int32)er.getPower();
                er.getRPM();
                // This is the starting speed for this tick. It may be normalized below, and for
                // real users it is replaced by the model speed later.
                Double speed = er.getCurrentSpeed(true);

                #endregion

                #region calculate distance

                Double lastBikeSpeedMetersPerSecond;
                Double deltaPedal;
                Double newBikeSpeedMs;

                // Normalization is skipped only when the user is a ghost and also uses a ghost
                // device. A ghost on a real device, or a real user on a ghost device, is still
                // normalized.
                if( tu.IsGhost == false || tu.Device.isGhostDevice() == false )
                {
                    if (normSpeedAt60RPM > 0)
                    {
                        // The device list entry decides whether the device's own speed is kept
                        // unscaled.
                        DeviceList.Device d = tu.Device.DeviceInfo;
                        if (d.Features.DeviceSpeedTakesPrecedence == false)
                        {
                            // Rescales the device speed to a common reference. Example: a reported
                            // 30, a device value of 20 at 60 RPM and a norm of 25 give 30 / 20 *
                            // 25 = 37.5.
                            speed = speed/er.getSpeedAt60RPM()*normSpeedAt60RPM;
                        }
                    }
                }

                // Distance advances with the speed stored in the previous call, not with this
                // tick's speed. LastSpeed is updated only further down, so moving that update
                // above this line would change every distance step.
                lastBikeSpeedMetersPerSecond = er.LastSpeed/3.6d;


                #region speed management

                // Speed in m/s times TimeDiff in seconds divided by 1000 gives the kilometres
                // covered this tick. For example, 36 km/h over 0.5 s gives 10 * 0.5 / 1000 = 0.005.
                deltaPedal = (lastBikeSpeedMetersPerSecond*tu.TimeDiff/1000);

                // Despite its name, this is the cumulative distance in kilometres past the start
                // offset, kept on the device in HeightDistance between calls. It still grows on
                // the tick that ends the training.
                newBikeSpeedMs = er.HeightDistance + deltaPedal;

                er.HeightDistance = newBikeSpeedMs;

                #endregion

                #region recovery check

                if (tu.WasInRecovery)
                {
                        // After a recovery phase, a current power more than 10 W above the target
                        // is reported as the target. Example: target 150 and current 170 report
                        // 150 and keep the flag. Current 155 reports 155 and clears the flag for
                        // later ticks.
                        if (curPower > (targetPower + 10))
                        {
                            curPower = targetPower;
                        }
                        else
                        {
                            tu.WasInRecovery = false;
                        }
                }
                    
                #endregion

                #region accel factor and reaction time

                // requestedSpeed only feeds the shadow check. It is speed times the gear set's
                // factor from getMPR, and cross ergometers use the cross set.
                double requestedSpeed = speed;
                double accel;
                if( er.isCrossErgo() == true )
                    accel = er.getMPR(GearSet.cross);
                else
                    accel = er.getMPR(tu.UsedGearSet);
                requestedSpeed = speed*accel;

                #endregion

                #region shadow

                double shadowFactor = -1.0;
                bool inShadow = false;
                // isInShadow reports whether the user rides in a shadow and returns shadowFactor
                // through out, which calculatePower uses below. The initial -1.0 is always
                // overwritten, because out requires assignment.
                inShadow = isInShadow(tu, out shadowFactor, requestedSpeed);
                #endregion

                #endregion
                tdata.InShadow = inShadow;

                UserPosition position;
                RaceUserTimeDist td;

                // One sample is appended on every call, including the final one, so TimeDist grows
                // by one entry per tick.
                td.distance = newBikeSpeedMs;
                td.Time = System.DateTime.UtcNow;

                tu.TimeDist.Add(td);
                
                #region speed average in case of no target duration

                if (!GARVATRODataModel.Instance.Settings.TargetDurationOn)
                {
                    // Estimates the remaining seconds only when no target duration is set:
                    // remaining metres divided by the average speed in m/s. Example: a 10000 m
                    // course with no start or target, 4 km done and a 36 km/h average gives 6000 /
                    // 10 = 600 s. Negative results clamp to 0.
                    Double rest = (_courseTargetPosition > -1 ? _courseTargetPosition * 1000 : _course.getLengthInMeter()) - ((_courseStartPosition > -1 ? _courseStartPosition * 1000 : 0) + newBikeSpeedMs * 1000);
                    GARVATRODataModel.Instance.TrainingValues.setTimeAverage(ValueKey.vkTime, userIndex, Math.Max(0, (Int32)Math.Round(rest / (tu.SpeedAvMinMax.Average / 3.6))));
                }
                #endregion

                
                #region set telemetry data

                // The data model shows the device's target power, while tdata records the current
                // power after the recovery clamp.
                GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkPower, userIndex, targetPower, false);
                tdata.Power = curPower;
                #endregion

                #region new heights and position on course

                Int32 newLineIndex = 0;

                // Maps the absolute course distance in kilometres (start offset plus ridden
                // distance) onto the user's course line. It returns false past the course end and
                // fills the line index, the point, the grade as a fraction and the travel
                // direction.
                bool onCourse = _course.calculatePathPoint(tu.AlternateLineIndex, (_courseStartPosition>-1 ? _courseStartPosition:0) + newBikeSpeedMs, out newLineIndex, out newCoursePoint, out newGrade, out direction);
                // With a target set, reaching or passing it ends the training even while the
                // course line continues.
                if (_courseTargetPosition > -1)
                {
                    if (((_courseStartPosition>-1 ? _courseStartPosition:0) + newBikeSpeedMs) >= _courseTargetPosition)
                    {
                        onCourse = false;
                    }
                }

                // On-course tick: publish position values, run the power model for real users,
                // then update gear, pitch, evaluation ranges and remote control.
                if (onCourse)
                {
                    // RLV steers speed
                    if (_course.HasRLV && _course.RLVCourse != null)
                    {
                        // The RLV value is read at the absolute position converted to metres,
                        // multiplied by the frame rate and by 3.6, and shown as vkRLVSpeed. It
                        // does not change the ridden speed here.
                        float rlvSpeed = _course.RLVCourse.getSpeed((float)((_courseStartPosition > -1 ? _courseStartPosition : 0) + newBikeSpeedMs) * 1000f) * _course.RLVCourse.FrameRate * 3.6f;
                        GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkRLVSpeed, userIndex, rlvSpeed, false);
                    }

                    // vkDistance shows the kilometres covered past the start offset, without the
                    // offset itself.
                    GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkDistance, userIndex, newBikeSpeedMs, false);
                    // The remaining distance is the target, or the course length divided by 1000,
                    // minus the absolute position.
                    GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(ValueKey.vkDistance, userIndex, (_courseTargetPosition > -1 ? _courseTargetPosition : _course.getLengthInMeter() / 1000) - ((_courseStartPosition > -1 ? _courseStartPosition : 0) + newBikeSpeedMs), false);
                    tdata.Distance = newBikeSpeedMs;
                    // The course grade is a fraction, so 0.05 becomes 5 percent.
                    Double currentGrade = newGrade * 100;
                    GARVATRODataModel.Instance.TrainingValues.setPercentValue(ValueKey.vkPitch, userIndex, currentGrade, false);
                    GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkHeight, userIndex, newCoursePoint.Height, false);
                    // Climb since the start point subtracts the climb already accumulated at the
                    // start offset. The average slot holds the climb still left to the target
                    // height.
                    GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkHeightUp, userIndex, newCoursePoint.HeightUpFromStart - _courseStartHeightUp, false);
                    GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(ValueKey.vkHeightUp, userIndex, _courseTargetHeightUp - newCoursePoint.HeightUpFromStart, false);



                    #region Telemtry over cross coach

                    // Ghosts keep these zero defaults. A calculatedSpeedMs of 0 also disables the
                    // evaluation look-ahead below.
                    Double calculatedSpeedMs = 0;
                    Double newTargetPower = 0;
                    Double directionAngle = 0d;
                    // Ghost users and ghost devices bypass the power model. Their current power
                    // becomes the target power, and speed stays as measured.
                    if ((tu.IsGhost == true) ||
                        ( tu.Device.isGhostDevice() == true )
                        )
                    {
                        #region ghost
                        newTargetPower = curPower;
                        // Ghost trainings are stored from user index 1 onward, so user n reads
                        // entry n - 1. The count and index checks keep that lookup in range.
                        if ((tu.IsGhost == true) &&
                            (userIndex > 0) &&
                            (_ghostTrainings.Count > userIndex - 1) &&
                            (_ghostTrainings[userIndex -1].UseAutoPower))
                        {
                            // The ghost's auto-gear power is fetched from the device factory by
                            // device handle and is only shown.
                            int autoPowerL = DeviceFactory.Instance.getGhostAutoPower(tu.Device.Handle);
                            GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkAutoGearPower, userIndex, autoPowerL, false);
                        }
                        #endregion
                    }
                    else
                    {
                            #region normal trainings
                            
                            // The used gear starts each tick from the selected gear. Auto gear
                            // writes its result back into the selected gear further down, so the
                            // next tick continues from it.
                            er.setUsedGear(er.getGear());

                            // Atan2 with X first measures the heading clockwise from the Y axis,
                            // in degrees from -180 to 180. Negative values move into 0 to 360, so
                            // -90 becomes 270.
                            Double angle = Math.Atan2(direction.X, direction.Y) * (180.0 / Math.PI);
                            if (angle < 0)
                                angle = 360.0 - Math.Abs(angle);
                            // The next step turns the heading by 180 degrees: 270 becomes 90, 45
                            // becomes 225, 0 becomes 180 and 180 becomes 360. This value goes to
                            // calculatePower and to the user position.
                            directionAngle = angle;

                            //clockwise, need normal angle
                            directionAngle = directionAngle > 180 ? directionAngle - 180 : directionAngle + 180;

                            // calculatePower returns the power needed for this speed, weight,
                            // grade, gear set, shadow and direction, and writes the model speed
                            // into calculatedSpeedMs. Every gear change below repeats the call, so
                            // power and speed match the final gear.
                            newTargetPower = calculatePower(er, speed, tu.UsedWeight, newGrade, ref calculatedSpeedMs, tu.UsedGearSet, inShadow, shadowFactor, directionAngle);

                            // The power ceiling starts at the device maximum. A positive
                            // normMaxPower and the user's positive limit for the device kind can
                            // lower it, never raise it. This whole limiting and auto-gear block is
                            // skipped when the device's own speed takes precedence.
                            int maxP = (int)er.MaxValue;
                            DeviceList.Device d = er.DeviceInfo;
                            if (d.Features.DeviceSpeedTakesPrecedence == false)
                            {
                                if ((normMaxPower > 0) && (maxP > normMaxPower))
                                {
                                    maxP = normMaxPower;
                                }

                                // Cross devices, with or without inclination, use the cross limit.
                                // All others use the normal limit.
                                if ((crossErgoWithPitch != null) || (er.isCrossErgo()))
                                {
                                    if ((tu.UserData.LimitPowerCross > 0) && (tu.UserData.LimitPowerCross < maxP))
                                    {
                                        maxP = tu.UserData.LimitPowerCross;
                                    }
                                }
                                else
                                {
                                    if ((tu.UserData.LimitPower > 0) && (tu.UserData.LimitPower < maxP))
                                    {
                                        maxP = tu.UserData.LimitPower;
                                    }
                                }

                                // Holds the user's auto-gear switch for the device kind, not
                                // whether the device is a cross ergometer.
                                bool crossErgometer = er.IsCrossErgometer == true ? tu.UserData.UseAutoGearCross : tu.UserData.UseAutoGear;
                                // The auto-gear power is first capped at the ceiling and then
                                // raised to the user's minimum, so the minimum wins when it
                                // exceeds the ceiling. Example: 300 wanted, a ceiling of 250 and a
                                // minimum of 100 give 250. A minimum of 280 gives 280.
                                Int32 maxAutoPower = er.IsCrossErgometer == true ? tu.UserData.MaxAutoGearPowerCross : tu.UserData.MaxPowerAutoGear;
                                if (maxAutoPower > maxP ) maxAutoPower = maxP;
                                if (maxAutoPower < (er.IsCrossErgometer == true ? tu.UserData.MinLimitPowerCross : tu.UserData.MinLimitPower))
                                    maxAutoPower = (er.IsCrossErgometer == true ? tu.UserData.MinLimitPowerCross : tu.UserData.MinLimitPower);

                                if (crossErgometer == true)
                                {
                                    // tdata records the clamped auto-gear power only when auto
                                    // gear is on.
                                    tdata.AutoPower = maxAutoPower;


                                    #region ergo with range

                                    // With power range 0 the gear moves at most one step up and
                                    // one step down per tick, so shifts spread over several ticks.
                                    // It steps up while power is at or below the auto-gear power
                                    // and the used gear is below 20. It steps down while power is
                                    // above it and the selected gear is above 1.
                                    if (er.getPowerRange() == 0)
                                    {
                                        if ((newTargetPower <= maxAutoPower) && (er.getUsedGear() < 20))
                                        {
                                            er.setUsedGear(er.getUsedGear() + 1);
                                            // Recalculating after every shift keeps
                                            // calculatedSpeedMs and the target power tied to the
                                            // gear just set.
                                            newTargetPower = calculatePower(er, speed , tu.UsedWeight, newGrade, ref calculatedSpeedMs, tu.UsedGearSet, inShadow, shadowFactor, directionAngle);
                                        }

                                        if ((newTargetPower > maxAutoPower) && (er.getGear() > 1))
                                        {
                                            er.setUsedGear(er.getUsedGear() - 1);
                                            newTargetPower = calculatePower(er, speed, tu.UsedWeight, newGrade, ref calculatedSpeedMs, tu.UsedGearSet, inShadow, shadowFactor, directionAngle);
                                        }
                                    }
                                    else if (er.getPowerRange() > 0)
                                    {
                                        er.setUsedGear(er.getUsedGear() - 1);
                                        newTargetPower = calculatePower(er, speed, tu.UsedWeight, newGrade, ref calculatedSpeedMs, tu.UsedGearSet, inShadow, shadowFactor, directionAngle);
                                    }

                                    // Storing the used gear as the selected gear makes the next
                                    // tick start from the auto-chosen gear.
                                    er.setGear(er.getUsedGear());

                                    #endregion
                                }
                                else
                                {
                                    // Without auto gear, the gear steps down until the required
                                    // power fits the ceiling or gear 1 is reached. The loop ends
                                    // because the gear drops each pass. The selected gear is not
                                    // changed, so each tick starts again from the user's own
                                    // choice.
                                    while ((newTargetPower > maxP) && (er.getUsedGear() > 1))
                                    {
                                        er.setUsedGear(er.getUsedGear() - 1);
                                        newTargetPower = calculatePower(er, speed, tu.UsedWeight, newGrade, ref calculatedSpeedMs, tu.UsedGearSet, inShadow, shadowFactor, directionAngle);
                                    }

                                    // A positive power range adds one more downshift after the
                                    // ceiling check.
                                    if (er.getPowerRange() > 0)
                                    {
                                        er.setUsedGear(er.getUsedGear() - 1);
                                        newTargetPower = calculatePower(er, speed, tu.UsedWeight, newGrade, ref calculatedSpeedMs, tu.UsedGearSet, inShadow, shadowFactor, directionAngle);
                                    }
                                }

                                // The clamped auto-gear power is shown even when auto gear is off.
                                GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkAutoGearPower, userIndex, maxAutoPower, false);
                            }

                            // The model speed from the last calculatePower call, converted from
                            // m/s to km/h, replaces the measured speed for display, for the device
                            // and for the next distance step.
                            speed = (calculatedSpeedMs * 3.6);
                            currentGrade = newGrade * 100;

                            #endregion
                    }

                    #region mark speed as override IS 08 2012

                    // The device gets this speed as an override. LastSpeed, which drives the next
                    // call's distance step, is scaled by the RLV speed factor when enabled, so 30
                    // km/h with factor 1.2 moves the user at 36 km/h.
                    er.setSpeedOverride(speed);
                    er.LastSpeed = speed * (GARVATRODataModel.Instance.UseRLVSpeedFactor ? GARVATRODataModel.Instance.RLVSpeedFactor : 1);
                    
                    tdata.Speed = speed;
                    
                    
                    GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkSpeed, userIndex, speed, false);
                    GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkCurrentSpeed, userIndex, speed, false);

                    
                    tdata.Gear = er.getUsedGear();
                    // vkGear receives both the used gear and the selected gear.
                    GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkGear, userIndex, er.getUsedGear(), er.getGear(), false);
                    #region Online
                    // Online, the position is looked up by OnlinePlayerIndex and skipped when not
                    // found. Offline, the local slot userIndex is used. Both store absolute
                    // metres, but only the offline speed carries the RLV factor.
                    if (GARVATRODataModel.Instance.OnlineModus == true)
                    {
                        position = GARVATRODataModel.Instance.getByUserIndex(tu.OnlinePlayerIndex);                        
                        if ( position != null )
                        {
                            position.Distance = ((_courseStartPosition > 0 ? _courseStartPosition : 0) + newBikeSpeedMs) * 1000;
                            position.LastCourseIndex = newLineIndex;
                            position.CurrentSpeed = speed;
                            position.IsInShadow = inShadow;
                            position.DriveDirection = directionAngle;
                        }
                    }
                    else
                    #endregion
                    {
                        GARVATRODataModel.Instance.UserPositions[userIndex].Distance = ((_courseStartPosition > 0 ? _courseStartPosition : 0) + newBikeSpeedMs) * 1000;
                        GARVATRODataModel.Instance.UserPositions[userIndex].LastCourseIndex = newLineIndex;
                        GARVATRODataModel.Instance.UserPositions[userIndex].CurrentSpeed = speed * (GARVATRODataModel.Instance.UseRLVSpeedFactor ? GARVATRODataModel.Instance.RLVSpeedFactor : 1);
                        GARVATRODataModel.Instance.UserPositions[userIndex].IsInShadow = inShadow;
                        GARVATRODataModel.Instance.UserPositions[userIndex].DriveDirection = directionAngle;
                    }

                    #endregion

                    // The target power is sent to the device. tdata keeps it truncated to whole
                    // watts.
                    er.setPower(newTargetPower);
                    tdata.TargetPower = (int)newTargetPower;

                    
                    #region Set grade

                    // On an inclining cross trainer the pitch follows the course grade in percent
                    // only if the user enabled it; otherwise it is held at 0. The measured pitch
                    // is read back for display.
                    if (crossErgoWithPitch != null)
                    {
                        if (tu.UserData.EnableGradeFromPitchCross)
                        {
                            crossErgoWithPitch.setPitch(currentGrade);
                            Double cp = crossErgoWithPitch.getCurrentPitch();
                            GARVATRODataModel.Instance.TrainingValues.setPercentValue(ValueKey.vkCurrentPitch, userIndex, cp, false);
                        }
                        else
                        {
                            crossErgoWithPitch.setPitch(0);
                        }
                    }


                    #endregion

                    #endregion

                    #region Game telemetry gor cross
                    
                    // The normal branch recomputed currentGrade from the same grade, so ghost and
                    // normal users both report the course grade here.
                    tdata.Grade = currentGrade;
                    tdata.PositionGeo = new Point2D(newCoursePoint.GeoPosition.X, newCoursePoint.GeoPosition.Y);
                    tdata.Height = newCoursePoint.Height;
                    GARVATRODataModel.Instance.TrainingValues.setPercentValue(ValueKey.vkPitch, userIndex, currentGrade, false);
                    #endregion

                    #region Evaluation ergo positions determination

                    // Evaluation ranges are tracked only outside studio mode and for real users.
                    // Ghosts still get the range type in tdata.
                    tdata.RangeType = newCoursePoint.RangeType;
                    if (!GARVATRODataModel.Instance.StudioModus && tu.IsGhost == false)
                    {
                        // Range types above 1 mark an evaluation section. Only the first tick
                        // inside sets RangeClock with UTC ticks, so the start survives later
                        // ticks.
                        Int32 range = newCoursePoint.RangeType;
                        if (range > 1)
                        {
                            if (!tu.InRange)
                            {
                                tu.InRange = true;
                                tu.RangeClock = System.DateTime.UtcNow.Ticks;
                            }
                            string text="";
                            // Hill and sprint ranges get a localized label. Any other range type
                            // shows only the elapsed time.
                            switch (range)
                            {
                                case (int)RangeTypes.rtHill:
                                    text = GARVATRODataModel.Instance.getSR("HillEval");
                                    break;

                                case (int)RangeTypes.rtSprint:
                                    text = GARVATRODataModel.Instance.getSR("SprintEval");
                                    break;
                            }
                            // The mm:ss format drops hours, so 1 h 2 min 5 s shows as 02:05.
                            TimeSpan elapsed = new TimeSpan(System.DateTime.UtcNow.Ticks - tu.RangeClock);
                            GARVATRODataModel.Instance.RangeText = text + " " + elapsed.ToString(@"mm\:ss");
                        }
                        else
                        {
                            // Leaving a range stamps RangeTimeout. The result text then stays for
                            // as many seconds as DeviceWeight holds.
                            if (tu.InRange)
                            {
                                tu.InRange = false;
                                tu.RangeTimeout = System.DateTime.UtcNow.Ticks;
                            }
                            if (tu.RangeTimeout > 0)
                            {
                                TimeSpan tout = new TimeSpan(System.DateTime.UtcNow.Ticks - tu.RangeTimeout);
                                if (tout.TotalSeconds < DeviceWeight)
                                {
                                    // The shown time is the fixed span between entering and
                                    // leaving the range, so it does not grow while displayed.
                                    TimeSpan elapsed = new TimeSpan(tu.RangeTimeout - tu.RangeClock);
                                    GARVATRODataModel.Instance.RangeText = GARVATRODataModel.Instance.getSR("String_EvalTarget") + " " + elapsed.ToString(@"mm\:ss");
                                }
                                else
                                {
                                    GARVATRODataModel.Instance.RangeText = "";
                                    // Clearing both clocks makes the RangeTimeout check false, so
                                    // this block stays idle until the next range.
                                    tu.RangeClock = 0;
                                    tu.RangeTimeout = 0;
                                }
                            }
                        }

                        // Outside a range, an upcoming range is announced when its start lies
                        // ahead by less than calculatedSpeedMs times DeviceWeight times 1.1. If
                        // several ranges match, the last one in the list sets the text.
                        if (tu.InRange == false)
                        {
                            double checkRange = calculatedSpeedMs * DeviceWeight * 1.1;
                            foreach (var evalRange in _course.EvalRanges)
                            {
                                if (evalRange.StartDistance > newCoursePoint.DistanceFromStart &&
                                    (evalRange.StartDistance - newCoursePoint.DistanceFromStart) < checkRange)
                                {
                                    // Kilometre users see the difference with no decimals and the
                                    // metre unit. Others see it multiplied by 1000 and divided by
                                    // 0.9144, the metres in a yard, then rounded.
                                    if(tu.UserData.RouteUnit == RouteUnit.kilometer)
                                        GARVATRODataModel.Instance.RangeText = String.Format("{0} {1} {2}", GARVATRODataModel.Instance.getSR("String_EvalStart"), (evalRange.StartDistance - newCoursePoint.DistanceFromStart).ToString("F0"),
                                        GARVATRODataModel.Instance.getSR("DataUnit_Distance_Meter"));
                                    else
                                        GARVATRODataModel.Instance.RangeText = String.Format("{0} {1} {2}", GARVATRODataModel.Instance.getSR("String_EvalStart"), Math.Round((evalRange.StartDistance - newCoursePoint.DistanceFromStart)*1000 / 0.9144).ToString("F0"),
                                        GARVATRODataModel.Instance.getSR("DataUnit_Distance_Yard"));
                                }
                            }
                        }
                    }

                    #endregion

                    #region telemetry remotecontrol

                    // With remote control active, a device in auto gear reports the user's
                    // configured maximum auto-gear power, not the clamped value. Other devices
                    // report the selected gear.
                    if (GARVATRODataModel.ActivateRemoteControl)
                    {
                        if (((er.IsCrossErgometer == true) && (tu.UserData.UseAutoGearCross)) ||
                            ((er.IsWheelErgometer == true) && (tu.UserData.UseAutoGear))
                            )
                        {
                            RemoteControl.Instance.SetCurrentAutoGear(er.Handle, er.IsCrossErgometer == true ? tu.UserData.MaxAutoGearPowerCross : tu.UserData.MaxPowerAutoGear);
                        }
                        else
                        {
                            RemoteControl.Instance.SetCurrentGear(er.Handle, er.getGear());
                        }
                    }
                    #endregion
                }
                else
                {

                    #region Training ended

                    // Training end. The default final point is the last point of the user's course
                    // line, and the covered length starts as the course length in metres.
                    Double courseLengthInMeter;
                    CoursePoint lastPoint = default(CoursePoint);
                    courseLengthInMeter = _course.getLengthInMeter();
                    // The index of the last point is the point count minus one on the user's line.
                    Int32 p = _course.getNumberOfPoints(tu.AlternateLineIndex) - 1;
                    Point2D mp = _course.getPoint(tu.AlternateLineIndex, p).GeoPosition;
                    Point3D utmgp = _course.getPoint(tu.AlternateLineIndex, p).Position3D;
                    Double h = _course.getPoint(tu.AlternateLineIndex, p).Height;

                    // A speed override of zero is sent before the final position is written.
                    er.setSpeedOverride(0);
                    

                    // Without a target, the start offset in metres is removed from the course
                    // length. Example: 10000 m with start 2 leaves 8000 m.
                    if (_courseStartPosition > -1)
                    {
                        courseLengthInMeter -= (_courseStartPosition * 1000d);
                    }

                    // With a target, the length is target minus start in kilometres, and the final
                    // point is looked up at the target. p is reused here as the out line index.
                    // Example: start 2 and target 7 give 5 km, the point at 7 km, and 5000 m after
                    // the conversion.
                    if (_courseTargetPosition > -1)
                    {
                        courseLengthInMeter = _courseTargetPosition - (_courseStartPosition > -1 ? _courseStartPosition : 0);
                        Double g = 0;
                        if (_course.calculatePathPoint(tu.AlternateLineIndex, (_courseStartPosition > -1 ? _courseStartPosition : 0) + courseLengthInMeter, out p, out lastPoint, out g, out direction))
                        {
                            mp = lastPoint.GeoPosition;
                            utmgp = lastPoint.Position3D;
                            h = lastPoint.Height;
                        }
                        courseLengthInMeter *= 1000d;
                    }


                    #region Online
                    if (GARVATRODataModel.Instance.OnlineModus == true)
                    {
                       position = GARVATRODataModel.Instance.getByUserIndex(tu.OnlinePlayerIndex);
                        if ( position != null )
                        {
                            // The absolute distance adds the start offset in metres back onto the
                            // covered length. Speed and shadow are reset.
                            position.Distance = (_courseStartPosition > 0 ? _courseStartPosition * 1000 : 0) + courseLengthInMeter;
                            position.Position = mp;
                            position.UTMPosition = utmgp;
                            position.CurrentSpeed = 0;
                            position.IsInShadow = false;
                        }
                    }
                    else
                    #endregion
                    {
                        GARVATRODataModel.Instance.UserPositions[userIndex].Distance = (_courseStartPosition > 0 ? _courseStartPosition * 1000 : 0) + courseLengthInMeter;
                        GARVATRODataModel.Instance.UserPositions[userIndex].Position = mp;
                        GARVATRODataModel.Instance.UserPositions[userIndex].UTMPosition = utmgp;
                        GARVATRODataModel.Instance.UserPositions[userIndex].CurrentSpeed = 0;
                        GARVATRODataModel.Instance.UserPositions[userIndex].IsInShadow = false;
                    }

                    // Distance is reported as the covered kilometres with nothing remaining. tdata
                    // gets the final point, and then endTraining closes the training for this
                    // user.
                    GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkDistance, userIndex, courseLengthInMeter / 1000, false);
                    GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(ValueKey.vkDistance, userIndex, 0, false);
                    tdata.Distance = courseLengthInMeter / 1000;
                    tdata.PositionGeo = new Point2D(mp.X, mp.Y);
                    tdata.Height = h;
                    #endregion
                    tu.endTraining();
                }

                #endregion
            }
            #endregion
            
            #region treadmill
            else if (tu.Device.IsTreadmill)
            //-------------------------------------------------------------
            // TREADMILL PART
            //-------------------------------------------------------------
            {
                // Treadmill branch. Speed and pitch come from the belt. Distance is advanced as
                // for ergometers but may be replaced by the belt's own count, and the course grade
                // is sent back as pitch.
                DeviceLaufband tr = (DeviceLaufband)tu.Device;

                #region Treadmill telemtry
                Double curSpeed;
                Double targetSpeed;
                Double curPitch;
                Double targetPitch;
                Double newDistance;
                UserPosition position;
                RaceUserTimeDist td;

                tr.getTime();
                curSpeed = tr.getCurrentSpeed(false);
                targetSpeed = tr.getSpeed();
                tr.LastTargetSpeed = targetSpeed;
                curPitch = tr.getCurrentPitch();
                targetPitch = tr.getPitch();
                // The belt distance is divided by 1000. Online, tu.DistanceDelta is subtracted
                // from it.
                newDistance = tr.getDistance() / 1000.0;

                if (GARVATRODataModel.Instance.OnlineModus == true)
                    newDistance -= tu.DistanceDelta;

                // tdata first gets the measured speed and pitch. While on course, the grade is
                // overwritten with the rounded course grade.
                tdata.Speed = curSpeed;
                tdata.Grade = curPitch;
                #endregion

                #region new treadmill distance
                Double lastTreadSpeedMs = tr.LastSpeed / 3.6;

                #region speed management

                // As for ergometers, this step uses the speed stored in the previous call. The
                // current speed is stored only after the step, scaled by the RLV factor when
                // enabled.
                Double deltaTread = (lastTreadSpeedMs * tu.TimeDiff / 1000);

                Double newTreadSpeedMs = tr.HeightDistance + deltaTread;

                tr.LastSpeed = curSpeed * (GARVATRODataModel.Instance.UseRLVSpeedFactor ? GARVATRODataModel.Instance.RLVSpeedFactor : 1);
                tr.HeightDistance = newTreadSpeedMs;

                #endregion

                // Without the RLV factor, a belt distance above the last one seen replaces the
                // advanced distance and resets HeightDistance to it. Example: advanced 1.203 and
                // belt 1.210 after 1.200 give 1.210. If the belt value stalls, advancing by speed
                // continues.
                if (GARVATRODataModel.Instance.UseRLVSpeedFactor == false && newDistance > tr.LastDistance)
                {
                    tr.HeightDistance = newDistance;
                    newTreadSpeedMs = newDistance;
                    tr.LastDistance = newDistance;
                }

                td.distance = newTreadSpeedMs;
                td.Time = System.DateTime.UtcNow;

                // One time-distance sample is added per call, as in the other branches.
                tu.TimeDist.Add(td);
                #endregion

                #region speed average in case of no target duration

                if (!GARVATRODataModel.Instance.Settings.TargetDurationOn)
                {
                    
                    // Remaining seconds are computed as in the ergometer branch.
                    Double lowspeedRest = (_courseTargetPosition > -1 ? _courseTargetPosition*1000 : _course.getLengthInMeter()) - ((_courseStartPosition > -1 ? _courseStartPosition*1000 : 0) + newTreadSpeedMs*1000);
                    GARVATRODataModel.Instance.TrainingValues.setTimeAverage(ValueKey.vkTime, userIndex, Math.Max(0, (Int32)Math.Round(lowspeedRest/(tu.SpeedAvMinMax.Average/3.6))));
                }

                #endregion

                #region new train speed and height

                // The display shows the belt's target as speed and the measured value as current
                // speed.
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkSpeed, userIndex, targetSpeed, false);
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkCurrentSpeed, userIndex, curSpeed, false);

                Int32 tnewLineIndex = 0;
                CoursePoint tnewCoursePoint = default(CoursePoint);
                Double tnewGrade = 0;

                // Same course mapping and target cutoff as for ergometers, using the treadmill
                // distance.
                bool tonCourse = _course.calculatePathPoint(tu.AlternateLineIndex, (_courseStartPosition > -1 ? _courseStartPosition : 0) + newTreadSpeedMs, out tnewLineIndex, out tnewCoursePoint, out tnewGrade, out direction);
                if (_courseTargetPosition > -1)
                {
                    if (((_courseStartPosition > -1 ? _courseStartPosition : 0) + newTreadSpeedMs) >= _courseTargetPosition)
                    {
                        tonCourse = false;
                    }
                }

                if (tonCourse)
                {
                    tdata.Distance = newTreadSpeedMs;

                    if (GARVATRODataModel.Instance.OnlineModus == true)
                    {
                        position = GARVATRODataModel.Instance.getByUserIndex(tu.OnlinePlayerIndex);
                        if (position != null)
                        {
                            position.Distance = ((_courseStartPosition > -1 ? _courseStartPosition : 0) + newTreadSpeedMs) * 1000;
                            position.LastCourseIndex = tnewLineIndex;
                            position.CurrentSpeed = curSpeed;
                        }
                    }
                    else
                    {
                        // Offline, the stored speed carries the RLV factor. The online speed does
                        // not.
                        GARVATRODataModel.Instance.UserPositions[userIndex].Distance = ((_courseStartPosition > -1 ? _courseStartPosition : 0) + newTreadSpeedMs) * 1000;
                        GARVATRODataModel.Instance.UserPositions[userIndex].LastCourseIndex = tnewLineIndex;
                        GARVATRODataModel.Instance.UserPositions[userIndex].CurrentSpeed = curSpeed * (GARVATRODataModel.Instance.UseRLVSpeedFactor ? GARVATRODataModel.Instance.RLVSpeedFactor : 1);
                    }
                    GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkDistance, userIndex, newTreadSpeedMs, false);
                    GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(ValueKey.vkDistance, userIndex, (_courseTargetPosition > -1 ? _courseTargetPosition : _course.getLengthInMeter() / 1000) - ((_courseStartPosition > -1 ? _courseStartPosition : 0) + newTreadSpeedMs), false);
                    // The grade is rounded to the nearest whole percent, with halves away from
                    // zero: 3.4 becomes 3 and -4.7 becomes -5. This integer goes to the belt and
                    // the display, while the measured pitch is shown separately.
                    Int32 newGradeInt = (Int32)(tnewGrade * 100 + (tnewGrade * 100 > 0 ? 0.5:-0.5));
                    tr.setPitch(newGradeInt);
                    tdata.PositionGeo = new Point2D(tnewCoursePoint.GeoPosition.X, tnewCoursePoint.GeoPosition.Y); // set new position for course progress
                    tdata.Height = tnewCoursePoint.Height; // set new position for coach
                    GARVATRODataModel.Instance.TrainingValues.setPercentValue(ValueKey.vkPitch, userIndex, newGradeInt, false);
                    GARVATRODataModel.Instance.TrainingValues.setPercentValue(ValueKey.vkCurrentPitch, userIndex, curPitch, false);

                    GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkHeight, userIndex, tnewCoursePoint.Height, false);

                    GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkHeightUp, userIndex, tnewCoursePoint.HeightUpFromStart - _courseStartHeightUp, false);
                    GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(ValueKey.vkHeightUp, userIndex, _courseTargetHeightUp - tnewCoursePoint.HeightUpFromStart, false);
                    tdata.Grade = newGradeInt;

                    // A positive normMaxSpeed caps the belt. When the current speed exceeds it,
                    // the belt's target is set to the cap.
                    if ((normMaxSpeed > 0) && (curSpeed > normMaxSpeed))
                    {
                        tr.setSpeed(normMaxSpeed);
                    }

                    tdata.RangeType = tnewCoursePoint.RangeType;
                    if (GARVATRODataModel.ActivateRemoteControl)
                    {
                        // Remote control receives the belt's target speed.
                        RemoteControl.Instance.SetCurrentSpeed(tr.Handle, targetSpeed);
                    }
                }
                else
                {

                    #region ending

                    // End handling matches the ergometer branch, without the speed override or the
                    // shadow reset.
                    Double lowspeedCourseLengthInMeter;
                    CoursePoint lowspeedlastPoint = default(CoursePoint);
                    lowspeedCourseLengthInMeter = _course.getLengthInMeter();
                    Int32 p = _course.getNumberOfPoints(tu.AlternateLineIndex) - 1;
                    Point2D mp = _course.getPoint(tu.AlternateLineIndex, p).GeoPosition;
                    Point3D utmgp = _course.getPoint(tu.AlternateLineIndex, p).Position3D;
                    Double h = _course.getPoint(tu.AlternateLineIndex, p).Height;

                    if (_courseStartPosition > -1)
                    {
                        lowspeedCourseLengthInMeter -= (_courseStartPosition * 1000d);
                    }

                    if (_courseTargetPosition > -1)
                    {
                        lowspeedCourseLengthInMeter = _courseTargetPosition - (_courseStartPosition > -1 ? _courseStartPosition : 0);
                        Double g = 0;
                        if (_course.calculatePathPoint(tu.AlternateLineIndex, (_courseStartPosition > -1 ? _courseStartPosition : 0) + lowspeedCourseLengthInMeter, out p, out lowspeedlastPoint, out g, out direction))
                        {
                            mp = lowspeedlastPoint.GeoPosition;
                            utmgp = lowspeedlastPoint.Position3D;
                            h = lowspeedlastPoint.Height;
                        }
                        lowspeedCourseLengthInMeter *= 1000d;
                    }


                    if (GARVATRODataModel.Instance.OnlineModus == true)
                    {
                        position = GARVATRODataModel.Instance.getByUserIndex(tu.OnlinePlayerIndex);
                        if (position != null)
                        {
                            position.Distance = (_courseStartPosition > 0 ? _courseStartPosition * 1000 : 0) + lowspeedCourseLengthInMeter;
                            position.Position = mp;
                            position.UTMPosition = utmgp;
                            position.CurrentSpeed = 0;
                        }
                    }
                    else
                    {
                        GARVATRODataModel.Instance.UserPositions[userIndex].Distance = (_courseStartPosition > 0 ? _courseStartPosition * 1000 : 0) + lowspeedCourseLengthInMeter;
                        GARVATRODataModel.Instance.UserPositions[userIndex].Position = mp;
                        GARVATRODataModel.Instance.UserPositions[userIndex].UTMPosition = utmgp;
                        GARVATRODataModel.Instance.UserPositions[userIndex].CurrentSpeed = 0;
                    }

                    GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkDistance, userIndex, lowspeedCourseLengthInMeter / 1000, false);
                    GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(ValueKey.vkDistance, userIndex, 0, false);
                    tdata.Distance = lowspeedCourseLengthInMeter / 1000;
                    tdata.PositionGeo = new Point2D(mp.X, mp.Y);
                    tdata.Height = h;
                    tu.endTraining();

                    #endregion
                }

                #endregion

            }
            #endregion
            
            #region rower, indoor_rower, oarmeter

            else if (tu.Device.IsRower)
            //-------------------------------------------------------------
            // ROWER PART
            //-------------------------------------------------------------
            {
                // Rower branch. Speed is modelled from stroke power and drag, then smoothed over
                // recent calls.
                DeviceRower row = (DeviceRower)tu.Device;
                row.getTime();
                // getCurrentPower is called, but its result is discarded. The model below uses the
                // average power.
                row.getCurrentPower();
                Int32 brake = (Int32)row.getPower();
                // Raw readings are copied into tdata and the display, truncated to integers where
                // needed.
                Double spm = row.getStrokesPerMinute();
                Double strokecount = row.getStrokes();
                Double avPower = row.getAvPower();
                Double maxPower = row.getMaxPower();

                tdata.BrakeLevel = (Int32)brake;
                tdata.Strokes = (Int32)strokecount;
                tdata.AvPower = avPower;
                tdata.MaxPower = maxPower;
                tdata.StrokesPerMinute = (Int32) spm;

                #region Apply speed algorithm

                // LastSpeed holds the smoothed km/h from the previous call. Converted to m/s, it
                // drives this tick's distance step in kilometres.
                Double speed = row.LastSpeed / 3.6;
                Double newBikeSpeedMs = row.HeightDistance + speed * tu.TimeDiff / 1000.0;

                Double speedKmh = speed * 3.6;

                // Calculate speed based on power value with dragfactors and mass

                Double waterDensity = 998;      // kg/m3
                Double airDensity = 1.293;      // kg/m3 

                Double weight = 20 + tu.UserData.Weight;                                  // 20kg => Ruder and Chair... 

                Double adjustFactor = 0.02;
                Double dragCoefficient = 0.4d;         // Cd 0.7.. rower 0.9.. Boot
                Double crossSection = 1;              //  m2
                Double boatSurface = 1;               // m2

                // Power der Stroke + wasser wird gegen speed verrechnet

                Double waterForce = ((waterDensity / 2) * adjustFactor * boatSurface * speed * speed);
                // Both terms are subtracted from power, so they act as losses. At 3 m/s the water
                // term is 499 * 0.02 * 9 = 89.8 and the air term is 0.6465 * 0.4 * 27 = 7.0, about
                // 97 in total.
                Double airForce = ((airDensity / 2) * dragCoefficient * crossSection * speed * speed * speed);


                Double consumePower = 0;
                Double time = tu.TimeDiff;

                // Stroke count from the previous tick's data, or 0 when there is none.
                Int32 last = tu.LastTrainingData == null ? 0 : tu.LastTrainingData.Strokes;

                // A new stroke adds the average power minus losses over one second. Between
                // strokes only the losses apply, over tu.TimeDiff as given.
                if ((Int32) strokecount > last)
                {
                    consumePower = avPower - (waterForce + airForce);
                    time = 1;
                }
                else
                {
                    consumePower = -(waterForce + airForce);
                }

                // Energy balance: kinetic energy (half m v squared) plus power times time,
                // multiplied by 2 / m, gives the new speed squared. Example: 100 kg at 3 m/s holds
                // 450 J; 200 W minus 97 W adds 103 J, so (450 + 103) * 2 / 100 = 11.06, about 3.33
                // m/s or 12.0 km/h.
                Double requestedSpeed = (((weight * speed * speed) / 2) + (consumePower * time)) * 2 / weight;

                // Non-positive values give 0 instead of a square root. The check below also
                // catches NaN.
                speedKmh = requestedSpeed > 0 ? Math.Sqrt(requestedSpeed) * 3.6 : 0;

                if (speedKmh < 0 || double.IsNaN(speedKmh))
                {
                    speedKmh = 0;
                }

                // Each call enqueues one sample, so the average spans the last five calls, not
                // five strokes. The queue is never empty at the division, because a sample was
                // just added.
                tu.RowerSpeedAverage.Enqueue(speedKmh);

                // Nur letzte 5 Schlaege mit einander verproben -- Mittelwert berechnen !!
                while (tu.RowerSpeedAverage.Count > 5)
                {
                    tu.RowerSpeedAverage.Dequeue(); // Frame Removal
                }
                // Zusamenfuehren bzw berechnen wert....
                Double av = 0;
                foreach(Double avs in tu.RowerSpeedAverage)
                {
                    av += avs;
                }

                speedKmh = av / tu.RowerSpeedAverage.Count;

                // The smoothed speed is stored for the next call's distance step and used for
                // every display.
                row.LastSpeed = speedKmh;

                #endregion

                UserPosition position;
                RaceUserTimeDist td;

                tdata.Speed = (Double)speedKmh; 
                // HeightDistance is saved only after the model runs, using the distance from the
                // previous speed.
                row.HeightDistance = newBikeSpeedMs;

                 td.distance = newBikeSpeedMs;
                td.Time = System.DateTime.UtcNow;

                tu.TimeDist.Add(td);

                #region speed average in case of no target duration


                // Remaining seconds are computed as in the ergometer branch.
                if (!GARVATRODataModel.Instance.Settings.TargetDurationOn)
                {
                    Double rest = (_courseTargetPosition > -1 ? _courseTargetPosition * 1000 : _course.getLengthInMeter()) - ((_courseStartPosition > -1 ? _courseStartPosition * 1000 : 0) + newBikeSpeedMs * 1000);
                    GARVATRODataModel.Instance.TrainingValues.setTimeAverage(ValueKey.vkTime, userIndex, Math.Max(0, (Int32)Math.Round(rest / (tu.SpeedAvMinMax.Average / 3.6))));
                }
                #endregion


                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkSpeed, userIndex, speedKmh, false);
                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkCurrentSpeed, userIndex, speedKmh, false);

                GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkAvPower, userIndex, (Int32)avPower, false);
                GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkMaxPower, userIndex, (Int32)maxPower, false);
                GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkStrokes, userIndex, (Int32)strokecount, false);
                GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkStrokesPerMinute, userIndex, (Int32)spm, false);
                GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkBrakeLevel, userIndex, brake, false);

                Int32 newLineIndex = 0;

                // Same course mapping and target cutoff as the other branches.
                bool ronCourse = _course.calculatePathPoint(tu.AlternateLineIndex, (_courseStartPosition > -1 ? _courseStartPosition : 0) + newBikeSpeedMs, out newLineIndex, out newCoursePoint, out newGrade, out direction);
                if (_courseTargetPosition > -1)
                {
                    if (((_courseStartPosition > -1 ? _courseStartPosition : 0) + newBikeSpeedMs) >= _courseTargetPosition)
                    {
                        ronCourse = false;
                    }
                }

                if (ronCourse)
                {
                    tdata.Distance = newBikeSpeedMs;

                    if (GARVATRODataModel.Instance.OnlineModus == true)
                    {
                        position = GARVATRODataModel.Instance.getByUserIndex(tu.OnlinePlayerIndex);
                        if (position != null)
                        {
                            position.Distance = ((_courseStartPosition > -1 ? _courseStartPosition : 0) + newBikeSpeedMs) * 1000;
                            position.LastCourseIndex = newLineIndex;
                            position.CurrentSpeed = speedKmh;
                        }
                    }
                    else
                    {
                        // Offline and online positions both store the smoothed speed without any
                        // RLV factor.
                        GARVATRODataModel.Instance.UserPositions[userIndex].Distance = ((_courseStartPosition > -1 ? _courseStartPosition : 0) + newBikeSpeedMs) * 1000;
                        GARVATRODataModel.Instance.UserPositions[userIndex].LastCourseIndex = newLineIndex;
                        GARVATRODataModel.Instance.UserPositions[userIndex].CurrentSpeed = speedKmh;
                    }
                    GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkDistance, userIndex, newBikeSpeedMs, false);
                    GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(ValueKey.vkDistance, userIndex, (_courseTargetPosition > -1 ? _courseTargetPosition : _course.getLengthInMeter() / 1000) - ((_courseStartPosition > -1 ? _courseStartPosition : 0) + newBikeSpeedMs), false);


                    tdata.PositionGeo = new Point2D(newCoursePoint.GeoPosition.X, newCoursePoint.GeoPosition.Y); // set new position for course progress
                    tdata.Height = newCoursePoint.Height; // set new position for coach
                    
                    GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkHeight, userIndex, newCoursePoint.Height, false);
                    
                    GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkHeightUp, userIndex, newCoursePoint.HeightUpFromStart - _courseStartHeightUp, false);
                    GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(ValueKey.vkHeightUp, userIndex, _courseTargetHeightUp - newCoursePoint.HeightUpFromStart, false);
                  
                    tdata.RangeType = newCoursePoint.RangeType;
                    if (GARVATRODataModel.ActivateRemoteControl)
                    {
                        // Remote control receives the rower's brake level.
                        RemoteControl.Instance.SetCurrentBrakeLevel(row.Handle, brake);
                    }
                }
                else
                {
                    
                    #region end training
                    
                    // End handling matches the treadmill branch: snap to the last point or to the
                    // target point, report the final distance, then endTraining.
                    Double courseLengthInMeter;
                    CoursePoint lastPoint = default(CoursePoint);
                    courseLengthInMeter = _course.getLengthInMeter();
                    Int32 p = _course.getNumberOfPoints(tu.AlternateLineIndex) - 1;
                    Point2D mp = _course.getPoint(tu.AlternateLineIndex, p).GeoPosition;
                    Point3D utmgp = _course.getPoint(tu.AlternateLineIndex, p).Position3D;
                    Double h = _course.getPoint(tu.AlternateLineIndex, p).Height;

                    if (_courseStartPosition > -1)
                    {
                        courseLengthInMeter -= (_courseStartPosition * 1000d);
                    }

                    if (_courseTargetPosition > -1)
                    {
                        courseLengthInMeter = _courseTargetPosition - (_courseStartPosition > -1 ? _courseStartPosition : 0);
                        Double g = 0;
                        if (_course.calculatePathPoint(tu.AlternateLineIndex, (_courseStartPosition > -1 ? _courseStartPosition : 0) + courseLengthInMeter, out p, out lastPoint, out g, out direction))
                        {
                            mp = lastPoint.GeoPosition;
                            utmgp = lastPoint.Position3D;
                            h = lastPoint.Height;
                        }
                        courseLengthInMeter *= 1000d;
                    }


                    if (GARVATRODataModel.Instance.OnlineModus == true)
                    {
                        position = GARVATRODataModel.Instance.getByUserIndex(tu.OnlinePlayerIndex);
                        if (position != null)
                        {
                            position.Distance = (_courseStartPosition > 0 ? _courseStartPosition * 1000 : 0) + courseLengthInMeter;
                            position.Position = mp;
                            position.UTMPosition = utmgp;
                            position.CurrentSpeed = 0;
                        }
                    }
                    else
                    {
                        GARVATRODataModel.Instance.UserPositions[userIndex].Distance = (_courseStartPosition > 0 ? _courseStartPosition * 1000 : 0) + courseLengthInMeter;
                        GARVATRODataModel.Instance.UserPositions[userIndex].Position = mp;
                        GARVATRODataModel.Instance.UserPositions[userIndex].UTMPosition = utmgp;
                        GARVATRODataModel.Instance.UserPositions[userIndex].CurrentSpeed = 0;
                    }
                    
                    GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkDistance, userIndex, courseLengthInMeter / 1000, false);
                    GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(ValueKey.vkDistance, userIndex, 0, false);
                    tdata.Distance = courseLengthInMeter / 1000;
                    tdata.PositionGeo = new Point2D(mp.X, mp.Y);
                    tdata.Height = h;
                    tu.endTraining();
                    #endregion
                }

                
           }
            #endregion
        }
#endregion
    }
}
