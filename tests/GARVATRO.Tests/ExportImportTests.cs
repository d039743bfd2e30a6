/*
 * Runs end-to-end checks of the linked GARVATROControls export, import, report and filter code
 * against a real database file that each test creates in its own temporary folder. DB.Instance and
 * DeviceFactory.DeviceList are process-wide, so the constructor points both at test-owned data and
 * Dispose restores them. Most tests follow the same order: build a training through NewRide or
 * addPoint, call Drain so the database's background work lands, then export, import or build
 * report data and compare values. Import runs the importer's two worker steps one after the other
 * and waits for its Done event after each. The System.Windows types declared after the test class
 * supply the WPF members the linked sources call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using GARVATRO.Controls;
using GARVATRO.Database;
using GARVATRO.Device;
using Xunit;
using static GARVATRO.Tests.TestDB;

namespace GARVATRO.Tests
{
    /// <summary>
    /// GARVATROControls' Exporter and Importer (and ExportOption, ImportItem, TrainingDataFilter,
    /// ReportPWCData, ReportSingleData with the ChartData it reads beside them) are compiled
    /// into this project from GARVATROControls' own source files:
    /// Exporter and Importer are WPF DependencyObjects and read the application's resources, and
    /// WPF does not run on Linux. The few WPF members these files use are provided at the end of
    /// this file (values kept per object, the dispatcher runs a delegate at once, the
    /// application resources are GARVATRORes' strings, brushes draw nothing). ControlsModel is
    /// GARVATROControls' own, from GARVATROControls.dll.
    /// </summary>
    [Collection("DB.Instance")]
    public class ExportImportTests : IDisposable
    {
        /// <summary>
        /// Temporary folder named with a fresh GUID, so parallel or leftover runs never share
        /// files; it holds the database and every exported or written test file.
        /// </summary>
        private readonly string dir;
        private readonly DB db;
        /// <summary>
        /// Device list that was active before this test, put back by Dispose because several tests
        /// replace DeviceFactory.DeviceList.
        /// </summary>
        private readonly GARVATRO.DeviceList.DeviceList oldDevices;
        private readonly User user;

        /// <summary>
        /// The collection attribute keeps these tests from running alongside others that use
        /// DB.Instance, since the constructor repoints that single instance at this test's own
        /// database file.
        /// </summary>
        public ExportImportTests()
        {
            dir = Path.Combine(Path.GetTempPath(), "garvatro-export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            db = DB.Instance;
            // Close runs before DatabaseFilename changes, so openDB opens the new file in this
            // folder.
            Close(db);
            db.DatabaseFilename = Path.Combine(dir, "trainings.db");
            db.openDB();
            user = NewUser("Rider");

            // device 7 is a bike ergometer (class type 2 = dtErgoMeter)
            oldDevices = DeviceFactory.DeviceList;
            // Device 7 is the only device in the list, so every training here uses DeviceID 7.
            DeviceFactory.DeviceList = new GARVATRO.DeviceList.DeviceList(new MemoryStream(Encoding.ASCII.GetBytes(
                "[Class C120]\nType=2\n[Device 7]\nName=C120\nClass=C120\n")));
            // The linked WPF sources look up their strings through Application.Current, so it must
            // be set before any Exporter, Importer or report is built.
            System.Windows.Application.Current = ControlsResources.Application;
        }

        /// <summary>
        /// Restores state in reverse of the constructor; the database is closed before
        /// Directory.Delete removes the folder that holds its file.
        /// </summary>
        public void Dispose()
        {
            DeviceFactory.DeviceList = oldDevices;
            Close(db);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Polls HasWork every 10 ms for at most 500 rounds, about 5 s, then sleeps 20 ms more; it
        /// never fails, so a database still busy after the limit only shows up as a later assertion
        /// failure.
        /// </summary>
        private void Drain()
        {
            for (int i = 0; i < 500 && db.HasWork; i++)
                Thread.Sleep(10);
            Thread.Sleep(20);
        }

        /// <summary>
        /// Creates a user under the database root; tests use a second user as the import target so
        /// the result can be told apart from the source training.
        /// </summary>
        private User NewUser(string name)
        {
            User u = new User();
            u.create(name, db.getRoot());
            return u;
        }

        /// <summary>
        /// A 10 s ride on device 7: 36 km/h, 10 m per second, power 150..240 W, pulse 120..129,
        /// cadence 80..89.
        /// </summary>
        private Training NewRide(User u)
        {
            Training t = new Training();
            t.Duration = 10;
            t.Distance = 0.1;
            t.EnergyUse = 1000;
            t.DeviceID = 7;
            t.UserWeight = 75;
            t.UserAge = 40;
            t.import("Ride", new DateTime(2021, 3, 5, 18, 30, 0, DateTimeKind.Local), u);
            // Point i has power 150 + 10 i, so point 3 is 180 W and the average over 0..9 is 195
            // W; distance 0.01 i km and energy 100 i.
            for (int i = 0; i < 10; i++)
            {
                TrainingData d = new TrainingData();
                d.PointInTime = i;
                d.Power = 150 + 10 * i;
                d.Pulse = 120 + i;
                d.RPM = 80 + i;
                d.Speed = 36;
                d.Distance = 0.01 * i;
                d.Energy = 100 * i;
                t.addPoint(d);
            }
            // Points are written in the background, so statistics are only computed after a Drain,
            // and a second Drain waits for those results.
            Drain();
            db.calculateStatistics(false);
            Drain();
            return t;
        }

        /// <summary>
        /// Runs one export of a single training and asserts that Export reports success; it returns
        /// the exporter's Filename, which the tests then read or import.
        /// </summary>
        private string Export(Training t, ExportTypeEnum type, string name)
        {
            Exporter exporter = new Exporter();
            exporter.Trainings = new List<Training> { t };
            exporter.ExportType = type;
            exporter.Filename = Path.Combine(dir, name);
            Assert.True(exporter.Export());
            return exporter.Filename;
        }

        /// <summary>
        /// Loads the files as the import dialog does and imports what can be imported into u; both
        /// steps run on a worker and end with Done.
        /// </summary>
        private List<ImportItem> Import(User u, params string[] files)
        {
            // The same AutoResetEvent serves both steps: each WaitOne consumes one Done signal, so
            // the second wait needs a second Done from DoImportToUser.
            using (Importer importer = new Importer())
            using (AutoResetEvent done = new AutoResetEvent(false))
            {
                importer.ImportItems = new System.Collections.ObjectModel.ObservableCollection<ImportItem>();
                importer.Done += (s, e) => done.Set();
                importer.LoadFiles(files.ToList());
                Assert.True(done.WaitOne(10000));
                // The list is copied after loading and before importing, so the returned items
                // show what the load step found.
                List<ImportItem> items = importer.ImportItems.ToList();
                importer.DoImportToUser(u);
                Assert.True(done.WaitOne(10000));
                Drain();
                return items;
            }
        }

        /// <summary>
        /// Compares point by point in order, with counts first; doubles are compared to 3 decimal
        /// places, and the flag only decides whether Energy is compared too.
        /// </summary>
        private static void AssertSamePoints(Training expected, Training actual, bool heightAndEnergy)
        {
            List<TrainingData> e = expected.getPoints();
            List<TrainingData> a = actual.getPoints();
            Assert.Equal(e.Count, a.Count);
            for (int i = 0; i < e.Count; i++)
            {
                Assert.Equal(e[i].PointInTime, a[i].PointInTime);
                Assert.Equal(e[i].Power, a[i].Power, 3);
                Assert.Equal(e[i].Pulse, a[i].Pulse, 3);
                Assert.Equal(e[i].RPM, a[i].RPM, 3);
                Assert.Equal(e[i].Speed, a[i].Speed, 3);
                Assert.Equal(e[i].Distance, a[i].Distance, 3);
                if (heightAndEnergy)
                    Assert.Equal(e[i].Energy, a[i].Energy, 3);
            }
        }

        /// <summary>
        /// Fails unless the user has exactly one training, which also proves an import did not add
        /// duplicates.
        /// </summary>
        private Training OnlyTraining(User u)
        {
            List<Training> trainings = u.Trainings;
            Assert.Single(trainings);
            return trainings[0];
        }

        [Fact]
        public void ExportsCsvWithTheCheckedColumns()
        {
            Training t = NewRide(user);
            string file = Export(t, ExportTypeEnum.etCSV, "ride.csv");

            string[] lines = File.ReadAllLines(file);
            Assert.Contains("Name;Rider, ", lines);
            // Power summary row reads average 195, maximum 240, minimum 150 from the ride's points
            // 150..240 W.
            Assert.Contains(lines, l => l.StartsWith("Power (W);195;240;150"));
            // bike ergometer, fitness course: no grade, gear, height or areas
            Assert.Contains("Time;Power (W);Distance (km);Speed (km/h);Energy (kJ);Cadence (rpm);Pulse (bpm);Pulse (%)", lines);
            // Point 3 traced through NewRide: 180 W, 0.03 km, 36 km/h, 300 kJ, 83 rpm, 123 bpm;
            // the decimals are formatted with the current culture, because the exporter writes the
            // culture's decimal separator.
            Assert.Equal(string.Format(CultureInfo.CurrentCulture, "00:00:03;180;{0:F1};{1:F1};300;83;123;0", 0.03, 36.0), lines.Last(l => l.StartsWith("00:00:03")));
        }

        [Fact]
        public void TcxRoundTrip()
        {
            Training t = NewRide(user);
            string file = Export(t, ExportTypeEnum.etTCX, "ride.tcx");
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            // The exported activity sport reflects the ergometer device class given to device 7.
            Assert.Equal("Biking", doc.GetElementsByTagName("Activity")[0].Attributes["Sport"].Value);

            User other = NewUser("Other");
            List<ImportItem> items = Import(other, file);
            Assert.Equal(ImportTypeEnum.itTCX, Assert.Single(items).ImportType);
            Training imported = OnlyTraining(other);
            // CreatedUTC rather than Created is compared, since the start time goes into the TCX
            // file as UTC.
            Assert.Equal(t.CreatedUTC, imported.CreatedUTC);
            Assert.Equal(10, imported.Duration);
            Assert.Equal(0.1, imported.Distance, 3);
            Assert.Equal(GARVATRO.Database.Common.CourseType.ctFitness, imported.CourseType);
            AssertSamePoints(t, imported, false);
        }

        [Fact]
        public void HrmRoundTrip()
        {
            Training t = NewRide(user);
            string file = Export(t, ExportTypeEnum.etHRM, "ride.hrm");
            // The SMode flag string in the exported header is checked verbatim.
            Assert.Contains("SMode=111111100", File.ReadAllLines(file));

            User other = NewUser("Other");
            Assert.Equal(ImportTypeEnum.itHRM, Assert.Single(Import(other, file)).ImportType);
            Training imported = OnlyTraining(other);
            Assert.Equal(t.Created, imported.Created);
            Assert.Equal(10, imported.Duration);
            Assert.Equal(75, imported.UserWeight);
            // [Trip] holds the distance in tenths: 0.1 km
            Assert.Equal(0.1, imported.Distance, 3);
            // HRM rows carry no distance: it is summed from speed and interval
            AssertSamePoints(t, imported, false);
        }

        [Fact]
        public void FitRoundTrip()
        {
            // FIT is a binary format, so only the round trip is checked, not the file contents.
            Training t = NewRide(user);
            string file = Export(t, ExportTypeEnum.etFIT, "ride.fit");

            User other = NewUser("Other");
            Assert.Equal(ImportTypeEnum.itFIT, Assert.Single(Import(other, file)).ImportType);
            Training imported = OnlyTraining(other);
            Assert.Equal(t.CreatedUTC, imported.CreatedUTC);
            Assert.Equal(10, imported.Duration);
            Assert.Equal(0.1, imported.Distance, 3);
            // energy travels as whole kcal
            Assert.InRange(imported.EnergyUse, 998, 1002);
            Assert.Equal(40, imported.UserAge);
            Assert.Equal(75, imported.UserWeight, 3);
            AssertSamePoints(t, imported, false);
        }

        [Fact]
        public void XmlAndZipRoundTrip()
        {
            // XML and zipped XML come from the same training; each is imported into its own user
            // so both results can be compared with the source.
            Training t = NewRide(user);
            string xml = Export(t, ExportTypeEnum.etXML, "ride.xml");
            string zip = Export(t, ExportTypeEnum.etZippedXML, "ride.zip");

            User fromXml = NewUser("FromXml");
            Assert.True(Assert.Single(Import(fromXml, xml)).CanImport);
            User fromZip = NewUser("FromZip");
            Assert.True(Assert.Single(Import(fromZip, zip)).CanImport);

            foreach (User u in new[] { fromXml, fromZip })
            {
                Training imported = OnlyTraining(u);
                Assert.Equal("Ride", imported.Name);
                Assert.Equal(t.Created, imported.Created);
                Assert.Equal(t.EnergyUse, imported.EnergyUse, 3);
                // These formats keep Energy on every point, so the stricter comparison is used.
                AssertSamePoints(t, imported, true);
            }
        }

        // A FIT record with a position makes the training an outdoor (height profile) one; the
        // position is read from semicircles.
        [Fact]
        public void FitWithPositionsImportsAsHeightProfile()
        {
            Training t = NewRide(user);
            t.CourseType = GARVATRO.Database.Common.CourseType.ctHeightProfile;
            t.update();
            // The points are read before export so their count can be compared after the outdoor
            // import.
            List<TrainingData> points = t.getPoints();
            Drain();
            string file = Export(t, ExportTypeEnum.etFIT, "outdoor.fit");

            User other = NewUser("Other");
            Import(other, file);
            Training imported = OnlyTraining(other);
            Assert.Equal(GARVATRO.Database.Common.CourseType.ctHeightProfile, imported.CourseType);
            Assert.Equal(points.Count, imported.getPoints().Count);
        }

        // Files the importer cannot read stay out of the list (an XML export cut short inside its
        // training too, within the time limit of Import); a known type without points is listed
        // but not importable, and nothing is imported from it.
        [Fact]
        public void UnreadableFilesAreNotImported()
        {
            string xml = File.ReadAllText(Export(NewRide(NewUser("Sender")), ExportTypeEnum.etXML, "ride.xml"));
            string cut = Path.Combine(dir, "cut.xml");
            // Keeps everything up to 40 characters past the first training element, so the file
            // breaks off inside the training.
            File.WriteAllText(cut, xml.Substring(0, xml.IndexOf("<Training>") + 40));
            string unknown = Path.Combine(dir, "notes.txt");
            File.WriteAllText(unknown, "no training");
            string broken = Path.Combine(dir, "broken.fit");
            File.WriteAllBytes(broken, new byte[] { 14, 0x20, 0, 0, 0, 0, 0, 0 });
            string empty = Path.Combine(dir, "empty.hrm");
            // A parsable HRM header with no sample rows, the one file expected to be listed.
            File.WriteAllText(empty, "[Params]\nVersion=107\nSMode=000000000\nDate=20210305\nStartTime=18:30:00.0\n");

            // The unreadable files come first and the listed one last, so the single item also
            // shows the order of files does not decide what is kept.
            List<ImportItem> items = Import(user, unknown, broken, cut, empty);
            ImportItem item = Assert.Single(items);
            Assert.Equal(empty, item.Filename);
            Assert.False(item.CanImport);
            Assert.Empty(user.Trainings);
        }

        [Fact]
        public void PwcReportDataTakesThePulseOfEachStep()
        {
            Training t = new Training();
            t.DeviceID = 7;
            t.StepWidth = 2;
            t.StepHeight = 25;
            t.ResultMode = GARVATRO.Database.Common.PWCResultMode.rm170;
            t.import("PWC", new DateTime(2021, 3, 5, 18, 30, 0), user);
            // 2 minutes rest, then 25 W more every 2 minutes; one point each 30 s
            for (int i = 0; i < 16; i++)
            {
                // Point i sits at 30 i seconds; power is 0 for i 0..3, then 25, 50 and 75 W for
                // each following group of four.
                TrainingData d = new TrainingData();
                d.PointInTime = i * 30;
                d.Power = i < 4 ? 0 : 25 * (i / 4);
                d.Pulse = 80 + 5 * i;
                d.RPM = 60;
                t.addPoint(d);
            }
            Drain();

            // Pulse 80 + 5 i at points 0, 4, 8 and 12 gives the step pulses 80, 100, 120 and 140,
            // at minutes 0, 2, 4 and 6.
            ReportPWCData data = new ReportPWCData(t);
            // The list holds 17 entries, but from the fifth on the minute entries are blank, as
            // the check of index 4 shows.
            Assert.Equal(17, data.MinuteValues.Count);
            Assert.Equal(new[] { "0", "2", "4", "6" }, data.MinuteValues.Take(4));
            Assert.Equal(new[] { "80", "100", "120", "140" }, data.PulseValues.Take(4));
            Assert.Equal("", data.MinuteValues[4]);
            // The first non-zero step is 25 W, the value at points 4..7.
            Assert.Equal(25, data.StartPower);
            Assert.Equal(60, data.AvRPM);
            Assert.Equal("PWC 170", data.ResultMode);
        }

        // The single-session report takes its range areas and continuations from the evaluation
        // chart data: a hill from 2 s to the first sprint point, a sprint to the last point, and
        // the continuation at the first point that reaches its start distance.
        [Fact]
        public void ReportSingleDataTakesRangesAndContinuations()
        {
            Training t = new Training();
            t.DeviceID = 7;
            t.import("Hills", new DateTime(2021, 3, 5, 18, 30, 0), user);
            for (int i = 0; i < 8; i++)
            {
                TrainingData d = new TrainingData { PointInTime = i, Power = 100 + 10 * i, Pulse = 120, RPM = 80, Speed = 36, Distance = 0.01 * i };
                // Points 0 and 1 have no range, points 2..4 are hill and 5..7 sprint.
                d.RangeType = (int)(i < 2 ? GARVATRO.Database.Common.RangeTypes.rtNone : i < 5 ? GARVATRO.Database.Common.RangeTypes.rtHill : GARVATRO.Database.Common.RangeTypes.rtSprint);
                t.addPoint(d);
                // The continuation is added after point 3 has been stored, which is the point the
                // report is expected to tie it to.
                if (i == 3)
                {
                    Drain();
                    t.addContinues();
                }
            }
            Drain();

            // ReportSingleData reads users from the shared ControlsModel, so the user is added
            // only for the duration of the check and removed in finally.
            ControlsModel.Instance.Users.Add(user);
            try
            {
                ReportSingleData data = new ReportSingleData(t);
                Assert.Equal(2, data.Ranges.Count);
                AreaData hill = data.Ranges[0], sprint = data.Ranges[1];
                // Hill power average is (120 + 130 + 140) / 3 = 130 and sprint (150 + 160 + 170) /
                // 3 = 160; the hill ends at 5, where the sprint starts.
                Assert.Equal(("Hill", 2.0, 5.0, 130.0), (hill.Usage, hill.StartX, hill.EndX, hill.Power.Average));
                Assert.Equal(("Sprint", 5.0, 7.0, 160.0), (sprint.Usage, sprint.StartX, sprint.EndX, sprint.Power.Average));
                // Hill distance is 0.05 - 0.02 = 0.03 km, from the distances at points 5 and 2.
                Assert.Equal(0.03, hill.Distance, 6);
                TrainingContinuation c = Assert.Single(data.Continuations);
                Assert.Equal(3, c.PointInTime);
                Assert.Equal("km", c.DistanceUnit);
                Assert.Equal("Fitness", data.CourseType);
            }
            finally
            {
                ControlsModel.Instance.Users.Remove(user);
            }
        }

        // The report's climb sums only the rises between height samples: 100, 105, 103, 110
        // gives 5 + 7.
        [Fact]
        public void ReportTrainingDataSumsClimbFromZero()
        {
            Training t = new Training();
            t.DeviceID = 7;
            t.CourseType = GARVATRO.Database.Common.CourseType.ctHeightProfile;
            t.import("Climb", new DateTime(2021, 3, 5, 18, 30, 0), user);
            // Rises 100 to 105 add 5, the drop to 103 adds nothing, 103 to 110 adds 7: total 12.
            double[] heights = { 100, 105, 103, 110 };
            for (int i = 0; i < heights.Length; i++)
                t.addPoint(new TrainingData { PointInTime = i, Power = 100, Distance = 0.01 * i, Height = heights[i] });
            Drain();

            Assert.Equal(12, new ReportTrainingData(t).SumHeightUp, 6);
        }

        // Pulse zones count seconds: the two samples of each second are averaged into one value,
        // so seconds 0 and 1 (100 and 150 bpm, max pulse 170) fall half in each zone; second 2
        // has no pulse and counts in none.
        [Fact]
        public void ChartDataZonesGroupRawSamplesBySecond()
        {
            Training t = new Training();
            t.DeviceID = 7;
            t.import("Zones", new DateTime(2021, 3, 5, 18, 30, 0), user);
            int[] pulses = { 100, 100, 150, 150, 0, 0 };
            for (int i = 0; i < pulses.Length; i++)
                t.addPoint(new TrainingData { PointInTime = i / 2, Power = 100, Distance = 0.01 * i, Pulse = pulses[i] });
            Drain();

            // The zone list belongs to the shared ControlsModel, so the two zones added here are
            // cleared in finally; Clear empties the whole list.
            List<GARVATRO.DataModel.ZoneConfig> zones = ControlsModel.Instance.ZoneConfig;
            zones.Add(new GARVATRO.DataModel.ZoneConfig { Name = "Easy", ZonePulseMin = 0, ZonePulseMax = 0.7 });
            zones.Add(new GARVATRO.DataModel.ZoneConfig { Name = "Hard", ZonePulseMin = 0.7, ZonePulseMax = 1 });
            try
            {
                // With pulse 100 over 170 about 0.59 and 150 over 170 about 0.88, second 0 lands
                // in Easy and second 1 in Hard, giving 50 % each.
                ChartData data = new ChartData(t);
                data.calculateZones();
                Assert.Equal(new[] { "Easy (50.0 %)", "Hard (50.0 %)" }, data.TrainingZones.Select(z => z.Label));
            }
            finally
            {
                zones.Clear();
            }
        }

        // Without any user the continuation keeps the stored distance, in km.
        [Fact]
        public void ChartDataPlacesContinuationWithoutUser()
        {
            // No user is added to ControlsModel here, unlike the single-session report test.
            Training t = new Training();
            t.DeviceID = 7;
            t.import("Continued", new DateTime(2021, 3, 5, 18, 30, 0), user);
            for (int i = 0; i < 6; i++)
            {
                t.addPoint(new TrainingData { PointInTime = i, Power = 100, Distance = 0.01 * i });
                if (i == 3)
                {
                    Drain();
                    t.addContinues();
                }
            }
            Drain();

            TrainingContinuation c = Assert.Single(new ChartData(t).Continuations);
            Assert.Equal((3.0, "km"), (c.PointInTime, c.DistanceUnit));
        }

        /// <summary>
        /// A V2 stick in a folder (as ErgoStickTests writes one) with one session of three samples
        /// at 1 s on device SH1X (factor 4), imported as TrainingSessionControl does.
        /// </summary>
        [Fact]
        public void ImportsStickSessionAsTrainingWithPoints()
        {
            // Builds the V2 folder layout under the temporary folder, with the names taken from
            // StickData so they match what findStickV2 looks for.
            string folder = Path.Combine(dir, "stick", ZendaNix.ErgoStick.StickData.FolderV2);
            Directory.CreateDirectory(Path.Combine(folder, ZendaNix.ErgoStick.StickData.TrainingFolderV2));
            // Weight is written in tenths: 805 becomes the 80.5 kg checked below.
            File.WriteAllText(Path.Combine(folder, ZendaNix.ErgoStick.StickData.UserFileV2), "<user><name>Bert</name><weight>805</weight></user>");
            File.WriteAllText(Path.Combine(folder, ZendaNix.ErgoStick.StickData.TrainingFolderV2, "0001.xml"),
                "<training><id>1</id><interval>1000</interval><starttime>100</starttime><endtime>1900</endtime>" +
                "<startDate>2024-03-05T10:15:00</startDate><distance>12345</distance><transmission>360</transmission>" +
                "<deviceCode>SH1X</deviceCode><energy>4.2</energy><imported>0</imported>" +
                "<log><rpm>60</rpm><pulse>110</pulse><power>100</power><elevation>0</elevation></log>" +
                "<log><rpm>80</rpm><pulse>120</pulse><power>200</power><elevation>0</elevation></log>" +
                "<log><rpm>80</rpm><pulse>130</pulse><power>200</power><elevation>0</elevation></log></training>");
            // Replaces the device list with one that maps the session's device code SH1X to device
            // 7 with KJFactor 4; Dispose restores the original list.
            DeviceFactory.DeviceList = new GARVATRO.DeviceList.DeviceList(new MemoryStream(Encoding.ASCII.GetBytes(
                "[Class C120]\nType=2\n[Device 7]\nName=C120\nClass=C120\nRSID=SH1X\nKJFactor=4\n")));

            // StickPath is static, so it is redirected only around findStickV2 and restored in
            // finally.
            ZendaNix.ErgoStick.StickData.initializeStick();
            ZendaNix.ErgoStick.StickData stick = new ZendaNix.ErgoStick.StickData();
            string oldPath = ZendaNix.ErgoStick.StickData.StickPath;
            ZendaNix.ErgoStick.StickData.StickPath = Path.Combine(dir, "stick");
            try
            {
                Assert.True(stick.findStickV2());
            }
            finally
            {
                ZendaNix.ErgoStick.StickData.StickPath = oldPath;
            }
            // The import reads the data source type and current stick from the shared
            // ControlsModel; both are saved and restored in finally.
            ControlsModel model = ControlsModel.Instance;
            GARVATRO.Controls.DataSourceType oldType = model.DataSourceType;
            ZendaNix.ErgoStick.StickData oldStick = model.CurrentStickData;
            model.DataSourceType = GARVATRO.Controls.DataSourceType.dstStickV2;
            model.CurrentStickData = stick;
            try
            {
                TrainingSessionImport.ImportTrainings(stick.getTrainingSessionsV2(), user, "Stick {0}", null);
                Drain();
            }
            finally
            {
                model.DataSourceType = oldType;
                model.CurrentStickData = oldStick;
            }

            Training t = OnlyTraining(user);
            // Duration 1800 is endtime 1900 minus starttime 100; the name uses the format with the
            // device name C120.
            Assert.Equal(("Stick C120", 400, 7, "SH1X", 1800, 80.5), (t.Name, t.SoftwareVersion, t.DeviceID, t.DeviceKI, t.Duration, t.UserWeight));
            // 0.1 + 0.133 km and (100 + 200) W * 4 * 1 s; the last sample adds nothing
            Assert.Equal(0.2333, t.Distance, 4);
            // Energy (100 + 200) W times factor 4 times 1 s is 1200, stored as 1.2.
            Assert.Equal(1.2, t.EnergyUse, 4);
            List<TrainingData> points = t.getPoints();
            Assert.Equal(new[] { 0, 1, 2 }, points.Select(p => p.PointInTime));
            // Speed follows the rpm of each sample, 60 then 80 and 80.
            Assert.Equal(new[] { 360.0, 480.0, 480.0 }, points.Select(p => p.Speed));
            Assert.Equal(new[] { 110.0, 120.0, 130.0 }, points.Select(p => p.Pulse));
            // Point energy runs 0, 100 x 4 = 400 as 0.4, then 0.4 + 200 x 4 / 1000 = 1.2.
            Assert.Equal(new[] { 0.0, 0.4, 1.2 }, points.Select(p => Math.Round(p.Energy, 4)));
            Assert.Equal(0.2333, points[2].Distance, 4);
            // The session is marked imported after a successful import.
            Assert.True(Assert.Single(stick.getTrainingSessionsV2()).IsImported);
        }

        [Fact]
        public void FilterAveragesSamplesOfOneSecond()
        {
            List<TrainingData> points = new List<TrainingData>();
            // Second 1 has three samples and second 2 has two.
            foreach (var (time, power) in new[] { (0, 100.0), (1, 100.0), (1, 110.0), (1, 120.0), (2, 200.0), (2, 220.0) })
                points.Add(new TrainingData { PointInTime = time, Power = power });

            TrainingDataFilter filter = new TrainingDataFilter(points);
            filter.AverageFilteringOneSec();
            Assert.Equal(new[] { 0, 1, 2 }, filter.Data.Select(p => p.PointInTime));
            // Averages per second: 100, (100 + 110 + 120) / 3 = 110, (200 + 220) / 2 = 210.
            Assert.Equal(new[] { 100.0, 110.0, 210.0 }, filter.Data.Select(p => p.Power));
            // The filter leaves the list it was given at six points.
            Assert.Equal(6, points.Count);

            // the gauss filter over +-2 s evens out a single peak and keeps a flat line
            List<TrainingData> line = Enumerable.Range(0, 9).Select(i => new TrainingData { PointInTime = i, Power = i == 4 ? 300 : 100 }).ToList();
            // Nine points of 100 W with one 300 W peak at second 4.
            filter = new TrainingDataFilter(line);
            filter.FilterByTime(2);
            // Point 0 lies beyond the 2 s window of the peak, so it stays 100.
            Assert.Equal(100, filter.Data[0].Power, 3);
            // The peak is spread over its neighbours, so it ends strictly between the flat level
            // and its own value.
            Assert.InRange(filter.Data[4].Power, 101, 299);
        }
    }

    /// <summary>
    /// The strings of GARVATRORes' dictionary (copied beside the tests) as the application
    /// resources of the linked GARVATROControls sources.
    /// </summary>
    internal static class ControlsResources
    {
        /// <summary>
        /// Built once on first use of the class and reused by every test through
        /// Application.Current.
        /// </summary>
        public static readonly System.Windows.Application Application = Load();

        /// <summary>
        /// Reads GARVATROControls.xaml from the test output folder and copies each String element
        /// into the resources under its x:Key; other element kinds in the dictionary are skipped.
        /// </summary>
        private static System.Windows.Application Load()
        {
            System.Windows.Application app = new System.Windows.Application();
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(AppContext.BaseDirectory, "GARVATROControls.xaml"));
            // The key attribute is looked up in the XAML namespace, matching how x:Key is written
            // in the file.
            foreach (XmlElement e in doc.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "String"))
                app.Resources[e.GetAttribute("Key", "http://schemas.microsoft.com/winfx/2006/xaml")] = e.InnerText;
            return app;
        }
    }
}

namespace System.Windows
{
    // The WPF members that GARVATROControls' linked Exporter, Importer and ExportOption and PELLERIX.Chart's linked chart files use.

    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    /// <summary>
    /// Holds the default value and the optional change callback of one dependency property.
    /// </summary>
    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null) { }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; }
        public PropertyChangedCallback PropertyChangedCallback { get; }
    }

    public struct DependencyPropertyChangedEventArgs
    {
        public DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public DependencyProperty Property { get; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    public sealed class DependencyProperty
    {
        /// <summary>
        /// Read by DependencyObject for the default value and the change callback.
        /// </summary>
        internal PropertyMetadata Metadata;

        /// <summary>
        /// Does nothing; any metadata passed here is not stored.
        /// </summary>
        public void OverrideMetadata(Type forType, PropertyMetadata typeMetadata) { }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType)
        {
            return Register(name, propertyType, ownerType, null);
        }

        /// <summary>
        /// Without metadata the default is a new instance of a value type (0 for int, false for
        /// bool) or null for a reference type; given metadata is kept as is, its own default
        /// included.
        /// </summary>
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            object def = propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null;
            return new DependencyProperty { Metadata = metadata ?? new PropertyMetadata(def) };
        }
    }

    public class DependencyObject
    {
        /// <summary>
        /// Values set on this object only; properties never set fall back to their metadata
        /// default.
        /// </summary>
        private readonly Collections.Generic.Dictionary<DependencyProperty, object> values = new Collections.Generic.Dictionary<DependencyProperty, object>();

        /// <summary>
        /// Each object has its own dispatcher, which runs delegates at once on the calling thread.
        /// </summary>
        public Threading.Dispatcher Dispatcher { get; } = new Threading.Dispatcher();

        public object GetValue(DependencyProperty dp)
        {
            object v;
            return values.TryGetValue(dp, out v) ? v : dp.Metadata.DefaultValue;
        }

        /// <summary>
        /// The value is always stored, but the callback runs only when it differs from the previous
        /// value: for an int property with default 0, SetValue(0) raises nothing and SetValue(5)
        /// raises 0 to 5.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            object old = GetValue(dp);
            values[dp] = value;
            if (!Equals(old, value))
                OnPropertyChanged(new DependencyPropertyChangedEventArgs(dp, old, value));
        }

        /// <summary>
        /// Calls the callback registered in the property's metadata, if any.
        /// </summary>
        protected virtual void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property.Metadata.PropertyChangedCallback != null)
                e.Property.Metadata.PropertyChangedCallback(this, e);
        }
    }

    /// <summary>
    /// Resource lookup by key; a missing key gives null instead of an exception.
    /// </summary>
    public class ResourceDictionary
    {
        private readonly Collections.Generic.Dictionary<object, object> items = new Collections.Generic.Dictionary<object, object>();

        public object this[object key]
        {
            get { object v; return items.TryGetValue(key, out v) ? v : null; }
            set { items[key] = value; }
        }
    }

    public class Application
    {
        /// <summary>
        /// Static and settable; the test constructor sets it to ControlsResources.Application.
        /// </summary>
        public static Application Current { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        /// <summary>
        /// Runs the delegate synchronously through DynamicInvoke, so work meant for a UI thread
        /// completes before BeginInvoke returns and its exceptions arrive wrapped in
        /// TargetInvocationException.
        /// </summary>
        public void BeginInvoke(Delegate method, params object[] args)
        {
            method.DynamicInvoke(args);
        }
    }
}

namespace System.Windows.Media
{
    // The brush members that GARVATROControls' linked ChartData and ReportSingleData and PELLERIX.Chart's linked chart files name.
    public class Brush
    {
        public void Freeze() { }
    }

    /// <summary>
    /// The color passed in is not kept, so these brushes carry no color.
    /// </summary>
    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { }
    }

    public struct Color
    {
        public byte A, R, G, B;
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        /// <summary>
        /// Alpha is always 255, fully opaque.
        /// </summary>
        public static Color FromRgb(byte r, byte g, byte b) { return FromArgb(255, r, g, b); }
    }

    public static class Colors
    {
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color Lime { get { return Color.FromArgb(255, 0, 255, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
    }

    public static class Brushes
    {
        public static readonly SolidColorBrush LightGray = new SolidColorBrush(Color.FromArgb(255, 211, 211, 211));
        public static readonly SolidColorBrush Black = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
        public static readonly SolidColorBrush White = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        public static readonly SolidColorBrush Lime = new SolidColorBrush(Color.FromArgb(255, 0, 255, 0));
        public static readonly SolidColorBrush Red = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
        public static readonly SolidColorBrush Green = new SolidColorBrush(Color.FromArgb(255, 0, 128, 0));
        public static readonly SolidColorBrush Gray = new SolidColorBrush(Color.FromArgb(255, 128, 128, 128));
        /// <summary>
        /// Only this brush has alpha 0.
        /// </summary>
        public static readonly SolidColorBrush Transparent = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
    }
}

namespace Infragistics
{
    /// <summary>
    /// An observable collection of brushes, with nothing added.
    /// </summary>
    public class BrushCollection : System.Collections.ObjectModel.ObservableCollection<System.Windows.Media.Brush> { }
}
