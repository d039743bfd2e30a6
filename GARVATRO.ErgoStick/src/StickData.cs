using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using PELLERIX.Common;
using PELLERIX.DAL;

namespace ZendaNix.ErgoStick
{
    /// <summary>
    /// The user's ErgoStick, a removable drive written by the training device. A first-generation
    /// stick (V1) holds the SQLite database ergostick.db at its root: tables stickinfo (stickID,
    /// dbLayout, minDBLayout, creatorRSID), userprofile (one row, columns named as UserProfile's
    /// fields), trainingsession and traininglog. A second-generation stick (V2) holds the folder
    /// ErgoStick with user.xml, one Program{id}.xml per program and one XML file per training
    /// session under Trainings. A stick may hold both.
    /// </summary>
    public class StickData
    {
        public const string DatabaseFileName = "ergostick.db";
        public const string FolderV2 = "ErgoStick";
        public const string UserFileV2 = "user.xml";
        public const string TrainingFolderV2 = "Trainings";

        private static bool initialized;

        private string rootV1;
        private string rootV2;
        private SQLiteConnection db;
        private UserProfile profile;
        private UserProfile profileV2;
        /// <summary>
        /// Which format the last session list came from; markAsImported marks there.
        /// </summary>
        private bool listedV2;

        /// <summary>
        /// Called once at program start, before any profile or card data is created.
        /// </summary>
        public static void initializeStick()
        {
            initialized = true;
        }

        public static bool Initialized
        {
            get { return initialized; }
        }

        /// <summary>
        /// When set, this folder is the only place searched for a stick, instead of the removable
        /// drives.
        /// </summary>
        public static string StickPath { get; set; }

