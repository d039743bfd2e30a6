/*
 * Reads and writes two common pages that a heart rate receiver sends to the belt, each an 8-byte
 * payload with the page number in byte 0. Both classes derive from HRDataPage. The parameterless
 * constructor stamps the page number, so a new page is ready for Encode. Decode fills the fields
 * straight from the raw bytes and Encode rebuilds the same layout.
 */
using System;

namespace GARVATRO.Device.ANT.HR
{
    /// <summary>
    /// Request Data Page Class - common page 0x46 a receiver sends to ask the belt for a page.
    /// Byte 1-2 slave serial number, 3-4 descriptors, 5 transmission response, 6 requested page,
    /// 7 command type.
    /// </summary>
    public class RequestDataPage : HRDataPage
    {
        /// <summary>
        /// Goes into byte 7 as the command type. Casting a byte to this enum does not check it, so
        /// values other than 0x01 decode to unnamed members.
        /// </summary>
        public enum DataRequestEnum : byte
        {
            ACK = 0x01
        }

        public enum TransmittionResponseEnum : byte
        {
            RequestedBroadcastTransmission = 0x02
        }

        /// <summary>
        /// Without this page number, Encode would write the base default into byte 0 instead of the
        /// request page number.
        /// </summary>
        public RequestDataPage() : base() { DataPageNumber = (byte)HRPageNumbers.RequestDataPage; }
        public RequestDataPage(byte[] raw) : base(raw) { }

        /// <summary>
        /// A newly built page encodes 0xFF in bytes 1 to 4 unless these fields are set.
        /// </summary>
        private ushort _SlaveSerialNumber = 0xFFFF;
        private byte _DescriptorByte1 = 0xFF;
        private byte _DescriptorByte2 = 0xFF;
        /// <summary>
        /// These three default to 0 until assigned, and 0 is not a named member of either enum.
        /// </summary>
        private TransmittionResponseEnum _RequestedTransmisionResponse;
        private HRPageNumbers _RequestedPageNumber;
        private DataRequestEnum _CommandType;

        public ushort SlaveSerialNumber
        {
            get { return _SlaveSerialNumber; }
            set { _SlaveSerialNumber = value; }
        }

        public byte DescriptorByte1
        {
            get { return _DescriptorByte1; }
            set { _DescriptorByte1 = value; }
        }

        public byte DescriptorByte2
        {
            get { return _DescriptorByte2; }
            set { _DescriptorByte2 = value; }
        }

        public TransmittionResponseEnum RequestedTransmisionResponse
        {
            get { return _RequestedTransmisionResponse; }
            set { _RequestedTransmisionResponse = value; }
        }

        public HRPageNumbers RequestedPageNumber
        {
            get { return _RequestedPageNumber; }
            set { _RequestedPageNumber = value; }
        }

        public DataRequestEnum CommandType
        {
            get { return _CommandType; }
            set { _CommandType = value; }
        }

        /// <summary>
        /// The common page has no heart rate fields, so the base page is not decoded.
        /// </summary>
        override public void Decode(byte[] raw)
        {
            // raw must hold at least 8 bytes, or the reads below throw.
            _pageNumber = raw[0];
            // BitConverter uses the host byte order; on a little-endian host the bytes 0x34, 0x12
            // give 0x1234. Encode uses GetBytes the same way, so a round trip on one host keeps
            // the value.
            _SlaveSerialNumber = BitConverter.ToUInt16(raw, 1);
            _DescriptorByte1 = raw[3];
            _DescriptorByte2 = raw[4];
            _RequestedTransmisionResponse = (TransmittionResponseEnum)raw[5];
            _RequestedPageNumber = (HRPageNumbers)raw[6];
            _CommandType = (DataRequestEnum)raw[7];
        }

        override public byte[] Encode()
        {
            byte[] raw = new byte[8];
            raw[0] = DataPageNumber;
            // Same host byte order as Decode, low byte first on little-endian machines.
            byte[] temp = BitConverter.GetBytes(_SlaveSerialNumber);
            raw[1] = temp[0];
            raw[2] = temp[1];
            raw[3] = _DescriptorByte1;
            raw[4] = _DescriptorByte2;
            raw[5] = (byte)_RequestedTransmisionResponse;
            raw[6] = (byte)_RequestedPageNumber;
            raw[7] = (byte)_CommandType;
            return raw;
        }
    }

    /// <summary>
    /// Mode Settings Page Class - common page 0x4C that tells the belt the sport mode (byte 7);
    /// bytes 1-6 are reserved.
    /// </summary>
    public class ModeSettingsPage : HRDataPage
    {
        public ModeSettingsPage() : base() { DataPageNumber = (byte)HRPageNumbers.ModeSettingsPage; }
        public ModeSettingsPage(byte[] raw) : base(raw) { }

        private SportModes _SportMode;

        public SportModes SportMode
        {
            get { return _SportMode; }
            set { _SportMode = value; }
        }

        override public void Decode(byte[] raw)
        {
            // Bytes 1 to 6 are reserved and ignored; only the sport mode is kept.
            _pageNumber = raw[0];
            _SportMode = (SportModes)raw[7];
        }

        override public byte[] Encode()
        {
            // The reserved bytes go out as 0xFF.
            return new byte[] { DataPageNumber, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, (byte)_SportMode };
        }
    }
}
