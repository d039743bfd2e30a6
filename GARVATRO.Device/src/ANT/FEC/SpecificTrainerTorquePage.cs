using System;
using System.Text;

namespace GARVATRO.Device.ANT.FEC
{
    public class SpecificTrainerTorquePage : FECDataPage
    {
        // Data
        private byte _updateEventCount; // Increments 1/4 second, validity of other data
        private byte _wheelTicks; // Increments 16 ticks = 1 rev; rollover = 256
        private double _accumulatedWheelPeriod; // 65535 = Invalid, else += Wheel period x 2048 s
        private double _accumulatedTorque; // 65535 = Invalid, else += Accumulated Power x 32 Nm; Rollover = 2048 Nm
        private FEState _feState;  // 0 = Dependent on trainer Ready; 1 = Reserved; 2 = In Use; 3 = Finished(End); 4 = Reserved,; 5 = Reserved ; 6 = Reserved; 7 = Flag bit
        private bool _lapToggle;   // 0 = No Indication Reset at Power-on; Toggle bit Set upon lap starting

        // Created the page
        public SpecificTrainerTorquePage()
        {
            DataPageNumber = (byte)Device.ANT.FEC.FECPageNumbers.SpecificTrainerTorque;
        }

        // Constructor
        public SpecificTrainerTorquePage(byte[] raw)
            : base(raw)
        {
        }

        // Perform actual decoding
        public override void Decode(byte[] raw)
        {
            DataPageNumber = raw[0];
            UpdateEventCount = raw[1];
            WheelTicks = raw[2];
            // Wheel period in 1/2048 s: raw 2048 gives 1.0 s.
            AccumulatedWheelPeriod = BitConverter.ToUInt16(raw, 3) / 2048.0;
            // Torque in 1/32 Nm: raw 320 gives 10 Nm; it wraps with the 16-bit field at 2048 Nm.
            AccumulatedTorque = BitConverter.ToUInt16(raw, 5) / 32.0;
            State = (FEState)(raw[7] & 0x70);
            LapToggle = ((raw[7] & 0x80) == 0x80);
        }
        public override byte[] Encode()
        {
            byte[] page = new byte[8];
            page[0] = DataPageNumber;
            page[1] = UpdateEventCount;
            page[2] = WheelTicks;
            // The scaled values must stay below 65536 or the cast to UInt16 drops high bits.
            byte[] b = BitConverter.GetBytes((UInt16)(AccumulatedWheelPeriod * 2048.0));
            page[3] = b[0];
            page[4] = b[1];
            b = BitConverter.GetBytes((UInt16)(AccumulatedTorque * 32));
            page[5] = b[0];
            page[6] = b[1];
            page[7] = (byte)((byte)State + (LapToggle ? 0x80 : 0x00));

            return page;
        }

        // Getters / Setters
        public byte UpdateEventCount { get { return _updateEventCount; } set { _updateEventCount = value; } }
        public byte WheelTicks { get { return _wheelTicks; } set { _wheelTicks = value; } }
        public double AccumulatedWheelPeriod { get { return _accumulatedWheelPeriod; } set { _accumulatedWheelPeriod = value; } }
        public double AccumulatedTorque { get { return _accumulatedTorque; } set { _accumulatedTorque = value; } }
        public FEState State { get { return _feState; } set { _feState = value; } }
        public bool LapToggle { get { return _lapToggle; } set { _lapToggle = value; } }
    }
}
