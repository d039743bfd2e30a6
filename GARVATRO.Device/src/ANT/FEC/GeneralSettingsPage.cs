using System;
using System.Text;

namespace GARVATRO.Device.ANT.FEC
{
    public class GeneralSettingsPage : FECDataPage
    {
        // Data
        private double _cycleLength;  // 0xFF = Invalid (FE-C setting), else value = Cycle Length × 0.01 m
        private double _incline;   // 0xFFFF = Invalid (FE-C setting), else value = Incline × 0.01 %
        private double _resistanceLevel;  // 0xFF = Invalid (FE-C setting), else value = Resistance Level × 0.5 %
        private FEState _feState;  // 0 = Dependent on equipment Ready; 1 = Reserved; 2 = In Use; 3 = Finished(End); 4 = Reserved,; 5 = Reserved ; 6 = Reserved; 7 = Flag bit
        private bool _lapToggle;   // 0 = No Indication Reset at Power-on; Toggle bit Set upon lap starting

        // Created the page
        public GeneralSettingsPage()
        {
            DataPageNumber = (byte)Device.ANT.FEC.FECPageNumbers.GeneralSettings;
        }

        // Constructor
        public GeneralSettingsPage(byte[] raw)
            : base(raw)
        {
        }

        // Perform actual decoding
        public override void Decode(byte[] raw)
        {
            DataPageNumber = raw[0];
            // Centimetres: raw 150 gives 1.5 m; an invalid 0xFF decodes as 2.55 m.
            CycleLength = (float)raw[3] * 0.01;
            // Signed 16-bit in hundredths of a percent, so raw −250 gives −2.5 %.
            Incline = (float)BitConverter.ToInt16(raw, 4) * 0.01;
            // Half-percent steps: raw 40 gives 20 %.
            ResistanceLevel = (float)raw[6] * 0.5;
            State = (FEState)(raw[7] & 112);
            LapToggle = ((raw[7] & 0x80) == 0x80);
        }

        // Encode page
        public override byte[] Encode()
        {
            byte[] page = new byte[8];
            page[0] = DataPageNumber;
            // Bytes 1 and 2 are reserved and always sent as 0xFF.
            page[1] = page[2] = 0xFF;
            page[3] = (byte)(CycleLength * 100.0);
            byte[] b = BitConverter.GetBytes((Int16)(Incline * 100.0));
            page[4] = b[0];
            page[5] = b[1];
            // Multiplies by 2 to undo the 0.5 % step; 20 % is sent as 40.
            page[6] = (byte)(ResistanceLevel * 2.0);

            page[7] = (byte)((byte)State + (LapToggle ? 0x80 : 0x00));

            return page;
        }

        // Getters / Setters
        public double CycleLength { get { return _cycleLength; } set { _cycleLength = value; } }
        public double Incline { get { return _incline; } set { _incline = value; } }
        public double ResistanceLevel { get { return _resistanceLevel; } set { _resistanceLevel = value; } }
        public FEState State { get { return _feState; } set { _feState = value; } }
        public bool LapToggle { get { return _lapToggle; } set { _lapToggle = value; } }
    }
}
