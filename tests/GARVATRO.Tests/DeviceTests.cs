/*
 * Tests the device layer against simulated hardware. The constructor attaches a simulated
 * ergometer, a simulated treadmill and a silent port to an ErgometerConnections stub. It then
 * hands that stub and a platform to the static DeviceFactory and initializes a fresh factory on a
 * temporary folder; Dispose tears the factory down again. Detection and polling run in the
 * background, so the tests wait with WaitFor, and Updated refreshes the cached values on each
 * check. The BLE tests replace the connection layer with BLEConnections, which forwards serial and
 * ANT calls to the same stub and builds fake BLE devices from fixed service lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GARVATRO.Database;
using GARVATRO.Device;
using GARVATRO.Device.ANT.FEC;
using GARVATRO.Device.ANT.HR;
using Stubs.Ergometer;
using Xunit;

namespace GARVATRO.Tests
{
    /// <summary>
    /// The device layer on the simulated ergometer (stubs/Ergometer): an ergometer on COM3, a
    /// treadmill on COM4 and a port without a device on COM5. DeviceFactory is a process-wide
    /// singleton, so these tests join the serial DB.Instance collection; each builds a new
    /// factory on its own configuration folder.
    /// </summary>
    [Collection("DB.Instance")]
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// Port numbers used with Attach and with the factory calls; the tests use 6 and 9 as well,
        /// for extra or unattached ports.
        /// </summary>
        private const int ErgoPort = 3;
        private const int TreadmillPort = 4;
        private const int SilentPort = 5;
        /// <summary>
        /// Device IDs that checkDevicePort returns for the simulated C120 and T170, and that
        /// connectDevice takes to pick the device to configure.
        /// </summary>
        private const int C120 = 27;
        private const int T170 = 30;

        /// <summary>
        /// Unique per test instance and passed as both folders to initializeDeviceDll, so stored
        /// devices and the ghost database never reach another test.
        /// </summary>
        private readonly string folder;
        /// <summary>
        /// Read from GERAETE.INI beside the test binaries; BLEConnections wraps this same instance,
        /// so serial ports stay attached when the BLE layer is swapped in.
        /// </summary>
        private readonly ErgometerConnections ports;
        private readonly SimulatedErgometer ergo;
        private readonly SimulatedErgometer treadmill;

        public DeviceTests()
        {
            // The "N" format writes the Guid as 32 hex digits without hyphens, which keeps the
            // folder name free of separators.
            folder = Path.Combine(Path.GetTempPath(), "garvatro-dev-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            ports = new ErgometerConnections(Path.Combine(AppContext.BaseDirectory, "GERAETE.INI"));
            // The last five arguments are the answers to ID, VE, KI, CA and SN, as
            // DetectsTheDeviceOnAPort shows in the text of getGeraeteIDInfo.
            ergo = new SimulatedErgometer(ErgometerKind.Ergometer, "SE1X0105", "3300", "SE1X\tC120", "0", "000123");
            treadmill = new SimulatedErgometer(ErgometerKind.Treadmill, "LB1X0101", "3300", "LB1X\tT170", "0", "000456");
            ports.Attach(ErgoPort, ergo);
            ports.Attach(TreadmillPort, treadmill);
            // A null device gives a port that opens but never answers; checkDevicePort reports -13
            // for it.
            ports.Attach(SilentPort, null);
            // Both statics are set before initializeDeviceDll, so the new factory is built on the
            // stub ports.
            DeviceFactory.ConnectionInterfaces = ports;
            DeviceFactory.Platform = new PELLERIX.Platform.Platform();
            DeviceFactory.Instance.initializeDeviceDll(folder, folder, false);
        }

        public void Dispose()
        {
            // Ends the singleton, so the next DeviceFactory.Instance builds a new factory and the
            // connected devices of this test go away.
            DeviceFactory.killInstance();
            // lets the stopped polling loop end before the next factory starts one
            Thread.Sleep(150);
            // Recursive delete also removes the stored device list and ghost.db.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Checks the condition every 50 ms until the timeout (10 s by default) and checks once
        /// more after the deadline, so a condition that became true during the last sleep still
        /// counts. It returns the result instead of throwing, so callers wrap it in Assert.True.
        /// </summary>
        private static bool WaitFor(Func<bool> condition, int timeoutMS = 10000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMS);
            while (DateTime.UtcNow < end)
            {
                if (condition())
                    return true;
                Thread.Sleep(50);
            }
            return condition();
        }

        /// <summary>
        /// Connects and waits until the connection has detected the configured device.
        /// </summary>
        private static DeviceBase Connect(int deviceID, int port)
        {
            // A handle above zero means the device was added; an unknown device ID gives -1, as
            // ADifferentDeviceOnThePortIsNotStarted shows.
            int handle = DeviceFactory.Instance.connectDevice(deviceID, port, 0, 0);
            Assert.True(handle > 0);
            DeviceBase dev = DeviceFactory.Instance.getDeviceByHandle(handle);
            // Detection runs after connectDevice returns, so the current ID is polled until it
            // matches the configured one.
            Assert.True(WaitFor(() => dev.getCurrentDeviceID() == deviceID));
            return dev;
        }

        private static bool Updated(DeviceBase dev, Func<bool> condition)
        {
            // Refreshes the cached values before the condition runs; inside WaitFor this happens
            // on every poll, so a getter never reads a value from before the wait.
            dev.UpdateCachedData();
            return condition();
        }

        [Fact]
        public void DetectsTheDeviceOnAPort()
        {
            Assert.Equal(C120, DeviceFactory.Instance.checkDevicePort(ErgoPort));
            // Holds only the type found by the last check, so it reads the C120 before the
            // treadmill port is checked.
            Assert.Equal(new[] { C120 }, DeviceFactory.Instance.getPossibleTypes());
            string info = DeviceFactory.Instance.getGeraeteIDInfo();
            Assert.StartsWith("ID=SE1X0105 VE=3300 KI=SE1X\tC120 CA=0", info);
            Assert.EndsWith("SN=000123", info);
            Assert.Equal("SE1X0105", DeviceFactory.Instance.getLastDetectionID());
            // Records the exact command order the detection sent: VE, then ID, VE again, KI, CA
            // and SN.
            Assert.Equal(new[] { "VE", "ID", "VE", "KI", "CA", "SN" }, ergo.Received.ToArray());

            Assert.Equal(T170, DeviceFactory.Instance.checkDevicePort(TreadmillPort));
            // The same check on the treadmill port returns the other ID, and the device table
            // names it.
            Assert.Equal("T170", DeviceFactory.Instance.getTypeName(T170));
        }

        [Fact]
        public void APortThatAnswersNothingTimesOutAndIsNotDetected()
        {
            // -13: no usable ID, so no device of the maker
            Assert.Equal(-13, DeviceFactory.Instance.checkDevicePort(SilentPort));
            // A failed check leaves no possible type behind.
            Assert.Empty(DeviceFactory.Instance.getPossibleTypes());
            // -11: a port that does not exist does not open
            Assert.Equal(-11, DeviceFactory.Instance.checkDevicePort(9));
        }

        [Fact]
        public void ADeviceWithAnOldVersionIsReportedAsTooOld()
        {
            // -15: the C120 answers VE 500, below its MinVE of 1000
            ports.Attach(6, new SimulatedErgometer(ErgometerKind.Ergometer, "SE1X0105", "500", "SE1X\tC120", "0", "000789"));
            Assert.Equal(-15, DeviceFactory.Instance.checkDevicePort(6));
        }

        [Fact]
        public void ADifferentDeviceOnThePortIsNotStarted()
        {
            // The T170 is configured on the port of the C120; the device object follows the
            // configured ID, hence a DeviceLaufband.
            int handle = DeviceFactory.Instance.connectDevice(T170, ErgoPort, 0, 0);
            DeviceBase dev = DeviceFactory.Instance.getDeviceByHandle(handle);
            Assert.IsType<DeviceLaufband>(dev);
            // -21: detection finds the C120 instead of the configured T170
            Assert.True(WaitFor(() => dev.getOnlineStatus(true) == -21));
            Assert.NotEqual(T170, dev.getCurrentDeviceID());
            // A session cannot start on the wrong device, and CM, which a session start sends,
            // never reaches the simulator.
            Assert.False(dev.startTraining(0, 0));
            Assert.DoesNotContain("CM", ergo.Received);

            // -1: an ID the device table does not know is not connected
            int count = DeviceFactory.Instance.getDeviceCount();
            Assert.Equal(-1, DeviceFactory.Instance.connectDevice(200, TreadmillPort, 0, 0));
            // The failed connect adds no entry to the device list.
            Assert.Equal(count, DeviceFactory.Instance.getDeviceCount());
        }

        [Fact]
        public void ConnectedDevicesAreRestoredOnTheNextStart()
        {
            // One real device and one demo device are stored, then the factory is killed and
            // rebuilt on the same folder to read them back.
            DeviceBase dev = Connect(C120, ErgoPort);
            DeviceBase demo = DeviceFactory.Instance.AddDemoDevice(T170);
            DeviceFactory.killInstance();
            // Same pause as in Dispose, so the old polling loop is gone before the new factory
            // starts.
            Thread.Sleep(150);

            DeviceFactory.Instance.initializeDeviceDll(folder, folder, false);
            List<DeviceBase> devices = DeviceFactory.Instance.Devices;
            Assert.Equal(2, devices.Count);
            // Single also asserts that exactly one restored device is not a demo device.
            DeviceBase again = devices.Single(d => !d.isDemoDevice());
            Assert.Equal(dev.Handle, again.Handle);
            Assert.Equal(C120, again.getDeviceID());
            Assert.Equal(ErgoPort, again.getDevicePort());
            Assert.Equal("SE1X0105", again.StoredID);
            // The restored real device detects its C120 again without a new connectDevice call.
            Assert.True(WaitFor(() => again.getCurrentDeviceID() == C120));
            DeviceBase demoAgain = devices.Single(d => d.isDemoDevice());
            Assert.Equal(demo.Handle, demoAgain.Handle);
            Assert.IsType<DeviceLaufband>(demoAgain);
        }

        [Fact]
        public void ADeviceThatAnswersErrorToKIConnects()
        {
            // an older device that does not know KI: the detection goes on with an empty KI
            ports.Attach(6, new SimulatedErgometer(ErgometerKind.Ergometer, "SE1X0105", "3300", "ERROR", "0", "000789"));
            // Connect asserts that detection reaches the C120 even though KI was answered with
            // ERROR.
            Connect(C120, 6);
        }

        [Fact]
        public void ConnectsAndReadsValues()
        {
            // Simulator values are set before connecting so the first polls already carry them.
            ergo.Pulse = 120;
            ergo.Rpm = 80;
            ergo.TimeFactor = 4;
            DeviceErgoMeter dev = Assert.IsType<DeviceErgoMeter>(Connect(C120, ErgoPort));
            Assert.Equal("C120", dev.Name);
            Assert.Equal(1, dev.getOnlineStatus(true));
            Assert.True(dev.startTraining(0, 0));

            // The distance of at least 100 shows that the session has been running for several
            // polls.
            Assert.True(WaitFor(() => Updated(dev, () => dev.getPulse() == 120 && dev.getRPM() == 80 && dev.getDistance() >= 100)));
            // 80 rpm at 21.3 km/h per 60 rpm
            Assert.Equal(28.4, dev.getCurrentSpeed(false), 1);
            // No power has been set, so the device reports 25 W, the lower end of the C120 class
            // range.
            Assert.Equal(25, dev.getCurrentPower());
            Assert.True(dev.getTime() > 0);
        }

        [Fact]
        public void SetsPowerOnTheErgometer()
        {
            ergo.Rpm = 70;
            DeviceErgoMeter dev = (DeviceErgoMeter)Connect(C120, ErgoPort);
            Assert.True(dev.startTraining(0, 0));

            // setPower only stores the target; CommitData sends it, and the simulator logs it as
            // "PW 150".
            dev.setPower(150);
            dev.CommitData();
            Assert.True(WaitFor(() => ergo.Power == 150));
            // The value first reaches the simulator, then comes back through polling into the
            // cached current power.
            Assert.True(WaitFor(() => Updated(dev, () => dev.getCurrentPower() == 150)));
            Assert.Contains("PW 150", ergo.Received);

            // the class range of the C120 is 25 to 400 W
            dev.setPower(1000);
            dev.CommitData();
            // 1000 W is clamped to the upper limit of 400 W, and 10 W below to 25 W.
            Assert.True(WaitFor(() => ergo.Power == 400));
            dev.setPower(10);
            dev.CommitData();
            Assert.True(WaitFor(() => ergo.Power == 25));
        }

        [Fact]
        public void SetsSpeedAndInclineOnTheTreadmill()
        {
            DeviceLaufband dev = Assert.IsType<DeviceLaufband>(Connect(T170, TreadmillPort));
            // 2: the program controls the speed, 4: and the incline
            Assert.True(dev.startTraining(0, 6));
            // The device has entered command mode once the session started.
            Assert.True(WaitFor(() => treadmill.InCommandMode));
            // the runner starts the belt
            treadmill.StartBelt();
            // After StartBelt the measured speed reads 1.0 km/h.
            Assert.True(WaitFor(() => Updated(dev, () => dev.getCurrentSpeed(false) == 1.0)));

            // speed goes first; the incline set with it follows in the next poll
            dev.setSpeed(8.0);
            dev.setPitch(5);
            dev.CommitData();
            // The simulator holds speed in tenths, so 8.0 arrives as 80 ("PS 80") and the incline
            // of 5 as "PI 5".
            Assert.True(WaitFor(() => treadmill.Speed == 80 && treadmill.Incline == 5));
            Assert.True(WaitFor(() => Updated(dev, () => dev.getCurrentSpeed(false) == 8.0 && dev.getCurrentPitch() == 5.0)));
            // getSpeed and getPitch return the targets that were set, while the getCurrent methods
            // return what polling measured.
            Assert.Equal(8.0, dev.getSpeed());
            Assert.Equal(5.0, dev.getPitch());
            Assert.Contains("PS 80", treadmill.Received);
            Assert.Contains("PI 5", treadmill.Received);
        }

        [Fact]
        public void Gears()
        {
            DeviceErgoMeter dev = (DeviceErgoMeter)Connect(C120, ErgoPort);
            Assert.True(dev.startTraining(0, 0));
            // A started session begins in gear 1.
            Assert.Equal(1, dev.getGear());

            // Gear 11 splits into front 2 and back 3; setting either part recomputes the overall
            // gear, giving 14 and then 5.
            dev.setGear(11);
            Assert.Equal(2, dev.getFrontGear());
            Assert.Equal(3, dev.getBackGear());
            dev.setBackGear(5);
            Assert.Equal(14, dev.getGear());
            dev.setFrontGear(1);
            Assert.Equal(5, dev.getGear());
            // outside 1 to 20 nothing changes
            dev.setGear(25);
            // setBackGear(11) leaves the gear at 5 as well.
            dev.setBackGear(11);
            Assert.Equal(5, dev.getGear());

            // a gear set without a gear table rides without factor
            dev.setUsedGear(3);
            Assert.Equal(3, dev.getUsedGear());
            // 1.0 is the factor returned for gsMTB when no gear table is loaded.
            Assert.Equal(1.0, dev.getMPR(GARVATRO.Database.Common.GearSet.gsMTB));

            // a new session starts in gear 1
            dev.setGear(8);
            // Stopping and starting again resets gear 8 to 1.
            dev.stopTraining();
            Assert.True(dev.startTraining(0, 0));
            Assert.Equal(1, dev.getGear());
        }

        [Fact]
        public void StartsStopsAndResetsASession()
        {
            ergo.Rpm = 80;
            ergo.TimeFactor = 4;
            DeviceBase dev = Connect(C120, ErgoPort);
            Assert.False(dev.isTrainingStarted());

            Assert.True(dev.startTraining(0, 0));
            Assert.True(dev.isTrainingStarted());
            Assert.True(WaitFor(() => ergo.InCommandMode));
            List<string> received = ergo.Received;
            // LastIndexOf looks at the latest session start: RS has to be sent before CM.
            Assert.True(received.LastIndexOf("RS") < received.LastIndexOf("CM"));
            // A rising distance shows that the simulator is counting the session.
            Assert.True(WaitFor(() => ergo.Distance > 0));

            // Reset clears the simulator's distance and takes it out of command mode, without
            // ending the session in the device object.
            Assert.True(dev.Reset());
            Assert.Equal(0, ergo.Distance);
            Assert.False(ergo.InCommandMode);

            dev.stopTraining();
            Assert.False(dev.isTrainingStarted());
            // after a session the port goes back to 9600 baud
            Assert.True(WaitFor(() => ergo.Received.Contains("BR 9600")));
        }

        [Fact]
        public void WritesAndReadsTheProgramOfTheDevice()
        {
            DeviceBase dev = Connect(C120, ErgoPort);
            Assert.Equal(TypeKursDaten.TKD_ERGO, dev.getIOType());
            // Program blocks hold 384 shorts for this device.
            Assert.Equal(384, dev.getCourseBlockSize());

            short[] program = new short[384];
            short[] steps = { 50, 75, 100, 125, 150 };
            Array.Copy(steps, program, steps.Length);
            // -1 ends the program; the simulator stores only the five steps before it, not the
            // terminator or the zeros after it.
            program[steps.Length] = -1;
            dev.setCourseData(program);
            Assert.Equal(steps, ergo.Program.ToArray());

            // The read returns a full block of 384 shorts, and its first five match the written
            // steps.
            short[] read = dev.getCourseData();
            Assert.Equal(384, read.Length);
            Assert.Equal(steps, read.Take(steps.Length).ToArray());
        }

        [Fact]
        public void DemoDeviceRunsWithoutHardware()
        {
            // A demo device needs no port and is of the class matching the ID.
            DeviceErgoMeter dev = Assert.IsType<DeviceErgoMeter>(DeviceFactory.Instance.AddDemoDevice(C120));
            Assert.True(dev.isDemoDevice());
            Assert.Equal("C120", dev.Name);
            Assert.True(dev.startTraining(0, 0));
            // The demo only produces values once it is no longer stopped.
            dev.setDemoStopped(false);
            dev.setPower(100);
            dev.CommitData();

            Assert.True(WaitFor(() => Updated(dev, () => dev.getCurrentPower() > 0 && dev.getPulse() >= 70 && dev.getTime() >= 1)));
            // getPower returns the target of 100 W, while the current power only has to be above
            // zero.
            Assert.Equal(100, dev.getPower());
            Assert.Equal(1, dev.getOnlineStatus(true));

            DeviceFactory.Instance.removeDevice(dev.Handle);
            // removeDevice takes the device out of the Devices list.
            Assert.DoesNotContain(DeviceFactory.Instance.Devices, d => d.Handle == dev.Handle);
        }

        [Fact]
        public void GhostDeviceReplaysATraining()
        {
            string file = Path.Combine(folder, "ghost.db");
            // The shared DB singleton is closed and reopened on a file in the test folder; the
            // collection attribute keeps other tests from using it meanwhile.
            DB db = DB.Instance;
            db.closeDB();
            db.DatabaseFilename = file;
            db.openDB();
            try
            {
                User u = new User();
                u.create("Ghost Rider", db.getRoot());
                Training t = new Training();
                t.create("Ride", u);
                double[] powers = { 100, 150, 200, 250 };
                for (int i = 0; i < powers.Length; i++)
                {
                    TrainingData d = new TrainingData();
                    d.PointInTime = i;
                    d.Power = powers[i];
                    d.Pulse = 100 + i;
                    d.Distance = 0.1 * i;
                    t.addPoint(d);
                }
                // Waits up to 5 s (500 × 10 ms) while the database still has work, so the points
                // are written before the ghost reads the training.
                for (int i = 0; (i < 500) && db.HasWork; i++)
                    Thread.Sleep(10);

                DeviceErgoMeter dev = Assert.IsType<DeviceErgoMeter>(DeviceFactory.Instance.AddGhostDevice(C120, t));
                Assert.True(dev.isGhostDevice());
                Assert.True(dev.startTraining(0, 0));
                // The ghost starts at time 0 with -1 as the second argument and runs once no
                // longer stopped; time 2 selects the third point.
                dev.initGhost(0, -1);
                dev.setGhostStopped(false);
                dev.setGhostTime(2);
                // Point 2 gives power 200 and pulse 100 + 2 = 102.
                Assert.True(WaitFor(() => Updated(dev, () => dev.getCurrentPower() == 200 && dev.getPulse() == 102)));
                // Stored distance 0.1 × 2 = 0.2 reads back as 200, a factor of 1000.
                Assert.Equal(200, dev.getDistance());

                // past the last point the replay ends
                dev.setGhostTime(10);
                Assert.True(WaitFor(() => dev.isAtEnd() && dev.isGhostStopped()));

                // clearGhost removes every ghost device from the list.
                DeviceFactory.Instance.clearGhost();
                Assert.DoesNotContain(DeviceFactory.Instance.Devices, d => d.isGhostDevice());
            }
            finally
            {
                // Writes that were queued are allowed to finish, then the database is closed while
                // holding ConnectionMutex.
                for (int i = 0; (i < 500) && db.HasWork; i++)
                    Thread.Sleep(10);
                db.ConnectionMutex.WaitOne();
                db.closeDB();
                db.ConnectionMutex.ReleaseMutex();
            }
        }

        [Fact]
        public void FECPagesEncodeAndDecode()
        {
            SpecificTrainerPage trainer = new SpecificTrainerPage();
            trainer.UpdateEventCount = 7;
            trainer.Cadence = 85;
            trainer.AccumulatedPower = 40000;
            trainer.Power = 291;
            trainer.TrainerStatus = TrainerStatus.UserConfigurationRequired;
            trainer.TargetPowerLimits = TargetPowerLimits.SpeedTooLow;
            trainer.State = FEState.InUse;
            // The byte array pins the exact encoding, and the decode afterwards checks that each
            // field survives a round trip.
            byte[] raw = trainer.Encode();
            Assert.Equal(new byte[] { 0x19, 7, 85, 0x40, 0x9C, 0x23, 0x41, 0x31 }, raw);
            // DecodePage returns the base type, so IsType asserts the concrete page and casts it.
            SpecificTrainerPage t2 = Assert.IsType<SpecificTrainerPage>(FECDataPage.DecodePage(raw));
            Assert.Equal(291, t2.Power);
            Assert.Equal(40000, t2.AccumulatedPower);
            Assert.Equal(TrainerStatus.UserConfigurationRequired, t2.TrainerStatus);
            Assert.Equal(TargetPowerLimits.SpeedTooLow, t2.TargetPowerLimits);
            Assert.Equal(FEState.InUse, t2.State);

            UserConfigurationPage user = new UserConfigurationPage();
            user.UserWeight = 82.5;
            user.BicycleWeight = 9.5;
            user.BicycleWheelDiameter = 0.68;
            raw = user.Encode();
            Assert.Equal(0x37, raw[0]);
            UserConfigurationPage u2 = Assert.IsType<UserConfigurationPage>(FECDataPage.DecodePage(raw));
            // Weights and wheel diameter are compared to two decimal places.
            Assert.Equal(82.5, u2.UserWeight, 2);
            Assert.Equal(9.5, u2.BicycleWeight, 2);
            Assert.Equal(0.68, u2.BicycleWheelDiameter, 2);

            CalibrationPage calibration = new CalibrationPage();
            calibration.SpinDownCalibration = true;
            calibration.Temperature = 21.5;
            raw = calibration.Encode();
            Assert.Equal(new byte[] { 0x01, 0x80, 0x00, 93, 0xFF, 0xFF, 0xFF, 0xFF }, raw);
            CalibrationPage c2 = Assert.IsType<CalibrationPage>(FECDataPage.DecodePage(raw));
            Assert.True(c2.SpinDownCalibration);
            Assert.False(c2.ZeroOffsetCalibration);
            // Temperature is compared exactly, so 21.5 has to survive the round trip without loss.
            Assert.Equal(21.5, c2.Temperature);

            // the equipment specific pages keep their values
            SpecificRowerPage rower = new SpecificRowerPage();
            rower.StrokeCount = 12;
            rower.Cadence = 28;
            rower.Power = 310;
            rower.State = FEState.Finished;
            rower.LapToggle = true;
            // Encodes and decodes in one step; each field set above is checked on the decoded
            // copy.
            SpecificRowerPage r2 = Assert.IsType<SpecificRowerPage>(FECDataPage.DecodePage(rower.Encode()));
            Assert.Equal(12, r2.StrokeCount);
            Assert.Equal(28, r2.Cadence);
            Assert.Equal(310, r2.Power);
            Assert.Equal(FEState.Finished, r2.State);
            Assert.True(r2.LapToggle);
            SpecificTreadmillPage run = new SpecificTreadmillPage();
            run.PositiveVerticalDistance = 2.5;
            run.TransmitsPositiveVerticalDistance = true;
            SpecificTreadmillPage run2 = Assert.IsType<SpecificTreadmillPage>(FECDataPage.DecodePage(run.Encode()));
            Assert.Equal(2.5, run2.PositiveVerticalDistance, 2);
            Assert.True(run2.TransmitsPositiveVerticalDistance);
            // Only the flag that was set comes back true.
            Assert.False(run2.TransmitsNegativeVerticalDistance);
        }

        [Fact]
        public void HeartRatePageDecodes()
        {
            // battery page with toggle bit: 80 %, status Good, heart rate 143
            byte[] raw = { 0x87, 80, 0x40, 0x23, 0x00, 0x08, 17, 143 };
            BatteryStatusPage page = Assert.IsType<BatteryStatusPage>(HRDataPage.DecodePage(raw));
            // The enum page number is read from the raw page, and PageChangeToggle is set
            // alongside it.
            Assert.Equal(HRPageNumbers.BatteryStatus, page.DataPageNumberEnum);
            Assert.True(page.PageChangeToggle);
            Assert.Equal(80, page.BatteryLevel);
            Assert.Equal(BatteryStatus.Good, page.BatteryStatus);
            Assert.Equal(3, page.CoarseBatteryVoltage);
            Assert.Equal(2.0, page.HeartBeatEventTime);
            Assert.Equal(17, page.HeartBeatCount);
            Assert.Equal(143, page.ComputedHeartRate);

            // a request for the battery page, as the heart rate sensor sends it
            GARVATRO.Device.ANT.HR.RequestDataPage request = new GARVATRO.Device.ANT.HR.RequestDataPage();
            request.CommandType = GARVATRO.Device.ANT.HR.RequestDataPage.DataRequestEnum.ACK;
            request.RequestedTransmisionResponse = GARVATRO.Device.ANT.HR.RequestDataPage.TransmittionResponseEnum.RequestedBroadcastTransmission;
            request.RequestedPageNumber = HRPageNumbers.BatteryStatus;
            // The full encoding of the request is pinned byte for byte.
            Assert.Equal(new byte[] { 0x46, 0xFF, 0xFF, 0xFF, 0xFF, 0x02, 0x07, 0x01 }, request.Encode());
            // A page this decoder does not handle yields null rather than an exception.
            Assert.Null(HRDataPage.DecodePage(new byte[] { 0x10, 0, 0, 0, 0, 0, 0, 0 }));
        }

        private static FakeBLEService Service(string uuid, params FakeBLECharacteristic[] characteristics)
        {
            return new FakeBLEService(Guid.Parse(uuid), characteristics);
        }

        private FakeBLECharacteristic Characteristic(ushort shortId, string value)
        {
            // The 16-bit ID becomes a full UUID through the stub, and the value is the UTF-8 bytes
            // of the text.
            return new FakeBLECharacteristic(ports.ConvertShortIdToUuid(shortId), System.Text.Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// Sets as the connection layer a BLE ergometer with the ELNERIO and Device Information
        /// services and the given firmware revision.
        /// </summary>
        private BLEConnections BLEErgometer(string firmwareRevision)
        {
            var elnerio = new List<FakeBLECharacteristic>();
            // Builds 13 characteristics; {0:x3} writes n as three hex digits, so the UUIDs run
            // from 638af001 to 638af00d. Characteristic 2 holds "E", all others "Ergo".
            for (int n = 1; n <= 13; n++)
                elnerio.Add(new FakeBLECharacteristic(Guid.Parse(string.Format("638af{0:x3}-7bde-3e25-ffc5-9de9b2a0197a", n)), System.Text.Encoding.UTF8.GetBytes(n == 2 ? "E" : "Ergo")));
            // The lambda runs on every CreateBLEDevice, so each device gets a new service list
            // that shares these characteristic objects.
            var ble = new BLEConnections(ports, () => new List<IBLEServiceDevice> {
                Service("638af000-7bde-3e25-ffc5-9de9b2a0197a", elnerio.ToArray()),
                Service("0000180a-0000-1000-8000-00805f9b34fb", Characteristic(0x2a24, "E"), Characteristic(0x2a25, "000321"), Characteristic(0x2a27, "SE1X"), Characteristic(0x2a28, firmwareRevision)) });
            // From here on the factory uses the BLE layer; the serial ports still come from the
            // same stub.
            DeviceFactory.ConnectionInterfaces = ble;
            return ble;
        }

        // An ergometer on BLE that sends no notification after connecting keeps its connection
        // until 10 s pass without one.
        [Fact]
        public void ABLEErgometerIsNotDroppedRightAfterConnecting()
        {
            var ble = BLEErgometer("01.02.03.04");
            var log = new List<string>();
            // The handler can run on another thread, so every access to log is locked.
            DeviceFactory.Instance.OnCommunicationLog += (port, address, output, text) => { lock (log) log.Add(text); };
            BTSmartDevice machine = new BTSmartDevice(0x1234);
            try
            {
                // Waits for the end of the BLE initialization, then 500 ms more to catch any error
                // logged after it.
                Assert.True(WaitFor(() => { lock (log) return log.Contains("Init BLE Device done"); }));
                Thread.Sleep(500);
                lock (log)
                    Assert.DoesNotContain(log, text => text.StartsWith("Error"));
                // Exactly one created BLE device shows that the connection was neither dropped nor
                // rebuilt.
                Assert.Single(ble.Created);
            }
            finally
            {
                // Disposed in finally, so a failed assertion does not leave the machine running
                // into the next test.
                machine.Dispose();
            }
        }

        // A firmware revision of fewer than 8 digits is kept whole, and the connection is made.
        [Fact]
        public void ABLEErgometerWithAShortFirmwareRevisionConnects()
        {
            BLEErgometer("1.2.3");
            var log = new List<string>();
            DeviceFactory.Instance.OnCommunicationLog += (port, address, output, text) => { lock (log) log.Add(text); };
            BTSmartDevice machine = new BTSmartDevice(0x1234);
            try
            {
                Assert.True(WaitFor(() => { lock (log) return log.Contains("Init BLE Device done"); }));
            }
            finally
            {
                machine.Dispose();
            }
        }

        // A heart rate sensor without the heart rate service is tried again on the next call,
        // and the device object of the failed try is released.
        [Fact]
        public void AHeartRateSensorReleasesTheDeviceOfAFailedTry()
        {
            // The only service offered is the one with 0x2a19 holding the byte 80; the heart rate
            // service is absent.
            var ble = new BLEConnections(ports, () => new List<IBLEServiceDevice> {
                Service("0000180f-0000-1000-8000-00805f9b34fb", new FakeBLECharacteristic(ports.ConvertShortIdToUuid(0x2a19), new byte[] { 80 })) });
            DeviceFactory.ConnectionInterfaces = ble;
            HeartRateDetail sensor = new HeartRateDetail("123456");
            // Two calls make two connection attempts, and each one creates a device through
            // CreateBLEDevice.
            sensor.DoWork();
            sensor.DoWork();
            Assert.Equal(0, sensor.State);
            // The battery level is still read from the offered service.
            Assert.Equal(80, sensor.BatteryLevel.Value);
            Assert.Equal(2, ble.Created.Count);
            // The device of the first try is disposed, while the one from the second try stays
            // open.
            Assert.True(ble.Created[0].Disposed);
            Assert.False(ble.Created[1].Disposed);
        }
    }

    /// <summary>
    /// The serial ports of ErgometerConnections, and a BLE device per connect whose services
    /// come from services; every device handed out is kept in Created.
    /// </summary>
    public class BLEConnections : IConnectionInterfaces
    {
        /// <summary>
        /// Every member except CreateBLEDevice forwards here, so serial, Bluetooth serial and ANT
        /// behave as in the stub.
        /// </summary>
        private readonly ErgometerConnections ports;
        private readonly Func<List<IBLEServiceDevice>> services;
        /// <summary>
        /// Public so the tests can count the devices and check whether each was disposed; writes
        /// are locked because the factory can create devices on its own thread.
        /// </summary>
        public readonly List<FakeBLEDevice> Created = new List<FakeBLEDevice>();

        public BLEConnections(ErgometerConnections ports, Func<List<IBLEServiceDevice>> services)
        {
            this.ports = ports;
            this.services = services;
        }

        public IBLEDevice CreateBLEDevice(ulong addr)
        {
            // The services function runs on each call, so every device gets its own list.
            FakeBLEDevice device = new FakeBLEDevice(services());
            lock (Created)
                Created.Add(device);
            return device;
        }

        public ISerialPort CreateSerialPort(string portname, int baudrate, Parity parity, int dataBits, StopBits stopBits) { return ports.CreateSerialPort(portname, baudrate, parity, dataBits, stopBits); }
        public IBTPort CreateBTPort(ulong btPortAddress) { return ports.CreateBTPort(btPortAddress); }
        public IANTDevice CreateFECANTDevice(ushort deviceNumber = 0) { return ports.CreateFECANTDevice(deviceNumber); }
        public IANTDevice CreateHRANTDevice(ushort deviceNumber = 0) { return ports.CreateHRANTDevice(deviceNumber); }
        public IANTDevice CreateCADANTDevice(ushort deviceNumber = 0) { return ports.CreateCADANTDevice(deviceNumber); }
        public List<string> GetSerialPorts() { return ports.GetSerialPorts(); }
        public List<string> GetBTSerialPorts() { return ports.GetBTSerialPorts(); }
        public List<int> GetSerialPortNumbers() { return ports.GetSerialPortNumbers(); }
        public List<string> GetBlueToothPort(ulong btAddr) { return ports.GetBlueToothPort(btAddr); }
        public System.Threading.Tasks.Task<List<BluetoothDeviceInfo>> GetBluetoothDevicesAsync() { return ports.GetBluetoothDevicesAsync(); }
        public System.Threading.Tasks.Task<List<BluetoothDeviceInfo>> GetBluetoothSmartFitnessDevicesAsync() { return ports.GetBluetoothSmartFitnessDevicesAsync(); }
        public Guid ConvertShortIdToUuid(ushort shortId) { return ports.ConvertShortIdToUuid(shortId); }
        public MemoryStream GetGeraeteINIContent(string filename) { return ports.GetGeraeteINIContent(filename); }
    }

    public class FakeBLEDevice : IBLEDevice
    {
        /// <summary>
        /// Connected is true until Dispose runs, which lets the tests see a release as a lost
        /// connection.
        /// </summary>
        public FakeBLEDevice(List<IBLEServiceDevice> services) { GattServices = services; }
        public bool Connected { get { return !Disposed; } }
        public List<IBLEServiceDevice> GattServices { get; }
        public bool Disposed { get; private set; }
        public void Dispose() { Disposed = true; }
    }

    public class FakeBLEService : IBLEServiceDevice
    {
        private readonly List<IBLECharacteristic> characteristics;
        public FakeBLEService(Guid uuid, params IBLECharacteristic[] characteristics) { Uuid = uuid; this.characteristics = new List<IBLECharacteristic>(characteristics); }
        public Guid Uuid { get; }
        public List<IBLECharacteristic> GetAllCharacteristics() { return characteristics; }
        /// <summary>
        /// List.Find returns null when no characteristic has the UUID, so a missing characteristic
        /// reads as null.
        /// </summary>
        public IBLECharacteristic GetCharacteristic(Guid characteristicUuid) { return characteristics.Find(c => c.Uuid == characteristicUuid); }
        /// <summary>
        /// Nothing to release; only the device records disposal.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>
    /// Readable and notifiable; writes and subscriptions succeed, and no notification is sent.
    /// </summary>
    public class FakeBLECharacteristic : IBLECharacteristic
    {
        private readonly byte[] value;
        public FakeBLECharacteristic(Guid uuid, byte[] value) { Uuid = uuid; this.value = value; }
        public Guid Uuid { get; }
        public bool IsReadable { get { return true; } }
        public bool IsNotifiable { get { return true; } }
        /// <summary>
        /// Returns the fixed bytes whether or not a read from the device is forced.
        /// </summary>
        public byte[] GetValue(bool forceReadFromDevice) { return value; }
        /// <summary>
        /// Both write methods return 0 and drop the data.
        /// </summary>
        public int Write(byte[] msg) { return 0; }
        public int WriteWithoutResponse(byte[] msg) { return 0; }
        public bool AddNotification() { return true; }
        /// <summary>
        /// The accessors keep no handler, so subscribing succeeds but nothing is ever raised.
        /// </summary>
        public event BLEGattValueChangedEventHandler Notification { add { } remove { } }
    }
}
