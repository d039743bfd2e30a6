/*
 * Plain settable record of a sensor's ID, name, hardware ID and connection type. New instances
 * start with empty IDs, the name "-" and Bluetooth Smart as type.
 */
using System.Net.NetworkInformation;
using PELLERIX.CommonPCL;


namespace GARVATRO.Device {
	public class HeartRateInfo {
		private string _id;
		private string _name;
		private string _hardwareID;
		private HeartRateDeviceType _deviceType;

		public string ID { get { return _id; } set { _id = value; } }
		public string Name { get { return _name; } set { _name = value; } }
		public string HardwareID { get { return _hardwareID; } set { _hardwareID = value; } }
		public HeartRateDeviceType DeviceType { get { return _deviceType; } set { _deviceType = value; } }

		public HeartRateInfo() {
			_id = "";
			_name = "-";
			_hardwareID = "";
			_deviceType = HeartRateDeviceType.BluetoothSmart;
		}
	}
}
