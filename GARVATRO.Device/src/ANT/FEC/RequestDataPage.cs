/*
 * Converts an eight-byte request data page, which asks the other side to send a given page. Fields
 * left unset keep 0xFFFF or 0xFF defaults in the slave serial number and descriptor bytes. The
 * requested page can be read or set either as a byte or as an FECPageNumbers value.
 */
using System;
using System.Text;

namespace GARVATRO.Device.ANT.FEC
{
    public class RequestDataPage : FECDataPage
    {
        public RequestDataPage()
            : base()
        { DataPageNumber = (byte)FECPageNumbers.RequestDataPage; }
        public RequestDataPage(byte[] raw):base(raw){}

        /// <summary>
        /// Starts at all ones, so an encoded request carries 0xFFFF unless a caller sets a serial
        /// number.
        /// </summary>
        private ushort _slaveSerialNumber = 0xFFFF;
        public ushort SlaveSerialNumber
        {
            get { return _slaveSerialNumber; }
            set { _slaveSerialNumber = value; }
        }

        private byte _descriptorByte1 = 0xFF;
        public byte DescriptorByte1
        {
            get { return _descriptorByte1; }
            set { _descriptorByte1 = value; }
        }

        private byte _descriptorByte2 = 0xFF;
        public byte DescriptorByte2
        {
            get { return _descriptorByte2; }
            set { _descriptorByte2 = value; }
        }

        private byte _RequestedTransmisionResponse;
        public byte RequestedTransmisionResponse
        {
            get { return _RequestedTransmisionResponse; }
            set { _RequestedTransmisionResponse = value; }
        }

        private byte _requestedPageNumber;
        public byte RequestedPageNumber
        {
            get { return _requestedPageNumber; }
            set { _requestedPageNumber = value; }
        }
        /// <summary>
        /// Both accessors share the same backing byte as RequestedPageNumber. A byte with no enum
        /// member still casts without error.
        /// </summary>
        public FECPageNumbers RequestedPageNumberEnum
        {
            get { return (FECPageNumbers)_requestedPageNumber; }
            set { RequestedPageNumber = (byte)value; }
        }

        private CommandType _commandType;
        public CommandType CommandType
        {
            get { return _commandType; }
            set { _commandType = value; }
        }

        public override void Decode(byte[] raw)
        {
            DataPageNumber = raw[0];
            // The slave serial number takes bytes 1 and 2. Byte 7 is cast to CommandType without
            // any range check.
            SlaveSerialNumber = BitConverter.ToUInt16(raw, 1);
            DescriptorByte1 = raw[3];
            DescriptorByte2 = raw[4];
            RequestedTransmisionResponse = raw[5];
            RequestedPageNumber = raw[6];
            CommandType = (CommandType)raw[7];
        }

        public override byte[] Encode()
        {
            // Bytes 1 and 2 are zero placeholders that the serial number bytes overwrite below.
            byte[] raw = { DataPageNumber, 
		               0x00, 0x00,
                       DescriptorByte1,
                       DescriptorByte2, 
                       RequestedTransmisionResponse,
                       RequestedPageNumber,
                       (byte)CommandType };
            byte[] temp = BitConverter.GetBytes(SlaveSerialNumber);
            raw[1] = temp[0];
            raw[2] = temp[1];
            return raw;
        }
    }
}
