/*
 * Runs the controller's polling loop, which repeats until terminate is set and spaces its passes
 * at least 50 ms apart. While a training is running, each pass refreshes cached device data under
 * the device factory's block. It then walks every user to read pulse, energy, time and
 * device-specific values, set warning and limit flags in the shared TrainingValues, build a
 * TrainingData sample, pass it to the calculation for the course type, append it to the user and,
 * in online mode, send it to the race server. After that walk it commits device data under the
 * block again and handles camera rotation, the studio countdown, reconnect retries and a periodic
 * platform call. On every pass, running or not, it also raises property changes, rotates the
 * text-mode display and drives voice output.
 */
using System;
using System.Linq;

using GARVATRO.CourseManager;
using GARVATRO.DataModel;
using GARVATRO.Database;
using GARVATRO.Device;
using static GARVATRO.Database.Common;
using WMGeo;
using PELLERIX.CommonPCL;
using System.Runtime.CompilerServices;
using Math = System.Math;
using GARVATRO.OnlineClient;

namespace GARVATRO.TrainingController
{
    public partial class Controller : PELLERIX.CommonPCL.PropertyNotifyBase, System.IDisposable
    {
        /// <summary>
        /// Each pass first does the per-user training work, then the course, voice and per-second
        /// counter work, then sleeps off what is left of 50 ms. Setting terminate ends the loop
        /// only at the top of the next pass, so the current pass and its sleep always finish first.
        /// </summary>
        private void execute() 
        {
            while (!terminate) {

                // The pass start is taken in ticks so the pacing step at the bottom can sleep the
                // rest of the 50 ms slot; a pass that took 12 ms sleeps 38 ms.
                var starttick = DateTime.Now.Ticks;

                // The clock in the data model is refreshed on every pass, even when no training is
                // running.
                GARVATRODataModel.Instance.updateCurrentTime();

                // The device text is updated before the IsRunning check, so it also changes while
                // no training is active.
                updateDeviceText();

                //Aktuelle Werte holen
                if (IsRunning) {
                    // Set true when any user's running device has not yet reached its end; after
                    // the user loop it becomes TrainingValues.InTraining.
                    bool newInTraining = false;
                    // Set when any user's position speed was forced to zero; after the user loop
                    // it triggers a single UpdatePositionBindings call instead of one per user.
                    bool onlineRefresh = false;
                    // Set when any device reported new data in this pass; it raises
                    // realPositionsPerSecondCounter once per pass, not once per user.
                    bool refreshHorizontGauge = false;
                    // Set when any device is running, passive treadmills included; after the loop
                    // it decides whether keyExec is active or inactive.
                    bool onlineRefreshPassive = false;


                    // Every device's cached data is refreshed inside one WaitAndBlock/FreeBlock
                    // pair, so all values read in the user loop below come from the same refresh.
                    // The matching CommitData pass runs in a second blocked section after the
                    // loop.
                    DeviceFactory.Instance.WaitAndBlock();
                        for (int i = 0; i < _users.Count; i++) {
                            _users[i].Device.UpdateCachedData();
                        }
                    DeviceFactory.Instance.FreeBlock();

                    // idx is the user's slot in TrainingValues, in offline UserPositions and in
                    // the camera index, so the order of _users must not change while a training
                    // runs.
                    for (int idx = 0; idx < _users.Count; idx++) {
                        // For users above index 0 the ghost logic treats the device as a ghost
                        // device that follows user 0's time.
                        TrainingUser u = _users[idx];
                        GARVATRO.Device.DeviceBase dev = u.Device;
                        
                        // isMe starts true only when more than one user trains; it becomes false
                        // only below, when the device is running and not passive outside recovery.
                        // If it stays true, the displayed values for this user are replaced by
                        // their stored averages at the end of the loop body. Example: two users,
                        // second device stopped, so isMe stays true and the averages are shown for
                        // slot 1.
                        bool isMe = (_users.Count > 1);

                        // The gear panel visibility for this slot follows the device on every
                        // pass.
                        GARVATRO.DataModel.GARVATRODataModel.Instance.TrainingValues.setGearView(idx, dev.HasGearPanels);
                        // Only an online status of 1 takes the full path. Any other value marks
                        // the device as stopped and sets its position speed to zero in the else
                        // branch at the bottom of the loop body.
                        if (dev.getOnlineStatus(false) == 1) {
                            // Only treadmills can be passive, and the cast to DeviceLaufband
                            // depends on IsTreadmill being true. A passive treadmill is treated
                            // like a stopped device below, even while isRunning reports true.
                            bool passiv = dev.IsTreadmill ? ((DeviceLaufband)dev).isPassiv() : false;
                            // getNewData is read once and kept, because its result decides the
                            // gauge counter, all of the sample processing and the recovery branch
                            // in this same pass.
                            int getNewData = dev.getNewData();
                            if (getNewData == 1) {
                                // The flag only counts this pass for the per-second statistics;
                                // any user with new data sets it.
                                refreshHorizontGauge = true;
                            }
                            // This flag ignores passive and at-end states, so a running passive
                            // treadmill still keeps keyExec active.
                            if (dev.isRunning()) {
                                onlineRefreshPassive = true;
                            }                            
                          
                            // The device is either in normal training or in recovery. Recovery
                            // pulse values are collected in the else-if branch, and only on passes
                            // with new data from a device that is not a ghost device.
                            if (!dev.inRecovery()) {
                                // Recovery is one shared object, so any user whose device is out
                                // of recovery clears the global InRecovery flag.
                                GARVATRO.DataModel.GARVATRODataModel.Instance.Recovery.InRecovery = false;
                                // A user who ended the course and then went through recovery gets
                                // stopTraining once. Clearing WasInRecovery keeps this from
                                // repeating on later passes.
                                if (u.IsAtEnd && u.WasInRecovery) {
                                    stopTraining(false, false);
                                    u.WasInRecovery = false;
                                }


                                // A stopped or passive device marks the user as stopped. When a
                                // real (non-ghost) device stops while ghost trainings exist, all
                                // users from index 1 upward get their ghost paused; index 0 is the
                                // one the ghosts follow. The time sync further down clears the
                                // pause again.
                                if (!dev.isRunning() || passiv) {
                                    u.DeviceWasStopped = true;
                                    if (!dev.isGhostDevice() && _ghostTrainings.Count > 0) {
                                        for (int i = 1; i < _users.Count; i++) {
                                            _users[i].Device.setGhostStopped(true);
                                        }
                                    }
                                } else {
                                    // Only a running device that has not reached its end counts as
                                    // training, and it takes this user out of the averaged
                                    // display.
                                    if (!dev.isAtEnd()) {
                                        newInTraining = true;
                                    }
                                    isMe = false;
                                }


                                // All pulse, sample and display handling below runs only on passes
                                // where the device reported new data. On other passes the last
                                // shown values stay.
                                if (getNewData == 1) {
                                    // The time difference is calculated before the sample is built
                                    // and appended, since appendData follows in the same pass.
                                    u.calculateTimeDiff();
                                    // The device pulse is the default source. Outside studio mode
                                    // a heart-rate sensor reading replaces it when the reading is
                                    // positive, or always when the user set the sensor as single
                                    // source. Example: device 120 and sensor 0 gives 120, but with
                                    // single source on it gives 0.
                                    int currentPulse2 = (int)dev.getPulse();
                                    if (!GARVATRODataModel.Instance.StudioModus && GARVATRODataModel.Instance.CurrentHeartRate != null) {
                                        int hr = GARVATRODataModel.Instance.CurrentHeartRate.HeartRate;
                                        if (hr > 0 || u.UserData.HeartRateDeviceAsSingleSource) {
                                            currentPulse2 = hr;
                                        }
                                    }
                                    // Pulse values of 10 or less count as no pulse. LastPulseValue
                                    // also drives the blinking pulse icon at the end of the loop
                                    // body.
                                    u.HasPulse = currentPulse2 > 10;
                                    u.LastPulseValue = currentPulse2;

                                    // With a max pulse set, the percent tile shows pulse divided
                                    // by the max value: 171 with a max of 180 gives 95.0. The max
                                    // value itself goes into the average slot of that tile. The
                                    // check for a value above 0 keeps this from dividing by zero.
                                    if (GARVATRODataModel.Instance.Settings.MaxPulseOn && GARVATRODataModel.Instance.Settings.MaxPulseValue > 0) {
                                        int maxValue = GARVATRODataModel.Instance.Settings.MaxPulseValue;

                                        GARVATRODataModel.Instance.TrainingValues.setPercentValue(ValueKey.vkPulsePercent, idx, (Double)currentPulse2 / (Double)maxValue * 100, false);
                                        GARVATRODataModel.Instance.TrainingValues.setIntAverage(ValueKey.vkPulsePercent, idx, maxValue, false);

                                        // Above the max pulse the percent tile gets the MaxPulse
                                        // warning and an Up limit. The sound plays once per time
                                        // the pulse goes above the max, because
                                        // MaxPulseSoundPlayed stays set until the pulse falls back
                                        // to the max or lower.
                                        if (currentPulse2 > maxValue) {
                                            GARVATRODataModel.Instance.TrainingValues.setBackgroundWarning(ValueKey.vkPulsePercent, idx, (int)TrainingValueWarning.MaxPulse);
                                            GARVATRODataModel.Instance.TrainingValues.setLimit(ValueKey.vkPulsePercent, idx, (int)TrainingValueLimit.Up);

                                            if (!u.MaxPulseSoundPlayed && GARVATRODataModel.Instance.Settings.PlayMaxPulseSound) {
                                                u.MaxPulseSoundPlayed = true;
                                                // Any exception from playing the sound is caught and
                                                // dropped, so it cannot end the loop.
                                                try {
                                                    Platform.PlaySound(GARVATRODataModel.Instance.Settings.MaxPulseSoundFile);
                                                } catch (Exception) {
                                                }
                                            }
                                        } else {
                                            // At or below the max, the warning and limit are
                                            // cleared and the sound flag is reset, so the next
                                            // time the pulse goes above the max the sound plays
                                            // again.
                                            GARVATRODataModel.Instance.TrainingValues.setBackgroundWarning(ValueKey.vkPulsePercent, idx, (int)TrainingValueWarning.None);
                                            GARVATRODataModel.Instance.TrainingValues.setLimit(ValueKey.vkPulsePercent, idx, (int)TrainingValueLimit.Nothing);
                                            u.MaxPulseSoundPlayed = false;
                                        }
                                    }

                                    // FirstOverTargetPulse is set once the pulse has gone above
                                    // the lower bound and is never reset here. Falling below the
                                    // area only counts after that, so a training that starts below
                                    // the area gives no Down warning. Example with a minimum of
                                    // 120: 100 at the start gives no warning, but 110 after having
                                    // reached 125 does.
                                    if (GARVATRODataModel.Instance.Settings.ShowTargetPulseArea && currentPulse2 > GARVATRODataModel.Instance.Settings.MinTargetPulse) {
                                        u.FirstOverTargetPulse = true;
                                    }

                                    bool targetPulseWarning = false;
                                    if (GARVATRODataModel.Instance.Settings.ShowTargetPulseArea) {
                                        // The target-area warning is left out when max pulse is on
                                        // and the pulse is above the max value; the max-pulse
                                        // branch below then owns the vkPulse tile. Warning type 4
                                        // marks above the area and 3 marks below it.
                                        if (currentPulse2 > GARVATRODataModel.Instance.Settings.MaxTargetPulse || (currentPulse2 < GARVATRODataModel.Instance.Settings.MinTargetPulse && u.FirstOverTargetPulse)) {
                                            if (!GARVATRODataModel.Instance.Settings.MaxPulseOn || currentPulse2 <= GARVATRODataModel.Instance.Settings.MaxPulseValue) {

                                                int warningType = 3;
                                                if (currentPulse2 > GARVATRODataModel.Instance.Settings.MaxTargetPulse) {
                                                    warningType = 4;
                                                }
                                                // The background warning and the Up or Down limit
                                                // are set together so the tile shows both the color
                                                // and the direction.
                                                GARVATRODataModel.Instance.TrainingValues.setBackgroundWarning(ValueKey.vkPulse, idx, warningType);

                                                if (currentPulse2 > GARVATRODataModel.Instance.Settings.MaxTargetPulse) {
                                                    GARVATRODataModel.Instance.TrainingValues.setLimit(ValueKey.vkPulse, idx, (int)TrainingValueLimit.Up);
                                                } else {
                                                    GARVATRODataModel.Instance.TrainingValues.setLimit(ValueKey.vkPulse, idx, (int)TrainingValueLimit.Down);
                                                }
                                                // This flag keeps the max-pulse and clearing
                                                // branches below from overwriting the target-area
                                                // flags that were just set.
                                                targetPulseWarning = true;
                                            }
                                        }
                                    }

                                    // Example with area 120–150 and max 180: a pulse of 185 skips
                                    // the area warning because it is above the max, so this branch
                                    // sets the Pulse warning and Up, since 185 is above 150. A
                                    // pulse of 160 gets area warning 4 with Up instead.
                                    if (!targetPulseWarning && GARVATRODataModel.Instance.Settings.MaxPulseOn && currentPulse2 > GARVATRODataModel.Instance.Settings.MaxPulseValue) {
                                        GARVATRODataModel.Instance.TrainingValues.setBackgroundWarning(ValueKey.vkPulse, idx, (int)TrainingValueWarning.Pulse);

                                        if (currentPulse2 > GARVATRODataModel.Instance.Settings.MaxTargetPulse) {
                                            GARVATRODataModel.Instance.TrainingValues.setLimit(ValueKey.vkPulse, idx, (int)TrainingValueLimit.Up);
                                        } else {
                                            GARVATRODataModel.Instance.TrainingValues.setLimit(ValueKey.vkPulse, idx, (int)TrainingValueLimit.Down);
                                        }
                                    } else if (!targetPulseWarning) {
                                        GARVATRODataModel.Instance.TrainingValues.setBackgroundWarning(ValueKey.vkPulse, idx, (int)TrainingValueWarning.None);
                                        GARVATRODataModel.Instance.TrainingValues.setLimit(ValueKey.vkPulse, idx, (int)TrainingValueLimit.Nothing);
                                    }

                                    // The pulse value is written after its flags, so the tile
                                    // never shows a new value with the previous pass's warning.
                                    GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkPulse, idx, currentPulse2, false);

                                    // The countdown comes from the joined race in online mode
                                    // (false without a race) and from the local studio countdown
                                    // in studio-only mode; otherwise it is false. When both modes
                                    // are on, the online race wins.
                                    bool inCountDown = false;
                                    if (GARVATRODataModel.Instance.OnlineModus) {
                                        Race jr = GARVATRODataModel.Instance.OnlineClient.JoinedRace;
                                        if (jr != null) {
                                            inCountDown = jr.InCountDown;
                                        }
                                    } else if (GARVATRODataModel.Instance.StudioModus) {
                                        inCountDown = studioInCountDown;
                                    }


                                    // A sample is recorded only while the device runs, has not
                                    // reached its end, no countdown is active and the treadmill is
                                    // not passive. Every other case takes the idle branch that
                                    // zeroes the speed values.
                                    if (dev.isRunning() && !dev.isAtEnd() && !inCountDown && !passiv) {
                                        // For IPN courses the course's slot index is written into
                                        // the user's latest IPN test and saved. IPNSlotIncreased
                                        // limits this to once per user, and it is set even when no
                                        // IPN test was found.
                                        if (_course.IsIPNCourse && !u.IPNSlotIncreased) {
                                            Training trainingIPN = DB.Instance.getLatestIPNTest(u.UserData.ID);
                                            if (trainingIPN != null && trainingIPN.WithIPN) {
                                                trainingIPN.IPN.LastSlot = _course.SlotIndex;
                                                trainingIPN.updateIPN();
                                            }
                                            u.IPNSlotIncreased = true;
                                        }

                                        // While a user is actively training in standalone mode,
                                        // auto logout is turned off. The idle branch below turns
                                        // it back on.
                                        newInTraining = true;
                                        if (!GARVATRODataModel.Instance.StudioModus && !GARVATRODataModel.Instance.OnlineModus)
                                        {
                                            GARVATRODataModel.Instance.AutoLogoutObject.Active = false;
                                        }
                                        // The device energy is divided by 1000 before it is shown
                                        // and stored; 250000 from the device becomes 250.
                                        double joule = dev.getJoule() / 1000d;
                                        GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkEnergy, idx, (int)joule, false);

                                        if (GARVATRODataModel.Instance.Settings.TargetEnergyOn)
                                        {
                                            // With a target energy set, the average slot shows the
                                            // energy still missing, cut to an int: target 300 and
                                            // 120.5 reached gives 179.
                                            GARVATRODataModel.Instance.TrainingValues.setIntAverage(ValueKey.vkEnergy, idx, (int)(GARVATRODataModel.Instance.Settings.TargetEnergy - joule), false);
                                        } else
                                        { 
                                            // Without a target the average slot is cleared, so an
                                            // earlier target value does not stay on the tile.
                                            GARVATRODataModel.Instance.TrainingValues.clearAverage(ValueKey.vkEnergy, idx);
                                        }

                                        // In a continued training the device may count again from
                                        // zero, so the stored start time is added while the device
                                        // time is still below it. Example: start 600 and device 45
                                        // gives 645. Once the device itself reaches 600, its time
                                        // is used as it is.
                                        int seconds = (int)dev.getTime();
                                        if (trainingContinued && seconds < (int)startTimeForContinue) {
                                            seconds = (int)startTimeForContinue + seconds;
                                        }
                                        // The device distance is divided by 1000 in the same way
                                        // as the energy.
                                        double distanceKM = dev.getDistance() / 1000d;

                                        // On the first sample after the countdown ended, the
                                        // current time, energy and distance are stored once per
                                        // user as deltas (guarded by TimeDeltaSet), except in a
                                        // continued training. Online mode subtracts the time and
                                        // energy deltas from each sample below.
                                        if (GARVATRODataModel.Instance.OnlineModus || GARVATRODataModel.Instance.StudioModus) {
                                            if (u.CountDownEnded) {
                                                u.CountDownEnded = false;
                                                if (!trainingContinued && !u.TimeDeltaSet)
                                                {
                                                    u.TimeDeltaSet = true;
                                                    u.TimeDelta = seconds;
                                                    u.EnergyDelta = (int)joule;
                                                    u.DistanceDelta = distanceKM;
                                                }
                                            }
                                        }
                                        // Each sample carries the settings' pulse area, RPM area
                                        // and max pulse that were active when it was taken. The
                                        // RPM area is only stored for ergometers.
                                        TrainingData td = new TrainingData();
                                        if (GARVATRODataModel.Instance.Settings.ShowTargetPulseArea) {
                                            td.WithPulseArea = true;
                                            td.PulseAreaMin = (double)GARVATRODataModel.Instance.Settings.MinTargetPulse;
                                            td.PulseAreaMax = (double)GARVATRODataModel.Instance.Settings.MaxTargetPulse;
                                        }
                                        if (GARVATRODataModel.Instance.Settings.ShowTargetRPMArea && dev.IsErgometer) {
                                            td.WithRPMArea = true;
                                            td.RPMAreaMin = (double)GARVATRODataModel.Instance.Settings.MinTargetRPM;
                                            td.RPMAreaMax = (double)GARVATRODataModel.Instance.Settings.MaxTargetRPM;
                                        }
                                        if (GARVATRODataModel.Instance.Settings.MaxPulseOn) {
                                            td.WithMaxPulse = true;
                                            td.MaxPulse = (double)GARVATRODataModel.Instance.Settings.MaxPulseValue;
                                        }


                                        // Online mode counts time and energy from the end of the
                                        // countdown, so device time 130 with a delta of 10 stores
                                        // 120. The time tile follows the race clock, RaceTimeMS
                                        // divided by 1000, instead of the device.
                                        if (GARVATRODataModel.Instance.OnlineModus) {
                                            seconds = seconds - u.TimeDelta;
                                            joule = joule - u.EnergyDelta;
                                            Race jr = GARVATRODataModel.Instance.OnlineClient.JoinedRace;
                                            if (jr != null) {
                                                GARVATRODataModel.Instance.TrainingValues.setTimeValue(ValueKey.vkTime, idx, jr.RaceTimeMS / 1000);
                                            }
                                        } else {
                                            // Offline mode shows the device seconds. With a target
                                            // duration set, the average slot shows the time left:
                                            // target 1800 at 600 shows 1200.
                                            GARVATRODataModel.Instance.TrainingValues.setTimeValue(ValueKey.vkTime, idx, seconds);
                                            if (GARVATRODataModel.Instance.Settings.TargetDurationOn)
                                            {
                                                GARVATRODataModel.Instance.TrainingValues.setTimeAverage(ValueKey.vkTime, idx, GARVATRODataModel.Instance.Settings.TargetDuration - seconds);
                                            }
                                        }

                                        // The stored energy and time are the values after the
                                        // online deltas were subtracted, not the raw device
                                        // values.
                                        td.Energy = joule;
                                        td.Pulse = (double)currentPulse2;
                                        td.PointInTime = seconds;



                                        // During cooldown the device text shows the seconds left
                                        // for the real rider: duration 120, started at 650, now
                                        // 700 gives 70. The replay identifier and a 3000 ms wait
                                        // hand the cooldown announcement to the voice section
                                        // further down.
                                        if (inCooldown && !u.IsGhost)
                                        { 
                                            GARVATRODataModel.Instance.DeviceText = string.Format(GARVATRODataModel.Instance.getSR("DeviceText_CoolDownSec"), coolDownDuration - (seconds - coolDownStartTime));
                                            voiceReplayIdentifier = "DeviceText_CoolDown";
                                            voiceWaitMS = 3000;
                                        }

                                        // PulsePercent is only set when a positive max value
                                        // exists, which keeps this from dividing by zero.
                                        if (GARVATRODataModel.Instance.Settings.MaxPulseOn) {
                                            if (GARVATRODataModel.Instance.Settings.MaxPulseValue > 0) {
                                                td.PulsePercent = (double)currentPulse2 / (double)GARVATRODataModel.Instance.Settings.MaxPulseValue * 100;
                                            }
                                        }

                                        // Schatten
                                        if (idx == 0 && _ghostTrainings.Count > 0) {
                                            for (int i = 1; i < _users.Count; i++) {
                                                TrainingUser ug = _users[i];
                                                if (!ug.Device.isAtEnd()) {
                                                    ug.Device.setGhostTime(seconds);
                                                    if (ug.Device.isGhostStopped()) {
                                                        ug.Device.setGhostStopped(false);
                                                    }
                                                }
                                            }
                                        }

                                        // The ergometer cast depends on IsErgometer being true.
                                        // The RPM is cut to an int before it is shown and stored.
                                        if (u.Device.IsErgometer) {
                                            GARVATRO.Device.DeviceErgoMeter devErgo = (GARVATRO.Device.DeviceErgoMeter)dev;
                                            int currentRPM = (int)devErgo.getRPM();
                                            double currentPowerRange = devErgo.getPowerRange();

                                            // FirstTargetRPMArea is set once the RPM has gone
                                            // above the lower bound, in the same way as the pulse.
                                            // Example with area 60–90: 95 gives Up, and 55 gives
                                            // Down only after 60 has been passed once.
                                            if (GARVATRODataModel.Instance.Settings.ShowTargetRPMArea && currentRPM > GARVATRODataModel.Instance.Settings.MinTargetRPM) {
                                                u.FirstTargetRPMArea = true;
                                            }

                                            if (GARVATRODataModel.Instance.Settings.ShowTargetRPMArea) {
                                                if (currentRPM > GARVATRODataModel.Instance.Settings.MaxTargetRPM || (currentRPM < GARVATRODataModel.Instance.Settings.MinTargetRPM && u.FirstTargetRPMArea)) {
                                                    if (currentRPM > GARVATRODataModel.Instance.Settings.MaxTargetRPM) {
                                                        GARVATRODataModel.Instance.TrainingValues.setLimit(ValueKey.vkRPM, idx, (int)TrainingValueLimit.Up);
                                                    } else {
                                                        GARVATRODataModel.Instance.TrainingValues.setLimit(ValueKey.vkRPM, idx, (int)TrainingValueLimit.Down);
                                                    }
                                                } else {
                                                    GARVATRODataModel.Instance.TrainingValues.setLimit(ValueKey.vkRPM, idx, (int)TrainingValueLimit.Nothing);
                                                }
                                            } else {
                                                GARVATRODataModel.Instance.TrainingValues.setLimit(ValueKey.vkRPM, idx, (int)TrainingValueLimit.Nothing);
                                            }

                                            // Any nonzero power range from the ergometer turns the
                                            // RPM tile's background into the ErgoPowerLimit
                                            // warning. Zero clears it.
                                            if (currentPowerRange != 0) {
                                                GARVATRODataModel.Instance.TrainingValues.setBackgroundWarning(ValueKey.vkRPM, idx, (int)TrainingValueWarning.ErgoPowerLimit);
                                            } else {
                                                GARVATRODataModel.Instance.TrainingValues.setBackgroundWarning(ValueKey.vkRPM, idx, (int)TrainingValueWarning.None);
                                            }

                                            GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkRPM, idx, currentRPM, false);
                                            // Only ergometers set td.RPM here, so samples from
                                            // other devices keep whatever TrainingData starts
                                            // with.
                                            td.RPM = (double)currentRPM;

                                            GARVATRO.DataModel.GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkCurrentPower, idx, devErgo.getCurrentPower(), false);
                                        }


                                        // The sample goes through the calculation for the course
                                        // type before it is appended. The online block below reads
                                        // fields such as Distance, Speed, Power and PositionGeo
                                        // from it. Course types not listed get no calculation and
                                        // are appended as they are.
                                        if (_course.CourseType == CourseType.FitnessTest || _course.CourseType == CourseType.IPN) {
                                            calculateFitnessTraining(u, idx, td);
                                        } else if (_course.CourseType == CourseType.WalkingTest || _course.CourseType == CourseType.Walking) {
                                            calculateWalkingTraining(u, idx, td);
                                        } else if (_course.CourseType == CourseType.PulseStress) {
                                            calculatePulseTraining(u, idx, td);
                                        } else if (_course.CourseType == CourseType.PowerMapFree) {
                                            calculatePowerDistanceTraining(u, idx, td);
                                        } else if (_course.CourseType == CourseType.SpeedMapFree) {
                                            calculateSpeedDistanceTraining(u, idx, td);
                                        } else if (_course.CourseType == CourseType.GradeMapFree || _course.CourseType == CourseType.PowerMapFixed || _course.CourseType == CourseType.DistanceTrsh) {
                                            calculateHeightProfileTraining(u, idx, td);
                                        } else if (_course.CourseType == CourseType.BrakeLevel) {                                            
                                            calculateBrakeLevelTraining(u, idx, td);
                                        }

                                        // The sample is appended before the accumulators such as
                                        // PowerAvMinMax are read below, so their values include
                                        // this pass.
                                        u.appendData(td);

                                        // Devices with a MaxValue above 600 get a display scale of
                                        // 400, rounded up to the next full hundred once the user's
                                        // maximum power goes above 400: 437 gives (4+1)*100 = 500,
                                        // and exactly 400 stays 400. Smaller devices use their
                                        // MaxValue directly. MaxPowerForDisplay is shared, so the
                                        // last ergometer user in the pass sets it.
                                        if (u.Device.IsErgometer) {
                                            if (u.Device.MaxValue > 600) {
                                                if (u.PowerAvMinMax.Maximum > 400)
                                                    MaxPowerForDisplay = ((int)u.PowerAvMinMax.Maximum / 100 + 1) * 100;
                                                else
                                                    MaxPowerForDisplay = 400;
                                            } else
                                                MaxPowerForDisplay = (int)u.Device.MaxValue;
                                        }

                                        // Studio mode skips the per-sample user binding update.
                                        if (!GARVATRODataModel.Instance.StudioModus) {
                                            GARVATRODataModel.Instance.UpdateUserDataBindings();
                                        }

                                        // Each average is written only when its accumulator has
                                        // values, so tiles with no data keep their previous
                                        // average.
                                        if (u.PowerAvMinMax.HasValues)
                                            GARVATRODataModel.Instance.TrainingValues.setIntAverage(ValueKey.vkPower, idx, (int)u.PowerAvMinMax.Average, true);
                                        if (u.SpeedAvMinMax.HasValues)
                                            GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(ValueKey.vkSpeed, idx, u.SpeedAvMinMax.Average, true);
                                        if (u.RpmAvMinMax.HasValues)
                                            GARVATRODataModel.Instance.TrainingValues.setIntAverage(ValueKey.vkRPM, idx, (int)u.RpmAvMinMax.Average, true);
                                        if (u.GradeAvMinMax.HasValues)
                                            GARVATRODataModel.Instance.TrainingValues.setPercentAverage(ValueKey.vkPitch, idx, u.GradeAvMinMax.Average, true);
                                        if (u.PulseAvMinMax.HasValues)
                                            GARVATRODataModel.Instance.TrainingValues.setDoubleAverage(ValueKey.vkPulse, idx, u.PulseAvMinMax.Average, true);
                                        if (u.SPMAvMinMax.HasValues)
                                            GARVATRODataModel.Instance.TrainingValues.setIntAverage(ValueKey.vkStrokesPerMinute, idx, (int)u.SPMAvMinMax.Average, true);

                                        if (u.AvPowerAvMinMax.HasValues)
                                            GARVATRODataModel.Instance.TrainingValues.setIntAverage(ValueKey.vkAvPower, idx, (int)u.AvPowerAvMinMax.Average, true);
                                        if (u.MaxPowerAvMinMax.HasValues)
                                            GARVATRODataModel.Instance.TrainingValues.setIntAverage(ValueKey.vkMaxPower, idx, (int)u.MaxPowerAvMinMax.Average, true);

                                        // In online mode the sample is copied into the race user
                                        // and sent to the server: in studio mode the race user is
                                        // found by OnlineUserID, otherwise the own race user is
                                        // used. Rowers use a separate send call. A null race user
                                        // skips both the send and the ranking update.
                                        if (GARVATRODataModel.Instance.OnlineModus) {
                                            if (GARVATRODataModel.Instance.StudioModus) {
                                                RaceUser ru = GARVATRODataModel.Instance.OnlineClient.getStudioRaceUser(u.OnlineUserID);
                                                if (ru != null) {
                                                    ru.average = false;
                                                    ru.isRunning = true;
                                                    ru.devTime = td.PointInTime;
                                                    ru.Distance = td.Distance;
                                                    ru.speed = td.Speed;
                                                    ru.power = (int)td.Power;
                                                    ru.energy = (int)td.Energy;
                                                    ru.avPower = (int)td.AvPower;
                                                    ru.maxPower = (int)td.MaxPower;
                                                    ru.spm = td.StrokesPerMinute;
                                                    ru.strokes = td.Strokes;
                                                    ru.brakeLevel = td.BrakeLevel;
                                                    ru.grade = td.Grade;
                                                    ru.rpm = (int)td.RPM;
                                                    ru.pulse = (int)td.Pulse;
                                                    ru.gear = td.Gear;
                                                    // Pulse percent uses the max pulse from the
                                                    // settings. If that is 0, it falls back to the
                                                    // user's custom max or else the user's default max.
                                                    // Example: settings 0, custom 190, pulse 152 gives
                                                    // 80. If all are 0, pulsePercent keeps its earlier
                                                    // value.
                                                    int maxPulse = GARVATRODataModel.Instance.Settings.MaxPulseValue;
                                                    if (maxPulse == 0) 
                                                        maxPulse = u.UserData.HasCustomMaxPulse ? u.UserData.CustomMaxPulse : u.UserData.MaxPulse;
                                                    if (maxPulse > 0)
                                                        ru.pulsePercent = (double)td.Pulse / (double)maxPulse * 100;
                                                    ru.xpos = td.PositionGeo.X;
                                                    ru.ypos = td.PositionGeo.Y;
                                                    ru.inShadow = td.InShadow;
                                                    ru.rangeType = td.RangeType;
                                                    // The age is reset and the arrival time is stamped
                                                    // with UTC ticks, so this locally filled entry
                                                    // counts as fresh data.
                                                    ru.serverDataAge = 0;
                                                    ru.incomingTime = DateTime.UtcNow.Ticks;

                                                    // Each sent sample also adds a distance and UTC time
                                                    // entry to the race user's timeDist list.
                                                    RaceUserTimeDist rudt = new RaceUserTimeDist();
                                                    rudt.distance = ru.Distance;
                                                    rudt.Time = DateTime.UtcNow;
                                                    ru.timeDist.Add(rudt);

                                                    if (u.Device.IsRower)
                                                        GARVATRODataModel.Instance.OnlineClient.sendStudioRaceDataRower(ru.id);
                                                    else
                                                        GARVATRODataModel.Instance.OnlineClient.sendStudioRaceData2(ru.id);
                                                    // Rankings are updated right after each own sample
                                                    // without waiting for the server, so the local order
                                                    // moves at once.
                                                    updateRaceRankings (false);
                                                }
                                            } else {
                                                RaceUser ru = GARVATRODataModel.Instance.OnlineClient.getMyRaceUser();
                                                if (ru != null) {
                                                    ru.average = false;
                                                    ru.isRunning = true;
                                                    ru.devTime = td.PointInTime;
                                                    ru.Distance = td.Distance;
                                                    ru.speed = td.Speed;
                                                    ru.power = (int)td.Power;
                                                    ru.energy = (int)td.Energy;
                                                    ru.avPower = (int)td.AvPower;
                                                    ru.maxPower = (int)td.MaxPower;
                                                    ru.spm = td.StrokesPerMinute;
                                                    ru.strokes = td.Strokes;
                                                    ru.brakeLevel = td.BrakeLevel;
                                                    ru.grade = td.Grade;
                                                    ru.rpm = (int)td.RPM;
                                                    ru.pulse = (int)td.Pulse;
                                                    ru.gear = td.Gear;
                                                    // Same max-pulse fallback as the studio branch
                                                    // above, using this user's data.
                                                    int maxPulse = GARVATRODataModel.Instance.Settings.MaxPulseValue;
                                                    if (maxPulse == 0) 
                                                        maxPulse = u.UserData.HasCustomMaxPulse ? u.UserData.CustomMaxPulse : u.UserData.MaxPulse;
                                                    if (maxPulse > 0)
                                                        ru.pulsePercent = (double)td.Pulse / (double)maxPulse * 100;
                                                    ru.xpos = td.PositionGeo.X;
                                                    ru.ypos = td.PositionGeo.Y;
                                                    ru.inShadow = td.InShadow;
                                                    ru.rangeType = td.RangeType;
                                                    ru.serverDataAge = 0;
                                                    ru.incomingTime = DateTime.UtcNow.Ticks;

                                                    RaceUserTimeDist rudt = new RaceUserTimeDist();
                                                    rudt.distance = ru.Distance;
                                                    rudt.Time = DateTime.UtcNow;
                                                    ru.timeDist.Add(rudt);

                                                    if (u.Device.IsRower)
                                                        GARVATRODataModel.Instance.OnlineClient.sendMyRaceDataRower();
                                                    else
                                                        GARVATRODataModel.Instance.OnlineClient.sendMyRaceData2();
                                                    // As in the studio branch, rankings follow each
                                                    // sample sent.
                                                    updateRaceRankings (false);
                                                }
                                            }
                                        }


                                        // At the end of the course the order is: tell the race
                                        // server the user finished, store the cooldown or mark the
                                        // course as finished, stop the training with or without
                                        // recovery, mark the device as at end, then raise
                                        // userIsAtEndEvent on the main thread.
                                        if (u.IsAtEnd) {
                                            if (GARVATRODataModel.Instance.OnlineModus) {
                                                if (GARVATRODataModel.Instance.StudioModus) {
                                                    GARVATRODataModel.Instance.OnlineClient.sendRaceFinished(u.OnlineUserID);
                                                } else {
                                                    GARVATRODataModel.Instance.OnlineClient.sendRaceFinished();
                                                }
                                            }

                                            // A user who ends during cooldown gets the cooldown
                                            // appended. Only outside cooldown is the course info
                                            // marked Finished and saved through its queue update.
                                            if (inCooldown) {
                                                u.appendCoolDown();
                                            } else
                                            {
                                                u.CourseInfoData.Finished = true;
                                                ((QueueObject)u.CourseInfoData).update();
                                            }

                                            // Recovery runs only on a real device (not demo or
                                            // ghost) outside studio mode, when the setting is on
                                            // and the course is none of IPN test, target pulse or
                                            // max pulse. In that case the device is put into
                                            // recovery before stopTraining is called with true as
                                            // its second argument.
                                            if (!dev.isDemoDevice() && !dev.isGhostDevice() 
                                                && !GARVATRODataModel.Instance.StudioModus 
                                                && !_course.IsIPNTest 
                                                && !_course.WithTargetPulse 
                                                && !_course.MaxPulse
                                                && GARVATRODataModel.Instance.Settings.RecoveryAfterTraining) 
                                            {
                                                dev.Recovery();
                                                stopTraining(false, true);
                                            } else {
                                                stopTraining(false, false);
                                            }
                                            // The device is marked at end after stopTraining, so
                                            // later passes see isAtEnd and take the idle path
                                            // instead of repeating the end handling.
                                            dev.setAtEnd(true);

                                            if (userIsAtEndEvent != null) {
                                                // The event is handed to the main thread with the
                                                // user as its argument.
                                                Helper.CallDelegateOnMainThread(userIsAtEndEvent, u);
                                            }
                                        } else
                                        {
                                            // Each sample that is not the end clears
                                            // DeviceWasStopped again, which undoes the mark set
                                            // when the device was stopped or passive.
                                            u.DeviceWasStopped = false;
                                        }     
                                        
                                    // alles auf 0 Info da Player im Stillstand
                                    } else {
                                        // Idle path (stopped, at end, in countdown or passive):
                                        // the RPM warning is cleared and RPM, speed, current speed
                                        // and strokes per minute are set to 0. Pulse and the other
                                        // tiles keep their values.
                                        GARVATRODataModel.Instance.TrainingValues.setBackgroundWarning(ValueKey.vkRPM, idx, (int)TrainingValueWarning.None);
                                        GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkRPM, idx, 0, false);
                                        GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkSpeed, idx, 0, false);
                                        GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkCurrentSpeed, idx, 0, false);
                                        GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkStrokesPerMinute, idx, 0, false);

