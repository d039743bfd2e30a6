using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace GARVATRO.Device
{
    /// <summary>
    /// Same numbering as the serial port the program wraps (ObveRia.SerialPort.ParityEnum).
    /// </summary>
    public enum Parity
    {
        pEven,
        pMark,
        pNone,
        pOdd,
        pSpace
    }

    /// <summary>
    /// Same numbering as ObveRia.SerialPort.StopBitsEnum.
    /// </summary>
    public enum StopBits
    {
        sbNone,
        sbOne,
        sbTwo,
        sbOnePointFive
    }

    /// <summary>
    /// Codes of the Win32 EscapeCommFunction call.
    /// </summary>
    public enum ExtendedFunctions : uint
    {
        SETXOFF = 1,
        SETXON = 2,
        SETRTS = 3,
        CLRRTS = 4,
        SETDTR = 5,
        CLRDTR = 6,
        RESETDEV = 7,
        SETBREAK = 8,
        CLRBREAK = 9
    }

    /// <summary>
    /// A serial port of the platform. read must return at once when no byte is waiting.
    /// </summary>
    public interface ISerialPort : IDisposable
    {
        bool open(out uint err);
        void close();
        bool isOpen();
        bool read(ref byte[] buf, int bytesToRead, out int bytesRead);
        bool readChar(out byte c);
        bool write(string msg);
        bool writeLine(string msg);
        bool writeBuf(byte[] buf, int len);
        string getPortName();
        int GetLastError();
        void setReadTimeout(uint timeout);
        int GetCommModemStatus(out uint modemStatus);
        int EscapeCommFunction(ExtendedFunctions func);
    }

    /// <summary>
    /// A classic Bluetooth serial (RFCOMM) link of the platform.
    /// </summary>
    public interface IBTPort : IDisposable
    {
        bool readChar(out byte c);
        bool writeBuf(byte[] buf, int len);
        bool writeLine(string line);
        bool write(string line);
        bool isOpen();
        bool isPending();
        void beginOpen();
        string DeviceName { get; }
        string LastExceptionMessage { get; }
    }

    public delegate void BLEGattValueChangedEventHandler(IBLEServiceDevice device, IBLECharacteristic characteristic, UInt16 attributeHandle, byte[] value);

    public interface IBLECharacteristic
    {
        Guid Uuid { get; }
        bool IsReadable { get; }
        bool IsNotifiable { get; }
        byte[] GetValue(bool forceReadFromDevice);
        int Write(byte[] msg);
        int WriteWithoutResponse(byte[] msg);
        bool AddNotification();
        event BLEGattValueChangedEventHandler Notification;
    }

    public interface IBLEServiceDevice : IDisposable
    {
        Guid Uuid { get; }
        List<IBLECharacteristic> GetAllCharacteristics();
        IBLECharacteristic GetCharacteristic(Guid characteristicUuid);
    }

    public interface IBLEDevice : IDisposable
    {
        bool Connected { get; }
        List<IBLEServiceDevice> GattServices { get; }
    }

    public delegate void IANT_DataInHandler(byte[] data);

    /// <summary>
    /// One ANT+ receive channel of the platform's USB stick.
    /// </summary>
    public interface IANTDevice : IDisposable
    {
        bool Pending { get; }
        bool Connected { get; }
        ushort DeviceNumber { get; }
        void Setup();
        event IANT_DataInHandler DataIn;
        bool DataOut(byte[] data);
        int DataOutAck(byte[] data);
        void WriteLogLine(string line);
    }

    /// <summary>
    /// Everything of the platform the device layer connects through; the program sets it in
    /// DeviceFactory.ConnectionInterfaces before the first use.
    /// </summary>
    public interface IConnectionInterfaces
    {
        ISerialPort CreateSerialPort(string portname, int baudrate, Parity parity, int dataBits, StopBits stopBits);
        IBTPort CreateBTPort(ulong btPortAddress);
        IBLEDevice CreateBLEDevice(ulong addr);
        IANTDevice CreateFECANTDevice(ushort deviceNumber = 0);
        IANTDevice CreateHRANTDevice(ushort deviceNumber = 0);
        IANTDevice CreateCADANTDevice(ushort deviceNumber = 0);
        List<string> GetSerialPorts();
        List<string> GetBTSerialPorts();
        List<int> GetSerialPortNumbers();
        List<string> GetBlueToothPort(ulong btAddr);
        Task<List<BluetoothDeviceInfo>> GetBluetoothDevicesAsync();
        Task<List<BluetoothDeviceInfo>> GetBluetoothSmartFitnessDevicesAsync();
        Guid ConvertShortIdToUuid(ushort shortId);
        MemoryStream GetGeraeteINIContent(string filename);
    }
}
