using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static GARVATRO.Device.DeviceFactory;

namespace GARVATRO.Device
{
    /// <summary>
    /// Common methods
    /// </summary>
    public class Common
    {
        #region PortMapping struct
        private struct PortMapping
        {
            public string Key;
            public string Port;
            public PortMapping(string key, string port)
            {
                Key = key;
                Port = port;
            }
        }
        #endregion
        #region BTDevice class
        /// <summary>
        /// class to contain Bluetooth device infos
        /// </summary>
        public class BTDevice
        {
            /// <summary>
            /// device port address
            /// </summary>
            public long PortAddress {get; set;}
            /// <summary>
            /// device name
            /// </summary>
            public string Name {get; set;}
            /// <summary>
            /// Is a bluetooth SMART device
            /// </summary>
            public bool IsBTSmartDevice {get; set;}
        }
        #endregion
        #region Enums
        /// <summary>
        /// device types
        /// </summary>
        public enum DeviceType
        {
            dtBase,
            dtTrainer,
            dtErgoMeter,
            dtRuderGeraet,
            dtLaufband,
            dtPitchCrossTrainer,
            // names the program uses
            Bike = dtErgoMeter, CYCLE = dtErgoMeter, Ergo = dtErgoMeter, Ergo200xl = dtErgoMeter, ST = dtErgoMeter,
            CrossBike = dtPitchCrossTrainer, ROLLER = dtPitchCrossTrainer, Cross = dtPitchCrossTrainer, Ergo500plus = dtPitchCrossTrainer, BIKE2 = dtPitchCrossTrainer,
            Treadmill = dtLaufband, TREADMILL = dtLaufband, HRM = dtLaufband, SmartMillTreadmill9500 = dtLaufband,
            Rower = dtRuderGeraet, BIKE1 = dtRuderGeraet, SmartMillRower9500 = dtRuderGeraet
        }
        /// <summary>
        /// types available for keyboard like pannels
        /// </summary>
        public enum PanelType
        {
            ptKeyboard,
            ptPanel,
            ptSK,
            ptZalvevex,
            ptRun711,
            ptCampa,
            ptChangYow,
            ptEPremium,
            ptEPremiumCampa,
        }
        /// <summary>
        /// Overlay Keys in Panels
        /// </summary>
        public enum PanelKey
        {
            pkUp,
            pkLeft,
            pkRight,
            pkDown,
            pkMinus,
            pkPlus,
        }
        /// <summary>
        /// types for keys at gear panels
        /// </summary>
        public enum GearPanelType
        {
            gptNone,
            /// <summary>
            /// Campa Shifter
            /// </summary>
            gptCampa,
            /// <summary>
            /// Chang-Yow Shifter
            /// </summary>
            gptChangYow,
            /// <summary>
            /// Campa V2 Shifter ERU
            /// </summary>
            gptCampaEPremium
        }
        /// <summary>
        /// contols direction in the AnimationsPanel
        /// </summary>
        public enum PanelDirection
        {
            pdTop,
            pdLeft,
            pdRight,
            pdBottom,
            // names the program uses
            Dir360 = pdTop, Dir90 = pdLeft, LEFT = pdLeft, Dir180 = pdRight, Dir270 = pdBottom
        }
        /// <summary>
        /// supported keys on a Keyboard
        /// </summary>
        public enum KeySymbols
        {
            ksNone,
            ksESC,
            ksMENU,
            ksPlus,
            ksMinus,
            ksReturn,
            ksUp,
            ksDown,
            ksLeft,
            ksRight,
            ksScaleIn,
            ksScaleOut,
            ksGradeUp,
            ksGradeDown,
            ksCameraLeft,
            ksCameraRight,
            ksFirstGearShiftUp,
            ksFirstGearShiftDown,
            ksSecondGearShiftUp,
            ksSecondGearShiftDown,
            ksOK,
            ksBack,
            // names the program uses for no symbol
            None = ksNone, NONE = ksNone, NoSymbol = ksNone, Hide = ksNone
        }
        /// <summary>
        /// how a Keyboard is attached
        /// </summary>
        public enum DeviceDisplayType
        {
            /// <summary>
            /// no display
            /// </summary>
            ddtNone = 0,
            /// <summary>
            /// single display connection
            /// </summary>
            ddtVGA = 1,
            /// <summary>
            /// double display connection
            /// </summary>
            ddtDouble = 2,
            // the name the program uses (the SE display of getDisplayType)
            ErgoSelect_CT = ddtVGA
        }
        #endregion
        #region Common Methods
        static List<PortMapping> getPortMappings()
        {
            // Always returns an empty list.
            List<PortMapping> ports = new List<PortMapping>();

            return ports;
        }
        #endregion
        #region Utility methods
        /// <summary>
        /// returns a list of all port names
        /// </summary>
        public static List<string> getSerialPorts()
        {
            return DeviceFactory.ConnectionInterfaces.GetSerialPorts();
        }
        /// <summary>
        /// returns a list of all BTport names
        /// </summary>
        public static List<string> getBTSerialPorts()
        {
            return DeviceFactory.ConnectionInterfaces.GetBTSerialPorts();
        }
        /// <summary>
        /// return a list with all detected COM port numbers
        /// </summary>
        public static List<int> getSerialPortNumbers()
        {
            return DeviceFactory.ConnectionInterfaces.GetSerialPortNumbers();
        }
        /// <summary>
        /// Liefert den Portnamen für eine BluetoothAdresse
        /// </summary>
        public static List<string> getBlueToothPort(long btAddr)
        {
            return DeviceFactory.ConnectionInterfaces.GetBlueToothPort((ulong)btAddr);
        }
        /// <summary>
        /// returns a list of discover bluetoot devices
        /// </summary>
        public static List<BTDevice> getBlueToothDevices()
        {
            // Converts each discovered device into the library's own BTDevice type. Callers get an
            // independent list that keeps only the address, name and smart flag.
            List<BTDevice> result = new List<BTDevice>();

            List<BluetoothDeviceInfo> dev = DeviceFactory.ConnectionInterfaces.GetBluetoothDevicesAsync().Result;
            foreach (BluetoothDeviceInfo d in dev)
            {
                BTDevice di = new BTDevice();
                di.IsBTSmartDevice = d.IsSmartDevice;
                di.Name = d.Name;
                // The Bluetooth address is used as the port address, so it can be passed to
                // getBlueToothPort.
                di.PortAddress = (long)d.BluetoothAddress;
                result.Add(di);
            }
            return result;
        }
        /// <summary>
        /// getBlueToothDevices without blocking the caller (the search takes a while).
        /// </summary>
        public static System.Threading.Tasks.Task<List<BTDevice>> GetBlueToothDevicesAsync()
        {
            return System.Threading.Tasks.Task.Run(() => getBlueToothDevices());
        }
        #endregion

