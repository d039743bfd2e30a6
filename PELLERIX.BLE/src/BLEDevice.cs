using System;
using System.Collections.Generic;
using GARVATRO.Device;

namespace PELLERIX.BLE
{
    /// <summary>
    /// A 128-bit GATT UUID; a 16-bit short ID stands for 0000xxxx-0000-1000-8000-00805f9b34fb.
    /// </summary>
    public class BLEUUID
    {
        private readonly Guid _value;

        private BLEUUID(Guid value)
        {
            _value = value;
        }

        public Guid Value { get { return _value; } }

        public static BLEUUID FromLong(Guid uuid)
        {
            return new BLEUUID(uuid);
        }

        public static BLEUUID FromShort(ushort shortId)
        {
            return new BLEUUID(Guid.Parse(string.Format("0000{0:x4}-0000-1000-8000-00805f9b34fb", shortId)));
        }
    }

    /// <summary>
    /// One characteristic of the service the device was opened on.
    /// </summary>
    public class BLEGattCharacteristic
    {
        private readonly IBLECharacteristic _characteristic;

        internal BLEGattCharacteristic(IBLECharacteristic characteristic)
        {
            _characteristic = characteristic;
        }

        /// <summary>
        /// The last value, or a fresh one read from the device.
        /// </summary>
        public byte[] GetValue(bool readFromDevice)
        {
            return _characteristic.GetValue(readFromDevice);
        }
    }

    /// <summary>
    /// A BLE device in a connected state: opens the device at the Bluetooth address of the device
    /// info through the platform's connection interfaces and holds the GATT service named in its
    /// device path.
    /// </summary>
    public class BLEDevice : IDisposable
    {
        private readonly BLEDeviceInfo _info;
        private IBLEDevice _device;
        private IBLEServiceDevice _service;

        public BLEDevice(BLEDeviceInfo device)
        {
            _info = device;
            _device = DeviceFactory.ConnectionInterfaces.CreateBLEDevice(Convert.ToUInt64(device.PropertyBTAddress, 16));
            if (_device != null)
            {
                foreach (IBLEServiceDevice service in _device.GattServices)
                {
                    if (device.DevicePath.ToLower().Contains(service.Uuid.ToString().ToLower()))
                    {
                        _service = service;
                        break;
                    }
                }
            }
        }

        public BLEDeviceInfo DeviceInfo { get { return _info; } }

        /// <summary>
        /// Null when the service has no such characteristic.
        /// </summary>
        protected BLEGattCharacteristic GetCharacteristic(BLEUUID uuid)
        {
            IBLECharacteristic c = (_service != null) ? _service.GetCharacteristic(uuid.Value) : null;
            return (c != null) ? new BLEGattCharacteristic(c) : null;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_service != null)
                    _service.Dispose();
                if (_device != null)
                    _device.Dispose();
            }
            _service = null;
            _device = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
