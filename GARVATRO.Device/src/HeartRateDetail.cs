/*
 * Tracks one heart-rate sensor, either Bluetooth LE or ANT+, and publishes its reading, device
 * details and battery data as change-notifying properties. The caller polls DoWork repeatedly; it
 * runs a state machine where 0 is the first connect, 1 is a retry no sooner than 5 s after the
 * last try, 2 is connected, and -1 is a requested close that cleans up and parks at -2. Bluetooth
 * readings arrive through HRNotification. ANT+ data pages arrive through HrAntDevice_DataIn, while
 * case 2 counts polls to send page requests and watch for silence.
 */
using System;
using System.Net.NetworkInformation;
using System.Text;
using PELLERIX.CommonPCL;
using GARVATRO.Device.ANT.HR;

namespace GARVATRO.Device {
	public class HeartRateDetail : PropertyNotifyBase {
		private int state;
		/// <summary>
		/// Counts DoWork calls while the ANT+ link is up. It cycles from 0 to 450 and schedules the
		/// data-page requests.
		/// </summary>
		private int antStates;

		private string _id;
		private string _name;
		private int _sensorLocation;
		private int _heartRate;
		private DateTime _lastHeartRate;
		private string _manufacturer;
		private string _model;
		private string _serial;
		private string _hardwareRev;
		private string _firmwareRev;
		private string _softwareRev;
		private int? _batteryLevel;
		private string _batteryState;
		private IBLEDevice hrDevice;
		private IBLEServiceDevice hrService;
		private IANTDevice hrAntDevice;
		/// <summary>
		/// Time of the last connection attempt, used to space retries in state 1.
		/// </summary>
		private DateTime lastCall;

		private HeartRateDeviceType _deviceType;

		public string ID { get { return _id; } internal set { _id = value; OnPropertyChanged("ID"); } }
		public string Name { get { return _name; } internal set { _name = value; OnPropertyChanged("Name"); } }
		public string Manufacturer { get { return _manufacturer; } internal set { _manufacturer = value; OnPropertyChanged("Manufacturer"); } }
		public string ModelNumber { get { return _model; } internal set { _model = value; OnPropertyChanged("ModelNumber"); } }
		public string SerialNumber { get { return _serial; } internal set { _serial = value; OnPropertyChanged("SerialNumber"); } }
		public string HardwareRevision { get { return _hardwareRev; } internal set { _hardwareRev = value; OnPropertyChanged("HardwareRevision"); } }
		public string FirmwareRevision { get { return _firmwareRev; } internal set { _firmwareRev = value; OnPropertyChanged("FirmwareRevision"); } }
		public string SoftwareRevision { get { return _softwareRev; } internal set { _softwareRev = value; OnPropertyChanged("SoftwareRevision"); } }
		public int SensorLocation { get { return _sensorLocation; } internal set { _sensorLocation = value; OnPropertyChanged("SensorLocation"); } }
		/// <summary>
		/// Also stamps LastHeartRate, which feeds HeartRateTimeDiff and so the ANT+ timeouts in
		/// DoWork.
		/// </summary>
		public int HeartRate { get { return _heartRate; } internal set { _heartRate = value; LastHeartRate = DateTime.UtcNow; OnPropertyChanged("HeartRate"); } }
		public DateTime LastHeartRate { get { return _lastHeartRate; } internal set { _lastHeartRate = value; OnPropertyChanged("LastHeartRate"); } }
		public TimeSpan HeartRateTimeDiff { get { return DateTime.UtcNow - _lastHeartRate; } }
		public int? BatteryLevel { get { return _batteryLevel; } internal set { _batteryLevel = value; OnPropertyChanged("BatteryLevel"); OnPropertyChanged("HasBatteryLevel"); } }
		public bool HasBatteryLevel { get { return _batteryLevel.HasValue; } }
		public string BatteryState { get { return _batteryState; } internal set { _batteryState = value; OnPropertyChanged("BatteryState"); OnPropertyChanged("HasBatteryState"); } }
		public bool HasBatteryState { get { return !String.IsNullOrWhiteSpace(_batteryState); } }
		public HeartRateDeviceType DeviceType { get { return _deviceType; } internal set { _deviceType = value; OnPropertyChanged("DeviceType"); } }
		/// <summary>
		/// For ANT+ this is true as soon as the device object exists, even before its link reports
		/// Connected.
		/// </summary>
		public bool Connected { get { return ((hrDevice != null && hrDevice.Connected) || hrAntDevice != null); } }

