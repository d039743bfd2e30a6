using System;

namespace GARVATRO.Device.ANT.FEC
{
    /// <summary>
    /// Fields of the climber page: bytes 1-2 reserved, byte 3 the accumulated stride cycles, byte 4 cadence, bytes 5-6
    /// instantaneous power, byte 7 state and lap toggle.
    /// </summary>
    public partial class SpecificClimberPage
    {
        // Data
        private byte _strideCycles; // Accumulated stride cycles; Rollover = 256
        private byte _cadence;       // 0xFF = Invalid, else value = Stride cycle rate (cycles/min)
        private int _power;          // 0xFFFF = Invalid, else value = Instantaneous Power in watts
        private FEState _feState;    // bits 4-6 of byte 7
        private bool _lapToggle;     // Toggle bit set upon lap starting

        // Perform actual decoding
        public override void Decode(byte[] raw)
        {
            DataPageNumber = raw[0];
            StrideCycles = raw[3];
            Cadence = raw[4];
            Power = BitConverter.ToUInt16(raw, 5);
            State = (FEState)(raw[7] & 0x70);
            LapToggle = ((raw[7] & 0x80) == 0x80);
        }

        public override byte[] Encode()
        {
            byte[] page = new byte[8];
            page[0] = DataPageNumber;
            page[1] = 0xFF; // Reserved
            page[2] = 0xFF; // Reserved
            page[3] = StrideCycles;
            page[4] = Cadence;
            byte[] b = BitConverter.GetBytes((UInt16)Power);
            page[5] = b[0];
            page[6] = b[1];
            page[7] = (byte)((byte)State + (LapToggle ? 0x80 : 0x00));

            return page;
        }

        // Getters / Setters
        public byte StrideCycles { get { return _strideCycles; } set { _strideCycles = value; } }
        public byte Cadence { get { return _cadence; } set { _cadence = value; } }
        public int Power { get { return _power; } set { _power = value; } }
        public FEState State { get { return _feState; } set { _feState = value; } }
        public bool LapToggle { get { return _lapToggle; } set { _lapToggle = value; } }
    }
}