        private static List<string> stickRoots()
        {
            List<string> roots = new List<string>();
            if (StickPath != null)
            {
                roots.Add(StickPath);
                return roots;
            }
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType == DriveType.Removable && drive.IsReady)
                {
                    roots.Add(drive.RootDirectory.FullName);
                }
            }
            return roots;
        }

        #region V1

        /// <summary>
        /// Looks for a V1 stick; a stick found again keeps its open database and profile.
        /// </summary>
        public bool findStick()
        {
            foreach (string root in stickRoots())
            {
                if (File.Exists(Path.Combine(root, DatabaseFileName)))
                {
                    if (root != rootV1)
                    {
                        closeDatabase();
                        profile = null;
                        rootV1 = root;
                    }
                    return true;
                }
            }
            closeDatabase();
            profile = null;
            rootV1 = null;
            return false;
        }

        public DriveInfo stickInfo()
        {
            return (rootV1 != null) ? new DriveInfo(rootV1) : null;
        }

        public bool openDatabase()
        {
            if (db != null && db.IsConnected())
            {
                return true;
            }
            if (rootV1 == null)
            {
                return false;
            }
            db = new SQLiteConnection();
            db.DisableExceptions = true;
            db.SetDatabaseFileName(Path.Combine(rootV1, DatabaseFileName));
            return db.Connect();
        }

        private void closeDatabase()
        {
            if (db != null)
            {
                db.Dispose();
                db = null;
            }
        }

        private SQLDataSet select(string query)
        {
            return openDatabase() ? db.SelectQuery(query) : null;
        }

        private SQLPreparedCommand prepare(string query)
        {
            return openDatabase() ? db.PrepareCommand(query) : null;
        }

        /// <summary>
        /// First column of the first row, 0 when the query gives nothing.
        /// </summary>
        private int selectInt(string query)
        {
            int value = 0;
            SQLDataSet ds = select(query);
            if (ds != null)
            {
                if (!ds.Eof())
                {
                    value = ds.GetIntField(0);
                }
                ds.Dispose();
            }
            return value;
        }

        public int getDBLayout()
        {
            return selectInt("SELECT dbLayout FROM stickinfo");
        }

        public int getMinimumDBLayout()
        {
            return selectInt("SELECT minDBLayout FROM stickinfo");
        }

        public int getStickID()
        {
            return selectInt("SELECT stickID FROM stickinfo");
        }

        /// <summary>
        /// RSID of the device that created the stick, "" when unknown.
        /// </summary>
        public string getCreatorDeviceRSID()
        {
            string rsid = "";
            SQLDataSet ds = select("SELECT creatorRSID FROM stickinfo");
            if (ds != null)
            {
                if (!ds.Eof() && !ds.IsDBNull(0))
                {
                    rsid = ds.GetTextField(0);
                }
                ds.Dispose();
            }
            return rsid;
        }

        /// <summary>
        /// The V1 profile, read once from the userprofile row and then kept. Columns are matched by
        /// name to UserProfile's private fields, unscaled (dsStick); int, string and date
        /// (yyyy-MM-dd) fields are set, other columns and NULLs are skipped. Null without a V1
        /// stick.
        /// </summary>
        public UserProfile getUserProfile()
        {
            if (profile == null && rootV1 != null)
            {
                UserProfile p = new UserProfile(Path.Combine(rootV1, DatabaseFileName), rootV1, false);
                SQLDataSet ds = select("SELECT * FROM userprofile");
                if (ds == null)
                {
                    return null;
                }
                if (!ds.Eof())
                {
                    for (int i = 0; i < ds.ColumnCount(); i++)
                    {
                        FieldInfo field = typeof(UserProfile).GetField(ds.ColumnName(i), BindingFlags.Instance | BindingFlags.NonPublic);
                        if (field == null || ds.IsDBNull(i))
                        {
                            continue;
                        }
                        if (field.FieldType == typeof(int))
                        {
                            field.SetValue(p, ds.GetIntField(i));
                        }
                        else if (field.FieldType == typeof(string))
                        {
                            field.SetValue(p, ds.GetTextField(i));
                        }
                        else if (field.FieldType == typeof(DateTime?))
                        {
                            field.SetValue(p, (DateTime?)DateTime.ParseExact(ds.GetTextField(i), "yyyy-MM-dd", CultureInfo.InvariantCulture));
                        }
                    }
                }
                ds.Dispose();
                profile = p;
            }
            return profile;
        }

        public int getTrainingSessionsCount()
        {
            return selectInt("SELECT COUNT(*) FROM trainingsession");
        }

        /// <summary>
        /// All V1 sessions by start time, without their logs (see getTrainingLog).
        /// </summary>
        public List<TrainingSession> getTrainingSessions()
        {
            listedV2 = false;
            List<TrainingSession> list = new List<TrainingSession>();
            SQLDataSet ds = select("SELECT id, interval, starttime, endtime, distance, transmission, devCode, devCalibration, devSoftware, energy, imported FROM trainingsession ORDER BY starttime");
            if (ds != null)
            {
                while (!ds.Eof())
                {
                    TrainingSession ts = new TrainingSession();
                    ts.ID = ds.GetInt64Field(0);
                    ts.Interval = ds.GetIntField(1);
                    ts.Starttime = ds.GetIntField(2);
                    ts.Endtime = ds.GetIntField(3);
                    ts.Distance = ds.GetIntField(4);
                    ts.Transmission = ds.GetDoubleField(5);
                    ts.DeviceCode = ds.GetTextField(6);
                    ts.DeviceCalibration = ds.GetTextField(7);
                    ts.DeviceSoftware = ds.GetTextField(8);
                    ts.Energy = ds.GetDoubleField(9);
                    ts.IsImported = ds.GetIntField(10) != 0;
                    ts.TrainingLogs = new List<TrainingLog>();
                    list.Add(ts);
                    ds.NextRow();
                }
                ds.Dispose();
            }
            return list;
        }

        /// <summary>
        /// The log rows of one V1 session in recording order.
        /// </summary>
        public List<TrainingLog> getTrainingLog(long id)
        {
            List<TrainingLog> list = new List<TrainingLog>();
            SQLPreparedCommand cmd = prepare("SELECT session, rpm, pulse, power, elevation FROM traininglog WHERE session = ? ORDER BY rowid");
            if (cmd != null)
            {
                cmd.BindInt64Value(0, id);
                SQLDataSet ds = cmd.ExecuteWR();
                while (!ds.Eof())
                {
                    TrainingLog log = new TrainingLog();
                    log.Session = ds.GetInt64Field(0);
                    log.RPM = ds.GetIntField(1);
                    log.Pulse = ds.GetIntField(2);
                    log.Power = ds.GetIntField(3);
                    log.Elevation = ds.GetIntField(4);
                    list.Add(log);
                    ds.NextRow();
                }
                ds.Dispose();
                cmd.Dispose();
            }
            return list;
        }

        private void executeWithID(string query, long id)
        {
            SQLPreparedCommand cmd = prepare(query);
            if (cmd != null)
            {
                cmd.BindInt64Value(0, id);
                cmd.Execute();
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Deletes a V1 session and its log from the stick.
        /// </summary>
        public void deleteTrainingSession(long id)
        {
            executeWithID("DELETE FROM traininglog WHERE session = ?", id);
            executeWithID("DELETE FROM trainingsession WHERE id = ?", id);
        }

        /// <summary>
        /// Marks the session on the stick, in the format whose sessions were listed last.
        /// </summary>
        public void markAsImported(long id)
        {
            if (!listedV2)
            {
                executeWithID("UPDATE trainingsession SET imported = 1 WHERE id = ?", id);
                return;
            }
            foreach (string file in trainingFilesV2())
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                if (Helper.getElementValue(doc.DocumentElement, "id", false) == id.ToString())
                {
                    setText(doc, doc.DocumentElement, "imported", "1");
                    doc.Save(file);
                    break;
                }
            }
        }

        #endregion

        #region V2

        public bool findStickV2()
        {
            foreach (string root in stickRoots())
            {
                string folder = Path.Combine(root, FolderV2);
                if (File.Exists(Path.Combine(folder, UserFileV2)))
                {
                    if (folder != rootV2)
                    {
                        profileV2 = null;
                        rootV2 = folder;
                    }
                    return true;
                }
            }
            profileV2 = null;
            rootV2 = null;
            return false;
        }

        public DriveInfo stickInfoV2()
        {
            return (rootV2 != null) ? new DriveInfo(Path.GetDirectoryName(rootV2)) : null;
        }

        /// <summary>
        /// The V2 profile with its programs, loaded once and then kept, so changes made to it are
        /// saved by its saveToFile. Null without a V2 stick or when user.xml does not load.
        /// </summary>
        public UserProfile getUserProfileV2()
        {
            if (profileV2 == null && rootV2 != null)
            {
                UserProfile p = new UserProfile(Path.Combine(rootV2, UserFileV2), rootV2, true);
                if (p.loadFromFile())
                {
                    profileV2 = p;
                }
            }
            return profileV2;
        }

        /// <summary>
        /// The stickID element of user.xml, 0 without one.
        /// </summary>
        public int getStickIDV2()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(rootV2, UserFileV2));
            return Helper.getElementIntValue(doc.DocumentElement, "stickID");
        }

        private List<string> trainingFilesV2()
        {
            List<string> files = new List<string>();
            string folder = (rootV2 != null) ? Path.Combine(rootV2, TrainingFolderV2) : null;
            if (folder != null && Directory.Exists(folder))
            {
                files.AddRange(Directory.GetFiles(folder, "*.xml"));
                files.Sort(StringComparer.Ordinal);
            }
            return files;
        }

        public int getTrainingSessionsCountV2()
        {
            return trainingFilesV2().Count;
        }

        /// <summary>
        /// All V2 sessions with their logs, in file name order; FileName is the file's path.
        /// </summary>
        public List<TrainingSession> getTrainingSessionsV2()
        {
            listedV2 = true;
            List<TrainingSession> list = new List<TrainingSession>();
            foreach (string file in trainingFilesV2())
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                TrainingSession ts = readTrainingSession(doc.DocumentElement);
                ts.FileName = file;
                list.Add(ts);
            }
            return list;
        }

        public void deleteTrainingSessionV2(string fileName)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        #endregion

        #region training session XML

        /// <summary>
        /// One training element as V2 sticks and cards keep it: id, interval (ms), starttime and
        /// endtime (s), optional startDate (ISO 8601), distance, transmission, deviceCode,
        /// deviceCalibration, deviceSoftware, energy, imported (0/1) and a log element (rpm,
        /// pulse, power, elevation) per sample.
        /// </summary>
        internal static TrainingSession readTrainingSession(XmlElement training)
        {
            TrainingSession ts = new TrainingSession();
            long id;
            long.TryParse(Helper.getElementValue(training, "id", false), NumberStyles.Integer, CultureInfo.InvariantCulture, out id);
            ts.ID = id;
            ts.Interval = Helper.getElementIntValue(training, "interval");
            ts.Starttime = Helper.getElementIntValue(training, "starttime");
            ts.Endtime = Helper.getElementIntValue(training, "endtime");
            string startDate = Helper.getElementValue(training, "startDate", false);
            if (startDate != "")
            {
                ts.StartDateTime = DateTime.Parse(startDate, CultureInfo.InvariantCulture);
            }
            ts.Distance = Helper.getElementIntValue(training, "distance");
            ts.Transmission = Helper.getElementDoubleValue(training, "transmission", false);
            ts.DeviceCode = Helper.getElementValue(training, "deviceCode", false);
            ts.DeviceCalibration = Helper.getElementValue(training, "deviceCalibration", false);
            ts.DeviceSoftware = Helper.getElementValue(training, "deviceSoftware", false);
            ts.Energy = Helper.getElementDoubleValue(training, "energy", false);
            ts.IsImported = Helper.getElementIntValue(training, "imported") != 0;
            ts.TrainingLogs = new List<TrainingLog>();
            foreach (XmlElement e in Helper.getElements(training, "log"))
            {
                TrainingLog log = new TrainingLog();
                log.Session = id;
                log.RPM = Helper.getElementIntValue(e, "rpm");
                log.Pulse = Helper.getElementIntValue(e, "pulse");
                log.Power = Helper.getElementIntValue(e, "power");
                log.Elevation = Helper.getElementIntValue(e, "elevation");
                ts.TrainingLogs.Add(log);
            }
            return ts;
        }

        /// <summary>
        /// Sets the text of parent's child element, adding the element when it is missing.
        /// </summary>
        internal static void setText(XmlDocument doc, XmlElement parent, string name, string value)
        {
            XmlElement e = Helper.getElement(parent, name, false);
            if (e == null)
            {
                e = doc.CreateElement(name);
                parent.AppendChild(e);
            }
            e.InnerText = value;
        }

        #endregion
    }
}
