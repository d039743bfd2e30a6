// Stand-in for InTheHand.Bluetooth (Bluetooth LE): a computer without a Bluetooth adapter.
// Bluetooth is reported unavailable and no device is paired; a device asked for by its id is
// held with that id but its GATT server never connects, so it offers no services.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace InTheHand.Bluetooth
{
    public static class Bluetooth
    {
        public static Task<bool> GetAvailabilityAsync()
        {
            return Task.FromResult(false);
        }

        public static Task<IReadOnlyCollection<BluetoothDevice>> GetPairedDevicesAsync()
        {
            return Task.FromResult<IReadOnlyCollection<BluetoothDevice>>(new List<BluetoothDevice>());
        }
    }

    public struct BluetoothUuid : IEquatable<BluetoothUuid>
    {
        private readonly Guid uuid;

        private BluetoothUuid(Guid uuid)
        {
            this.uuid = uuid;
        }

        public Guid Value
        {
            get { return uuid; }
        }

        public static BluetoothUuid FromGuid(Guid uuid)
        {
            return new BluetoothUuid(uuid);
        }

        /// <summary>
        /// A 16-bit id on the Bluetooth base UUID.
        /// </summary>
        public static BluetoothUuid FromShortId(ushort shortId)
        {
            return new BluetoothUuid(new Guid(shortId, 0x0000, 0x1000, 0x80, 0x00, 0x00, 0x80, 0x5F, 0x9B, 0x34, 0xFB));
        }

        public bool Equals(BluetoothUuid other)
        {
            return uuid == other.uuid;
        }

        public override bool Equals(object obj)
        {
            return obj is BluetoothUuid && Equals((BluetoothUuid)obj);
        }

        public override int GetHashCode()
        {
            return uuid.GetHashCode();
        }

        public static bool operator ==(BluetoothUuid a, BluetoothUuid b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(BluetoothUuid a, BluetoothUuid b)
        {
            return !a.Equals(b);
        }
    }

    public static class GattServiceUuids
    {
        public static readonly BluetoothUuid HeartRate = BluetoothUuid.FromShortId(0x180D);
        public static readonly BluetoothUuid FitnessMachine = BluetoothUuid.FromShortId(0x1826);
    }

    [Flags]
    public enum GattCharacteristicProperties
    {
        None = 0,
        Broadcast = 1,
        Read = 2,
        WriteWithoutResponse = 4,
        Write = 8,
        Notify = 16,
        Indicate = 32,
        AuthenticatedSignedWrites = 64,
        ExtendedProperties = 128,
        ReliableWrite = 256,
        WritableAuxiliaries = 512
    }

    public sealed class BluetoothDevice
    {
        private BluetoothDevice(string id)
        {
            Id = id;
            Name = "";
            Gatt = new RemoteGattServer();
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public RemoteGattServer Gatt { get; private set; }

        /// <summary>
        /// This stub never raises the event, since its server never connects. The library raises it
        /// when a GATT connection drops.
        /// </summary>
        public event EventHandler GattServerDisconnected;

        public static Task<BluetoothDevice> FromIdAsync(string bluetoothDeviceId)
        {
            return Task.FromResult(new BluetoothDevice(bluetoothDeviceId));
        }
    }

    public sealed class RemoteGattServer
    {
        private readonly List<GattService> services = new List<GattService>();


        public bool IsConnected
        {
            get { return false; }
        }

        /// <summary>
        /// Completes without a connection: there is no adapter to reach the device through.
        /// </summary>
        public Task ConnectAsync()
        {
            return Task.CompletedTask;
        }

        public Task<List<GattService>> GetPrimaryServicesAsync()
        {
            return Task.FromResult(new List<GattService>(services));
        }
    }

    public sealed class GattService
    {
        private readonly List<GattCharacteristic> characteristics = new List<GattCharacteristic>();

        internal GattService(BluetoothDevice device, BluetoothUuid uuid)
        {
            Device = device;
            Uuid = uuid;
        }

        public BluetoothDevice Device { get; private set; }
        public BluetoothUuid Uuid { get; private set; }

        public Task<IReadOnlyList<GattCharacteristic>> GetCharacteristicsAsync()
        {
            return Task.FromResult<IReadOnlyList<GattCharacteristic>>(new List<GattCharacteristic>(characteristics));
        }

        public Task<GattCharacteristic> GetCharacteristicAsync(BluetoothUuid characteristic)
        {
            return Task.FromResult(characteristics.Find(c => c.Uuid == characteristic));
        }
    }

    public sealed class GattCharacteristicValueChangedEventArgs : EventArgs
    {
        internal GattCharacteristicValueChangedEventArgs(byte[] value)
        {
            Value = value;
        }

        public byte[] Value { get; private set; }
    }

    public sealed class GattCharacteristic
    {
        internal GattCharacteristic(BluetoothUuid uuid, GattCharacteristicProperties properties)
        {
            Uuid = uuid;
            Properties = properties;
        }

        public BluetoothUuid Uuid { get; private set; }
        public GattCharacteristicProperties Properties { get; private set; }

        /// <summary>
        /// The last value read, written or notified; null before any.
        /// </summary>
        public byte[] Value { get; private set; }

        public event EventHandler<GattCharacteristicValueChangedEventArgs> CharacteristicValueChanged;

        /// <summary>
        /// Returns the last value stored by a write here rather than reading from the device as the
        /// library does, and gives null until something has been written.
        /// </summary>
        public Task<byte[]> ReadValueAsync()
        {
            return Task.FromResult(Value);
        }

        /// <summary>
        /// This write, like WriteValueWithoutResponseAsync, only keeps the value in Value and
        /// completes at once. The library sends the value to the device.
        /// </summary>
        public Task WriteValueWithResponseAsync(byte[] value)
        {
            Value = value;
            return Task.CompletedTask;
        }

        public Task WriteValueWithoutResponseAsync(byte[] value)
        {
            Value = value;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Does nothing, so CharacteristicValueChanged is never raised in this stub. The library
        /// subscribes on the device and raises the event for each notification.
        /// </summary>
        public Task StartNotificationsAsync()
        {
            return Task.CompletedTask;
        }

        public Task StopNotificationsAsync()
        {
            return Task.CompletedTask;
        }
    }
}
