/*
 * Converts an eight-byte manufacturer information page to and from typed fields. It holds a
 * hardware revision, a 16-bit manufacturer ID and a 16-bit model number. Bytes 1 and 2 are
 * reserved: Decode skips them and Encode writes 0xFF.
 */
using System;
using System.Text;

namespace GARVATRO.Device.ANT.FEC
{
    public class ManufacturerInformationPage : FECDataPage
    {
        public ManufacturerInformationPage()
            : base()
        { DataPageNumber = (byte)FECPageNumbers.ManufacturerInformation; }
        public ManufacturerInformationPage(byte[] raw):base(raw){}
        
        private byte _hardwareRevision;
        public byte HardwareRevision
        {
            get { return _hardwareRevision; }
            set { _hardwareRevision = value; }
        }


        private ushort _manufacturerID;
        public ushort ManufacturerID
        {
            get { return _manufacturerID; }
            set { _manufacturerID = value; }
        }
        /// <summary>
        /// Returns null instead of an undefined enum value when the ID is not a named Manufacturer
        /// member.
        /// </summary>
        public Manufacturer? ManufacturerEnum
        {
            get
            {
                if (Enum.IsDefined(typeof(Manufacturer), (int)ManufacturerID))
                    return (Manufacturer)(int)ManufacturerID;
                else
                    return null;
            }
        }

        private ushort _modelNumber;
        public ushort ModelNumber
        {
            get { return _modelNumber; }
            set { _modelNumber = value; }
        }

        public override void Decode(byte[] raw)
        {
            DataPageNumber = raw[0];
            // raw[1] and raw[2] are reserved
            HardwareRevision = raw[3];
            // The ID comes from bytes 4 and 5 and the model number from bytes 6 and 7, each in
            // host byte order.
            ManufacturerID = BitConverter.ToUInt16(raw, 4);
            ModelNumber = BitConverter.ToUInt16(raw, 6);
        }

        public override byte[] Encode()
        {
	        byte[] raw = new byte[8];

	        raw[0] = DataPageNumber;
	        // Reserved bytes are sent as 0xFF.
	        raw[1] = raw[2] = 0xFF;
	        raw[3] = HardwareRevision;
            byte[] temp = BitConverter.GetBytes(ManufacturerID);
            raw[4] = temp[0];
            raw[5] = temp[1];
            temp = BitConverter.GetBytes(ModelNumber);
            raw[6] = temp[0];
            raw[7] = temp[1];
            return raw;
        }
    }
}
