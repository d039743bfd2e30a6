using System;

namespace GARVATRO.Device.ANT.FEC
{
    public class GeneralFEDataPage : FECDataPage
    {
        // Data
        private EquipmentType _equipmentType;
        private double _elapsedTime;    // = Elapsed Time × 0.25 s; Rollover = 64 s
        private byte _distanceTraveled; // = Accumulated Distance (m); Rollover = 256 (m)
        private double _speed;          // = 0xFFFF = invalid, else = Speed × 0.001 m/s;
        private byte _heartRate;   //= HR; 0xFF = Invalid
        private HRDataSource _hrDataSource;    // 0 = Invalid (will also be 0 if HR Source bits in Cap. Bit field not set), 1 = ANT+ HR Monitor, 2 = HR software source, 3 = Manual
        private bool _distanceTraveledEnabled;  // 0 = Disabled, 1 = Enabled
        private bool _virtualSpeedFlag; // 0 = Real Speed, 1 = Virtual Speed
        private FEState _feState;  // 0 = Dependent on equipment Ready; 1 = Reserved; 2 = In Use; 3 = Finished(End); 4 = Reserved,; 5 = Reserved ; 6 = Reserved; 7 = Flag bit
        private bool _lapToggle;   // 0 = No Indication Reset at Power-on; Toggle bit Set upon lap starting

        // Created the page
        public GeneralFEDataPage()
        {
            DataPageNumber = (byte)Device.ANT.FEC.FECPageNumbers.GeneralFEData;
        }

        // Constructor
        public GeneralFEDataPage(byte[] raw)
            : base(raw)
        {
        }

        // Perform actual decoding
        public override void Decode(byte[] raw)
        {
            DataPageNumber = raw[0];
            // Only the low 5 bits hold the equipment type; the upper bits are dropped on decode
            // and not restored on encode.
            EquipmentType = (EquipmentType)(raw[1] & 0x1F);
            // Quarter seconds: raw 200 gives 50 s, and the byte rolls over every 64 s.
            ElapsedTime = (float)raw[2] * 0.25;
            DistanceTraveled = raw[3];
            // 0xFFFF is not treated as invalid here and decodes as 65.535 m/s.
            Speed = BitConverter.ToUInt16(raw, 4) * 0.001;
            HeartRate = raw[6];
            // Byte 7 packs HR source in bits 0–1, distance flag in bit 2, virtual-speed flag in
            // bit 3, state in bits 4–6 and lap toggle in bit 7.
            HRDataSource = (HRDataSource)(raw[7] & 0x03);
            DistanceTraveledEnabled = ((raw[7] & 0x04) == 0x04);
            VirtualSpeedFlag = ((raw[7] & 0x08) == 0x08);
            // The state keeps its bit position, so FEState values must be multiples of 16 for
            // encode to round-trip.
            State = (FEState)(raw[7] & 0x70);
            LapToggle = ((raw[7] & 0x80) == 0x80);
        }

        public override byte[] Encode()
        {
            byte[] page = new byte[8];
            page[0] = DataPageNumber;
            page[1] = (byte)EquipmentType;
            page[2] = (byte)(ElapsedTime / 0.25);
            page[3] = DistanceTraveled;
            // Speed in thousandths of m/s: 8.5 m/s gives 8500.
            byte[] b = BitConverter.GetBytes((UInt16)(Speed / 0.001));
            page[4] = b[0];
            page[5] = b[1];
            page[6] = HeartRate;
            page[7] = (byte)((byte)HRDataSource + (DistanceTraveledEnabled ? 0x04 : 0x00) + (VirtualSpeedFlag ? 0x08 : 0x00) + (byte)State + (LapToggle ? 0x80 : 0x00));

            return page;
        }

        // Getters / Setters
        public EquipmentType EquipmentType { get { return _equipmentType; } set { _equipmentType = value; } }
        public double ElapsedTime { get { return _elapsedTime; } set { _elapsedTime = value; } }
        public byte DistanceTraveled { get { return _distanceTraveled; } set { _distanceTraveled = value; } }
        public double Speed { get { return _speed; } set { _speed = value; } }
        public byte HeartRate { get { return _heartRate; } set { _heartRate = value; } }
        public HRDataSource HRDataSource { get { return _hrDataSource; } set { _hrDataSource = value; } }
        public bool DistanceTraveledEnabled { get { return _distanceTraveledEnabled; } set { _distanceTraveledEnabled = value; } }
        public bool VirtualSpeedFlag { get { return _virtualSpeedFlag; } set { _virtualSpeedFlag = value; } }
        public FEState State { get { return _feState; } set { _feState = value; } }
        public bool LapToggle { get { return _lapToggle; } set { _lapToggle = value; } }
    }
}