                                        // Online positions are found by OnlinePlayerIndex, offline
                                        // ones by idx. The race server is told the user is no
                                        // longer running, using the rower or normal send as for
                                        // samples.
                                        if (GARVATRODataModel.Instance.OnlineModus) {
                                            UserPosition up = GARVATRODataModel.Instance.getByUserIndex(u.OnlinePlayerIndex);
                                            if (up != null) {
                                                up.CurrentSpeed = 0;
                                                onlineRefresh = true;
                                            }
                                            if (GARVATRODataModel.Instance.StudioModus) {
                                                RaceUser ru = GARVATRODataModel.Instance.OnlineClient.getStudioRaceUser(u.OnlineUserID);
                                                if (ru != null) {
                                                    ru.isRunning = false;
                                                    if (u.Device.IsRower)
                                                        GARVATRODataModel.Instance.OnlineClient.sendStudioRaceDataRower(ru.id);
                                                    else
                                                        GARVATRODataModel.Instance.OnlineClient.sendStudioRaceData2(ru.id);
                                                }
                                            } else {
                                                RaceUser ru = GARVATRODataModel.Instance.OnlineClient.getMyRaceUser();
                                                if (ru != null) {
                                                    ru.isRunning = false;
                                                    if (u.Device.IsRower)
                                                        GARVATRODataModel.Instance.OnlineClient.sendMyRaceDataRower();
                                                    else
                                                        GARVATRODataModel.Instance.OnlineClient.sendMyRaceData2();
                                                }
                                            }
                                        } else {
                                            // Offline, UserPositions must hold an entry for every
                                            // idx, since it is indexed directly without a null
                                            // check.
                                            GARVATRODataModel.Instance.UserPositions[idx].CurrentSpeed = 0;
                                            onlineRefresh = true;
                                        }
                                        
