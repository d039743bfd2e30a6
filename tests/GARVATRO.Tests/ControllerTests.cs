/*
 * Drives the training controller end to end against simulated ergometers and a per-test database,
 * checking what it sets on the devices, what it records and what it stores. The constructor builds
 * fresh state for each test: a database file in its own folder, two simulated devices on ports 3
 * and 6, a device factory bound to them and a new controller. Dispose tears this down in reverse
 * order so that the next test in the shared "DB.Instance" collection starts clean. Most tests
 * start a course, poll with WaitFor until the devices or the records reach a state, stop the
 * training, call Drain so queued database work has finished, and then read back what was stored.
 * The rest call calculation methods of the controller and of the fitness test directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GARVATRO.CourseManager;
using GARVATRO.Database;
using GARVATRO.DataModel;
using GARVATRO.Device;
using GARVATRO.TrainingController;
using Stubs.Ergometer;
using Xunit;
using DBCommon = GARVATRO.Database.Common;
using static GARVATRO.Tests.TestDB;

namespace GARVATRO.Tests
{
    /// <summary>
    /// The training controller on the data model of DataModelFixture, a database on a
    /// temporary file and simulated ergometers (stubs/Ergometer) on COM3 and COM6. The devices'
    /// clocks run 6 times faster than real time: the device layer takes a new time only when it
    /// moved on by 1 to 4 s since the last poll (every 0.5 s).
    /// </summary>
    [Collection("DB.Instance")]
    public class ControllerTests : IClassFixture<DataModelFixture>, IDisposable
    {
        /// <summary>
        /// Device type passed to connectDevice, and the ID that Connect waits for the device to
        /// report before it hands the device back.
        /// </summary>
        private const int C120 = 27;

        private readonly DataModelFixture fx;
        private readonly string dir;
        private readonly DB db;
        private readonly ErgometerConnections ports;
        private readonly SimulatedErgometer ergo;
        private readonly SimulatedErgometer ergo2;
        private readonly Controller controller;

        public ControllerTests(DataModelFixture fixture)
        {
            fx = fixture;
            // A fresh folder per test, named by a new GUID, so no test reads a database file that
            // another test wrote.
            dir = Path.Combine(fx.Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            db = DB.Instance;
            // The database is a shared singleton, so it is closed before its filename changes and
            // then reopened on the new file.
            Close(db);
            db.DatabaseFilename = Path.Combine(dir, "users.db");
            db.openDB();

            // Port settings come from the GERAETE.INI copied next to the test binaries.
            ports = new ErgometerConnections(Path.Combine(AppContext.BaseDirectory, "GERAETE.INI"));
            // The two simulated devices are built with the same arguments except the last one.
            // Their rpm and pulse values are fixed below, which is what the multi-user test later
            // checks as user 2's average rpm of 70.
            ergo = new SimulatedErgometer(ErgometerKind.Ergometer, "SE1X0105", "3300", "SE1X\tC120", "0", "000123");
            ergo2 = new SimulatedErgometer(ErgometerKind.Ergometer, "SE1X0105", "3300", "SE1X\tC120", "0", "000124");
            ergo.Rpm = 80;
            ergo.Pulse = 110;
            ergo2.Rpm = 70;
            ergo2.Pulse = 100;
            // Port numbers match the ones passed to Connect, so Connect(3) reaches ergo and
            // Connect(6) reaches ergo2.
            ports.Attach(3, ergo);
            ports.Attach(6, ergo2);
            // The factory's connections and platform are static and are set before
            // initializeDeviceDll, which uses the test folder for both of its paths.
            DeviceFactory.ConnectionInterfaces = ports;
            DeviceFactory.Platform = new PELLERIX.Platform.Platform();
            DeviceFactory.Instance.initializeDeviceDll(dir, dir, false);

            // Set off on the shared data model before the controller is built, for every test.
            GARVATRODataModel.Instance.Settings.RecoveryAfterTraining = false;
            Controller.Platform = GARVATRODataModel.Platform;
            controller = new Controller();
        }

        public void Dispose()
        {
            // A training can still be running if a test failed before its stop call, so it is
            // stopped first. The controller is disposed before the device factory is killed, and
            // both before the database closes.
            if (controller.IsRunning)
                controller.stopTraining(true);
            controller.Dispose();
            // The pacer test sets a current user on the shared data model, and this clears it for
            // the next test.
            if (GARVATRODataModel.Instance.CurrentUser != null)
                GARVATRODataModel.Instance.CurrentUser = null;
            DeviceFactory.killInstance();
            // A short pause after the device factory is killed, before the database is closed.
            Thread.Sleep(150);
            Close(db);
        }

        private static void Drain(DB d)
        {
            // Polls HasWork every 10 ms for at most 500 rounds, about 5 s, and then waits 50 ms
            // more. Tests call it before they read stored trainings or points, so that queued
            // writes are done.
            for (int i = 0; i < 500 && d.HasWork; i++)
                Thread.Sleep(10);
            Thread.Sleep(50);
        }

        private static bool WaitFor(Func<bool> condition, int timeoutMS = 15000)
        {
            // Checks the condition every 50 ms until the deadline, 15 s by default. The last check
            // after the loop means a condition that turns true right at the deadline still passes.
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMS);
            while (DateTime.UtcNow < end)
            {
                if (condition())
                    return true;
                Thread.Sleep(50);
            }
            return condition();
        }

        private DeviceErgoMeter Connect(int port)
        {
            // A handle of 0 or less means the connect failed. The device object exists at once,
            // but the test waits until it reports type C120 before it is used as an ergometer.
            int handle = DeviceFactory.Instance.connectDevice(C120, port, 0, 0);
            Assert.True(handle > 0);
            DeviceBase dev = DeviceFactory.Instance.getDeviceByHandle(handle);
            Assert.True(WaitFor(() => dev.getCurrentDeviceID() == C120));
            return (DeviceErgoMeter)dev;
        }

        private User NewUser(string name, double weight)
        {
            // The user is created under the database root before its weight is set.
            User u = new User();
            u.create(name, db.getRoot());
            u.Weight = weight;
            return u;
        }

        /// <summary>
        /// A power program: one point per watt value, each stepSeconds long.
        /// </summary>
        private static Course PowerCourse(int stepSeconds, params int[] watts)
        {
            Course c = new Course();
            // The stored training keeps this ID as its CourseID, which the first test checks as
            // the string "4711".
            c.ID = 4711;
            c.Name = "Steps";
            c.CourseType = DBCommon.CourseType.ctFitness;
            foreach (int w in watts)
            {
                CoursePoint p = new CoursePoint();
                p.Watt = w;
                p.StepLength = stepSeconds;
                c.addPoint(p);
            }
            return c;
        }

        /// <summary>
        /// A height profile running north, a point every 100 m with the given heights.
        /// </summary>
        private static Course HillCourse(params double[] heights)
        {
            Course c = new Course();
            c.ID = 4712;
            c.Name = "Hill";
            c.CourseType = DBCommon.CourseType.ctHeightProfile;
            for (int i = 0; i < heights.Length; i++)
            {
                CoursePoint p = new CoursePoint();
                // Points lie 100 m apart in the projected y direction, so heights that rise by 10
                // per point make a 10 % grade. calculateDistances fills in the distances along the
                // path that calculatePathPoint and the start position rely on.
                p.Position2D = new WMGeo.Point2D(500000, 5320000 + 100 * i);
                p.Height = heights[i];
                c.addPoint(p);
            }
            c.calculateDistances();
            return c;
        }

        #region jobs

        [Fact]
        public void SingleUserTraining_RunsTheCourse_SetsThePowerAndStoresTheTrainingAndItsPoints()
        {
            // With the device clock 6 times faster, the two 20 s steps, 40 s of device time, take
            // roughly 7 s of real time.
            ergo.TimeFactor = 6;
            DeviceErgoMeter dev = Connect(3);
            User u = NewUser("Ann", 70);

            // The start and target arguments are -1, so the course runs from its start to its end.
            Assert.Equal(Controller.START_SUCCESS, controller.startSingleUserTraining(u, dev, PowerCourse(20, 60, 120), -1, -1, false, -1, -1));
            Assert.True(controller.IsRunning);
            Assert.True(WaitFor(() => ergo.Power == 60));
            Assert.True(WaitFor(() => ergo.Power == 120));
            Assert.True(WaitFor(() => GARVATRODataModel.Instance.TrainingEnd));

            TrainingUser tu = controller.Users[0];
            Assert.True(tu.IsAtEnd);
            // More than 10 records also keeps the run above the size that stopTraining deletes
            // (see StopTraining_DeletesARunOfTenPointsOrLess).
            Assert.True(tu.TrainingDataRecords.Count > 10);
            Assert.Contains(tu.TrainingDataRecords, d => d.TargetPower == 60);
            Assert.Contains(tu.TrainingDataRecords, d => d.TargetPower == 120);
            Drain(db);
            Training stored = db.getUserTrainings(u.ID).Single();
            Assert.Equal(tu.TrainingRecord.ID, stored.ID);
            Assert.Equal("4711", stored.CourseID);
            // The duration counts device seconds, so two 20 s steps give at least 40.
            Assert.True(stored.Duration >= 40);
            Assert.Equal(tu.TrainingDataRecords.Count, stored.getPoints().Count);
            Assert.True(tu.CourseInfoData.Finished);
        }

        [Fact]
        public void HillCourse_AdvancesBySpeedTimesTime_AndSetsThePowerOfTheSlopeAtThePosition()
        {
            ergo.TimeFactor = 6;
            DeviceErgoMeter dev = Connect(3);
            User u = NewUser("Olga", 70);
            // 1100 m: 10 % for 400 m, then flat; the ride starts 20 m below the crest
            Course hill = HillCourse(100, 110, 120, 130, 140, 140, 140, 140, 140, 140, 140, 140);
            // The start is 0.38 km. Points 0 to 4 climb from 100 to 140 over the first 400 m, so
            // the ride starts on the 10 % slope 20 m below the crest. A return of 1 is the value
            // the other tests compare against START_SUCCESS.
            Assert.Equal(1, controller.startSingleUserTraining(u, dev, hill, 0.38, -1, false, -1, -1));
            TrainingUser tu = controller.Users[0];
            // Record distances are in km from the start, so more than 0.04 means the rider is 40 m
            // along, at 420 m and past the crest.
            Assert.True(WaitFor(() => tu.IsAtEnd || (tu.TrainingDataRecords.Count > 2 && tu.LastTrainingData.Distance > 0.04), 20000));
            // the device (400 W at most) leaves its maximum once the rider is over the crest
            Assert.True(WaitFor(() => ergo.Power < dev.MaxValue));
            controller.stopTraining(true);
            Assert.False(tu.IsAtEnd);

            List<TrainingData> rec = tu.TrainingDataRecords;
            for (int i = 1; i < rec.Count; i++)
            {
                // km/h * s: the step of the speed of the tick before over the time between the ticks
                double seconds = (tu.TimeDist[i].Time - tu.TimeDist[i - 1].Time).TotalSeconds;
                // Speed in km/h is divided by 3.6 to give m/s, then multiplied by the seconds
                // between the ticks and divided by 1000 to give km. For example, 36 km/h over 1 s
                // is 10 m, or 0.01 km. Each step must fall within 25 % of that.
                double step = rec[i - 1].Speed / 3.6 * seconds / 1000;
                Assert.InRange(rec[i].Distance - rec[i - 1].Distance, step * 0.75, step * 1.25);
            }
            foreach (TrainingData d in rec)
            {
                int index;
                CoursePoint p;
                double pitch;
                WMGeo.Vector2D dir;
                // The course position is the start offset plus the record's distance, which shows
                // that records keep distance relative to the start. The grade stored in each
                // record is the path pitch times 100.
                Assert.True(hill.calculatePathPoint(0, 0.38 + d.Distance, out index, out p, out pitch, out dir));
                Assert.Equal(pitch * 100, d.Grade, 6);
            }
            TrainingData up = rec.First(), flat = rec.Last();
            Assert.Equal(10, up.Grade, 6);
            Assert.Equal(0, flat.Grade, 6);
            Assert.True(up.TargetPower > flat.TargetPower);
            // in 5 W steps
            Assert.InRange(ergo.Power, flat.TargetPower - 5, flat.TargetPower + 5);
        }

        [Fact]
        public void StopTraining_StopsTheDevice_KeepsTheTrainingAndCalculatesItsStatistics()
        {
            ergo.TimeFactor = 6;
            DeviceErgoMeter dev = Connect(3);
            User u = NewUser("Ben", 80);
            // A single 600 s step at 100 W cannot end by itself within the wait, so the training
            // ends only through stopTraining.
            Assert.Equal(1, controller.startSingleUserTraining(u, dev, PowerCourse(600, 100), -1, -1, false, -1, -1));
            TrainingUser tu = controller.Users[0];
            // Over 10 records, so the stopped training is kept rather than deleted.
            Assert.True(WaitFor(() => tu.TrainingDataRecords.Count > 10));

            controller.stopTraining(true);
            Assert.False(controller.IsRunning);
            Assert.False(dev.isTrainingStarted());
            // After the stop, the data model's result is the same object as the user's training
            // record.
            Assert.Same(tu.TrainingRecord, GARVATRODataModel.Instance.TrainingResult);
            Drain(db);
            Training stored = db.getUserTrainings(u.ID).Single();
            TrainingStats stats = stored.Statistics;
            Assert.Equal(stored.ID, stats.PID);
            Assert.Equal(stored.Duration, stats.Duration);
            // The only target was 100 W, so the stored maximum power is 100.
            Assert.Equal(100, stats.Power_Max, 0);
        }

        [Fact]
        public void ContinueTraining_AddsThePointsToTheInterruptedTraining()
        {
            ergo.TimeFactor = 6;
            DeviceErgoMeter dev = Connect(3);
            User u = NewUser("Cid", 75);
            Course course = PowerCourse(600, 80);
            Assert.Equal(1, controller.startSingleUserTraining(u, dev, course, -1, -1, false, -1, -1));
            Assert.True(WaitFor(() => controller.Users[0].TrainingDataRecords.Count > 10));
            controller.stopTraining(true);
            Drain(db);
            Training first = db.getUserTrainings(u.ID).Single();
            int before = first.getPoints().Count;
            int duration = first.Duration;

            // Continuing with the stored training first loads its points into the user's records,
            // which is why the count equals before.
            Assert.Equal(1, controller.continueTraining(u, dev, course, first));
            TrainingUser tu = controller.Users[0];
            Assert.Equal(before, tu.TrainingDataRecords.Count);
            Assert.True(WaitFor(() => tu.TrainingDataRecords.Count > before + 5));
            controller.stopTraining(true);
            Drain(db);

            Training again = db.getUserTrainings(u.ID).Single();
            Assert.Equal(first.ID, again.ID);
            // The same training row is extended rather than a new one added, and one continue
            // entry is stored for it.
            Assert.Single(again.getContinues());
            Assert.True(again.getPoints().Count > before + 5);
            // the device counts on from the stored duration
            Assert.True(again.Duration > duration);
            // Points added after the continue carry times that count on from the stored duration.
            Assert.True(again.getPoints().Skip(before).All(p => p.PointInTime >= duration));
        }

        [Fact]
        public void MultiUserTraining_DrivesBothDevicesAndStoresATrainingPerUser()
        {
            ergo.TimeFactor = 6;
            ergo2.TimeFactor = 6;
            DeviceErgoMeter dev1 = Connect(3);
            DeviceErgoMeter dev2 = Connect(6);
            User u1 = NewUser("Dora", 60);
            User u2 = NewUser("Emil", 90);
            UserToDeviceList users = new UserToDeviceList();
            // The empty third argument is passed the same way for both users. The order of this
            // list is the order of controller.Users, so Users[1] is the user on ergo2.
            users.Add(new UserToDevice(dev1, u1, ""));
            users.Add(new UserToDevice(dev2, u2, ""));

            Assert.Equal(1, controller.startMultiUserTraining(users, PowerCourse(600, 90), -1, -1, false, -1, -1));
            Assert.Equal(2, controller.Users.Count);
            Assert.True(WaitFor(() => ergo.Power == 90 && ergo2.Power == 90));
            Assert.True(WaitFor(() => controller.Users.All(tu => tu.TrainingDataRecords.Count > 10)));
            controller.stopTraining(true);
            Assert.False(dev1.isTrainingStarted() || dev2.isTrainingStarted());
            Drain(db);

            // Each user gets a training of their own, so there are two distinct IDs.
            Assert.Equal(2, controller.TrainingIDs.Distinct().Count());
            Assert.Single(db.getUserTrainings(u1.ID));
            Assert.Single(db.getUserTrainings(u2.ID));
            // ergo2 always reports 70 rpm, so its user's average is 70.
            Assert.Equal(70, controller.Users[1].RpmAvMinMax.Average, 0);
        }

        [Fact]
        public void MultiUserTraining_PlacesTheRidersAtTheStartPositionInMetres()
        {
            UserToDeviceList users = new UserToDeviceList();
            users.Add(new UserToDevice(Connect(3), NewUser("Gus", 70), ""));
            // Here the start position is given in km and the data model shows it in metres, so
            // 0.25 becomes 250 to 260.
            Assert.Equal(1, controller.startMultiUserTraining(users, HillCourse(100, 110, 120, 130), 0.25, -1, false, -1, -1));
            Assert.InRange(GARVATRODataModel.Instance.UserPositions[0].Distance, 250, 260);
        }

        [Fact]
        public void Pacer_RidesAnEarlierTrainingBesideTheUser_AndStoresNothing()
        {
            ergo.TimeFactor = 6;
            DeviceErgoMeter dev = Connect(3);
            User u = NewUser("Finn", 70);
            // Set as the current user before the earlier training is recorded, then cleared in
            // Dispose.
            GARVATRODataModel.Instance.CurrentUser = u;
            Course course = PowerCourse(600, 100);
            Assert.Equal(1, controller.startSingleUserTraining(u, dev, course, -1, -1, false, -1, -1));
            Assert.True(WaitFor(() => controller.Users[0].TrainingDataRecords.Count > 10));
            controller.stopTraining(true);
            Drain(db);
            Training earlier = db.getUserTrainings(u.ID).Single();

            Assert.Equal(1, controller.startSingleUserTraining(u, dev, course, -1, -1, false, -1, -1));
            // the pacer starts at the device time of the new session
            Assert.True(WaitFor(() => controller.Users[0].TrainingDataRecords.Count > 0));
            // The pacer is added once the new session has at least one record, so it can start at
            // that session's device time.
            controller.setPacerTrainings(new List<Training> { earlier });
            Assert.Equal(2, controller.Users.Count);
            TrainingUser pacer = controller.Users[1];
            Assert.True(pacer.IsGhost);
            // The pacer runs on a ghost device and drives no hardware port.
            Assert.True(pacer.Device.isGhostDevice());
            Assert.True(WaitFor(() => pacer.TrainingDataRecords.Count > 3 && controller.Users[0].TrainingDataRecords.Count > 10));
            controller.stopTraining(true);
            Drain(db);

            // the user's second training, none for the pacer
            Assert.Equal(2, db.getUserTrainings(u.ID).Count);
            // TrainingIDs lists only the real user's new training. The pacer's record is not
            // valid, so nothing is stored for it.
            Assert.Equal(new[] { controller.Users[0].TrainingRecord.ID }, controller.TrainingIDs.ToArray());
            Assert.False(pacer.TrainingRecord.Valid);
        }

        [Fact]
        public void CalculatePower_GrowsWithSlopeSpeedAndWeight_AndGearsScaleTheSpeed()
        {
            DeviceErgoMeter dev = Connect(3);
            User u = NewUser("Gus", 70);
            u.PowerFactor = 100;
            // A start and an immediate stop come before the direct calculatePower calls. v is
            // filled in by reference with the speed in m/s.
            Assert.Equal(1, controller.startSingleUserTraining(u, dev, PowerCourse(600, 100), -1, -1, false, -1, -1));
            controller.stopTraining(true);
            double v = 0;

            // 36 km/h, 5 % up, 70 kg + 10 kg device: 1.03 * (9.81*80*10*0.05 + 9.81*80*10*0.008 + 0.23*10^3)
            double p = controller.calculatePower(dev, 36, 70, 0.05, ref v, DBCommon.GearSet.gsRennrad, false, 0, double.NaN);
            Assert.Equal(10, v, 6);
            // 36 km/h divided by 3.6 gives 10 m/s for the road gear set.
            Assert.Equal(1.03 * (392.4 + 62.784 + 230), p, 3);
            Assert.True(controller.calculatePower(dev, 36, 70, 0.08, ref v, DBCommon.GearSet.gsRennrad, false, 0, double.NaN) > p);
            Assert.True(controller.calculatePower(dev, 40, 70, 0.05, ref v, DBCommon.GearSet.gsRennrad, false, 0, double.NaN) > p);
            Assert.True(controller.calculatePower(dev, 36, 90, 0.05, ref v, DBCommon.GearSet.gsRennrad, false, 0, double.NaN) > p);
            // slipstream at 5 m: the air resistance is cut to 70 %
            Assert.Equal(1.03 * (392.4 + 62.784 + 230 * 0.7), controller.calculatePower(dev, 36, 70, 0.05, ref v, DBCommon.GearSet.gsRennrad, true, 0.005, double.NaN), 3);

            // the magnet trainer's table: gear 1 turns 36 km/h into 0.3 * 10 m/s
            dev.setUsedGear(1);
            controller.calculatePower(dev, 36, 70, 0.05, ref v, DBCommon.GearSet.gsMagnetTrainer, false, 0, double.NaN);
            Assert.Equal(3, v, 6);
            // downhill the power does not fall below the device's minimum
            Assert.Equal(dev.MinValue, controller.calculatePower(dev, 36, 70, -0.2, ref v, DBCommon.GearSet.gsRennrad, false, 0, double.NaN));
        }

        [Fact]
        public void FitnessTest_GeneratesTheStepCourse_AndEvaluatesATestRun()
        {
            DeviceErgoMeter dev = Connect(3);
            User u = NewUser("Hanna", 75);
            u.Gender = DBCommon.UserGender.ugMale;
            u.SportType = DBCommon.SportTypeEnum.stMid;
            u.IdlePulse = 60;
            u.Birthday = DateTime.Today.AddYears(-40).AddDays(-10);
            // The fitness test is bound to a device and a user, whose sex, sport type, resting
            // pulse and age of 40 set its values.
            IPNTest test = new IPNTest(dev, u, "Test");

            Course course = test.generateCourse();
            Assert.Equal(DBCommon.CourseType.ctCoaching, course.CourseType);
            Assert.True(course.IsIPNTest);
            Assert.True(course.WithTargetPulse);
            // 132 is the target pulse for this user profile, and the generated course carries it.
            Assert.Equal(132, course.TargetPulse);
            // 25 * 145 * 75 / 10000 = 27 W a step, rounded down to 5 W
            Assert.Equal(new double[] { 25, 50, 80, 105, 135 }, Enumerable.Range(0, course.getNumberOfPoints(0)).Select(i => course.getPoint(0, i).Watt).ToArray());

            // a run whose pulse passes the target pulse (132) during the 105 W step
            Training t = new Training();
            t.TargetPulse = course.TargetPulse;
            t.create("Test", u);
            double[,] run = { { 25, 100 }, { 50, 110 }, { 80, 120 }, { 105, 128 }, { 105, 133 }, { 135, 140 } };
            for (int i = 0; i < run.GetLength(0); i++)
            {
                TrainingData d = new TrainingData();
                // Points are 90 s apart, one per row of run, each row being a power and a pulse.
                d.PointInTime = (i + 1) * 90;
                d.Power = run[i, 0];
                d.Pulse = run[i, 1];
                t.addPoint(d);
            }
            // Lets the queued point writes finish before evaluateTest reads the training.
            Drain(db);

            int pulseResult, bfResult, power;
            Assert.True(test.evaluateTest(t, course, out pulseResult, out bfResult, out power));
            // from the 80 W step, by the pulse rise from 128 (first above it) to 140 (last):
            // 80 + 25 * (132 - 128) / (140 - 128)
            Assert.Equal(88, power);
            // The fitness result is checked only against a range, here 500 to 700.
            Assert.InRange(bfResult, 50 * 10, 70 * 10);
            Assert.InRange(pulseResult, 60, 220 - 40);

            // a pulse that never rises gives no result
            Training flat = new Training();
            flat.TargetPulse = course.TargetPulse;
            flat.create("Flat", u);
            for (int i = 0; i < run.GetLength(0); i++)
            {
                TrainingData d = new TrainingData();
                d.PointInTime = (i + 1) * 90;
                d.Power = run[i, 0];
                d.Pulse = 140;
                flat.addPoint(d);
            }
            Drain(db);
            // A pulse that stays at 140 never rises, so there is nothing to interpolate. The test
            // returns false and the power out value is 0.
            Assert.False(test.evaluateTest(flat, course, out pulseResult, out bfResult, out power));
            Assert.Equal(0, power);
        }

        [Fact]
        public void CoachingProgram_IsGeneratedFromTheTestResult()
        {
            DeviceErgoMeter dev = Connect(3);
            User u = NewUser("Ida", 65);
            IPNTest test = new IPNTest(dev, u, "Coach");

            // With a scale factor of 100, every block is one minute long. Pulse targets lie
            // between 119 and 161, and pause points carry a pulse of 0.
            Course program = test.coachingGenerateProgram(0, 140, 100, 120);
            Assert.Equal(DBCommon.CourseType.ctCoaching, program.CourseType);
            Assert.True(program.IsIPNCourse);
            Assert.True(program.HRCStartPower > 0);
            int n = program.getNumberOfPoints(0);
            Assert.True(n > 0);
            List<CoursePoint> points = Enumerable.Range(0, n).Select(i => program.getPoint(0, i)).ToList();
            Assert.All(points, p => Assert.Equal(60, p.StepLength));
            // one-minute blocks at the category's target pulse around the base rate; pauses have none
            Assert.Contains(points, p => p.Pulse > 0);
            Assert.All(points.Where(p => p.Pulse > 0), p => Assert.InRange(p.Pulse, 119, 161));

            // the scale factor stretches the flagged blocks
            Assert.True(test.coachingGenerateProgram(0, 140, 200, 120).getNumberOfPoints(0) > n);
        }

        [Fact]
        public void KeyHandlers_ScaleTheGraph_AndCoolDownLowersThePowerAndIsStored()
        {
            ergo.TimeFactor = 6;
            DeviceErgoMeter dev = Connect(3);
            User u = NewUser("Jan", 70);
            GARVATRODataModel.Instance.Settings.CoolDownTarget = 50;
            // Before a training starts, the scale key does nothing and returns false.
            Assert.False(controller.ScaleUpKeyPress());
            Assert.Equal(1, controller.startSingleUserTraining(u, dev, PowerCourse(600, 150), -1, -1, false, -1, -1));
            TrainingUser tu = controller.Users[0];

            GARVATRODataModel.Instance.ViewIsInTraining = true;
            int scale = GARVATRODataModel.Instance.GraphViewScale;
            // Scale keys act only while the view is in training: scaling down raises
            // GraphViewScale by one and scaling up lowers it by one. Once ViewIsInTraining is
            // false, they return false.
            Assert.True(controller.ScaleDownKeyPress());
            Assert.Equal(scale + 1, GARVATRODataModel.Instance.GraphViewScale);
            Assert.True(controller.ScaleUpKeyPress());
            Assert.Equal(scale, GARVATRODataModel.Instance.GraphViewScale);
            GARVATRODataModel.Instance.ViewIsInTraining = false;
            Assert.False(controller.ScaleDownKeyPress());

            Assert.True(WaitFor(() => dev.getCurrentPower() == 150 && tu.TrainingDataRecords.Count > 2));
            // no cool-down from a power at or below its target
            GARVATRODataModel.Instance.Settings.CoolDownTarget = 150;
            // The power is 150 W and the target is 150, so no cool-down starts and nothing is
            // recorded.
            Assert.False(controller.CoolDownKeyPress());
            Assert.Empty(tu.TrainingCoolDownData);
            GARVATRODataModel.Instance.Settings.CoolDownTarget = 50;
            // The first press starts a cool-down entry. The second press, after the power has
            // fallen, ends it, so its End is after its Start.
            Assert.True(controller.CoolDownKeyPress());
            Assert.Single(tu.TrainingCoolDownData);
            // the power falls by 5 W every 2 s of device time from 150 W
            Assert.True(WaitFor(() => ergo.Power <= 130));
            Assert.True(controller.CoolDownKeyPress());
            Assert.True(tu.TrainingCoolDownData[0].End > tu.TrainingCoolDownData[0].Start);
            Drain(db);
            // The ended cool-down is written to the training record.
            Assert.Single(tu.TrainingRecord.getCoolDownValues());
        }

        #endregion

        #region rules the jobs rest on

        [Fact]
        public void Start_RejectsAMissingUserOrCourse_AndAStartBehindTheTarget()
        {
            DeviceErgoMeter dev = Connect(3);
            User u = NewUser("Kim", 70);
            // A null user, a course without points, and a start of 50 behind a target of 20 all
            // return START_COURSE. No training starts and none is stored.
            Assert.Equal(Controller.START_COURSE, controller.startSingleUserTraining(null, dev, PowerCourse(60, 100), -1, -1, false, -1, -1));
            Assert.Equal(Controller.START_COURSE, controller.startSingleUserTraining(u, dev, new Course(), -1, -1, false, -1, -1));
            Assert.Equal(Controller.START_COURSE, controller.startSingleUserTraining(u, dev, PowerCourse(60, 100), 50, 20, false, -1, -1));
            Assert.False(controller.IsRunning);
            Assert.False(dev.isTrainingStarted());
            Assert.Empty(db.getUserTrainings(u.ID));
        }

        [Fact]
        public void MinusKey_WithThe3DMapOff_GoesBackToThe2DMap()
        {
            DeviceErgoMeter dev = Connect(3);
            User u = NewUser("Nina", 70);
            // A short start and stop on a height profile comes before the camera state is set.
            Assert.Equal(1, controller.startSingleUserTraining(u, dev, HillCourse(100, 100, 100), -1, -1, false, -1, -1));
            controller.stopTraining(true);
            GARVATRODataModel.Instance.HasVideo = false;
            GARVATRODataModel.Instance.CurrentCamera = -1;
            // Camera positions are a shared configuration, so a copy is kept and put back in the
            // finally block, along with the 3D map setting.
            List<CameraPosition> cameras = new List<CameraPosition>(Config.Instance.CameraPositions);
            Config.Instance.CameraPositions.Add(new CameraPosition());
            Config.Instance.CameraPositions.Add(new CameraPosition());
            Config.Instance.EnableBingMaps3D = false;
            try
            {
                // all cameras are 3D ones: none is left, the 2D map stays
                System.Threading.Tasks.Task press = System.Threading.Tasks.Task.Run(() => controller.ButtonMinusPressed(false));
                Assert.True(press.Wait(5000));
                Assert.Equal(-1, GARVATRODataModel.Instance.CurrentCamera);
            }
            finally
            {
                Config.Instance.EnableBingMaps3D = true;
                Config.Instance.CameraPositions.Clear();
                Config.Instance.CameraPositions.AddRange(cameras);
            }
        }

        [Fact]
        public void StopTraining_DeletesARunOfTenPointsOrLess()
        {
            ergo.TimeFactor = 6;
            DeviceErgoMeter dev = Connect(3);
            User u = NewUser("Lea", 70);
            Assert.Equal(1, controller.startSingleUserTraining(u, dev, PowerCourse(600, 100), -1, -1, false, -1, -1));
            // Stopping right after the second record leaves 10 points or fewer, so the training is
            // deleted and no result is kept.
            Assert.True(WaitFor(() => controller.Users[0].TrainingDataRecords.Count > 1));
            controller.stopTraining(true);
            Drain(db);
            Assert.Empty(db.getUserTrainings(u.ID));
            Assert.Null(GARVATRODataModel.Instance.TrainingResult);
        }

        [Fact]
        public void FitnessTest_OnATreadmill_StepsUpSpeedAndIncline()
        {
            // A treadmill is attached to port 4 only for this test and connected as device type
            // 30.
            SimulatedErgometer belt = new SimulatedErgometer(ErgometerKind.Treadmill, "LB1X0101", "3300", "LB1X\tT170", "0", "000456");
            ports.Attach(4, belt);
            int handle = DeviceFactory.Instance.connectDevice(30, 4, 0, 0);
            DeviceBase treadmill = DeviceFactory.Instance.getDeviceByHandle(handle);
            Assert.True(WaitFor(() => treadmill.getCurrentDeviceID() == 30));
            Assert.True(treadmill.IsTreadmill);
            User u = NewUser("Mia", 70);
            u.Gender = DBCommon.UserGender.ugMale;
            u.SportType = DBCommon.SportTypeEnum.stMid;
            u.Birthday = DateTime.Today.AddYears(-40).AddDays(-10);

            Course course = new IPNTest(treadmill, u, "Test").generateCourse();
            TreadmillPower tp = new TreadmillPower(u, treadmill);
            List<CoursePoint> steps = Enumerable.Range(0, course.getNumberOfPoints(0)).Select(i => course.getPoint(0, i)).ToList();
            Assert.True(steps.Count > 1);
            // The treadmill course sets no minimum rpm.
            Assert.Equal(-1, course.MinRPM);
            // the first step is the lowest incline at which a speed gives the base load of
            // 25 * 145 * 70 / 10000 * 0.769 = 19 W; every later step rises in power and incline
            Assert.Equal(treadmill.MinInclination, steps[0].Inclination);
            // 25 × 145 × 70 / 10000 × 0.769 is about 19.5 W, checked through TreadmillPower within
            // 18 to 20.
            Assert.InRange(tp.GetPower(steps[0].Speed, steps[0].Inclination), 18, 20);
            for (int i = 1; i < steps.Count; i++)
            {
                Assert.True(tp.GetPower(steps[i].Speed, steps[i].Inclination) > tp.GetPower(steps[i - 1].Speed, steps[i - 1].Inclination));
                // After the first step, every step is at least one unit of incline above the
                // minimum, and its speed stays within the belt's range.
                Assert.True(steps[i].Inclination >= treadmill.MinInclination + 1);
                Assert.InRange(steps[i].Speed, treadmill.MinValue, treadmill.MaxValue);
            }
        }

        #endregion
    }
}
