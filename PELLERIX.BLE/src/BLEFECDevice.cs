using System;
using System.Collections.Concurrent;

namespace PELLERIX.BLE
{
    /// <summary>
    /// Represents a Fitness Equipment Control BLE device in a connected state.
    /// </summary>
    public class BLEFECDevice : BLEDevice
    {
        /// <summary>
        /// The command and notify characteristics share the FEC service GUID except for the first
        /// group: fec1 is the service, fec2 is data in and fec3 is data out.
        /// </summary>
        static readonly Guid DataInUUID = Guid.Parse("6e40fec2-b5a3-f393-e0a9-e50e24dcca9e");
        static readonly Guid DataOutUUID = Guid.Parse("6e40fec3-b5a3-f393-e0a9-e50e24dcca9e");


        public BLEFECDevice(BLEDeviceInfo device) : base(device) { }

        #region Public Properties

        /// <summary>
        ///  Gets the in characteristic. This is where you write a command to the device.
        /// </summary>
        /// <value>
        /// The in characteristic.
        /// </value>
        public BLEGattCharacteristic DataInCharacteristic
        {
            get
            {
                // The lookup runs on every get, so a caller that writes often can keep the
                // returned characteristic.
                BLEUUID uuid = BLEUUID.FromLong(DataInUUID);
                return GetCharacteristic(uuid);
            }
        }
        /// <summary>
        /// Gets the out value. This is where the device notifies data
        /// </summary>
        /// <value>
        /// The out characteristic.
        /// </value>
        public BLEGattCharacteristic DataOutCharacteristic
        {
            get
            {
                // Subscribe to this characteristic for notifications, not to data in.
                BLEUUID uuid = BLEUUID.FromLong(DataOutUUID);
                return GetCharacteristic(uuid);
            }
        }
        #endregion

    }


}