		public HeartRateDetail(string id) {
			_id = id;
			// IDs starting with "ANT_" select ANT+; any other ID is treated as Bluetooth. An id
			// shorter than four characters makes Substring throw.
			_deviceType = _id.Substring(0, 4) == "ANT_" ? HeartRateDeviceType.AntPlus : HeartRateDeviceType.BluetoothSmart;
			state = 0;
			hrService = null;
			hrDevice = null;
			lastCall = DateTime.UtcNow;
		}
		public void DoWork() {
			switch (state) {
				case -1:
					Cleanup();
					state = -2;
					break;

				case 0:
				case 1:
					// State 0 tries at once; state 1 waits until 5 s have passed since lastCall.
					if (state == 1 && (DateTime.UtcNow - lastCall).TotalSeconds < 5) {
						break;
					}
					lastCall = DateTime.UtcNow;

					if ((DeviceType == HeartRateDeviceType.BluetoothSmart)) {
						// Releases the device object of a failed try before the next one.
						Cleanup();
						// A Bluetooth ID must be the decimal text of an unsigned 64-bit value, or
						// Convert throws.
						hrDevice = DeviceFactory.ConnectionInterfaces.CreateBLEDevice(Convert.ToUInt64(_id));
						foreach (var serviceDevice in hrDevice.GattServices) {
							// Keeps this service as hrService and moves to state 2 only if the
							// measurement notification was subscribed. Otherwise it disposes the
							// service and stays in state 1 to retry.
							if (serviceDevice.Uuid == new Guid("0000180d-0000-1000-8000-00805f9b34fb")) {
								bool bErr = false;
								foreach (var c in serviceDevice.GetAllCharacteristics()) {
									if (c.IsNotifiable) {
										if (c.Uuid == DeviceFactory.ConnectionInterfaces.ConvertShortIdToUuid(0x2A37)) {
											if (!c.AddNotification()) {
												bErr = true;
											}
											else {
												c.Notification += new BLEGattValueChangedEventHandler(HRNotification);
											}
										}
									}
									if (c.IsReadable) {
										// Readable values are read once per connection attempt.
										// Empty buffers are skipped.
										byte[] cbuf = c.GetValue(false);

										if (cbuf.Length > 0) {
											if (c.Uuid == DeviceFactory.ConnectionInterfaces.ConvertShortIdToUuid(0x2A38)) {
												SensorLocation = cbuf[0];
											}
										}
									}
								}
								if (!bErr) {
									hrService = serviceDevice;
									state = 2;
									LastHeartRate = DateTime.UtcNow;
									OnPropertyChanged("Connected");
								}
								else {
									state = 1;
									serviceDevice.Dispose();
								}
							}
							else if (serviceDevice.Uuid == new Guid("0000180A-0000-1000-8000-00805f9b34fb")) {
								foreach (var c in serviceDevice.GetAllCharacteristics()) {
									if (c.IsReadable) {
										byte[] cbuf = c.GetValue(false);
										if (cbuf.Length > 0) {
											if (c.Uuid == DeviceFactory.ConnectionInterfaces.ConvertShortIdToUuid(0x2A29)) {
												Manufacturer = convertBytes(cbuf);
											}
											else if (c.Uuid == DeviceFactory.ConnectionInterfaces.ConvertShortIdToUuid(0x2A24)) {
												ModelNumber = convertBytes(cbuf);
											}
											else if (c.Uuid == DeviceFactory.ConnectionInterfaces.ConvertShortIdToUuid(0x2A25)) {
												SerialNumber = convertBytes(cbuf);
											}
											else if (c.Uuid == DeviceFactory.ConnectionInterfaces.ConvertShortIdToUuid(0x2A27)) {
												HardwareRevision = convertBytes(cbuf);
											}
											else if (c.Uuid == DeviceFactory.ConnectionInterfaces.ConvertShortIdToUuid(0x2A26)) {
												FirmwareRevision = convertBytes(cbuf);
											}
											else if (c.Uuid == DeviceFactory.ConnectionInterfaces.ConvertShortIdToUuid(0x2A28)) {
												SoftwareRevision = convertBytes(cbuf);
											}
										}
									}
								}
								// Information and battery services are disposed after one read;
								// only the heart-rate service is kept open.
								serviceDevice.Dispose();
							}
							else if (serviceDevice.Uuid == new Guid("0000180f-0000-1000-8000-00805f9b34fb")) {
								foreach (var c in serviceDevice.GetAllCharacteristics()) {
									if (c.IsReadable) {
										byte[] cbuf = c.GetValue(false);
										if (cbuf.Length > 0) {
											if (c.Uuid == DeviceFactory.ConnectionInterfaces.ConvertShortIdToUuid(0x2A19)) {
												BatteryLevel = cbuf[0];
											}
										}
									}
								}
								serviceDevice.Dispose();
							}
						}
					}
					else if ((DeviceType == HeartRateDeviceType.AntPlus)) {
						// The ANT+ ID is the text after "ANT_", parsed as a 16-bit number, e.g.
						// "ANT_12345" gives 12345.
						hrAntDevice = DeviceFactory.ConnectionInterfaces.CreateHRANTDevice(Convert.ToUInt16(_id.Substring(4)));
						hrAntDevice.DataIn += HrAntDevice_DataIn;
						hrAntDevice.Setup();
						// Enters state 2 straight after Setup. Link readiness is judged later in
						// case 2 through Connected and Pending.
						state = 2;
						antStates = 0;
						LastHeartRate = DateTime.UtcNow;
					}
					break;

				case 2:
					// A Bluetooth sensor has no monitoring here; its state 2 ends only through
					// Close.
					if (hrAntDevice == null) {
						break;
					}
					if (hrAntDevice.Connected) {
						// At polls 50, 80 and 120 of each 451-poll cycle, one request each is sent
						// for battery, manufacturer and product pages.
						if (antStates == 50) {
							RequestDataPage rdp = new RequestDataPage();
							rdp.CommandType = RequestDataPage.DataRequestEnum.ACK;
							rdp.RequestedTransmisionResponse = RequestDataPage.TransmittionResponseEnum.RequestedBroadcastTransmission;
							rdp.RequestedPageNumber = HRPageNumbers.BatteryStatus;
							hrAntDevice.DataOut(rdp.Encode());
							HeartRateTracker.Instance.HRTracer.WriteLine("OUT: " + rdp.ToString(), "", TracerCategory.Connection);
						}
						else if (antStates == 80) {
							RequestDataPage rdp = new RequestDataPage();
							rdp.CommandType = RequestDataPage.DataRequestEnum.ACK;
							rdp.RequestedTransmisionResponse = RequestDataPage.TransmittionResponseEnum.RequestedBroadcastTransmission;
							rdp.RequestedPageNumber = HRPageNumbers.ManufacturerInformation;
							hrAntDevice.DataOut(rdp.Encode());
							HeartRateTracker.Instance.HRTracer.WriteLine("OUT: " + rdp.ToString(), "", TracerCategory.Connection);
						}
						else if (antStates == 120) {
							RequestDataPage rdp = new RequestDataPage();
							rdp.CommandType = RequestDataPage.DataRequestEnum.ACK;
							rdp.RequestedTransmisionResponse = RequestDataPage.TransmittionResponseEnum.RequestedBroadcastTransmission;
							rdp.RequestedPageNumber = HRPageNumbers.ProductInformation;
							hrAntDevice.DataOut(rdp.Encode());
							HeartRateTracker.Instance.HRTracer.WriteLine("OUT: " + rdp.ToString(), "", TracerCategory.Connection);
						}

						// After 10 s without a reading the link is torn down and retried. After 5
						// s the shown rate drops to 0 by writing the field directly, so
						// LastHeartRate is not refreshed and the 10 s limit still runs.
						if (HeartRateTimeDiff.TotalSeconds > 10) {
							//restart
							Cleanup();
							state = 1;
						}
						//not connected
						else if (HeartRateTimeDiff.TotalSeconds > 5) {
							_heartRate = 0;
							OnPropertyChanged("HeartRate");
						}

						antStates++;
						if (antStates > 450) {
							antStates = 0;
						}
					}
					else if (!hrAntDevice.Pending) {
						Cleanup();
						state = 1;
					}
					break;
			}
		}

