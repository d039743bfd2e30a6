// Stand-in for the program's port layer (ELLATOR's ConnectionInterfacesImpl): serial ports
// COM1, COM2, ... each with a simulated device or with none (a port that answers nothing), no
// Bluetooth and no ANT+ stick, and the device table read from the plain GERAETE.INI file instead
// of the program's protected archive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using GARVATRO.Device;

namespace Stubs.Ergometer
{
    public class ErgometerConnections : IConnectionInterfaces
    {
        private readonly Dictionary<int, SimulatedErgometer> ports = new Dictionary<int, SimulatedErgometer>();
        private readonly string deviceTableFile;

        /// <param name="deviceTableFile">the plain text GERAETE.INI</param>
        public ErgometerConnections(string deviceTableFile)
        {
            this.deviceTableFile = deviceTableFile;
        }

        /// <summary>
        /// Puts a device on serial port COMn; null leaves the port without a device.
        /// </summary>
        public void Attach(int port, SimulatedErgometer device)
        {
            ports[port] = device;
        }

        /// <summary>
        /// Port names come as "\\.\COM3" or "COM3".
        /// </summary>
        public ISerialPort CreateSerialPort(string portname, int baudrate, Parity parity, int dataBits, StopBits stopBits)
        {
            int number;
            int.TryParse(portname.Substring(portname.IndexOf("COM", StringComparison.OrdinalIgnoreCase) + 3), out number);
            SimulatedErgometer device;
            bool exists = ports.TryGetValue(number, out device);
            return new ErgometerPort(device, portname, exists);
        }

        public IBTPort CreateBTPort(ulong btPortAddress)
        {
            return null;
        }

        public IBLEDevice CreateBLEDevice(ulong addr)
        {
            return null;
        }

        public IANTDevice CreateFECANTDevice(ushort deviceNumber = 0)
        {
            return null;
        }

        public IANTDevice CreateHRANTDevice(ushort deviceNumber = 0)
        {
            return null;
        }

        public IANTDevice CreateCADANTDevice(ushort deviceNumber = 0)
        {
            return null;
        }

        public List<string> GetSerialPorts()
        {
            return GetSerialPortNumbers().ConvertAll(n => "COM" + n);
        }

        public List<string> GetBTSerialPorts()
        {
            return new List<string>();
        }

        public List<int> GetSerialPortNumbers()
        {
            List<int> numbers = new List<int>(ports.Keys);
            numbers.Sort();
            return numbers;
        }

        public List<string> GetBlueToothPort(ulong btAddr)
        {
            return new List<string>();
        }

        public Task<List<BluetoothDeviceInfo>> GetBluetoothDevicesAsync()
        {
            return Task.FromResult(new List<BluetoothDeviceInfo>());
        }

        public Task<List<BluetoothDeviceInfo>> GetBluetoothSmartFitnessDevicesAsync()
        {
            return Task.FromResult(new List<BluetoothDeviceInfo>());
        }

        public Guid ConvertShortIdToUuid(ushort shortId)
        {
            return Guid.Parse($"{{0000{shortId:x4}-0000-1000-8000-00805f9b34fb}}");
        }

        public MemoryStream GetGeraeteINIContent(string filename)
        {
            return new MemoryStream(File.ReadAllBytes(deviceTableFile));
        }
    }
}
