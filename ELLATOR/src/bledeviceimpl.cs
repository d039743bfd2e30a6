/*
 * Adapts the InTheHand BLE API to the program's device interfaces as a three-level tree: device,
 * then service, then characteristic. Each level caches the wrappers of the level below, so
 * repeated lookups return the same objects and keep state such as notification subscriptions. Most
 * async library calls are waited on synchronously, so these members block the calling thread.
 * Events from the library are forwarded through Helper.callDelegate with the wrapper as sender.
 * The cryptor routes key setup and ECB encryption to a native coder registered under the name
 * "BLEDevice".
 */
using System;
using System.Collections.Generic;
using GARVATRO.Device;
using static GARVATRO.CourseManager.Manager;
using InTheHand.Bluetooth;
using PELLERIX.Common;

namespace GARVATRO
{
    public class BLEDeviceCryptor : PELLERIX.BinaryPCL.ICryptor
    {

        public BLEDeviceCryptor()
        {
        }

        /// <summary>
        /// Must run before encrypt, since both refer to the same named native coder state.
        /// </summary>
        public void setKey(byte[] key, byte[] iv)
        {
            NativeImplementation.initCoder("BLEDevice", key, iv);
        }

        public byte[] encrypt(byte[] data, int offset, int length)
        {
            return NativeImplementation.encrypt_ECB("BLEDevice", data, offset, length);
        }

        public byte[] decrypt(byte[] data, int offset, int length)
        {
            return null;
        }
    }

    /// <summary>
    /// One instance per address is kept by ConnectionInterfacesImpl, which means the disconnect
    /// subscription and the service cache are shared by all users of that address.
    /// </summary>
    public class BLEDeviceImpl : IBLEDevice
    {
        BluetoothDevice _device;
        EventHandler _disconnected;
        Dictionary<GattService, BLEServiceDeviceImpl> serviceCache = new Dictionary<GattService, BLEServiceDeviceImpl>();

        public BLEDeviceImpl(ulong addr)
        {
            // Blocks on the lookup. The Id is the address in upper-case hex without zero padding,
            // so 0x1A2B gives "1A2B". This differs from the 12-digit form used in the registry
            // search.
            _device = InTheHand.Bluetooth.BluetoothDevice.FromIdAsync(addr.ToString("X")).Result;
            // Waits at most 3000 ms for the GATT connection. On timeout, construction continues
            // unconnected, and Connected reports false.
            _device.Gatt.ConnectAsync().Wait(3000);
            _device.GattServerDisconnected += _device_GattServerDisconnected;
        }

        private void _device_GattServerDisconnected(object sender, EventArgs e)
        {
            if (_disconnected != null)
            {
                Helper.callDelegate(_disconnected, this, e);
            }
        }

        public event EventHandler Disconnected
        {
            add
            {
                _disconnected += value;
            }
            remove
            {
                _disconnected -= value;
            }
        }

        /// <summary>
        /// Parses the library Id back from hexadecimal, so it round-trips the address passed to the
        /// constructor.
        /// </summary>
        public ulong BluetoothAddress
        {
            get
            {
                return Convert.ToUInt64(_device.Id, 16);
            }
        }

        public bool Connected
        {
            get
            {
                return _device.Gatt.IsConnected;
            }
        }

        public string DeviceId
        {
            get
            {
                return _device.Id;
            }
        }

        public string Name
        {
            get
            {
                return _device.Name;
            }
        }

        /// <summary>
        /// Reuses a wrapper whenever the library's GattService compares equal as a dictionary key.
        /// This keeps that service's characteristic cache across GattServices reads.
        /// </summary>
        private BLEServiceDeviceImpl GetServiceImpl(GattService service)
        {
            if (serviceCache.ContainsKey(service))
            {
                return serviceCache[service];
            }
            else
            {
                BLEServiceDeviceImpl impl = new BLEServiceDeviceImpl(service);
                serviceCache[service] = impl;
                return impl;
            }
        }

        /// <summary>
        /// Queries the device on every read and blocks until the service list arrives.
        /// </summary>
        public List<IBLEServiceDevice> GattServices
        {
            get
            {
                List<IBLEServiceDevice> res = new List<IBLEServiceDevice>();
                var serv = _device.Gatt.GetPrimaryServicesAsync().Result;
                foreach (GattService service in serv)
                {
                    res.Add(GetServiceImpl(service));
                }
                return res;
            }
        }

        public void Dispose()
        {
        }
    }
    public class BLEServiceDeviceImpl : IBLEServiceDevice
    {
        GattService _service;
        internal Dictionary<GattCharacteristic, BLECharacteristicImpl> characteristicCache = new Dictionary<GattCharacteristic, BLECharacteristicImpl>();

        public BLEServiceDeviceImpl(GattService s)
        {
            _service = s;
        }

        public ushort AttributeHandle
        {
            get
            {
                return 0;
            }
        }

        public string DeviceId
        {
            get
            {
                return "";
            }
        }

        public Guid Uuid
        {
            get
            {
                return _service.Uuid.Value;
            }
        }

        private BLECharacteristicImpl GetCharacteristicImpl(GattCharacteristic c)
        {
            if (characteristicCache.ContainsKey(c))
            {
                return characteristicCache[c];
            }
            else
            {
                BLECharacteristicImpl impl = new BLECharacteristicImpl(this, c);
                characteristicCache[c] = impl;
                return impl;
            }
        }


        /// <summary>
        /// Returns an empty list when the GATT link is down, without querying the device.
        /// </summary>
        public List<IBLECharacteristic> GetAllCharacteristics()
        {
            List<IBLECharacteristic> res = new List<IBLECharacteristic>();
            if (_service.Device.Gatt.IsConnected==true)
            {
                var chars = _service.GetCharacteristicsAsync().Result;
                foreach (GattCharacteristic ch in chars)
                {
                    res.Add(GetCharacteristicImpl(ch));
                }
            }
            return res;
        }

