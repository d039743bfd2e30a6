/*
 * Brings an SQLite database up to a fixed set of 23 tables and 14 indexes, creating only those
 * whose names are missing. The single method first reads the table names from sqlite_master and
 * issues a CREATE TABLE through execQuery for each absent name. When the Configuration table is
 * new, it also seeds that table with a version row. It then sets the shared createdNew flag when
 * the database started with no user tables, reuses the same list for index names, and creates each
 * missing index. Tables are handled before indexes because every CREATE INDEX targets one of the
 * tables made in the first half.
 */
using System;
using PELLERIX.DAL;
using System.Collections.Generic;
using System.Linq;

namespace GARVATRO.Database
{
    public partial class DB : IDisposable
    {
        /// <summary>
        /// Existing tables are never altered. A column added to one of the CREATE statements below
        /// only reaches databases where that table is created from scratch. Rerunning on a complete
        /// database issues no CREATE statement; it only runs the two name queries and writes the
        /// two log headings.
        /// </summary>
        private void createSchemaIfEmpty()
        {
            // With a closed connection the method returns at once, without logging and without
            // touching createdNew, so callers must open the connection before calling it.
            if (isOpen())
            {
                // Filled from sqlite_master and searched with List.Contains, which compares
                // exactly and case-sensitively. The names in the checks below must therefore be
                // spelled with the same case as SQLite stored them.
                List<string> existingTables = new List<string>();

                // Get all table names
                SQLDataSet rs = sqlCon.SelectQuery("SELECT name FROM sqlite_master WHERE name not like 'sqlite_%' AND type = 'table'");
                // The LIKE filter skips SQLite's own tables, such as sqlite_sequence, which
                // AUTOINCREMENT creates. The underscore in the pattern is a one-character LIKE
                // wildcard. A null result set leaves the list empty, so every table below is
                // attempted and createdNew is later set as for a fresh database.
                if (rs != null)
                {
                    // Reads one row per iteration until Eof. The result set is disposed only on
                    // the non-null path, after the loop has consumed every row.
                    while (!rs.Eof())
                    {
                        // Field 0 is the name column, the only column the query selects.
                        existingTables.Add(rs.GetTextField(0));
                        rs.NextRow(0);
                    }
                    rs.Dispose();
                }

                // Logged before any check, so this heading appears on every run with an open
                // connection, even when nothing is missing.
                writeLog("Create Schema If Empty");
                // Each block below assigns dbSQL afresh with "=" before appending, so no text from
                // a previous table's statement carries over.
                String dbSQL = "";


                // ID is INTEGER PRIMARY KEY AUTOINCREMENT, so SQLite assigns increasing IDs and
                // does not reuse one after its row is deleted. Columns declared with DEFAULT get
                // that value when an INSERT leaves them out; for example, IncSpeed reads back -1
                // and ThemeID reads back 0.
                if (!existingTables.Contains("User"))
                {
                    writeLog("  Need to Create User Table");

                    // Every fragment ends with a comma and a space except the ThemeID fragment,
                    // which precedes the closing parenthesis. A new column must be added with its
                    // own trailing comma, or the statement no longer parses.
                    dbSQL = "CREATE TABLE User (ID INTEGER PRIMARY KEY AUTOINCREMENT, PID INTEGER, GUID TEXT, SyncVersion INTEGER DEFAULT 0, LastSyncVersion INTEGER DEFAULT 0, Name TEXT, ";
                    dbSQL += "FirstName TEXT, City TEXT, Street TEXT, Birthday TEXT, ";
                    dbSQL += "CustomName1 TEXT, CustomValue1 TEXT, ";
                    dbSQL += "CustomName2 TEXT, CustomValue2 TEXT, ";
                    dbSQL += "CustomName3 TEXT, CustomValue3 TEXT, ";
                    dbSQL += "CustomName4 TEXT, CustomValue4 TEXT, ";
                    dbSQL += "EnergyUnit INTEGER, ExportDir TEXT, Gender INTEGER, Height REAL, ";
                    dbSQL += "MemorySlot INTEGER, Password TEXT, RouteUnit INTEGER, Weight REAL, ";
                    dbSQL += "FontName TEXT, FontSize INTEGER, FontStyle INTEGER, ";
                    dbSQL += "LimitPower INTEGER, LimitPulse INTEGER, realisticCalculation INTEGER, ";
                    dbSQL += "PowerFactor INTEGER, LimitSpeed INTEGER, FolderName TEXT, MinLimitPower INTEGER, ";
                    dbSQL += "EnableGradeFromPitchCross INTEGER, PortalUsername TEXT, PortalPassword TEXT, ShowGoneDistance INTEGER, ";
                    dbSQL += "GearSet INTEGER, UseAutoGear INTEGER, MaxAutoGearPower INTEGER, StatusBarInTraining INTEGER, ";
                    dbSQL += "LimitPowerCross INTEGER, realisticCalculationCross INTEGER, PowerFactorCross INTEGER, MinLimitPowerCross INTEGER, ";
                    dbSQL += "UseAutoGearCross INTEGER, MaxAutoGearPowerCross INTEGER, MaxPulse INTEGER, SpeedUnit INTEGER, WeightInputReminder INTEGER, ";
                    dbSQL += "SportType INTEGER, IdlePulse INTEGER, TalvaTixUsername TEXT, TalvaTixPassword TEXT, ExternalKey TEXT, AliasName TEXT, SyncUser INTEGER, ";
                    dbSQL += "HeartRateDevice TEXT, IsImportedUser INTEGER, FunctionalThresholdPowerErgo INTEGER,FunctionalThresholdPowerCross INTEGER,FunctionalThresholdPowerRower INTEGER, PortalPassword2 TEXT, ";
                    dbSQL += "SpeedUnitCross INTEGER,SpeedUnitTreadmill INTEGER,SpeedUnitRower INTEGER, ImageData BLOB DEFAULT NULL, ";
                    dbSQL += "IncErgoPower INTEGER DEFAULT -1,IncCrossPower INTEGER DEFAULT -1,IncSpeed REAL DEFAULT -1,HeartRateDeviceAsSingleSource INTEGER DEFAULT 0, ";
                    dbSQL += "ThemeID INTEGER DEFAULT 0 ";
                    dbSQL += ");";
                    // Nothing here inspects the result of execQuery, so a failing CREATE does not
                    // stop the later tables, the indexes or the createdNew check.
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("UserGroup"))
                {
                    writeLog("  Need to create UserGroup table");
                    // Like every table in this method, it links to another row only through a
                    // plain PID column; no FOREIGN KEY constraint is declared anywhere here.
                    dbSQL = "CREATE TABLE UserGroup (ID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, PID INTEGER);";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("Training"))
                {
                    writeLog("  Need to create Training table");
                    // DEFAULT values such as SoftwareVersion 1000 and RLVSpeedFactor 1.0 apply
                    // only to INSERTs that omit the column. Rows in an existing Training table are
                    // untouched because the table is not recreated.
                    dbSQL = "CREATE TABLE Training (ID INTEGER PRIMARY KEY AUTOINCREMENT, PID INTEGER, GUID TEXT, SyncVersion INTEGER DEFAULT 0, Created TEXT, ";
                    dbSQL += "Distance REAL, Duration INTEGER, EnergyUse REAL, Strokes INTEGER, Name TEXT, DeviceID INTEGER, CourseID TEXT, CourseType INTEGER, ";
                    dbSQL += "WithPWC INTEGER, StepHeight INTEGER, StepWidth INTEGER, TargetPulse INTEGER, MaxPulse INTEGER, ResultMode INTEGER, ";
                    dbSQL += "PWCResult REAL, UserWeight REAL, UserAge INTEGER, ";
                    dbSQL += "RecoveryAvailable INTEGER, RecoveryStartPulse INTEGER, RecoveryEndPulse INTEGER, ";
                    dbSQL += "RecoveryDifference INTEGER, RecoveryNote REAL, realisticCalculation INTEGER, PowerFactor INTEGER, ";
                    dbSQL += "UseGeoCoord INTEGER, GearSet INTEGER, UseAutoPower INTEGER, RaceDatabaseID INTEGER, ";
                    dbSQL += "StartPosition REAL DEFAULT -1, TargetPosition REAL DEFAULT -1, WithIPN INTEGER DEFAULT 0, SoftwareVersion INTEGER DEFAULT 1000, ";
                    dbSQL += "UploadedToTalvaTix INTEGER DEFAULT 0, DeviceKI TEXT DEFAULT '', DeviceCA TEXT DEFAULT '', CreatedUTC TEXT, DeviceSN TEXT DEFAULT '', ";
                    dbSQL += "DeviceVE INTEGER DEFAULT 0, FunctionalThresholdPower INTEGER DEFAULT 0, FunctionalThresholdPowerTest INTEGER DEFAULT 0, RLVSpeedFactor REAL DEFAULT 1.0, ";
                    dbSQL += "HeadwindDirection REAL DEFAULT -1, HeadwindSpeed REAL DEFAULT -1, RouteStartPointID INTEGER DEFAULT -1,RouteEndPointID INTEGER DEFAULT -1 ";
                    dbSQL += ");";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("TrainingData"))
                {
                    writeLog("  Need to create TrainingData table");
                    // TrainingData rows are tied to another row only through PID, which the
                    // TrainingData_PID index below covers.
                    dbSQL = "CREATE TABLE TrainingData (ID INTEGER PRIMARY KEY AUTOINCREMENT, PID INTEGER, ";
                    dbSQL += "PointInTime INTEGER, Distance REAL, Speed REAL, Power REAL, BrakeLevel INTEGER, Energy REAL, Grade REAL, ";
                    dbSQL += "RPM REAL, Pulse REAL, Gear INTEGER, PulsePercent REAL, Strokes INTEGER, AvPower REAL, ";
                    dbSQL += "MaxPower REAL, StrokesPerMinute INTEGER, CoordX REAL, CoordY REAL, ";
                    dbSQL += "GeoCoordX REAL, GeoCoordY REAL, Height REAL, ";
                    dbSQL += "WithPulseArea INTEGER, PulseAreaMin REAL, PulseAreaMax REAL, WithMaxPulse INTEGER, MaxPulse REAL, ";
                    dbSQL += "WithRPMArea INTEGER, RPMAreaMin REAL, RPMAreaMax REAL, AutoPower INTEGER, RangeType INTEGER, InShadow INTEGER DEFAULT 0, TargetPower INTEGER DEFAULT 0 ";
                    dbSQL += ");";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("Configuration"))
                {
                    writeLog("  Need to create Configuration table");
                    // The VERSION row is inserted only in the branch that creates this table. An
                    // existing Configuration table keeps whatever version it already stores, even
                    // if CURRENT_DB_VERSION differs.
                    dbSQL = "CREATE TABLE Configuration (ID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, type INTEGER, ";
                    // Value has NUMERIC affinity, so a bound double with no fractional part is
                    // stored as an integer; for example, 3.0 would be kept as 3.
                    dbSQL += "Value NUMERIC);";
                    execQuery(dbSQL);

                    dbSQL = "INSERT INTO Configuration (Name, type, Value) VALUES ('VERSION',?,?)";
                    // Parameters are bound here by zero-based index: 0 takes the type and 1 takes
                    // Value. If PrepareCommand returns null, the table is left with no VERSION row
                    // and nothing reports it.
                    SQLPreparedCommand cmd = sqlCon.PrepareCommand(dbSQL);
                    if (cmd != null)
                    {
                        cmd.BindIntValue(0, VALUETYPE_FLOAT);
                        cmd.BindDoubleValue(1, CURRENT_DB_VERSION);
                        cmd.Execute();
                        cmd.Dispose();
                    }
                }

                if (!existingTables.Contains("CourseInfo"))
                {
                    writeLog("  Need to create CourseInfo table");
                    // The column named User is an ordinary INTEGER column that shares its name
                    // with the User table but declares no reference to it. It gets its own index,
                    // CourseInfo_User, below.
                    dbSQL = "CREATE TABLE CourseInfo (ID INTEGER PRIMARY KEY AUTOINCREMENT, User INTEGER, CourseID TEXT, ";
                    dbSQL += "LastUse TEXT, Finished INTEGER, LastPoint INTEGER, LastTime INTEGER, LastTraining INTEGER, LastUseUTC TEXT);";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("TrainingCoolDown"))
                {
                    writeLog("  Need to create TrainingCoolDown table");
                    dbSQL = "CREATE TABLE TrainingCoolDown (ID INTEGER PRIMARY KEY AUTOINCREMENT, PID INTEGER, Start INTEGER, ";
                    dbSQL += "End INTEGER, Title TEXT, Color INTEGER);";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("UserView"))
                {
                    writeLog("  Need to Create UserView table");
                    // Opacity defaults to 1.0 for rows inserted without it. The other layout
                    // columns have no default and read back NULL when omitted.
                    dbSQL = "CREATE TABLE UserView (ID INTEGER PRIMARY KEY AUTOINCREMENT, PID INTEGER, ViewMode INTEGER, ";
                    dbSQL += "ElementType INTEGER, LineHeight REAL, LineNum INTEGER, ColNum INTEGER, ColWidth REAL, Visible INTEGER, Opacity REAL DEFAULT 1.0);";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("UserStatusView"))
                {
                    writeLog("  Need to create UserStatusView table");
                    dbSQL = "CREATE TABLE UserStatusView (ID INTEGER PRIMARY KEY AUTOINCREMENT, PID INTEGER, Position INTEGER, ElementType INTEGER, Visible INTEGER);";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("ContinuedTraining"))
                {
                    writeLog("  Need to create ContinuedTraining table");
                    dbSQL = "CREATE TABLE ContinuedTraining (ID INTEGER PRIMARY KEY AUTOINCREMENT, PID INTEGER, Created TEXT, StartIndex INTEGER, StartDistance REAL, CreatedUTC TEXT);";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("TrainingNotice"))
                {
                    writeLog("  Need to create TrainingNotice Table");
                    // A BLOB declared type gives the column no affinity, so each Notice value
                    // keeps the storage class it was bound with and is not converted.
                    dbSQL = "CREATE TABLE TrainingNotice (ID INTEGER PRIMARY KEY AUTOINCREMENT, PID INTEGER, Notice BLOB);";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("TrackLangStrings"))
                {
                    writeLog("  Need to create TrackLangStrings table");
                    dbSQL = "CREATE TABLE TrackLangStrings (ID INTEGER PRIMARY KEY AUTOINCREMENT, TrackID INTEGER, LangID INTEGER, Name TEXT, Comment1 TEXT, Comment2 TEXT, VirtualDirectory TEXT);";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("Tracks"))
                {
                    writeLog("  Need to create Tracks table");
                    // The AUTOINCREMENT key here is TrackID, not ID. TrackLangStrings carries a
                    // TrackID column that is indexed below for lookups against this table.
                    dbSQL = "CREATE TABLE Tracks (TrackID INTEGER PRIMARY KEY AUTOINCREMENT, CourseID INTEGER, UserID INTEGER, Name TEXT, Type INTEGER, Length REAL, Comment1 TEXT, Comment2 TEXT, ";
                    dbSQL += "Country TEXT, FilePath TEXT, StartX REAL, StartY REAL, Modified TEXT, OnlineCourse INTEGER, VirtualDirectory TEXT, Customizable INTEGER, HasRLV INTEGER, ";
                    dbSQL += "MinGrade REAL, MaxGrade REAL, HeightDiff REAL, HeightUp REAL, HeightDown REAL, GUID TEXT, RLVVideoName TEXT DEFAULT '');";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("TrainingStats"))
                {
                    writeLog("  Need to create TrainingStats table");
                    // There is no ID column or declared primary key, so SQLite's implicit rowid is
                    // the only row identity. Nothing in the schema prevents two rows with the same
                    // PID.
                    dbSQL = "CREATE TABLE TrainingStats (PID INTEGER, Duration INTEGER, Distance REAL, EnergyUse REAL, Strokes INTEGER, ";
                    dbSQL += "Power_Avg REAL, Power_Max REAL, Power_Min REAL, ";
                    dbSQL += "BrakeLevel_Avg INTEGER, BrakeLevel_Max INTEGER, BrakeLevel_Min INTEGER, ";
                    dbSQL += "AvPower_Avg REAL, AvPower_Max INTEGER, AvPower_Min INTEGER, ";
                    dbSQL += "MaxPower_Avg REAL, MaxPower_Max INTEGER, MaxPower_Min INTEGER, ";
                    dbSQL += "Speed_Avg REAL, Speed_Max REAL, Speed_Min REAL, ";
                    dbSQL += "Grade_Avg REAL, Grade_Max REAL, Grade_Min REAL, ";
                    dbSQL += "RPM_Avg REAL, RPM_Max REAL, RPM_Min REAL, ";
                    dbSQL += "SPM_Avg REAL, SPM_Max INTEGER, SPM_Min INTEGER, ";
                    dbSQL += "Pulse_Avg REAL, Pulse_Max REAL, Pulse_Min REAL, ";
                    dbSQL += "Gear_Avg REAL, Gear_Max REAL, Gear_Min REAL, ";
                    dbSQL += "Height_Avg REAL, Height_Max REAL, Height_Min REAL, ";
                    dbSQL += "AutoPower_Avg REAL, AutoPower_Max REAL, AutoPower_Min REAL, ";
                    dbSQL += "NormalizedPower REAL";
                    dbSQL += ");";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("UserWeight"))
                {
                    writeLog("  Need to create UserWeight table");
                    dbSQL = "CREATE TABLE UserWeight (ID INTEGER PRIMARY KEY AUTOINCREMENT, PID INTEGER, Time TEXT, Weight REAL, TimeUTC TEXT);";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("IPNTestResult"))
                {
                    writeLog("  Need to create IPNTestResult table");
                    dbSQL = "CREATE TABLE IPNTestResult (ID INTEGER PRIMARY KEY AUTOINCREMENT, PID INTEGER, PulseResult INTEGER, BF INTEGER, ";
                    dbSQL += "PowerResult INTEGER, ChainType INTEGER, LastSlot INTEGER, TestAfter12Weeks INTEGER, RandomSeed INTEGER DEFAULT 0);";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("UserTrainingSettings"))
                {
                    writeLog("  Need to create UserTrainingSettings table");
                    // Some fragments end with a comma and no space, which SQLite accepts.
                    // MinimumPower defaults to 25 and StartWithLastValue to 0 for inserts that
                    // omit them.
                    dbSQL = "CREATE TABLE UserTrainingSettings (ID INTEGER PRIMARY KEY AUTOINCREMENT, PID INTEGER, ";
                    dbSQL += "MaxPulseOn INTEGER, MaxPulseValue INTEGER, TargetDurationOn INTEGER, TargetDuration INTEGER, ";
                    dbSQL += "TargetDistanceOn INTEGER, TargetDistance REAL, TargetEnergyOn INTEGER, TargetEnergy INTEGER,";
                    dbSQL += "TargetPulseValue INTEGER, ShowTargetPulseArea INTEGER, MaxTargetPulse INTEGER, MinTargetPulse INTEGER,";
                    dbSQL += "ShowTargetRPMArea INTEGER, MaxTargetRPM INTEGER, MinTargetRPM INTEGER, CoolDownTarget INTEGER,";
                    dbSQL += "PlayMaxPulseSound INTEGER, MaxPulseSoundFile TEXT, StartPower INTEGER, StartSpeed REAL, StartBrakeLevel INTEGER, MaxSpeed REAL,";
                    dbSQL += "MaxPitch REAL, ShowPulseZones INTEGER, RecoveryAfterTraining INTEGER, MinimumPower INTEGER DEFAULT 25, StartWithLastValue INTEGER DEFAULT 0);";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("UserZones"))
                {
                    writeLog("  Need to create UserZones table");
                    dbSQL = "CREATE TABLE UserZones (ID INTEGER PRIMARY KEY AUTOINCREMENT, PID INTEGER, ";
                    dbSQL += "Number INTEGER, Name TEXT, Show INTEGER, Color INTEGER, Minimum REAL, Maximum REAL);";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("DeleteTrainingQueue"))
                {
                    writeLog("  Need to create DeleteTrainingQueue table");
                    dbSQL = "CREATE TABLE DeleteTrainingQueue (ID INTEGER PRIMARY KEY AUTOINCREMENT, PID INTEGER, ";
                    dbSQL += "GUID TEXT);";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("TrackSync"))
                {
                    writeLog("  Need to create TrackSync table");
                    dbSQL = "CREATE TABLE TrackSync (ID INTEGER PRIMARY KEY AUTOINCREMENT, PID INTEGER, CourseID INTEGER, GUID TEXT, Version INTEGER, Modified TEXT, Deleted INTEGER);";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("PortalTracks"))
                {
                    writeLog("  Need to create PortalTracks table");
                    // CourseID is INTEGER PRIMARY KEY without AUTOINCREMENT, which makes it the
                    // rowid itself. Inserting a CourseID that already exists fails on the key, and
                    // when an insert omits it, SQLite picks a value above the current largest.
                    dbSQL = "CREATE TABLE PortalTracks (CourseID INTEGER PRIMARY KEY, AuthorID INTEGER, AuthorUsername TEXT, ";
                    dbSQL += "AuthorTeamID INTEGER, AuthorTeamShortName TEXT, Title TEXT, Type INTEGER, Length REAL, ";
                    dbSQL += "Description TEXT, DownloadURL TEXT, StartX REAL, StartY REAL, TitleEN TEXT, DescriptionEN TEXT, ";
                    dbSQL += "Country TEXT, HeightDiff REAL, MaxGrade REAL, MinGrade REAL, HasRLV INTEGER, CountryUID INTEGER, ";
                    dbSQL += "CountryISO2 TEXT, CountryISO3 TEXT, CountryISONr INTEGER, CountryParentTrISONr INTEGER, CountryCapital TEXT, ";
                    dbSQL += "CountryShortEN TEXT, CountryShortDE TEXT, HeightUp REAL, HeightDown REAL, HasMap INTEGER, GUID TEXT, Changed TEXT, ";
                    dbSQL += "RLVVideoName TEXT DEFAULT '');";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("Themes"))
                {
                    writeLog("  Need to create Themes table");
                    dbSQL = "CREATE TABLE Themes (ID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT);";
                    execQuery(dbSQL);
                }

                if (!existingTables.Contains("ThemeColors"))
                {
                    writeLog("  Need to create ThemeColors table");
                    // ThemeColors rows refer to other rows only through PID, which gets the
                    // ThemeColors_PID index at the end of this method.
                    dbSQL = "CREATE TABLE ThemeColors (ID INTEGER PRIMARY KEY AUTOINCREMENT, PID INTEGER, Name TEXT, Color INTEGER);";
                    execQuery(dbSQL);
                }

                // The check runs after the CREATE statements but against the names read before
                // them. It is true only when the database started with no user tables, or when the
                // name query returned null; for example, a database holding only Training leaves
                // the flag untouched. The flag is never cleared here, so a value set earlier stays
                // true.
                if (existingTables.Count == 0)
                {
                    createdNew = true;
                }

                // The table names are no longer needed, so the same list is emptied and refilled
                // with index names.
                existingTables.Clear();

                // Index

                // Get all index names
                rs = sqlCon.SelectQuery("SELECT name FROM sqlite_master WHERE name not like 'sqlite_%' AND type = 'index'");
                // The same filter excludes the indexes SQLite creates itself, whose names start
                // with sqlite_autoindex, and the same null handling applies: a null result makes
                // every index below be attempted.
                if (rs != null)
                {
                    while (!rs.Eof())
                    {
                        existingTables.Add(rs.GetTextField(0));
                        rs.NextRow(0);
                    }
                    rs.Dispose();
                }

                writeLog("Create Index");

                String sqlIndex = "";

                // Each index covers a single column and none is UNIQUE, so duplicate values stay
                // allowed and lookups on that column are faster. CREATE INDEX fails if its table
                // is missing, which is why this section runs after the table section.
                if (!existingTables.Contains("Training_PID"))
                {
                    writeLog("  Need to create Training_PID index");
                    sqlIndex = "CREATE INDEX Training_PID ON Training (PID);";
                    execQuery(sqlIndex);
                }

                if (!existingTables.Contains("TrainingData_PID"))
                {
                    writeLog("  Need to create TrainingData_PID index");
                    sqlIndex = "CREATE INDEX TrainingData_PID ON TrainingData (PID);";
                    execQuery(sqlIndex);
                }

                // CourseInfo gets two separate single-column indexes, one on User and one on
                // CourseID, rather than one composite index. A query filtering on both columns can
                // use only one of them as its search key.
                if (!existingTables.Contains("CourseInfo_User"))
                {
                    writeLog("  Need to create CourseInfo_User index");
                    sqlIndex = "CREATE INDEX CourseInfo_User ON CourseInfo (User);";
                    execQuery(sqlIndex);
                }

                if (!existingTables.Contains("CourseInfo_CourseID"))
                {
                    writeLog("  Need to create CourseInfo_CourseID index");
                    sqlIndex = "CREATE INDEX CourseInfo_CourseID ON CourseInfo (CourseID);";
                    execQuery(sqlIndex);
                }

                if (!existingTables.Contains("TrainingCoolDown_PID"))
                {
                    writeLog("  Need to create TrainingCoolDown_PID index");
                    sqlIndex = "CREATE INDEX TrainingCoolDown_PID ON TrainingCoolDown (PID);";
                    execQuery(sqlIndex);
                }

                if (!existingTables.Contains("ContinuedTraining_PID"))
                {
                    writeLog("  Need to create ContinuedTraining_PID index");
                    sqlIndex = "CREATE INDEX ContinuedTraining_PID ON ContinuedTraining (PID);";
                    execQuery(sqlIndex);
                }

                if (!existingTables.Contains("TrainingNotice_PID"))
                {
                    writeLog("  Need to create TrainingNotice_PID index");
                    sqlIndex = "CREATE INDEX TrainingNotice_PID ON TrainingNotice (PID);";
                    execQuery(sqlIndex);
                }

                if (!existingTables.Contains("TrackLangStrings_TrackID"))
                {
                    writeLog("  Need to create TrackLangStrings_TrackID index");
                    sqlIndex = "CREATE INDEX TrackLangStrings_TrackID ON TrackLangStrings (TrackID);";
                    execQuery(sqlIndex);
                }

                // Tracks is likewise indexed twice, on CourseID and on GUID, so lookups by either
                // value avoid scanning the whole table.
                if (!existingTables.Contains("Tracks_CourseID"))
                {
                    writeLog("  Need to create Tracks_CourseID index");
                    sqlIndex = "CREATE INDEX Tracks_CourseID ON Tracks (CourseID);";
                    execQuery(sqlIndex);
                }

                if (!existingTables.Contains("Tracks_GUID"))
                {
                    writeLog("  Need to create Tracks_GUID index");
                    sqlIndex = "CREATE INDEX Tracks_GUID ON Tracks (GUID);";
                    execQuery(sqlIndex);
                }

                if (!existingTables.Contains("TrainingStats_PID"))
                {
                    writeLog("  Need to create TrainingStats_PID index");
                    sqlIndex = "CREATE INDEX TrainingStats_PID ON TrainingStats (PID);";
                    execQuery(sqlIndex);
                }

                if (!existingTables.Contains("IPNTestResult_PID"))
                {
                    writeLog("  Need to create IPNTestResult_PID index");
                    sqlIndex = "CREATE INDEX IPNTestResult_PID ON IPNTestResult (PID);";
                    execQuery(sqlIndex);
                }

                if (!existingTables.Contains("UserTrainingSettings_PID"))
                {
                    writeLog("  Need to create UserTrainingSettings_PID index");
                    sqlIndex = "CREATE INDEX UserTrainingSettings_PID ON UserTrainingSettings (PID);";
                    execQuery(sqlIndex);
                }

                // This is the last index. All 14 index names are checked independently, so a
                // database that already has some of them only gets the missing ones.
                if (!existingTables.Contains("ThemeColors_PID"))
                {
                    writeLog("  Need to create ThemeColors_PID index");
                    sqlIndex = "CREATE INDEX ThemeColors_PID ON ThemeColors (PID);";
                    execQuery(sqlIndex);
                }
            }
        }
    }
}
