#region

using System;
using System.Collections.Generic;
#if VW_STUDIO
#else
#endif
using GARVATRO.CourseManager;
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using GARVATRO.DataModel;
using GARVATRO.Device;
using static GARVATRO.Device.Common;
using GARVATRO.OnlineClient;
using WMGeo;
using PELLERIX.CommonPCL;

#endregion

namespace GARVATRO.TrainingController
{
    /// <summary>
    /// Controller class to control the training and the train progress.
    /// Multi-device support included. 
    /// </summary>
    public partial class Controller : PropertyNotifyBase, IDisposable
    {
        /// <summary>
        /// sets the training for the pacer setups
        /// </summary>
        /// <param name="trainings"></param>
        public void setPacerTrainings(List<Training> trainings)
        {
            // in studio modus no pacer training, only one training
            if (GARVATRODataModel.Instance.StudioModus)
            {
                return;
            }
            removePacer();
            _ghostTrainings.AddRange(trainings);

            DeviceBase mainDevice = _users[0].Device;
            int count = 1;

            // assign a pacer setup for each ghost training. 
            for (int i = 0; i < _ghostTrainings.Count; i++)
            {
                GARVATRODataModel.Instance.TrainingValues.addGhostUser();

                int deviceType = 27;

                if (mainDevice.IsWheelErgometer)
                {
                    deviceType = 27;
                }
                else if (mainDevice.IsCrossErgometerWithInclination)
                {
                    deviceType = 75;
                }
                else if (mainDevice.IsCrossErgometer)
                {
                    deviceType = 46;
                }
                else if (mainDevice.IsTreadmill)
                {
                    deviceType = 30;
                }
                else if (mainDevice.IsRower)
                {
                    deviceType = 63;
                }

                // create setup and device
                DeviceBase dev = DeviceFactory.Instance.AddGhostDevice(deviceType, _ghostTrainings[i]);
                User ghostUser = new User();
                User parentUser = _ghostTrainings[i].Parent;

                if (parentUser != null && parentUser.Valid && parentUser.ID != GARVATRODataModel.Instance.CurrentUser.ID)
                {
                    ghostUser.Name = parentUser.Name;
                    ghostUser.FirstName = parentUser.FirstName;
                }
                else
                {
                    // assign a generic name
                    if (_ghostTrainings.Count == 1)
                    {
                        ghostUser.Name = GARVATRODataModel.Instance.getSR("Name_Pacer");
                    }
                    else
                    {
                        ghostUser.Name = GARVATRODataModel.Instance.getSR("Name_Pacer") + " " + count;
                    }
                    count++;
                    ghostUser.FirstName = " ";
                }
                // generate a TrainingUser
                TrainingUser tu = new TrainingUser(ghostUser, dev, new CourseInfo(), true);

                _users.Add(tu);

                // create a UserPosition and not update it
                GARVATRODataModel.Instance.UserPositionsMutex.AcquireWriterLock(-1);

                GARVATRODataModel.Instance.UserPositions.Add(new UserPosition(i + 1, ghostUser.Name, -1, null,
                    _course.Points[0].GeoPosition, i + 1, _course.Points[0].Position3D, dev.getType(), null));

                GARVATRODataModel.Instance.UserPositionsMutex.ReleaseWriterLock();

                GARVATRODataModel.Instance.TrainingValues.setStringValue(ValueKey.vkName, i + 1, ghostUser.Name);

                // start the setup
                dev.startTraining(0, 0);
                dev.initGhost((int)mainDevice.getTime(), _courseStartPosition);
            }
            if (_users.Count > 1)
            {
                GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkName, true);
            }
            else
            {
                GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkName, false);
            }
        }

        /// <summary>
        /// initialize the visibility of the training value based on class settings
        /// and course settings.
        /// </summary>
        public void initTrainingValueVisibility()
        {
            // here is a lot of stuff done but very shortly. 
            bool showRecommendedGear = false;
            bool showGear = false;
            bool showPower = false;
            bool showInclineMeasured = false;
            bool showAverage = false;
            bool showGearPanels = false; // a flag for such on grids with more then one controller 
            foreach (TrainingUser tu in _users)
            {
                tu.Device.getType();
                tu.targetPulse().setMinPower(GARVATRODataModel.Instance.Settings.MinPower);

                if (tu.Device.IsWheelErgometer && tu.UserData.UseAutoGear)
                {
                    showRecommendedGear = !tu.Device.DeviceInfo.Features.DeviceSpeedTakesPrecedence;
                }
                else if (tu.Device.IsCrossErgometer && tu.UserData.UseAutoGearCross)
                {
                    showRecommendedGear = !tu.Device.DeviceInfo.Features.DeviceSpeedTakesPrecedence;
                }
                if (tu.Device.IsRower)
                {
                    showAverage = true;
                }
                if (tu.Device.IsCrossErgometerWithInclination || tu.Device.IsTreadmill)
                {
                    showInclineMeasured = true;
                }
                if (tu.Device.IsErgometer)
                {
                    showGear = !tu.Device.DeviceInfo.Features.DeviceSpeedTakesPrecedence;
                    showPower = true;
                    MaxPowerForDisplay = (int) tu.Device.MaxValue;
                }
                if (tu.Device.HasGearPanels)
                {
                    showGearPanels = true;
                }
            }

            // course nearly set
            if (_course != null)
            {
                if (showPower)
                {
                    GARVATRODataModel.Instance.TrainingValues.DistanceFormat = "F1";
                }
                else
                {
                    GARVATRODataModel.Instance.TrainingValues.DistanceFormat = "F2";
                }

                // moved up
                GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkCurrentPitch,
                    showInclineMeasured);
                GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkRLVSpeed, _course.HasRLV);

                if ((_course.CourseType == CourseType.Distance) || (_course.CourseType == CourseType.Floating) ||
                    (_course.CourseType == CourseType.DistanceWithTimelimit))
                {
                    // nur bei courses mit distance angezeigt
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkGear,
                        showGear);
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkRPM, !showAverage);

                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkRPM, !showAverage);
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkAutoGearPower, showRecommendedGear);
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkCurrentPitch, !showAverage);

                    // NAVIGATION ------------------------------------
                    if (showPower)
                    {
                        if (showGearPanels && !showRecommendedGear)
                        {
                            keyExec.setSymbols(
                                KeySymbols.ksMinus, KeySymbols.ksPlus,
                                KeySymbols.ksSecondGearShiftDown, KeySymbols.ksSecondGearShiftUp, true, true);
                        }
                        else
                        {
                            // gear signals to device
                            keyExec.setSymbols(
                                KeySymbols.ksMinus, KeySymbols.ksPlus,
                                KeySymbols.ksFirstGearShiftUp, KeySymbols.ksFirstGearShiftDown, true,
                                true);

                            keyExec.setControllerSymbols(KeySymbols.ksMinus, KeySymbols.ksPlus,
                                KeySymbols.ksOK, KeySymbols.ksFirstGearShiftDown, KeySymbols.ksFirstGearShiftUp);
                        }
                    }
                    else if (showAverage)
                    {
                        // speed signals
                        keyExec.setSymbols(
                            KeySymbols.ksMinus, KeySymbols.ksPlus,
                            KeySymbols.ksUp, KeySymbols.ksDown, true,
                            true);

                        // NAVIGATION ---------------
                        keyExec.setControllerSymbols(KeySymbols.ksMinus, KeySymbols.ksPlus,
                            KeySymbols.ksOK, KeySymbols.ksDown, KeySymbols.ksUp);
                    }
                    else
                    {
                        // no gear signals
                        keyExec.setSymbols(
                            KeySymbols.ksMinus, KeySymbols.ksPlus,
                            KeySymbols.ksUp, KeySymbols.ksDown, true,
                            true);

                        // NAVIGATION ---------------
                        keyExec.setControllerSymbols(KeySymbols.ksMinus, KeySymbols.ksPlus,
                            KeySymbols.ksOK, KeySymbols.ksDown, KeySymbols.ksUp);
                    }
                }
                else
                {
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkGear, false);
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkRPM, false);
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkRPM, false);
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkAutoGearPower, false);

                    if (_course.CourseType == CourseType.HeartrateControlled)
                    {
                        if (_course.AllPointsWithPulse && !_course.IsIPNCourse)
                        {
                            keyExec.setSymbols(
                                KeySymbols.ksMinus, KeySymbols.ksPlus,
                                KeySymbols.ksFirstGearShiftUp, KeySymbols.ksFirstGearShiftDown, true,
                                true);

                            keyExec.setControllerSymbols(KeySymbols.ksMinus, KeySymbols.ksPlus,
                                KeySymbols.ksOK, KeySymbols.ksFirstGearShiftDown, KeySymbols.ksFirstGearShiftUp);
                        }
                        else
                        {
                            // like attention
                            keyExec.setSymbols(
                                KeySymbols.ksMinus, KeySymbols.ksPlus,
                                KeySymbols.ksNone, KeySymbols.ksNone, true, true);

                            keyExec.setControllerSymbols(KeySymbols.ksMinus, KeySymbols.ksPlus,
                                KeySymbols.ksNone, KeySymbols.ksNone, KeySymbols.ksNone);
                        }
                    }
                    else
                    {
                        if (showInclineMeasured)
                        {
                            keyExec.setSymbols(
                                KeySymbols.ksMinus, KeySymbols.ksPlus,
                                KeySymbols.ksUp, KeySymbols.ksDown, true, true);

                            // NAVIGATION ---------------
                            keyExec.setControllerSymbols(KeySymbols.ksMinus, KeySymbols.ksPlus,
                                KeySymbols.ksOK, KeySymbols.ksDown, KeySymbols.ksUp);
                        }
                        else
                        {
                            keyExec.setSymbols(
                                KeySymbols.ksMinus, KeySymbols.ksPlus,
                                KeySymbols.ksUp, KeySymbols.ksDown, true,
                                true);

                            keyExec.setControllerSymbols(KeySymbols.ksMinus, KeySymbols.ksPlus,
                                KeySymbols.ksOK, KeySymbols.ksDown, KeySymbols.ksUp);
                        }
                    }
                }
                if (showPower)
                {
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkPower, true);
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkCurrentPower, true);
                }
                else
                {
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkPower, false);
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkCurrentPower, false);
                }
                if (showAverage)
                {
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkAvPower, true);
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkStrokesPerMinute, true);
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkMaxPower, true);
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkStrokes, true);

                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkBrakeLevel, true);
                }
                else
                {
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkAvPower, false);
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkStrokesPerMinute, false);
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkMaxPower, false);
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkStrokes, false);

                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkBrakeLevel, false);
                }
                if (_users.Count > 1)
                {
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkName, true);
                }
                else
                {
                    GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkName, false);
                }
                GARVATRODataModel.Instance.TrainingValues.setVisibleByTraining(ValueKey.vkPulsePercent,
                    GARVATRODataModel.Instance.Settings.MaxPulseOn);
                // for better silverlight support
                OnPropertyChanged("CanChangeAutomatic");
            }
        }

        /// <summary>
        /// change the auto gear state
        /// </summary>
        /// <param name="enable"></param>
        public void changeAutomatic(bool enable)
        {
            bool showPower = false;
            bool showGearPanels = false; // a flag for such on grids with more then one controller 

            foreach (TrainingUser tu in _users)
            {
                if (tu.Device.IsErgometer)
                {
                    showPower = true;
                }
                if (tu.Device.HasGearPanels)
                {
                    showGearPanels = true;
                }
            }

            if (showPower)
            {
                if (showGearPanels && !enable)
                {
                    // gear signals to two devices
                    keyExec.setSymbols(
                        KeySymbols.ksMinus, KeySymbols.ksPlus,
                        KeySymbols.ksSecondGearShiftDown, KeySymbols.ksSecondGearShiftUp, true,
                        true);
                }
                else
                {
                    // gear signals to device
                    keyExec.setSymbols(
                        KeySymbols.ksMinus, KeySymbols.ksPlus,
                        KeySymbols.ksFirstGearShiftUp, KeySymbols.ksFirstGearShiftDown, true,
                        true);

                    keyExec.setControllerSymbols(KeySymbols.ksMinus, KeySymbols.ksPlus,
                        KeySymbols.ksOK, KeySymbols.ksFirstGearShiftDown, KeySymbols.ksFirstGearShiftUp);
                }
            }
        }

        /// <summary>
        /// calculate a power for the given device .
        /// basic power calculation splitted into power measured by the device with wind realistic calculation
        /// or a dummy heuristic due to the speed and user weight 
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="cSpeed"></param>
        /// <param name="uweight"></param>
        /// <param name="pitch"></param>
        /// <param name="newSpeed"></param>
        /// <param name="gs"></param>
        /// <param name="isInShadow"></param>
        /// <param name="shadowDistance"></param>
        /// <param name="driveDirection"></param>
        /// <returns></returns>
        public double calculatePower(DeviceErgoMeter dev,
            double cSpeed,
            double uweight,
            double pitch,
            ref double newSpeed,
            GearSet gs,
            bool isInShadow, double shadowDistance, double driveDirection)
        {
            double power = 0;
            double mySystemWeight = uweight + DeviceWeight;

            double mpr = dev.getMPR(gs);

            if (dev.isCrossErgo())
            {
                // no gear needed for crosstrainer
                mpr = dev.getMPR(GearSet.NoGear);
            }
            // calculate the rpm out of the speed
            double tmpRPM = cSpeed * mpr/3.6;

            newSpeed = tmpRPM;
            if (useRealistic)
            {
                // realistic calculation
                double pB = (9.81 * mySystemWeight * tmpRPM * pitch);

                double pC = (9.81 * mySystemWeight * tmpRPM * 0.008);
              
                double realWindSpeed = tmpRPM;

                if (UseHeadwind)
                {
                    if (!double.IsNaN(driveDirection))
                    {
                        Vector2D driverVector = new Vector2D(System.Math.Cos(driveDirection*System.Math.PI/180)*tmpRPM,
                            System.Math.Sin(driveDirection*System.Math.PI/180)*tmpRPM);
                        Vector2D windVector = new Vector2D(
                            System.Math.Cos(HeadwindDirection*System.Math.PI/180)*(HeadwindSpeed/3.6),
                            System.Math.Sin(HeadwindDirection*System.Math.PI/180)*(HeadwindSpeed/3.6));


                        realWindSpeed = ((Vector2D) (driverVector - windVector)).getNorm();
                    }
                }
                double pD = 0.23 * realWindSpeed*realWindSpeed*realWindSpeed;
              
                if (isInShadow && shadowDistance >= 0)
                {
                    double faktor = 0.95;
                    if (shadowDistance < 0.01)
                    {
                        faktor = 0.7;
                    }
                    else if (shadowDistance < 0.02)
                    {
                        faktor = 0.8;
                    }
                    else if (shadowDistance < 0.03)
                    {
                        faktor = 0.9;
                    }
                    pD = pD*faktor;
                }

                power = 1.03 * (pB + pC + pD);

                double factor = PowerFactor;
                if (factor == 0)
                {
                    factor = 20.0;
                }
                power *= (factor/100.0);
            }
            else
            {
                // dummy heuristic
                double tmpPower = 75*dev.getPowerFactor();
                double pB = tmpRPM*3.6/20;
                double pC = tmpRPM*3.6*tmpRPM*3.6/3500.0;
                if (isInShadow && shadowDistance >= 0)
                {
                    double faktor = 0.95;
                    if (shadowDistance < 0.01)
                    {
                        faktor = 0.7;
                    }
                    else if (shadowDistance < 0.02)
                    {
                        faktor = 0.8;
                    }
                    else if (shadowDistance < 0.03)
                    {
                        faktor = 0.9;
                    }
                    pC = pC*faktor;
                }
                double pD = System.Math.Atan(pitch) * 180/System.Math.PI*0.3;

                power = tmpPower*pB*(1.0+pC + pD);
            }

            if (power < dev.MinValue)
            {
                power = dev.MinValue;
            }
            if (power < minPowerLimit)
            {
                power = minPowerLimit;
            }
            return power;
        }

        private bool isInShadow(TrainingUser tu, out double distance, double speed)
        {
            bool shadow = false;
            distance = double.MaxValue;

            double myDist = tu.Device.HeightDistance;
            double tmpDist = speed/3600*3; // 3s reaction time
            if (tmpDist < 0.01)
            {
                tmpDist = 0.01;
            }
            if (tmpDist > 0.05)
            {
                tmpDist = 0.05;
            }

            for (int i = 0; i < _users.Count; i++)
            {
                TrainingUser tmpUser = _users[i];
                if (tmpUser != tu)
                {
                    // before it was used a temporary list only with the running users
                    // now the used list should always contains only running devices 
                    if (tmpUser.Device.isRunning())
                    {
                        // no ghost
                        if (!tmpUser.IsGhost)
                        {
                            double dist = tmpUser.Device.HeightDistance;
                            if ((dist - myDist < tmpDist))
                            {
                                if (((dist - myDist) > 0))
                                {
                                    shadow = true;

                                    // what is the smallest distance... to facing runners
                                    if ((dist - myDist) < distance)
                                    {
                                        distance = (dist - myDist);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (GARVATRODataModel.Instance.OnlineModus)
            {
                // exists a online runner which is near than the course distances)
                Race raceObj = GARVATRODataModel.Instance.OnlineClient.JoinedRace;
                if (raceObj != null)
                {
                    if (raceObj.DisableWindShadow)
                    {
                        // no calc for wind shadow at server
                        return false;
                    }

                    int max_user = raceObj.UserList.Count;

                    for (int i = 0; i < max_user; i++)
                    {
                        RaceUser ru = raceObj.UserList[i];
                        if (ru != null)
                        {
                            if (ru.id != GARVATRODataModel.Instance.OnlineClient.getMyID())
                            {
                                // other user
                                if (!GARVATRODataModel.Instance.OnlineClient.hasStudioUser(ru.id))
                                {
                                    if (ru.isRunning && !ru.raceLeaved && !ru.finished)
                                    {
                                        // runners
                                        double dist = ru.RecalculatedDistance;

                                        if ((dist - myDist < tmpDist))
                                        {
                                            if (((dist - myDist) > 0))
                                            {
                                                shadow = true;
                                                if (((dist - myDist) < distance))
                                                {
                                                    distance = (dist - myDist);
                                                }
                                            }
                                        }
                                    } // running
                                } // no studio
                            }
                        }
                    } // users
                } // raceobj
            } // online
            return shadow;
        }

        private void RaceClientEvents(ClientEventArgs e)
        {
            Client client = GARVATRODataModel.Instance.OnlineClient;
            Race raceObj = client.JoinedRace;
            if (e.Message != null)
            {
                e.Message.reset();
            }
            switch (e.Typ)
            {
                     case ClientMessageType.mtRaceData:
                case ClientMessageType.mtRaceData2:              
                    case ClientMessageType.mtRaceDataRower:
                    {
                        if (e.Message != null)
                        {
                            long userID = e.Message.getInt64Value();
                            if (raceObj != null)
                            {
                                if (userID != client.getMyID())
                                {
                                    if (!client.hasStudioUser(userID))
                                    {
                                        // no student

                                        RaceUser ru = raceObj.getMemberByID(userID);
                                        if (ru != null)
                                        {
                                            if (IsRunning && !trainingEnd)
                                            {
                                                // no recalculation in running modus or on training end
                                            }
                                            else
                                            {
                                                if (ru.isRunning)
                                                {
                                                    // standard case, nearly the only case
                                                    int newIndex = 0;
                                                    Point3D p = new Point3D();
                                                    Point3D p2 = new Point3D();

                                                    bool gotPosition = false;
                                                   
                                                    if (_course != null)
                                                    {
                                                        gotPosition = _course.GetPosition(0, ((_courseStartPosition > -1) ? _courseStartPosition : 0 )+ ru.RecalculatedDistance, out newIndex,
                                                            out p, out p2);
                                                    }
                                                    int userIndex = raceObj.getMemberIndex(ru);
                                                    UserPosition p3 = GARVATRODataModel.Instance.getByUserIndex(userIndex);
                                                    if (p3 != null)
                                                    {
                                                        p3.Distance = (((_courseStartPosition > -1) ? _courseStartPosition : 0) + ru.RecalculatedDistance) * 1000;
                                                        p3.Position = new Point2D(ru.xpos, ru.ypos);
                                                        if (gotPosition)
                                                        {
                                                            p3.UTMPosition = p2;
                                                        }
                                                        p3.IsInShadow = ru.inShadow;
                                                    }
                                                    else
                                                    {
                                                        DeviceType ds = DeviceType.dtTrainer;
                                                        switch (raceObj.DeviceType)
                                                        {
                                                                case OnlineDeviceType.odtCrossErgo:
                                                                ds = DeviceType.dtPitchCrossTrainer;
                                                                break;
                                                            case OnlineDeviceType.odtRadErgo:
                                                                ds = DeviceType.dtTrainer;
                                                                break;
                                                            case OnlineDeviceType.odtLaufband:
                                                                ds = DeviceType.dtLaufband;
                                                                    break;
                                                                case OnlineDeviceType.odtRower:
                                                                ds = DeviceType.dtRuderGeraet;
                                                                break;
                                                        }
                                                       p3 = new UserPosition(userIndex, ru.Username, ru.TeamID, ru.TeamShortName, new Point2D(ru.xpos, ru.ypos), -1,
                                                                                     p2, ds, null);
                                                        p3.OnlineUserID = ru.id;
                                                        p3.AvatarFilename = ru.Avatar;
                                                        p3.Distance = (((_courseStartPosition > -1) ? _courseStartPosition : 0) + ru.RecalculatedDistance) * 1000;
                                                        p3.IsInShadow = ru.inShadow;
                                                        GARVATRODataModel.Instance.UserPositionsMutex.AcquireWriterLock(-1);
                                                        GARVATRODataModel.Instance.UserPositions.Add(p3);
                                                        GARVATRODataModel.Instance.UserPositionsMutex.ReleaseWriterLock();
                                                    }
                                                }
                                                if ((DateTime.Now.Ticks - lastonlineRaceRankingUpdate > 5000000))
                                                {
                                                    lastonlineRaceRankingUpdate = DateTime.Now.Ticks;
                                                    updateRaceRankings(false);

                                                    GARVATRODataModel.Instance.UpdatePositionBindings();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                case ClientMessageType.mtRaceCountDown:
                {
                    for (int i = 0; i < _users.Count; i++)
                    {
                        // no counter anymore
                        _users[i].CountDownEnded = true;
                    }
                    break;
                }
                case ClientMessageType.mtRaceTime:
                {
                    updateRaceRankings(false);
                    break;
                }
                case ClientMessageType.mtUserFinished:
                {
                    updateRaceRankings(false);
                    break;
                }
                case ClientMessageType.mtRaceFinished:
                {
                    updateRaceRankings(true);
                    break;
                }
            }
        }

        private void speakCompleted()
        {
            //  pause increases coefficient. 
            voiceReadyTime = DateTime.Now.Ticks;
            isSpeaking = false;
        }

        private void initSpeaker()
        {
            isSpeaking = false;
            currentVoiceText = "";
            voiceReadyTime = DateTime.Now.Ticks;
            voiceWaitMS = 2000; //2s normal break
            voiceReplayIdentifier = "";
            GARVATRODataModel.Instance.TrainingValues.startTextMode();
        }
    }
}
