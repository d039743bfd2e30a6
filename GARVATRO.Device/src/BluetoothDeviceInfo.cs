namespace GARVATRO.Device
{
    /// <summary>
    /// Contains data about a discovered Bluetooth device
    /// </summary>
    public class BluetoothDeviceInfo
    {
        /// <summary>
        /// Bluetooth device address
        /// </summary>
        public ulong BluetoothAddress { get; set; }

        /// <summary>
        /// Device ID
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// Device name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Set by the discovering code to mark a smart device, and passed on as the isSmart flag
        /// when searching for or appending Bluetooth devices.
        /// </summary>
        public bool IsSmartDevice { get; set; }
    };
}
