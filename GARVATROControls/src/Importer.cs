/*
 * Reads training files in zip, XML, TCX, HRM and FIT formats into ImportItem objects, then writes
 * the chosen ones into a user's training records. LoadFiles clears the current items and parses
 * each file on a background task. Results go onto the UI thread through the Dispatcher into the
 * ImportItems collection, which is guarded by a mutex, and the Done event is raised at the end.
 * DoImportToUser later copies each importable item into the shared DB.Instance on another
 * background task, then raises Done again. XML and zip exports are parsed into a temporary
 * in-memory database; the other formats are turned into a Training plus a list of TrainingData
 * points.
 */
using GARVATRO.Database;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using WMGeo;
using PELLERIX.Common;
using PELLERIX.Trace;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO.Controls
{
    /// <summary>
    /// Dispose clears and disposes every item and then releases the mutex, so the instance must not
    /// be used after Dispose.
    /// </summary>
    public class Importer : DependencyObject, IDisposable
    {
        /// <summary>
        /// The default in the metadata is a single collection shared by every instance, which is
        /// why the constructor assigns a fresh collection to each importer.
        /// </summary>
        public static readonly DependencyProperty ImportItemsProperty =
                DependencyProperty.Register("ImportItems", typeof(ObservableCollection<ImportItem>), typeof(Importer), new PropertyMetadata(new ObservableCollection<ImportItem>()));
        public ObservableCollection<ImportItem> ImportItems
        {
            get { return (ObservableCollection<ImportItem>)GetValue(ImportItemsProperty); }
            set { SetValue(ImportItemsProperty, value); }
        }

        /// <summary>
        /// Guards ImportItems between Clear and the adds that are marshalled from the loading task.
        /// </summary>
        private Mutex _itemsMutex = new Mutex();

        private TraceChannel tracer = new TraceChannel("FIT");
        public Importer()
        {
            ImportItems = new ObservableCollection<ImportItem>();
        }
        /// <summary>
        /// Items are disposed before the mutex, because Clear still needs the mutex.
        /// </summary>
        public void Dispose()
        {
            Clear();

            _itemsMutex.Dispose();
        }

        /// <summary>
        /// Disposes each item before emptying the list, so items must not be used after a Clear.
        /// </summary>
        public void Clear()
        {
            _itemsMutex.WaitOne();
            foreach (ImportItem iItem in ImportItems)
                iItem.Dispose();

            ImportItems.Clear();
            _itemsMutex.ReleaseMutex();
        }

        /// <summary>
        /// Must be called on the UI thread, because Clear touches the bound collection directly.
        /// Files are parsed in list order and unreadable or unsupported files are skipped.
        /// </summary>
        public void LoadFiles(List<string> filenames)
        {
            this.Clear();

            // Parsing runs off the UI thread. Each add is queued with BeginInvoke, so Done can be
            // raised before the last queued add has run.
            Task.Factory.StartNew(() =>
                {
                    foreach (var filename in filenames)
                    {
                        ImportItem i = this.Import(filename);
                        if (i != null)
                        {
                            this.Dispatcher.BeginInvoke(new Action(() => { _itemsMutex.WaitOne(); ImportItems.Add(i); _itemsMutex.ReleaseMutex(); }));
                        }
                    }
                    Helper.callDelegate(_doneEvent, this, null);
                });
        }

        /// <summary>
        /// Raised both when loading ends and when importing to a user ends, always from a
        /// background thread.
        /// </summary>
        private EventHandler _doneEvent;
        public event EventHandler Done
        {
            add
            {
                _doneEvent += value;
            }
            remove
            {
                _doneEvent -= value;
            }
        }
        /// <summary>
        /// Snapshots ImportItems on the calling thread, so the background task never walks the
        /// observable collection while it may change.
        /// </summary>
        public void DoImportToUser(User u)
        {
            List<ImportItem> items = new List<ImportItem>(ImportItems);
            Task.Factory.StartNew(() => {
                ImportToUser(u, items);
                Helper.callDelegate(_doneEvent, this, null);
            });
        }

        /// <summary>
        /// Handles items one at a time. An exception is traced and only skips the item that threw.
        /// Items that cannot be imported, items without a Training, and a null or invalid user are
        /// passed over without a message.
        /// </summary>
        private void ImportToUser(User u, List<ImportItem> items)
        {
            foreach (var _item in items)
            {
                try
                {
                    if (_item.CanImport && u != null && u.Valid && _item.Training != null)
                    {
                        // Builds a copy of the parsed training that is bound to the main database,
                        // then imports it under its own name and creation time for the user.
                        Training training = new Training(_item.Training, DB.Instance);
                        training.import(training.Name, training.Created, u);
                        // XML and zip items were read into a temporary database, so their points,
                        // continuous values, cool-down values and IPN data are copied from that
                        // Training. Zip items are also tagged itXML, so they take this branch too.
                        if (_item.ImportType == ImportTypeEnum.itXML || _item.ImportType == ImportTypeEnum.itZippedXML)
                        {
                            training.Notice = _item.Training.Notice;
                            foreach (TrainingData p in _item.Training.getPoints())
                            {
                                TrainingData tmpPoint = new TrainingData(p, DB.Instance);
                                training.addPoint(tmpPoint);
                            }
                            training.setContinuesValues(_item.Training.getContinues());
                            training.setCoolDownValues(_item.Training.getCoolDownValues());
                            // The IPN fields are copied one by one and then saved with updateIPN.
                            if (_item.Training.WithIPN)
                            {
                                training.IPN.BFResult = _item.Training.IPN.BFResult;
                                training.IPN.ChainType = _item.Training.IPN.ChainType;
                                training.IPN.LastSlot = _item.Training.IPN.LastSlot;
                                training.IPN.PowerResult = _item.Training.IPN.PowerResult;
                                training.IPN.PulseResult = _item.Training.IPN.PulseResult;
                                training.IPN.RandomSeed = _item.Training.IPN.RandomSeed;
                                training.IPN.TestAfter12Weeks = _item.Training.IPN.TestAfter12Weeks;
                                training.IPN.TrainingID = _item.Training.IPN.TrainingID;
                                training.updateIPN();
                            }
                        }
                        else
                        {
                            // TCX, HRM and FIT items carry their points in TrainingData. An item
                            // with an empty list gets only the header data from import.
                            if (_item.TrainingData != null && _item.TrainingData.Count > 0)
                            {
                                if (_item.Notice != null)
                                    training.Notice = _item.Notice;
                                foreach (TrainingData p in _item.TrainingData)
                                {
                                    TrainingData tmpPoint = new TrainingData(p, DB.Instance);
                                    training.addPoint(tmpPoint);
                                }
                            }
                        }
                        // Polls every 100 ms until the database's pending work is done, so the
                        // statistics below include the points just added.
                        while (DB.Instance.HasWork)
                            System.Threading.Thread.Sleep(100);

                        DB.Instance.calculateStatistics(false);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine($"Importer::doImportToUser() -> {ex.Message}\r\n{ex.StackTrace}");
                }
            }
        }

        /// <summary>
        /// Chooses a parser by file extension, ignoring case. A null or empty name, a missing file
        /// or an unknown extension returns null. A parser exception is traced and also returns
        /// null.
        /// </summary>
        private ImportItem Import(string filename)
        {
            ImportItem res = null;
            try
            {
                if (filename != null && filename != "")
                {
                    FileInfo f = new FileInfo(filename);
                    if (f.Exists)
                    {
                        if (f.Extension.ToLower() == ".zip")
                        {
                            res = ImportZIP(filename);
                        }
                        else if (f.Extension.ToLower() == ".xml")
                        {
                            res = ImportXML(filename);
                        }
                        else if (f.Extension.ToLower() == ".tcx")
                        {
                            res = ImportTCX(filename);
                        }
                        else if (f.Extension.ToLower() == ".hrm")
                        {
                            res = ImportHRM(filename);
                        }
                        else if (f.Extension.ToLower() == ".fit")
                        {
                            res = ImportFIT(filename);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine($"Importer::Import({filename}): {e.Message}");
            }
            return res;
        }

        /// <summary>
        /// Looks for a KWTDBExport element, loads the first User found under Users into a new
        /// in-memory DB, and takes that user's first training as the item's Training. If the export
        /// has no trainings, CanImport stays false. The reader is closed and disposed here, so
        /// callers must not reuse it.
        /// </summary>
        private void ImportXML(XmlReader reader, ref ImportItem result)
        {
            while (reader.Read())
            {
                if (reader.Name == "KWTDBExport")
                {
                    XmlReader garvatroReader = reader.ReadSubtree();
                    result.Training = null;
                    result.TmpDB = new DB();
                    // The temporary database is kept on the item as TmpDB, because the parsed
                    // Training still refers to it until ImportToUser copies the data.
                    result.TmpDB.DatabaseFilename = ":memory:";
                    result.TmpDB.openDB();
                    if (result.TmpDB.isOpen())
                    {
                        User newUser = null;
                        while (garvatroReader.Read())
                        {
                            if (garvatroReader.Name == "Users")
                            {
                                XmlReader XUserReader = garvatroReader.ReadSubtree();
                                while (XUserReader.Read())
                                {
                                    if (XUserReader.Name == "User")
                                    {

                                        newUser = new User(result.TmpDB);
                                        newUser.fromXML(XUserReader.ReadSubtree());

                                        // Only the first User element is read; any further users
                                        // in the export are ignored.
                                        break;
                                    }
                                }
                                XUserReader.Close();
                                break;
                            }
                        }
                        garvatroReader.Close();

                        // Waits for the temporary database to finish its pending writes before
                        // reading the user's trainings.
                        while (result.TmpDB.HasWork)
                            System.Threading.Thread.Sleep(100);

                        List<Training> trainings = newUser.Trainings;
                        if (trainings.Count > 0)
                        {
                            result.Training = trainings[0];
                            result.CanImport = true;
                        }
                    }
                }
            }
            reader.Close();
            reader.Dispose();
        }
        private ImportItem ImportXML(string filename)
        {
            ImportItem res = new ImportItem();
            res.ImportType = ImportTypeEnum.itXML;
            res.Filename = filename;
            XmlReader reader = XmlReader.Create(filename);
            this.ImportXML(reader, ref res);
            return res;
        }
        /// <summary>
        /// Expects the archive to hold an entry named content.xml. Its contents are extracted into
        /// memory and run through the same parser as plain XML files. A missing entry throws, and
        /// Import turns that into a null result.
        /// </summary>
        private ImportItem ImportZIP(string filename)
        {
            ImportItem res = new ImportItem();
            res.Filename = filename;
            res.ImportType = ImportTypeEnum.itXML;
            MemoryStream stream = new MemoryStream(); ;
            var zip = Ionic.Zip.ZipFile.Read(filename);
            FileInfo fi = new FileInfo(filename);
            string name = "content.xml";
            // Sizing the stream to the uncompressed length avoids regrowth while extracting.
            // Position is then reset so the reader starts at the first byte.
            stream.Capacity = (int)zip[name].UncompressedSize;
            zip[name].Extract(stream);
            zip.Dispose();
            stream.Position = 0;
            XmlReader reader = XmlReader.Create(stream);
            this.ImportXML(reader, ref res);
            stream.Dispose();
            return res;
        }

        /// <summary>
        /// Reads only the first Activity and its first Lap. The lap supplies the start time,
        /// duration, distance and energy; its Track supplies one TrainingData per Trackpoint.
        /// </summary>
        private ImportItem ImportTCX(string filename)
        {
            ImportItem res = new ImportItem();
            res.ImportType = ImportTypeEnum.itTCX;
            res.Filename = filename;
            XmlDocument xml = new XmlDocument();
            xml.Load(filename);
            if (xml.DocumentElement.Name == "TrainingCenterDatabase")
            {
                Training training = new Training();

                FileInfo f = new FileInfo(filename);
                // The file name without its extension becomes the training name. The same is done
                // for HRM files and as a fallback for FIT files.
                training.Name = f.Name.Substring(0, f.Name.Length - f.Extension.Length);
                training.SoftwareVersion = 601;
                XmlElement activities = Helper.getElement(xml.DocumentElement, "Activities", false);
                XmlElement activity = Helper.getElement(activities, "Activity", false);
                string sport = (activity.Attributes["Sport"] != null ? activity.Attributes["Sport"].Value : "");
                XmlElement lap = Helper.getElement(activity, "Lap", false);
                training.CreatedUTC = Convert.ToDateTime(lap.Attributes["StartTime"].Value);
                training.Duration = (int)Helper.getElementDoubleValue(lap, "TotalTimeSeconds", false);
                // Distances are stored in kilometres. Energy is the Calories value divided by
                // 0.2388, so 500 becomes about 2093.8.
                training.Distance = Helper.getElementDoubleValue(lap, "DistanceMeters", false) / 1000;
                training.EnergyUse = Helper.getElementDoubleValue(lap, "Calories", false) / 0.2388;

                XmlElement track = Helper.getElement(lap, "Track", false);
                List<XmlElement> trackPoints = Helper.getElements(track, "Trackpoint");
                List<TrainingData> arrTrainingData = new List<TrainingData>();
                bool hasPosition = false;
                foreach (XmlElement trackPoint in trackPoints)
                {
                    TrainingData td = new TrainingData();

                    DateTime slotTime = Convert.ToDateTime(Helper.getElementValue(trackPoint, "Time", false));
                    // Each point's time is whole seconds since the lap start. A trackpoint 90.7 s
                    // after the start gets 90.
                    td.PointInTime = (int)(slotTime - training.CreatedUTC).TotalSeconds;

                    XmlElement position = Helper.getElement(trackPoint, "Position", false);
                    if (position != null)
                    {
                        // Point2D takes longitude first and latitude second.
                        td.PositionGeo = new Point2D(Helper.getElementDoubleValue(position, "LongitudeDegrees", false),
                                                          Helper.getElementDoubleValue(position, "LatitudeDegrees", false));
                        hasPosition = true;
                    }

                    td.Height = Helper.getElementDoubleValue(trackPoint, "AltitudeMeters", false);
                    td.Distance = Helper.getElementDoubleValue(trackPoint, "DistanceMeters", false) / 1000;
                    XmlElement heartRateBpm = Helper.getElement(trackPoint, "HeartRateBpm", false);
                    if (heartRateBpm != null)
                        td.Pulse = Helper.getElementIntValue(heartRateBpm, "Value");
                    td.RPM = Helper.getElementIntValue(trackPoint, "Cadence");
                    XmlElement extension = Helper.getElement(trackPoint, "Extensions", false);
                    if (extension != null)
                    {
                        XmlElement TPX = Helper.getElement(extension, "TPX", true);
                        if (TPX != null)
                        {
                            // Speed in the TPX extension is multiplied by 3.6, which turns metres
                            // per second into km/h; 5 becomes 18.
                            td.Speed = Helper.getElementDoubleValue(TPX, "Speed", true) * 3.6;
                            td.Power = Helper.getElementDoubleValue(TPX, "Watts", true);
                        }
                    }
                    arrTrainingData.Add(td);
                }
                res.Notice = Helper.getElementValue(activity, "Notes", false);
                string creator = Helper.getElementValue(activity, "Creator", false);

                // Any trackpoint with a position makes the course a height profile. Without
                // positions, "Running" gives a running course and every other sport gives fitness.
                if (sport == "Biking" && !hasPosition)
                    training.CourseType = CourseTypes.ctFitness;
                else if (sport == "Running" && !hasPosition)
                    training.CourseType = CourseTypes.ctRunning;
                else if (hasPosition)
                    training.CourseType = CourseTypes.ctHeightProfile;
                else
                    training.CourseType = CourseTypes.ctFitness;

                // Importable only when at least one trackpoint was read.
                if (arrTrainingData.Count > 0)
                {
                    res.TrainingData = arrTrainingData;
                    res.Training = training;
                    res.CanImport = true;
                }
            }
            return res;
        }
        /// <summary>
        /// Reads the file line by line. A bracketed header switches the current section, and the
        /// lines that follow are read as Params, Note or HRData. The Trip section's first line
        /// gives the total distance. Samples are kept only when Version is at least 107, and the
        /// start date and time must parse.
        /// </summary>
        private ImportItem ImportHRM(string filename)
        {
            ImportItem res = new ImportItem();
            res.ImportType = ImportTypeEnum.itHRM;
            res.Filename = filename;
            StreamReader reader = new StreamReader(filename, Encoding.ASCII);
            string line = "";

            bool bParams = false;
            bool bNote = false;
            bool bHRData = false;

            Training training = new Training();
            training.SoftwareVersion = 611;
            FileInfo f = new FileInfo(filename);
            training.Name = f.Name.Substring(0, f.Name.Length - f.Extension.Length);
            training.CourseType = CourseTypes.ctFitness;

            List<TrainingData> arrTrainingData = new List<TrainingData>();
            int file_version = 0;
            bool bSpeed = false;
            bool bCadence = false;
            bool bAltitude = false;
            bool bPower = false;
            bool bMPH = false;
            string startDate = "";
            string startTime = "";
            double hrmInterval = 1;
            int timeInSeconds = 0;
            double currentDistance = 0; // in KM

            do
            {
                line = reader.ReadLine();
                // A blank line is skipped, but any non-blank line that does not start with a
                // bracket is treated as content of the current section.
                if (line != "")
                {
                    if (line[0] == '[')
                    {
                        bParams = false;
                        bNote = false;
                        bHRData = false;
                        if (line == "[Params]")
                        {
                            bParams = true;
                        }
                        else if (line == "[Note]")
                        {
                            bNote = true;
                        }
                        else if (line == "[Trip]")
                        {
                            string tmp = reader.ReadLine();
                            // The trip value is divided by 10, and divided again by 0.621 when the
                            // miles flag is set. Because Params is read first, bMPH must already
                            // be known here: 1234 gives 123.4, or about 198.7 in miles mode.
                            training.Distance = Convert.ToInt32(tmp) / 10.0 / (bMPH ? 0.621 : 1);
                        }
                        else if (line == "[HRData]")
                        {
                            bHRData = true;
                        }
                    }
                    else
                    {
                        if (bParams)
                        {
                            string[] parts = line.Split('=');
                            switch (parts[0])
                            {
                                case "Version":
                                    {
                                        file_version = Convert.ToInt32(parts[1]);
                                        break;
                                    }
                                case "SMode":
                                    {
                                        string V = parts[1];
                                        // SMode is read as a string of digit flags. Positions 0 to
                                        // 3 switch on the speed, cadence, altitude and power
                                        // columns, and position 7 switches on miles. Shorter
                                        // values leave every flag off.
                                        if (V.Length >= 9)
                                        {
                                            bSpeed = V[0] == '1';
                                            bCadence = V[1] == '1';
                                            bAltitude = V[2] == '1';
                                            bPower = V[3] == '1';
                                            bMPH = V[7] == '1';
                                        }
                                        break;
                                    }
                                case "Date":
                                    {
                                        startDate = parts[1];
                                        break;
                                    }
                                case "StartTime":
                                    {
                                        startTime = parts[1];
                                        break;
                                    }
                                case "Length":
                                    {
                                        string[] t = parts[1].Split(':');
                                        if (t.Length == 3)
                                        {
                                            string[] x = t[2].Split('.');
                                            // Length is given as h:m:s with optional fractions,
                                            // which are dropped: "01:02:03.4" gives 3723 seconds.
                                            training.Duration = Convert.ToInt32(t[0]) * 3600 + Convert.ToInt32(t[1]) * 60 + Convert.ToInt32(x[0]);
                                        }
                                        break;
                                    }
                                case "Interval":
                                    {
                                        // Sample spacing in seconds. It advances PointInTime and
                                        // scales the distance added by each speed sample.
                                        hrmInterval = Convert.ToInt32(parts[1]);
                                        break;
                                    }
                                case "Weight":
                                    {
                                        training.UserWeight = Convert.ToDouble(parts[1]);
                                        break;
                                    }
                            }
                        }
                        if (bNote)
                        {
                            res.Notice += line;
                        }
                        // Columns are tab-separated and always start with pulse. The optional
                        // columns follow in the fixed order speed, cadence, altitude, power, and n
                        // tracks which one is next, so the SMode flags must match the data.
                        if (bHRData && file_version >= 107)
                        {
                            string[] parts = line.Split('\t');
                            TrainingData td = new TrainingData();
                            td.PointInTime = timeInSeconds;
                            int n = 0;
                            td.Pulse = Convert.ToDouble(parts[n]);
                            n++;
                            if (bSpeed)
                            {
                                // Speed is stored in tenths, so 250 gives 25.0. Each point keeps
                                // the distance reached before it, and with a 1 s interval 25 km/h
                                // then adds about 0.00694 km.
                                td.Speed = Convert.ToDouble(parts[n]) / 10 / (bMPH ? 0.621 : 1);
                                td.Distance = currentDistance;
                                currentDistance += td.Speed * (hrmInterval / 3600);
                                n++;
                            }
                            if (bCadence)
                            {
                                td.RPM = Convert.ToDouble(parts[n]);
                                n++;
                            }
                            if (bAltitude)
                            {
                                td.Height = Convert.ToDouble(parts[n]);
                                n++;
                            }
                            if (bPower)
                            {
                                td.Power = Convert.ToDouble(parts[n]);
                                n++;
                            }
                            timeInSeconds += (int)hrmInterval;
                            arrTrainingData.Add(td);
                        }
                    }
                }
            }
            while (!reader.EndOfStream);

            reader.Close();

            // Created is built from Date, read as year, month and day in its first 4, 2 and 2
            // characters, and from StartTime as h:m:s. Without both, the result is returned with
            // CanImport false.
            string[] d = startTime.Split(':');
            if (d.Length == 3)
            {
                if (startDate.Length >= 8)
                {
                    string[] x = d[2].Split('.');
                    training.Created = new DateTime(Convert.ToInt32(startDate.Substring(0, 4)),
                                                         Convert.ToInt32(startDate.Substring(4, 2)),
                                                         Convert.ToInt32(startDate.Substring(6, 2)),
                                                         Convert.ToInt32(d[0]),
                                                         Convert.ToInt32(d[1]),
                                                         Convert.ToInt32(x[0]));

                    if (file_version >= 107 && arrTrainingData.Count > 0)
                    {
                        res.TrainingData = arrTrainingData;
                        res.Training = training;
                        res.CanImport = true;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Decodes every FIT message through a listener and uses the first session for the header
        /// values. Each record message that passes the HasField(253) check becomes one
        /// TrainingData. The file stream is disposed in the finally block whether decoding succeeds
        /// or throws.
        /// </summary>
        private ImportItem ImportFIT(string filename)
        {
            ImportItem res = new ImportItem();
            res.ImportType = ImportTypeEnum.itFIT;
            res.Filename = filename;
            Dynastream.Fit.Decode decoder = new Dynastream.Fit.Decode();
            FileStream fitSource = null;
            try
            {
                fitSource = File.OpenRead(filename);
                Dynastream.Fit.FitListener fitListener = new Dynastream.Fit.FitListener();
                decoder.MesgEvent += new Dynastream.Fit.MesgEventHandler(fitListener.OnMesg);
                decoder.Read(fitSource);

                Dynastream.Fit.FitMessages messages = fitListener.FitMessages;
                Training training = new Training();
                List<TrainingData> arrTrainingData = new List<TrainingData>();
                Dynastream.Fit.SessionMesg session = messages.SessionMesgs.FirstOrDefault();

                // The sport profile name is preferred; if it is empty the file name without its
                // extension is used instead.
                training.Name = session.GetSportProfileNameAsString();
                if (string.IsNullOrEmpty(training.Name))
                {
                    FileInfo f = new FileInfo(filename);
                    training.Name = f.Name.Substring(0, f.Name.Length - f.Extension.Length);
                }
                training.SoftwareVersion = 621;
                Dynastream.Fit.Sport sport;
                // If the sport cannot be read, cycling is assumed, which leads to a fitness course
                // unless positions are found later.
                try
                {
                    sport = session.GetSport().Value;
                }
                catch (Exception ex)
                {
                    sport = Dynastream.Fit.Sport.Cycling;
                }
                training.CourseType = CourseTypes.ctFitness;
                if (sport == Dynastream.Fit.Sport.Running)
                    training.CourseType = CourseTypes.ctRunning;
                DateTime start = session.GetStartTime().GetDateTime();
                training.CreatedUTC = start;
                training.Duration = (int)Math.Round(session.GetTotalElapsedTime().Value);
                training.Distance = (double)session.GetTotalDistance().Value / 1000;
                training.EnergyUse = session.GetTotalCalories().Value / 0.2388;
                if (messages.UserProfileMesgs.Count > 0)
                {
                    Dynastream.Fit.UserProfileMesg user = messages.UserProfileMesgs.First();
                    if (user.HasField(2))
                        training.UserAge = (int)user.GetAge().Value;
                    if (user.HasField(4))
                        training.UserWeight = user.GetWeight().Value;
                }
                if (messages.SessionMesgs.Count > 0)
                {
                    Dynastream.Fit.SessionMesg session0 = messages.SessionMesgs.First();
                    // Threshold power is taken only when the field is present and its raw value is
                    // not 65535.
                    if (session0.HasField(45))
                        if (session0.GetThresholdPower().Value != 65535)
                            training.FunctionalThresholdPower = (int)session0.GetThresholdPower().Value;
                }
                bool hasPosition = false;
                foreach (Dynastream.Fit.RecordMesg msg in messages.RecordMesgs)
                {
                    if (msg.HasField(253))
                    {
                        TrainingData td = new TrainingData();

                        // Point time is seconds since the session start, rounded to the nearest
                        // whole second.
                        td.PointInTime = (int)Math.Round((msg.GetTimestamp().GetDateTime() - start).TotalSeconds);
                        if (msg.HasField(5))
                            td.Distance = msg.GetDistance().Value / 1000d;
                        if (msg.HasField(0) && msg.HasField(1))
                        {
                            // Each raw position value is divided by 11930465.0 before being passed
                            // to Point2D as longitude and latitude. Any point with both values
                            // marks the course as a height profile below.
                            td.PositionGeo = new Point2D(msg.GetPositionLong().Value / 11930465.0, msg.GetPositionLat().Value / 11930465.0);
                            hasPosition = true;
                        }
                        if (msg.HasField(6))
                            td.Speed = msg.GetSpeed().Value * 3.6;
                        // Enhanced speed and enhanced altitude are checked after the plain fields,
                        // so they win when both are present.
                        if (msg.HasField(73))
                            td.Speed = msg.GetEnhancedSpeed().Value * 3.6;
                        if (msg.HasField(2))
                            td.Height = msg.GetAltitude().Value;
                        if (msg.HasField(78))
                            td.Height = msg.GetEnhancedAltitude().Value;
                        // A raw heart rate or cadence of 255 and a raw power of 65535 are all
                        // stored as 0.
                        if (msg.HasField(3))
                            td.Pulse = msg.GetHeartRate().Value == 255 ? 0 : (int)msg.GetHeartRate().Value;
                        if (msg.HasField(4))
                            td.RPM = msg.GetCadence().Value == 255 ? 0 : (int)msg.GetCadence().Value;
                        if (msg.HasField(9))
                            td.Grade = msg.GetGrade().Value;
                        if (msg.HasField(7))
                            td.Power = msg.GetPower().Value == 65535 ? 0 : (int)msg.GetPower().Value;
                        arrTrainingData.Add(td);
                    }
                }
                if (hasPosition)
                    training.CourseType = CourseTypes.ctHeightProfile;

                if (arrTrainingData.Count > 0)
                {
                    res.TrainingData = arrTrainingData;
                    res.Training = training;
                    res.CanImport = true;
                }
            }
            finally
            {
                if (fitSource != null)
                    fitSource.Dispose();
            }
            return res;
        }
        /// <summary>
        /// Writes one line to the FIT trace channel: the message name, then each field as name and
        /// value. Byte-array values are written as UTF-8 text.
        /// </summary>
        private void traceMsg(Dynastream.Fit.Mesg msg)
        {
            this.tracer.Write(String.Format("{0}; ", msg.Name), Category.Info);
            foreach (var field in msg.Fields)
            {
                this.tracer.Write(String.Format("{0}: ", field.Name), Category.Info);
                var fieldValue = field.GetValue();
                if (fieldValue is byte[])
                    this.tracer.Write(Encoding.UTF8.GetString((byte[])fieldValue, 0, ((byte[])fieldValue).Length), Category.Info);
                else
                    this.tracer.Write(fieldValue.ToString(), Category.Info);
                this.tracer.Write("; ", Category.Info);
            }
            this.tracer.WriteLine("");
        }
    }
}
