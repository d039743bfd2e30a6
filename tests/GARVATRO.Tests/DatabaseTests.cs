/*
 * Tests for the database layer, in three parts. The first class drives a raw SQLiteConnection on
 * an in-memory store. DatabaseTests points the shared DB.Instance at a fresh temporary file for
 * each test, builds users, trainings, themes and sync rows through the helpers, and checks results
 * by reloading them or by reading the file directly with Scalar. Many writes go through a
 * background queue, so tests call Drain before they read. TestDB supplies Drain and Close: Drain
 * polls HasWork and then briefly takes ConnectionMutex, and Close drains before it closes under
 * that mutex.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using GARVATRO.Database;
using PELLERIX.BinaryPCL;
using PELLERIX.DAL;
using Xunit;
using static GARVATRO.Tests.TestDB;

namespace GARVATRO.Tests
{
    /// <summary>
    /// DB.Instance and MapDB.Instance are process-wide singletons: every test class that uses them
    /// joins this collection so they never run at the same time.
    /// </summary>
    [CollectionDefinition("DB.Instance", DisableParallelization = true)]
    public class DBInstanceCollection { }

    /// <summary>
    /// Uses only a private in-memory connection, not the shared DB, so it needs no collection.
    /// </summary>
    public class SQLiteConnectionTests
    {
        [Fact]
        public void FailingStatementReportsSQLitesMessage()
        {
            using (SQLiteConnection con = new SQLiteConnection())
            {
                // ":memory:" is SQLite's name for a private in-memory database that is gone once
                // the connection closes.
                con.SetDatabaseFileName(":memory:");
                Assert.True(con.Connect());
                // By default a failing statement throws, and the exception message carries
                // SQLite's own error text.
                SQLiteException e = Assert.Throws<SQLiteException>(() => con.ExecCommand("ALTER TABLE Missing ADD COLUMN X INTEGER"));
                Assert.Contains("no such table: Missing", e.Message);

                // With exceptions off, the same kind of failure returns null instead, and the text
                // stays readable through GetLastErrorMessage.
                con.DisableExceptions = true;
                Assert.Null(con.SelectQuery("SELECT X FROM Missing"));
                Assert.Contains("no such table: Missing", con.GetLastErrorMessage());
            }
        }

        [Fact]
        public void ABlobIsBoundWithTheGivenLength()
        {
            using (SQLiteConnection con = new SQLiteConnection())
            {
                con.SetDatabaseFileName(":memory:");
                Assert.True(con.Connect());
                SQLPreparedCommand cmd = con.PrepareCommand("SELECT length(?)");
                // Only the first 2 of the 4 bytes are bound to parameter 0, so SQLite's length()
                // returns 2, not the array length.
                cmd.BindBlobValue(0, new byte[] { 1, 2, 3, 4 }, 2);
                SQLDataSet ds = cmd.ExecuteWR();
                Assert.Equal(2, ds.GetIntField(0));
                // Neither object sits in a using block, so both are disposed here, before the
                // connection is disposed at the end of the block.
                ds.Dispose();
                cmd.Dispose();
            }
        }
    }

    /// <summary>
    /// Each test opens DB.Instance on a new temporary file and closes it afterwards.
    /// </summary>
    [Collection("DB.Instance")]
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// A unique path for each test. xUnit builds a new instance per test, so tests never share
        /// a store file.
        /// </summary>
        private readonly string file;
        private readonly DB db;

        /// <summary>
        /// The constructor closes the shared instance (draining its queue first), then reopens it
        /// on this test's empty file. That is why isDBNew is true at the start of each test.
        /// </summary>
        public DatabaseTests()
        {
            file = Path.Combine(Path.GetTempPath(), "garvatro-db-" + Guid.NewGuid().ToString("N") + ".db");
            db = DB.Instance;
            Close(db);
            db.DatabaseFilename = file;
            db.openDB();
        }

        /// <summary>
        /// Close drains queued writes and waits for any in-flight one, so the file is deleted only
        /// after nothing more is written to it.
        /// </summary>
        public void Dispose()
        {
            Close(db);
            File.Delete(file);
        }

        /// <summary>
        /// Reads the first column of the first row through a separate connection that bypasses DB.
        /// It returns null for no rows, a string for text, and a double otherwise, so an integer
        /// column compares as, for example, 200.0. Callers drain first so queued writes are already
        /// in the file.
        /// </summary>
        private static object Scalar(string dbFile, string sql)
        {
            using (SQLiteConnection con = new SQLiteConnection())
            {
                con.SetDatabaseFileName(dbFile);
                con.Connect();
                SQLDataSet ds = con.SelectQuery(sql);
                object v = ds.Eof() ? null : (ds.ColumnType(0) == SQLDataTypes.sqlDTText ? (object)ds.GetTextField(0) : ds.GetDoubleField(0));
                ds.Dispose();
                return v;
            }
        }

        /// <summary>
        /// Sends a written message through its bytes, as the sync service does.
        /// </summary>
        private static BinMsgIOV2 Reread(BinMsgIOV2 written)
        {
            // Builds a fresh reader over the written bytes and resets it, so reading starts at the
            // beginning rather than where the writer stopped.
            BinMsgIOV2 msg = new BinMsgIOV2();
            msg.initReader();
            msg.setBuffer(written.getBuffer(false));
            msg.reset();
            return msg;
        }

        private User NewUser(string name)
        {
            // New users are created directly in the root group.
            UserGroup g = db.getRoot();
            User u = new User();
            u.create(name, g);
            return u;
        }

        /// <summary>
        /// Makes one data point per power value, at time i. Pulse is 100+i and distance is 100*i.
        /// For powers 100, 300 this gives pulses 100 and 101 and distances 0 and 100. Duration and
        /// Distance are the point count and 100 per point.
        /// </summary>
        private Training NewTraining(User u, params double[] powers)
        {
            Training t = new Training();
            t.Duration = powers.Length;
            t.Distance = 100 * powers.Length;
            t.create("Ride", u);
            for (int i = 0; i < powers.Length; i++)
            {
                TrainingData d = new TrainingData();
                d.PointInTime = i;
                d.Power = powers[i];
                d.Pulse = 100 + i;
                d.Distance = 100 * i;
                t.addPoint(d);
            }
            // Drains so the training and its points are in the file before the caller reads or
            // reindexes them.
            Drain(db);
            return t;
        }

        [Fact]
        public void CreateOpenAndMigrate()
        {
            // A freshly created store reports itself as new and at version 2.52.
            Assert.True(db.isOpen());
            Assert.True(db.isDBNew());
            Assert.Equal(2.52, db.version());
            Close(db);

            // a store one step older: no Opacity in UserView yet
            using (SQLiteConnection con = new SQLiteConnection())
            {
                con.SetDatabaseFileName(file);
                con.Connect();
                // Dropping the column and lowering the version makes the file look one step older
                // than the current version, so the next openDB has to migrate it.
                con.ExecCommand("ALTER TABLE UserView DROP COLUMN Opacity");
                con.ExecCommand("UPDATE Configuration SET Value = 2.51 WHERE Name = 'VERSION'");
            }
            db.openDB();
            Assert.Equal(2.52, db.version());
            // The migration restored Opacity with a default of 1. Adding 0.0 turns the stored
            // default into a real number, so Scalar returns the double 1.0.
            Assert.Equal(1.0, Scalar(file, "SELECT dflt_value + 0.0 FROM pragma_table_info('UserView') WHERE name = 'Opacity'"));
        }

        [Fact]
        public void UsersAndGroups()
        {
            UserGroup team = new UserGroup();
            team.create("Team", db.getRoot());
            UserGroup sub = new UserGroup();
            sub.create("Juniors", team);
            Assert.Single(team.getSubGroups());
            Assert.Equal("Juniors", team.getSubGroups()[0].Name);

            User u = new User();
            u.create("Anna Lee", team);
            Assert.True(u.Valid);
            // The folder name drops the space from the user name.
            Assert.Equal("AnnaLee", u.FolderName);
            u.City = "Bern";
            u.update();

            User again = new User();
            db.getUser(u.ID, ref again);
            Assert.Equal("Bern", again.City);
            Assert.Equal(u.GUID, again.GUID);
            Assert.Single(db.getUsers(team.ID));

            // a second user of the same name gets its own folder
            User twin = new User();
            twin.create("Anna Lee", team);
            Assert.Equal("AnnaLee1", twin.FolderName);

            // After the twin and the group are deleted, only u remains.
            twin.deleteUser();
            team.deleteGroup();
            Assert.Equal(1, db.getUserCount());
            db.getUser(u.ID, ref again);
            // Deleting a group keeps its user but detaches it: the stored ParentID becomes -1.
            Assert.Equal(-1, again.ParentID);
            Assert.DoesNotContain(db.getSubGroups(-1), g => g.Name == "Team");
        }

        [Fact]
        public void TrainingsWithDataPoints()
        {
            User u = NewUser("Rider");
            Training t = NewTraining(u, 100, 200, 300);
            Assert.True(t.Valid);
            t.HeadwindDirection = 90;
            t.HeadwindSpeed = 12;
            t.UploadedToTalvaTix = true;
            t.Name = "Evening ride";
            // updateTraining is queued, so the Drain below is needed before reloading.
            db.updateTraining(t);
            Drain(db);

            Training loaded = new Training();
            loaded.getTraining(t.ID);
            Assert.Equal("Evening ride", loaded.Name);
            Assert.Equal(90, loaded.HeadwindDirection);
            Assert.Equal(12, loaded.HeadwindSpeed);
            Assert.True(loaded.UploadedToTalvaTix);
            List<TrainingData> points = loaded.getPoints();
            Assert.Equal(new[] { 100.0, 200.0, 300.0 }, points.ConvertAll(p => p.Power));
            Assert.Single(u.Trainings);

            // Deleting the training also removes its data points and its entry in the user's
            // training list.
            db.deleteTraining(loaded);
            Assert.Empty(db.getTrainingData(t.ID));
            Assert.Empty(u.Trainings);
        }

        [Fact]
        public void TrainingStatistics()
        {
            User u = NewUser("Stats");
            Training t = NewTraining(u, 100, 300);
            // Statistics are written through the queue, hence the Drain. Powers 100 and 300 give
            // an average of 200 and a maximum of 300, and pulses 100 and 101 give an average of
            // 100.5.
            db.calculateStatistics(true);
            Drain(db);
            Assert.Equal(200.0, Scalar(file, "SELECT Power_Avg FROM TrainingStats WHERE PID = " + t.ID));
            Assert.Equal(300.0, Scalar(file, "SELECT Power_Max FROM TrainingStats WHERE PID = " + t.ID));
            Assert.Equal(100.5, Scalar(file, "SELECT Pulse_Avg FROM TrainingStats WHERE PID = " + t.ID));
        }

        [Fact]
        public void EquivalentPowerAveragesOverThePastWithinTheSameTraining()
        {
            User u = NewUser("Power");
            // The earlier training (100, 100) must not enter the second training's windows. The
            // expected value is ((100^4 + 200^4) / 2)^0.25 = (8.5e8)^0.25 ≈ 170.75, checked to 6
            // decimal places.
            NewTraining(u, 100, 100);
            Training t = NewTraining(u, 100, 300);
            db.indexTraining(t.ID);
            Drain(db);
            // windows of the second training only: 100 and (100+300)/2 = 200
            double expected = Math.Pow((Math.Pow(100, 4) + Math.Pow(200, 4)) / 2, 0.25);
            Assert.Equal(expected, (double)Scalar(file, "SELECT NormalizedPower FROM TrainingStats WHERE PID = " + t.ID), 6);
        }

        [Fact]
        public void TheUsersOperationModeIsStored()
        {
            User u = new User();
            // Set before create, so the value is stored by create itself, not by a later update.
            u.LastOpMode = 2;
            u.create("Mode", db.getRoot());
            User again = new User();
            again.getUser(u.ID);
            Assert.Equal(2, again.LastOpMode);

            again.LastOpMode = 3;
            again.update();
            // The round trip goes the other way: the second object writes, and the first object
            // rereads it.
            u.getUser(u.ID);
            Assert.Equal(3, u.LastOpMode);
            // a user that never chose one
            Assert.Equal(0, NewUser("Plain").LastOpMode);
        }

        [Fact]
        public void WeightsSettingsAndZones()
        {
            User u = NewUser("Weights");
            // One weight is added through the user and one through DB with an explicit UTC time.
            // Both appear in UserWeights, and deleting one leaves a single entry.
            u.addUserWeight(71.5);
            db.addUserWeight(u.ID, new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), 70);
            List<UserWeight> w = u.UserWeights;
            Assert.Equal(2, w.Count);
            db.deleteUserWeight(w[0].ID);
            Assert.Single(u.UserWeights);

            u.TrainingSettings = new UserTrainingSettings();
            u.TrainingSettings.MaxPulseValue = 175;
            u.updateTrainingSettings();
            // The settings become Valid once they are stored.
            Assert.True(u.TrainingSettings.Valid);
            User again = new User();
            again.getUser(u.ID);
            again.loadTrainingSettings();
            Assert.Equal(175, again.TrainingSettings.MaxPulseValue);

            // Zone i covers i*10 to i*10+9, so zone 4 is 40 to 49, which the asserts below check.
            for (int i = 0; i < 5; i++)
                u.Zones.Add(new UserZone { Number = i, Name = "Z" + i, Minimum = i * 10, Maximum = i * 10 + 9, Show = true });
            u.updateZones();
            again.loadZones();
            Assert.Equal(5, again.Zones.Count);
            Assert.Equal("Z4", again.Zones[4].Name);
            Assert.Equal(49, again.Zones[4].Maximum);
        }

        [Fact]
        public void CourseInfoAndTracks()
        {
            User u = NewUser("Courses");
            CourseInfo info = new CourseInfo();
            info.ParentID = u.ID;
            // CourseInfo keeps the course id as a string, while Track below keeps it as a number.
            info.CourseID = "4711";
            info.LastPoint = 12;
            db.newInfo(info);
            CourseInfo found = new CourseInfo();
            // The lookup by course and user finds the same row that newInfo stored.
            found.getByCourseAndUser("4711", u);
            Assert.Equal(info.ID, found.ID);
            Assert.Equal(12, found.LastPoint);

            Track track = new Track();
            track.CourseID = 4711;
            track.Name = "Alps";
            track.CourseType = Common.CourseType.ctHeightProfile;
            track.GUID = Guid.NewGuid().ToString();
            track.createTrack();
            Track byGuid = new Track();
            // The lookup by GUID brings back both the name and the course type.
            byGuid.getByGUID(track.GUID);
            Assert.Equal("Alps", byGuid.Name);
            Assert.Equal(Common.CourseType.ctHeightProfile, byGuid.CourseType);
            Assert.Single(db.getTracks());
            db.deleteTrack(byGuid.TrackID);
            Assert.Empty(db.getTracks());
        }

        [Fact]
        public void SyncBookkeeping()
        {
            User u = NewUser("Sync");
            TrackSync ts = new TrackSync();
            ts.PID = u.ID;
            ts.CourseID = 99;
            ts.GUID = "g-1";
            ts.Version = 3;
            ts.Modified = new DateTime(2021, 5, 6, 7, 8, 9);
            db.addTrackSync(ts);
            // Marking a sync row deleted keeps the row and its Version and only sets Deleted.
            db.markTrackSyncDeleted(u.ID, "g-1");
            List<TrackSync> list = db.getTrackSync(u.ID);
            Assert.Single(list);
            Assert.True(list[0].Deleted);
            Assert.Equal(3, list[0].Version);

            // only a training that was synced leaves a note for the portal when deleted
            Training t = NewTraining(u, 100);
            // SyncVersion is set only in memory before the delete. This alone makes deleteTraining
            // record the GUID in the deleted-trainings list.
            t.SyncVersion = 5;
            db.deleteTraining(t);
            Assert.Equal(new List<string> { t.GUID }, db.getDeletedTrainings(u.ID));
            db.removeDeletedTraining(t.GUID);
            Assert.Equal(0, db.getDeletedTrainingsCount(u.ID));

            PortalTrack pt = new PortalTrack();
            pt.CourseID = 1234;
            pt.Title = "Lake";
            pt.GUID = "p-1";
            pt.Changed = new DateTime(2022, 1, 1);
            // The portal insert is queued, so it is visible only after Drain.
            db.insertPortalTrackAsync(pt);
            Drain(db);
            List<PortalTrack> portal = db.getPortalTracks();
            Assert.Single(portal);
            Assert.Equal("Lake", portal[0].Title);
        }

        [Fact]
        public void AFailingQueuedWriteKeepsTheOthersOfItsBatch()
        {
            PortalTrack lake = new PortalTrack();
            lake.CourseID = 1;
            lake.Title = "Lake";
            db.insertPortalTrackAsync(lake);
            Drain(db);

            // queued together: the second insert of course 1 fails, the insert of course 2 does not
            PortalTrack again = new PortalTrack();
            again.CourseID = 1;
            again.Title = "Lake";
            PortalTrack hill = new PortalTrack();
            hill.CourseID = 2;
            hill.Title = "Hill";
            // Both inserts are queued before a single Drain so they are handled together. Only
            // Hill is checked, because a Lake row already exists from the first insert.
            db.insertPortalTrackAsync(again);
            db.insertPortalTrackAsync(hill);
            Drain(db);
            Assert.Contains(db.getPortalTracks(), t => t.Title == "Hill");
        }

        [Fact]
        public void Themes()
        {
            Theme theme = new Theme();
            theme.Name = "Dark";
            theme.Colors.Add(new ThemeColor { Name = "Back", Color = 0xFF102030 });
            // Storing a second time updates the existing colour and adds the new one, so the
            // loaded theme has two colours and Back holds the new value.
            theme.Store();
            theme.Colors[0].Color = 0xFFFFFFFF;
            theme.Colors.Add(new ThemeColor { Name = "Text", Color = 0xFF000000 });
            theme.Store();

            Theme loaded = db.getTheme(theme.ID);
            Assert.Equal("Dark", loaded.Name);
            Assert.Equal(2, loaded.Colors.Count);
            Assert.Equal(0xFFFFFFFF, loaded.Colors.Find(c => c.Name == "Back").Color);
            Assert.Single(db.getThemes());
            theme.Delete();
            Assert.Empty(db.getThemes());
        }

        [Fact]
        public void ThemesAreListedByTheirVersion()
        {
            Theme current = new Theme { Name = "Made here", Version = 3 };
            current.Store();
            // This theme gets no version here, so only the first theme matches the filter for
            // version 3.
            new Theme { Name = "Older" }.Store();
            // editing it again keeps its version
            current.Name = "Renamed";
            current.Store();

            Assert.Equal(2, db.getThemes().Count);
            // getThemes(3) lists only themes of version 3, while getThemes() lists all of them.
            Theme listed = Assert.Single(db.getThemes(3));
            Assert.Equal("Renamed", listed.Name);
            Assert.Equal(3, listed.Version);
        }

        [Fact]
        public void UserToXmlAndBack()
        {
            User u = NewUser("Xml");
            u.City = "Graz";
            u.update();
            Training t = NewTraining(u, 150, 250);
            t.WithIPN = true;
            t.IPN.PulseResult = 140;
            t.IPN.ChainType = 1;
            // updateIPN stores the IPN values, and the WithIPN flag reaches the store through
            // updateTraining below.
            t.updateIPN();
            db.updateTraining(t);
            Drain(db);

            StringBuilder sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(sb))
            {
                // toXml writes the contents of a user, so the test supplies the enclosing User
                // element that the reader looks for later.
                w.WriteStartElement("User");
                u.toXml(w);
                w.WriteEndElement();
            }

            // The user is deleted before the import, so fromXML must rebuild it, its training and
            // points, and the IPN values entirely from the XML.
            u.deleteUser();
            Drain(db);
            User back = new User();
            using (XmlReader r = XmlReader.Create(new StringReader(sb.ToString())))
            {
                r.ReadToFollowing("User");
                Assert.True(back.fromXML(r.ReadSubtree()));
            }
            Drain(db);
            Assert.Equal("Graz", back.City);
            List<Training> trainings = back.Trainings;
            Assert.Single(trainings);
            Training bt = trainings[0];
            Assert.Equal(new[] { 150.0, 250.0 }, bt.getPoints().ConvertAll(p => p.Power));
            Assert.True(bt.WithIPN);
            // IPN values are read only by loadIPN; the flag alone is loaded with the training.
            bt.loadIPN();
            Assert.Equal(140, bt.IPN.PulseResult);
            Assert.Equal(1, bt.IPN.ChainType);
        }

        // A user file cut short inside an element is refused with the reader's error, as a cut
        // anywhere else is; the read of the birthday does not swallow it and loop on.
        [Fact]
        public void UserFromXmlCutShortIsRefused()
        {
            User back = new User();
            // The read runs on a task with a 10-second wait. If fromXML looped on the broken
            // input, Wait would return false without throwing, and Assert.Throws would fail
            // instead of hanging the test run.
            System.Threading.Tasks.Task<bool> read = System.Threading.Tasks.Task.Run(() =>
            {
                using (XmlReader r = XmlReader.Create(new StringReader("<User><Name>Cut</Name><Birthday>1980-0")))
                {
                    r.ReadToFollowing("User");
                    return back.fromXML(r.ReadSubtree());
                }
            });
            // Wait wraps the exception from the task in an AggregateException, and its inner
            // exception is the reader's XmlException.
            AggregateException e = Assert.Throws<AggregateException>(() => read.Wait(10000));
            Assert.IsType<XmlException>(e.InnerException);
            Drain(db);
            // The failed read leaves no user named Cut behind in the store.
            Assert.DoesNotContain(db.getAllUsers(), u => u.Name == "Cut");
        }

        [Fact]
        public void UserWithZonesFromXml()
        {
            User u = NewUser("Zoned");
            for (int i = 0; i < 5; i++)
                u.Zones.Add(new UserZone { Number = i, Name = "Z" + i, Minimum = i * 10, Maximum = i * 10 + 9, Show = true });
            u.updateZones();
            StringBuilder sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(sb))
            {
                w.WriteStartElement("User");
                u.toXml(w);
                w.WriteEndElement();
            }

            u.deleteUser();
            Drain(db);
            User back = new User();
            // This read also runs under a timeout, so a read that never ends fails the test
            // instead of blocking it.
            System.Threading.Tasks.Task<bool> read = System.Threading.Tasks.Task.Run(() =>
            {
                using (XmlReader r = XmlReader.Create(new StringReader(sb.ToString())))
                {
                    r.ReadToFollowing("User");
                    return back.fromXML(r.ReadSubtree());
                }
            });
            Assert.True(read.Wait(10000));
            Assert.True(read.Result);
            Assert.Equal(5, back.Zones.Count);
            Assert.Equal("Z4", back.Zones[4].Name);
        }

        [Fact]
        public void AnonymizedUserXmlLeavesOutTheAddress()
        {
            User u = NewUser("Private");
            u.City = "Bern";
            u.Street = "Marktgasse 1";
            u.update();
            StringBuilder sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(sb))
            {
                w.WriteStartElement("User");
                // Only the absence of the city and street in the output is checked.
                u.toXml(w, null, true, true);
                w.WriteEndElement();
            }
            Assert.DoesNotContain("Bern", sb.ToString());
            Assert.DoesNotContain("Marktgasse", sb.ToString());
        }

        [Fact]
        public void ImportTrainingOverwritesTheStoredPoints()
        {
            User u = NewUser("Import");
            Training t = NewTraining(u, 100, 200, 300);
            BinMsgIOV2 msg = t.toBinary();
            Training copy = new Training();
            Assert.True(copy.fromBinary(Reread(msg)));
            // Giving the copy the stored training's ID makes the import target that training
            // instead of creating a new one.
            copy.ID = t.ID;
            copy.ImportedPoints.RemoveAt(2);
            copy.ImportedPoints[0].Power = 111;
            Assert.True(copy.importTraining(u));
            Drain(db);
            // Afterwards the store holds only the two remaining points, with the edited first
            // value, so the import replaced the points rather than appending to them.
            Assert.Equal(new[] { 111.0, 200.0 }, db.getTrainingData(t.ID).ConvertAll(p => p.Power));
        }

        [Fact]
        public void BinaryExportAndImport()
        {
            User u = NewUser("Binary");
            u.Weight = 80;
            u.update();
            Training t = NewTraining(u, 120, 240);
            t.CourseType = Common.CourseType.ctHeightProfile;
            t.HeadwindSpeed = 7;
            db.updateTraining(t);
            Drain(db);
            Training stored = new Training();
            // The training is reloaded from the store, so the export uses the stored values rather
            // than the in-memory ones.
            stored.getTraining(t.ID);

            Training tb = new Training();
            Assert.True(tb.fromBinary(Reread(stored.toBinary())));
            Assert.Equal(t.GUID, tb.GUID);
            // Headwind speed is compared only to 3 decimal places.
            Assert.Equal(7, tb.HeadwindSpeed, 3);
            // After fromBinary, the points are in ImportedPoints, not in the stored data.
            Assert.Equal(new[] { 120.0, 240.0 }, tb.ImportedPoints.ConvertAll(p => p.Power));

            User ub = new User();
            Assert.True(ub.fromBinary(Reread(u.toBinary())));
            Assert.Equal(u.GUID, ub.GUID);
            Assert.Equal("Binary", ub.Name);
            Assert.Equal(80, ub.Weight);
        }

        [Fact]
        public void MapTileCache()
        {
            string mapFile = Path.Combine(Path.GetTempPath(), "garvatro-map-" + Guid.NewGuid().ToString("N") + ".db");
            // MapDB is a second shared instance with its own temporary file, closed and deleted in
            // the finally block even when an assert fails.
            MapDB map = MapDB.Instance;
            map.DatabaseFilename = mapFile;
            map.open(true);
            try
            {
                Assert.True(map.IsOpen);
                bool noTile = false;
                // A tile never stored gives null and leaves noTile false.
                Assert.Null(map.getTile("road", "0123", "de", ref noTile));
                map.setTile("road", "0123", "de", new byte[] { 1, 2, 3 }, false);
                // Storing null with the last argument true records a tile as known to be missing.
                // Reading it gives null with noTile true.
                map.setTile("road", "0124", "de", null, true);
                Assert.Equal(new byte[] { 1, 2, 3 }, map.getTile("road", "0123", "de", ref noTile));
                Assert.False(noTile);
                Assert.Null(map.getTile("road", "0124", "de", ref noTile));
                Assert.True(noTile);
                // noTile is reset so the next check is not affected by the true value from the
                // previous call.
                noTile = false;
                // Tiles are keyed by language too, so the "en" lookup misses the tile stored for
                // "de".
                Assert.Null(map.getTile("road", "0123", "en", ref noTile));

                map.setTempFile("CourseThumb_1.png", new byte[] { 9 });
                Assert.Equal(new byte[] { 9 }, map.getTempFile("CourseThumb_1.png"));
                // EraseCache clears temporary files and tiles alike.
                map.EraseCache();
                Assert.Null(map.getTempFile("CourseThumb_1.png"));
                Assert.Null(map.getTile("road", "0123", "de", ref noTile));
            }
            finally
            {
                map.close();
                File.Delete(mapFile);
            }
        }
    }

    /// <summary>
    /// How the tests close DB.Instance (or another DB) before they reopen it on another file.
    /// </summary>
    internal static class TestDB
    {
        /// <summary>
        /// Waits for the background queue and for a transaction in flight, then closes.
        /// </summary>
        internal static void Close(DB d)
        {
            // Draining first lets queued writes reach the file. Holding the mutex keeps closeDB
            // from running while a transaction is still using the connection.
            Drain(d);
            d.ConnectionMutex.WaitOne();
            d.closeDB();
            d.ConnectionMutex.ReleaseMutex();
        }

        /// <summary>
        /// Waits for the background queue and for a transaction in flight.
        /// </summary>
        internal static void Drain(DB d)
        {
            // Polls at most 500 times, 10 ms apart, which is about 5 seconds. If work is still
            // pending after that, Drain goes on anyway.
            for (int i = 0; i < 500 && d.HasWork; i++)
                Thread.Sleep(10);
            // an item taken from the queue runs under the connection mutex
            Thread.Sleep(20);
            // Taking and releasing the mutex blocks until any transaction in flight has finished.
            d.ConnectionMutex.WaitOne();
            d.ConnectionMutex.ReleaseMutex();
        }
    }
}
