using System;

namespace GARVATRO.Device.ANT.FEC
{
    /// <summary>
    /// Fields of the elliptical page: byte 1 reserved, byte 2 positive vertical distance, byte 3
    /// stride count, byte 4 cadence, bytes 5-6 instantaneous power, byte 7 capabilities (bit 0),
    /// state and lap toggle.
    /// </summary>
    public partial class SpecificEllipticalPage
    {
        // Data
        private double _positiveVerticalDistance; // = Positive Vertical Distance × 0.1 m; Rollover = 25.6 m
        private byte _strideCount;    // Accumulated strides; Rollover = 256
        private byte _cadence;        // 0xFF = Invalid, else value = Stride rate (strides/min)
        private int _power;           // 0xFFFF = Invalid, else value = Instantaneous Power in watts
        private bool _transmitsVerticalDistance; // 0 = Not transmitted, 1 = Transmitted
        private FEState _feState;     // bits 4-6 of byte 7
        private bool _lapToggle;      // Toggle bit set upon lap starting

        // Perform actual decoding
        public override void Decode(byte[] raw)
        {
            DataPageNumber = raw[0];
            PositiveVerticalDistance = raw[2] * 0.1;
            StrideCount = raw[3];
            Cadence = raw[4];
            Power = BitConverter.ToUInt16(raw, 5);
            TransmitsVerticalDistance = ((raw[7] & 0x01) == 0x01);
            State = (FEState)(raw[7] & 0x70);
            LapToggle = ((raw[7] & 0x80) == 0x80);
        }

        public override byte[] Encode()
        {
            byte[] page = new byte[8];
            page[0] = DataPageNumber;
            page[1] = 0xFF; // Reserved
            page[2] = (byte)Math.Round(PositiveVerticalDistance / 0.1);
            page[3] = StrideCount;
            page[4] = Cadence;
            byte[] b = BitConverter.GetBytes((UInt16)Power);
            page[5] = b[0];
            page[6] = b[1];
            page[7] = (byte)((TransmitsVerticalDistance ? 0x01 : 0x00) + (byte)State + (LapToggle ? 0x80 : 0x00));

            return page;
        }

        // Getters / Setters
        public double PositiveVerticalDistance { get { return _positiveVerticalDistance; } set { _positiveVerticalDistance = value; } }
        public byte StrideCount { get { return _strideCount; } set { _strideCount = value; } }
        public byte Cadence { get { return _cadence; } set { _cadence = value; } }
        public int Power { get { return _power; } set { _power = value; } }
        public bool TransmitsVerticalDistance { get { return _transmitsVerticalDistance; } set { _transmitsVerticalDistance = value; } }
        public FEState State { get { return _feState; } set { _feState = value; } }
        public bool LapToggle { get { return _lapToggle; } set { _lapToggle = value; } }
    }
}
