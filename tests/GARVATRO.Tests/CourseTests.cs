/*
 * Tests for the course library, run against a temporary data folder and a fresh database file for
 * each test instance. The constructor points the Manager and DB.Instance at that folder and
 * triggers an index pass. Each test then writes courses, GPX files, program CSVs or binary video
 * files into the folder, reloads where the library must see the files, and asserts what the
 * Manager, CourseTree, Import, ProgramFile, RLVCourse and Course report. Helpers build height
 * tours, time programs, route segments and video files with known numbers, so expected lengths,
 * heights and frames can be worked out by hand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using GARVATRO.CourseManager;
using GARVATRO.Database;
using GARVATRO.RLV;
using WMGeo;
using Xunit;
using static GARVATRO.Database.Common;
using static GARVATRO.Tests.TestDB;

namespace GARVATRO.Tests
{
    /// <summary>
    /// The course library on a temporary data folder and a temporary DB.Instance.
    /// </summary>
    [Collection("DB.Instance")]
    public class CourseTests : IDisposable
    {
        /// <summary>
        /// A new GUID-named folder under the temp path, so parallel or leftover runs never share
        /// course files; Dispose deletes it recursively.
        /// </summary>
        private readonly string dir;
        private readonly string dbFile;
        private readonly DB db;

        public CourseTests()
        {
            // The data folder must exist and be set on Manager before Reload, which indexes the
            // Courses and UserCourses folders beneath it.
            dir = Path.Combine(Path.GetTempPath(), "garvatro-courses-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Manager.SetNativeImplementation(new DataModelNativeProvider());
            Manager.DataFolder = dir;
            // Tour and Segment place points near easting 500000 and northing 5320000, which are
            // read as zone 32 coordinates when positions are converted.
            CoordConvert.CurrentUTMZone = 32;
            dbFile = Path.Combine(dir, "users.db");
            db = DB.Instance;
            // The shared instance is closed before its filename changes, so the new users.db is
            // opened fresh instead of whatever file a previous test left open.
            Close(db);
            db.DatabaseFilename = dbFile;
            db.openDB();
            Reload();
        }

        public void Dispose()
        {
            Close(db);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Starts a reindex and polls Indexing every 10 ms, at most 1000 times (about 10 s). The
        /// final assert fails the test if indexing has not finished by then, rather than letting
        /// later asserts run on a half-built list.
        /// </summary>
        private static void Reload()
        {
            Manager.Instance.ReloadCourseInformations();
            for (int i = 0; i < 1000 && Manager.Instance.Indexing; i++)
                Thread.Sleep(10);
            Assert.False(Manager.Instance.Indexing);
        }

        private User NewUser(string name)
        {
            User u = new User();
            u.create(name, db.getRoot());
            return u;
        }

        /// <summary>
        /// A tour running north in UTM zone 32, a point every 100 m with the given heights.
        /// </summary>
        private static Course Tour(string name, string vdir, params double[] heights)
        {
            Course c = new Course();
            c.ID = Manager.GenerateID();
            c.Name = name;
            c.VirtualDirectory = vdir;
            c.CourseType = CourseType.ctHeightProfile;
            for (int i = 0; i < heights.Length; i++)
            {
                CoursePoint p = new CoursePoint();
                p.Position2D = new Point2D(500000, 5320000 + 100 * i);
                p.Height = heights[i];
                c.addPoint(p);
            }
            return c;
        }

        /// <summary>
        /// A time program: one step of the given seconds per point, with power, speed, slope and
        /// pulse.
        /// </summary>
        private static Course Program(params double[] watts)
        {
            Course c = new Course();
            c.ID = Manager.GenerateID();
            c.Name = "Program";
            c.CourseType = CourseType.ctFitness;
            foreach (double w in watts)
            {
                CoursePoint p = new CoursePoint();
                p.StepLength = 60;
                p.Watt = w;
                p.Speed = 20;
                p.Inclination = 1;
                p.Pulse = 120;
                c.addPoint(p);
            }
            c.calculateDistances();
            return c;
        }

        private string Save(Course c, params string[] folder)
        {
            // With "Courses" the file lands in the library folder. With "UserCourses" plus a user
            // ID it lands in that user's folder, as the listing test shows through UserID and
            // getUserCourses.
            string d = Path.Combine(dir, Path.Combine(folder));
            Directory.CreateDirectory(d);
            string file = Path.Combine(d, c.ID + ".xml");
            Assert.True(CourseLoader.savePath(c, file));
            return file;
        }

        [Fact]
        public void ListsLibraryAndUserCoursesFromFiles()
        {
            User u = NewUser("Anna");
            Course alpe = Tour("Alpe", "Alps", 100, 110, 105);
            Save(alpe, "Courses");
            Save(Program(100, 150), "Courses");
            Save(Tour("Own", "", 0, 1), "UserCourses", u.ID.ToString());

            Reload();

            List<CourseHeader> tours = Manager.Instance.getCourses(CourseType.ctHeightProfile, PulseType.ptByNone);
            CourseHeader h = Assert.Single(tours);
            Assert.Equal("Alpe", h.Name);
            Assert.Equal("Alps", h.VirtualDirectory);
            Assert.Equal(-1, h.UserID);
            // Three points 100 m apart give 200 m. HeightUp counts only the rise 100 to 110 and
            // ignores the 5 m drop.
            Assert.Equal(200, h.Length, 6);
            Assert.Equal(10, h.HeightUp, 6);
            Assert.Equal(3, h.CourseObj.Points.Count);
            Assert.Single(Manager.Instance.getCourses(CourseType.ctFitness, PulseType.ptByNone));
            Assert.Equal("Own", Assert.Single(Manager.Instance.getUserCourses(CourseType.ctHeightProfile, u, PulseType.ptByNone)).Name);
            Assert.True(Manager.Instance.hasCourse((ulong)alpe.ID));

            // every course is listed in the database's track index
            Track t = new Track();
            t.getByCourseID((ulong)alpe.ID);
            Assert.Equal("Alpe", t.Name);
            Assert.Equal(CourseType.ctHeightProfile, t.CourseType);
        }

        [Fact]
        public void SavesUpdatesAndDeletesAUserCourse()
        {
            User u = NewUser("Ben");
            Course c = Tour("Mine", "Home", 10, 12, 11);
            Manager.Instance.SaveUserCourse(c, u);

            Assert.True(File.Exists(c.Filename));
            Course back = CourseLoader.loadPath(c.Filename);
            Assert.Equal("Mine", back.Name);
            Assert.Equal(c.GUID, back.GUID);
            Assert.NotEqual(Guid.Empty, back.GUID);
            Assert.Equal(3, back.Points.Count);
            Assert.Equal(12, back.Points[1].Height);
            Assert.Equal(c.Points[2].GeoPosition.Y, back.Points[2].GeoPosition.Y, 9);
            Assert.Equal("Mine", Manager.Instance.getCourse((ulong)c.ID).Name);

            DateTime fileDate = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            c.Name = "Renamed";
            // The date passed in becomes the file's last write time, as the next asserts check.
            Manager.Instance.UpdateUserCourse(c, fileDate);
            Assert.Equal("Renamed", CourseLoader.loadPath(c.Filename).Name);
            Assert.Equal(fileDate, File.GetLastWriteTimeUtc(c.Filename));
            Assert.Equal("Renamed", Assert.Single(Manager.Instance.getUserCourses(CourseType.ctHeightProfile, u, PulseType.ptByNone)).Name);

            // Deleting must remove all three traces: the Manager entry, the XML file and the
            // database track row, which getByCourseID reports as TrackID -1 once it is missing.
            Manager.Instance.DeleteUserCourse(c, u);
            Assert.False(Manager.Instance.hasCourse((ulong)c.ID));
            Assert.False(File.Exists(c.Filename));
            Track t = new Track();
            t.getByCourseID((ulong)c.ID);
            Assert.Equal(-1, t.TrackID);
        }

        [Fact]
        public void CourseTreeSelectsNextPreviousAndByID()
        {
            User u = NewUser("Cleo");
            Course a = Tour("A", "", 0, 1);
            Course b = Tour("B", "Alps", 0, 1);
            Course c = Tour("C", "Alps", 0, 1);
            Save(a, "Courses");
            Save(b, "Courses");
            Save(c, "Courses");
            Reload();

            CourseTree tree = new CourseTree(u.ID, CourseType.ctHeightProfile, PulseType.ptByNone, false, false, false, false, false);
            // items of subfolders come before the folder's own items
            Assert.Equal(new[] { "B", "C", "A" }, tree.getItems(null, true).ConvertAll(i => i.Name));

            // With nothing selected, the first step lands on the first flat item B. Two more steps
            // reach A, and a step past the last item stays on A.
            tree.selectNextCourse();
            Assert.Equal("B", tree.SelectedItem.Name);
            Assert.Equal("B", tree.FlatSelectedItem.Name);
            tree.selectNextCourse(2);
            Assert.Equal("A", tree.SelectedItem.Name);
            tree.selectNextCourse();
            Assert.Equal("A", tree.SelectedItem.Name);
            tree.selectPrevCourse();
            Assert.Equal("C", tree.SelectedItem.Name);
            // Moving back to C clears the selection flag on A at flat index 2, so only one item is
            // selected.
            Assert.False(tree.getItems(null, true)[2].IsSelected);

            tree.selectCourse((ulong)b.ID);
            Assert.Equal("B", tree.SelectedItem.Name);
            Assert.Equal((ulong)b.ID, tree.FlatSelectedItem.Item.CourseID);

            // the search word filters the visible courses
            tree.SearchWord = "c";
            Assert.Equal("C", Assert.Single(tree.getVisibleItems()).Name);
        }

        [Fact]
        public void VideoTourSelection_ListsTheToursWithVideoOnly()
        {
            // the course selection's video tours (001: ctVideoTour) are the tours with RLV
            User u = NewUser("Dora");
            Save(Tour("Plain", "", 0, 1), "Courses");
            Course video = Tour("Video", "", 0, 1);
            video.RLVCourse = new RLVCourse();
            video.RLVCourse.load(WriteRlv(3));
            Save(video, "Courses");
            Reload();

            // The same library yields two disjoint lists: the height-profile tree shows only the
            // plain tour, and the video-tour tree only the tour carrying an RLVCourse.
            CourseTree tours = new CourseTree(u.ID, CourseType.ctHeightProfile, PulseType.ptByNone, false, false, false, false, false);
            Assert.Equal("Plain", Assert.Single(tours.getItems(null, true)).Name);
            CourseTree videos = new CourseTree(u.ID, CourseType.ctVideoTour, PulseType.ptByNone, false, false, false, false, false);
            Assert.Equal("Video", Assert.Single(videos.getItems(null, true)).Name);
        }

        [Fact]
        public void ProgramTreeListsEachUsersOwnPulseTrainings()
        {
            User ann = NewUser("Ann");
            User bob = NewUser("Bob");
            foreach (User u in new[] { ann, bob })
            {
                Course c = Program(100, 150);
                c.Name = "Of " + u.ToString();
                // Both users' programs are stored with the brake level type, yet both appear in a
                // tree asked for CourseType.Program.
                c.CourseType = CourseType.ctBrakeLevel;
                Manager.Instance.SaveUserCourse(c, u);
            }

            CourseTree tree = new CourseTree(ann.ID, CourseType.Program, PulseType.ptByNone, false, false, false, false, true);
            // The tree nests one folder per user, named by User.ToString(), under the COURSE_USER
            // folder of the first root folder. Each user's folder must hold exactly that user's
            // program, including the other user's, not only Ann's.
            CourseTreeFolder users = tree.RootFolder[0].Folders.Find(f => f.Name == Manager.COURSE_USER);
            foreach (User u in new[] { ann, bob })
                Assert.Equal("Of " + u.ToString(), Assert.Single(users.Folders.Find(f => f.Name == u.ToString()).Courses).Name);
        }

        [Fact]
        public void ImportsAGpxTrackAndWaypoint()
        {
            string file = Path.Combine(dir, "loop.gpx");
            File.WriteAllText(file,
                "<?xml version=\"1.0\"?><gpx version=\"1.1\" creator=\"test\" xmlns=\"http://www.topografix.com/GPX/1/1\">" +
                "<wpt lat=\"48.1\" lon=\"11.5\"><ele>520</ele><name>Hut</name></wpt>" +
                "<trk><name>Loop</name>" +
                "<trkseg><trkpt lat=\"48.0\" lon=\"11.0\"><ele>500</ele><time>2020-05-01T10:00:00Z</time></trkpt>" +
                "<trkpt lat=\"48.001\" lon=\"11.0\"><ele>505</ele><time>2020-05-01T10:00:30Z</time></trkpt></trkseg>" +
                "<trkseg><trkpt lat=\"48.002\" lon=\"11.0\"><ele>510</ele><time>2020-05-01T10:01:00Z</time></trkpt></trkseg>" +
                "</trk></gpx>");

            ImportFileContent content = Import.importGPX(file);

            // Error 1 is the success value here, against -3 and -1 in the failing import test.
            Assert.Equal(1, content.Error);
            ImportTrack track = Assert.Single(content.Tracks);
            Assert.Equal("Loop", track.Name);
            // The two trkseg elements merge into one track of three points. TimeLength spans first
            // to last timestamp, 60 s.
            Assert.Equal(3, track.Points.Count);
            Assert.True(track.HasHeightData);
            Assert.Equal(TimeSpan.FromSeconds(60), track.TimeLength);
            // 0.002 degrees of latitude is about 222 m, hence the small range instead of an exact
            // value.
            Assert.InRange(track.Length, 220, 225);
            ImportTextPOI poi = Assert.Single(content.POI);
            Assert.Equal("Hut", poi.Name);
            Assert.Equal(520, poi.Position.Z);
        }

        [Fact]
        public void GpxTrackIsSimplifiedAndRasterizedAsTheMapEditorDoes()
        {
            // north for 222 m in a straight line with rising height, then 112 m east
            string file = Path.Combine(dir, "bend.gpx");
            File.WriteAllText(file,
                "<?xml version=\"1.0\"?><gpx version=\"1.1\" creator=\"test\" xmlns=\"http://www.topografix.com/GPX/1/1\"><trk><name>Bend</name><trkseg>" +
                "<trkpt lat=\"48.0\" lon=\"11.0\"><ele>500</ele><time>2020-05-01T10:00:00Z</time></trkpt>" +
                "<trkpt lat=\"48.001\" lon=\"11.0\"><ele>505</ele><time>2020-05-01T10:00:30Z</time></trkpt>" +
                "<trkpt lat=\"48.002\" lon=\"11.0\"><ele>510</ele><time>2020-05-01T10:01:00Z</time></trkpt>" +
                "<trkpt lat=\"48.002\" lon=\"11.0015\"><ele>510</ele><time>2020-05-01T10:01:30Z</time></trkpt>" +
                "</trkseg></trk></gpx>");
            ImportTrack t = Assert.Single(Import.importGPX(file).Tracks);

            // MapEditor's GPX/FIT import with a video (ELLATOR MapEditor.cs)
            List<object> filteredPoints = new List<object>();
            foreach (ImportTrackPoint it in t.Points)
                filteredPoints.Add(it);
            // Simplifying removes the middle point at 48.001 because it lies on the straight
            // northward line, leaving start, bend and end. The bend and end share latitude 48.002
            // and differ in longitude.
            List<object> simplifiedPoints = (List<object>)WMGeo.WMGeo.simplifyShape(filteredPoints, "Coord", 0.5, 20, true);
            Assert.Equal(new[] { 48.0, 48.002, 48.002 }, simplifiedPoints.ConvertAll(o => ((ImportTrackPoint)o).Coord.Y).ToArray());
            // Rasterizing inserts points into the simplified list in place, so the same list is
            // asserted afterwards.
            WMGeo.WMGeo.rasterize(simplifiedPoints, "Coord", 40, true, new List<int>());

            // 222 m in 6 parts, 112 m in 3: 7 new points without time, heights along the line
            Assert.Equal(10, simplifiedPoints.Count);
            // Index 0 is the start and indices 1 to 5 are inserted on the first leg. Index 3 is
            // therefore 3/6 of 222 m north, at latitude 48.001, with height 505 halfway between
            // 500 and 510.
            ImportTrackPoint added = (ImportTrackPoint)simplifiedPoints[3];
            Assert.Null(added.Time);
            Assert.Equal(505, added.Coord.Z, 6);
            Assert.Equal(48.001, added.Coord.Y, 6);
            // The last point is the original end point, so it keeps its GPX time while inserted
            // points have none.
            Assert.Equal(t.Points[3].Time, ((ImportTrackPoint)simplifiedPoints[9]).Time);
        }

        [Fact]
        public void ImportOfAFileWithoutGpxElementFails()
        {
            string file = Path.Combine(dir, "other.xml");
            File.WriteAllText(file, "<?xml version=\"1.0\"?><kml><name>x</name></kml>");
            // A document without a gpx element returns -3. A gpx element whose waypoint latitude
            // does not parse as a number returns -1.
            Assert.Equal(-3, Import.importGPX(file).Error);
            File.WriteAllText(file, "<gpx><wpt lat=\"x\" lon=\"1\"/></gpx>");
            Assert.Equal(-1, Import.importGPX(file).Error);
        }

        [Fact]
        public void SavesAndLoadsAProgramFile()
        {
            string file = Path.Combine(dir, "program.csv");
            ProgramFile pf = new ProgramFile();
            pf.Header.Name = "Rampe";
            pf.Header.Description1 = "Aufwärmen";
            pf.Header.CourseType = CourseType.CT_EXERGAMER_2;
            pf.Header.IncludeInclination = true;
            pf.Header.IncludeCadence = true;
            pf.Data.Add(new ProgramData { StepLength = 60, Power = 100, Inclination = 2, RPM = 80 });
            pf.Data.Add(new ProgramData { StepLength = 120, Power = 150, Inclination = 3, RPM = 90 });
            // Name, description, type, both include flags and the per-step values must all survive
            // the CSV round trip, including the non-ASCII description.
            Assert.True(pf.Save(file));

            ProgramFile back = new ProgramFile();
            Assert.True(back.Load(file));
            Assert.Equal("Rampe", back.Header.Name);
            Assert.Equal("Aufwärmen", back.Header.Description1);
            Assert.Equal(CourseType.CT_EXERGAMER_2, back.Header.CourseType);
            Assert.True(back.Header.IncludeInclination && back.Header.IncludeCadence);
            Assert.Equal(2, back.Data.Count);
            Assert.Equal(120, back.Data[1].StepLength);
            Assert.Equal(150, back.Data[1].Power);
            Assert.Equal(3, back.Data[1].Inclination);
            Assert.Equal(90, back.Data[1].RPM);
        }

        [Fact]
        public void SavesAndLoadsProgramFilesOfTheEditorsTypes()
        {
            // what the program editor's CSV export hands in: its own course type, all values set
            string file = Path.Combine(dir, "editor.csv");
            ProgramFile pf = new ProgramFile();
            pf.Header.CourseType = CourseType.ctFitness;
            pf.Header.IncludeInclination = true;
            pf.Data.Add(new ProgramData { StepLength = 60, Power = 125, Inclination = 2, Speed = 12.5, Pulse = 130, BrakeLevel = 4, RPM = 80 });
            Assert.True(pf.Save(file));
            // With ctFitness and IncludeInclination, only the StepLength, Power and Inclination
            // columns are written, separated by semicolons with CRLF line ends, although the step
            // sets more values.
            Assert.Contains("StepLength;Power;Inclination\r\n60;125;2\r\n", File.ReadAllText(file));
            ProgramFile back = new ProgramFile();
            Assert.True(back.Load(file));
            Assert.Equal(CourseType.ctFitness, back.Header.CourseType);
            Assert.Equal(125, back.Data[0].Power);
            Assert.Equal(2, back.Data[0].Inclination);

            pf.Header.IncludeInclination = false;
            // The same ProgramFile is saved again under each type. Which values come back depends
            // on the type alone: running keeps Speed and Inclination even with IncludeInclination
            // off, pulse keeps Pulse, brake level keeps BrakeLevel, and every other value reads as
            // 0.
            foreach (CourseType t in new[] { CourseType.ctRunning, CourseType.ctPulse, CourseType.ctBrakeLevel })
            {
                pf.Header.CourseType = t;
                Assert.True(pf.Save(file));
                back = new ProgramFile();
                Assert.True(back.Load(file), t.ToString());
                Assert.Equal(t == CourseType.ctRunning ? 12.5 : 0, back.Data[0].Speed);
                Assert.Equal(t == CourseType.ctRunning ? 2 : 0, back.Data[0].Inclination);
                Assert.Equal(t == CourseType.ctPulse ? 130 : 0, back.Data[0].Pulse);
                Assert.Equal(t == CourseType.ctBrakeLevel ? 4 : 0, back.Data[0].BrakeLevel);
            }
        }

        [Fact]
        public void ProgramFileWithoutCourseTypeDoesNotLoad()
        {
            string file = Path.Combine(dir, "nokind.csv");
            // The file has a header, version, name and column line but no course type entry, and
            // that alone makes Load return false.
            File.WriteAllText(file, "GARVATRO Program file\r\nVersion;1\r\nName;x\r\nStepLength;Power\r\n");
            Assert.False(new ProgramFile().Load(file));
        }

        /// <summary>
        /// Writes a block header: a short fingerprint, a short 100, the record count, then the
        /// record size in bytes. The records themselves follow, written by the caller.
        /// </summary>
        private static void Block(BinaryWriter w, short fingerprint, int count, int size)
        {
            w.Write(fingerprint);
            w.Write((short)100);
            w.Write(count);
            w.Write(size);
        }

        /// <summary>
        /// Encodes s as UTF-16 into a zero-padded buffer of fixed size. A string longer than size
        /// bytes would overflow CopyTo and throw.
        /// </summary>
        private static byte[] WString(string s, int size)
        {
            byte[] b = new byte[size];
            Encoding.Unicode.GetBytes(s).CopyTo(b, 0);
            return b;
        }

        /// <summary>
        /// Builds a video file with three blocks. The first block holds one 534-byte record: a
        /// 522-byte video name, frame rate 25, 75 and 0. The second holds frame/speed pairs (frame
        /// 0 at 0.5, 100 at 0.4, 250 at 0.3) but claims frameCount records, so only 3 matches the
        /// data. The third holds one 596-byte segment named "Climb" from 0 to 250.
        /// </summary>
        private string WriteRlv(int frameCount)
        {
            string file = Path.Combine(dir, "video.rlv");
            using (BinaryWriter w = new BinaryWriter(File.Create(file)))
            {
                w.Write((short)2000);
                w.Write((short)100);
                w.Write(3);
                Block(w, 2010, 1, 534);
                w.Write(WString("tour.avi", 522));
                w.Write(25f);
                w.Write(75f);
                w.Write(0);
                Block(w, 2020, frameCount, 8);
                w.Write(0); w.Write(0.5f);
                w.Write(100); w.Write(0.4f);
                w.Write(250); w.Write(0.3f);
                Block(w, 2040, 1, 596);
                w.Write(0f);
                w.Write(250f);
                w.Write(WString("Climb", 66));
                w.Write(WString("climb.txt", 522));
            }
            return file;
        }

        [Fact]
        public void LoadsAVideoCourseAndLooksUpSpeedFrameAndDistance()
        {
            RLVCourse rlv = new RLVCourse();
            rlv.load(WriteRlv(3));

            // Distances build up frame by frame from the speeds: frames 0 to 100 at 0.5 give 50,
            // then 150 frames at 0.4 give 110.
            Assert.True(rlv.Valid);
            Assert.Equal("tour.avi", rlv.VideoFileName);
            Assert.Equal(25f, rlv.FrameRate);
            Assert.Equal(3, rlv.FrameToDistanceMapping.Length);
            Assert.Equal(50f, rlv.FrameToDistanceMapping[1].Distance, 3);
            Assert.Equal(110f, rlv.FrameToDistanceMapping[2].Distance, 3);
            Assert.Equal("Climb", Assert.Single(rlv.SegmentInfos).SegmentName);
            // Frame 150 lies between frames 100 and 250, and distance 80 between 50 and 110, so
            // both overloads return the speed 0.4 set at frame 100.
            Assert.Equal(0.4f, rlv.getSpeed(150));
            Assert.Equal(0.4f, rlv.getSpeed(80f));
            // From 50 at frame 100, the remaining 30 at 0.4 per frame takes 75 frames, giving
            // frame 175. getDistance maps it back to 80.
            Assert.Equal(175, rlv.getFrameNumber(80f));
            Assert.Equal(80f, rlv.getDistance(175), 3);
        }

        [Fact]
        public void VideoCourseWithMoreRecordsThanTheFileHoldsIsInvalid()
        {
            RLVCourse rlv = new RLVCourse();
            // The frame block claims a million 8-byte records while the file holds only three, so
            // loading must mark the course invalid instead of reading past the end.
            rlv.load(WriteRlv(1000000));
            Assert.False(rlv.Valid);
        }

        [Fact]
        public void VideoCourseSkipsUnknownBlocksAndInfoBoxesWaitForTheirFrame()
        {
            string file = Path.Combine(dir, "boxes.rlv");
            using (BinaryWriter w = new BinaryWriter(File.Create(file)))
            {
                w.Write((short)2000);
                w.Write((short)100);
                w.Write(2);
                // A block with an unrecognized fingerprint and two 4-byte records comes first.
                // Loading must skip it by count times size to reach the next block.
                Block(w, 2050, 2, 4);
                w.Write(1); w.Write(2);
                Block(w, 2030, 1, 8);
                w.Write(100); w.Write(0);
            }
            RLVCourse rlv = new RLVCourse();
            rlv.load(file);

            Assert.True(rlv.Valid);
            Assert.Single(rlv.InfoBoxes);
            int index, frame, command;
            float distance;
            // The single info box carries frame 100, so a lookup at frame 10 finds none (-1),
            // while frame 100 returns index 0.
            rlv.getInfoBox(0f, 10, out index, out frame, out distance, out command);
            Assert.Equal(-1, index);
            rlv.getInfoBox(0f, 100, out index, out frame, out distance, out command);
            Assert.Equal(0, index);
        }

        [Fact]
        public void CourseGeometryAlongThePath()
        {
            Course c = Tour("Hill", "", 100, 104, 101);
            c.calculateDistances();

            Assert.Equal(200, c.getLengthInMeter(), 6);
            int index;
            CoursePoint p;
            double pitch;
            Vector2D dir2;
            // 0.05 lands halfway along the first 100 m segment (height 102, pitch 4/100), which
            // fits a distance in kilometres; index 1 is the point ending that segment. 0.3 lies
            // past the 0.2 km end, so the call returns false.
            Assert.True(c.calculatePathPoint(0, 0.05, out index, out p, out pitch, out dir2));
            Assert.Equal(1, index);
            Assert.Equal(102, p.Height, 6);
            Assert.Equal(0.04, pitch, 6);
            Assert.Equal(1, dir2.Y, 6);
            Assert.False(c.calculatePathPoint(0, 0.3, out index, out p, out pitch, out dir2));
            // getHeightAt returns the end point's 101 at 150 m, not 102.5 interpolated between 104
            // and 101, and keeps 101 past the end at 500 m.
            Assert.Equal(101, c.getHeightAt(150));
            Assert.Equal(101, c.getHeightAt(500));
            // Pitches are percentages here: +4 m and -3 m over 100 m give 4 and -3. HeightDiff is
            // the highest minus the lowest point, 104 - 100.
            Assert.Equal(4, c.MaxPitch, 6);
            Assert.Equal(-3, c.MinPitch, 6);
            Assert.Equal(4, c.HeightUp, 6);
            Assert.Equal(3, c.HeightDown, 6);
            Assert.Equal(4, c.HeightDiff, 6);
        }

        [Fact]
        public void PowerAndSpeedDistanceCoursesAreDistanceBased()
        {
            Course c = new Course();
            c.CourseType = CourseType.ctPowerDistance;
            Assert.False(c.IsTimeBased);
            c.CourseType = CourseType.ctSpeedDistance;
            Assert.False(c.IsTimeBased);
            c.CourseType = CourseType.ctFitness;
            Assert.True(c.IsTimeBased);
        }

        [Fact]
        public void LiveChangesOfPowerSpeedPitchAndPulse()
        {
            Course c = Program(100, 150);

            // At time 30 s, inside the first 60 s step, the change applies from that step to the
            // end: every watt rises by 10.
            Assert.True(c.incPower(30, 400, 10));
            Assert.Equal(new[] { 110.0, 160.0 }, new[] { c.Points[0].Watt, c.Points[1].Watt });
            // 160 + 10 would exceed the limit 165, so the call fails and no point changes. The
            // next decrease starts from 110, not 120, and brings point 0 back to 100.
            Assert.False(c.incPower(30, 165, 10));
            Assert.True(c.decPower(30, 50, 10));
            Assert.Equal(100, c.Points[0].Watt);

            // Time 90 s falls in the second step (60 to 120 s), so only point 1 changes.
            Assert.True(c.incSpeed(90, 30, 1.5));
            Assert.Equal(new[] { 20.0, 21.5 }, new[] { c.Points[0].Speed, c.Points[1].Speed });
            Assert.True(c.decSpeed(90, 10, 0.5));
            Assert.Equal(21, c.Points[1].Speed);

            Assert.True(c.incPitch(0, 10, 2));
            Assert.Equal(3, c.Points[0].Inclination);
            Assert.True(c.decPitch(0, -5, 1));
            Assert.Equal(2, c.Points[1].Inclination);

            Assert.True(c.incPulse(0, 200, 5));
            Assert.Equal(125, c.Points[1].Pulse);
            Assert.True(c.decPulse(0, 10));
            Assert.Equal(115, c.Points[0].Pulse);
            // past the course's end nothing changes
            Assert.False(c.incPower(500, 400, 10));
        }

        [Fact]
        public void NoEndProgramGrowsAPointPastItsLastStep()
        {
            Course c = Program(100, 150);
            c.NoEnd = true;

            // With NoEnd, the change at 100 s splits the second step: point 1 keeps 40 s (60 to
            // 100) at 150 W, and a new third point starts at 100 with 160 W.
            Assert.True(c.incPower(100, 400, 10));

            Assert.Equal(3, c.Points.Count);
            Assert.Equal(40, c.Points[1].StepLength);
            Assert.Equal(160, c.Points[2].Watt);
            Assert.Equal(100, c.Points[2].DistanceFromStart);
        }

        /// <summary>A segment through the points (x, y), metres east and north of 500000/5320000.</summary>
        private static CourseSegment Segment(int id, int start, int end, params double[] xy)
        {
            CourseSegment s = new CourseSegment();
            s.ID = id;
            s.StartID = start;
            s.EndID = end;
            for (int i = 0; i < xy.Length; i += 2)
            {
                CoursePoint p = new CoursePoint();
                p.Position2D = new Point2D(500000 + xy[i], 5320000 + xy[i + 1]);
                p.Height = 200;
                s.Points.Add(p);
            }
            return s;
        }

        [Fact]
        public void RoutesOverARouteNetwork()
        {
            // Built as the map editor builds it (no distances set), saved and loaded again
            Course built = new Course();
            built.CourseType = CourseType.ctRouteNetwork;
            foreach (int id in new[] { 1, 2, 3 })
            {
                CourseRoutePoint rp = new CourseRoutePoint();
                rp.ID = id;
                rp.Position2D = new Point2D(500000, 5320000 + 100 * (id - 1));
                built.RoutePoints.Add(rp);
            }
            // 1 -> 2 is stored from 2 to 1; the direct road 1 -> 3 bends 500 m east (about 1020 m)
            built.RouteSegments.Add(Segment(10, 2, 1, 0, 100, 0, 0));
            built.RouteSegments.Add(Segment(20, 2, 3, 0, 100, 0, 200));
            built.RouteSegments.Add(Segment(30, 1, 3, 0, 0, 500, 100, 0, 200));
            // The course goes through the XML string writer and reader, so routing runs on what
            // loading rebuilds rather than on the object built above.
            Course c = CourseLoader.loadPathFromXMLString(CourseLoader.savePathToXMLString(built), "test");
            int changed = 0;
            c.PointsChanged += course => changed++;

            c.initRouting();
            // Via point 2, the route is 100 + 100 = 200 m, against about 1020 m for the bend of
            // segment 30, so the route takes segments 10 and 20.
            c.calculateRoute(1, 3);

            Assert.Equal(1, changed);
            // Segment 10 reversed gives 0 and 100, and segment 20 gives 100 and 200. Point 2
            // appears twice because the ends of both segments are kept. PointsChanged fired once
            // for the whole route, as asserted above.
            Assert.Equal(new[] { 0.0, 100, 100, 200 }, c.Points.ConvertAll(p => Math.Round(p.Position2D.Y - 5320000, 2)).ToArray());
            Assert.Equal(200, c.getLengthInMeter(), 2);
            Assert.Equal(200, c.Points[3].DistanceFromStart, 2);
        }
    }
}
