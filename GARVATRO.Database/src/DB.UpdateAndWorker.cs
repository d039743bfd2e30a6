/*
 * Upgrades a SQLite database schema step by step from a stored version number, adds any columns
 * that the column definitions expect but the tables lack, loads the Configuration table into
 * DatabaseConfig, and runs a background loop that drains a shared queue of pending operations.
 * updateDatabase reads the configuration, walks a chain of version blocks that each alter tables
 * and write the next VERSION, then reloads the configuration. The worker loop takes batches from
 * queue and holds sqlConMutex while it runs them through runQueueObject inside one transaction. If
 * the batch fails, it retries each item alone. The worker keeps cycling while canWork is set or
 * hasWork() reports true, and it sets workerEnded when it exits.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PELLERIX.DAL;
using PELLERIX.CommonPCL;
using System.Collections.Concurrent;

namespace GARVATRO.Database
{
    /// <summary>
    /// Database Class
    /// </summary>
    public partial class DB : IDisposable
    {
        /// <summary>
        /// Update database dependend on configuration settings
        /// </summary>
        private void updateDatabase()
        {
            // Does nothing when the connection is closed. Otherwise the blocks below form a chain:
            // each one tests the current version with <=, applies its columns, writes the next
            // VERSION into Configuration and raises val, so the following block's test passes too.
            // A database at 2.45, for example, skips every block up to the one gated at 2.45, then
            // runs that block and every later one, ending at 2.52. A database already at 2.52
            // passes no test and is left unchanged.
            if (isOpen())
            {
                writeLog("  Update Database");
                // Refreshes DatabaseConfig from the Configuration table before the current version
                // is taken.
                readDBConfiguration();
                double val = version();
                // Any lower result, such as 0 or a negative value, is raised to 0.1 so that the
                // first block runs and the whole chain is applied.
                if (val < 0.1) val = 0.1;
                writeLog("    Current Version: " + val.ToString());
                if (val <= 0.1)
                {
                    // Columns added without a DEFAULT, as in this block and the next few, hold
                    // NULL in rows that already exist.
                    execQuery("ALTER TABLE Training ADD COLUMN realisticCalculation INTEGER");
                    execQuery("ALTER TABLE Training ADD COLUMN PowerFactor INTEGER");
                    execQuery("ALTER TABLE User ADD COLUMN EnableGradeFromPitchCross INTEGER");

                    // VERSION is written only after the block's ALTER statements have been issued.
                    // No transaction is opened in this method, so each statement is applied on its
                    // own.
                    execQuery("UPDATE Configuration SET Value = 0.2 WHERE Name = 'VERSION'");
                    // val follows the version just written, so the log line after the chain
                    // reports the version actually reached.
                    val = 0.2;
                }

                if(val <= 0.2)
                {
                    execQuery("ALTER TABLE Training ADD COLUMN UseGeoCoord INTEGER");
                    execQuery("ALTER TABLE TrainingData ADD COLUMN GeoCoordX REAL");
                    execQuery("ALTER TABLE TrainingData ADD COLUMN GeoCoordY REAL");
                    execQuery("ALTER TABLE TrainingData ADD COLUMN Height REAL");

                    execQuery("UPDATE Configuration SET Value = 0.3 WHERE Name = 'VERSION'");
                    val = 0.3;
                }

                if (val <= 0.3)
                {
                    execQuery("ALTER TABLE User ADD COLUMN PortalUsername TEXT");
                    execQuery("ALTER TABLE User ADD COLUMN PortalPassword TEXT");

                    execQuery("UPDATE Configuration SET Value = 0.4 WHERE Name = 'VERSION'");
                    val = 0.4;
                }

                if (val <= 0.4)
                {
                    execQuery("ALTER TABLE TrainingData ADD COLUMN WithPulseArea INTEGER");
                    execQuery("ALTER TABLE TrainingData ADD COLUMN PulseAreaMin REAL");
                    execQuery("ALTER TABLE TrainingData ADD COLUMN PulseAreaMax REAL");
                    execQuery("ALTER TABLE TrainingData ADD COLUMN WithMaxPulse INTEGER");
                    execQuery("ALTER TABLE TrainingData ADD COLUMN MaxPulse REAL");
                    execQuery("ALTER TABLE TrainingData ADD COLUMN WithRPMArea INTEGER");
                    execQuery("ALTER TABLE TrainingData ADD COLUMN RPMAreaMin REAL");
                    execQuery("ALTER TABLE TrainingData ADD COLUMN RPMAreaMax REAL");

                    execQuery("UPDATE Configuration SET Value = 0.5 WHERE Name = 'VERSION'");
                    val = 0.5;
                }

                if (val <= 0.5)
                {
                    execQuery("ALTER TABLE User ADD COLUMN ShowGoneDistance INTEGER");

                    execQuery("UPDATE Configuration SET Value = 0.6 WHERE Name = 'VERSION'");
                    val = 0.6;
                }

                if (val <= 0.6)
                {
                    execQuery("ALTER TABLE User ADD COLUMN GearSet INTEGER");
                    execQuery("ALTER TABLE User ADD COLUMN UseAutoGear INTEGER");
                    execQuery("ALTER TABLE User ADD COLUMN MaxAutoGearPower INTEGER");
                    execQuery("ALTER TABLE Training ADD COLUMN GearSet INTEGER");

                    execQuery("UPDATE Configuration SET Value = 0.7 WHERE Name = 'VERSION'");
                    val = 0.7;
                }

                if (val <= 0.7)
                {
                    execQuery("ALTER TABLE ContinuedTraining ADD COLUMN StartDistance REAL");

                    execQuery("UPDATE Configuration SET Value = 0.8 WHERE Name = 'VERSION'");
                    val = 0.8;
                }

                if (val <= 0.8)
                {
                    execQuery("ALTER TABLE Training ADD COLUMN UseAutoPower INTEGER");
                    execQuery("ALTER TABLE TrainingData ADD COLUMN AutoPower INTEGER");

                    execQuery("UPDATE Configuration SET Value = 0.9 WHERE Name = 'VERSION'");
                    val = 0.9;
                }

                if (val <= 0.9)
                {
                    // DEFAULT 1 gives every row already in UserView the value 1 in the new Visible
                    // column, and the same holds for StatusBarInTraining on existing users.
                    execQuery("ALTER TABLE UserView ADD COLUMN Visible INTEGER DEFAULT 1");
                    execQuery("ALTER TABLE User ADD COLUMN StatusBarInTraining INTEGER DEFAULT 1");                                  

                    execQuery("UPDATE Configuration SET Value = 1.0 WHERE Name = 'VERSION'");
                    val = 1.0;
                }

                if (val <= 1.0)
                {
                    execQuery("ALTER TABLE UserStatusView ADD COLUMN Visible INTEGER DEFAULT 1");
                    execQuery("UPDATE Configuration SET Value = 1.1 WHERE Name = 'VERSION'");
                    val = 1.1;
                }

                if (val <= 1.1)
                {
                    execQuery("ALTER TABLE User ADD COLUMN LimitPowerCross INTEGER");
                    execQuery("ALTER TABLE User ADD COLUMN realisticCalculationCross INTEGER");
                    execQuery("ALTER TABLE User ADD COLUMN PowerFactorCross INTEGER");
                    execQuery("ALTER TABLE User ADD COLUMN MinLimitPowerCross INTEGER");
                    execQuery("ALTER TABLE User ADD COLUMN UseAutoGearCross INTEGER");
                    execQuery("ALTER TABLE User ADD COLUMN MaxAutoGearPowerCross INTEGER");

                    execQuery("UPDATE Configuration SET Value = 1.2 WHERE Name = 'VERSION'");
                    val = 1.2;
                }

                // Gated at 1.5 rather than 1.2. It therefore takes the 1.2 left by the previous
                // block as well as any stored value from 1.2 through 1.5, and all of them move to
                // 1.6.
                if (val <= 1.5)
                {
                    execQuery("ALTER TABLE User ADD COLUMN MaxPulse INTEGER");
                    execQuery("UPDATE Configuration SET Value = 1.6 WHERE Name = 'VERSION'");
                    val = 1.6;
                }

                if (val <= 1.6)
                {
                    // Raises the version with no schema change. The blocks gated at 2.2, 2.25,
                    // 2.27, 2.34, 2.36 and 2.39 likewise only advance VERSION.
                    execQuery("UPDATE Configuration SET Value = 1.7 WHERE Name = 'VERSION'");
                    val = 1.7;
                }
                
                if (val <= 1.7)
                {
                    execQuery("ALTER TABLE Training ADD COLUMN RaceDatabaseID INTEGER");
                    execQuery("UPDATE Configuration SET Value = 1.8 WHERE Name = 'VERSION'");
                    val = 1.8;
                }

                if (val <= 1.8)
                {
                    execQuery("ALTER TABLE User ADD COLUMN SpeedUnit INTEGER");
                    execQuery("UPDATE Configuration SET Value = 1.9 WHERE Name = 'VERSION'");
                    val = 1.9;
                }

                if (val <= 1.9)
                {
                    execQuery("ALTER TABLE Tracks ADD COLUMN HasRLV INTEGER");
                    execQuery("UPDATE Configuration SET Value = 2.0 WHERE Name = 'VERSION'");
                    val = 2.0;
                }

                if (val <= 2.0)
                {
                    execQuery("ALTER TABLE User ADD COLUMN WeightInputReminder INTEGER");
                    execQuery("UPDATE Configuration SET Value = 2.1 WHERE Name = 'VERSION'");
                    val = 2.1;
                }

                if (val <= 2.1)
                {
                    execQuery("ALTER TABLE TrainingData ADD COLUMN RangeType INTEGER");
                    execQuery("UPDATE Configuration SET Value = 2.11 WHERE Name = 'VERSION'");
                    val = 2.11;
                }

                if (val <= 2.11)
                {
                    // DEFAULT -1 gives rows already in Training the value -1 in both position
                    // columns instead of NULL.
                    execQuery("ALTER TABLE Training ADD COLUMN StartPosition REAL DEFAULT -1");
                    execQuery("ALTER TABLE Training ADD COLUMN TargetPosition REAL DEFAULT -1");
                    execQuery("UPDATE Configuration SET Value = 2.12 WHERE Name = 'VERSION'");
                    val = 2.12;
                }

                if (val <= 2.12)
                {
                    execQuery("ALTER TABLE User ADD COLUMN SportType INTEGER DEFAULT 0");
                    execQuery("ALTER TABLE User ADD COLUMN IdlePulse INTEGER DEFAULT 60");
                    execQuery("UPDATE Configuration SET Value = 2.13 WHERE Name = 'VERSION'");
                    val = 2.13;
                }

                if (val <= 2.13)
                {
                    execQuery("ALTER TABLE Training ADD COLUMN WithIPN INTEGER DEFAULT 0");
                    execQuery("UPDATE Configuration SET Value = 2.14 WHERE Name = 'VERSION'");
                    val = 2.14;
                }

                if (val <= 2.14)
                {
                    execQuery("ALTER TABLE Training ADD COLUMN SoftwareVersion INTEGER DEFAULT 1000");                    
                    execQuery("ALTER TABLE IPNTestResult ADD COLUMN RandomSeed INTEGER DEFAULT 0");
                    execQuery("UPDATE Configuration SET Value = 2.15 WHERE Name = 'VERSION'");
                    val = 2.15;
                }

                if (val <= 2.15)
                {
                    execQuery("ALTER TABLE User ADD COLUMN TalvaTixUsername TEXT DEFAULT ''");
                    execQuery("ALTER TABLE User ADD COLUMN TalvaTixPassword TEXT DEFAULT ''");
                  
                    execQuery("UPDATE Configuration SET Value = 2.16 WHERE Name = 'VERSION'");
                    val = 2.16;
                }

                if (val <= 2.16)
                {
                    execQuery("ALTER TABLE User ADD COLUMN ExternalKey TEXT DEFAULT ''");

                    execQuery("UPDATE Configuration SET Value = 2.17 WHERE Name = 'VERSION'");
                    val = 2.17;
                }

                if (val <= 2.17)
                {
                    execQuery("ALTER TABLE Training ADD COLUMN UploadedToTalvaTix INTEGER DEFAULT 0");

                    execQuery("UPDATE Configuration SET Value = 2.18 WHERE Name = 'VERSION'");
                    val = 2.18;
                }

                if (val <= 2.18)
                {
                    execQuery("ALTER TABLE Training ADD COLUMN DeviceKI TEXT DEFAULT ''");
                    execQuery("ALTER TABLE Training ADD COLUMN DeviceCA TEXT DEFAULT ''");

                    execQuery("UPDATE Configuration SET Value = 2.19 WHERE Name = 'VERSION'");
                    val = 2.19;
                }

                if (val <= 2.19)
                {
                    execQuery("ALTER TABLE TrackLangStrings ADD COLUMN VirtualDirectory TEXT DEFAULT ''");

                    // The literal 2.20 is the same number as 2.2, so the next block's test val <=
                    // 2.2 matches the value set here.
                    execQuery("UPDATE Configuration SET Value = 2.20 WHERE Name = 'VERSION'");
                    val = 2.20;
                }

                if (val <= 2.2)
                {
                    execQuery("UPDATE Configuration SET Value = 2.21 WHERE Name = 'VERSION'");
                    val = 2.21;
                }

                if (val <= 2.21)
                {
                    // These TEXT columns default to NULL, so rows created before this step carry
                    // no UTC timestamp.
                    execQuery("ALTER TABLE Training ADD COLUMN CreatedUTC TEXT DEFAULT NULL;");
                    execQuery("ALTER TABLE CourseInfo ADD COLUMN LastUseUTC TEXT DEFAULT NULL;");
                    execQuery("ALTER TABLE ContinuedTraining ADD COLUMN CreatedUTC TEXT DEFAULT NULL;");
                    execQuery("ALTER TABLE UserWeight ADD COLUMN TimeUTC TEXT DEFAULT NULL;");
                    execQuery("UPDATE Configuration SET Value = 2.22 WHERE Name = 'VERSION'");
                    val = 2.22;
                }

                if (val <= 2.22)
                {
                    // Removes every row of TrainingStats but keeps the table. The block gated at
                    // 2.42 empties it again before adding NormalizedPower.
                    execQuery("DELETE FROM TrainingStats;");
                    execQuery("UPDATE Configuration SET Value = 2.23 WHERE Name = 'VERSION'");
                    val = 2.23;
                }

                if (val <= 2.23)
                {
                    execQuery("ALTER TABLE Training ADD COLUMN DeviceSN TEXT DEFAULT '';");
                    execQuery("ALTER TABLE Training ADD COLUMN DeviceVE INTEGER DEFAULT 0;");
                    execQuery("UPDATE Configuration SET Value = 2.24 WHERE Name = 'VERSION'");
                    val = 2.24;
                }

                if (val <= 2.24)
                {
                    execQuery("ALTER TABLE TrainingData ADD COLUMN InShadow INTEGER DEFAULT 0;");
                    execQuery("UPDATE Configuration SET Value = 2.25 WHERE Name = 'VERSION'");
                    val = 2.25;
                }

                if (val <= 2.25)
                {
                    execQuery("UPDATE Configuration SET Value = 2.26 WHERE Name = 'VERSION'");
                    val = 2.26;
                }

                if (val <= 2.26)
                {
                    execQuery("ALTER TABLE User ADD COLUMN AliasName TEXT;");
                    execQuery("UPDATE Configuration SET Value = 2.27 WHERE Name = 'VERSION'");
                    val = 2.27;
                }
                if (val <= 2.27)
                {
                    execQuery("UPDATE Configuration SET Value = 2.28 WHERE Name = 'VERSION'");
                    val = 2.28;
                }

                if (val <= 2.28)
                {
                    execQuery("ALTER TABLE UserTrainingSettings ADD COLUMN RecoveryAfterTraining INTEGER;");                   
                    execQuery("UPDATE Configuration SET Value = 2.29 WHERE Name = 'VERSION'");
                    val = 2.29;
                }

                if (val <= 2.29)
                {
                    execQuery("ALTER TABLE User ADD COLUMN GUID TEXT;");                    
                    execQuery("UPDATE Configuration SET Value = 2.30 WHERE Name = 'VERSION'");
                    val = 2.30;
                }

                if (val <= 2.3)
                {
                    execQuery("ALTER TABLE Tracks ADD COLUMN Country TEXT;");
                    execQuery("ALTER TABLE Tracks ADD COLUMN MinGrade REAL;");
                    execQuery("ALTER TABLE Tracks ADD COLUMN MaxGrade REAL;");
                    execQuery("ALTER TABLE Tracks ADD COLUMN HeightDiff REAL;");
                    execQuery("ALTER TABLE Tracks ADD COLUMN HeightDown REAL;");
                    execQuery("ALTER TABLE Tracks ADD COLUMN HeightUp REAL;");
                    execQuery("UPDATE Configuration SET Value = 2.31 WHERE Name = 'VERSION'");
                    val = 2.31;
                }

                if (val <= 2.31)
                {
                    execQuery("ALTER TABLE Training ADD COLUMN GUID TEXT;");                   
                    execQuery("UPDATE Configuration SET Value = 2.32 WHERE Name = 'VERSION'");
                    val = 2.32;
                }

                if (val <= 2.32)
                {
                    execQuery("ALTER TABLE Training ADD COLUMN SyncVersion INTEGER DEFAULT 0;");
                    execQuery("ALTER TABLE User ADD COLUMN SyncVersion INTEGER DEFAULT 0;");
                    execQuery("UPDATE Configuration SET Value = 2.33 WHERE Name = 'VERSION'");
                    val = 2.33;
                }
                if (val <= 2.33)
                {
                    execQuery("ALTER TABLE User ADD COLUMN LastSyncVersion INTEGER DEFAULT 0;");
                    execQuery("ALTER TABLE User ADD COLUMN SyncUser INTEGER DEFAULT 0;");
                    execQuery("UPDATE Configuration SET Value = 2.34 WHERE Name = 'VERSION'");
                    val = 2.34;
                }

                if (val <= 2.34)
                {                   
                    execQuery("UPDATE Configuration SET Value = 2.35 WHERE Name = 'VERSION'");
                    val = 2.35;
                }


                if (val <= 2.35)
                {
                    // Adds BrakeLevel to TrainingData, Strokes to Training, and the Strokes,
                    // BrakeLevel, AvPower, MaxPower and SPM summary columns to TrainingStats. All
                    // of them default to 0, so existing rows read 0.
                    execQuery("ALTER TABLE TrainingData ADD COLUMN BrakeLevel INTEGER DEFAULT 0;");
                    execQuery("ALTER TABLE Training ADD COLUMN Strokes INTEGER DEFAULT 0;");
                    execQuery("ALTER TABLE TrainingStats ADD COLUMN Strokes INTEGER DEFAULT 0;");
                    execQuery("ALTER TABLE TrainingStats ADD COLUMN BrakeLevel_Avg INTEGER DEFAULT 0;");
                    execQuery("ALTER TABLE TrainingStats ADD COLUMN BrakeLevel_Max INTEGER DEFAULT 0;");
                    execQuery("ALTER TABLE TrainingStats ADD COLUMN BrakeLevel_Min INTEGER DEFAULT 0;");
                    execQuery("ALTER TABLE TrainingStats ADD COLUMN AvPower_Avg REAL DEFAULT 0;");
                    execQuery("ALTER TABLE TrainingStats ADD COLUMN AvPower_Max INTEGER DEFAULT 0;");
                    execQuery("ALTER TABLE TrainingStats ADD COLUMN AvPower_Min INTEGER DEFAULT 0;");
                    execQuery("ALTER TABLE TrainingStats ADD COLUMN MaxPower_Avg REAL DEFAULT 0;");
                    execQuery("ALTER TABLE TrainingStats ADD COLUMN MaxPower_Max INTEGER DEFAULT 0;");
                    execQuery("ALTER TABLE TrainingStats ADD COLUMN MaxPower_Min INTEGER DEFAULT 0;");                    
                    execQuery("ALTER TABLE TrainingStats ADD COLUMN SPM_Avg REAL DEFAULT 0;");
                    execQuery("ALTER TABLE TrainingStats ADD COLUMN SPM_Max INTEGER DEFAULT 0;");
                    execQuery("ALTER TABLE TrainingStats ADD COLUMN SPM_Min INTEGER DEFAULT 0;");

                    execQuery("UPDATE Configuration SET Value = 2.36 WHERE Name = 'VERSION'");
                    val = 2.36;
                }

                if (val <= 2.36)
                {
                    execQuery("UPDATE Configuration SET Value = 2.37 WHERE Name = 'VERSION'");
                    val = 2.37;
                }

                if (val <= 2.37)
                {
                    execQuery("ALTER TABLE UserTrainingSettings ADD COLUMN StartBrakeLevel INTEGER DEFAULT 1;");
                    execQuery("UPDATE Configuration SET Value = 2.38 WHERE Name = 'VERSION'");
                    val = 2.38;
                }

                if (val <= 2.38)
                {
                    // clearTrackIndex runs here before the GUID column is added to Tracks. In the
                    // block gated at 2.48 it runs after VERSION has been written.
                    clearTrackIndex();
                    execQuery("ALTER TABLE Tracks ADD COLUMN GUID TEXT");
                    execQuery("UPDATE Configuration SET Value = 2.39 WHERE Name = 'VERSION'");
                    val = 2.39;
                }

                if (val <= 2.39)
                {
                    execQuery("UPDATE Configuration SET Value = 2.40 WHERE Name = 'VERSION'");
                    val = 2.40;
                }

                if (val <= 2.40)
                {
                    execQuery("ALTER TABLE User ADD COLUMN HeartRateDevice TEXT DEFAULT ''");                   
                    execQuery("UPDATE Configuration SET Value = 2.41 WHERE Name = 'VERSION'");
                    val = 2.41;
                }

                if (val <= 2.41)
                {
                    execQuery("ALTER TABLE User ADD COLUMN IsImportedUser INTEGER DEFAULT 0");
                    execQuery("UPDATE Configuration SET Value = 2.42 WHERE Name = 'VERSION'");
                    val = 2.42;
                }

                if(val <= 2.42)
                {
                    execQuery("DELETE FROM TrainingStats;");
                    // Rows are deleted before NormalizedPower is added, so the table is empty when
                    // the new column appears.
                    execQuery("ALTER TABLE TrainingStats ADD COLUMN NormalizedPower REAL DEFAULT 0.0;");
                    execQuery("UPDATE Configuration SET Value = 2.43 WHERE Name = 'VERSION'");
                    val = 2.43;
                }

                if(val <= 2.43)
                {
                    // The mixed-case Add is accepted because SQL keywords are case-insensitive.
                    execQuery("ALTER TABLE User Add COLUMN FunctionalThresholdPowerErgo INTEGER DEFAULT 0;");
                    execQuery("ALTER TABLE User Add COLUMN FunctionalThresholdPowerCross INTEGER DEFAULT 0;");
                    execQuery("ALTER TABLE User Add COLUMN FunctionalThresholdPowerRower INTEGER DEFAULT 0;");
                    execQuery("ALTER TABLE User ADD COLUMN SpeedUnitCross INTEGER DEFAULT 0");
                    execQuery("ALTER TABLE User ADD COLUMN SpeedUnitTreadmill INTEGER DEFAULT 0");
                    execQuery("ALTER TABLE User ADD COLUMN SpeedUnitRower INTEGER DEFAULT 0");                    
                    // PortalPassword2 is a BLOB column that starts as NULL for existing users. It
                    // is separate from the TEXT column PortalPassword added in the block gated at
                    // 0.3.
                    execQuery("ALTER TABLE User ADD COLUMN PortalPassword2 BLOB DEFAULT NULL");
                    execQuery("ALTER TABLE Training ADD COLUMN FunctionalThresholdPower INTEGER DEFAULT 0;");
                    execQuery("ALTER TABLE Training ADD COLUMN FunctionalThresholdPowerTest INTEGER DEFAULT 0;");
                    execQuery("ALTER TABLE Training ADD COLUMN RLVSpeedFactor REAL DEFAULT 1.0;");
                    execQuery("ALTER TABLE Training ADD COLUMN HeadwindDirection REAL DEFAULT -1;");
                    execQuery("ALTER TABLE Training ADD COLUMN HeadwindSpeed REAL DEFAULT -1;");
                    execQuery("ALTER TABLE UserTrainingSettings ADD COLUMN MinimumPower INTEGER DEFAULT 25;");

                    execQuery("UPDATE Configuration SET Value = 2.44 WHERE Name = 'VERSION'");
                    val = 2.44;
                }

                if (val <= 2.44)
                {
                    execQuery("ALTER TABLE UserTrainingSettings ADD COLUMN StartWithLastValue INTEGER DEFAULT 0;");                  
                    execQuery("UPDATE Configuration SET Value = 2.45 WHERE Name = 'VERSION'");
                    val = 2.45;
                }

                if (val <= 2.45)
                {
                    execQuery("ALTER TABLE Training ADD COLUMN RouteStartPointID INTEGER DEFAULT -1;");
                    execQuery("ALTER TABLE Training ADD COLUMN RouteEndPointID INTEGER DEFAULT -1;");
                    execQuery("UPDATE Configuration SET Value = 2.46 WHERE Name = 'VERSION'");
                    val = 2.46;
                }

                if (val <= 2.46)
                {
                    execQuery("ALTER TABLE User ADD COLUMN ImageData BLOB DEFAULT NULL;");                    
                    execQuery("UPDATE Configuration SET Value = 2.47 WHERE Name = 'VERSION'");
                    val = 2.47;
                }

                if (val <= 2.47)
                {
                    execQuery("ALTER TABLE User ADD COLUMN IncErgoPower INTEGER DEFAULT -1;");
                    execQuery("ALTER TABLE User ADD COLUMN IncCrossPower INTEGER DEFAULT -1;");
                    execQuery("ALTER TABLE User ADD COLUMN IncSpeed REAL DEFAULT -1;");
                    execQuery("UPDATE Configuration SET Value = 2.48 WHERE Name = 'VERSION'");
                    val = 2.48;
                }

                if (val <= 2.48)
                {
                    execQuery("ALTER TABLE Tracks ADD COLUMN RLVVideoName TEXT DEFAULT '';");
                    execQuery("ALTER TABLE PortalTracks ADD COLUMN RLVVideoName TEXT DEFAULT '';");
                    execQuery("UPDATE Configuration SET Value = 2.49 WHERE Name = 'VERSION'");
                    clearTrackIndex();
                    val = 2.49;
                }

                if (val <= 2.49)
                {
                    execQuery("ALTER TABLE User ADD COLUMN HeartRateDeviceAsSingleSource INTEGER DEFAULT 0;");
                    execQuery("ALTER TABLE TrainingData ADD COLUMN TargetPower INTEGER DEFAULT 0;");

                    // Writes 2.50 and sets 2.5, which is the same number, so the next test val <=
                    // 2.50 matches.
                    execQuery("UPDATE Configuration SET Value = 2.50 WHERE Name = 'VERSION'");
                    val = 2.5;
                }

                if (val <= 2.50)
                {
                    execQuery("ALTER TABLE User ADD COLUMN ThemeID INTEGER DEFAULT 0;");

                    execQuery("UPDATE Configuration SET Value = 2.51 WHERE Name = 'VERSION'");
                    val = 2.51;
                }

                if (val <= 2.51)
                {
                    execQuery("ALTER TABLE UserView ADD COLUMN Opacity REAL DEFAULT 1.0;");

                    execQuery("UPDATE Configuration SET Value = 2.52 WHERE Name = 'VERSION'");
                    val = 2.52;
                }

                // Logs 2.52 after a full run. If version() returned something above the last gate,
                // no block ran and that value is logged unchanged.
                writeLog("    Version after Update: " + val.ToString());

                // Reloads DatabaseConfig so it holds the VERSION row as written by the last block
                // that ran.
                readDBConfiguration();
            }
        }

        /// <summary>
        /// Compare Database Schema
        /// </summary>
        private void CompareSchema()
        {
            // Collects the names of user tables from sqlite_master. The not like 'sqlite_%' filter
            // skips SQLite's internal tables. If the query returns null, the list stays empty and
            // nothing is altered.
            List<string> sqLiteTables = new List<string>();
            SQLDataSet ds = sqlCon.SelectQuery("SELECT name FROM sqlite_master WHERE name not like 'sqlite_%' AND type = 'table'");

            if (ds != null)
            {
                while (!ds.Eof())
                {
                    sqLiteTables.Add(ds.GetTextField(0));
                    ds.NextRow();
                }

                // Disposed once all names are read. The same variable is reused for each table's
                // column query below.
                ds.Dispose();
            }

            foreach (string tableName in sqLiteTables)
            {
                List<DBTableColumn> columns = null;

                // Maps a table name to the column list declared by its class. The match is exact
                // and case-sensitive. Names not listed leave columns null, and that table is
                // skipped. Listed tables that are absent from the database are never created here,
                // because only names found in sqlite_master are visited.
                switch (tableName)
                {
                    case "User": columns = User.Columns; break;
                    case "UserGroup": columns = UserGroup.Columns; break;
                    case "Training": columns = Training.Columns; break;
                    case "TrainingData": columns = TrainingData.Columns; break;
                    case "CourseInfo": columns = CourseInfo.Columns; break;
                    case "TrainingCoolDown": columns = TrainingCoolDown.Columns; break;
                    case "UserView": columns = UserView.Columns; break;
                    case "UserStatusView": columns = UserStatusView.Columns; break;
                    case "ContinuedTraining": columns = ContinuedTraining.Columns; break;
                    case "TrainingNotice": columns = TrainingNotice.Columns; break;
                    case "TrackLangStrings": columns = TrackLangString.Columns; break;
                    case "Tracks": columns = Track.Columns; break;
                    case "TrainingStats": columns = TrainingStats.Columns; break;
                    case "UserWeight": columns = UserWeight.Columns; break;
                    case "IPNTestResult": columns = IPNTestResult.Columns; break;
                    case "UserTrainingSettings": columns = UserTrainingSettings.Columns; break;
                    case "UserZones": columns = UserZone.Columns; break;
                    case "TrackSync": columns = TrackSync.Columns; break;
                    case "PortalTracks": columns = PortalTrack.Columns; break;
                    case "Themes": columns = Theme.Columns; break;
                    case "ThemeColors": columns = ThemeColor.Columns; break;
                    case "Configuration": columns = Configuration.Columns; break;
                    case "DeleteTrainingQueue": columns = DeleteTrainingQueue.Columns; break;
                }

                if (columns != null)
                {
                    List<string> sqlColumns = new List<string>();
                    ds = sqlCon.SelectQuery("PRAGMA table_info('" + tableName + "')");

                    if (ds != null)
                    {
                        while (!ds.Eof())
                        {
                            sqlColumns.Add(ds.GetTextField(1).ToLower());
                            ds.NextRow();
                        }

                        ds.Dispose();
                    }

                    List<string> alterTables = new List<string>();

                    foreach (DBTableColumn column in columns)
                    {
                        // A column counts as present when its lower-cased name matches. The type,
                        // default and NOT NULL setting of an existing column are not compared.
                        if (!sqlColumns.Contains(column.Name.ToLower()))
                        {
                            // Example: a nullable column named Opacity with TypeName REAL and
                            // DefaultValue 1.0 gives "ALTER TABLE UserView ADD COLUMN Opacity REAL
                            // DEFAULT 1.0;". DefaultValue is joined in as it stands, so a text
                            // default must carry its own quotes. A non-nullable column also gets
                            // NOT NULL, which SQLite accepts in ADD COLUMN only together with a
                            // non-NULL default.
                            alterTables.Add("ALTER TABLE " + tableName + " ADD COLUMN " + column.Name + " " + column.TypeName + " DEFAULT " + column.DefaultValue + ((!column.Nullable) ? " NOT NULL" : "") + ";");
                        }
                    }

                    // The statements run only after all of the table's columns have been read and
                    // its data set disposed.
                    foreach (string query in alterTables)
                    {
                        execQuery(query);
                    }
                }
            }
        }        

        /// <summary>
        /// Read configuration from database
        /// </summary>
        private void readDBConfiguration()        
        {
            // Does nothing when the connection is closed, which leaves DatabaseConfig as it was.
            // Otherwise the list is emptied first, so it ends up holding only what the current
            // query returns, and it stays empty if the query yields null.
            if (isOpen())
            {
                DatabaseConfig.Clear();

                SQLDataSet sqlDS = sqlCon.SelectQuery("SELECT ID,Name,type,Value FROM Configuration;");
                if (sqlDS != null)
                {
                    while (!sqlDS.Eof())
                    {
                        try
                        {
                            ConfigValue c = new ConfigValue();
                            // Each field is read only when it is not NULL, so a NULL field leaves
                            // that member of the ConfigValue at its default.
                            if (!sqlDS.IsDBNull(0)) c.ID = sqlDS.GetIntField(0);
                            if (!sqlDS.IsDBNull(1)) c.Name = sqlDS.GetTextField(1);
                            if (!sqlDS.IsDBNull(2)) c.Type = sqlDS.GetIntField(2);

                            // Value is read according to Type: VALUETYPE_FLOAT fills FloatVal,
                            // VALUETYPE_INTEGER fills IntVal and VALUETYPE_TEXT fills TextVal. Any
                            // other type leaves all three unset.
                            if (!sqlDS.IsDBNull(3))
                            {
                                if (c.Type == VALUETYPE_FLOAT)
                                {
                                    c.FloatVal = sqlDS.GetDoubleField(3);
                                }
                                else if (c.Type == VALUETYPE_INTEGER)
                                {
                                    c.IntVal = sqlDS.GetIntField(3);
                                }
                                else if (c.Type == VALUETYPE_TEXT)
                                {
                                    c.TextVal = sqlDS.GetTextField(3);
                                }
                            }

                            // Reached only if every read above succeeded. A read that throws skips
                            // this row without stopping the loop, because NextRow is called
                            // outside the try.
                            DatabaseConfig.Add(c);
                        }
                        catch (Exception)
                        {
                        }

                        sqlDS.NextRow();
                    }

                    sqlDS.Dispose();
                }

                // Logs each entry as ID, Name, Type, FloatVal, TextVal and IntVal, printing all
                // three value members whatever the type.
                for (int i = 0; i < DatabaseConfig.Count; i++)
                {
                    ConfigValue c = DatabaseConfig[i];
                    writeLog("  " + c.ID.ToString() + "|" + c.Name + "\t|" + c.Type.ToString() + "|" + c.FloatVal.ToString() + "|" + c.TextVal + "\t|" + c.IntVal.ToString());
                }
            }
        }

        #region Background Worker Thread

        /// <summary>
        /// Run as Background Task
        /// </summary>
        private void executeBackgroundWorker()
        {
            // Marks the worker as running. The loop continues while canWork stays true. Once
            // canWork is cleared, the loop keeps going as long as hasWork() reports true, so
            // queued work can still be processed before workerEnded is set.
            canWork = true;
            workerEnded = false;

            while (canWork || hasWork())
            {
                // Ticks are 100 ns units. The cycle length measured from here decides the pause at
                // the end of the cycle.
                long startTime = DateTime.Now.Ticks;
                bool mustWork = false;

                // While the connection is closed, nothing is dequeued, mustWork stays false and
                // the cycle sleeps close to 500 ms.
                if (isOpen())
                {
                    try
                    {
                        List<QueueObject> ownqueue = new List<QueueObject>();

                        // Takes at most 200 items per cycle. An item whose WantTX is false is
                        // added and then ends the batch, so it shares a transaction only with the
                        // items before it. Example: with A (WantTX true), B (false) and C (true)
                        // queued, the batch is A and B, and C waits for the next cycle.
                        while (queue.Count > 0 && ownqueue.Count < 200)
                        {
                            QueueObject qo = null;
                            // TryDequeue fails if the queue has become empty after the Count
                            // check. The batch then ends with what it already holds.
                            if (!queue.TryDequeue(out qo)) break;
                            ownqueue.Add(qo);
                            if (!qo.WantTX) break;
                        }

                        // If work is left over, the cycle sleeps only 50 ms instead of up to 500
                        // ms.
                        mustWork = queue.Count > 0;

                        if (ownqueue.Count > 0)
                        {
                            try
                            {
                                // The mutex is held for the whole batch, including the per-item
                                // retries. The finally block releases it even when an exception
                                // escapes.
                                sqlConMutex.WaitOne();
                                
                                // All items of the batch share this one transaction, so they are
                                // committed together or rolled back together.
                                SQLTransaction t = sqlCon.BeginTransaction();

                                try
                                {
                                    for (int i = 0; i < ownqueue.Count; i++)
                                    {
                                        // Runs the items in queue order. The first exception skips
                                        // the remaining items and the commit.
                                        runQueueObject(ownqueue[i]);
                                    }

                                    t.Commit();

                                    // Items are marked as handled once the batch is committed.
                                    for (int i = 0; i < ownqueue.Count; i++)
                                    {
                                        // Once Operation is qoNone, runQueueObject does nothing
                                        // for these items if they are ever run again.
                                        ownqueue[i].Operation = QueueObject.QueueOperation.qoNone;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // On an error the batch is aborted. Each item is then run
                                    // again in its own transaction, so only failing items are
                                    // dropped. Failed items are not put back into the queue.
                                    t.Abort();
                                    writeLog("Error: " + ex.Message);

                                    // A batch of a single item is not retried, because its one
                                    // transaction has already failed. Larger batches are retried
                                    // item by item, and that includes items that ran before the
                                    // failure and were rolled back by the abort.
                                    if (ownqueue.Count > 1)
                                    {
                                        foreach (QueueObject item in ownqueue)
                                        {
                                            SQLTransaction st = sqlCon.BeginTransaction();
                                            try
                                            {
                                                runQueueObject(item);
                                                st.Commit();
                                                // Each item is marked handled only after its own
                                                // commit, so a later failing item cannot undo it.
                                                item.Operation = QueueObject.QueueOperation.qoNone;
                                            }
                                            catch (Exception itemEx)
                                            {
                                                st.Abort();
                                                writeLog("Error: " + itemEx.Message);
                                            }
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                sqlConMutex.ReleaseMutex();
                            }

                            // ownqueue is a new list in every cycle, so clearing it only drops the
                            // references it holds.
                            ownqueue.Clear();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches exceptions from outside the per-batch handling, such as one
                        // thrown by BeginTransaction. It logs them and moves on to the pause, so
                        // the loop keeps running.
                        writeLog("Error: " + ex.Message);
                    }
                }

                // Example: a 120 ms cycle with no work left gives a 380 ms pause. A 600 ms cycle,
                // or any remaining work, gives a 50 ms pause instead.
                long cycleMS = (DateTime.Now.Ticks - startTime) / TimeSpan.TicksPerMillisecond;

                if (cycleMS < 500 && !mustWork)
                {
                    // Pause bis zu 500ms wenn nicht gearbeitet werden muss
                    Platform.Sleep((int)(500 - cycleMS));
                }
                else
                {
                    // kurze Pause nach einem Worker-Zyklus
                    Platform.Sleep(50);
                }
            }

            // Set only after the loop has ended, which means canWork was false and hasWork() no
            // longer reported work.
            workerEnded = true;
        }

        /// <summary>
        /// Run the operation of a single queue object
        /// </summary>
        private void runQueueObject(QueueObject qo)
        {
            // Dispatches on Operation. qoNone and any value not tested here do nothing, which the
            // worker relies on after it marks items handled.
            if (qo.Operation == QueueObject.QueueOperation.qoDelete)
            {
                qo.deleteObject();
            }
            else if (qo.Operation == QueueObject.QueueOperation.qoInsert)
            {
                qo.insert();
            }
            else if (qo.Operation == QueueObject.QueueOperation.qoUpdate)
            {
                qo.update();
            }
            else if (qo.Operation == QueueObject.QueueOperation.qoQuery)
            {
                qo.execute();
            }
        }        
        #endregion
    }
}
