using System;

namespace GARVATRO.Device.ANT.FEC
{
    /// <summary>
    /// Fields of the treadmill page: bytes 1-2 reserved, byte 3 cadence, byte 4 negative and byte
    /// 5 positive vertical distance, byte 6 reserved, byte 7 capabilities (bits 0-1), state and lap
    /// toggle.
    /// </summary>
    public partial class SpecificTreadmillPage
    {
        // Data
        private byte _cadence;        // 0xFF = Invalid, else value = Stride rate (strides/min)
        private double _negativeVerticalDistance; // = Negative Vertical Distance × -0.1 m; Rollover = -25.6 m
        private double _positiveVerticalDistance; // = Positive Vertical Distance × 0.1 m; Rollover = 25.6 m
        private bool _transmitsNegativeVerticalDistance; // 0 = Not transmitted, 1 = Transmitted
        private bool _transmitsPositiveVerticalDistance; // 0 = Not transmitted, 1 = Transmitted
        private FEState _feState;     // bits 4-6 of byte 7
        private bool _lapToggle;      // Toggle bit set upon lap starting

        // Perform actual decoding
        public override void Decode(byte[] raw)
        {
            DataPageNumber = raw[0];
            Cadence = raw[3];
            NegativeVerticalDistance = raw[4] * -0.1;
            PositiveVerticalDistance = raw[5] * 0.1;
            TransmitsNegativeVerticalDistance = ((raw[7] & 0x01) == 0x01);
            TransmitsPositiveVerticalDistance = ((raw[7] & 0x02) == 0x02);
            State = (FEState)(raw[7] & 0x70);
            LapToggle = ((raw[7] & 0x80) == 0x80);
        }

        public override byte[] Encode()
        {
            byte[] page = new byte[8];
            page[0] = DataPageNumber;
            page[1] = 0xFF; // Reserved
            page[2] = 0xFF; // Reserved
            page[3] = Cadence;
            page[4] = (byte)Math.Round(NegativeVerticalDistance / -0.1);
            page[5] = (byte)Math.Round(PositiveVerticalDistance / 0.1);
            page[6] = 0xFF; // Reserved
            page[7] = (byte)((TransmitsNegativeVerticalDistance ? 0x01 : 0x00) + (TransmitsPositiveVerticalDistance ? 0x02 : 0x00) + (byte)State + (LapToggle ? 0x80 : 0x00));

            return page;
        }

        // Getters / Setters
        public byte Cadence { get { return _cadence; } set { _cadence = value; } }
        public double NegativeVerticalDistance { get { return _negativeVerticalDistance; } set { _negativeVerticalDistance = value; } }
        public double PositiveVerticalDistance { get { return _positiveVerticalDistance; } set { _positiveVerticalDistance = value; } }
        public bool TransmitsNegativeVerticalDistance { get { return _transmitsNegativeVerticalDistance; } set { _transmitsNegativeVerticalDistance = value; } }
        public bool TransmitsPositiveVerticalDistance { get { return _transmitsPositiveVerticalDistance; } set { _transmitsPositiveVerticalDistance = value; } }
        public FEState State { get { return _feState; } set { _feState = value; } }
        public bool LapToggle { get { return _lapToggle; } set { _lapToggle = value; } }
    }
}
