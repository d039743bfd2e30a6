using System;
using System.Collections.Generic;

#if WINDOWS_PHONE
#if WP_8
using System.IO.IsolatedStorage;
using PELLERIX.DAL;
#endif
#endif
#if PCL
using PELLERIX.DAL;
#endif

namespace GARVATRO.Database
{
    public partial class DB : IDisposable
    {
        public void addCoolDown(int trainingID, TrainingCoolDown cd)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();
                    SQLPreparedCommand cmd =
                            sqlCon.PrepareCommand("INSERT INTO TrainingCoolDown (PID, Start, End, Title, Color) VALUES (?,?,?,?,?)");
                    if (cmd != null)
                    {
                        TrainingCoolDown lCD = cd;
                        cmd.Reset();
                        cmd.BindIntValue(0, trainingID);
                        cmd.BindIntValue(1, lCD.Start);
                        cmd.BindIntValue(2, lCD.End);
                        cmd.BindTextValue(3, lCD.Title);
                        cmd.BindIntValue(4, (int)lCD.MarkerColor);
                        cmd.Execute();
                        cmd.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }
        public void setContinuedTrainings(int trainingID, List<ContinuedTraining> cts)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();
                    SQLPreparedCommand cmd =
                            sqlCon.PrepareCommand("DELETE FROM ContinuedTraining WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.BindIntValue(0, trainingID);
                        cmd.Execute();
                        cmd.Dispose();
                    }
                    cmd =
                            sqlCon.PrepareCommand("INSERT INTO ContinuedTraining (PID, Created, StartIndex, StartDistance, CreatedUTC) VALUES (?,?,?,?,?)");
                    if (cmd != null)
                    {
                        for (int i = 0; i < cts.Count; i++)
                        {
                            ContinuedTraining lCT = cts[i];
                            cmd.Reset();
                            cmd.BindIntValue(0, trainingID);
                            cmd.BindTextValue(1, lCT.Created.ToString("yyyy-MM-dd HH:mm:ss"));
                            cmd.BindIntValue(2, lCT.StartIndex);
                            cmd.BindDoubleValue(3, lCT.StartDistance);
                            cmd.BindTextValue(4, lCT.CreatedUTC.ToString("yyyy-MM-dd HH:mm:ss"));
                            cmd.Execute();
                        }
                        cmd.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }
        public void addContinuedTraining(int trainingID, ContinuedTraining ct)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();
                    SQLPreparedCommand cmd =
                            sqlCon.PrepareCommand("INSERT INTO ContinuedTraining (PID, Created, StartIndex, StartDistance, CreatedUTC) VALUES (?,?,?,?,?)");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, trainingID);
                        cmd.BindTextValue(1, ct.Created.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.BindIntValue(2, ct.StartIndex);
                        cmd.BindDoubleValue(3, ct.StartDistance);
                        cmd.BindTextValue(4, ct.CreatedUTC.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Execute();
                        cmd.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }
        public void setUserView(int userID, Common.ViewMode mode, List<UserView> uv)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();
                    SQLPreparedCommand cmd =
                            sqlCon.PrepareCommand("DELETE FROM UserView WHERE PID = ? AND ViewMode = ?");
                    if (cmd != null)
                    {
                        cmd.BindIntValue(0, userID);
                        cmd.BindIntValue(1, (int)mode);
                        cmd.Execute();
                        cmd.Dispose();
                    }
                    cmd =
                            sqlCon.PrepareCommand("INSERT INTO UserView (PID, ViewMode, ElementType, LineHeight, LineNum, ColNum, ColWidth, Visible, Opacity) VALUES (?,?,?,?,?,?,?,?,?)");
                    if (cmd != null)
                    {
                        for (int i = 0; i < uv.Count; i++)
                        {
                            UserView lUV = uv[i];
                            cmd.Reset();
                            cmd.BindIntValue(0, userID);
                            cmd.BindIntValue(1, (int)mode);
                            cmd.BindIntValue(2, (int)lUV.ElementType);
                            cmd.BindDoubleValue(3, lUV.LineHeight);
                            cmd.BindIntValue(4, lUV.LineNum);
                            cmd.BindIntValue(5, lUV.ColNum);
                            cmd.BindDoubleValue(6, lUV.ColWidth);
                            cmd.BindIntValue(7, (lUV.Visible ? 1 : 0));
                            cmd.BindDoubleValue(8, lUV.Opacity);

                            cmd.Execute();
                        }
                        cmd.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }
        public void setUserStatusView(int userID, List<UserStatusView> usv)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();
                    SQLPreparedCommand cmd =
                            sqlCon.PrepareCommand("DELETE FROM UserStatusView WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.BindIntValue(0, userID);
                        cmd.Execute();
                        cmd.Dispose();
                    }
                    cmd =
                            sqlCon.PrepareCommand("INSERT INTO UserStatusView (PID, Position, ElementType, Visible) VALUES (?,?,?,?)");
                    if (cmd != null)
                    {
                        for (int i = 0; i < usv.Count; i++)
                        {
                            UserStatusView lUSV = usv[i];
                            cmd.Reset();
                            cmd.BindIntValue(0, userID);
                            cmd.BindIntValue(1, lUSV.Position);
                            cmd.BindIntValue(2, (int)lUSV.ElementType);
                            cmd.BindIntValue(3, (lUSV.Visible ? 1 : 0));
                            cmd.Execute();
                        }
                        cmd.Dispose();
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }
        public void updateTraining(Training training)
        {
            if (isOpen())
            {
                training.Operation = QueueObject.QueueOperation.qoUpdate;
                enqueue(training);
            }
        }
        public void updateUser(User user)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();
                    string lSql = "UPDATE User SET ";
                    lSql += "PID = ?, Name = ?, FirstName = ?, City = ?, Street = ?, Birthday = ?, EnergyUnit = ?, ";
                    lSql += "ExportDir = ?, Gender = ?, Height = ?, MemorySlot = ?, Password = ?, ";
                    lSql += "RouteUnit = ?, Weight = ?, ";
                    lSql += "LimitPower = ?, LimitPulse = ?, realisticCalculation = ?, PowerFactor = ?, LimitSpeed = ?, ";
                    lSql += "FolderName = ?, MinLimitPower = ?, EnableGradeFromPitchCross = ?, PortalUsername = ?, PortalPassword = ?, ";
                    lSql += "GearSet = ?, UseAutoGear = ?, MaxAutoGearPower = ?, ";
                    lSql += "LimitPowerCross = ?, realisticCalculationCross = ?, PowerFactorCross = ?, MinLimitPowerCross = ?, UseAutoGearCross = ?, ";
                    lSql += "MaxAutoGearPowerCross = ?, MaxPulse = ?, SpeedUnit = ?, WeightInputReminder = ?, ";
                    lSql += "SportType = ?, IdlePulse = ?, ExternalKey = ?, AliasName = ?, GUID = ?, ";
                    lSql += "SyncVersion = ?, LastSyncVersion = ?, SyncUser = ?, HeartRateDevice = ?, IsImportedUser = ?, ";
                    lSql += "FunctionalThresholdPowerErgo = ?,FunctionalThresholdPowerCross = ?,FunctionalThresholdPowerRower = ?, PortalPassword2 = ?, ";
                    lSql += "SpeedUnitCross = ?, SpeedUnitTreadmill = ?, SpeedUnitRower = ?, ImageData = ?, IncErgoPower = ?, IncCrossPower = ?, IncSpeed = ?,HeartRateDeviceAsSingleSource=?,ThemeID=? WHERE ID = ?";
                    SQLPreparedCommand cmd =
                            sqlCon.PrepareCommand(lSql);
                    if (cmd != null)
                    {
                        User lUser = user;
                        cmd.BindIntValue(0, lUser.ParentID);
                        cmd.BindTextValue(1, lUser.Name);
                        cmd.BindTextValue(2, lUser.FirstName);
                        cmd.BindTextValue(3, lUser.City);
                        cmd.BindTextValue(4, lUser.Street);
                        cmd.BindTextValue(5, lUser.Birthday.ToString("yyyy-MM-dd"));
                        cmd.BindIntValue(6, (int)lUser.EnergyUnit);
                        cmd.BindTextValue(7, lUser.ExportDir);
                        cmd.BindIntValue(8, (int)lUser.Gender);
                        cmd.BindDoubleValue(9, lUser.Height);
                        cmd.BindIntValue(10, (int)lUser.MemorySlot);
                        cmd.BindTextValue(11, lUser.getPasswordDB());
                        cmd.BindIntValue(12, (int)lUser.RouteUnit);
                        cmd.BindDoubleValue(13, lUser.Weight);
                        cmd.BindIntValue(14, lUser.LimitPower);
                        cmd.BindIntValue(15, lUser.LimitPulse);
                        cmd.BindIntValue(16, 1);
                        cmd.BindIntValue(17, lUser.PowerFactor);
                        cmd.BindIntValue(18, lUser.LimitSpeed);
                        cmd.BindTextValue(19, lUser.FolderName);
                        cmd.BindIntValue(20, lUser.MinLimitPower);
                        cmd.BindIntValue(21, (lUser.EnableGradeFromPitchCross ? 1 : 0));
                        cmd.BindTextValue(22, lUser.PortalUsername);
                        cmd.BindTextValue(23, lUser.PortalPassword);
                        cmd.BindIntValue(24, (int)lUser.GearSet);
                        cmd.BindIntValue(25, (lUser.UseAutoGear ? 1 : 0));
                        cmd.BindIntValue(26, lUser.MaxPowerAutoGear);
                        cmd.BindIntValue(27, lUser.LimitPowerCross);
                        cmd.BindIntValue(28, 1);
                        cmd.BindIntValue(29, lUser.PowerFactorCross);
                        cmd.BindIntValue(30, lUser.MinLimitPowerCross);
                        cmd.BindIntValue(31, (lUser.UseAutoGearCross ? 1 : 0));
                        cmd.BindIntValue(32, lUser.MaxAutoGearPowerCross);
                        cmd.BindIntValue(33, lUser.CustomMaxPulse);
                        cmd.BindIntValue(34, (int)lUser.SpeedUnit);
                        cmd.BindIntValue(35, lUser.WeightInputReminder);
                        cmd.BindIntValue(36, (int)lUser.SportType);
						cmd.BindIntValue(37, lUser.IdlePulse);
                        cmd.BindTextValue(38, lUser.ExternalKey);
                        cmd.BindTextValue(39, lUser.Alias);
                        cmd.BindTextValue(40, lUser.GUID);
                        cmd.BindInt64Value(41, lUser.SyncVersion);
                        cmd.BindInt64Value(42, lUser.LastSyncVersion);
                        cmd.BindIntValue(43, lUser.SyncUser ? 1 : 0);
                        cmd.BindTextValue(44, lUser.HeartRateDevice);
                        cmd.BindIntValue(45, lUser.IsImportedUser ? 1 : 0);
                        cmd.BindIntValue(46, lUser.FunctionalThresholdPowerErgo);
                        cmd.BindIntValue(47, lUser.FunctionalThresholdPowerCross);
                        cmd.BindIntValue(48, lUser.FunctionalThresholdPowerRower);
                        if (lUser.PortalPassword2 == null)
                            cmd.BindNullValue(49);
                        else
                            cmd.BindBlobValue(49, lUser.PortalPassword2, lUser.PortalPassword2.Length);
                        cmd.BindIntValue(50, (int)lUser.SpeedUnitCross);
                        cmd.BindIntValue(51, (int)lUser.SpeedUnitTreadmill);
                        cmd.BindIntValue(52, (int)lUser.SpeedUnitRower);
                        if (lUser.ImageData != null)
                            cmd.BindBlobValue(53, lUser.ImageData, lUser.ImageData.Length);
                        else
                            cmd.BindNullValue(53);
						cmd.BindIntValue(54, lUser.IncreaseErgoPower);
                        cmd.BindIntValue(55, lUser.IncreaseCrossPower);
                        cmd.BindDoubleValue(56, lUser.IncreaseSpeed);
                        cmd.BindIntValue(57, lUser.HeartRateDeviceAsSingleSource ? 1 : 0);
                        cmd.BindInt64Value(58, lUser.ThemeID);
                        cmd.BindIntValue(59, lUser.ID);
                        cmd.Execute();
                        cmd.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// User.LastOpMode, kept in a column of its own; 0 when not found.
        /// </summary>
        public int getUserLastOpMode(int userID)
        {
            int ret = 0;
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();
                    SQLPreparedCommand cmd = sqlCon.PrepareCommand("SELECT LastOpMode FROM User WHERE ID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, userID);
                        PELLERIX.DAL.SQLDataSet ds = cmd.ExecuteWR();
                        if (ds != null)
                        {
                            if (!ds.Eof() && !ds.IsDBNull(0))
                                ret = ds.GetIntField(0);
                            ds.Dispose();
                        }
                        cmd.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
            return ret;
        }

        public void setUserLastOpMode(int userID, int mode)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();
                    SQLPreparedCommand cmd = sqlCon.PrepareCommand("UPDATE User SET LastOpMode = ? WHERE ID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, mode);
                        cmd.BindIntValue(1, userID);
                        cmd.Execute();
                        cmd.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }
        public void updateUserGroup(UserGroup group)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();
                    String lSql = "UPDATE UserGroup SET Name = ?, PID = ? WHERE ID = ?";
                    SQLPreparedCommand cmd =
                            sqlCon.PrepareCommand(lSql);
                    if (cmd != null)
                    {
                        UserGroup lGroup = group;
                        cmd.BindTextValue(0, lGroup.Name);
                        cmd.BindIntValue(1, lGroup.ParentID);
                        cmd.BindIntValue(2, lGroup.ID);
                        cmd.Execute();
                        cmd.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }
        public void updateInfo(CourseInfo info)
        {
            if (isOpen())
            {
                info.Operation = QueueObject.QueueOperation.qoUpdate;
                enqueue(info);
            }
        }
        public void updateTrack(Track track)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();
                    String lSql = "UPDATE Tracks SET ";
                    lSql += "CourseID = ?, UserID = ?, Name = ?, Type = ?, Length = ?, Comment1 = ?, ";
                    lSql += "Comment2 = ?, FilePath = ?, StartX = ?, StartY = ?, Modified = ?, ";
                    lSql += "OnlineCourse = ?, VirtualDirectory = ?, Customizable = ?, ";
                    lSql += "HasRLV = ?, Country = ?, MinGrade = ?, MaxGrade = ?, HeightDiff = ?, ";
                    lSql += "HeightUp = ?,HeightDown = ?, GUID = ?, RLVVideoName = ? WHERE TrackID = ?";
                    SQLPreparedCommand cmd =
                            sqlCon.PrepareCommand(lSql);
                    if (cmd != null)
                    {
                        Track lTrack = track;
                        cmd.BindUInt64Value(0, lTrack.CourseID);
                        cmd.BindInt64Value(1, lTrack.UserID);
                        cmd.BindTextValue(2, lTrack.Name);
                        cmd.BindIntValue(3, (int)lTrack.CourseType);
                        cmd.BindDoubleValue(4, lTrack.Length);
                        cmd.BindTextValue(5, lTrack.Comment1);
                        cmd.BindTextValue(6, lTrack.Comment2);
                        cmd.BindTextValue(7, lTrack.FilePath);
                        cmd.BindDoubleValue(8, lTrack.Start.X);
                        cmd.BindDoubleValue(9, lTrack.Start.Y);
                        cmd.BindTextValue(10, lTrack.Modified.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.BindIntValue(11, (lTrack.OnlineCourse ? 1 : 0));
                        cmd.BindTextValue(12, lTrack.VirtualDirectory);
                        cmd.BindIntValue(13, (lTrack.Customizable ? 1 : 0));
                        cmd.BindIntValue(14, (lTrack.HasRLV ? 1 : 0));
                        cmd.BindTextValue(15, lTrack.Country);
                        cmd.BindDoubleValue(16, lTrack.MinGrade);
                        cmd.BindDoubleValue(17, lTrack.MaxGrade);
                        cmd.BindDoubleValue(18, lTrack.HeightDifference);
                        cmd.BindDoubleValue(19, lTrack.HeightUp);
                        cmd.BindDoubleValue(20, lTrack.HeightDown);
                        cmd.BindTextValue(21, lTrack.GUID);
                        cmd.BindTextValue(22, lTrack.RLVVideoName);
                        cmd.BindInt64Value(23, lTrack.TrackID);
                        cmd.Execute();
                        cmd.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }
        public void loadNotice(Training training)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();
                    SQLPreparedCommand cmd =
                            sqlCon.PrepareCommand("SELECT ID,PID,Notice FROM TrainingNotice WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.BindIntValue(0, training.ID);
                        SQLDataSet ds = cmd.ExecuteWR();
                        if (ds != null)
                        {
                            if (!ds.Eof())
                            {
                                if (!ds.IsDBNull(0))
                                    training.NoticeObj.ID = ds.GetIntField(0);
                                if (!ds.IsDBNull(1))
                                    training.NoticeObj.TrainingID = ds.GetIntField(1);
                                if (!ds.IsDBNull(2))
                                    training.NoticeObj.Note = ds.GetTextField(2);
                            }
                            ds.Dispose();
                        }
                        cmd.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }
        public void updateNotice(Training training)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();
                    SQLPreparedCommand cmd = null;
                    if (training.NoticeObj.Note != "")
                    {
                        if (training.NoticeObj.ID < 0)
                        {
                            cmd = sqlCon.PrepareCommand("INSERT INTO TrainingNotice (PID, Notice) VALUES (?,?)");
                            if (cmd != null)
                            {
                                cmd.BindIntValue(0, training.ID);
                                cmd.BindTextValue(1, training.NoticeObj.Note);
                                cmd.Execute();
                                cmd.Dispose();
                            }
                            loadNotice(training);
                        }
                        else
                        {
                            cmd = sqlCon.PrepareCommand("UPDATE TrainingNotice SET Notice = ? WHERE ID = ?");
                            if (cmd != null)
                            {
                                cmd.BindTextValue(0, training.NoticeObj.Note);
                                cmd.BindIntValue(1, training.NoticeObj.ID);
                                cmd.Execute();
                                cmd.Dispose();
                            }
                        }
                    }
                    else
                    {
                        if (training.NoticeObj.ID > -1)
                        {
                            cmd = sqlCon.PrepareCommand("DELETE FROM TrainingNotice WHERE ID = ?");
                            if (cmd != null)
                            {
                                cmd.BindIntValue(0, training.NoticeObj.ID);
                                cmd.Execute();
                                cmd.Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }
        public void loadIPNResult(Training training)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();
                    SQLPreparedCommand cmd =
                            sqlCon.PrepareCommand("SELECT ID,PID,PulseResult,BF,PowerResult,ChainType,LastSlot,TestAfter12Weeks, RandomSeed FROM IPNTestResult WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.BindIntValue(0, training.ID);
                        SQLDataSet ds = cmd.ExecuteWR();
                        if (ds != null)
                        {
                            if (!ds.Eof())
                            {
                                if (!ds.IsDBNull(0))
                                    training.IPN.ID = ds.GetIntField(0);
                                if (!ds.IsDBNull(1))
                                    training.IPN.TrainingID = ds.GetIntField(1);
                                if (!ds.IsDBNull(2))
                                    training.IPN.PulseResult = ds.GetIntField(2);
                                if (!ds.IsDBNull(3))
                                    training.IPN.BFResult = ds.GetIntField(3);
                                if (!ds.IsDBNull(4))
                                    training.IPN.PowerResult = ds.GetIntField(4);
                                if (!ds.IsDBNull(5))
                                    training.IPN.ChainType = ds.GetIntField(5);
                                if (!ds.IsDBNull(6))
                                    training.IPN.LastSlot = ds.GetIntField(6);
                                if (!ds.IsDBNull(7))
                                    training.IPN.TestAfter12Weeks = (ds.GetIntField(7) == 1 ? true : false);
                                if (!ds.IsDBNull(8))
                                    training.IPN.RandomSeed = ds.GetIntField(8);
                            }
                            ds.Dispose();
                        }
                        cmd.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }
        public void updateIPNResult(Training training)
        {
            if (isOpen() && training.WithIPN)
            {
                try
                {
                    sqlConMutex.WaitOne();
                    if (training.IPN.ID > -1)
                    {
                        string lSql = "UPDATE IPNTestResult SET PulseResult = ?, BF = ?, ";
                        lSql += "PowerResult = ?, ChainType = ?, LastSlot = ?, ";
                        lSql += "TestAfter12Weeks = ?, RandomSeed = ? WHERE ID = ?";
                        SQLPreparedCommand cmd =
                                sqlCon.PrepareCommand(lSql);
                        if (cmd != null)
                        {
                            cmd.BindIntValue(0, training.IPN.PulseResult);
                            cmd.BindIntValue(1, training.IPN.BFResult);
                            cmd.BindIntValue(2, training.IPN.PowerResult);
                            cmd.BindIntValue(3, training.IPN.ChainType);
                            cmd.BindIntValue(4, training.IPN.LastSlot);
                            cmd.BindIntValue(5, (training.IPN.TestAfter12Weeks ? 1 : 0));
                            cmd.BindIntValue(6, training.IPN.RandomSeed);
                            cmd.BindIntValue(7, training.IPN.ID);
                            cmd.Execute();
                            cmd.Dispose();
                        }
                    }
                    else
                    {
                        string lSql = "INSERT INTO IPNTestResult (PID,PulseResult,BF,PowerResult,ChainType,LastSlot,TestAfter12Weeks,RandomSeed) VALUES ";
                        lSql += "(?,?,?,?,?,?,?,?)";
                        SQLPreparedCommand cmd =
                                sqlCon.PrepareCommand(lSql);
                        if (cmd != null)
                        {
                            cmd.BindIntValue(0, training.ID);
                            cmd.BindIntValue(1, training.IPN.PulseResult);
                            cmd.BindIntValue(2, training.IPN.BFResult);
                            cmd.BindIntValue(3, training.IPN.PowerResult);
                            cmd.BindIntValue(4, training.IPN.ChainType);
                            cmd.BindIntValue(5, training.IPN.LastSlot);
                            cmd.BindIntValue(6, (training.IPN.TestAfter12Weeks ? 1 : 0));
                            cmd.BindIntValue(7, training.IPN.RandomSeed);
                            cmd.Execute();
                            cmd.Dispose();
                        }
                        loadIPNResult(training);
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }
        public void loadTrainingSettings(User user)
        {
            if (isOpen())
            {
                try
                {
                    user.TrainingSettings = null;
                    sqlConMutex.WaitOne();
                    string lSql = "SELECT ID,PID,MaxPulseOn, MaxPulseValue, TargetDurationOn, TargetDuration, ";
                    lSql += "TargetDistanceOn, TargetDistance, TargetEnergyOn, TargetEnergy,";
                    lSql += "TargetPulseValue, ShowTargetPulseArea, MaxTargetPulse, MinTargetPulse,";
                    lSql += "ShowTargetRPMArea, MaxTargetRPM, MinTargetRPM, CoolDownTarget,";
                    lSql += "PlayMaxPulseSound, MaxPulseSoundFile, StartPower, StartSpeed, MaxSpeed,";
                    lSql += "MaxPitch, ShowPulseZones, RecoveryAfterTraining, StartBrakeLevel, MinimumPower,StartWithLastValue FROM UserTrainingSettings WHERE PID = ?";
                    SQLPreparedCommand cmd =
                            sqlCon.PrepareCommand(lSql);
                    if (cmd != null)
                    {
                        cmd.BindIntValue(0, user.ID);
                        SQLDataSet ds = cmd.ExecuteWR();
                        if (ds != null)
                        {
                            if (!ds.Eof())
                            {
                                UserTrainingSettings lSettings = new UserTrainingSettings();
                                lSettings.ID = ds.GetIntField(0);
                                lSettings.PID = ds.GetIntField(1);
                                lSettings.MaxPulseOn = (ds.GetIntField(2) == 1 ? true : false);
                                lSettings.MaxPulseValue = ds.GetIntField(3);
                                lSettings.TargetDurationOn = (ds.GetIntField(4) == 1 ? true : false);
                                lSettings.TargetDuration = ds.GetIntField(5);
                                lSettings.TargetDistanceOn = (ds.GetIntField(6) == 1 ? true : false);
                                lSettings.TargetDistance = ds.GetDoubleField(7);
                                lSettings.TargetEnergyOn = (ds.GetIntField(8) == 1 ? true : false);
                                lSettings.TargetEnergy = ds.GetIntField(9);
                                lSettings.TargetPulseValue = ds.GetIntField(10);
                                lSettings.ShowTargetPulseArea = (ds.GetIntField(11) == 1 ? true : false);
                                lSettings.MaxTargetPulse = ds.GetIntField(12);
                                lSettings.MinTargetPulse = ds.GetIntField(13);
                                lSettings.ShowTargetRPMArea = (ds.GetIntField(14) == 1 ? true : false);
                                lSettings.MaxTargetRPM = ds.GetIntField(15);
                                lSettings.MinTargetRPM = ds.GetIntField(16);
                                lSettings.CoolDownTarget = ds.GetIntField(17);
                                lSettings.PlayMaxPulseSound = (ds.GetIntField(18) == 1 ? true : false);
                                lSettings.MaxPulseSoundFile = ds.GetTextField(19);
                                lSettings.StartPower = ds.GetIntField(20);
                                lSettings.StartSpeed = ds.GetDoubleField(21);
                                lSettings.MaxSpeed = ds.GetDoubleField(22);
                                lSettings.MaxPitch = ds.GetDoubleField(23);
                                lSettings.ShowPulseZones = (ds.GetIntField(24) == 1 ? true : false);
                                if (!ds.IsDBNull(25))
                                    lSettings.RecoveryAfterTraining = (ds.GetIntField(25) == 1 ? true : false);
                                if (!ds.IsDBNull(26))
                                    lSettings.StartBrakeLevel = ds.GetIntField(26);
                                if (ds.IsDBNull(27))
                                    lSettings.MinimumPower = 25;
                                else
                                    lSettings.MinimumPower = ds.GetIntField(27);
                                lSettings.StartWithLastValue = !ds.IsDBNull(28) && (ds.GetIntField(28) == 1);

                                user.TrainingSettings = lSettings;
                            }
                            ds.Dispose();
                        }
                        cmd.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }
    }
}