        /// <summary>
        /// Returns null both when disconnected and when the service has no characteristic with that
        /// UUID.
        /// </summary>
        public IBLECharacteristic GetCharacteristic(Guid characteristicUuid)
        {
            if (_service.Device.Gatt.IsConnected==true)
            {
                GattCharacteristic gc = _service.GetCharacteristicAsync(InTheHand.Bluetooth.BluetoothUuid.FromGuid(characteristicUuid)).Result;
                if (gc != null)
                {
                    return GetCharacteristicImpl(gc);
                }
            }
            return null;
        }

        public void Dispose()
        {
        }
    }
    public class BLECharacteristicImpl : IBLECharacteristic
    {
        GattCharacteristic _characteristic;
        BLEServiceDeviceImpl _service;
        /// <summary>
        /// Tracks whether this wrapper has started notifications. It is used to make
        /// AddNotification and RemoveNoticiation idempotent.
        /// </summary>
        internal bool notificationActive=false;
        BLEGattValueChangedEventHandler _notification;

        public BLECharacteristicImpl(BLEServiceDeviceImpl service, GattCharacteristic c)
        {
            _service = service;
            _characteristic = c;
        }

        public ushort AttributeHandle
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Each capability property is a flag test on the characteristic's Properties bitmask.
        /// </summary>
        public bool IsBroadcastable
        {
            get
            {
                return _characteristic.Properties.HasFlag(GattCharacteristicProperties.Broadcast);
            }
        }

        public bool IsReadable
        {
            get
            {
                return _characteristic.Properties.HasFlag(GattCharacteristicProperties.Read);
            }
        }

        public bool IsWritable
        {
            get
            {
                return _characteristic.Properties.HasFlag(GattCharacteristicProperties.Write);
            }
        }

        public bool IsWritableWithoutResponse
        {
            get
            {
                return _characteristic.Properties.HasFlag(GattCharacteristicProperties.WriteWithoutResponse);
            }
        }

        public bool IsSignedWritable
        {
            get
            {
                return _characteristic.Properties.HasFlag(GattCharacteristicProperties.AuthenticatedSignedWrites);
            }
        }

        public bool IsNotifiable
        {
            get
            {
                return _characteristic.Properties.HasFlag(GattCharacteristicProperties.Notify);
            }
        }

        public bool IsIndicatable
        {
            get
            {
                return _characteristic.Properties.HasFlag(GattCharacteristicProperties.Indicate);
            }
        }

        public bool HasExtendedProperties
        {
            get
            {
                return _characteristic.Properties.HasFlag(GattCharacteristicProperties.ExtendedProperties);
            }
        }

        public bool ReliableWrites
        {
            get
            {
                return _characteristic.Properties.HasFlag(GattCharacteristicProperties.ReliableWrite);
            }
        }

        public bool WritableAuxiliaries
        {
            get
            {
                return _characteristic.Properties.HasFlag(GattCharacteristicProperties.WritableAuxiliaries);
            }
        }

        public Guid Uuid
        {
            get
            {
                return _characteristic.Uuid.Value;
            }
        }

        /// <summary>
        /// With true, it blocks on a device read. Otherwise it returns the library's stored Value,
        /// which is whatever the last read or notification left there.
        /// </summary>
        public byte[] GetValue(bool forceReadFromDevice)
        {
            if (forceReadFromDevice == true)
            {
                return _characteristic.ReadValueAsync().Result;
            }
            return _characteristic.Value;
        }

        /// <summary>
        /// The write is started but not awaited, so 0 is returned before the device responds, and
        /// failures never reach the caller. ReliableWrite issues the same call.
        /// </summary>
        public int Write(byte[] msg)
        {
            _characteristic.WriteValueWithResponseAsync(msg);
            return 0;
        }

        public int ReliableWrite(byte[] msg)
        {
            _characteristic.WriteValueWithResponseAsync(msg);
            return 0;
        }

        public int WriteWithoutResponse(byte[] msg)
        {
            _characteristic.WriteValueWithoutResponseAsync(msg);
            return 0;
        }

        public bool NotificationActive
        {
            get
            {
                return notificationActive;
            }
        }

        /// <summary>
        /// A second call returns true without subscribing again. Notifications are enabled on the
        /// device before the handler is attached, and the method blocks until the enable completes.
        /// </summary>
        public bool AddNotification()
        {
            if (notificationActive == true)
            {
                return true;
            }
            _characteristic.StartNotificationsAsync().Wait();
            _characteristic.CharacteristicValueChanged += _characteristic_CharacteristicValueChanged;
            notificationActive = true;
            return true;
        }

        /// <summary>
        /// Does nothing when notifications are not active. Otherwise it disables them on the
        /// device, detaches the handler and clears the flag.
        /// </summary>
        public void RemoveNoticiation()
        {
            if (notificationActive == true)
            {
                _characteristic.StopNotificationsAsync().Wait();
                _characteristic.CharacteristicValueChanged -= _characteristic_CharacteristicValueChanged;
                notificationActive = false;
            }
        }

        private void _characteristic_CharacteristicValueChanged(object sender, GattCharacteristicValueChangedEventArgs e)
        {
            if (_notification != null)
            {
                // Forwards each update with the parent service wrapper, this characteristic, a
                // handle of 0 and the new value bytes.
                Helper.callDelegate(_notification, this._service, this, (ushort)0, e.Value);
            }
        }

        public event BLEGattValueChangedEventHandler Notification
        {
            add
            {
                _notification += value;
            }
            remove
            {
                _notification -= value;
            }
        }
    }
}
