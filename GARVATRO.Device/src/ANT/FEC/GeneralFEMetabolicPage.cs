using System;
using System.Text;

namespace GARVATRO.Device.ANT.FEC
{
    public class GeneralFEMetabolicPage : FECDataPage
    {
        // Data
        private double _met;  // 0xFFFF = Invalid, else value = METs x 0.01; 
        private double _caloricBurnRate;   // 0xFFFF = Invalid, else value = Caloric burn rate x 0.1 Kcal per hour
        private byte _calories;  // 0xFF = Invalid, else value = Accumulated Calories in Kcal; Rollover = 256 Kcal
        private HRDataSource _hrDataSource;    // 0 = Invalid (will also be 0 if HR Source bits in Cap. Bit field not set), 1 = ANT+ HR Monitor, 2 = HR software source, 3 = Manual
        private bool _distanceTraveledEnabled;  // 0 = Disabled, 1 = Con-trolled by FE-C
        private bool _virtualSpeedFlag; // 0 = Real Speed; 1 = Virtual Speed
        private FEState _feState;  // 0 = Dependent on equipment Ready; 1 = Reserved; 2 = In Use; 3 = Finished(End); 4 = Reserved,; 5 = Reserved ; 6 = Reserved; 7 = Flag bit
        private bool _lapToggle;   // 0 = No Indication; Reset at Power-on; Toggle bit Set upon lap starting

        // Created the page
        public GeneralFEMetabolicPage()
        {
            DataPageNumber = (byte)Device.ANT.FEC.FECPageNumbers.GeneralFEMetabolic;
        }

        // Constructor
        public GeneralFEMetabolicPage(byte[] raw)
            : base(raw)
        {
        }

        // Perform actual decoding
        public override void Decode(byte[] raw)
        {
            DataPageNumber = raw[0];
            // Hundredths of a MET: raw 850 gives 8.5.
            METs = (float)BitConverter.ToUInt16(raw, 2) * 0.01;
            // Tenths of kcal per hour: raw 3000 gives 300 kcal/h.
            CaloricBurnRate = (float)BitConverter.ToUInt16(raw, 4) / 10.0;
            Calories = raw[6];
            HRDataSource = (HRDataSource)(raw[7] & 0x03);
            DistanceTraveledEnabled = ((raw[7] & 0x04) == 0x04);
            VirtualSpeedFlag = ((raw[7] & 0x08) == 0x08);
            State = (FEState)(raw[7] & 0x70);
            LapToggle = ((raw[7] & 0x80) == 0x80);
        }

        // Encode data page
        public override byte[] Encode()
        {

            byte[] page = new byte[8];
            page[0] = DataPageNumber;
            page[1] = 0xFF; // Reserved
            byte[] b = BitConverter.GetBytes((UInt16)(METs / 0.01));
            page[2] = b[0];
            page[3] = b[1];
            b = BitConverter.GetBytes((UInt16)(CaloricBurnRate * 10));
            page[4] = b[0];
            page[5] = b[1];
            // Accumulated kcal kept as one byte, so it rolls over at 256.
            page[6] = Calories;
            // Same bit layout for byte 7 as the general FE data page.
            page[7] = (byte)((byte)HRDataSource + (DistanceTraveledEnabled ? 0x04 : 0x00) + (VirtualSpeedFlag ? 0x08 : 0x00) + (byte)State + (LapToggle ? 0x80 : 0x00));

            return page;
        }

        // Getters / Setters
        public double METs { get { return _met; } set { _met = value; } }
        public double CaloricBurnRate { get { return _caloricBurnRate; } set { _caloricBurnRate = value; } }
        public byte Calories { get { return _calories; } set { _calories = value; } }
        public HRDataSource HRDataSource { get { return _hrDataSource; } set { _hrDataSource = value; } }
        public bool DistanceTraveledEnabled { get { return _distanceTraveledEnabled; } set { _distanceTraveledEnabled = value; } }
        public bool VirtualSpeedFlag { get { return _virtualSpeedFlag; } set { _virtualSpeedFlag = value; } }
        public FEState State { get { return _feState; } set { _feState = value; } }
        public bool LapToggle { get { return _lapToggle; } set { _lapToggle = value; } }
    }
}
