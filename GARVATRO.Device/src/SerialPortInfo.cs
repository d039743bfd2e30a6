namespace GARVATRO.Device
{
    /// <summary>
    /// Contains data about a discovered serial port
    /// </summary>
    public class SerialPortInfo
    {
        /// <summary>
        /// Device ID
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// Device name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Port name
        /// </summary>
        public string PortName { get; set; }
    };
}