                                        // In standalone mode auto logout is turned back on while
                                        // the device is idle.
                                        if (!GARVATRODataModel.Instance.StudioModus && !GARVATRODataModel.Instance.OnlineModus)
                                        {
                                            GARVATRODataModel.Instance.AutoLogoutObject.Active = true;
                                        }
                                    }

                                    // newDataEvent is raised on the main thread for every pass
                                    // with new data, whether the user is training or idle.
                                    if (newDataEvent != null)
                                        Helper.CallDelegateOnMainThread(newDataEvent, u);

                                    // Training values go to remote control outside studio mode and
                                    // only for non-ghost users.
                                    if (!GARVATRODataModel.Instance.StudioModus && !u.IsGhost) {
                                        RemoteControl.Instance.SendTrainingValues("");
                                    }
                                }
                            } else if (getNewData == 1 && !dev.isGhostDevice()) {
                                GARVATRODataModel.Instance.TrainingValues.setBackgroundWarning(ValueKey.vkRPM, idx, (int)TrainingValueWarning.None);
                                GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkRPM, idx, 0, false);
                                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkSpeed, idx, 0, false);
                                GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkCurrentSpeed, idx, 0, false);

                                // The pulse source is chosen the same way as in training: the
                                // sensor replaces the device value when it is positive or set as
                                // single source.
                                int pulse = (int)dev.getPulse();
                                if (!GARVATRODataModel.Instance.StudioModus && GARVATRODataModel.Instance.CurrentHeartRate != null) {
                                        int hr = GARVATRODataModel.Instance.CurrentHeartRate.HeartRate;
                                        if (hr > 0 || u.UserData.HeartRateDeviceAsSingleSource) {
                                            pulse = hr;
                                        }
                                    }
                                u.HasPulse = pulse > 10;

                                if (!GARVATRODataModel.Instance.Recovery.InRecovery) {
                                    if (!GARVATRODataModel.Instance.StudioModus && !GARVATRODataModel.Instance.OnlineModus)
                                    {
                                        GARVATRODataModel.Instance.AutoLogoutObject.Active = false;
                                    }
                                    GARVATRODataModel.Instance.Recovery.HasRecoveryValues = false;
                                    GARVATRODataModel.Instance.Recovery.Data.Clear();
                                    GARVATRODataModel.Instance.Recovery.addPoint(60, pulse);
                                }
                                // WasInRecovery tells the normal path above to stop the training
                                // once the device leaves recovery after the user reached the end.
                                u.WasInRecovery = true;
                                GARVATRODataModel.Instance.Recovery.InRecovery = true;

                                // Once the device reports a fitness result, the start, end and
                                // note come from the device and are copied with RecoveryDiff into
                                // the training record, which is then saved. Standalone auto logout
                                // is turned back on at that point.
                                if (dev.hasFitness()) {
                                    GARVATRODataModel.Instance.Recovery.HasRecoveryValues = true;
                                    GARVATRODataModel.Instance.Recovery.RecoveryStart = (int)dev.getFitnessMax();
                                    GARVATRODataModel.Instance.Recovery.RecoveryEnd = (int)dev.getFitnessMin();
                                    GARVATRODataModel.Instance.Recovery.RecoveryNote = dev.getFitness();

                                    u.TrainingRecord.HasRecoveryValues = true;
                                    u.TrainingRecord.RecoveryNote = GARVATRODataModel.Instance.Recovery.RecoveryNote;
                                    u.TrainingRecord.RecoveryStart = GARVATRODataModel.Instance.Recovery.RecoveryStart;
                                    u.TrainingRecord.RecoveryEnd = GARVATRODataModel.Instance.Recovery.RecoveryEnd;
                                    u.TrainingRecord.RecoveryDiff = GARVATRODataModel.Instance.Recovery.RecoveryDiff;
                                    ((QueueObject)u.TrainingRecord).update(); //speichert den Fitness Wert

                                    if (!GARVATRODataModel.Instance.StudioModus && !GARVATRODataModel.Instance.OnlineModus)
                                    {
                                        GARVATRODataModel.Instance.AutoLogoutObject.Active = true;
                                    }
                                } else {
                                    // Without a fitness result yet, the pulse is added as a
                                    // recovery point at the current device time.
                                    GARVATRODataModel.Instance.Recovery.addPoint((int)dev.getTime(), pulse);
                                }
                            }
                        } else {
                            // A device whose online status is not 1 counts as stopped and its
                            // position speed is set to zero. The position update runs once after
                            // the loop.
                            u.DeviceWasStopped = true;
                            if (GARVATRODataModel.Instance.OnlineModus) {
                                UserPosition up = GARVATRODataModel.Instance.getByUserIndex(u.OnlinePlayerIndex);
                                if (up != null) {
                                    up.CurrentSpeed = 0;
                                    onlineRefresh = true;
                                }
                            } else {
                                GARVATRODataModel.Instance.UserPositions[idx].CurrentSpeed = 0;
                                onlineRefresh = true;
                            }
                        }

                        // For users still marked isMe, the displayed RPM, pulse, grade, power,
                        // speed, average power, max power and strokes per minute are replaced by
                        // the stored averages, even if no sample was taken this pass.
                        if (isMe) {
                            GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkRPM, idx, (int)u.RpmAvMinMax.Average, true);
                            GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkPulse, idx, (int)u.PulseAvMinMax.Average, true);
                            GARVATRODataModel.Instance.TrainingValues.setPercentValue(ValueKey.vkPitch, idx, u.GradeAvMinMax.Average, true);
                            GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkPower, idx, (int)u.PowerAvMinMax.Average, true);
                            GARVATRODataModel.Instance.TrainingValues.setDoubleValue(ValueKey.vkSpeed, idx, u.SpeedAvMinMax.Average, true);
                            GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkAvPower, idx, (int)u.AvPowerAvMinMax.Average, true);
                            GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkMaxPower, idx, (int)u.MaxPowerAvMinMax.Average, true);
                            GARVATRODataModel.Instance.TrainingValues.setIntValue(ValueKey.vkStrokesPerMinute, idx, (int)u.SPMAvMinMax.Average, true);
                        }

                            //beschreibt PulseOn
                        if (u.LastPulseValue == 0) {
                            u.PulseOn = false;
                        } else {
                            long pulseDelta = 60000 / u.LastPulseValue;
                            long plsTimeDiff = (DateTime.Now.Ticks - u.LastPulseChange) / TimeSpan.TicksPerMillisecond;
                            if (u.PulseOn && plsTimeDiff > pulseDelta * 0.3) {
                                u.PulseOn = false;
                            }
                            if (plsTimeDiff > pulseDelta) {
                                u.PulseOn = true;
                                u.LastPulseChange = DateTime.Now.Ticks;
                            }
                        }
                        GARVATRODataModel.Instance.TrainingValues.setPulseIconBlink(idx, u.PulseOn);
                    }

                    // Devices commit their data only after every user was processed, again under
                    // the device factory's block.
                    DeviceFactory.Instance.WaitAndBlock();
                        for (int i = 0; i < _users.Count; i++) {
                            _users[i].Device.CommitData();
                        }
                    DeviceFactory.Instance.FreeBlock();

                    if (refreshHorizontGauge) {
                        // This counter counts passes with new data, not users, and is copied to
                        // realPositionsPerSecond once per second below.
                        realPositionsPerSecondCounter++;
                    }
                    if (onlineRefreshPassive) {
                        keyExec.setActive();
                    } else {
                        keyExec.setInactive();
                    }


                    // For map-based course types in studio mode the camera player is chosen here.
                    // With StudioSetCamToFirstUser the camera stays on the current player while
                    // that player trains, and otherwise steps forward in a circle to the next
                    // active user. Without it the camera moves on to the next active user every 7
                    // seconds (70000000 ticks).
                    if (_course.CourseType == CourseType.GradeMapFree || _course.CourseType == CourseType.PowerMapFixed || _course.CourseType == CourseType.DistanceTrsh) {
                        if (GARVATRO.DataModel.GARVATRODataModel.Instance.StudioModus) {
                            if (GARVATRO.DataModel.Config.Instance.StudioSetCamToFirstUser) {
                                int currentCamPlayer = GARVATRODataModel.Instance.CurrentCameraPlayer;
                                int nextIdx = 0;
                                // Online, the camera player is an OnlinePlayerIndex that is mapped
                                // to a list position, with 0 if none matches. Offline, it is the
                                // list position itself.
                                if (GARVATRO.DataModel.GARVATRODataModel.Instance.OnlineModus) {
                                    for (int i = 0; i < _users.Count; i++) {
                                        if (_users[i].OnlinePlayerIndex == currentCamPlayer) {
                                            nextIdx = i;
                                            break;
                                        }
                                    }
                                } else {
                                    nextIdx = currentCamPlayer;
                                }
                                int z;
                                // The loop stops at the first user that is running, not at end and
                                // started, or after twice the user count. Example: three users,
                                // camera on 1 and idle, user 2 active gives 2. If none is active,
                                // the six steps bring the camera back to where it started.
                                for (z = 0; !(_users[nextIdx].Device.isRunning() && !_users[nextIdx].Device.isAtEnd() && _users[nextIdx].Device.isTrainingStarted()) && z < _users.Count * 2; z++) {
                                    if (nextIdx < _users.Count - 1) {
                                        nextIdx = nextIdx + 1;
                                    } else {
                                        nextIdx = 0;
                                    }
                                }

                                if (GARVATRO.DataModel.GARVATRODataModel.Instance.OnlineModus) {
                                    currentCamPlayer = _users[nextIdx].OnlinePlayerIndex;
                                } else {
                                    currentCamPlayer = nextIdx;
                                }
                                GARVATRODataModel.Instance.CurrentCameraPlayer = currentCamPlayer;
                            } else if (DateTime.Now.Ticks - driverChangeCounter > 70000000) {
                                int currentCamPlayer = GARVATRODataModel.Instance.CurrentCameraPlayer;
                                int nextIdx = 0;
                                if (GARVATRO.DataModel.GARVATRODataModel.Instance.OnlineModus) {
                                    for (int i = 0; i < _users.Count; i++) {
                                        if (_users[i].OnlinePlayerIndex == currentCamPlayer) {
                                            nextIdx = i;
                                            break;
                                        }
                                    }
                                } else {
                                    nextIdx = currentCamPlayer;
                                }

                                // The do-while always moves at least one step, so the camera
                                // leaves the current player even when that player is active.
                                // Example: three users, camera on 2, user 0 idle and user 1 active
                                // gives 1.
                                int z = 0;
                                do {
                                    if (nextIdx < _users.Count - 1) {
                                        nextIdx = nextIdx + 1;
                                    } else {
                                        nextIdx = 0;
                                    }
                                    z++;
                                    if (_users[nextIdx].Device.isRunning() && !_users[nextIdx].Device.isAtEnd() && _users[nextIdx].Device.isTrainingStarted())
                                        break;
                                } while (z < _users.Count * 2);

                                if(GARVATRO.DataModel.GARVATRODataModel.Instance.OnlineModus) {
                                    currentCamPlayer = _users[nextIdx].OnlinePlayerIndex;
                                } else {
                                    currentCamPlayer = nextIdx;
                                }
                                GARVATRODataModel.Instance.CurrentCameraPlayer = currentCamPlayer;
                                // The 7-second timer restarts only when the camera actually
                                // changed through this branch.
                                driverChangeCounter = DateTime.Now.Ticks;
                            }
                        }
                        // Difference positions are updated for these course types on every pass,
                        // in studio mode or not.
                        setPlayerDiffPositions();
                    }

                    if (onlineRefresh) {
                        // One binding refresh covers all users whose position speed was set to
                        // zero in this pass.
                        GARVATRODataModel.Instance.UpdatePositionBindings();
                    }


                    // The studio countdown counts 5 down from its start: 2.6 s elapsed gives 5 - 3
                    // = 2. Once the value drops below zero, at about 5.5 s because of rounding,
                    // every user gets CountDownEnded, which stores the deltas on the next sample.
                    // Then the countdown ends. Rankings are updated on every pass in studio-only
                    // mode.
                    if (GARVATRODataModel.Instance.StudioModus && !GARVATRODataModel.Instance.OnlineModus) {
                        if (studioInCountDown && studioCountDownStarted) {
                            double sec = (DateTime.UtcNow.Ticks - studioCountDownStart) / 10000000.0;
                            studioCountDownValue = 5 - (int)Math.Round(sec);
                            if (studioCountDownValue < 0) {
                                for (int i = 0; i < _users.Count; i++) {
                                    _users[i].CountDownEnded = true;
                                }
                                studioInCountDown = false;
                            }
                        }
                        updateRaceRankings (false);
                    }

                    // InTraining holds for the whole pass and is true if any user's running device
                    // had not yet reached its end.
                    GARVATRODataModel.Instance.TrainingValues.InTraining = newInTraining;



                    // Wenn Online und Reconnect-Modus mit Fehler
                    if (GARVATRODataModel.Instance.OnlineModus && GARVATRODataModel.Instance.OnlineClient.isReconnecting() && !GARVATRODataModel.Instance.OnlineClient.connectionState()) {
                        if (DateTime.Now.Ticks - reconnectCounter > 50000000) {
                            reconnectCounter = DateTime.Now.Ticks;
                            GARVATRODataModel.Instance.OnlineClient.disconnect();
                            GARVATRODataModel.Instance.OnlineClient.reconnect();
                        }
                    }

                    // The platform call is repeated at most once every 60 seconds (600000000
                    // ticks) while a training runs. The value is passed on as it is.
                    if (DateTime.Now.Ticks - lastCall > 600000000L) {
                        lastCall = DateTime.Now.Ticks;
                        Platform.SetThreadExecutionState (0x80000043);
                    }
                }

                // A course change is reported even when no training runs. The flag is cleared
                // before the notifications are raised, so each change is reported once.
                if (courseChanged) {
                    courseChanged = false;
                    OnPropertyChanged("CurrentCourse");
                    OnPropertyChanged("IsAnimation");
                    OnPropertyChanged("CanChangeAutomatic");
                }


                //Sprachausgabe Reset nach 20 Sekunden
                if (((DateTime.Now.Ticks - voiceTimer) / TimeSpan.TicksPerMillisecond) >= 20000 && isSpeaking) {
                    isSpeaking = false;
                }

                // Überprüfung. ob Sprachausgabe momentan außen vor ist (bsp. nach Training starten)
                if (IsRunning) {
                    // With speech off, the text-mode tile moves to the next value every 5 seconds.
                    // With speech on, it moves in the voice section instead, each time a value is
                    // spoken.
                    if (((DateTime.Now.Ticks - textModeTimer) / TimeSpan.TicksPerMillisecond) >= 5000 && !Config.Instance.SpeechActive) {
                        GARVATRODataModel.Instance.TrainingValues.setNextTextModeElement();
                        textModeTimer = DateTime.Now.Ticks;
                    }
                }

                // Voice output needs a running training, speech turned on, no speech already
                // playing and a loaded voice table. It also waits until voiceWaitMS has passed
                // since voiceReadyTime.
                if (IsRunning && Config.Instance.SpeechActive && !isSpeaking && GARVATRODataModel.Instance.VoiceTable != null) {
                    VoiceOutput voice = GARVATRODataModel.Instance.Voice;
                    VoiceStringTable table = GARVATRODataModel.Instance.VoiceTable;

                    // A set replay identifier is spoken in place of the rotating value. "Cooldown"
                    // has the seconds left filled in from user 0's device time, "---" uses
                    // voiceMessageOverride, and any other key is looked up in the table.
                    if (voiceReplayIdentifier != "") {
                        if (((DateTime.Now.Ticks - voiceReadyTime) / TimeSpan.TicksPerMillisecond) >= voiceWaitMS) {
                            DeviceBase device = _users[0].Device;

                            string message;
                            if (voiceReplayIdentifier == "Cooldown") {
                                message = table.getMessageByKey(voiceReplayIdentifier, (int)(coolDownDuration - (device.getTime() - coolDownStartTime)));
                            } else if (voiceReplayIdentifier == "---") {
                                message = voiceMessageOverride;
                            } else {
                                message = table.getMessageByKey(voiceReplayIdentifier);
                            }

                            // The spoken text is kept in currentVoiceText, and voiceTimer starts
                            // the 20-second limit on isSpeaking.
                            currentVoiceText = message;
                            isSpeaking = true;
                            voiceTimer = DateTime.Now.Ticks;
                            voice.Speak(message);
                        }
                    } else {
                        // Without a replay identifier the next text-mode value is spoken. Its
                        // first user's value is used, with user 0's units for distance, speed and
                        // energy.
                        if (((DateTime.Now.Ticks - voiceReadyTime) / TimeSpan.TicksPerMillisecond) >= voiceWaitMS) {    
                            GARVATRODataModel.Instance.TrainingValues.setNextTextModeElement();
                            TrainingValue tv = GARVATRODataModel.Instance.TrainingValues.TextModeValue;
                            ValueKey tvKey = tv.Key;

                            table.startBuild();

                            double value = tv.User1.DoubleValue;

                            User user = _users[0].UserData;
                            switch (tvKey) {
                                // Time is split into hours, minutes and seconds: 3725 gives hour
                                // 1, minute 2 (3725 % 3600 / 60) and second 5. Hours need more
                                // than 3600 s and minutes more than 60 s, so exactly 60 speaks
                                // only the seconds, which is 0.
                                case ValueKey.vkTime:
                                    table.addString(SegmentType.stTimeBase);
                                    if (value > 3600)
                                        table.addString(SegmentType.stTimeHour, (int)value / 3600);
                                    if (value > 60)
                                        table.addString(SegmentType.stTimeMinute, (int)value % 3600 / 60);

                                    table.addString(SegmentType.stTimeSecond, (int)value % 60);
                                    break;
                                // Distance and speed are converted through the user's unit
                                // methods, and the segment is chosen by RouteUnit: KM or the mile
                                // segment.
                                case ValueKey.vkDistance:
                                    if (user.RouteUnit == RouteUnit.KM) {
                                        table.addString(SegmentType.stDistance, user.getDistance(value));
                                    } else {
                                        table.addString(SegmentType.stDistanceMeilen, user.getDistance(value));
                                    }
                                    break;
                                case ValueKey.vkPower:
                                    table.addString(SegmentType.stPower, value);
                                    break;
                                case ValueKey.vkSpeed:
                                    if (user.RouteUnit == RouteUnit.KM) {
                                        table.addString(SegmentType.stSpeed, user.getSpeed(value, true, 0));
                                    } else {
                                        table.addString(SegmentType.stSpeedMeilen, user.getSpeed(value, true, 0));
                                    }
                                    break;
                                case ValueKey.vkRPM:
                                    table.addString(SegmentType.stRPM, value);
                                    break;
                                // Energy is converted through the user's method, with the KCal
                                // segment only when the user's unit is KCal.
                                case ValueKey.vkEnergy:
                                    if (user.EnergyUnit == EnergyUnit.KCal) {
                                        table.addString(SegmentType.stEnergyKCAL, user.getEnergy(value));
                                    } else {
                                        table.addString(SegmentType.stEnergy, user.getEnergy(value));
                                    }
                                    break;
                                case ValueKey.vkPulse:
                                    table.addString(SegmentType.stPulse, value);
                                    break;
                                case ValueKey.vkPitch:
                                    table.addString(SegmentType.stGrade, value);
                                    break;
                                case ValueKey.vkAutoGearPower:
                                    table.addString(SegmentType.stAutoGearPower, value);
                                    break;
                                case ValueKey.vkPulsePercent:
                                    table.addString(SegmentType.stPulsePercent, value);
                                    break;
                                case ValueKey.vkBrakeLevel:
                                    table.addString(SegmentType.stBrake, value);
                                    break;
                                case ValueKey.vkStrokes:
                                    table.addString(SegmentType.stStrokes, value);
                                    break;
                                case ValueKey.vkGear:
                                    table.addString(SegmentType.stGear, value);
                                    break;
                            }
                            // Keys without a case here build a text from the base segments only;
                            // startBuild and endBuild frame every build.
                            string text = table.endBuild();

                            currentVoiceText = text;
                            isSpeaking = true;
                            voiceTimer = DateTime.Now.Ticks;
                            voice.Speak(text);
                            // After a value is spoken the next one waits 2000 ms. The cooldown
                            // path sets 3000 ms.
                            voiceWaitMS = 2000;
                        }
                    }
                }


                // At most once a second both position counters are copied to their per-second
                // values and reset, and both statistics properties are raised.
                if ((DateTime.Now - calculationsPerSecondUpdate).TotalSeconds > 1) {
                    diffPositionsPerSecond = diffPositionsPerSecondCounter;
                    diffPositionsPerSecondCounter = 0;
                    realPositionsPerSecond = realPositionsPerSecondCounter;
                    realPositionsPerSecondCounter = 0;
                    calculationsPerSecondUpdate = DateTime.Now;
                    OnPropertyChanged("CalculationsPerSecond");
                    OnPropertyChanged("DifferenceCalculationsPerSecond");
                }

                // The pass's elapsed milliseconds decide the sleep: a pass under 50 ms sleeps the
                // rest, and a longer pass starts the next one at once.
                var endtick = (DateTime.Now.Ticks - starttick) / TimeSpan.TicksPerMillisecond;
                if (endtick < 50) {
                    Platform.Sleep(50 - (int)endtick);
                }
            }
        }
    }
}
