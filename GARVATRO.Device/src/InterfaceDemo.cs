/*
 * Simulates fitness devices without hardware. It keeps a list of demo devices, each with a handle,
 * type and device ID, and stores that list as XML in the config file. Init reads the file back,
 * and saveConfig rewrites it whenever a device is added or removed, or the object is disposed.
 * After setConfigFile and Init, callers invoke Trigger repeatedly; at most every 500 ms it
 * advances each device's pulse, speed, power, pitch, distance and energy by type-specific rules.
 * Limits come from the wrapped interface given to the constructor. Most hardware overrides are
 * no-ops returning zero, false or null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GARVATRO.Device;

using System.Xml;
using System.IO;
using GARVATRO.Device.ANT;

namespace GARVATRO.Device
{
	/// <summary>
	/// Implements the InterfaceBase contract over in-memory DemoDevice objects rather than real
	/// ports, Bluetooth or ANT connections.
	/// </summary>
	class InterfaceDemo : InterfaceBase, IDisposable
	{
		/// <summary>
		/// Wrapped interface used only for static trainer data looked up by device ID, such as
		/// limits, device type and string info; when it is null those lookups yield 0 or an empty
		/// string.
		/// </summary>
		private InterfaceBase fdllInterface;
		/// <summary>
		/// Handle for the next device created by AddDemoDevice; it starts at 1000000 and Init
		/// raises it past the largest handle loaded, so each new handle is greater than every
		/// loaded one.
		/// </summary>
		private int nextHandle;
		private List<DemoDevice> devices;
		/// <summary>
		/// Time of the last simulation step; Trigger measures the elapsed interval from it and
		/// setDemoDeviceStopped resets it when a device is resumed.
		/// </summary>
		private DateTime lastTime;
		/// <summary>
		/// Path stored by setConfigFile; Init reads it and saveConfig overwrites it.
		/// </summary>
		private string configFile;
		/// <summary>
		/// Source of the random jitter added to pulse, cadence, stroke rate and rowing power
		/// values.
		/// </summary>
		private Random rnd;

		/// <summary>
		/// Persists the current device list to the config file; nothing else is released.
		/// </summary>
		public void Dispose()
		{
			saveConfig();
		}
				
		/// <summary>
		/// Only sets up empty state; the device list stays empty until Init loads the config file
		/// or AddDemoDevice is called.
		/// </summary>
		public InterfaceDemo(InterfaceBase dllInterface) : base()
		{
			devices = new List<DemoDevice>();

			nextHandle = 1000000;
			lastTime = DateTime.UtcNow;	

			fdllInterface = dllInterface;

			// In the default unchecked context the cast keeps the low 32 bits of the tick count,
			// giving a time-dependent seed.
			rnd = new Random((int)(DateTime.UtcNow.Ticks));
		}

		public override double getDLLVersion() {

			return (double)(0.1);
		} 

		/// <summary>
		/// Only stores the name; the file is first opened by Init or saveConfig.
		/// </summary>
		public override bool setConfigFile(string filename)
		{ 
			configFile = filename;
			return true;
		}

		/// <summary>
		/// Accepts the name and ignores it.
		/// </summary>
		public override bool setDataFile(string filename)
		{ 
			return true;
		}

		/// <summary>
		/// Loads devices from the layout saveConfig writes: every element whose name starts with
		/// Device_ contributes its Handle, Type and DeviceID children. Any exception, such as a
		/// missing or malformed file, is caught and ends loading, keeping the devices read up to
		/// that point; the method returns true either way.
		/// </summary>
		public override bool Init()
		{
			blockThread();
			
			Stream stream = null;
			try
			{
				stream = DeviceFactory.Platform.OpenFileForReading(configFile);
				XmlReader readerB = XmlReader.Create(stream);

				// Moves to the Root element; the following Read loop then walks every node after
				// it, including nested ones.
				readerB.ReadToFollowing("Root");
				while (readerB.Read())
				{
					// The length test guards the Substring call, so an element named exactly
					// Device_ is skipped.
					if ((readerB.Name.Length > 7) && (readerB.Name.Substring(0, 7) == "Device_"))
					{
						// ReadSubtree limits the inner loop to this device element; disposing it
						// afterwards leaves the outer reader at the end of that element.
						XmlReader childReader = readerB.ReadSubtree();
						int handle = -1;
						Common.DeviceType type = Common.DeviceType.dtBase;
						int deviceID = -1;
						// The three tests are separate ifs, not else-ifs:
						// ReadElementContentAsString leaves the reader on the following node, so
						// the next test can consume the sibling that comes right after. A child
						// that is absent keeps its default of -1 or dtBase.
						while (childReader.Read())
						{
							if (childReader.Name.Substring(0, childReader.Name.Length) == "Handle")
								handle = Convert.ToInt32(childReader.ReadElementContentAsString());
							if (childReader.Name.Substring(0, childReader.Name.Length) == "Type")
								type = (Common.DeviceType)(Convert.ToInt32(childReader.ReadElementContentAsString()));
							if (childReader.Name.Substring(0, childReader.Name.Length) == "DeviceID")
								deviceID = Convert.ToInt32(childReader.ReadElementContentAsString());
						}

						childReader.Dispose();

						// Entries without a handle or still of the base type are dropped.
						if ((handle > -1) && (type != Common.DeviceType.dtBase))
						{
							DemoDevice device = new DemoDevice();
							device.setType(type);
							device.setHandle(handle);
							// A missing or negative DeviceID gets a per-type default; types
							// outside these four cases keep -1.
							if (deviceID < 0)
								switch (type)
								{
									case Common.DeviceType.dtErgoMeter:
										deviceID = 27;	//C120
										break;
									case Common.DeviceType.dtLaufband:
										deviceID = 30;	//T170
										break;
									case Common.DeviceType.dtRuderGeraet:
										deviceID = 61;	//R220Ro
										break;
									case Common.DeviceType.dtPitchCrossTrainer:
										deviceID = 75;	//CR9 Pitch
										break;
								}

							device.setDeviceID(deviceID);

							// Example: loading handles 1000000 and 1000003 leaves nextHandle at
							// 1000004.
							if (handle >= nextHandle)
								nextHandle = handle + 1;
							devices.Add(device);
						}
					}
				}

				readerB.Dispose();
			}
			catch (Exception) { }
			finally
			{
				if (stream != null)
					stream.Dispose();
			}
			// Runs after the catch and finally, so the blockThread above is matched even when
			// loading fails.
			releaseThread();

			return true;
		}
		public override void CloseInterfaces()
		{
		}
		public override int getLastErrorCode()
		{

			return 0;
		}
		public override string getLastErrorCodeText()
		{
			return "";
		}
		
		/// <summary>
		/// Matches the five index cases that getTrainerInfoListe translates.
		/// </summary>
		public override int getNumTrainerTypes()
		{
			return 5;
		}
		/// <summary>
		/// Passes index + 1 straight through as the device ID, without the ID table that
		/// getTrainerInfoListe applies.
		/// </summary>
		public override string getTrainerStringInfoListe(int index, TrainerStringInfoType iTSIT_InfoNr)
		{
			return this.getTrainerStringInfoID(index + 1, iTSIT_InfoNr);
		}
		public override string getTrainerStringInfoID(int GeraeteID, TrainerStringInfoType iTSIT_InfoNr)
		{
			if (fdllInterface != null)
				return fdllInterface.getTrainerStringInfoID(GeraeteID, iTSIT_InfoNr);
			else
				return "";
		}
		/// <summary>
		/// Translates a list index of 1 to 5 into a device ID, for example 1 gives 27 and 5 gives
		/// 46; any other index looks up ID 0.
		/// </summary>
		public override double getTrainerInfoListe(int index, TrainerInfoType iTIT_InfoNr)
		{
			int nr = 0;
			switch (index)
			{
				case 1:
					nr = 27;
					break;
				case 2:
					nr = 30;
					break;
				case 3:
					nr = 61;
					break;
				case 4:
					nr = 75;
					break;
				case 5:
					nr = 46;
					break;
			}
			
			return getTrainerInfoID(nr, iTIT_InfoNr);
		}
		/// <summary>
		/// Delegates to the wrapped interface; with none, every limit reads as 0, so Trigger clamps
		/// targets to 0.
		/// </summary>
		public override double getTrainerInfoID(int GeraeteID, TrainerInfoType iTIT_InfoNr)
		{
			if (fdllInterface != null)
				return fdllInterface.getTrainerInfoID(GeraeteID, iTIT_InfoNr);
			else
				return 0;
		}
		public override void ResetDeviceDetection()
		{
		}


		/// <summary>
		/// Search, append and attach calls do nothing and return 0; demo devices enter the list
		/// only through Init and AddDemoDevice.
		/// </summary>
		public override int searchBTGeraet(long btAddr, bool isSmart)
		{
			return 0;
		}

		public override int searchGeraet(int Port, bool biOnlyComTest)
		{
			return 0;
		}


		public override int startSearchBTGeraet(long btAddr, CallbackSearchDeviceBT cb, bool isSmart)
		{
			return 0;
		}

		public override void abortCheckBTDevice()
		{
		}

		public override int startSearchANTDevice(CallbackSearchDeviceANT cb)
		{
			return 0;
		}
		public override void abortCheckANTDevice()
		{
		}
		public override int startSearchGeraet(int Port, CallbackSearchDevice cb)
		{
			return 0;
		}
		public override string getBlueToothName(int Handle)
		{
			return null;
		}
		public override bool isBluetoothDevice(int Handle)
		{
			return false;
		}

		public override void addActiveKey(int handle, int key)
		{
		}
		public override void removeActiveKey(int handle, int key)
		{
		}
		public override bool hasActiveKey(int handle, int key)
		{
			return false;
		}

		public override int getPossibleType(int index)
		{
			return 0;
		}
		public override int AppendConnected(int Port, int GeraeteID)
		{
			return 0;
		}
		public override int AppendBTConnected(long btAddr, int GeraeteID, bool isSmart)
		{
			return 0;
		}
		public override int AppendANTConnected(ushort devNumber, int GeraeteID)
		{
			return 0;
		}
		/// <summary>
		/// Removes the device and rewrites the config file through removeDevice.
		/// </summary>
		public override void DeleteConnected(int Handle)
		{
			blockThread();

			removeDevice(Handle);
			releaseThread();
		}
		public override Boolean ChangeConnectedGeraet(int Handle)
		{
			return false;
		}
		public override int searchRemoteControl(int Port, bool biOnlyComTest)
		{
			return 0;
		}
		public override void AttachToConnected(int Handle, int Port, int TasterInfos)
		{
		}
		public override void RemoveFromConnected(int Handle)
		{
		}
		public override void setStandByState(int Handle, bool standby)
		{
		}

		public override bool getStandbyState(int Handle)
		{
			return false;
		}

        public override ANTDevice GetANTDevice(int handle)
        {
            return null;
        }

        public override BTSmartDevice GetBLEDevice(int handle)
        {
            return null;
        }

        public override void SetUserConfiguration(int handle, double userWeight, double bikeWeight,
                                                  double wheelDiameter, double gearRatio)
        {

		}

		/// <summary>
		/// Counts every loaded or added demo device as connected.
		/// </summary>
		public override int getNumConnected()
		{
			blockThread();
			int temp = devices.Count;
			releaseThread();
			return temp;
		}
		/// <summary>
		/// Maps a list position to its handle, or -1 when Index is out of range; positions shift
		/// once DeleteConnected removes an earlier device.
		/// </summary>
		public override int getHandle(int Index)
		{
			blockThread();

			int temp = -1;
			if ((Index >= 0) && (Index < devices.Count))
				temp = devices[Index].getHandle() + 0;

			releaseThread();
			return temp;
		}
		
		/// <summary>
		/// Advances every device at most once per 500 ms of wall-clock time; calls in between do
		/// nothing. Stopped devices idle and reset to the device minimums. Started, non-stopped
		/// devices integrate time, distance and energy over the elapsed interval and move their
		/// actual values toward the targets. Devices that are neither are left unchanged.
		/// </summary>
		public override void Trigger()
		{
			TimeSpan diff = DateTime.UtcNow - lastTime;
			if (diff.TotalMilliseconds >= 500) //poll every 500ms
			{
				// The timestamp is renewed before the loop, so diff is the full time since the
				// previous step, e.g. 0.62 s when called 620 ms later.
				lastTime = DateTime.UtcNow;

				for (int i = 0; i < devices.Count; i++)
				{
					DemoDevice device = devices[i];
					// Stopped is tested first. init sets the stopped flag and startTraining does
					// not clear it, so a started device only begins moving after
					// setDemoDeviceStopped(handle, false).
					if (device.isStopped())
					{
						// Pulse starts at 50 or more and then hovers around 70, moving up to 3
						// beats per step.
						if (device.getPulse() < 50)
							device.setPulse(50);

						double maxPulse = 70;
						if (maxPulse > 190)
							maxPulse = 190;
						if (device.getPulse() < maxPulse)
							device.setPulse(device.getPulse() + (rnd.NextDouble()) * 3);
						else
							device.setPulse(device.getPulse() - (rnd.NextDouble()) * 3);

						device.setNewData(true);

						// Actual and target values return to the device minimums, so a resumed
						// device starts from its lowest pitch and speed.
						device.setActPitch(getTrainerInfoID(device.getDeviceID(), TrainerInfoType.TIT_MinInclination));
						device.setActPower(getTrainerInfoID(device.getDeviceID(), TrainerInfoType.TIT_MinValue));
						device.setActSpeed(0);
						device.setAvPower(0);
						device.setPitch(getTrainerInfoID(device.getDeviceID(), TrainerInfoType.TIT_MinInclination));
						device.setRPM(0);
						device.setSpeed(getTrainerInfoID(device.getDeviceID(), TrainerInfoType.TIT_MinValue));
					}
					else if (device.isStarted())
					{
						// Limits are fetched each step by device ID; for the power-based types,
						// maxSpeed and minSpeed serve as the power range.
						double maxSpeed = getTrainerInfoID(device.getDeviceID(), TrainerInfoType.TIT_MaxValue);
						double minSpeed = getTrainerInfoID(device.getDeviceID(), TrainerInfoType.TIT_MinValue);
						double maxGradient = getTrainerInfoID(device.getDeviceID(), TrainerInfoType.TIT_MaxInclination);
						double minGradient = getTrainerInfoID(device.getDeviceID(), TrainerInfoType.TIT_MinInclination);
						double jFactor = getTrainerInfoID(device.getDeviceID(), TrainerInfoType.TIT_kJFaktor);
						double speed60RPM = getTrainerInfoID(device.getDeviceID(), TrainerInfoType.TIT_SPEED60RPM);

						// Elapsed time in seconds; every per-second rate below is multiplied by
						// it.
						double timeDiff = diff.TotalMilliseconds / 1000;
						device.setTime(device.getTime() + timeDiff);

						// Treadmill: clamps the target speed and gradient, ramps the actual values
						// toward them, then adds distance as actual speed / 3.6 times elapsed
						// seconds, which treats speed as km/h. Energy grows by a power law of
						// actual speed, raised by 2.5% per pitch unit.
						if (device.getType() == Common.DeviceType.dtLaufband)
						{
							if (device.getSpeed() > maxSpeed)
								device.setSpeed(maxSpeed);
							if (device.getSpeed() < minSpeed)
								device.setSpeed(minSpeed);
							if (device.getPitch() > maxGradient)
								device.setPitch(maxGradient);
							if (device.getPitch() < minGradient)
								device.setPitch(minGradient);

							//speed
							double actSpeed = device.getActSpeed();
							// Actual speed ramps toward the target by 0.5 per second and snaps to
							// it once within one step. Example: actual 5, target 8, timeDiff 0.5
							// gives 5.25 this step.
							if (device.getSpeed() != actSpeed)
							{
								double changePerSecond = 0.5; //1.8km
								double changePerMillisecond = changePerSecond * timeDiff;
								double speed = device.getSpeed();
								if ((actSpeed - speed) > changePerMillisecond)
									device.setActSpeed(actSpeed - changePerMillisecond);
								else if ((actSpeed - speed) < -changePerMillisecond)
									device.setActSpeed(actSpeed + changePerMillisecond);
								else
									device.setActSpeed(speed);
							}

							//gradient
							double actPitch = device.getActPitch();
							// The pitch target is truncated to a whole number and actual pitch
							// ramps by 1 per second; e.g. target 3.7 becomes 3, and actual 0 with
							// timeDiff 0.5 moves to 0.5.
							if (device.getPitch() != actPitch)
							{
								double changePerSecond = 1; //1%
								double changePerMillisecond = changePerSecond * timeDiff;
								int pitch = (int)device.getPitch();
								device.setPitch((int)device.getPitch());
								if ((actPitch - pitch) > changePerMillisecond)
									device.setActPitch(actPitch - changePerMillisecond);
								else if ((actPitch - pitch) < -changePerMillisecond)
									device.setActPitch(actPitch + changePerMillisecond);
								else
									device.setActPitch(pitch);
							}

							//pulse
							if (device.getPulse() < 70)
								device.setPulse(70);

							// hm weights a speed term and a gradient term by targetPulse; pulse
							// climbs toward hm / 5 + 110, capped at 190. Example: actual speed 10
							// and pitch 0 give hm = 80*9.81*(10/3.6)*1.8*0.045 ≈ 176.6, so
							// maxPulse ≈ 145.
							double targetPulse = 80;
							double mass = 1.8; //kg/m² Konstant
							double hm = targetPulse * 9.81 * (device.getActSpeed() / 3.6) * mass * 0.045 + targetPulse * 9.81 * (device.getActPitch() / 100) * ((device.getActSpeed()) / 3.6);
							double maxPulse = hm / 5 + 110;
							if (maxPulse > 190)
								maxPulse = 190;
							if (device.getPulse() < maxPulse)
								device.setPulse(device.getPulse() + (rnd.NextDouble()) * 3);
							else
								device.setPulse(device.getPulse() - (rnd.NextDouble()) * 3);

							//distance
							device.setDist(device.getDist() + (device.getActSpeed() / 3.6) * timeDiff);
							//energy
							device.setJoule(device.getJoule() + 0.26866 * Math.Pow(device.getActSpeed(), 0.5345) * (1 + device.getActPitch() * 0.025) * 1000 * timeDiff);
						}
						else if (device.getType() == Common.DeviceType.dtErgoMeter)
						{
							// Ergometer: the target power is clamped to the device's power range
							// before ramping.
							if (device.getPower() > maxSpeed)
								device.setPower(maxSpeed);
							if (device.getPower() < minSpeed)
								device.setPower(minSpeed);

							//power
							double actPower = device.getActPower();
							// Actual power ramps by 20 per second toward the target, snapping to
							// it once within one step.
							if (device.getPower() != actPower)
							{
								double changePerSecond = 20;
								double changePerMillisecond = changePerSecond * timeDiff;
								// Rounds to a multiple of 5, rounding up only for a remainder of
								// 4: 223 becomes 220 and 224 becomes 225. The rounded value is
								// written back as the target.
								int power = (int)device.getPower();
								if ((power % 5) > 3)
									power = (power / 5) * 5 + 5;
								else
									power = (power / 5) * 5;
								device.setPower(power);
								if ((actPower - power) > changePerMillisecond)
									device.setActPower(actPower - changePerMillisecond);
								else if ((actPower - power) < -changePerMillisecond)
									device.setActPower(actPower + changePerMillisecond);
								else
									device.setActPower(power);
							}

							if (device.getPulse() < 70)
								device.setPulse(70);

							// Pulse climbs toward actual power / 5 + 110, capped at 190; e.g.
							// power 100 gives 130.
							double maxPulse = device.getActPower() / 5 + 110;
							if (maxPulse > 190)
								maxPulse = 190;
							if (device.getPulse() < maxPulse)
								device.setPulse(device.getPulse() + (rnd.NextDouble()) * 3);
							else
								device.setPulse(device.getPulse() - (rnd.NextDouble()) * 3);

							//rpm
							double targetRPM = device.getTargetRPM();
							// Cadence rises by up to 5 when below targetRPM - 10 or when actual
							// power fell this step. It falls by up to 5 when above targetRPM + 10
							// or when power rose. Otherwise it drifts toward targetRPM by up to
							// 3.5 up or 3 down. actPower holds the value from before the ramp.
							double maxRPM = targetRPM + 10;
							double minRPM = targetRPM - 10;
							double rpm = device.getRPM();
							if (device.getRPM() < 30)
								rpm = 30;
							if (device.getRPM() < minRPM || (actPower > device.getActPower()))
								rpm = device.getRPM() + (rnd.NextDouble()) * 5;
							else if (device.getRPM() > maxRPM || (actPower < device.getActPower()))
								rpm = device.getRPM() - (rnd.NextDouble()) * 5;
							else if (device.getRPM() < targetRPM)
								rpm = device.getRPM() + (rnd.NextDouble()) * 3.5;
							else
								rpm = device.getRPM() - (rnd.NextDouble()) * 3;
							// Caps the stored cadence at 199.
							if (rpm > 199)
								rpm = 199;
							device.setRPM(rpm);

							// powerRange is -1 below and +1 above a cadence window set by actual
							// power, otherwise 0. The low edge is 0.2 * power - 10, or 20 under
							// 150; the high edge is 0.8 * power + 80. Example: power 200 gives 30
							// to 240, power 100 gives 20 to 160.
							int powerRange = 0;
							double minRpm = 0.2 * device.getActPower() - 10;
							if (device.getActPower() < 150)
								minRpm = 20;
							double maxRpm = 0.8 * device.getActPower() + 80;
							if (rpm < minRpm)
								powerRange = -1;
							else if (rpm > maxRpm)
								powerRange = 1;
							device.setPowerRange(powerRange);

							// Speed follows cadence as RPM / 60 times the device's speed at 60
							// RPM; energy adds actual power times jFactor per second.
							device.setActSpeed(device.getRPM() / 60 * speed60RPM);
							device.setDist(device.getDist() + (device.getActSpeed() / 3.6) * timeDiff);
							device.setJoule(device.getJoule() + device.getActPower() * jFactor * timeDiff);
						}
						else if (device.getType() == Common.DeviceType.dtRuderGeraet)
						{
							// Rower: the target power is clamped and then adopted at once, with no
							// ramp.
							if (device.getPower() > maxSpeed)
								device.setPower(maxSpeed);
							if (device.getPower() < minSpeed)
								device.setPower(minSpeed);

							//power
							double actPower = device.getActPower();
							if (device.getPower() != actPower)
								device.setActPower(device.getPower());

							if (device.getPulse() < 70)
								device.setPulse(70);

							// Pulse climbs toward actual power * 5 + 90, capped at 190, so any
							// power of 20 or more aims at the cap.
							double maxPulse = device.getActPower() * 5 + 90;
							if (maxPulse > 190)
								maxPulse = 190;
							if (device.getPulse() < maxPulse)
								device.setPulse(device.getPulse() + (rnd.NextDouble()) * 3);
							else
								device.setPulse(device.getPulse() - (rnd.NextDouble()) * 3);

							//rpm
							int oldStrokes = (int)device.getStrokes();
							// Strokes accumulate fractionally at SPM / 60 per second. A stroke
							// completes when the whole-number part advances: distance gains 5 and
							// new random power values are drawn. Example: SPM 30 and timeDiff 0.5
							// add 0.25 strokes, so a stroke completes every 2 s.
							device.setStrokes(device.getStrokes() + (device.getSPM() / 60) * timeDiff);
							if (oldStrokes < (int)device.getStrokes())
							{
								double maxPofacAv = 25;
								// maxpower lies between 12.5 and 25 times actual power. avpower
								// adds up to another 12.5 times actual power on top. Both are then
								// rounded to multiples of 5 as for the ergometer.
								int maxpower = (int)((rnd.NextDouble()) * ((device.getActPower() * maxPofacAv) / 2) + (device.getActPower() * maxPofacAv) / 2);
								int avpower = (int)((rnd.NextDouble()) * ((device.getActPower() * maxPofacAv) / 2) + maxpower);

								device.setDist(device.getDist() + 5);

								if ((maxpower % 5) > 3)
									maxpower = (maxpower / 5) * 5 + 5;
								else
									maxpower = (maxpower / 5) * 5;
								if ((avpower % 5) > 3)
									avpower = (avpower / 5) * 5 + 5;
								else
									avpower = (avpower / 5) * 5;
								// setAvPower receives maxpower and setMaxPower receives the larger
								// avpower, so the reported maximum is never below the reported
								// average.
								device.setAvPower(maxpower);
								device.setMaxPower(avpower);
							}
							// Energy grows with the reported average power from the last completed
							// stroke, times jFactor per second.
							device.setJoule(device.getJoule() + device.getAvPower() * jFactor * timeDiff);
							// Stroke rate is held at 25 or above and drifts toward 30 by up to 1
							// per step. Speed follows as SPM / 60 times the speed at 60 RPM.
							double targetSPM = 30;

							double minSPM = 25;
							if (device.getSPM() < minSPM)
								device.setSPM(minSPM);

							//increase rpm for next stroke
							if (device.getSPM() < targetSPM)
								device.setSPM(device.getSPM() + (rnd.NextDouble()) * 1);
							else if (device.getSPM() > targetSPM)
								device.setSPM(device.getSPM() - (rnd.NextDouble()) * 1);

							device.setActSpeed(device.getSPM() / 60 * speed60RPM);
						}
						else if (device.getType() == Common.DeviceType.dtPitchCrossTrainer)
						{
							// Cross trainer: clamps power and pitch targets. It then ramps power
							// by 20 per second toward a multiple-of-5 target and pitch by 1 per
							// second toward a whole-number target, using the same rounding as the
							// ergometer and treadmill.
							if (device.getPower() > maxSpeed)
								device.setPower(maxSpeed);
							if (device.getPower() < minSpeed)
								device.setPower(minSpeed);
							if (device.getPitch() > maxGradient)
								device.setPitch(maxGradient);
							if (device.getPitch() < minGradient)
								device.setPitch(minGradient);


							//power
							double actPower = device.getActPower();
							if (device.getPower() != actPower)
							{
								double changePerSecond = 20;
								double changePerMillisecond = changePerSecond * timeDiff;
								int power = (int)device.getPower();
								if ((power % 5) > 3)
									power = (power / 5) * 5 + 5;
								else
									power = (power / 5) * 5;
								device.setPower(power);
								if ((actPower - power) > changePerMillisecond)
									device.setActPower(actPower - changePerMillisecond);
								else if ((actPower - power) < -changePerMillisecond)
									device.setActPower(actPower + changePerMillisecond);
								else
									device.setActPower(power);
							}
							//gradient
							double actPitch = device.getActPitch();
							if (actPitch != device.getPitch())
							{
								double changePerSecond = 1; //1%
								double changePerMillisecond = changePerSecond * timeDiff;
								int pitch = (int)device.getPitch();
								device.setPitch(pitch);
								if ((actPitch - pitch) > changePerMillisecond)
									device.setActPitch(actPitch - changePerMillisecond);
								else if ((actPitch - pitch) < -changePerMillisecond)
									device.setActPitch(actPitch + changePerMillisecond);
								else
									device.setActPitch(pitch);
							}

							if (device.getPulse() < 70)
								device.setPulse(70);

							// Pulse climbs toward actual power / 3 + 90, capped at 190; e.g. power
							// 150 gives 140.
							double maxPulse = device.getActPower() / 3 + 90;
							if (maxPulse > 190)
								maxPulse = 190;
							if (device.getPulse() < maxPulse)
								device.setPulse(device.getPulse() + (rnd.NextDouble()) * 3);
							else
								device.setPulse(device.getPulse() - (rnd.NextDouble()) * 3);

							//rpm
							double targetRPM = device.getTargetRPM();
							// Same cadence rules as the ergometer, with an in-band drift of up to
							// 2 per step; the 30 floor and 199 cap are written to the device
							// directly.
							double maxRPM = targetRPM + 10;
							double minRPM = targetRPM - 10;
							if (device.getRPM() < 30)
								device.setRPM(30);
							if (device.getRPM() < minRPM || (actPower > device.getActPower()))
								device.setRPM(device.getRPM() + (rnd.NextDouble()) * 5);
							else if (device.getRPM() > maxRPM || (actPower < device.getActPower()))
								device.setRPM(device.getRPM() - (rnd.NextDouble()) * 5);
							else if (device.getRPM() < targetRPM)
								device.setRPM(device.getRPM() + (rnd.NextDouble()) * 2);
							else
								device.setRPM(device.getRPM() - (rnd.NextDouble()) * 2);
							if (device.getRPM() > 199)
								device.setRPM(199);

							int powerRange = 0;
							double minRpm = 0.2 * device.getActPower() - 10;
							if (device.getActPower() < 150)
								minRpm = 20;
							double maxRpm = 0.8 * device.getActPower() + 80;
							if (device.getRPM() < minRpm)
								powerRange = -1;
							else if (device.getRPM() > maxRpm)
								powerRange = 1;
							device.setPowerRange(powerRange);

							device.setActSpeed((device.getRPM() / 60) * speed60RPM);
							device.setDist(device.getDist() + (device.getActSpeed() / 3.6) * timeDiff);
							// Energy adds a small pitch term, 0.015 per pitch unit, on top of
							// power times jFactor, per second.
							device.setJoule(device.getJoule() + (device.getActPower() * jFactor + device.getActPitch() * 0.015) * timeDiff);
						}

						// Flags fresh values for getInfo's TGH_GNEUEDATEN query, which clears the
						// flag again.
						device.setNewData(true);
					}
				}
			}
		}

		/// <summary>
		/// The demo has no buttons; every output is cleared and false is returned.
		/// </summary>
		public override bool buttonPressed(int Handle, out bool Button1, out bool Button2, out bool Button3, out bool Button4, out bool Button5, out bool Button6, out int source)
		{
			Button1 = false;
			Button2 = false;
			Button3 = false;
			Button4 = false;
			Button5 = false;
			Button6 = false;
			source = 0;
			return false;
		}
		public override bool buttonPressedRaw(int Handle, out int keys, out int wheel, out int panels, out bool isNew)
		{
			keys = 0;
			wheel = 0;
			panels = 0;
			isNew = false;
			return false;
		}
		/// <summary>
		/// Finds the device by handle and answers status queries; an unknown handle or unlisted
		/// info type gives 0. Devices always report online, and running means not stopped.
		/// </summary>
		public override int getInfo(int Handle, GeraeteHandleInfoType iTGH_InfoNr)
		{
			blockThread();
			int temp = 0;
			for (int i = 0; i < devices.Count; i++)
				if (devices[i].getHandle() == Handle)
				{
					DemoDevice device = devices[i];
					switch (iTGH_InfoNr)
					{
						case GeraeteHandleInfoType.TGH_G_KIFALLBACK:
							temp = 0;
							break;
						case GeraeteHandleInfoType.TGH_GERAETID:
							temp = device.getDeviceID();
							break;
						case GeraeteHandleInfoType.TGH_GERAETPORT:
							temp = 0;
							break;
						case GeraeteHandleInfoType.TGH_GID_AKT:
							temp = device.getDeviceID();
							break;
						// Reading the new-data flag also clears it, so only the first query after
						// a Trigger step sees 1.
						case GeraeteHandleInfoType.TGH_GNEUEDATEN:
							bool tempBool = device.getNewData();
							device.setNewData(false);
							temp = tempBool ? 1 : 0;
							break;
						case GeraeteHandleInfoType.TGH_GONLINESTATUS:
							temp = 1;
							break;
						case GeraeteHandleInfoType.TGH_GPASSIV:
							temp = 0;
							break;
						case GeraeteHandleInfoType.TGH_GRECOVERY:
							temp = 0;
							break;
						case GeraeteHandleInfoType.TGH_GRUNNING:
							temp = (device.isStopped()) ? 0 : 1;
							break;
						case GeraeteHandleInfoType.TGH_TASTERAKT:
							temp = 0;
							break;
						case GeraeteHandleInfoType.TGH_TASTERCHECKED:
							temp = 0;
							break;
						case GeraeteHandleInfoType.TGH_TASTERDONGLEOK:
							temp = 0;
							break;
						case GeraeteHandleInfoType.TGH_TASTERINFOS:
							temp = 0;
							break;
						case GeraeteHandleInfoType.TGH_TASTERPORT:
							temp = 0;
							break;
					}
					break;
				}
			releaseThread();
			return temp;
		}

		
		/// <summary>
		/// Per-type table of the readings getData can supply; an unknown handle or a type outside
		/// the four simulated ones gives false.
		/// </summary>
		public override bool canGetData(int Handle, TrainingsDataType iTDG_InfoNr)
		{
			blockThread();

			bool temp = false;
			for (int i = 0; i < devices.Count; i++)
				if (devices[i].getHandle() == Handle)
				{
					DemoDevice device = devices[i];
					switch (device.getType())
					{
						case Common.DeviceType.dtErgoMeter:
							switch (iTDG_InfoNr)
							{
								case TrainingsDataType.TDG_ActPitch:
									temp = false;
									break;
								case TrainingsDataType.TDG_ActPower:
									temp = true;
									break;
								case TrainingsDataType.TDG_ActSpeed:
									temp = true;
									break;
								case TrainingsDataType.TDG_AvPower:
									temp = false;
									break;
								case TrainingsDataType.TDG_Dist:
									temp = true;
									break;
								case TrainingsDataType.TDG_FitMaxPuls:
									temp = false;
									break;
								case TrainingsDataType.TDG_FitMinPuls:
									temp = false;
									break;
								case TrainingsDataType.TDG_GetFitness:
									temp = false;
									break;
								case TrainingsDataType.TDG_HasFitness:
									temp = false;
									break;
								case TrainingsDataType.TDG_Joule:
									temp = true;
									break;
								case TrainingsDataType.TDG_MaxPower:
									temp = false;
									break;
								case TrainingsDataType.TDG_Pitch:
									temp = false;
									break;
								case TrainingsDataType.TDG_Power:
									temp = true;
									break;
								case TrainingsDataType.TDG_PowerRange:
									temp = true;
									break;
								case TrainingsDataType.TDG_Pulse:
									temp = true;
									break;
								case TrainingsDataType.TDG_RPM:
									temp = true;
									break;
								case TrainingsDataType.TDG_Speed:
									temp = false;
									break;
								case TrainingsDataType.TDG_Strokes:
									temp = false;
									break;
								case TrainingsDataType.TDG_Time:
									temp = true;
									break;
								case TrainingsDataType.TDG_SPM:
									temp = false;
									break;
							}
							break;
						case Common.DeviceType.dtLaufband:
							switch (iTDG_InfoNr)
							{
								case TrainingsDataType.TDG_ActPitch:
									temp = true;
									break;
								case TrainingsDataType.TDG_ActPower:
									temp = false;
									break;
								case TrainingsDataType.TDG_ActSpeed:
									temp = true;
									break;
								case TrainingsDataType.TDG_AvPower:
									temp = false;
									break;
								case TrainingsDataType.TDG_Dist:
									temp = true;
									break;
								case TrainingsDataType.TDG_FitMaxPuls:
									temp = false;
									break;
								case TrainingsDataType.TDG_FitMinPuls:
									temp = false;
									break;
								case TrainingsDataType.TDG_GetFitness:
									temp = false;
									break;
								case TrainingsDataType.TDG_HasFitness:
									temp = false;
									break;
								case TrainingsDataType.TDG_Joule:
									temp = true;
									break;
								case TrainingsDataType.TDG_MaxPower:
									temp = false;
									break;
								case TrainingsDataType.TDG_Pitch:
									temp = true;
									break;
								case TrainingsDataType.TDG_Power:
									temp = false;
									break;
								case TrainingsDataType.TDG_PowerRange:
									temp = false;
									break;
								case TrainingsDataType.TDG_Pulse:
									temp = true;
									break;
								case TrainingsDataType.TDG_RPM:
									temp = false;
									break;
								case TrainingsDataType.TDG_Speed:
									temp = true;
									break;
								case TrainingsDataType.TDG_Strokes:
									temp = false;
									break;
								case TrainingsDataType.TDG_Time:
									temp = true;
									break;
								case TrainingsDataType.TDG_SPM:
									temp = false;
									break;
							}
							break;
						case Common.DeviceType.dtPitchCrossTrainer:
							switch (iTDG_InfoNr)
							{
								case TrainingsDataType.TDG_ActPitch:
									temp = true;
									break;
								case TrainingsDataType.TDG_ActPower:
									temp = true;
									break;
								case TrainingsDataType.TDG_ActSpeed:
									temp = true;
									break;
								case TrainingsDataType.TDG_AvPower:
									temp = false;
									break;
								case TrainingsDataType.TDG_Dist:
									temp = true;
									break;
								case TrainingsDataType.TDG_FitMaxPuls:
									temp = false;
									break;
								case TrainingsDataType.TDG_FitMinPuls:
									temp = false;
									break;
								case TrainingsDataType.TDG_GetFitness:
									temp = false;
									break;
								case TrainingsDataType.TDG_HasFitness:
									temp = false;
									break;
								case TrainingsDataType.TDG_Joule:
									temp = true;
									break;
								case TrainingsDataType.TDG_MaxPower:
									temp = false;
									break;
								case TrainingsDataType.TDG_Pitch:
									temp = true;
									break;
								case TrainingsDataType.TDG_Power:
									temp = true;
									break;
								case TrainingsDataType.TDG_PowerRange:
									temp = true;
									break;
								case TrainingsDataType.TDG_Pulse:
									temp = true;
									break;
								case TrainingsDataType.TDG_RPM:
									temp = true;
									break;
								case TrainingsDataType.TDG_Speed:
									temp = false;
									break;
								case TrainingsDataType.TDG_Strokes:
									temp = false;
									break;
								case TrainingsDataType.TDG_Time:
									temp = true;
									break;
								case TrainingsDataType.TDG_SPM:
									temp = false;
									break;
							}
							break;
						case Common.DeviceType.dtRuderGeraet:
							switch (iTDG_InfoNr)
							{
								case TrainingsDataType.TDG_ActPitch:
									temp = false;
									break;
								case TrainingsDataType.TDG_ActPower:
									temp = true;
									break;
								case TrainingsDataType.TDG_ActSpeed:
									temp = true;
									break;
								case TrainingsDataType.TDG_AvPower:
									temp = true;
									break;
								case TrainingsDataType.TDG_Dist:
									temp = true;
									break;
								case TrainingsDataType.TDG_FitMaxPuls:
									temp = false;
									break;
								case TrainingsDataType.TDG_FitMinPuls:
									temp = false;
									break;
								case TrainingsDataType.TDG_GetFitness:
									temp = false;
									break;
								case TrainingsDataType.TDG_HasFitness:
									temp = false;
									break;
								case TrainingsDataType.TDG_Joule:
									temp = true;
									break;
								case TrainingsDataType.TDG_MaxPower:
									temp = true;
									break;
								case TrainingsDataType.TDG_Pitch:
									temp = false;
									break;
								case TrainingsDataType.TDG_Power:
									temp = true;
									break;
								case TrainingsDataType.TDG_PowerRange:
									temp = true;
									break;
								case TrainingsDataType.TDG_Pulse:
									temp = true;
									break;
								case TrainingsDataType.TDG_RPM:
									temp = false;
									break;
								case TrainingsDataType.TDG_Speed:
									temp = false;
									break;
								case TrainingsDataType.TDG_Strokes:
									temp = true;
									break;
								case TrainingsDataType.TDG_Time:
									temp = true;
									break;
								case TrainingsDataType.TDG_SPM:
									temp = true;
									break;
							}
							break;
					}
				}
			releaseThread();
			return temp;
		}

		/// <summary>
		/// Returns the current simulated value for a handle; all values except the two speeds are
		/// rounded to whole numbers, and an unknown handle gives 0.
		/// </summary>
		public override double getData(int Handle, TrainingsDataType iTDG_InfoNr)
		{
			blockThread();

			double temp = 0;
			for (int i = 0; i < devices.Count; i++)
				if (devices[i].getHandle() == Handle)
				{
					DemoDevice device = devices[i];
					switch (iTDG_InfoNr)
					{
						case TrainingsDataType.TDG_ActPitch:
							temp = Math.Round(device.getActPitch());
							break;
						case TrainingsDataType.TDG_ActPower:
							temp = Math.Round(device.getActPower());
							break;
						case TrainingsDataType.TDG_ActSpeed:
							temp = (device.getActSpeed());
							break;
						case TrainingsDataType.TDG_AvPower:
							temp = Math.Round(device.getAvPower());
							break;
						case TrainingsDataType.TDG_Dist:
							// Distance is truncated to tens for treadmills and to hundreds for
							// other types: 1234.5 reads as 1230 or 1200.
							if (device.getType() == Common.DeviceType.dtLaufband)
								temp = (((int)(device.getDist() / 10)) * 10);
							else
								temp = (((int)(device.getDist() / 100)) * 100);
							break;
						case TrainingsDataType.TDG_FitMaxPuls:
							temp = (Math.Round(device.getFitMaxPuls()));
							break;
						case TrainingsDataType.TDG_FitMinPuls:
							temp = (Math.Round(device.getFitMinPuls()));
							break;
						case TrainingsDataType.TDG_GetFitness:
							temp = (device.getGetFitness());
							break;
						case TrainingsDataType.TDG_HasFitness:
							temp = (device.getHasFitness());
							break;
						case TrainingsDataType.TDG_Joule:
							temp = Math.Round(device.getJoule());
							break;
						case TrainingsDataType.TDG_MaxPower:
							temp = Math.Round(device.getMaxPower());
							break;
						case TrainingsDataType.TDG_Pitch:
							temp = Math.Round(device.getPitch());
							break;
						case TrainingsDataType.TDG_Power:
							temp = Math.Round(device.getPower());
							break;
						case TrainingsDataType.TDG_PowerRange:
							temp = Math.Round(device.getPowerRange());
							break;
						case TrainingsDataType.TDG_Pulse:
							temp = Math.Round(device.getPulse());
							break;
						case TrainingsDataType.TDG_RPM:
							temp = Math.Round(device.getRPM());
							break;
						case TrainingsDataType.TDG_Speed:
							temp = (device.getSpeed());
							break;
						case TrainingsDataType.TDG_Strokes:
							temp = Math.Round(device.getStrokes());
							break;
						case TrainingsDataType.TDG_Time:
							temp = Math.Round(device.getTime());
							break;
						case TrainingsDataType.TDG_SPM:
							temp = Math.Round(device.getSPM());
							break;
					}
					break;
				}
			releaseThread();
			return temp;
		}
		/// <summary>
		/// Per-type table of the values setData may change; an unknown handle or unsimulated type
		/// gives false.
		/// </summary>
		public override Boolean canSetData(int Handle, TrainingsSetDataType iTGS_InfoNr)
		{
			Boolean temp = false;
			blockThread();
			for (int i = 0; i < devices.Count; i++)
				if (devices[i].getHandle() == Handle)
				{
					DemoDevice device = devices[i];
					switch (device.getType())
					{
						case Common.DeviceType.dtErgoMeter:
							switch (iTGS_InfoNr)
							{
								case TrainingsSetDataType.TDS_Dist:
									temp = true;
									break;
								case TrainingsSetDataType.TDS_Joule:
									temp = true;
									break;
								case TrainingsSetDataType.TDS_NONE:
									temp = false;
									break;
								case TrainingsSetDataType.TDS_Pitch:
									temp = false;
									break;
								case TrainingsSetDataType.TDS_Power:
									temp = true;
									break;
								case TrainingsSetDataType.TDS_Speed:
									temp = false;
									break;
								case TrainingsSetDataType.TDS_Strokes:
									temp = false;
									break;
								case TrainingsSetDataType.TDS_Time:
									temp = true;
									break;
							}
							break;
						case Common.DeviceType.dtLaufband:
							switch (iTGS_InfoNr)
							{
								case TrainingsSetDataType.TDS_Dist:
									temp = true;
									break;
								case TrainingsSetDataType.TDS_Joule:
									temp = true;
									break;
								case TrainingsSetDataType.TDS_NONE:
									temp = false;
									break;
								case TrainingsSetDataType.TDS_Pitch:
									temp = true;
									break;
								case TrainingsSetDataType.TDS_Power:
									temp = false;
									break;
								case TrainingsSetDataType.TDS_Speed:
									temp = true;
									break;
								case TrainingsSetDataType.TDS_Strokes:
									temp = false;
									break;
								case TrainingsSetDataType.TDS_Time:
									temp = true;
									break;
							}
							break;
						case Common.DeviceType.dtRuderGeraet:
							switch (iTGS_InfoNr)
							{
								case TrainingsSetDataType.TDS_Dist:
									temp = true;
									break;
								case TrainingsSetDataType.TDS_Joule:
									temp = true;
									break;
								case TrainingsSetDataType.TDS_NONE:
									temp = false;
									break;
								case TrainingsSetDataType.TDS_Pitch:
									temp = false;
									break;
								case TrainingsSetDataType.TDS_Power:
									temp = true;
									break;
								case TrainingsSetDataType.TDS_Speed:
									temp = false;
									break;
								case TrainingsSetDataType.TDS_Strokes:
									temp = true;
									break;
								case TrainingsSetDataType.TDS_Time:
									temp = true;
									break;
							}
							break;
						case Common.DeviceType.dtPitchCrossTrainer:
							switch (iTGS_InfoNr)
							{
								case TrainingsSetDataType.TDS_Dist:
									temp = true;
									break;
								case TrainingsSetDataType.TDS_Joule:
									temp = true;
									break;
								case TrainingsSetDataType.TDS_NONE:
									temp = false;
									break;
								case TrainingsSetDataType.TDS_Pitch:
									temp = true;
									break;
								case TrainingsSetDataType.TDS_Power:
									temp = true;
									break;
								case TrainingsSetDataType.TDS_Speed:
									temp = false;
									break;
								case TrainingsSetDataType.TDS_Strokes:
									temp = false;
									break;
								case TrainingsSetDataType.TDS_Time:
									temp = true;
									break;
							}
							break;
					}
					break;
				}
			releaseThread();
			return temp;
		}
		/// <summary>
		/// Writes a target or a start value without consulting canSetData; Trigger clamps the
		/// targets later. Start values for distance, energy, strokes and time reach the totals only
		/// at the next startTraining, and only when a start time above zero is set. Returns true
		/// for a found handle unless the type is TDS_NONE.
		/// </summary>
		public override Boolean setData(int Handle, TrainingsSetDataType iTGS_InfoNr, double dWert)
		{
			blockThread();
			Boolean ret = false;
			for (int i = 0; i < devices.Count; i++)
				if (devices[i].getHandle() == Handle)
				{
					ret = true;
					DemoDevice device = devices[i];
					switch (iTGS_InfoNr)
					{
						case TrainingsSetDataType.TDS_Dist:
							device.setStartDistance(dWert);
							break;
						case TrainingsSetDataType.TDS_Joule:
							device.setStartEnergy(dWert);
							break;
						case TrainingsSetDataType.TDS_NONE:
							ret = false;
							break;
						case TrainingsSetDataType.TDS_Pitch:
							device.setPitch(dWert);
							break;
						case TrainingsSetDataType.TDS_Power:
							device.setPower(dWert);
							break;
						case TrainingsSetDataType.TDS_Speed:
							device.setSpeed(dWert);
							break;
						case TrainingsSetDataType.TDS_Strokes:
							device.setStartStrokes(dWert);
							break;
						case TrainingsSetDataType.TDS_Time:
							device.setStartTime(dWert);
							break;
					}
				}
			releaseThread();
			return ret;
		}

		/// <summary>
		/// Resets all readings through init and marks the device started. init also resets
		/// targetRPM to 90, replacing any value from AddDemoDevice or setDemoTargetRPM, and leaves
		/// the device stopped until setDemoDeviceStopped(handle, false).
		/// </summary>
		public override Boolean startTraining(int Handle, int iUser, int iOptionen)
		{
			blockThread();
			bool temp = false;
			for (int i = 0; i < devices.Count; i++)
				if (devices[i].getHandle() == Handle)
				{
					DemoDevice device = devices[i];
					device.init();
					device.setStarted(true);
					temp = true;
					break;
				}
			releaseThread();
			return temp;
		}

		/// <summary>
		/// Clears the started flag and the four start values but keeps the accumulated readings;
		/// Trigger then leaves the device untouched unless it is stopped.
		/// </summary>
		public override Boolean endTraining(int Handle)
		{
			blockThread();
			bool temp = false;
			for (int i = 0; i < devices.Count; i++)
				if (devices[i].getHandle() == Handle)
				{
					DemoDevice device = devices[i];
					device.setStarted(false);
					device.setStartDistance(0);
					device.setStartTime(0);
					device.setStartEnergy(0);
					device.setStartStrokes(0);
					temp = true;
					break;
				}
			releaseThread();
			return temp;
		}

		public override void setProgressFunc(CallbackProgress fAdr)
		{
		}

		//Variablen für TypKursDaten
		public override TypeKursDaten TypKursDaten(int Handle)
		{
			// Course data is not supported: types report none, reads return null buffers, and
			// lengths are 0.
			return TypeKursDaten.TKD_NONE;
		}
		public override int getKursDatenBlockSize(int Handle)
		{
			return 0;
		}
		public override int readKursDaten(int Handle, out Int16[] Buffer, int maxDataLen)
		{
			Buffer = null;
			return 0;
		}
		public override int writeKursDaten(int Handle, Int16[] Buffer, int DataLen)
		{
			return 0;
		}
		public override int readXMLKursDaten(int Handle, string psDatei, out Byte[] Buffer, int maxDataLen)
		{
			Buffer = null;
			return 0;
		}
		public override int writeXMLKursDaten(int Handle, string psDatei, Byte[] Buffer, int DataLen)
		{
			return 0;
		}
		//Funktionsaufruf
		public override int GeraeteFunktion(int Handle, int iFunktion, int iParam)
		{
			if (iFunktion == 2) //T230 Power Test
				return 1;
			return 0;
		}

		/// <summary>
		/// Sets the centre of the ±10 cadence band Trigger uses for ergometers and cross trainers;
		/// unknown handles are ignored.
		/// </summary>
		public void setDemoTargetRPM(int Handle, double rpm)
		{
			blockThread();

			for (int i = 0; i < devices.Count; i++)
				if (devices[i].getHandle() == Handle)
				{
					DemoDevice device = devices[i];
					device.setTargetRPM(rpm);
					break;
				}
			releaseThread();
		}
		/// <summary>
		/// Returns the device's target cadence, or -1 for an unknown handle.
		/// </summary>
		public double getDemoTargetRPM(int Handle)
		{
			blockThread();
			double MaxPower = -1;
			for (int i = 0; i < devices.Count; i++)
				if (devices[i].getHandle() == Handle)
				{
					DemoDevice device = devices[i];
					MaxPower = device.getTargetRPM();
					break;
				}
			releaseThread();
			return MaxPower;
		}
		/// <summary>
		/// Creates a device whose type comes from the wrapped interface's TIT_DeviceType for the
		/// ID. It takes the next handle, saves the config and returns that handle; e.g. with
		/// nextHandle 1000004 it returns 1000004 and leaves 1000005. Cross trainers and IDs whose
		/// class name starts with cr get a target cadence of 70.
		/// </summary>
		public int AddDemoDevice(int id)
		{
			blockThread();
			DemoDevice newDevice = new DemoDevice();
			newDevice.setType((Common.DeviceType)(int)(getTrainerInfoID(id, TrainerInfoType.TIT_DeviceType)));
			newDevice.setDeviceID(id);
			newDevice.setHandle(nextHandle);
			if (newDevice.getType() == Common.DeviceType.dtPitchCrossTrainer || DeviceBase.getClassBezeichnungRAW(id).Substring(0, 2).ToLower() == "cr")
				newDevice.setTargetRPM(70);
			nextHandle++;
			devices.Add(newDevice);
			saveConfig();
			int result = nextHandle - 1;
			releaseThread();
			return result;
		}

		/// <summary>
		/// Pauses or resumes a valid device; resuming also restarts Trigger's 500 ms window from
		/// now.
		/// </summary>
		public void setDemoDeviceStopped(int handle, bool stopped)
		{
			blockThread();
			DemoDevice demoDevice = getDevice(handle);
			if (demoDevice != null && demoDevice.isValid())
			{
				demoDevice.setIsStopped(stopped);
				if (!stopped)
					lastTime = DateTime.UtcNow;
			}
			releaseThread();
		}
		/// <summary>
		/// Linear search by handle that returns the first match, or null when none matches.
		/// </summary>
		private DemoDevice getDevice(int handle)
		{
			blockThread();
			for (int i = 0; i < devices.Count; i++)
				if (devices[i].getHandle() == handle)
				{
					DemoDevice temp = devices[i];
					releaseThread();
					return temp;
				}
			releaseThread();
			return null;
		}
		/// <summary>
		/// Removes the first device with the handle and saves the config even when nothing matched.
		/// </summary>
		private void removeDevice(int handle)
		{
			blockThread();
			for (int i = 0; i < devices.Count; i++)
				if (devices[i].getHandle() == handle)
				{
					devices.RemoveAt(i);
					break;
				}
			saveConfig();
			releaseThread();
		}
		/// <summary>
		/// Writes the layout Init reads: Root with DeviceCount, then one Device_i element per
		/// device holding Handle, Type as its integer value, and DeviceID. Init checks only the
		/// Device_ prefix, so i is not read back. UTF8Encoding(false) writes no byte order mark.
		/// Exceptions are caught and dropped.
		/// </summary>
		private void saveConfig()
		{
			Stream stream = null;
			try
			{
				stream = DeviceFactory.Platform.OpenFileForWriting(configFile);

				XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings() { Encoding = new UTF8Encoding(false) });

				writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");

				writer.WriteStartElement("Root");

				writer.WriteAttributeString("FileFormat", "ElnerioDemoConfig");

				writer.WriteElementString("DeviceCount", devices.Count.ToString());
				for (int i = 0; i < devices.Count; i++)
				{
					writer.WriteStartElement("Device_" + i.ToString());
					writer.WriteElementString("Handle", devices[i].getHandle().ToString());
					writer.WriteElementString("Type", ((int)devices[i].getType()).ToString());
					writer.WriteElementString("DeviceID", devices[i].getDeviceID().ToString());
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndDocument();

				// Pushes buffered XML into the stream before the finally block disposes it.
				writer.Flush();
			}
			catch (Exception) { }
			finally
			{
				if (stream != null)
					stream.Dispose();
			}
		}

		/// <summary>
		/// Mutable state of one simulated device: identity, targets (power, speed, pitch, target
		/// cadence), the actual values Trigger moves toward them, accumulated totals, and start
		/// values applied by init.
		/// </summary>
		class DemoDevice
		{
			/// <summary>
			/// True for devices from the default constructor; setDemoDeviceStopped ignores devices
			/// where it is false.
			/// </summary>
			protected Boolean valid;

			protected Common.DeviceType ftype = Common.DeviceType.dtBase;
			protected int fdeviceID;
			protected int fhandle = 0;
			protected Boolean fnewData;
			/// <summary>
			/// Actual values that Trigger moves step by step toward the targets fPitch, fPower and
			/// fSpeed.
			/// </summary>
			protected double fActPitch;
			protected double fActPower;
			protected double fActSpeed;
			protected double fAvPower;
			protected double fDist;
			protected double fFitMaxPuls;
			protected double fFitMinPuls;
			protected double fGetFitness;
			protected double fHasFitness;
			protected double fJoule;
			protected double fMaxPower;
			protected double fPitch;
			protected double fPower;
			protected double fPowerRange;
			protected double fPulse;
			protected double fRPM;
			protected double fSpeed;
			protected double fStrokes;
			protected double fSPM;
			protected double fTime;
			protected Boolean fstarted;
			protected Boolean fisStopped;
			/// <summary>
			/// Centre of the cadence band; init sets it to 90.
			/// </summary>
			protected double targetRPM;

			/// <summary>
			/// Start values from setData; init copies them into the totals when fstarttime is above
			/// zero, and endTraining zeroes them.
			/// </summary>
			protected double fstartdist;
			protected double fstarttime;
			protected double fstartenergy;
			protected double fstartstrokes;

			public DemoDevice()
			{
				ftype = Common.DeviceType.dtBase;
				fhandle = 0;
				fdeviceID = 0;

				fstartdist = 0;
				fstarttime = 0;
				fstartenergy = 0;
				fstartstrokes = 0;

				valid = true;
				init();
			}
			/// <summary>
			/// Passing true builds a device that isValid reports as invalid.
			/// </summary>
			public DemoDevice(bool invalid)
			{
				valid = !invalid;

				ftype = Common.DeviceType.dtBase;
				fhandle = 0;
				fdeviceID = 0;

				fstartdist = 0;
				fstarttime = 0;
				fstartenergy = 0;
				fstartstrokes = 0;

				init();
			}
			public Boolean isValid()
			{
				return valid;
			}
			public void setType(Common.DeviceType type)
			{
				ftype = type;
			}
			public void setHandle(int handle)
			{
				fhandle = handle;
			}
			public void setDeviceID(int id)
			{
				fdeviceID = id;
			}
			public int getDeviceID()
			{
				return fdeviceID;
			}
			public Common.DeviceType getType()
			{
				return ftype;
			}
			public int getHandle()
			{
				return fhandle;
			}

			public bool isStarted()
			{
				return fstarted;
			}
			public bool isStopped()
			{
				return fisStopped;
			}
			public void setStarted(bool started)
			{
				fstarted = started;
			}
			public void setIsStopped(bool stopped)
			{
				fisStopped = stopped;
			}
			public double getActPitch() { return fActPitch; }
			public double getActPower() { return fActPower; }
			public double getActSpeed() { return fActSpeed; }
			public double getAvPower() { return fAvPower; }
			public double getDist() { return fDist; }
			public double getFitMaxPuls() { return fFitMaxPuls; }
			public double getFitMinPuls() { return fFitMinPuls; }
			public double getGetFitness() { return fGetFitness; }
			public double getHasFitness() { return fHasFitness; }
			public double getJoule() { return fJoule; }
			public double getMaxPower() { return fMaxPower; }
			public double getPitch() { return fPitch; }
			public double getPower() { return fPower; }
			public double getPowerRange() { return fPowerRange; }
			public double getPulse() { return fPulse; }
			public double getRPM() { return fRPM; }
			public double getSpeed() { return fSpeed; }
			public double getStrokes() { return fStrokes; }
			public double getSPM() { return fSPM; }
			public double getTime() { return fTime; }

			public Boolean getNewData() { return fnewData; }

			public double getStartDistance()
			{
				return fstartdist;
			}
			public double getStartTime()
			{
				return fstarttime;
			}
			public double getStartEnergy()
			{
				return fstartenergy;
			}
			public double getStartStrokes()
			{
				return fstartstrokes;
			}
			public double getTargetRPM()
			{
				return targetRPM;
			}
			public void setActPitch(double d) { fActPitch = d; }
			public void setActPower(double d) { fActPower = d; }
			public void setActSpeed(double d) { fActSpeed = d; }
			public void setAvPower(double d) { fAvPower = d; }
			public void setDist(double d) { fDist = d; }
			public void setFitMaxPuls(double d) { fFitMaxPuls = d; }
			public void setFitMinPuls(double d) { fFitMinPuls = d; }
			public void setGetFitness(double d) { fGetFitness = d; }
			public void setHasFitness(double d) { fHasFitness = d; }
			public void setJoule(double d) { fJoule = d; }
			public void setMaxPower(double d) { fMaxPower = d; }
			public void setPitch(double d) { fPitch = d; }
			public void setPower(double d) { fPower = d; }
			public void setPowerRange(double d) { fPowerRange = d; }
			public void setPulse(double d) { fPulse = d; }
			public void setRPM(double d) { fRPM = d; }
			public void setSpeed(double d) { fSpeed = d; }
			public void setStrokes(double d) { fStrokes = d; }
			public void setSPM(double d) { fSPM = d; }
			public void setTime(double d) { fTime = d; }

			public void setNewData(Boolean b) { fnewData = b; }

			public void setStartDistance(double dist)
			{
				fstartdist = dist;
			}
			public void setStartTime(double time)
			{
				fstarttime = time;
			}
			public void setStartEnergy(double energy)
			{
				fstartenergy = energy;
			}
			public void setStartStrokes(double strokes)
			{
				fstartstrokes = strokes;
			}
			public void setTargetRPM(double rpm)
			{
				targetRPM = rpm;
			}
			/// <summary>
			/// Zeroes every reading, sets targetRPM to 90 and leaves the device stopped and not
			/// started; identity and start values are kept. With a positive start time, distance,
			/// energy, strokes and time begin from the start values, e.g. start time 600 and start
			/// distance 2000 resume at 2000.
			/// </summary>
			public void init()
			{
				fActPitch = 0;
				fActPower = 0;
				fActSpeed = 0;
				fAvPower = 0;
				fDist = 0;
				fFitMaxPuls = 0;
				fFitMinPuls = 0;
				fGetFitness = 0;
				fHasFitness = 0;
				fJoule = 0;
				fMaxPower = 0;
				fPitch = 0;
				fPower = 0;
				fPowerRange = 0; 
				fPulse = 0;
				fRPM = 0;
				fSpeed = 0;
				fStrokes = 0;
				fSPM = 0;
				fTime = 0;
				targetRPM = 90;

				fnewData = false;
				fisStopped = true;
				fstarted = false;

				if (fstarttime > 0)
				{
					fDist = fstartdist;
					fJoule = fstartenergy;
					fStrokes = fstartstrokes;
					fTime = fstarttime;
				}
			}
		}
	}
}
