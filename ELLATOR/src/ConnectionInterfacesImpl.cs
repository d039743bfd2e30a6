/*
 * Exposes the platform's connection endpoints (serial, classic Bluetooth, BLE, ANT) to device code
 * through a single factory, and lists the ports and paired devices available to them. Port
 * listings come from the Windows registry: GetPortMappings reads the serial device map, and the
 * serial, Bluetooth-serial and port-number lists all filter that one snapshot. Device discovery
 * combines classic paired devices with BLE paired devices, which are classified by the GATT
 * services they expose. BLE device wrappers are cached per address, so repeated requests share one
 * connection object. Most listing methods swallow errors and return whatever was gathered, often
 * an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARVATRO.Device;
using PELLERIX.BinaryPCL;
using Ionic.Zip;
using Microsoft.Win32;
using System.IO.Ports;
using System.IO;
using System.Threading.Tasks;
using InTheHand.Bluetooth;
using InTheHand.Net.Sockets;
using BluetoothDeviceInfo = GARVATRO.Device.BluetoothDeviceInfo;

namespace GARVATRO
{
    public class ConnectionInterfacesImpl : IConnectionInterfaces
    {
        /// <summary>
        /// Creates a new wrapper on each call; unlike BLE devices, classic Bluetooth ports are not
        /// cached.
        /// </summary>
        public IBTPort CreateBTPort(ulong btPortAddress)
        {
            return new BTPortImpl(btPortAddress);
        }

        public ISerialPort CreateSerialPort(string portname, int baudrate, GARVATRO.Device.Parity parity, int dataBits, GARVATRO.Device.StopBits stopBits)
        {
            return new SerialPortImpl(portname, baudrate, parity, dataBits, stopBits);
        }

        /// <summary>
        /// Holds one BLE wrapper per address for the lifetime of this object; nothing here ever
        /// removes an entry.
        /// </summary>
        Dictionary<ulong, BLEDeviceImpl> _deviceImplementations = new Dictionary<ulong, BLEDeviceImpl>();

        /// <summary>
        /// Returns the cached wrapper when the address was seen before. Otherwise it builds one,
        /// which connects in its constructor, and stores it before returning.
        /// </summary>
        public IBLEDevice CreateBLEDevice(ulong addr)
        {
            if (_deviceImplementations.ContainsKey(addr))
            {
                return _deviceImplementations[addr];
            }
            BLEDeviceImpl device = new BLEDeviceImpl(addr);
            _deviceImplementations[addr] = device;
            return device;
        }

        /// <summary>
        /// All ANT factories delegate to the shared ANTManager singleton, passing deviceNumber
        /// through unchanged.
        /// </summary>
        public IANTDevice CreateANTDevice()
        {
            return ANTManager.Instance.CreateDevice();
        }
        public IANTDevice CreateFECANTDevice(ushort deviceNumber = 0)
        {
            return ANTManager.Instance.CreateFECDevice(deviceNumber);
        }
        public IANTDevice CreateHRANTDevice(ushort deviceNumber = 0)
        {
            return ANTManager.Instance.CreateHRDevice(deviceNumber);
        }
        public IANTDevice CreateSPDANTDevice(ushort deviceNumber = 0)
        {
            return ANTManager.Instance.CreateSPDDevice(deviceNumber);
        }
        public IANTDevice CreateCADANTDevice(ushort deviceNumber = 0)
        {
            return ANTManager.Instance.CreateCADDevice(deviceNumber);
        }

        /// <summary>
        /// Reads HKLM\HARDWARE\DEVICEMAP\SERIALCOMM, where each value name is a device path and its
        /// data is the port name. A missing key gives an empty list. On an exception the message is
        /// traced and the mappings read so far are returned.
        /// </summary>
        private List<PortMapping> GetPortMappings()
        {
            List<PortMapping> portMappings = new List<PortMapping>();
            try
            {
                //Registry explorer of all serial ports
                RegistryKey cu = Registry.LocalMachine;
                // OpenSubKey returns null when the key is absent, so the null check below guards
                // the read.
                cu = cu.OpenSubKey("HARDWARE\\DEVICEMAP\\SERIALCOMM");

                if (cu != null)
                {
                    string[] keyNames = cu.GetValueNames();
                    foreach (string key in keyNames)
                    {
                        PortMapping mapping = new PortMapping();
                        mapping.Key = key;
                        mapping.Port = (string)cu.GetValue(key);
                        portMappings.Add(mapping);
                    }
                    cu.Close();
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("ConnectionInterfacesImpl.getPortMappings: " + e.Message);
            }
            return portMappings;
        }

        /// <summary>
        /// Builds the list of non-Bluetooth ports by dropping every mapping whose device path
        /// starts with \DEVICE\BT, compared case-insensitively. This mirrors the filter in
        /// GetBTSerialPorts.
        /// </summary>
        public List<string> GetSerialPorts()
        {
            List<string> ports = new List<string>();
            List<PortMapping> portMappings = GetPortMappings();
            for (int i = 0; i < portMappings.Count; i++)
            {
                // The try sits inside the loop, so a bad entry is traced and skipped and the
                // remaining mappings are still processed.
                try
                {
                    PortMapping mapping = portMappings[i];
                    if (mapping.Key.StartsWith(@"\DEVICE\BT", StringComparison.CurrentCultureIgnoreCase) == true)
                    {
                        /*Check BT-Service*/
                        continue;
                    }
                    ports.Add(mapping.Port);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("ConnectionInterfacesImpl.getSerialPorts: " + e.Message);
                }
            }
            return ports;
        }

        /// <summary>
        /// Keeps ports whose second path segment begins with "BT". For example, "\Device\BthModem0"
        /// splits into ["Device","BthModem0"], and "Bt" upper-cased is "BT", so that port is
        /// listed. Unlike GetSerialPorts there is no try here, so an exception escapes to the
        /// caller.
        /// </summary>
        public List<string> GetBTSerialPorts()
        {
            List<string> ports = new List<string>();
            List<PortMapping> portMappings = GetPortMappings();
            for (int i = 0; i < portMappings.Count; i++)
            {
                PortMapping mapping = portMappings[i];
                string[] split = mapping.Key.Split(new string[] {"\\"}, System.StringSplitOptions.RemoveEmptyEntries);
                if (split[1].Substring(0, 2).ToUpper() == "BT")
                {
                    ports.Add(mapping.Port);
                }
            }
            return ports;
        }

        /// <summary>
        /// Converts the non-Bluetooth port names to numbers by dropping the first three characters.
        /// For example, "COM12" gives "12", which becomes 12.
        /// </summary>
        public List<int> GetSerialPortNumbers()
        {
            List<string> ports = GetSerialPorts();
            List<int> res = new List<int>();
            for (int i = 0; i < ports.Count; i++)
            {
                string s = ports[i];
                int num = 0;
                // Names whose remainder does not parse, and values of zero or less, are silently
                // left out.
                if (int.TryParse(s.Substring(3), out num) == true)
                {
                    if (num > 0)
                    {
                        res.Add(num);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Searches HKLM\SYSTEM\CurrentControlSet\Enum\BTHENUM for any device-instance subkey whose
        /// name contains the address. For each match it collects the PortName value from that
        /// subkey's "Device Parameters". Several matches can yield several ports.
        /// </summary>
        public List<string> GetBlueToothPort(ulong btAddr)
        {
            List<string> portList = new List<string>();
            /*Nur noch die Ports zurückgeben, nicht mehr alle auf Bluetooth testen*/
            try
            {
                // Gives 12 upper-case hex digits, zero-padded. For example, 0x1A2B3C4D5E6F becomes
                // "1A2B3C4D5E6F", which is then matched as a substring of the instance key names.
                string keyName = btAddr.ToString("X12");
                RegistryKey regKeyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
                RegistryKey regKeyEnum = regKeyLocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\BTHENUM");
                if (regKeyEnum != null)
                {
                    string[] rootkeynames = regKeyEnum.GetSubKeyNames();
                    foreach (string rootkeyname in rootkeynames)
                    {
                        RegistryKey rootkey = regKeyEnum.OpenSubKey(rootkeyname);
                        if (rootkey != null)
                        {
                            string[] keynames = rootkey.GetSubKeyNames();
                            foreach (string key in keynames)
                            {
                                if (key.Contains(keyName))
                                {
                                    RegistryKey rk = rootkey.OpenSubKey(key);
                                    if (rk != null)
                                    {
                                        RegistryKey rkSettings = rk.OpenSubKey("Device Parameters");
                                        if (rkSettings != null)
                                        {
                                            try
                                            {
                                                string port = (string)rkSettings.GetValue("PortName");
                                                // Empty and missing PortName values are skipped. The
                                                // inner catch also skips a value that is not a
                                                // string, so the loop moves on to the next key.
                                                if ((port != "") && (port != null))
                                                {
                                                    portList.Add(port);
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return portList;
        }

        /// <summary>
        /// Lists classic paired devices first, each marked as not a smart device. If the client
        /// cannot be created or enumerated, the catch leaves that part of the list empty.
        /// </summary>
        public async Task<List<BluetoothDeviceInfo>> GetBluetoothDevicesAsync()
        {
            List<BluetoothDeviceInfo> res = new List<BluetoothDeviceInfo>();
            try
            {
                BluetoothClient c = new BluetoothClient();
                foreach (var d in c.PairedDevices)
                {
                    BluetoothDeviceInfo di = new BluetoothDeviceInfo();
                    di.BluetoothAddress = d.DeviceAddress.ToUInt64();
                    di.Name = d.DeviceName;
                    di.IsSmartDevice = false;
                    res.Add(di);
                }
            }
            catch (Exception)
            {
            }
            // BLE fitness devices are appended only when the factory flag is set. That call sits
            // outside the try, so its exceptions reach the caller.
            if (GARVATRO.Device.DeviceFactory.ActivateBTSmartDevices)
            {
                res.AddRange(await GetBluetoothSmartFitnessDevicesAsync());
            }
            return res;
        }

        /// <summary>
        /// Returns paired BLE devices that expose the Heart Rate service but none of the three
        /// trainer services. A trainer that also reports heart rate is therefore not offered as a
        /// heart-rate monitor. Returns an empty list when Bluetooth is unavailable.
        /// </summary>
        public async Task<List<BluetoothDeviceInfo>> GetBluetoothSmartHeartRateDevicesAsync()
        {
            List<BluetoothDeviceInfo> res = new List<BluetoothDeviceInfo>();
            if (await InTheHand.Bluetooth.Bluetooth.GetAvailabilityAsync())
            {
                foreach (var d in await InTheHand.Bluetooth.Bluetooth.GetPairedDevicesAsync())
                {
                    // Primary services are read for every paired device, so each device adds a
                    // GATT query to the scan time.
                    List<GattService> l = await d.Gatt.GetPrimaryServicesAsync();
                    bool hrpresent = false;
                    bool ftpresent = false;
                    bool wahooPresent = false;
                    bool truetrainerPresent = false;
                    for (int i = 0; i < l.Count; i++)
                    {
                        GattService s = l[i];
                        if (s.Uuid == GattServiceUuids.HeartRate)
                        {
                            hrpresent = true;
                        }
                        if (s.Uuid == BluetoothUuid.FromGuid(Guid.Parse("{638af000-7bde-3e25-ffc5-9de9b2a0197a}")))
                        {
                            ftpresent = true; //Fitness engine
                        }
                        if (s.Uuid == BluetoothUuid.FromGuid(Guid.Parse("{6e40fec1-b5a3-f393-e0a9-e50e24dcca9e}")))
                        {
                            wahooPresent = true;
                        }
                        if (s.Uuid == GattServiceUuids.FitnessMachine)
                        {
                            truetrainerPresent = true;
                        }
                    }
                    if ((hrpresent == true) && (ftpresent == false) && (wahooPresent == false) && (truetrainerPresent == false))
                    {
                        BluetoothDeviceInfo di = new BluetoothDeviceInfo();
                        // Treats the device Id as a hexadecimal string and parses it into the
                        // numeric address. The raw Id is kept as DeviceID as well.
                        di.BluetoothAddress = Convert.ToUInt64(d.Id, 16);
                        di.DeviceID = d.Id;
                        di.IsSmartDevice = true;
                        di.Name = d.Name;
                        res.Add(di);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Lists paired BLE devices exposing either of the two fixed 128-bit service UUIDs or the
        /// standard Fitness Machine service. These are the same three services that exclude a
        /// device from the heart-rate list.
        /// </summary>
        public async Task<List<BluetoothDeviceInfo>> GetBluetoothSmartFitnessDevicesAsync()
        {
            List<BluetoothDeviceInfo> res = new List<BluetoothDeviceInfo>();
            if (await InTheHand.Bluetooth.Bluetooth.GetAvailabilityAsync())
            {
                foreach (var d in await InTheHand.Bluetooth.Bluetooth.GetPairedDevicesAsync())
                {
                    List<GattService> l = await d.Gatt.GetPrimaryServicesAsync();
                    for (int i = 0; i < l.Count; i++)
                    {
                        GattService s = l[i];
                        if (s.Uuid == BluetoothUuid.FromGuid(Guid.Parse("{638af000-7bde-3e25-ffc5-9de9b2a0197a}")) || /*Fitness engine*/
                            (s.Uuid == GattServiceUuids.FitnessMachine) ||
                            (s.Uuid == BluetoothUuid.FromGuid(Guid.Parse("{6e40fec1-b5a3-f393-e0a9-e50e24dcca9e}"))) /*Wahoo Fitness*/)
                        {
                            BluetoothDeviceInfo di = new BluetoothDeviceInfo();
                            di.BluetoothAddress = Convert.ToUInt64(d.Id, 16);
                            di.DeviceID = d.Id;
                            di.IsSmartDevice = true;
                            di.Name = d.Name;
                            res.Add(di);
                            // Stops scanning services after the first match, so each device is
                            // added at most once even if it exposes several trainer services.
                            break;
                        }
                    }
                }
            }
            return res;
        }


        /// <summary>
        /// Expands a 16-bit Bluetooth SIG short ID into the full UUID built on the standard base
        /// UUID. For example, 0x180D becomes 0000180d-0000-1000-8000-00805f9b34fb, because x4 gives
        /// four lower-case, zero-padded hex digits.
        /// </summary>
        public Guid ConvertShortIdToUuid(ushort shortId)
        {
            return Guid.Parse($"{{0000{shortId:x4}-0000-1000-8000-00805f9b34fb}}");
        }

        public ICryptor GetCryptor()
        {
            return new BLEDeviceCryptor();
        }

        /// <summary>
        /// Opens the archive with a fixed password and extracts only the GERAETE.INI entry into
        /// memory. It then disposes the archive, so the file is no longer held open.
        /// </summary>
        public MemoryStream GetGeraeteINIContent(string filename)
        {
            ZipFile zf = ZipFile.Read(filename);
            zf.Password = "<zip-password>";
            ZipEntry fileEntry = zf["GERAETE.INI"];
            MemoryStream stream = new MemoryStream();
            fileEntry.Extract(stream);
            zf.Dispose();
            // Rewinds the stream so the caller reads from the start. The caller owns the returned
            // MemoryStream.
            stream.Position = 0;
            return stream;
        }
    }
}
