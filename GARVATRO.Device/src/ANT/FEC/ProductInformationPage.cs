/*
 * Converts an eight-byte product information page holding the software revision bytes and a 32-bit
 * serial number. Byte 1 is reserved and written as 0xFF.
 */
using System;
using System.Text;

namespace GARVATRO.Device.ANT.FEC
{
    public class ProductInformationPage : FECDataPage
    {
        public ProductInformationPage()
            : base()
        { DataPageNumber = (byte)FECPageNumbers.ProductInformation; }
        public ProductInformationPage(byte[] raw):base(raw){}
        
        private byte _softwareRevisionSupplemental;
        public byte SoftwareRevisionSupplemental
        {
            get { return _softwareRevisionSupplemental; }
            set { _softwareRevisionSupplemental = value; }
        }

        private byte _softwareRevision;
        public byte SoftwareRevision
        {
            get { return _softwareRevision; }
            set { _softwareRevision = value; }
        }

        private uint _serialNumber;
        public uint SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }

        public override void Decode(byte[] raw)
        {
            DataPageNumber = raw[0];
            // raw[1] is reserved
            SoftwareRevisionSupplemental = raw[2];
            SoftwareRevision = raw[3];
            // The serial number spans bytes 4 to 7 in host byte order.
            SerialNumber = BitConverter.ToUInt32(raw, 4);
        }

        public override byte[] Encode()
        {
            // The four trailing zeros are placeholders that the serial number bytes below
            // overwrite.
            byte[] raw = { DataPageNumber, 0xFF, 
                                      SoftwareRevisionSupplemental, 
                                      SoftwareRevision, 0, 0, 0, 0 };
            byte[] temp = BitConverter.GetBytes(SerialNumber);
            raw[4] = temp[0];
            raw[5] = temp[1];
            raw[6] = temp[2];
            raw[7] = temp[3];
            return raw;
        }
    }
}
