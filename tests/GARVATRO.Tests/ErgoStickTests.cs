/*
 * Tests the stick data layer against a throwaway temp folder that plays the stick: the V2 layout
 * as XML files (a user file, program files and one file per training) and the V1 layout as an
 * SQLite database in the root beside it. Each test writes the files it needs through the helpers,
 * then reads them through fresh StickData objects, so a value only counts as saved if a second
 * instance finds it on disk. StickData.StickPath is static and points every instance at the
 * current folder, which is why the constructor sets it before any test body runs and Dispose
 * clears it. The last test covers the card reader path, which uses no stick files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using PELLERIX.DAL;
using Xunit;
using ZendaNix.ErgoStick;

namespace GARVATRO.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so no two of them point the static
    /// StickPath at different folders at once.
    /// </summary>
    [Collection("DB.Instance")]
    public class ErgoStickTests : IDisposable
    {
        /// <summary>
        /// Unique per test instance through a fresh GUID, so files left by one test never feed the
        /// next; the V1 database is written directly into this root.
        /// </summary>
        private readonly string root;
        /// <summary>
        /// V2 folder inside root, holding the user file, the program files and the training
        /// subfolder.
        /// </summary>
        private readonly string folderV2;

        public ErgoStickTests()
        {
            // Runs before any path is built from StickData's folder and file names and before
            // StickPath is set.
            StickData.initializeStick();
            root = Path.Combine(Path.GetTempPath(), "ergostick-" + Guid.NewGuid().ToString("N"));
            folderV2 = Path.Combine(root, StickData.FolderV2);
            // CreateDirectory makes root and the V2 folder along the way, so the training folder
            // exists even for tests that write no trainings.
            Directory.CreateDirectory(Path.Combine(folderV2, StickData.TrainingFolderV2));
            StickData.StickPath = root;
        }

        public void Dispose()
        {
            StickData.StickPath = null;
            // Recursive delete removes the database, XML files and subfolders the test left;
            // StickPath is cleared first so no later StickData still points at the removed folder.
            Directory.Delete(root, true);
        }

        private void writeUserFile(string xml)
        {
            File.WriteAllText(Path.Combine(folderV2, StickData.UserFileV2), xml);
        }

        /// <summary>
        /// Each rpm value becomes one log sample with fixed pulse, power and elevation, so the
        /// samples differ only in RPM; starttime 100 and endtime 1900 give the 1800 duration the V2
        /// test expects.
        /// </summary>
        private void writeTraining(string file, long id, params int[] rpms)
        {
            string logs = "";
            foreach (int rpm in rpms)
            {
                logs += "<log><rpm>" + rpm + "</rpm><pulse>120</pulse><power>150</power><elevation>0</elevation></log>";
            }
            File.WriteAllText(Path.Combine(folderV2, StickData.TrainingFolderV2, file),
                "<training><id>" + id + "</id><interval>1000</interval><starttime>100</starttime><endtime>1900</endtime>" +
                "<startDate>2024-03-05T10:15:00</startDate><distance>12345</distance><transmission>6.5</transmission>" +
                "<deviceCode>SH1X 2.0</deviceCode><energy>4.2</energy><imported>0</imported>" + logs + "</training>");
        }

        /// <summary>
        /// A V1 stick database with one profile and sessions 1 (three samples) and 2 (one sample).
        /// </summary>
        private void writeDatabase()
        {
            // The using block disposes the connection once the tables are filled, before the test
            // opens the same file through StickData.
            using (SQLiteConnection db = new SQLiteConnection())
            {
                db.SetDatabaseFileName(Path.Combine(root, StickData.DatabaseFileName));
                db.Connect();
                db.ExecCommand("CREATE TABLE stickinfo (stickID INTEGER, dbLayout INTEGER, minDBLayout INTEGER, creatorRSID TEXT)");
                db.ExecCommand("INSERT INTO stickinfo VALUES (4711, 4, 2, 'SH1X')");
                db.ExecCommand("CREATE TABLE userprofile (name TEXT, weight INTEGER, birthdate TEXT, maxPulse INTEGER)");
                db.ExecCommand("INSERT INTO userprofile VALUES ('Bert', 82000, '1975-11-02', 175)");
                db.ExecCommand("CREATE TABLE trainingsession (id INTEGER PRIMARY KEY, interval INTEGER, starttime INTEGER, endtime INTEGER, distance INTEGER, transmission REAL, devCode TEXT, devCalibration TEXT, devSoftware TEXT, energy REAL, imported INTEGER)");
                // Session 1 starts at 200 and session 2 at 100, so id order and start order differ
                // and the listing order below shows which one is used.
                db.ExecCommand("INSERT INTO trainingsession VALUES (1, 1000, 200, 500, 3000, 6.0, 'SH1X', '', '1.0', 4.0, 0)");
                db.ExecCommand("INSERT INTO trainingsession VALUES (2, 1000, 100, 400, 2000, 6.0, 'SH1X', '', '1.0', 4.0, 0)");
                db.ExecCommand("CREATE TABLE traininglog (session INTEGER, rpm INTEGER, pulse INTEGER, power INTEGER, elevation INTEGER)");
                // Session 1 gets three samples with RPM 60, 70, 80 and session 2 one, which lets
                // the delete test see that only session 2's samples go.
                db.ExecCommand("INSERT INTO traininglog VALUES (1, 60, 110, 100, 0), (1, 70, 115, 120, 0), (1, 80, 120, 140, 0), (2, 50, 100, 90, 0)");
            }
        }

        [Fact]
        public void UserProfile_SavedToStickAndLoadedBack()
        {
            // The stickID element is one the profile does not model; it is checked after the save
            // at the end.
            writeUserFile("<user><name>Old</name><stickID>17</stickID></user>");
            StickData stick = new StickData();
            Assert.True(stick.findStickV2());
            UserProfile profile = stick.getUserProfileV2();
            Assert.Equal("Old", profile.Name);
            profile.Name = "Anna";
            profile.Sex = 2;
            // Set to 7550 but read back as 7500, so the saved weight is coarser than the value
            // set.
            profile.Weight = 7550;
            profile.Birthdate = new DateTime(1980, 5, 17);
            profile.MaxPulse = 180;
            profile.UseCalories = 1;
            Assert.True(profile.saveToFile());

            // A second StickData reads the file from disk, so the asserts below see only what
            // saveToFile wrote.
            StickData again = new StickData();
            Assert.True(again.findStickV2());
            UserProfile loaded = again.getUserProfileV2();
            Assert.Equal("Anna", loaded.Name);
            Assert.Equal(2, loaded.Sex);
            Assert.Equal(7500, loaded.Weight);
            Assert.Equal(new DateTime(1980, 5, 17), loaded.Birthdate);
            Assert.Equal(180, loaded.MaxPulse);
            Assert.Equal(1, loaded.UseCalories);
            // Elements the profile does not know stay in the file.
            Assert.Equal(17, again.getStickIDV2());
        }

        [Fact]
        public void Programs_WrittenToStickAndReadBack()
        {
            writeUserFile("<user/>");
            StickData stick = new StickData();
            Assert.True(stick.findStickV2());
            UserProfile profile = stick.getUserProfileV2();
            Assert.Equal(0, profile.programCount());

            // The device type is set to Unknown because getProgram below looks the program up by
            // number and device type.
            Program prog = Program.getDefaultZendaNixProgramm(131);
            prog.DeviceType = ProgramDeviceType.Unknown;
            prog.WarmUpStages = 3;
            // Stage 10 is replaced so the read-back can tell a saved stage from a default one;
            // stage 0 keeps its default and is compared too.
            prog.Stages[10] = new Stage(30, 4);
            profile.setProgram(prog);
            Assert.True(profile.saveToFile());
            // Each program gets its own file in the V2 folder, named after its number.
            Assert.True(File.Exists(Path.Combine(folderV2, "Program131.xml")));

            StickData again = new StickData();
            Assert.True(again.findStickV2());
            UserProfile loaded = again.getUserProfileV2();
            Assert.Equal(1, loaded.programCount());
            Program read = loaded.getProgram(131, ProgramDeviceType.Unknown);
            Assert.True(read.Valid);
            Assert.Equal(3, read.WarmUpStages);
            Assert.Equal(120, read.Stages.Count);
            Assert.Equal(30, read.Stages[10].Level);
            Assert.Equal(4, read.Stages[10].Elevation);
            Assert.Equal(prog.Stages[0].Level, read.Stages[0].Level);
        }

        [Fact]
        public void TrainingSessionsV2_ListedReadMarkedAndDeleted()
        {
            writeUserFile("<user/>");
            writeTraining("0001.xml", 1, 60, 70);
            writeTraining("0002.xml", 2, 80);
            StickData stick = new StickData();
            Assert.True(stick.findStickV2());
            Assert.Equal(2, stick.getTrainingSessionsCountV2());

            List<TrainingSession> sessions = stick.getTrainingSessionsV2();
            // The expected order 1, 2 is here both id order and file name order.
            Assert.Equal(new long[] { 1, 2 }, sessions.ConvertAll(s => s.ID));
            TrainingSession first = sessions[0];
            // 1800 = endtime 1900 − starttime 100.
            Assert.Equal(1800, first.Duration);
            Assert.Equal(6.5, first.Transmission);
            Assert.Equal("SH1X 2.0", first.DeviceCode);
            Assert.Equal(new DateTime(2024, 3, 5, 10, 15, 0), first.StartDateTime);
            Assert.Equal(new[] { 60, 70 }, first.TrainingLogs.ConvertAll(l => l.RPM));
            Assert.False(first.IsImported);

            // markAsImported takes a session id; after the V2 listing above it marks the V2
            // session with id 2.
            stick.markAsImported(2);
            sessions = stick.getTrainingSessionsV2();
            Assert.False(sessions[0].IsImported);
            Assert.True(sessions[1].IsImported);

            // V2 sessions are deleted by file name, V1 sessions by id.
            stick.deleteTrainingSessionV2(sessions[0].FileName);
            sessions = stick.getTrainingSessionsV2();
            Assert.Single(sessions);
            Assert.Equal(2, sessions[0].ID);
        }

        [Fact]
        public void TrainingSessionsV1_ListedReadMarkedAndDeleted()
        {
            writeDatabase();
            StickData stick = new StickData();
            // findStick looks for the V1 database; the profile comes from its single userprofile
            // row.
            Assert.True(stick.findStick());
            UserProfile profile = stick.getUserProfile();
            Assert.Equal("Bert", profile.Name);
            Assert.Equal(82000, profile.Weight);
            Assert.Equal(new DateTime(1975, 11, 2), profile.Birthdate);
            // openDatabase comes before the stickinfo and session queries below.
            Assert.True(stick.openDatabase());
            Assert.Equal(4, stick.getDBLayout());
            Assert.Equal(2, stick.getMinimumDBLayout());
            Assert.Equal(4711, stick.getStickID());
            Assert.Equal("SH1X", stick.getCreatorDeviceRSID());
            Assert.Equal(2, stick.getTrainingSessionsCount());

            List<TrainingSession> sessions = stick.getTrainingSessions();
            // Session 2 (start 100) is listed before session 1 (start 200), against id order.
            Assert.Equal(new long[] { 2, 1 }, sessions.ConvertAll(s => s.ID));
            List<TrainingLog> log = stick.getTrainingLog(1);
            Assert.Equal(new[] { 60, 70, 80 }, log.ConvertAll(l => l.RPM));
            Assert.All(log, l => Assert.Equal(1, l.Session));

            // Only the V1 format has been listed here, so this marks row 1 in the database.
            stick.markAsImported(1);
            sessions = stick.getTrainingSessions();
            Assert.True(sessions.Find(s => s.ID == 1).IsImported);
            Assert.False(sessions.Find(s => s.ID == 2).IsImported);

            // Deleting session 2 removes its log samples too, while session 1 keeps its three.
            stick.deleteTrainingSession(2);
            Assert.Equal(1, stick.getTrainingSessionsCount());
            Assert.Empty(stick.getTrainingLog(2));
            Assert.Equal(3, stick.getTrainingLog(1).Count);
        }

        [Fact]
        public void MarkAsImported_MarksInTheFormatListedLast()
        {
            // A stick holding both formats, each with a session 1.
            writeDatabase();
            writeUserFile("<user/>");
            writeTraining("0001.xml", 1, 60);
            StickData stick = new StickData();
            Assert.True(stick.findStick());
            Assert.True(stick.findStickV2());

            // This V2 listing comes after findStick and findStickV2, making V2 the format listed
            // last; markAsImported then acts there and database row 1 stays unmarked.
            stick.getTrainingSessionsV2();
            stick.markAsImported(1);
            Assert.True(stick.getTrainingSessionsV2()[0].IsImported);
            Assert.False(stick.getTrainingSessions().Find(s => s.ID == 1).IsImported);
        }

        [Fact]
        public void CardRead_WithoutReaderReportsIt()
        {
            CardData card = new CardData();
            // No card reader is attached in the test run, so the status reports that before any
            // read.
            Assert.Equal(tdeElnerioCardErrors.KC_ERR_NO_CARDREADER, card.CardReaderStatus());

            tdeElnerioCardErrors status = tdeElnerioCardErrors.KC_NO_ERROR;
            // doReadData reports through the callback; the event lets the test wait for it for at
            // most five seconds, and status is read only after the wait returns.
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                card.OnCardDataReadyStatus = s => { status = s; done.Set(); };
                card.doReadData();
                Assert.True(done.Wait(5000));
            }
            Assert.Equal(tdeElnerioCardErrors.KC_ERR_NO_CARDREADER, status);
            // A failed read leaves no profile and an empty session list.
            Assert.Null(card.ProfileData);
            Assert.Empty(card.TrainingSessions);
        }
    }
}
