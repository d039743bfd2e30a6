/*
 * Reads and writes per-user records in the application's SQL database: training samples, cool-down
 * markers, continued-training entries, trainings, view layouts, status views, tracks and their
 * language strings, weights, users and user groups. Most methods follow one path: check isOpen(),
 * take sqlConMutex, prepare a statement with ? placeholders on the shared sqlCon, bind the key,
 * walk the result with Eof and NextRow, and copy each non-NULL column into a new object. They then
 * dispose the dataset and command, and a finally block releases the mutex. When the database is
 * not open, readers return an empty list or zero, or leave the passed object unchanged, and
 * writers do nothing. Some readers catch exceptions per row and drop only that row, while the
 * others let an exception leave the method once the mutex is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using PELLERIX.DAL;
using static GARVATRO.Database.Common;
using WMGeo;

namespace GARVATRO.Database
{
    public partial class DB : IDisposable
    {
        /// <summary>
        /// Returns the sample rows stored for one training, sorted by ID, as TrainingData objects,
        /// each constructed with this DB instance. The result is an empty list when the database is
        /// not open, when PrepareCommand returns null or when no row has PID equal to trainingID. A
        /// row that throws while being mapped is left out and the loop continues with the next one.
        /// </summary>
        public List<TrainingData> getTrainingData(int trainingID)
        {
            // The list is created before the isOpen check, so every way out of the method returns
            // a non-null list, empty when nothing was read.
            List<TrainingData> result = new List<TrainingData>();

            if (isOpen())
            {
                try
                {
                    // Held for the whole prepare, bind, execute and read sequence, so no other
                    // method here that takes sqlConMutex can issue statements on sqlCon in
                    // between. The finally block below releases it however the try block ends.
                    sqlConMutex.WaitOne();

                    // The column order fixes the index used by every Get...Field call below:
                    // PointInTime is 0, CoordX and CoordY are 14 and 15, ID is 30 and TargetPower
                    // is 32. Inserting or moving a column means shifting every index after it.
                    // ORDER BY ID returns samples sorted by their key.
                    string selectSql = "SELECT PointInTime, Distance, Speed, Power, Energy, Grade, RPM, ";
                    selectSql += "Pulse, Gear, PulsePercent, Strokes, AvPower, MaxPower, StrokesPerMinute, ";
                    selectSql += "CoordX, CoordY, GeoCoordX, GeoCoordY, Height, WithPulseArea, PulseAreaMin, ";
                    selectSql += "PulseAreaMax, WithMaxPulse, MaxPulse, WithRPMArea, RPMAreaMin, RPMAreaMax, ";
                    selectSql += "AutoPower, RangeType, InShadow, ID, BrakeLevel, TargetPower FROM TrainingData WHERE PID = ? ORDER BY ID";

                    SQLPreparedCommand Command = ((SQLConnection)sqlCon).PrepareCommand(selectSql);

                    // When PrepareCommand returns null, nothing is executed and the empty list is
                    // returned.
                    if (Command != null)
                    {
                        Command.Reset();

                        // Index 0 fills the single ? placeholder, PID = ?, in the WHERE clause.
                        Command.BindIntValue(0, trainingID);

                        SQLDataSet dataset = Command.ExecuteWR();

                        if (dataset != null)
                        {
                            // Eof is tested before each read and NextRow advances afterwards. The
                            // advance sits outside the inner try, so a row that fails to map still
                            // moves the cursor and the loop cannot stall on it.
                            while (!dataset.Eof())
                            {
                                try
                                {
                                    // Each field is assigned only when its column is not NULL, so
                                    // a NULL column leaves whatever value the TrainingData
                                    // constructor gave that property.
                                    TrainingData data = new TrainingData(this);

                                    if (!dataset.IsDBNull(0))
                                    {
                                        data.PointInTime = dataset.GetIntField(0);
                                    }

                                    if (!dataset.IsDBNull(1))
                                    {
                                        data.Distance = (Double)dataset.GetDoubleField(1);
                                    }

                                    if (!dataset.IsDBNull(2))
                                    {
                                        data.Speed = (Double)dataset.GetDoubleField(2);
                                    }

                                    if (!dataset.IsDBNull(3))
                                    {
                                        data.Power = (Double)dataset.GetDoubleField(3);
                                    }

                                    if (!dataset.IsDBNull(4))
                                    {
                                        data.Energy = (Double)dataset.GetDoubleField(4);
                                    }

                                    if (!dataset.IsDBNull(5))
                                    {
                                        data.Grade = (Double)dataset.GetDoubleField(5);
                                    }

                                    if (!dataset.IsDBNull(6))
                                    {
                                        data.RPM = (Double)dataset.GetDoubleField(6);
                                    }

                                    if (!dataset.IsDBNull(7))
                                    {
                                        data.Pulse = (Double)dataset.GetDoubleField(7);
                                    }

                                    if (!dataset.IsDBNull(8))
                                    {
                                        data.Gear = dataset.GetIntField(8);
                                    }

                                    if (!dataset.IsDBNull(9))
                                    {
                                        data.PulsePercent = (Double)dataset.GetDoubleField(9);
                                    }

                                    if (!dataset.IsDBNull(10))
                                    {
                                        data.Strokes = dataset.GetIntField(10);
                                    }

                                    if (!dataset.IsDBNull(11))
                                    {
                                        data.AvPower = (Double)dataset.GetDoubleField(11);
                                    }

                                    if (!dataset.IsDBNull(12))
                                    {
                                        data.MaxPower = (Double)dataset.GetDoubleField(12);
                                    }

                                    if (!dataset.IsDBNull(13))
                                    {
                                        data.StrokesPerMinute = dataset.GetIntField(13);
                                    }

                                    // Position is set only when both coordinates are present. If
                                    // either X or Y is NULL the point is not set at all rather
                                    // than half-filled. The geo pair at indexes 16 and 17 follows
                                    // the same rule.
                                    if (!dataset.IsDBNull(14) && !dataset.IsDBNull(15))
                                    {
                                        data.Position = new Point2D(dataset.GetDoubleField(14), dataset.GetDoubleField(15));
                                    }

                                    if (!dataset.IsDBNull(16) && !dataset.IsDBNull(17))
                                    {
                                        data.PositionGeo = new Point2D(dataset.GetDoubleField(16), dataset.GetDoubleField(17));
                                    }

                                    if (!dataset.IsDBNull(18))
                                    {
                                        data.Height = (Double)dataset.GetDoubleField(18);
                                    }

                                    if (!dataset.IsDBNull(19))
                                    {
                                        // Integer flags map to bool by exact match: 1 gives true,
                                        // while 0 or any other value such as 2 or -1 gives false.
                                        // WithMaxPulse, WithRPMArea and InShadow below use the
                                        // same rule.
                                        data.WithPulseArea = (dataset.GetIntField(19) == 1) ? true : false;
                                    }

                                    if (!dataset.IsDBNull(20))
                                    {
                                        data.PulseAreaMin = (Double)dataset.GetDoubleField(20);
                                    }

                                    if (!dataset.IsDBNull(21))
                                    {
                                        data.PulseAreaMax = (Double)dataset.GetDoubleField(21);
                                    }

                                    if (!dataset.IsDBNull(22))
                                    {
                                        data.WithMaxPulse = (dataset.GetIntField(22) == 1) ? true : false;
                                    }

                                    if (!dataset.IsDBNull(23))
                                    {
                                        data.MaxPulse = (Double)dataset.GetDoubleField(23);
                                    }

                                    if (!dataset.IsDBNull(24))
                                    {
                                        data.WithRPMArea = (dataset.GetIntField(24) == 1) ? true : false;
                                    }

                                    if (!dataset.IsDBNull(25))
                                    {
                                        data.RPMAreaMin = (Double)dataset.GetDoubleField(25);
                                    }

                                    if (!dataset.IsDBNull(26))
                                    {
                                        data.RPMAreaMax = (Double)dataset.GetDoubleField(26);
                                    }

                                    if (!dataset.IsDBNull(27))
                                    {
                                        data.AutoPower = dataset.GetIntField(27);
                                    }

                                    if (!dataset.IsDBNull(28))
                                    {
                                        data.RangeType = dataset.GetIntField(28);
                                    }

                                    if (!dataset.IsDBNull(29))
                                    {
                                        data.InShadow = (dataset.GetIntField(29) == 1) ? true : false;
                                    }

                                    if (!dataset.IsDBNull(30))
                                    {
                                        // ID is the only column in this row read as a 64-bit
                                        // integer.
                                        data.ID = dataset.GetInt64Field(30);
                                    }

                                    if (!dataset.IsDBNull(31))
                                    {
                                        data.BrakeLevel = dataset.GetIntField(31);
                                    }

                                    if (!dataset.IsDBNull(32))
                                    {
                                        data.TargetPower = dataset.GetIntField(32);
                                    }

                                    // Reached only when every read above succeeded. A failure in
                                    // any single field drops the whole row, not just that field.
                                    result.Add(data);
                                }
                                catch (System.Exception)
                                {
                                }

                                dataset.NextRow(0);
                            }

                            // The dataset is disposed before the command that produced it. Both
                            // are released before the mutex in the finally block.
                            dataset.Dispose();
                        }

                        Command.Dispose();
                    }
                }
                finally
                {
                    // Runs on normal completion, on the early skip when Command or dataset is
                    // null, and when an exception escapes the try, so the mutex taken above is
                    // released on each of those paths.
                    sqlConMutex.ReleaseMutex();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the cool-down markers of one training sorted by ID. Unlike getTrainingData there
        /// is no per-row catch, so an exception while mapping a row ends the loop, and it leaves
        /// the method once the finally block has released the mutex.
        /// </summary>
        public List<TrainingCoolDown> getCoolDown(int trainingID)
        {
            List<TrainingCoolDown> result = new List<TrainingCoolDown>();

            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    string selectSql = "SELECT Start, End, Title, Color FROM TrainingCoolDown WHERE PID = ? ORDER BY ID";

                    SQLPreparedCommand Command = ((SQLConnection)sqlCon).PrepareCommand(selectSql);

                    if (Command != null)
                    {
                        Command.Reset();

                        Command.BindIntValue(0, trainingID);

                        SQLDataSet dataset = Command.ExecuteWR();

                        if (dataset != null)
                        {
                            while (!dataset.Eof())
                            {
                                TrainingCoolDown data = new TrainingCoolDown();

                                if (!dataset.IsDBNull(0))
                                {
                                    data.Start = dataset.GetIntField(0);
                                }

                                if (!dataset.IsDBNull(1))
                                {
                                    data.End = dataset.GetIntField(1);
                                }

                                if (!dataset.IsDBNull(2))
                                {
                                    data.Title = dataset.GetTextField(2);
                                }

                                if (!dataset.IsDBNull(3))
                                {
                                    // The integer column is cast to uint for the marker colour.
                                    // Outside a checked context a negative value wraps, so -1
                                    // becomes 4294967295 (0xFFFFFFFF).
                                    data.MarkerColor = (uint)dataset.GetIntField(3);
                                }

                                result.Add(data);

                                dataset.NextRow(0);
                            }

                            dataset.Dispose();
                        }

                        Command.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the continued-training entries of one training sorted by ID. Timestamps are
        /// stored as text and parsed with Convert.ToDateTime, which uses the current culture. A row
        /// whose text cannot be parsed throws, and the per-row catch skips it.
        /// </summary>
        public List<ContinuedTraining> getContinuedTraining(int trainingID)
        {
            List<ContinuedTraining> result = new List<ContinuedTraining>();

            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    string selectSql = "SELECT Created,StartIndex,StartDistance, CreatedUTC FROM ContinuedTraining WHERE PID = ? ORDER BY ID";

                    SQLPreparedCommand Command = ((SQLConnection)sqlCon).PrepareCommand(selectSql);

                    if (Command != null)
                    {
                        Command.Reset();

                        Command.BindIntValue(0, trainingID);

                        SQLDataSet dataset = Command.ExecuteWR();

                        if (dataset != null)
                        {
                            while (!dataset.Eof())
                            {
                                try
                                {
                                    ContinuedTraining data = new ContinuedTraining();

                                    if (!dataset.IsDBNull(0))
                                    {
                                        // Created is read before CreatedUTC because the fallback
                                        // below derives the UTC value from Created. Swapping these
                                        // blocks would convert whatever Created held before this
                                        // row's value was set.
                                        data.setCreatedRaw(Convert.ToDateTime(dataset.GetTextField(0)));
                                    }

                                    if (!dataset.IsDBNull(1))
                                    {
                                        data.StartIndex = dataset.GetIntField(1);
                                    }

                                    if (!dataset.IsDBNull(2))
                                    {
                                        data.StartDistance = dataset.GetDoubleField(2);
                                    }

                                    if (!dataset.IsDBNull(3))
                                    {
                                        data.setCreatedUTCRaw(Convert.ToDateTime(dataset.GetTextField(3)));
                                    }
                                    else
                                    {
                                        // Rows without a stored CreatedUTC get one computed from
                                        // Created. Parsed text without zone information has Kind
                                        // Unspecified, which ToUniversalTime treats as local time.
                                        // If Created returns the parsed value, 14:00 read on a
                                        // machine at UTC+2 becomes 12:00.
                                        data.setCreatedUTCRaw(data.Created.ToUniversalTime());
                                    }

                                    result.Add(data);
                                }
                                catch (System.Exception)
                                {
                                }

                                dataset.NextRow(0);
                            }

                            dataset.Dispose();
                        }

                        Command.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }

            return result;
        }

        /// <summary>
        /// Overload with no ORDER BY, so rows come back in whatever order the database returns
        /// them.
        /// </summary>
        public List<Training> getUserTrainings(int userID)
        {
            return getUserTrainings(userID, null);
        }

        /// <summary>
        /// Returns each Training whose PID equals userID, optionally sorted. loadTraining fills
        /// each row, and only rows for which it returns true are kept. There is no per-row catch,
        /// so an exception from loadTraining ends the loop and leaves the method after the mutex is
        /// released.
        /// </summary>
        public List<Training> getUserTrainings(int userID, string orderBy)
        {
            List<Training> result = new List<Training>();

            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    // The column order must match the indexes loadTraining reads. The same list is
                    // repeated in getChangedUserTrainings, so a column change has to be made in
                    // both queries and in loadTraining together.
                    string selectSql = "SELECT ID, Name, PID, Created, Distance, Duration, EnergyUse, ";
                    selectSql += "DeviceID, CourseID, CourseType, WithPWC, StepHeight, StepWidth, ";
                    selectSql += "TargetPulse, MaxPulse, ResultMode, PWCResult, UserWeight, UserAge, ";
                    selectSql += "RecoveryAvailable, RecoveryStartPulse, RecoveryEndPulse, ";
                    selectSql += "RecoveryDifference, RecoveryNote, realisticCalculation, PowerFactor, ";
                    selectSql += "UseGeoCoord, GearSet, UseAutoPower, RaceDatabaseID, StartPosition, ";
                    selectSql += "TargetPosition, WithIPN, SoftwareVersion, UploadedToTalvaTix, DeviceKI, ";
                    selectSql += "DeviceCA, CreatedUTC, DeviceSN, DeviceVE, GUID, SyncVersion, Strokes, ";
                    selectSql += "FunctionalThresholdPower,FunctionalThresholdPowerTest,RLVSpeedFactor, ";
                    selectSql += "HeadwindDirection,HeadwindSpeed,RouteStartPointID,RouteEndPointID FROM Training WHERE PID = ?";

                    // orderBy is spliced into the SQL text because column names in ORDER BY cannot
                    // be bound as ? parameters. It is appended only when it is non-empty and every
                    // character is a letter, digit, underscore, comma or space. For example,
                    // "Created DESC, Name" is appended, while "Created;" or "Name-1" is ignored
                    // without notice and the list comes back unsorted.
                    if (orderBy != null && orderBy != "" && orderBy.All(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == ',' || ch == ' ')) {
                        selectSql = selectSql + " ORDER BY " + orderBy;
                    }

                    SQLPreparedCommand Command = ((SQLConnection)sqlCon).PrepareCommand(selectSql);

                    if (Command != null)
                    {
                        Command.Reset();

                        // The ORDER BY suffix adds no placeholders, so the single bind at index 0
                        // still fills PID.
                        Command.BindIntValue(0, userID);

                        SQLDataSet dataset = Command.ExecuteWR();

                        if (dataset != null)
                        {
                            while (!dataset.Eof())
                            {
                                Training data = new Training(this);

                                // loadTraining receives the dataset positioned on the current row
                                // and fills data through the reference. A false result drops the
                                // row, but NextRow below still advances the cursor.
                                if (loadTraining(ref data, dataset))
                                {
                                    result.Add(data);
                                }

                                dataset.NextRow(0);
                            }

                            dataset.Dispose();
                        }

                        Command.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the user's trainings whose SyncVersion is zero or negative, without sorting. It
        /// uses the same column list and loadTraining mapping as getUserTrainings.
        /// getChangedUserTrainingsCount counts rows under the same WHERE clause.
        /// </summary>
        public List<Training> getChangedUserTrainings(int userID)
        {
            List<Training> result = new List<Training>();

            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    string selectSql = "SELECT ID, Name, PID, Created, Distance, Duration, EnergyUse, ";
                    selectSql += "DeviceID, CourseID, CourseType, WithPWC, StepHeight, StepWidth, ";
                    selectSql += "TargetPulse, MaxPulse, ResultMode, PWCResult, UserWeight, UserAge, ";
                    selectSql += "RecoveryAvailable, RecoveryStartPulse, RecoveryEndPulse, ";
                    selectSql += "RecoveryDifference, RecoveryNote, realisticCalculation, PowerFactor, ";
                    selectSql += "UseGeoCoord, GearSet, UseAutoPower, RaceDatabaseID, StartPosition, ";
                    selectSql += "TargetPosition, WithIPN, SoftwareVersion, UploadedToTalvaTix, DeviceKI, ";
                    selectSql += "DeviceCA, CreatedUTC, DeviceSN, DeviceVE, GUID, SyncVersion, Strokes, ";
                    selectSql += "FunctionalThresholdPower,FunctionalThresholdPowerTest,RLVSpeedFactor, ";
                    // The added SyncVersion <= 0 condition is the only difference from the
                    // getUserTrainings query text.
                    selectSql += "HeadwindDirection,HeadwindSpeed,RouteStartPointID,RouteEndPointID FROM Training WHERE PID = ? AND SyncVersion <= 0";

                    SQLPreparedCommand Command = ((SQLConnection)sqlCon).PrepareCommand(selectSql);

                    if (Command != null)
                    {
                        Command.Reset();

                        Command.BindIntValue(0, userID);

                        SQLDataSet dataset = Command.ExecuteWR();

                        if (dataset != null)
                        {
                            while (!dataset.Eof())
                            {
                                Training data = new Training(this);

                                if (loadTraining(ref data, dataset))
                                {
                                    result.Add(data);
                                }

                                dataset.NextRow(0);
                            }

                            dataset.Dispose();
                        }

                        Command.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }

            return result;
        }

        /// <summary>
        /// Counts the rows that getChangedUserTrainings selects, without loading them. Returns 0
        /// when the database is not open, when PrepareCommand returns null or when the query yields
        /// no row.
        /// </summary>
        public int getChangedUserTrainingsCount(int userID)
        {
            int result = 0;

            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    string selectSql = "SELECT COUNT(*) FROM Training WHERE PID = ? AND SyncVersion <= 0";

                    SQLPreparedCommand Command = ((SQLConnection)sqlCon).PrepareCommand(selectSql);

                    if (Command != null)
                    {
                        Command.BindIntValue(0, userID);

                        SQLDataSet dataset = Command.ExecuteWR();

                        if (dataset != null)
                        {
                            // COUNT(*) always produces one row, so this check only guards the read
                            // of column 0 against an empty result.
                            if (!dataset.Eof())
                            {
                                result = dataset.GetIntField(0);
                            }

                            dataset.Dispose();
                        }

                        Command.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }

            return result;
        }

        public List<UserView> getUserView(int userID, ViewMode mode)
        {
            List<UserView> result = new List<UserView>();

            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    string selectSql = "SELECT ViewMode, ElementType, LineHeight, LineNum, ColNum, ColWidth, Visible, Opacity FROM UserView WHERE PID = ? AND ViewMode = ? ORDER BY LineNum, ColNum";

                    SQLPreparedCommand Command = ((SQLConnection)sqlCon).PrepareCommand(selectSql);

                    if (Command != null)
                    {
                        Command.BindIntValue(0, userID);
                        // The enum is bound as its integer value. Index 1 fills the second
                        // placeholder, ViewMode = ?.
                        Command.BindIntValue(1, (int)mode);

                        SQLDataSet dataset = Command.ExecuteWR();

                        if (dataset != null)
                        {
                            while (!dataset.Eof())
                            {
                                try
                                {
                                    UserView data = new UserView();

                                    if (!dataset.IsDBNull(0))
                                    {
                                        // Integer columns are cast directly to the enums. C# casts
                                        // do not check membership, so a stored number with no
                                        // matching member still yields an enum value instead of an
                                        // error.
                                        data.ViewMode = (ViewMode)dataset.GetIntField(0);
                                    }

                                    if (!dataset.IsDBNull(1))
                                    {
                                        data.ElementType = (ElementType)dataset.GetIntField(1);
                                    }

                                    if (!dataset.IsDBNull(2))
                                    {
                                        data.LineHeight = dataset.GetDoubleField(2);
                                    }

                                    if (!dataset.IsDBNull(3))
                                    {
                                        data.LineNum = dataset.GetIntField(3);
                                    }

                                    if (!dataset.IsDBNull(4))
                                    {
                                        data.ColNum = dataset.GetIntField(4);
                                    }

                                    if (!dataset.IsDBNull(5))
                                    {
                                        data.ColWidth = dataset.GetDoubleField(5);
                                    }

                                    if (!dataset.IsDBNull(6))
                                    {
                                        // Visible is true only for a stored 1. Any other integer
                                        // gives false.
                                        data.Visible = (dataset.GetIntField(6) == 1) ? true : false;
                                    }

                                    if (!dataset.IsDBNull(7))
                                    {
                                        data.Opacity = dataset.GetDoubleField(7);
                                    }

                                    result.Add(data);
                                }
                                catch (System.Exception)
                                {
                                }

                                dataset.NextRow(0);
                            }

                            dataset.Dispose();
                        }

                        Command.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the status view entries of one user sorted by Position. The three columns are
        /// read without NULL checks and passed to the UserStatusView constructor together, so if
        /// any read or the constructor throws, the whole row is skipped.
        /// </summary>
        public List<UserStatusView> getUserStatusView(int userID)
        {
            List<UserStatusView> result = new List<UserStatusView>();

            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    string selectSql = "SELECT Position, ElementType, Visible FROM UserStatusView WHERE PID = ? ORDER BY Position";

                    SQLPreparedCommand Command = ((SQLConnection)sqlCon).PrepareCommand(selectSql);

                    if (Command != null)
                    {
                        Command.BindIntValue(0, userID);

                        SQLDataSet dataset = Command.ExecuteWR();

                        if (dataset != null)
                        {
                            while (!dataset.Eof())
                            {
                                try
                                {
                                    // The constructor arguments follow the selected column order:
                                    // position, element key cast to ValueKey, then visibility,
                                    // which is true only for the value 1.
                                    UserStatusView data = new UserStatusView(dataset.GetIntField(0), (ValueKey)dataset.GetIntField(1), (dataset.GetIntField(2) == 1) ? true : false);

                                    result.Add(data);
                                }
                                catch (System.Exception)
                                {
                                }

                                dataset.NextRow(0);
                            }

                            dataset.Dispose();
                        }

                        Command.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns every row of the Tracks table sorted by CourseID, with no user filter. No value
        /// has to be bound, so the query runs through SelectQuery instead of a prepared command.
        /// loadTrack maps each row, and a row that throws is skipped.
        /// </summary>
        public List<Track> getTracks()
        {
            List<Track> result = new List<Track>();

            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    // The column order fixes the indexes that loadTrack reads from the dataset.
                    string selectSql = "SELECT TrackID, CourseID, UserID, Name, Type, Length, Comment1, Comment2, FilePath, StartX, StartY, Modified, OnlineCourse, VirtualDirectory, Customizable, HasRLV, Country, MinGrade, MaxGrade, HeightDiff, HeightUp, HeightDown, GUID, RLVVideoName FROM Tracks ORDER BY CourseID";

                    SQLDataSet dataset = ((SQLConnection)sqlCon).SelectQuery(selectSql);

                    if (dataset != null)
                    {
                        while (!dataset.Eof())
                        {
                            try
                            {
                                Track data = new Track(this);

                                // data is passed by reference together with the dataset positioned
                                // on the current row. Unlike loadTraining above, no result decides
                                // whether the row is kept.
                                loadTrack(ref data, dataset);

                                result.Add(data);
                            }
                            catch (System.Exception)
                            {
                            }

                            dataset.NextRow(0);
                        }

                        dataset.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the per-language texts of one track. The query has no ORDER BY, so this code
        /// sets no order for the entries. trackID is bound as a 64-bit value, the same width used
        /// when TrackID is read back.
        /// </summary>
        public List<TrackLangString> getTrackLangStrings(long trackID)
        {
            List<TrackLangString> result = new List<TrackLangString>();

            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    string selectSql = "SELECT ID, TrackID, LangID, Name, Comment1, Comment2, VirtualDirectory FROM TrackLangStrings WHERE TrackID = ?";

                    SQLPreparedCommand Command = ((SQLConnection)sqlCon).PrepareCommand(selectSql);

                    if (Command != null)
                    {
                        Command.BindInt64Value(0, trackID);

                        SQLDataSet dataset = Command.ExecuteWR();

                        if (dataset != null)
                        {
                            while (!dataset.Eof())
                            {
                                try
                                {
                                    TrackLangString data = new TrackLangString();

                                    if (!dataset.IsDBNull(0))
                                    {
                                        data.ID = dataset.GetInt64Field(0);
                                    }

                                    if (!dataset.IsDBNull(1))
                                    {
                                        data.TrackID = dataset.GetInt64Field(1);
                                    }

                                    if (!dataset.IsDBNull(2))
                                    {
                                        data.LangID = dataset.GetIntField(2);
                                    }

                                    if (!dataset.IsDBNull(3))
                                    {
                                        data.Name = dataset.GetTextField(3);
                                    }

                                    if (!dataset.IsDBNull(4))
                                    {
                                        data.Comment1 = dataset.GetTextField(4);
                                    }

                                    if (!dataset.IsDBNull(5))
                                    {
                                        data.Comment2 = dataset.GetTextField(5);
                                    }

                                    if (!dataset.IsDBNull(6))
                                    {
                                        data.VirtualDirectory = dataset.GetTextField(6);
                                    }

                                    result.Add(data);
                                }
                                catch (System.Exception)
                                {
                                }

                                dataset.NextRow(0);
                            }

                            dataset.Dispose();
                        }

                        Command.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the weight entries of one user sorted by ID, and getLastWeight takes the last
        /// element of this order. ID, PID, Time and Weight are read without NULL checks, so a row
        /// where one of them fails to read or parse is skipped by the catch.
        /// </summary>
        public List<UserWeight> getUserWeights(int userID)
        {
            List<UserWeight> result = new List<UserWeight>();

            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    string selectSql = "SELECT ID,PID,Time,Weight,TimeUTC FROM UserWeight WHERE PID = ? ORDER BY ID";

                    SQLPreparedCommand Command = ((SQLConnection)sqlCon).PrepareCommand(selectSql);

                    if (Command != null)
                    {
                        Command.BindIntValue(0, userID);

                        SQLDataSet dataset = Command.ExecuteWR();

                        if (dataset != null)
                        {
                            while (!dataset.Eof())
                            {
                                try
                                {
                                    UserWeight data = new UserWeight();

                                    data.ID = dataset.GetIntField(0);
                                    data.UserID = dataset.GetIntField(1);
                                    // Time is stored as local-time text and parsed back through
                                    // Convert.ToDateTime with the current culture.
                                    data.setTimeRaw(Convert.ToDateTime(dataset.GetTextField(2)));
                                    data.Weight = dataset.GetDoubleField(3);
                                    // When TimeUTC is NULL, it is derived from Time with
                                    // ToUniversalTime, which treats a parsed, zone-less value as
                                    // local. If Time returns the parsed value, 08:30 at UTC+1
                                    // yields 07:30.
                                    if (!dataset.IsDBNull(4))
                                    {
                                        data.setTimeUTCRaw(Convert.ToDateTime(dataset.GetTextField(4)));
                                    }
                                    else
                                    {
                                        data.setTimeUTCRaw(data.Time.ToUniversalTime());
                                    }
                                    
                                    result.Add(data);
                                }
                                catch (System.Exception)
                                {
                                }

                                dataset.NextRow(0);
                            }

                            dataset.Dispose();
                        }

                        Command.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }

            return result;
        }

        /// <summary>
        /// Stores a weight stamped with the current moment. The local time goes into Time and the
        /// UTC equivalent into TimeUTC, both as text. Any exception is caught and the method
        /// returns normally, and the mutex is still released in finally.
        /// </summary>
        public void addUserWeight(int userID, double weight)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    string insertSql = "INSERT INTO UserWeight (PID,Time,Weight,TimeUTC) VALUES (?,?,?,?)";

                    SQLPreparedCommand Command = ((SQLConnection)sqlCon).PrepareCommand(insertSql);

                    if (Command != null)
                    {
                        Command.BindIntValue(0, userID);
                        // The pattern keeps whole seconds only, so a moment at 13:05:07.900 is
                        // stored as 13:05:07. getUserWeights reads this text back through
                        // Convert.ToDateTime.
                        Command.BindTextValue(1, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        Command.BindDoubleValue(2, weight);
                        Command.BindTextValue(3, DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"));

                        Command.Execute();

                        Command.Dispose();
                    }
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Stores a weight for a given moment that is taken as UTC. TimeUTC gets dtutc as
        /// formatted, and Time gets its local equivalent. At UTC+2, dtutc 06:00 gives Time 08:00
        /// and TimeUTC 06:00. If dtutc already has Kind Local, ToLocalTime leaves it unchanged and
        /// both columns get the same text.
        /// </summary>
        public void addUserWeight(int userID, DateTime dtutc, double weight)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    string insertSql = "INSERT INTO UserWeight (PID,Time,Weight,TimeUTC) VALUES (?,?,?,?)";

                    SQLPreparedCommand Command = ((SQLConnection)sqlCon).PrepareCommand(insertSql);

                    if (Command != null)
                    {
                        Command.BindIntValue(0, userID);
                        Command.BindTextValue(1, dtutc.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"));
                        Command.BindDoubleValue(2, weight);
                        Command.BindTextValue(3, dtutc.ToString("yyyy-MM-dd HH:mm:ss"));

                        Command.Execute();

                        Command.Dispose();
                    }
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Returns the Time of the entry with the highest ID, because getUserWeights sorts by ID.
        /// No Time values are compared, so the result is the last-inserted entry's time, not
        /// necessarily the largest one.
        /// </summary>
        public DateTime getLastWeight(int userID)
        {
            List<UserWeight> data = getUserWeights(userID);
            if (data.Count > 0)
            {
                return data[data.Count - 1].Time;
            }
            else
            {
                // With no entries, which includes the case where the database is not open and the
                // list is empty, the result is 30 days before the current local time.
                return DateTime.Now - TimeSpan.FromDays(30);
            }
        }

        /// <summary>
        /// Deletes one weight entry by its ID. An ID with no matching row deletes nothing.
        /// Exceptions are caught, and the mutex is released in finally.
        /// </summary>
        public void deleteUserWeight(int weightID)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    string deleteSql = "DELETE FROM UserWeight WHERE ID = ?";

                    SQLPreparedCommand Command = ((SQLConnection)sqlCon).PrepareCommand(deleteSql);

                    if (Command != null)
                    {
                        Command.BindIntValue(0, weightID);

                        Command.Execute();

                        Command.Dispose();
                    }
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Fills the passed user from the row whose ID equals id. user.ID is set to -1 first, so -1
        /// remains when no row matches, when PrepareCommand returns null or when the dataset is
        /// null. If the database is not open, user is left exactly as passed in, including its
        /// previous ID.
        /// </summary>
        public void getUser(int id, ref User user)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    user.ID = -1;

                    // This column list is repeated in the GUID overload below and must keep the
                    // index order that loadUser reads. The two lists differ only in spacing and in
                    // their WHERE clause.
                    string selectSql = "SELECT ID, Name, PID, Birthday, City, EnergyUnit,ExportDir,Firstname,";
                    selectSql += "Gender,Height,MemorySlot,Password,RouteUnit,Street,Weight,";
                    selectSql += "LimitPower, LimitPulse, realisticCalculation, PowerFactor, LimitSpeed, FolderName, ";
                    selectSql += "MinLimitPower, EnableGradeFromPitchCross, PortalUsername, PortalPassword, ";
                    selectSql += "GearSet, UseAutoGear, MaxAutoGearPower, LimitPowerCross, ";
                    selectSql += "realisticCalculationCross, PowerFactorCross, MinLimitPowerCross, UseAutoGearCross, ";
                    selectSql += "MaxAutoGearPowerCross, MaxPulse, SpeedUnit, WeightInputReminder, SportType, IdlePulse, ";
                    selectSql += "ExternalKey, AliasName, GUID, SyncVersion, LastSyncVersion, SyncUser,HeartRateDevice, IsImportedUser, ";
                    selectSql += "FunctionalThresholdPowerErgo,FunctionalThresholdPowerCross,FunctionalThresholdPowerRower, PortalPassword2, ";
                    selectSql += "SpeedUnitCross, SpeedUnitTreadmill, SpeedUnitRower, ImageData, IncErgoPower, IncCrossPower, IncSpeed, HeartRateDeviceAsSingleSource, ThemeID FROM User WHERE ID = ?";

                    SQLPreparedCommand Command = ((SQLConnection)sqlCon).PrepareCommand(selectSql);

                    if (Command != null)
                    {
                        Command.BindIntValue(0, id);

                        SQLDataSet dataset = Command.ExecuteWR();

                        if (dataset != null)
                        {
                            // Only the first matching row is passed to loadUser. Any further rows
                            // are not read.
                            if (!dataset.Eof())
                            {
                                loadUser(ref user, dataset);
                            }

                            dataset.Dispose();
                        }

                        Command.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Same lookup as the ID overload, but matches the GUID column against text bound at index
        /// 0. The -1 preset and the first-row-only rule work the same way.
        /// </summary>
        public void getUser(string guid, ref User user)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    user.ID = -1;

                    string selectSql = "SELECT ID, Name, PID, Birthday, City, EnergyUnit,ExportDir,Firstname,";
                    selectSql += "Gender,Height,MemorySlot,Password,RouteUnit,Street,Weight,";
                    selectSql += "LimitPower, LimitPulse, realisticCalculation, PowerFactor, LimitSpeed, FolderName, ";
                    selectSql += "MinLimitPower, EnableGradeFromPitchCross, PortalUsername, PortalPassword, ";
                    selectSql += "GearSet, UseAutoGear, MaxAutoGearPower, LimitPowerCross, ";
                    selectSql += "realisticCalculationCross, PowerFactorCross, MinLimitPowerCross, UseAutoGearCross, ";
                    selectSql += "MaxAutoGearPowerCross, MaxPulse, SpeedUnit, WeightInputReminder, SportType, IdlePulse, ";
                    selectSql += "ExternalKey, AliasName, GUID, SyncVersion, LastSyncVersion, SyncUser, HeartRateDevice, IsImportedUser,";
                    selectSql += "FunctionalThresholdPowerErgo,FunctionalThresholdPowerCross,FunctionalThresholdPowerRower,PortalPassword2, ";
                    selectSql += "SpeedUnitCross, SpeedUnitTreadmill, SpeedUnitRower, ImageData, IncErgoPower, IncCrossPower, IncSpeed,HeartRateDeviceAsSingleSource,ThemeID FROM User WHERE GUID = ?";

                    SQLPreparedCommand Command = ((SQLConnection)sqlCon).PrepareCommand(selectSql);

                    if (Command != null)
                    {
                        Command.BindTextValue(0, guid);

                        SQLDataSet dataset = Command.ExecuteWR();

                        if (dataset != null)
                        {
                            if (!dataset.Eof())
                            {
                                loadUser(ref user, dataset);
                            }

                            dataset.Dispose();
                        }

                        Command.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Fills group from the UserGroup row with the given ID. group.ID starts at -1 and stays
        /// there when no row matches. Fields whose column is NULL keep their previous values, so a
        /// group object reused across calls can still hold a Name or ParentID from an earlier
        /// lookup.
        /// </summary>
        public void getUserGroup(int id, ref UserGroup group)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    group.ID = -1;

                    string selectSql = "SELECT ID, Name, PID FROM UserGroup WHERE ID = ?";

                    SQLPreparedCommand Command = ((SQLConnection)sqlCon).PrepareCommand(selectSql);

                    if (Command != null)
                    {
                        Command.BindIntValue(0, id);

                        SQLDataSet dataset = Command.ExecuteWR();

                        if (dataset != null)
                        {
                            if (!dataset.Eof())
                            {
                                if (!dataset.IsDBNull(0))
                                {
                                    group.ID = dataset.GetIntField(0);
                                }

                                if (!dataset.IsDBNull(1))
                                {
                                    group.Name = dataset.GetTextField(1);
                                }

                                if (!dataset.IsDBNull(2))
                                {
                                    // The PID column is stored into ParentID.
                                    group.ParentID = dataset.GetIntField(2);
                                }
                            }

                            dataset.Dispose();
                        }

                        Command.Dispose();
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
