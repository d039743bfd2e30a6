using System;
using System.Text;

namespace GARVATRO.Device
{
    /// <summary>
    /// Wraps the ELNERIO BLE service (638af000-...) of an ergometer or treadmill. Each value has
    /// its own characteristic; numbers are little-endian, speeds, inclines and cadence in tenths.
    /// </summary>
    public class BLEELNERIODevice : IDisposable
    {

        IBLEServiceDevice _service;
        bool _hasWriteError;

        public BLEELNERIODevice(IBLEServiceDevice service)
        {
            _service = service;
        }

        public void Dispose()
        {
            if (_service != null)
            {
                _service.Dispose();
            }
            _service = null;
        }

        /// <summary>
        /// The characteristic with the given number in the service's UUID range, e.g. 0x0004 gives
        /// 638af004-7bde-3e25-ffc5-9de9b2a0197a.
        /// </summary>
        private IBLECharacteristic characteristic(ushort number)
        {
            if (_service == null)
                return null;
            return _service.GetCharacteristic(Guid.Parse(string.Format("638af{0:x3}-7bde-3e25-ffc5-9de9b2a0197a", number)));
        }

        private string readString(ushort number)
        {
            IBLECharacteristic c = characteristic(number);
            if (c == null)
                return "";
            byte[] value = c.GetValue(true);
            return (value != null) ? Encoding.UTF8.GetString(value, 0, value.Length) : "";
        }

        private void write(ushort number, byte[] value)
        {
            IBLECharacteristic c = characteristic(number);
            _hasWriteError = (c == null) || (c.Write(value) != 0);
        }

        private void writeTenths(ushort number, double value)
        {
            write(number, BitConverter.GetBytes((ushort)Math.Round(value * 10)));
        }

        /// <summary>
        /// True when the last write failed or its characteristic is missing.
        /// </summary>
        public bool HasWriteError
        {
            get { return _hasWriteError; }
        }

        public string DeviceName
        {
            get { return readString(0x001); }
        }

        /// <summary>
        /// Type letter(s) of the machine: E/B/S ergometer, X cross trainer, T treadmill, R rower.
        /// </summary>
        public string DeviceType
        {
            get { return readString(0x002); }
        }

        /// <summary>
        /// Sends a command of the secured command characteristic; true when it was written.
        /// </summary>
        public bool SecuredCommand(ELNERIOSecuredCommands command)
        {
            write(0x003, new byte[] { (byte)command });
            return !_hasWriteError;
        }

        public int Power
        {
            set { write(0x004, BitConverter.GetBytes((ushort)value)); }
        }

        public int BrakeLevel
        {
            set { write(0x007, BitConverter.GetBytes((ushort)value)); }
        }

        public double Speed
        {
            set { writeTenths(0x008, value); }
        }

        public double CurrentSpeed
        {
            set { writeTenths(0x009, value); }
        }

        public double Incline
        {
            set { writeTenths(0x00a, value); }
        }

        public IBLECharacteristic PowerCharacteristic { get { return characteristic(0x004); } }
        public IBLECharacteristic CurrentPowerCharacteristic { get { return characteristic(0x005); } }
        public IBLECharacteristic RPMCharacteristic { get { return characteristic(0x006); } }
        public IBLECharacteristic SpeedCharacteristic { get { return characteristic(0x008); } }
        public IBLECharacteristic CurrentSpeedCharacteristic { get { return characteristic(0x009); } }
        public IBLECharacteristic InclineCharacteristic { get { return characteristic(0x00a); } }
        public IBLECharacteristic CurrentInclineCharacteristic { get { return characteristic(0x00b); } }
        public IBLECharacteristic StatusFlagsCharacteristic { get { return characteristic(0x00c); } }
        public IBLECharacteristic ButtonsCharacteristic { get { return characteristic(0x00d); } }
    }
}