		private void HrAntDevice_DataIn(byte[] data) {
			// Undecodable data yields null and is ignored.
			HRDataPage page = HRDataPage.DecodePage(data);
			if (page != null) {
				HeartRateTracker.Instance.HRTracer.WriteLine("IN : " + page.ToString(), "", TracerCategory.Connection);

				switch ((HRPageNumbers)page.DataPageNumber) {
					case HRPageNumbers.ManufacturerInformation:
						ManufacturerInformationPage mp = page as ManufacturerInformationPage;
						// Uses the upper-cased manufacturer enum name when present, else the
						// numeric ID. The display name is built from manufacturer and serial.
						Manufacturer = mp.ManufacturerEnum != null ? mp.ManufacturerEnum.ToString().ToUpper() : mp.ManufacturerID.ToString();
						SerialNumber = mp.SerialNumber.ToString();
						this.Name = Manufacturer + " " + SerialNumber;
						break;

					case HRPageNumbers.ProductInformation:
						ProductInformationPage pip = page as ProductInformationPage;
						this.HardwareRevision = pip.HardwareVersion.ToString();
						this.SoftwareRevision = pip.SoftwareVersion.ToString();
						this.ModelNumber = pip.ModelNumber.ToString();
						break;

					case HRPageNumbers.BatteryStatus:
						BatteryStatusPage bsp = page as BatteryStatusPage;
						// Levels above 100 are not stored, but the battery state text still is.
						if (bsp.BatteryLevel <= 100) {
							BatteryLevel = bsp.BatteryLevel;
						}
						BatteryState = bsp.BatteryStatus.ToString();
						break;
				}

				// Every page other than a request page carries the computed rate, so any such page
				// refreshes HeartRate and LastHeartRate.
				if (page.DataPageNumberEnum != HRPageNumbers.RequestDataPage) {
					HeartRate = page.ComputedHeartRate;
				}
			}
		}

