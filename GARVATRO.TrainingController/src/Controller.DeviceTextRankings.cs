/*
 * Builds the status text and voice cue shown on the training device, and rebuilds the shared race
 * ranking lists for online and studio races. updateDeviceText walks a fixed priority of states and
 * writes the winning message to GARVATRODataModel.Instance.DeviceText, setting
 * voiceReplayIdentifier, voiceMessageOverride and voiceWaitMS as it goes. updateRaceRankings is
 * throttled by rankingTimer to once every half second unless forced. It fills RaceRankings and
 * RaceResultRankings under RaceRankingsMutex, marks wind shadow, and then calls
 * raceRankingsUpdated. Both methods read the same _users list, and index 0 is the local user
 * outside studio mode.
 */
using System;
using System.Collections.Generic;
using PELLERIX.CommonPCL;
using GARVATRO.CourseManager;
using static GARVATRO.Database.Common;
using GARVATRO.DataModel;
using GARVATRO.Device;
using static GARVATRO.Device.Common;
using GARVATRO.OnlineClient;

namespace GARVATRO.TrainingController
{
    public partial class Controller : PropertyNotifyBase, IDisposable
    {
        /// <summary>
        /// Picks one message for the current state; later assignments to txt overwrite earlier
        /// ones, so within each block the last matching check wins. Voice fields may be set even if
        /// the message is later replaced or, during cooldown, never shown.
        /// </summary>
        private void updateDeviceText()
        {
            // With no users, nothing is written, so DeviceText and the voice fields keep their
            // previous values.
            if (_users.Count == 0) {
                return;
            }
            // The empty string means no message. The checks below test txt against it, and the end
            // of the method clears the voice cue when it is still empty.
            string txt = "";

            // Once training has ended, only end or invalid-test messages are possible. Among the
            // invalid reasons, ipnNotReached is checked before ipnTPFirstStep, and the general
            // TestInvalid text is used only when neither is set.
            if (trainingEnd) {
                if (testInvalid) {
                    if (ipnNotReached) {
                        txt = GARVATRODataModel.Instance.getSR("DeviceText_IPNTargetPulseNotReached");
                        this.voiceReplayIdentifier = "IPNTargetPulseNotReached";
                        this.voiceWaitMS = 5000;
                    } else if (ipnTPFirstStep) {
                        txt = GARVATRODataModel.Instance.getSR("DeviceText_IPNTargetPulseInFirstStep");
                        this.voiceReplayIdentifier = "IPNTargetPulseInFirstStep";
                        this.voiceWaitMS = 5000;
                    } else {
                        txt = GARVATRODataModel.Instance.getSR("DeviceText_TestInvalid");
                        this.voiceReplayIdentifier = "TestInvalid";
                        this.voiceWaitMS = 5000;
                    }
                } else {
                    txt = GARVATRODataModel.Instance.getSR("DeviceText_TrainingEnd");
                    this.voiceReplayIdentifier = "TrainingEnd";
                    this.voiceWaitMS = 5000;
                }
            } else {

                // Non-studio path: a single local user whose device is _users[0]. The studio path
                // below handles several users at once.
                if (GARVATRODataModel.Instance.StudioModus == false) {
                    bool menu = false;
                    bool inCountDown = false;

                    // In online mode, a waiting-for-leader or countdown state suppresses the
                    // device checks below through inCountDown. A reconnect message then overrides
                    // any race text.
                    if (GARVATRODataModel.Instance.OnlineModus == true) {

                        Race race = GARVATRODataModel.Instance.OnlineClient.JoinedRace;

                        // A null JoinedRace means no race is joined, so no race text is produced,
                        // but the reconnect check still runs.
                        if (race != null) {
                            if (race.WaitForLeaderStart) {
                                txt = GARVATRODataModel.Instance.getSR("DeviceText_WaitingForLeader");
                                inCountDown = true;
                                menu = false;
                            } else if (race.InCountDown) {
                                // While CountDown is above zero the number itself is shown, for
                                // example "3", with a 100 ms voice wait so each second can be
                                // spoken. At zero or below, the localized start text is used with
                                // a 1000 ms wait.
                                if (race.CountDown > 0) {
                                    txt = race.CountDown.ToString();
                                    if (GARVATRODataModel.Instance.VoiceTable != null) {
                                        this.voiceReplayIdentifier = "---";
                                        this.voiceMessageOverride = GARVATRODataModel.Instance.VoiceTable.getMessageByKey("CountDown", race.CountDown);
                                        this.voiceWaitMS = 100;
                                    }
                                } else {
                                    txt = GARVATRODataModel.Instance.getSR("DeviceText_Start");
                                    this.voiceReplayIdentifier = "Start";
                                    this.voiceWaitMS = 1000;
                                }
                                inCountDown = true;
                                menu = false;
                            }
                        }
                        // Set after the race checks, so it replaces a countdown or waiting text.
                        // It does not set inCountDown, so the device checks below still run and
                        // can override it. The reconnect time is divided by 10,000,000, the number
                        // of DateTime ticks in one second.
                        if (GARVATRODataModel.Instance.OnlineClient.isReconnecting()) {
                            txt = string.Format(GARVATRODataModel.Instance.getSR("DeviceText_OnlineConnection"), (GARVATRODataModel.Instance.OnlineClient.getReconnectTime() / 10000000));
                            if (GARVATRODataModel.Instance.VoiceTable != null) {
                                this.voiceReplayIdentifier = "---";
                                this.voiceMessageOverride = GARVATRODataModel.Instance.VoiceTable.getMessageByKey("OnlineConnection", (double)((int)GARVATRODataModel.Instance.OnlineClient.getReconnectTime() / 10000000));
                                this.voiceWaitMS = 5000;
                            }
                            menu = false;
                        }
                    }
                    // Device checks run in order: passive treadmill, then not running, then
                    // connection problem. The connection check is last, so it wins when several
                    // apply. Each of them sets menu to true.
                    if (inCountDown == false && _users.Count > 0) {
                        DeviceBase dev = _users[0].Device;
                        // The cast to DeviceLaufband relies on IsTreadmill being true only for
                        // that device type.
                        if (dev.IsTreadmill == true) {

                            GARVATRO.Device.DeviceLaufband devBox = (GARVATRO.Device.DeviceLaufband)dev;
                            if (devBox.isPassiv() == true) {
                                txt = GARVATRODataModel.Instance.getSR("DeviceText_NoSoftwareControl");
                                this.voiceReplayIdentifier = "NoSoftwareControl";
                                this.voiceWaitMS = 5000;
                                menu = true;
                            }

                            // On a treadmill, a stopped belt replaces the passive-control message,
                            // because it is assigned afterwards.
                            if (dev.isRunning() == false) {
                                txt = GARVATRODataModel.Instance.getSR("DeviceText_StartTreadmill");
                                this.voiceReplayIdentifier = "StartTreadmill";
                                this.voiceWaitMS = 5000;
                                menu = true;
                            }
                        } else {
                            if (dev.isRunning() == false) {
                                txt = GARVATRODataModel.Instance.getSR("Device_NotRunning");
                                this.voiceReplayIdentifier = "DeviceHold";
                                this.voiceWaitMS = 5000;
                                menu = true;
                            }
                        }

                        // Any online status other than 1 is treated as a connection problem and
                        // overrides the earlier device messages.
                        if (dev.getOnlineStatus(false) != 1) {
                            txt = GARVATRODataModel.Instance.getSR("Device_ConnectionProblem");
                            this.voiceReplayIdentifier = "NoConnect";
                            this.voiceWaitMS = 5000;
                            menu = true;
                        }

                        // The pulse hint is shown only when nothing else is: txt is still empty,
                        // and the course type is Hartpunkte. menu is reset to false here even if
                        // no pulse message results.
                        if (txt == "") {
                            if (_users[0].HasPulse == false && _course.CourseType == CourseType.Hartpunkte) {
                                txt = GARVATRODataModel.Instance.getSR("DeviceText_NoPulse");
                                this.voiceReplayIdentifier = "NoPulse";
                                this.voiceWaitMS = 5000;
                            }
                            menu = false;
                        }
                    }
                    // MenuFunction is set from the final menu flag. It stays false during a
                    // countdown, because the device checks were skipped.
                    if (_users.Count > 0) {
                        _users[0].MenuFunction = menu;
                    }

                } else {
                    // Studio path: the countdown comes from the joined race when online, or from
                    // studioInCountDown and studioCountDownValue when offline. While any countdown
                    // or wait is active, the per-user checks are skipped.
                    bool inCountDown = false;

                    if (GARVATRODataModel.Instance.OnlineModus == true) {
                        Race race = GARVATRODataModel.Instance.OnlineClient.JoinedRace;
                        if (race != null) {
                            if (race.WaitForLeaderStart) {
                                txt = GARVATRODataModel.Instance.getSR("DeviceText_WaitingForLeader");
                                inCountDown = true;
                            } else if (race.InCountDown) {
                                if (race.CountDown > 0) {
                                    txt = race.CountDown.ToString();
                                    if (GARVATRODataModel.Instance.VoiceTable != null) {
                                        this.voiceReplayIdentifier = "---";
                                        this.voiceMessageOverride = GARVATRODataModel.Instance.VoiceTable.getMessageByKey("CountDown", race.CountDown);
                                        this.voiceWaitMS = 100;
                                    }
                                } else {
                                    txt = GARVATRODataModel.Instance.getSR("DeviceText_Start");
                                    this.voiceReplayIdentifier = "Start";
                                    this.voiceWaitMS = 1000;
                                }
                                inCountDown = true;
                            }
                        }
                        // As in the non-studio path, a reconnect replaces the race text. It leaves
                        // inCountDown unchanged, so the per-user checks can still run and
                        // overwrite it.
                        if (GARVATRODataModel.Instance.OnlineClient.isReconnecting()) {
                            txt = string.Format(GARVATRODataModel.Instance.getSR("DeviceText_OnlineConnection"), (GARVATRODataModel.Instance.OnlineClient.getReconnectTime() / 10000000));
                            if (GARVATRODataModel.Instance.VoiceTable != null) {
                                this.voiceReplayIdentifier = "---";
                                this.voiceMessageOverride = GARVATRODataModel.Instance.VoiceTable.getMessageByKey("OnlineConnection", (double)((int)GARVATRODataModel.Instance.OnlineClient.getReconnectTime() / 10000000));
                                this.voiceWaitMS = 5000;
                            }
                        }
                    } else {
                        // The offline studio countdown mirrors the online one: it shows the number
                        // while the value is above zero and the start text at zero or below.
                        if (studioInCountDown == true) {
                            if (studioCountDownValue > 0) {
                                txt = studioCountDownValue.ToString();
                                if (GARVATRODataModel.Instance.VoiceTable != null) {
                                    this.voiceReplayIdentifier = "---";
                                    this.voiceMessageOverride = GARVATRODataModel.Instance.VoiceTable.getMessageByKey("CountDown", (double)studioCountDownValue);
                                    this.voiceWaitMS = 100;
                                }
                            } else {
                                txt = GARVATRODataModel.Instance.getSR("DeviceText_Start");
                                this.voiceReplayIdentifier = "Start";
                                this.voiceWaitMS = 1000;
                            }
                            inCountDown = true;
                        }
                    }
                    // Collects the 0-based user indices for each fault type and then shows only
                    // one message. The priority is no connection, then not running, then passive,
                    // then missing pulse.
                    if (inCountDown == false) {
                        List<int> runningMissingInd = new List<int>();
                        List<int> onlineMissingInd = new List<int>();
                        List<int> passiveInd = new List<int>();
                        List<int> misPulseInd = new List<int>();

                        // Each user's menu flag starts false and is set true by any connection,
                        // running or passive fault. A missing pulse alone does not set it.
                        for (int i = 0; i < _users.Count; i++) {
                            bool menu = false;

                            TrainingUser userData = _users[i];
                            DeviceBase dev = userData.Device;

                            // Only devices whose training has started are checked. MenuFunction of
                            // users who have not started is left unchanged.
                            if (dev.isTrainingStarted()) {
                                if (dev.IsTreadmill == true) {

                                    GARVATRO.Device.DeviceLaufband devBox = (GARVATRO.Device.DeviceLaufband)dev;
                                    if (devBox.isPassiv() == true) {
                                        passiveInd.Add(i);
                                        menu = true;
                                    }
                                    if (dev.isRunning() == false) {
                                        runningMissingInd.Add(i);
                                        menu = true;
                                    }
                                } else {
                                    if (dev.isRunning() == false) {
                                        runningMissingInd.Add(i);
                                        menu = true;
                                    }
                                }

                                // A user can appear in several lists at once, for example offline
                                // and not running. Only the highest-priority list is reported.
                                if (dev.getOnlineStatus(false) != 1) {
                                    onlineMissingInd.Add(i);
                                    menu = true;
                                }


                                // Pulse is required only for Hartpunkte courses. For other course
                                // types a missing pulse is never reported.
                                if (userData.HasPulse == false && _course.CourseType == CourseType.Hartpunkte) {
                                    misPulseInd.Add(i);
                                }

                                _users[i].MenuFunction = menu;
                            }
                        }

                        // User numbers are shown 1-based. A single user uses the singular text
                        // with the number as its argument. Several users use the plural text with
                        // a joined list.
                        if (onlineMissingInd.Count > 0) {
                            if (onlineMissingInd.Count == 1) {
                                txt = string.Format(GARVATRODataModel.Instance.getSR("DeviceText_NoConnectionToDevice"), (onlineMissingInd[0] + 1));
                                if (GARVATRODataModel.Instance.VoiceTable != null) {
                                    this.voiceReplayIdentifier = "---";
                                    this.voiceMessageOverride = GARVATRODataModel.Instance.VoiceTable.getMessageByKey("NoConnectionToDevice", (onlineMissingInd[0] + 1));
                                    this.voiceWaitMS = 5000;
                                }
                            } else {
                                // Joins the numbers with ", ". For example, indices [0, 2] become
                                // "1, 3", and that string is also passed to the voice table.
                                string ges = "";
                                for (int i = 0; i < onlineMissingInd.Count; i++) {
                                    if (i > 0) {
                                        ges += ", ";
                                    }
                                    ges += (onlineMissingInd[i] + 1).ToString();
                                }
                                txt = string.Format(GARVATRODataModel.Instance.getSR("DeviceText_NoConnectionToDevices"), ges);
                                if (GARVATRODataModel.Instance.VoiceTable != null) {
                                    this.voiceReplayIdentifier = "---";
                                    this.voiceMessageOverride = GARVATRODataModel.Instance.VoiceTable.getMessageByKey("NoConnectionToDevices", ges);
                                    this.voiceWaitMS = 5000;
                                }
                            }
                        } else if (runningMissingInd.Count > 0) {
                            // The not-running message is reached only when no user lacks a
                            // connection, and it uses the same single and multi formatting.
                            if (runningMissingInd.Count == 1) {
                                txt = string.Format(GARVATRODataModel.Instance.getSR("DeviceText_StudioNotRunning"), (runningMissingInd[0] + 1));
                                if (GARVATRODataModel.Instance.VoiceTable != null) {
                                    this.voiceReplayIdentifier = "---";
                                    this.voiceMessageOverride = GARVATRODataModel.Instance.VoiceTable.getMessageByKey("StudioNotRunning", (runningMissingInd[0] + 1));
                                    this.voiceWaitMS = 5000;
                                }
                            } else {
                                string ges = "";
                                for (int i = 0; i < runningMissingInd.Count; i++) {
                                    if (i > 0) {
                                        ges += ", ";
                                    }
                                    ges += (runningMissingInd[i] + 1).ToString();
                                }
                                txt = string.Format(GARVATRODataModel.Instance.getSR("DeviceText_StudioNotRunningMulti"), ges);
                                if (GARVATRODataModel.Instance.VoiceTable != null) {
                                    this.voiceReplayIdentifier = "---";
                                    this.voiceMessageOverride = GARVATRODataModel.Instance.VoiceTable.getMessageByKey("StudioNotRunningMulti", ges);
                                    this.voiceWaitMS = 5000;
                                }
                            }
                        } else if (passiveInd.Count > 0) {
                            // The passive-control message is reached only when every started user
                            // is connected and running.
                            if (passiveInd.Count == 1) {
                                txt = string.Format(GARVATRODataModel.Instance.getSR("DeviceText_StudioNoSoftwareControl"), (passiveInd[0] + 1));
                                if (GARVATRODataModel.Instance.VoiceTable != null) {
                                    this.voiceReplayIdentifier = "---";
                                    this.voiceMessageOverride = GARVATRODataModel.Instance.VoiceTable.getMessageByKey("StudioNoSoftwareControl", (passiveInd[0] + 1));
                                    this.voiceWaitMS = 5000;
                                }
                            } else {
                                string ges = "";
                                for (int i = 0; i < passiveInd.Count; i++) {
                                    if (i > 0) {
                                        ges += ", ";
                                    }
                                    ges += (passiveInd[i] + 1).ToString();
                                }

                                txt = string.Format(GARVATRODataModel.Instance.getSR("DeviceText_StudioNoSoftwareControlMulti"), ges);
                                if (GARVATRODataModel.Instance.VoiceTable != null) {
                                    this.voiceReplayIdentifier = "---";
                                    this.voiceMessageOverride = GARVATRODataModel.Instance.VoiceTable.getMessageByKey("StudioNoSoftwareControlMulti", ges);
                                    this.voiceWaitMS = 5000;
                                }
                            }
                        } else if (misPulseInd.Count > 0) {
                            // The no-pulse message has no singular variant: even one user is
                            // formatted as a list, for example "2".
                            string ges = "";
                            for (int i = 0; i < misPulseInd.Count; i++) {
                                if (i > 0) {
                                    ges += ", ";
                                }
                                ges += (misPulseInd[i] + 1).ToString();
                            }
                            txt = string.Format(GARVATRODataModel.Instance.getSR("DeviceText_StudioNoPulse"), ges);

                            if (GARVATRODataModel.Instance.VoiceTable != null) {
                                this.voiceReplayIdentifier = "---";
                                this.voiceMessageOverride = GARVATRODataModel.Instance.VoiceTable.getMessageByKey("StudioNoPulse", ges);
                                this.voiceWaitMS = 5000;
                            }
                        }
                    }
                }
            }
            // During cooldown, DeviceText is left as it was and the voice identifier is not
            // cleared, although voice fields set above remain changed.
            if (inCooldown == false) {
                GARVATRODataModel.Instance.DeviceText = txt;
                // An empty text clears voiceReplayIdentifier, so no voice cue stays attached to a
                // blank display.
                if (txt == "") {
                    this.voiceReplayIdentifier = "";
                }
            }
        }

