using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using PELLERIX.CommonPCL;

#if NOPLATFORM
#else
using PELLERIX.Platform;
#endif


namespace GARVATRO.Database
{
    public partial class DB : IDisposable
    {
        private bool updating;
        private PELLERIX.DAL.SQLiteConnection sqlCon;
        private Mutex sqlConMutex;
        /// <summary>
        /// Holds the path where the SQLite database is
        /// </summary>
        private string dbFilename;


        private List<ConfigValue> DatabaseConfig;

        /// <summary>
        /// if canWork == false the background worker gets the exit message
        /// </summary>
        bool canWork = false;
        bool workerEnded = false;
        ConcurrentQueue<QueueObject> queue;
        Task backgroundWorker;

        private static IPlatform _platform;

        public static IPlatform Platform
        {
            get
            {
                if (_platform == null)
                {
#if NOPLATFORM
                    // we simulate the PELLERIX.Platform functions diretly in C#
#else
					_platform = new PELLERIX.Platform.Platform();
#endif
                }
                return _platform;
            }

            set
            {
                _platform = value;
            }
        }

        /// <summary>
        /// returns true if the database was just created
        /// </summary>
        bool createdNew;
        /// <summary>
        /// creates a new objec of the database class
        /// </summary>
        public DB()
        {
            createdNew = false;
            sqlCon = null;
            updating = false;

            DatabaseConfig = new List<ConfigValue>();
            queue = new ConcurrentQueue<QueueObject>();

            sqlConMutex = new Mutex();

            backgroundWorker = Task.Factory.StartNew(this.executeBackgroundWorker, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// destructur: closes the worker thread
        /// </summary>
        public void Dispose()
        {
            canWork = false;

            while (!workerEnded)
            {
                _platform.Sleep(10);
            }
            closeDB();
        }

        static private bool killed = false;
        static public void killInstance()
        {
            killed = true;
            if (instance != null)
            {
                instance.canWork = false;

                while (!instance.workerEnded)
                {
                    _platform.Sleep(10);
                }

                if (instance.isOpen())
                {
                    instance.sqlCon.Disconnect();
                    instance.sqlCon = null;
                }
            }
        }

        /// <summary>
        /// because of the singleton pattern, we must have a single static private instance of
        /// this class. Only in this specific case we can maintain a static variable but as it
        /// is a singleton, this is clean.
        /// </summary>
        static private DB instance = null;

        /// <summary>
        /// lazy load mechanisn for the singleton instance of this database-class.
        /// if the class doesn't exist easily create it to make sure the background worker starts
        /// and the database is ready.
        /// </summary>
        static public DB Instance
        {
            get
            {
                if ((instance == null) && (!killed))
                {
                    instance = new DB();
                }
                return instance;
            }
        }

        /// <summary>
        /// returns or sets the filename of the database
        /// </summary>
        public string DatabaseFilename
        {
            get
            {
                return this.dbFilename;
            }

            set
            {
                dbFilename = value;
            }
        }


        public PELLERIX.DAL.SQLConnection Connection
        {
            get
            {
                return this.sqlCon;
            }
        }

        /// <summary>
        /// returns the SQLiteConnections mutex so that other places within the need
        /// to have temporary exclusive access to the database
        /// </summary>
        public Mutex ConnectionMutex
        {
            get
            {
                return this.sqlConMutex;
            }
        }



        /// <summary>
        /// returns true if the database is already open
        /// </summary>
        /// <returns>true: database is open, false: database is closed and may not be used</returns>
        public bool isOpen()
        {
            if (sqlCon != null)
                return (true);
            return (false);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        /// <summary>
        /// opens the database and checks and prepares the SQL schema
        /// </summary>
        public void openDB()
        {
            if (!isOpen())
            {
                sqlCon = new PELLERIX.DAL.SQLiteConnection();

                // at first we have to tell the sqLite, which database file we want to use
                sqlCon.SetDatabaseFileName(dbFilename);
                // now try to connect to our database and if successful go further
                if (sqlCon.Connect())
                {
                    updating = true;
                    // database file is open. Let's find out, wether to create a new one or to
                    // check, wether is is the proper version ...
                    createSchemaIfEmpty();
                    updateDatabase();
                    CompareSchema();
                    updateUserGUID();
                    updateTrainingGUID();
                    updating = false;
                }
                else
                {
                    sqlCon.Dispose();
                    sqlCon = null;
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void closeDB()
        {
            if (sqlCon != null)
            {
                sqlCon.Disconnect();
                sqlCon.Dispose();
                sqlCon = null;
            }
        }


        public double version()
        {
            ConfigValue v;
            for (int i = 0; i < DatabaseConfig.Count; i++)
            {
                v = DatabaseConfig[i];
                if (v.Name == "VERSION")
                    return (v.FloatVal);
            }

            return (0);
        }


        /// <summary>
        /// retruns true if this is a new database
        /// called after the constructur to decide, we want to import an existing one
        /// copy from the factory default or proceed as usual
        /// </summary>
        public bool isDBNew()
        {
            return createdNew;
        }

        public bool repairDatabase()
        {
            closeDB();
            Platform.Sleep(100);
            Platform.GetFileInfo(this.dbFilename);


            return false;
        }

        public void calculateStatistics(bool workNow = false)
        {
            if (!isOpen())
                return;
            // delete all that would otherwise block us
            string sql = "DELETE FROM TrainingStats WHERE PID NOT IN (SELECT ID FROM Training);";
            execQuery(sql);

            try
            {
                sqlConMutex.WaitOne();
                sql = "SELECT t.ID FROM Training t OUTER " +
                        " LEFT JOIN TrainingStats ts ON ts.PID = t.ID " +
                        " WHERE ts.Duration IS NULL OR " +
                        " t.Duration <> ts.Duration";
                PELLERIX.DAL.SQLDataSet ds = sqlCon.SelectQuery(sql);
                if (ds != null)
                {
                    while (!ds.Eof())
                    {
                        IndexerObject io = new IndexerObject(ds.GetIntField(0));
                        io.WantTX = false;
                        enqueue(io);

                        ds.NextRow();
                    }
                    ds.Dispose();
                }
            }
            finally
            {
                sqlConMutex.ReleaseMutex();
            }
            if (workNow)
            {
                while (hasWork())
                {
                    DB.Platform.Sleep(10);
                }
            }
        }

        public void deleteGroup(int groupID)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    // UPDATE User SET PID = -1 WHERE PID = ?
                    PELLERIX.DAL.SQLPreparedCommand cmd = sqlCon.PrepareCommand("UPDATE User SET PID = -1 WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, groupID);
                        cmd.Execute();
                        cmd.Dispose();
                    }

                    // UPDATE UserGroup SET PID = -1 WHERE PID = ?
                    cmd = sqlCon.PrepareCommand("UPDATE UserGroup SET PID = -1 WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, groupID);
                        cmd.Execute();
                        cmd.Dispose();
                    }

                    // DELETE FROM UserGroup WHERE ID = ?
                    cmd = sqlCon.PrepareCommand("DELETE FROM UserGroup WHERE ID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, groupID);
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

        public void deleteTraining(Training training)
        {
            if (isOpen())
            {
                try
                {
                    int trainingID = training.ID;

                    sqlConMutex.WaitOne();

                    // push it to the delete-training queue
                    PELLERIX.DAL.SQLPreparedCommand cmd = null;
                    if (training.SyncVersion > 0)
                    {
                        cmd = sqlCon.PrepareCommand("INSERT INTO DeleteTrainingQueue(PID, GUID) VALUES (?, ?)");
                        if (cmd != null)
                        {
                            cmd.Reset();
                            cmd.BindIntValue(0, training.ParentID);
                            cmd.BindTextValue(1, training.GUID);
                            cmd.Execute();
                            cmd.Dispose();
                        }
                    }

                    // DELETE FROM TrainingData WHERE PID = ?
                    cmd = sqlCon.PrepareCommand("DELETE FROM TrainingData WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, trainingID);
                        cmd.Execute();
                        cmd.Dispose();
                    }

                    // DELETE FROM TrainingNotice WHERE PID = ?
                    cmd = sqlCon.PrepareCommand("DELETE FROM TrainingNotice WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, trainingID);
                        cmd.Execute();
                        cmd.Dispose();
                    }

                    // DELETE FROM TrainingCoolDown WHERE PID = ?
                    cmd = sqlCon.PrepareCommand("DELETE FROM TrainingCoolDown WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, trainingID);
                        cmd.Execute();
                        cmd.Dispose();
                    }

                    // DELETE FROM ContinuedTraining WHERE PID = ? 
                    cmd = sqlCon.PrepareCommand("DELETE FROM ContinuedTraining WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, trainingID);
                        cmd.Execute();
                        cmd.Dispose();
                    }

                    // DELETE FROM CourseInfo WHERE LastTraining = ?
                    cmd = sqlCon.PrepareCommand("DELETE FROM CourseInfo WHERE LastTraining = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, trainingID);
                        cmd.Execute();
                        cmd.Dispose();
                    }

                    // DELETE FROM TrainingStats WHERE PID = ?
                    cmd = sqlCon.PrepareCommand("DELETE FROM TrainingStats WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, trainingID);
                        cmd.Execute();
                        cmd.Dispose();
                    }

                    // DELETE FROM IPNTestResult WHERE PID = ?
                    cmd = sqlCon.PrepareCommand("DELETE FROM IPNTestResult WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, trainingID);
                        cmd.Execute();
                        cmd.Dispose();
                    }

                    // at last we delete the training ...
                    // DELETE FROM Training WHERE ID = ?
                    cmd = sqlCon.PrepareCommand("DELETE FROM Training WHERE ID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, trainingID);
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

        public void deleteUser(int userID)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    // SELECT ID FROM Training WHERE PID = ?
                    PELLERIX.DAL.SQLPreparedCommand cmd = sqlCon.PrepareCommand("SELECT ID FROM Training WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, userID);
                        PELLERIX.DAL.SQLDataSet ds = cmd.ExecuteWR();
                        if (ds != null)
                        {
                            while (!ds.Eof())
                            {
                                int trainingID = ds.GetIntField(0);
                                PELLERIX.DAL.SQLPreparedCommand cmd_i = null;

                                // DELETE FROM TrainingData WHERE PID = ?
                                cmd_i = sqlCon.PrepareCommand("DELETE FROM TrainingData WHERE PID = ?");
                                if (cmd_i != null)
                                {
                                    cmd_i.Reset();
                                    cmd_i.BindIntValue(0, trainingID);
                                    cmd_i.Execute();
                                    cmd_i.Dispose();
                                }

                                // DELETE FROM TrainingNotice WHERE PID = ?
                                cmd_i = sqlCon.PrepareCommand("DELETE FROM TrainingNotice WHERE PID = ?");
                                if (cmd_i != null)
                                {
                                    cmd_i.Reset();
                                    cmd_i.BindIntValue(0, trainingID);
                                    cmd_i.Execute();
                                    cmd_i.Dispose();
                                }

                                // DELETE FROM TrainingCoolDown WHERE PID = ?
                                cmd_i = sqlCon.PrepareCommand("DELETE FROM TrainingCoolDown WHERE PID = ?");
                                if (cmd_i != null)
                                {
                                    cmd_i.Reset();
                                    cmd_i.BindIntValue(0, trainingID);
                                    cmd_i.Execute();
                                    cmd_i.Dispose();
                                }

                                // DELETE FROM ContinuedTraining WHERE PID = ? 
                                cmd_i = sqlCon.PrepareCommand("DELETE FROM ContinuedTraining WHERE PID = ?");
                                if (cmd_i != null)
                                {
                                    cmd_i.Reset();
                                    cmd_i.BindIntValue(0, trainingID);
                                    cmd_i.Execute();
                                    cmd_i.Dispose();
                                }

                                // DELETE FROM CourseInfo WHERE LastTraining = ?
                                cmd_i = sqlCon.PrepareCommand("DELETE FROM CourseInfo WHERE LastTraining = ?");
                                if (cmd_i != null)
                                {
                                    cmd_i.Reset();
                                    cmd_i.BindIntValue(0, trainingID);
                                    cmd_i.Execute();
                                    cmd_i.Dispose();
                                }

                                // DELETE FROM TrainingStats WHERE PID = ?
                                cmd_i = sqlCon.PrepareCommand("DELETE FROM TrainingStats WHERE PID = ?");
                                if (cmd_i != null)
                                {
                                    cmd_i.Reset();
                                    cmd_i.BindIntValue(0, trainingID);
                                    cmd_i.Execute();
                                    cmd_i.Dispose();
                                }

                                // DELETE FROM IPNTestResult WHERE PID = ?
                                cmd_i = sqlCon.PrepareCommand("DELETE FROM IPNTestResult WHERE PID = ?");
                                if (cmd_i != null)
                                {
                                    cmd_i.Reset();
                                    cmd_i.BindIntValue(0, trainingID);
                                    cmd_i.Execute();
                                    cmd_i.Dispose();
                                }

                                ds.NextRow();
                            }
                            ds.Dispose();
                        }
                        cmd.Dispose();
                    }

                    // at last we delete the trainings ...
                    // DELETE FROM Training WHERE PID = ?
                    cmd = sqlCon.PrepareCommand("DELETE FROM Training WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, userID);
                        cmd.Execute();
                        cmd.Dispose();
                    }

                    // DELETE FROM UserStatusView WHERE PID = ?
                    cmd = sqlCon.PrepareCommand("DELETE FROM UserStatusView WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, userID);
                        cmd.Execute();
                        cmd.Dispose();
                    }

                    // DELETE FROM UserView WHERE PID = ?
                    cmd = sqlCon.PrepareCommand("DELETE FROM UserView WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, userID);
                        cmd.Execute();
                        cmd.Dispose();
                    }

                    // DELETE FROM UserTrainingSettings WHERE PID = ?
                    cmd = sqlCon.PrepareCommand("DELETE FROM UserTrainingSettings WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, userID);
                        cmd.Execute();
                        cmd.Dispose();
                    }

                    // DELETE FROM UserZones WHERE PID = ?
                    cmd = sqlCon.PrepareCommand("DELETE FROM UserZones WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, userID);
                        cmd.Execute();
                        cmd.Dispose();
                    }

                    // DELETE FROM UserWeight WHERE PID = ?
                    cmd = sqlCon.PrepareCommand("DELETE FROM UserWeight WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, userID);
                        cmd.Execute();
                        cmd.Dispose();
                    }

                    // at last we delete the user from the database
                    // DELETE FROM User WHERE ID = ?
                    cmd = sqlCon.PrepareCommand("DELETE FROM User WHERE ID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, userID);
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

        public void deleteInfo(int infoID)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    // DELETE FROM CourseInfo WHERE ID = ?
                    PELLERIX.DAL.SQLPreparedCommand cmd = sqlCon.PrepareCommand("DELETE FROM CourseInfo WHERE ID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, infoID);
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

        public void deleteTrack(long trackID)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    // DELETE FROM TrackLangStrings WHERE TrackID = ?
                    PELLERIX.DAL.SQLPreparedCommand cmd = sqlCon.PrepareCommand("DELETE FROM TrackLangStrings WHERE TrackID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindInt64Value(0, trackID);
                        cmd.Execute();
                        cmd.Dispose();
                    }

                    // DELETE FROM Tracks WHERE TrackID = ?
                    cmd = sqlCon.PrepareCommand("DELETE FROM Tracks WHERE TrackID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindInt64Value(0, trackID);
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

        public void deleteTracks(List<long> trackIDs)
        {
            if (isOpen())
            {
                try
                {
                    // make the list
                    string trList = "";
                    foreach (long trackID in trackIDs)
                    {
                        trList += (((trList != "") ? "," : "") + trackID.ToString());
                    }

                    sqlConMutex.WaitOne();

                    // DELETE FROM TrackLangStrings WHERE TrackID IN (...)
                    sqlCon.ExecCommand ("DELETE FROM TrackLangStrings WHERE TrackID IN (" + trList + ")");

                    // DELETE FROM Tracks WHERE TrackID IN (...)
                    sqlCon.ExecCommand ("DELETE FROM Tracks WHERE TrackID IN (" + trList + ")");
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// returns the subgroups of the given group
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public List<UserGroup> getSubGroups(int groupID)
        {
            List<UserGroup> ret = new List<UserGroup>();

            if (isOpen())
            {
                if (groupID == -1)
                {
                    ret.Add(getImportRoot());
                }

                try
                {
                    sqlConMutex.WaitOne();

                    PELLERIX.DAL.SQLPreparedCommand cmd = sqlCon.PrepareCommand("SELECT ID,Name,PID FROM UserGroup WHERE PID = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, groupID);
                        PELLERIX.DAL.SQLDataSet ds = cmd.ExecuteWR();
                        if (ds != null)
                        {
                            // if we got a dataset (even if it should be emtpy) we want to
                            // read and return it to the client
                            while (!ds.Eof())
                            {
                                // Try-Catch bc of a weird bug in SQLDataset
                                try
                                {
                                    UserGroup g = new UserGroup(ds.GetIntField(0), ds.GetTextField(1), ds.GetIntField(2), this);
                                    ret.Add(g);
                                }
                                catch (Exception)
                                {
                                }
                                ds.NextRow();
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
            return (ret);
        }

        public void getTraining(int trainingID, ref Training training)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();
                    string sql = "SELECT ID, Name, PID, Created, Distance, Duration, EnergyUse, ";
                    sql += "DeviceID, CourseID, CourseType, WithPWC, StepHeight, StepWidth, ";
                    sql += "TargetPulse, MaxPulse, ResultMode, PWCResult, UserWeight, UserAge, ";
                    sql += "RecoveryAvailable, RecoveryStartPulse, RecoveryEndPulse, ";
                    sql += "RecoveryDifference, RecoveryNote, realisticCalculation, PowerFactor, ";
                    sql += "UseGeoCoord, GearSet, UseAutoPower, RaceDatabaseID, StartPosition, ";
                    sql += "TargetPosition, WithIPN, SoftwareVersion, UploadedToTalvaTix, DeviceKI, ";
                    sql += "DeviceCA, CreatedUTC, DeviceSN, DeviceVE, GUID, SyncVersion, Strokes, ";
                    sql += "FunctionalThresholdPower,FunctionalThresholdPowerTest,RLVSpeedFactor, ";
                    sql += "HeadwindDirection,HeadwindSpeed,RouteStartPointID,RouteEndPointID FROM Training WHERE ID = ?";

                    PELLERIX.DAL.SQLPreparedCommand cmd = sqlCon.PrepareCommand(sql);
                    if (cmd != null)
                    {
                        cmd.BindIntValue(0, trainingID);
                        PELLERIX.DAL.SQLDataSet ds = cmd.ExecuteWR();
                        if (ds != null)
                        {
                            // if we got a dataset (even if it should be emtpy) we want to
                            // read and return it to the client
                            if (!ds.Eof())
                            {
                                loadTraining(ref training, ds);
                                ds.Dispose();
                                cmd.Dispose();
                                return;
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

        public Training getTrainingByGUID(string guid)
        {
            Training ret = null;

            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();
                    string sql = "SELECT ID, Name, PID, Created, Distance, Duration, EnergyUse, ";
                    sql += "DeviceID, CourseID, CourseType, WithPWC, StepHeight, StepWidth, ";
                    sql += "TargetPulse, MaxPulse, ResultMode, PWCResult, UserWeight, UserAge, ";
                    sql += "RecoveryAvailable, RecoveryStartPulse, RecoveryEndPulse, ";
                    sql += "RecoveryDifference, RecoveryNote, realisticCalculation, PowerFactor, ";
                    sql += "UseGeoCoord, GearSet, UseAutoPower, RaceDatabaseID, StartPosition, ";
                    sql += "TargetPosition, WithIPN, SoftwareVersion, UploadedToTalvaTix, DeviceKI, ";
                    sql += "DeviceCA, CreatedUTC, DeviceSN, DeviceVE, GUID, SyncVersion, Strokes, ";
                    sql += "FunctionalThresholdPower,FunctionalThresholdPowerTest,RLVSpeedFactor, ";
                    sql += "HeadwindDirection,HeadwindSpeed,RouteStartPointID,RouteEndPointID FROM Training WHERE GUID = ?";

                    PELLERIX.DAL.SQLPreparedCommand cmd = sqlCon.PrepareCommand(sql);
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindTextValue(0, guid);
                        PELLERIX.DAL.SQLDataSet ds = cmd.ExecuteWR();
                        if (ds != null)
                        {
                            // if we got a dataset (even if it should be emtpy) we want to
                            // read and return it to the client
                            if (!ds.Eof())
                            {
                                ret = new Training();
                                loadTraining(ref ret, ds);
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
            return (ret);
        }

        public List<string> getDeletedTrainings(int userID)
        {
            List<string> ret = new List<string>();
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();
                    string sqlQuery = "SELECT GUID FROM DeleteTrainingQueue WHERE PID = ?";
                    PELLERIX.DAL.SQLPreparedCommand cmd = sqlCon.PrepareCommand(sqlQuery);
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, userID);
                        PELLERIX.DAL.SQLDataSet ds = cmd.ExecuteWR();
                        if (ds != null)
                        {
                            // if we got a dataset (even if it should be emtpy) we want to
                            // read and return it to the client
                            while (!ds.Eof())
                            {
                                ret.Add(ds.GetTextField(0));
                                ds.NextRow();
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
            return (ret);
        }

        public int getDeletedTrainingsCount(int userID)
        {
            int iRet = 0;
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();
                    string sqlQuery = "SELECT COUNT(*) FROM DeleteTrainingQueue WHERE PID = ?";
                    PELLERIX.DAL.SQLPreparedCommand cmd = sqlCon.PrepareCommand(sqlQuery);
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, userID);
                        PELLERIX.DAL.SQLDataSet ds = cmd.ExecuteWR();
                        if (ds != null)
                        {
                            // if we got a dataset (even if it should be emtpy) we want to
                            // read and return it to the client
                            if (!ds.Eof())
                            {
                                iRet = ds.GetIntField(0);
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
            return (iRet);
        }

        public void removeDeletedTraining(string guid)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();
                    string sqlQuery = "DELETE FROM DeleteTrainingQueue WHERE GUID = ?";
                    PELLERIX.DAL.SQLPreparedCommand cmd = sqlCon.PrepareCommand(sqlQuery);
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindTextValue(0, guid);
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

        public List<TrackSync> getTrackSync(int userID)
        {
            List<TrackSync> ret = new List<TrackSync>();
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    string sqlQuery = "SELECT ID, PID, CourseID, GUID, Version, Modified, Deleted FROM TrackSync WHERE PID = ?";
                    PELLERIX.DAL.SQLPreparedCommand cmd = sqlCon.PrepareCommand(sqlQuery);
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, userID);
                        PELLERIX.DAL.SQLDataSet ds = cmd.ExecuteWR();
                        if (ds != null)
                        {
                            // if we got a dataset (even if it should be emtpy) we want to
                            // read and return it to the client
                            while (!ds.Eof())
                            {
                                TrackSync ts = new TrackSync();
                                ts.ID = ds.GetInt64Field(0);
                                ts.PID = ds.GetIntField(1);
                                ts.CourseID = (ulong)ds.GetInt64Field(2);
                                ts.GUID = ds.GetTextField(3);
                                ts.Version = ds.GetInt64Field(4);
                                ts.Modified = Convert.ToDateTime(ds.GetTextField(5));
                                ts.Deleted = (ds.GetIntField(6) == 1);

                                ret.Add(ts);

                                ds.NextRow();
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
            return (ret);
        }

        public void addTrackSync(TrackSync ts)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    string sql = "INSERT INTO TrackSync (PID, CourseID, GUID, Version, Modified, Deleted) VALUES (?, ?, ?, ?, ?, ?)";
                    PELLERIX.DAL.SQLPreparedCommand cmd = sqlCon.PrepareCommand(sql);
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, ts.PID);
                        cmd.BindInt64Value(1, (long)ts.CourseID);
                        cmd.BindTextValue(2, ts.GUID);
                        cmd.BindInt64Value(3, ts.Version);
                        cmd.BindTextValue(4, ts.Modified.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.BindIntValue(5, (ts.Deleted ? 1 : 0));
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

        public void updateTrackSync(TrackSync ts)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    string sql = "UPDATE TrackSync SET Version = ?, Modified = ?, Deleted = ? WHERE ID = ?";
                    PELLERIX.DAL.SQLPreparedCommand cmd = sqlCon.PrepareCommand(sql);
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindInt64Value(0, ts.Version);
                        cmd.BindTextValue(1, ts.Modified.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.BindIntValue(2, (ts.Deleted ? 1 : 0));
                        cmd.BindInt64Value(3, ts.ID);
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

        public void deleteTrackSync(TrackSync ts)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    string sql = "DELETE FROM TrackSync WHERE ID = ?";
                    PELLERIX.DAL.SQLPreparedCommand cmd = sqlCon.PrepareCommand(sql);
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindInt64Value(0, ts.ID);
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

        public void markTrackSyncDeleted(int userID, string guid)
        {
            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    string sql = "UPDATE TrackSync SET Deleted = 1 WHERE PID = ? AND GUID = ?";
                    PELLERIX.DAL.SQLPreparedCommand cmd = sqlCon.PrepareCommand(sql);
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, userID);
                        cmd.BindTextValue(1, guid);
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


        public List<PortalTrack> getPortalTracks()
        {
            List<PortalTrack> ret = new List<PortalTrack>();

            if (isOpen())
            {
                try
                {
                    sqlConMutex.WaitOne();

                    string sqlQuery = "SELECT CourseID, AuthorID, AuthorUsername, AuthorTeamID, AuthorTeamShortName, Title, Type, Length, ";
                    sqlQuery += "Description, DownloadURL, StartX, StartY, TitleEN, DescriptionEN, Country, HeightDiff, MaxGrade, MinGrade, HasRLV, ";
                    sqlQuery += "CountryUID, CountryISO2, CountryISO3, CountryISONr, CountryParentTrISONr, CountryCapital, CountryShortEN, CountryShortDE, ";
                    sqlQuery += "HeightUp, HeightDown, HasMap, GUID, Changed, RLVVideoName FROM PortalTracks ORDER BY Title";
                    PELLERIX.DAL.SQLDataSet ds = sqlCon.SelectQuery(sqlQuery);
                    if (ds != null)
                    {
                        // if we got a dataset (even if it should be emtpy) we want to
                        // read and return it to the client
                        while (!ds.Eof())
                        {
                            // Try-Catch bc of a weird bug in SQLDataset
                            try
                            {
                                PortalTrack st = new PortalTrack(this);
                                st.CourseID = (ulong)ds.GetInt64Field(0);
                                if (!ds.IsDBNull(1) && ds.GetIntField(1) > 0)
                                {
                                    st.AuthorID = ds.GetIntField(1);
                                    if (!ds.IsDBNull(2))
                                        st.AuthorUsername = ds.GetTextField(2);
                                    if (!ds.IsDBNull(3))
                                        st.AuthorTeamID = ds.GetInt64Field(3);
                                    if (!ds.IsDBNull(4))
                                        st.AuthorTeamShortName = ds.GetTextField(4);
                                }
                                st.Title = ds.GetTextField(5);
                                st.Type = (uint)ds.GetIntField(6);
                                st.Length = ds.GetDoubleField(7);
                                
                                st.Description = ds.GetTextField(8);
                                st.DownloadURL = ds.GetTextField(9);
                                st.StartX = ds.GetDoubleField(10);
                                st.StartY = ds.GetDoubleField(11);
                                st.TitleEN = ds.GetTextField(12);
                                
                                st.DescriptionEN = ds.GetTextField(13);
                                st.Country = ds.GetTextField(14);
                                st.HeightDiff = ds.GetDoubleField(15);
                                st.MaxGrade = ds.GetDoubleField(16);
                                st.MinGrade = ds.GetDoubleField(17);
                                st.HasRLV = (ds.GetIntField(18)==1);
                                if (!ds.IsDBNull(19) && ds.GetIntField(19) > 0)
                                {
                                    st.CountryUID = ds.GetIntField(19);
                                    st.CountryISO2 = ds.GetTextField(20);
                                    st.CountryISO3 = ds.GetTextField(21);
                                    st.CountryISONr = ds.GetIntField(22);
                                    st.CountryParentTrISONr = ds.GetIntField(23);
                                    st.CountryCapital = ds.GetTextField(24);
                                    st.CountryShortEN = ds.GetTextField(25);
                                    st.CountryShortDE = ds.GetTextField(26);
                                }
                                st.HeightUp = ds.GetDoubleField(27);
                                st.HeightDown = ds.GetDoubleField(28);
                                st.HasMap = (ds.GetIntField(29) == 1);
                                st.GUID = ds.GetTextField(30);
                                st.Changed = Convert.ToDateTime(ds.GetTextField(31));
                                st.RLVVideoName = ds.GetTextField(32);

                                ret.Add(st);
                            }
                            catch (Exception)
                            {
                            }
                            ds.NextRow();
                        }
                        ds.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
            return (ret);
        }

        public void indexTraining(int tID)
        {
            if (isOpen())
            {
                IndexerObject io = new IndexerObject(tID);
                io.WantTX = false;
                enqueue(io);
            }
        }
    }
}
