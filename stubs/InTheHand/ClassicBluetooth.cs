// Stand-in for 32feet.NET classic Bluetooth (InTheHand.Net, InTheHand.Net.Sockets,
// InTheHand.Net.Bluetooth): a computer without a Bluetooth adapter. The client lists no paired
// devices and every connect fails as a socket error; addresses and names are held as given.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace InTheHand.Net
{
    public sealed class BluetoothAddress
    {
        private readonly ulong address;

        public BluetoothAddress(ulong address)
        {
            this.address = address;
        }

        public ulong ToUInt64()
        {
            return address;
        }
    }
}

namespace InTheHand.Net.Bluetooth
{
    public static class BluetoothService
    {
        /// <summary>Serial Port Profile (RFCOMM), 00001101-0000-1000-8000-00805F9B34FB.</summary>
        public static readonly Guid SerialPort = new Guid("00001101-0000-1000-8000-00805F9B34FB");
    }
}

namespace InTheHand.Net.Sockets
{
    public sealed class BluetoothDeviceInfo
    {
        public BluetoothDeviceInfo(BluetoothAddress address, string name)
        {
            DeviceAddress = address;
            DeviceName = name;
        }

        public BluetoothAddress DeviceAddress { get; private set; }
        public string DeviceName { get; private set; }
    }

    public class BluetoothClient : IDisposable
    {
        private readonly List<BluetoothDeviceInfo> pairedDevices = new List<BluetoothDeviceInfo>();

        /// <summary>
        /// Devices paired with the (absent) adapter: none.
        /// </summary>
        public IEnumerable<BluetoothDeviceInfo> PairedDevices
        {
            get { return pairedDevices; }
        }

        public bool Connected
        {
            get { return false; }
        }

        /// <summary>
        /// The connected socket; there is none.
        /// </summary>
        public Socket Client
        {
            get { return null; }
        }

        public void Connect(BluetoothAddress address, Guid service)
        {
            throw new SocketException((int)SocketError.NetworkDown);
        }

        public Task ConnectAsync(BluetoothAddress address, Guid service)
        {
            return Task.FromException(new SocketException((int)SocketError.NetworkDown));
        }

        public NetworkStream GetStream()
        {
            throw new InvalidOperationException("The client is not connected.");
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}