		/// <summary>
		/// Disposes and clears all three handles, so Connected turns false and a later call finds
		/// only nulls.
		/// </summary>
		private void Cleanup() {
			if (hrService != null) {
				hrService.Dispose();
			}
			hrService = null;
			if (hrDevice != null) {
				hrDevice.Dispose();
			}
			hrDevice = null;

			if (hrAntDevice != null) {
				hrAntDevice.Dispose();
			}
			hrAntDevice = null;
		}

		/// <summary>
		/// Direct close disposes at once and leaves state unchanged. Otherwise state -1 makes the
		/// next DoWork clean up and park at -2, which no case handles.
		/// </summary>
		public void Close(bool direct) {
			if (direct) {
				Cleanup();
			}
			else {
				state = -1;
			}
		}

		public int State { get { return state; } }

		/// <summary>
		/// Drops trailing 0x00 and 0xFF bytes before UTF-8 decoding, e.g. {0x41, 0x42, 0x00, 0xFF}
		/// gives "AB".
		/// </summary>
		private string convertBytes(byte[] buf) {
			int lenght = buf.Length;
			for (int i = buf.Length - 1; i >= 0; i--) {
				if (buf[i] != 0 && buf[i] != 0xFF)
					break;
				lenght--;
			}
			return UTF8Encoding.UTF8.GetString(buf, 0, lenght);
		}

		private void HRNotification(IBLEServiceDevice device, IBLECharacteristic characteristic, UInt16 attributeHandle, byte[] value) {
			if (value.Length > 0) {
				if (characteristic.Uuid == DeviceFactory.ConnectionInterfaces.ConvertShortIdToUuid(0x2A37)) {
					int hr = 0;
					// Bit 0 of the flags byte selects a 16-bit little-endian rate in bytes 1–2,
					// e.g. {0x01, 0x2C, 0x01} gives 1*256+44 = 300. Otherwise byte 1 alone is
					// used, so {0x00, 72} gives 72.
					if (((value[0] & 0x01) == 0x01)) {
						hr = value[2] * 256 + value[1];
					}
					else {
						hr = value[1];
					}
					HeartRate = hr;
				}
			}
		}
	}
}
