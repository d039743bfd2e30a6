
namespace PELLERIX.BLE
{
    /// <summary>
    /// Represents a Heart Rate BLE device in a connected state.
    /// </summary>
    public class BLEHeartRateDevice : BLEDevice
    {
        /// <summary>
        /// If anything after the base constructor throws, the finally block disposes this object,
        /// so a half-built device never keeps its connection open.
        /// </summary>
        public BLEHeartRateDevice(BLEDeviceInfo device) : base(device) {
            bool disposeMe = true;
            try
            {
                readFromDevice = true;
                disposeMe = false;
            }
            finally
            {
                if (disposeMe)
                    Dispose(true);
            }
        }
        private bool readFromDevice;
        #region Public Methods

        /// <summary>
        /// Gets the pulse in beats per minute (BPM).
        /// </summary>
        /// <value>
        /// The pulse.
        /// </value>
        public short Pulse
        {
            get
            {
                try
                {
                    BLEUUID uuid = BLEUUID.FromShort(0x2A37);
                    // Each read goes to the device instead of a cached value, because
                    // readFromDevice is set to true in the constructor.
                    var data = GetCharacteristic(uuid).GetValue(readFromDevice);
                    short returnValue = 0;
                    // Bit 0 of the flags byte selects the width of the value. When it is clear,
                    // the pulse is the single byte after the flags; for example, bytes 00 48 give
                    // 72 BPM.
                    if ((data[0] & 0x1) != 0)
                        returnValue = (short)(data[1] + (data[2] * 256));
                    else
                        returnValue = (short)(data[1]);


                    return returnValue;
                }
                finally
                {
                }
            }
        }
        /// <summary>
        /// Gets the pulse characteristic. This characteristic is used for subscribing to heart rate updates
        /// </summary>
        /// <value>
        /// The pulse characteristic.
        /// </value>
        public BLEGattCharacteristic PulseCharacteristic
        {
            get
            {
                // Heart Rate Measurement uses the same characteristic that Pulse reads. Subscribe
                // here to get updates instead of polling Pulse.
                BLEUUID uuid = BLEUUID.FromShort(0x2A37);
                return GetCharacteristic(uuid);
            }
        }
        /// <summary>
        /// Gets the body sensor location characteristic.
        /// </summary>
        /// <value>
        /// The body sensor location characteristic.
        /// </value>
        public BLEGattCharacteristic BodySensorLocationCharacteristic
        {
            get
            {
                // Body Sensor Location is the standard 0x2A38 characteristic of the heart rate
                // service.
                BLEUUID uuid = BLEUUID.FromShort(0x2A38);
                return GetCharacteristic(uuid);

            }
        }

        #endregion

    }
}
