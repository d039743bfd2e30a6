/*
 * Turns sessions read from a stick or card into stored trainings. The data source of the controls
 * model decides the software version stamped on each training and whether the profile is read
 * again. For each session, distance and energy are first summed from its logs to fill the
 * training's totals. Once the import succeeds, the logs are walked again to store one point each
 * with running totals. The session is then marked as imported on its source.
 */
using System;
using System.Collections.Generic;

using ZendaNix.ErgoStick;
using GARVATRO.Database;
using GARVATRO.Device;
using GARVATRO.DeviceList;
using GARVATRO.DataModel;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO.Controls
{
    /// <summary>
    /// The import of TrainingSessionControl without its UI: each selected session of the current
    /// stick or card becomes a training of the user, with its points.
    /// </summary>
    internal static class TrainingSessionImport
    {
        /// <param name="trainingName">The name of the trainings; {0} is the device name.</param>
        /// <param name="profile">The profile the sessions were listed with; it is read again from
        /// the current source when there is one.</param>
        public static void ImportTrainings(List<TrainingSession> trainings, User user, string trainingName, UserProfile profile)
        {
            try
            {
                GARVATRO.DeviceList.DeviceList dList = DeviceFactory.DeviceList;

                // 300 stays the version for dstNone and dstDevice, and these sources also keep the
                // profile passed in.
                int ver = 300;

                if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStick)
                {
                    StickData sData = ControlsModel.Instance.CurrentStickData;
                    if (sData != null)
                    {
                        profile = sData.getUserProfile();
                    }
                }
                else if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStickV2)
                {
                    ver = 400;
                    StickData sData = ControlsModel.Instance.CurrentStickData;
                    if (sData != null)
                    {
                        profile = sData.getUserProfileV2();
                    }
                }
                else if (ControlsModel.Instance.DataSourceType == DataSourceType.dstCard)
                {
                    ver = 500;
                    CardData cData = ControlsModel.Instance.CurrentCardData;
                    if (cData != null)
                    {
                        profile = cData.ProfileData;
                    }
                }

                for (int c = 0; c < trainings.Count; c++)
                {
                    double transmission, kjFactor, interval;

                    // Speed is transmission / 60 times the RPM. It is used as km/h, since distance
                    // adds speed * interval / 3600.
                    transmission = (double)trainings[c].Transmission / 60;
                    kjFactor = 4;
                    // The interval comes in milliseconds and is used in seconds, so 1000 becomes
                    // 1.0.
                    interval = (double)trainings[c].Interval;
                    interval /= 1000;

                    Training training = new Training();
                    training.SoftwareVersion = ver;

                    string deviceCode = trainings[c].DeviceCode;

                    // For ANT data, only the part of the device code before its first space is
                    // looked up.
                    if (profile.DataSource == DataSourceEnum.ANT)
                        deviceCode = deviceCode.Substring(0, deviceCode.IndexOf(" "));

                    // A null or empty code is looked up as SH1X. When the device found has a
                    // DeviceID below 0, the default factor 4 stays.
                    DeviceList.Device dev = dList.getDeviceByRSID(deviceCode == null || deviceCode == "" ? "SH1X" : deviceCode);
                    if (dev.DeviceID > -1)
                    {
                        kjFactor = dev.KJFactor;
                    }

                    // For ANT data, the session's Energy value replaces the factor, whatever the
                    // device list gave.
                    if (profile.DataSource == DataSourceEnum.ANT)
                    {
                        kjFactor = trainings[c].Energy;
                    }

                    double dist = 0;
                    double nrg = 0;

                    double sp = 0;
                    int rpm = 0;
                    int pow = 0;

                    // In this first pass, each interval uses the values of the log before it, so
                    // the last log adds nothing, and with fewer than two logs the totals stay 0.
                    // Example: logs of 100 W then 200 W, an interval of 1 s and factor 4 give nrg
                    // = 100 * 4 * 1 = 400, stored as 0.4.
                    for (int i = 1; i < trainings[c].TrainingLogs.Count; i++)
                    {
                        rpm = trainings[c].TrainingLogs[i - 1].RPM;
                        pow = trainings[c].TrainingLogs[i - 1].Power;

                        sp = transmission * rpm;

                        dist = dist + (sp * ((double)interval / (double)(3600)));
                        nrg = nrg + ((double)pow * kjFactor * interval);
                    }

                    // The summed energy is divided by 1000, as it is for each point below.
                    nrg = nrg / 1000;

                    training.Distance = dist;
                    training.EnergyUse = nrg;
                    training.Duration = trainings[c].Duration;

                    training.DeviceID = dev.DeviceID;
                    training.DeviceKI = trainings[c].DeviceCode;
                    training.DeviceCA = trainings[c].DeviceCalibration;

                    training.CourseType = CourseTypes.ctFitness;
                    // The profile weight is divided by 1000, so 75000 becomes 75.0.
                    training.UserWeight = (double)(profile.Weight / 1000.0);
                    training.UserAge = profile.Age;

                    // Points are added only when import returns a positive value. Otherwise the
                    // session gets no points and is not marked as imported.
                    if (training.import(string.Format(trainingName, dev.DeviceName), trainings[c].StartDateTime, user) > 0)
                    {
                        dist = 0;
                        nrg = 0;
                        sp = 0;
                        rpm = 0;
                        pow = 0;

                        // In this second pass, the totals advance with the previous log's values
                        // before the current log is read. So point i carries distance and energy
                        // up to log i, the first point has 0, and the last point matches the first
                        // pass's totals. Each point's time is i * interval, truncated to whole
                        // seconds.
                        for (int i = 0; i < trainings[c].TrainingLogs.Count; i++)
                        {
                            dist = dist + (sp * ((double)interval / (double)(3600)));
                            nrg = nrg + ((double)pow * kjFactor * interval);

                            rpm = trainings[c].TrainingLogs[i].RPM;
                            pow = trainings[c].TrainingLogs[i].Power;

                            sp = transmission * rpm;

                            TrainingData td = new TrainingData();
                            td.PointInTime = (int)(i * interval);
                            td.Distance = dist;
                            td.Energy = nrg / 1000;
                            td.Power = (double)pow;
                            td.Pulse = (double)trainings[c].TrainingLogs[i].Pulse;
                            td.RPM = (double)rpm;
                            td.Speed = sp;

                            training.addPoint(td);
                        }

                        // The session is marked on the source it was read from; dstStick and
                        // dstStickV2 both use the current stick.
                        if (ControlsModel.Instance.DataSourceType == DataSourceType.dstCard)
                        {
                            ControlsModel.Instance.CurrentCardData.markAsImported(trainings[c].ID);
                        }
                        else if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStick)
                        {
                            ControlsModel.Instance.CurrentStickData.markAsImported(trainings[c].ID);
                        }
                        else if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStickV2)
                        {
                            ControlsModel.Instance.CurrentStickData.markAsImported(trainings[c].ID);
                        }
                    }
                }
            }
            finally
            {
                // Statistics are recalculated once, after all selected sessions are imported or
                // the import stopped on one of them, not once per training.
                DB.Instance.calculateStatistics(false);
            }
        }
    }
}