        /// <summary>
        /// Rebuilds the shared ranking lists for the current race mode. A call with force false
        /// returns early if the last rebuild was under 0.5 s ago.
        /// </summary>
        private void updateRaceRankings(bool force)
        {
            // DateTime.Now.Ticks counts 10,000,000 per second, so 10000000L / 2 is half a second.
            // For example, a call 3,000,000 ticks after the last one returns without doing
            // anything.
            if (force == false) {
                if (DateTime.Now.Ticks - this.rankingTimer < (10000000L / 2)) {
                    return;
                }
            }
            // The timer is stamped before any work is done, so even a rebuild that finds no race
            // or leader counts as the last one.
            this.rankingTimer = DateTime.Now.Ticks;

            // Online mode takes precedence: the studio branch runs only when OnlineModus is false
            // and StudioModus is true.
            if (GARVATRODataModel.Instance.OnlineModus == true) {
                Race race = GARVATRODataModel.Instance.OnlineClient.JoinedRace;
                if (race != null) {
                    // calcPlaces is called first so that the place values read below are current.
                    // The leader is the first user with place 1.
                    race.calcPlaces();
                    RaceUser leader = null;
                    foreach (RaceUser raceUser in race.UserList) {
                        if (raceUser.place == 1) {
                            leader = raceUser;
                            break;
                        }
                    }

                    // Without a place-1 user, nothing is rebuilt and raceRankingsUpdated is not
                    // called. All list changes happen under the writer lock, waiting without a
                    // timeout (-1).
                    if (leader != null) {
                        GARVATRODataModel.Instance.RaceRankingsMutex.AcquireWriterLock(-1);
                        try {
                            GARVATRODataModel.Instance.RaceResultRankings.Clear();
                            // RaceResultRankings is rebuilt every time. RaceRankings is cleared
                            // only when it holds more entries than the race has users; otherwise
                            // its entries are reused and updated in place.
                            if (GARVATRODataModel.Instance.RaceRankings.Count > race.UserList.Count) {
                                GARVATRODataModel.Instance.RaceRankings.Clear();
                            }
                            for (int i = 0; i < race.UserList.Count; i++) {
                                RaceUser user = race.UserList[i];
                                RaceRanking toUpdateRanking = null;
                                bool wasRanking = false;
                                // An existing entry is matched by PlayerNumber equal to the
                                // 1-based position in UserList, so the same object is updated
                                // across calls for that position.
                                for (int j = 0; j < GARVATRODataModel.Instance.RaceRankings.Count; j++) {
                                    if (GARVATRODataModel.Instance.RaceRankings[j].PlayerNumber == (i + 1)) {
                                        toUpdateRanking = GARVATRODataModel.Instance.RaceRankings[j];
                                        wasRanking = true;
                                        break;
                                    }
                                }

                                // A new RaceRanking is created only when no entry matched. It is
                                // appended after it has been filled, as flagged by wasRanking.
                                if (toUpdateRanking == null) {
                                    toUpdateRanking = new RaceRanking();
                                }
                                toUpdateRanking.readFromRaceUser(i, user, leader);
                                // Both bike and cross ergometer races map to dtErgoMeter. For an
                                // online type not listed here, DeviceType keeps whatever value the
                                // entry already had.
                                switch (race.DeviceType) {
                                    case OnlineDeviceType.odtRadErgo:
                                        toUpdateRanking.DeviceType = DeviceType.dtErgoMeter;
                                        break;
                                    case OnlineDeviceType.odtCrossErgo:
                                        toUpdateRanking.DeviceType = DeviceType.dtErgoMeter;
                                        break;
                                    case OnlineDeviceType.odtRower:
                                        toUpdateRanking.DeviceType = DeviceType.dtRuderGeraet;
                                        break;
                                    case OnlineDeviceType.odtLaufband:
                                        toUpdateRanking.DeviceType = DeviceType.dtLaufband;
                                        break;
                                }

                                if (wasRanking == false) {
                                    GARVATRODataModel.Instance.RaceRankings.Add(toUpdateRanking);
                                }
                                // Finished users also go into the result list, which therefore
                                // shares the same objects as RaceRankings.
                                if (user.finished == true) {
                                    GARVATRODataModel.Instance.RaceResultRankings.Add(toUpdateRanking);
                                }
                            }

                            // Both lists are sorted with RaceRanking.compare after filling, so
                            // their order comes from that comparer and not from UserList order.
                            GARVATRODataModel.Instance.RaceRankings.Sort(RaceRanking.compare);
                            GARVATRODataModel.Instance.RaceResultRankings.Sort(RaceRanking.compare);
                            // Wind shadow applies only when the race allows it and the race is
                            // neither treadmill nor rower. Otherwise every entry's shadow flag is
                            // cleared.
                            if (race.DisableWindShadow == false && race.DeviceType != OnlineDeviceType.odtLaufband && race.DeviceType != OnlineDeviceType.odtRower) {
                                foreach (RaceRanking r in GARVATRODataModel.Instance.RaceRankings) {
                                    r.IsInShadow = false;
                                    if (r.Running == true && r.Finished == false && r.Leaved == false) {
                                        // The shadow window is Speed / 3600 * 3, clamped to
                                        // 0.01..0.05. For example, Speed 36 gives 0.03, while
                                        // Speed 10 gives 0.0083, which is raised to 0.01.
                                        double mindDistM = r.Speed / 3600.0 * 3.0;
                                        if (mindDistM < 0.01) {
                                            mindDistM = 0.01;
                                        }
                                        if (mindDistM > 0.05) {
                                            mindDistM = 0.05;
                                        }
                                        double d = r.Distance;

                                        foreach (RaceRanking r2 in GARVATRODataModel.Instance.RaceRankings) {
                                            if (r2.Running == true && r2.Finished == false && r2.Leaved == false) {
                                                double d2 = r2.Distance;
                                                // An entry is in shadow when another active entry is
                                                // ahead of it by more than 0 and less than the
                                                // window. With a window of 0.03, a rider at 1.20
                                                // behind one at 1.22 is in shadow, but a rider
                                                // behind one at 1.25 is not.
                                                if (d2 - d < mindDistM && d2 - d > 0) {
                                                    r.IsInShadow = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            } else {
                                foreach (RaceRanking r in GARVATRODataModel.Instance.RaceRankings) {
                                    r.IsInShadow = false;
                                }
                            }
                        } catch (Exception e) {
                            // Exceptions are only traced. The lock is released and the update
                            // notification is sent afterwards in either case.
                            Platform.TraceWriteLine("TrainingController.updateRaceRankings: " + e.Message);
                        }
                        GARVATRODataModel.Instance.RaceRankingsMutex.ReleaseWriterLock();
                        GARVATRODataModel.Instance.raceRankingsUpdated();
                    }
                }
            } else if (GARVATRODataModel.Instance.StudioModus == true) {
                // Studio places are computed by counting how many other users are ahead; the place
                // is that count plus one. Users with equal values get the same place.
                for (int i = 0; i < _users.Count; i++) {
                    // A finished user is ahead of any unfinished one. Two finished users compare
                    // by device time, lower is better. Two unfinished users compare by
                    // HeightDistance, higher is better.
                    int ind = 1;
                    for (int j = 0; j < _users.Count; j++) {
                        if (j != i) {
                            if (_users[j].IsAtEnd == true) {
                                if (_users[i].IsAtEnd == true) {
                                    if (_users[i].Device.getTime() > _users[j].Device.getTime()) {
                                        ind++;
                                    }
                                } else {
                                    ind++;
                                }
                            } else if (_users[i].IsAtEnd == false) {
                                // For example, with A finished in 300, B finished in 280 and C
                                // unfinished, B gets place 1, A gets place 2 and C gets place 3.
                                if (_users[j].Device.HeightDistance > _users[i].Device.HeightDistance) {
                                    ind++;
                                }
                            }
                        }
                    }
                    // StudioPlace is stored on each user before the leader search below depends on
                    // it.
                    _users[i].StudioPlace = ind;
                }

                // The leader is the first user in _users with place 1. If several users tie for
                // first, the one with the lower index is used.
                TrainingUser leader = null;

                foreach (TrainingUser user in _users) {
                    if (user.StudioPlace == 1) {
                        leader = user;
                        break;
                    }
                }

                // Unlike the online branch, both lists are cleared and rebuilt from new
                // RaceRanking objects on every call.
                if (leader != null) {
                    GARVATRODataModel.Instance.RaceRankingsMutex.AcquireWriterLock(-1);
                    try {
                        GARVATRODataModel.Instance.RaceRankings.Clear();
                        GARVATRODataModel.Instance.RaceResultRankings.Clear();

                        for (int i = 0; i < _users.Count; i++) {
                            TrainingUser user = _users[i];
                            RaceRanking ranking = new RaceRanking();
                            ranking.PlayerNumber = i + 1;
                            ranking.Place = user.StudioPlace;
                            ranking.UserID = user.UserData.ID;
                            ranking.Finished = user.IsAtEnd;
                            ranking.Leaved = false;
                            ranking.Running = user.Device.isRunning();
                            ranking.Username = user.UserData.Name;
                            ranking.Distance = user.Device.HeightDistance;
                            ranking.RaceTimeMS = (int)user.Device.getTime() * 1000;
                            // The distance to the leader is the absolute HeightDistance difference
                            // and is forced to 0 for finished users.
                            ranking.DistanceToFirst = Math.Abs(leader.Device.HeightDistance - user.Device.HeightDistance);
                            if (user.IsAtEnd == true) {
                                ranking.DistanceToFirst = 0;
                            }
                            ranking.TimeToFirst = 0;
                            // Shadow and speed are copied from the last training sample when there
                            // is one. Otherwise they keep RaceRanking's defaults, and IsInShadow
                            // is recomputed below for non-rower, non-treadmill studio types.
                            if (user.LastTrainingData != null) {
                                ranking.IsInShadow = user.LastTrainingData.InShadow;
                                ranking.Speed = user.LastTrainingData.Speed;
                            }
                            if (user.UserData.ID != leader.UserData.ID) {
                                // An unfinished user uses the current time (UTC, as the
                                // leader's samples) as the reference time, a finished user uses
                                // the FinishTime.
                                DateTime leaderTime = DateTime.UtcNow;
                                if (user.IsAtEnd == true) {
                                    leaderTime = user.FinishTime;
                                }
                                DateTime? userTime = null;
                                // Finds the first sample in leader.TimeDist whose distance reaches
                                // this user's HeightDistance. That gives the time the leader
                                // passed the user's current position, which assumes TimeDist is in
                                // distance order.
                                for (int j = 0; j < leader.TimeDist.Count; j++) {
                                    if (leader.TimeDist[j].distance >= user.Device.HeightDistance) {
                                        userTime = leader.TimeDist[j].Time;
                                        break;
                                    }
                                }
                                // With no such sample, TimeToFirst stays 0. For example, a
                                // reference time 12.6 s after the leader's sample rounds to 13.
                                if (userTime != null) {
                                    ranking.TimeToFirst = (int)Math.Round((leaderTime - userTime.Value).TotalSeconds);
                                }
                            }
                            // A negative gap, from a reference earlier than the leader's sample,
                            // is shown as 0.
                            if (ranking.TimeToFirst < 0) {
                                ranking.TimeToFirst = 0;
                            }

                            // Finished users are added to both lists, as in the online branch.
                            GARVATRODataModel.Instance.RaceRankings.Add(ranking);
                            if (user.IsAtEnd == true) {
                                GARVATRODataModel.Instance.RaceResultRankings.Add(ranking);
                            }
                        }

                        GARVATRODataModel.Instance.RaceRankings.Sort(RaceRanking.compare);
                        GARVATRODataModel.Instance.RaceResultRankings.Sort(RaceRanking.compare);

                        // Shadow is computed on StudioDeviceType here rather than on a race
                        // setting. Rowers and treadmills never show shadow.
                        if (GARVATRODataModel.Instance.StudioDeviceType != DeviceType.dtRuderGeraet && GARVATRODataModel.Instance.StudioDeviceType != DeviceType.dtLaufband) {
                            foreach (RaceRanking r in GARVATRODataModel.Instance.RaceRankings) {
                                r.IsInShadow = false;
                                if (r.Running == true && r.Finished == false && r.Leaved == false) {
                                    // Uses the same clamped window and "ahead by less than the
                                    // window" rule as the online branch.
                                    double mindDistM = r.Speed / 3600.0 * 3.0;
                                    if (mindDistM < 0.01) {
                                        mindDistM = 0.01;
                                    }
                                    if (mindDistM > 0.05) {
                                        mindDistM = 0.05;
                                    }
                                    double d = r.Distance;

                                    foreach (RaceRanking r2 in GARVATRODataModel.Instance.RaceRankings) {
                                        if (r2.Running == true && r2.Finished == false && r2.Leaved == false) {
                                            double d2 = r2.Distance;
                                            if (d2 - d < mindDistM && d2 - d > 0) {
                                                r.IsInShadow = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        } else {
                            foreach (RaceRanking r in GARVATRODataModel.Instance.RaceRankings) {
                                r.IsInShadow = false;
                            }
                        }
                    } catch (Exception e) {
                        Platform.TraceWriteLine("TrainingController.updateRaceRankings: " + e.Message);
                    }
                    GARVATRODataModel.Instance.RaceRankingsMutex.ReleaseWriterLock();
                    GARVATRODataModel.Instance.raceRankingsUpdated();
                }
            }
        }
    }
}
