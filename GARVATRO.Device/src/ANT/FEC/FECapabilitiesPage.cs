/*
 * Converts an eight-byte trainer capabilities page to and from typed properties. Decode reads the
 * page number, a 16-bit maximum resistance and three mode flags. Encode writes the same layout and
 * fills the four reserved bytes with 0xFF.
 */
using System;
using System.Text;

namespace GARVATRO.Device.ANT.FEC
{
    public class FECapabilitiesPage : FECDataPage
    {
        public FECapabilitiesPage() 
            : base()
        { DataPageNumber = (byte)FECPageNumbers.FECapabilities; }
        public FECapabilitiesPage(byte[] raw):base(raw){}

        // maximum value of resistance, that is supported for this trainer. 0xFFFF = Max value not known.
        private ushort _maximumResistance;
        /// <summary>
        /// On decode, 0xFFFF here means the trainer does not report a maximum.
        /// </summary>
        public ushort MaximumResistance
        {
            get { return _maximumResistance; }
            set { _maximumResistance = value; }
        }

        private bool _supportBasicResistanceMode;
        public bool SupportBasicResistanceMode
        {
            get { return _supportBasicResistanceMode; }
            set { _supportBasicResistanceMode = value; }
        }
        
        private bool _supportTargetPowerMode;
        public bool SupportTargetPowerMode
        {
            get { return _supportTargetPowerMode; }
            set { _supportTargetPowerMode = value; }
        }
        
        private bool _supportSimulationMode;
        public bool SupportSimulationMode
        {
            get { return _supportSimulationMode; }
            set { _supportSimulationMode = value; }
        }

        public override void Decode(byte[] raw)
        {
            DataPageNumber = raw[0]; // DataPageNumber is Byte 1
            // Bytes 2-5 reserved
            MaximumResistance = BitConverter.ToUInt16(raw, 5); // MaximumResistance is Bytes 6 and 7

            // Only the low three bits are read; other bits in raw[7] are ignored. For example,
            // 0x05 sets basic resistance and simulation, and leaves target power false.
            byte bitField = raw[7]; // Capabilities bitfield in Byte 8
            SupportBasicResistanceMode = (bitField & 0x01) == 0x01;
            SupportTargetPowerMode = (bitField & 0x02) == 0x02;
            SupportSimulationMode = (bitField & 0x04) == 0x04;
        }

        public override byte[] Encode()
        {
            byte[] raw = new byte[8];

            raw[0] = DataPageNumber;
            raw[1] = raw[2] = raw[3] = raw[4] = 0xFF;
            byte[] temp = BitConverter.GetBytes(MaximumResistance);
            raw[5] = temp[0];
            raw[6] = temp[1];
            // The three flags use separate bits, so adding them works like OR. All three true
            // gives 0x07, and the unused high bits are always zero.
            raw[7] = (byte)(
                (SupportBasicResistanceMode ? 0x01 : 0) +
                (SupportTargetPowerMode ? 0x02 : 0) +
                (SupportSimulationMode ? 0x04 : 0));

            return raw;
        }
    }
}