        /// <summary>
        /// convert a byte buffer into a HEX string representation
        /// </summary>
        public static string toHex(byte[] buffer, int len, bool with0x)
        {
            StringBuilder result = new StringBuilder();
            if (with0x)
            {
                result.Append("0x");
            }
            // len must not be larger than buffer.Length, or indexing throws. A len of 0 or less
            // returns only the prefix: "0x" or an empty string.
            for (int i = 0; i < len; i++)
            {
                // Two uppercase digits per byte, with no separator: {0x0A, 0xFF} with the prefix
                // gives "0x0AFF".
                result.Append(buffer[i].ToString("X2"));
            }
            return result.ToString();
        }
        /// <summary>
        /// convert a byte buffer into a HEX string representation
        /// </summary>
        public static String toHex(byte[] buffer, int len)
        {
            // This overload always adds the "0x" prefix.
            return toHex(buffer, len, true);
        }
        /// <summary>
        /// convert a byte buffer into a HEX string representation
        /// </summary>
        public static string toHex(byte[] buffer, bool with0x)
        {
            // Converts the whole buffer. Throws on a null buffer because of the Length access.
            return toHex(buffer, buffer.Length, with0x);
        }
        /// <summary>
        /// return short from byte pos
        /// </summary>
        /// <param name="buf">byte buffer</param>
        /// <param name="index">byte pos in buffer</param>
        public static short readInt16(byte[] buf, int index)
        {
            // Reads two bytes big-endian, high byte first: {0x01, 0x02} gives 0x0102 = 258. The
            // cast to short makes values from 0x8000 up negative, so {0xFF, 0xFE} gives -2. Throws
            // if index + 1 is past the end of the buffer.
            return (short)(buf[index] << 8 | buf[index + 1]);
        }
        /// <summary>
        /// returns int at pos
        /// </summary>
        /// <param name="buf">byte buffer</param>
        /// <param name="index">byte pos in buffer</param>
        public static int readInt32(byte[] buf, int index)
        {
            // Reads four bytes big-endian, high byte first: {0x00, 0x00, 0x01, 0x00} gives 256. A
            // first byte of 0x80 or higher gives a negative int, because the shift moves into the
            // sign bit.
            return (buf[index] << 24 | buf[index + 1] << 16 | buf[index + 2] << 8 | buf[index + 3]);
        }
        /// <summary>
        /// puts a short at pos into byte buffer
        /// </summary>
        /// <param name="buf">byte buffer</param>
        /// <param name="pos">target pos</param>
        /// <param name="val">value</param>
        public static void putInt16(ref byte[] buf, int pos, short val)
        {
            // Writes little-endian, low byte first, which is the opposite order to readInt16. The
            // value 258 (0x0102) is stored as {0x02, 0x01}, so readInt16 on the same position
            // would return 0x0201 = 513.
            buf[pos] = (byte)(val & 0xFF);
            buf[pos + 1] = (byte)((val >> 8) & 0xFF);
        }
        /// <summary>
        /// returns a ushort value from a byte array
        /// </summary>
        public static ushort ShortFromBytes(byte[] buf)
        {
            if (buf != null && buf.Length >= 2)
            {
                // Little-endian: {0x02, 0x01} gives 1 * 256 + 2 = 258. Bytes past the first two
                // are ignored.
                return (ushort)(buf[1] * 256 + buf[0]);
            }
            else
            {
                // A null buffer or one shorter than 2 bytes gives 0, which cannot be told apart
                // from a real zero value.
                return 0;
            }
        }
        /// <summary>
        /// returns a uint value from a bytre array
        /// </summary>
        public static UInt32 IntFromBytes(byte[] buf)
        {
            if (buf != null && buf.Length >= 4)
            {
                // Little-endian with unsigned arithmetic, so a high byte of 0x80 or more stays
                // positive: {0x00, 0x00, 0x00, 0x80} gives 2147483648.
                return buf[3] * 16777216U + buf[2] * 65536U + buf[1] * 256U + buf[0];
            }
            else
            {
                // A null buffer or one shorter than 4 bytes gives 0, which also cannot be told
                // apart from a real zero value.
                return 0;
            }
        }
    }
}
