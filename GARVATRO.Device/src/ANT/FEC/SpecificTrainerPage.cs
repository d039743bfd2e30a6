using System;
using System.Text;

namespace GARVATRO.Device.ANT.FEC
{
    public class SpecificTrainerPage : FECDataPage
    {
        // Data
        private byte _updateEventCount; // Counts every 1/4 second, validity of other data
        private byte _cadence; // 0xFF = Invalid, else value = Cadence (RPM)
        private int _accumulatedPower; // 65535 = Invalid, else value = Accumulated Power in watts; Rollover = 65535 watts
        private int _power;            // 4095 = Invalid, else value = Instantaneous Power
        private TrainerStatus _trainerStatus;   // 0 = Reserved; 15 = Trainer Status Bit Field is not available; other = Such trainers shall use the Instantaneous Power in the TrainerStatus Bit Field
        private TargetPowerLimits _targetPowerLimits; // 0 = Not supported, 1 = Supported
        private FEState _feState;  // 0 = Dependent on trainer Ready; 1 = Reserved; 2 = In Use; 3 = Finished(End); 4 = Reserved,; 5 = Reserved ; 6 = Reserved; 7 = Flag bit
        private bool _lapToggle;   // 0 = No Indication Reset at Power-on; Toggle bit Set upon lap starting

        // Created the page
        public SpecificTrainerPage()
        {
            DataPageNumber = (byte)Device.ANT.FEC.FECPageNumbers.SpecificTrainer;
        }

        // Constructor
        public SpecificTrainerPage(byte[] raw)
            : base(raw)
        {
        }

        // Perform actual decoding
        public override void Decode(byte[] raw)
        {
            DataPageNumber = raw[0];
            UpdateEventCount = raw[1];
            Cadence = raw[2];
            // Accumulated power spans bytes 3–4 and wraps at 65536, so callers must compare
            // successive values modulo 65536.
            AccumulatedPower = BitConverter.ToUInt16(raw, 3);
            // Power is 12 bits: all of byte 5 plus the low nibble of byte 6; raw 0x0123 gives 291
            // W.
            Power = (int)(BitConverter.ToUInt16(raw, 5) & 0x0FFF);
            // The trainer status keeps the high nibble of byte 6 in place, so its enum values must
            // be multiples of 16.
            TrainerStatus = (TrainerStatus)(raw[6] & 0xF0);
            // Low nibble of byte 7 holds the target-power-limit flags; bits 4–6 hold the state.
            TargetPowerLimits = (TargetPowerLimits)(raw[7] & 0x0F);
            State = (FEState)(raw[7] & 0x70);
            LapToggle = ((raw[7] & 0x80) == 0x80);
        }
        public override byte[] Encode()
        {
            byte[] page = new byte[8];
            page[0] = DataPageNumber;
            page[1] = UpdateEventCount;
            page[2] = Cadence;
            byte[] b = BitConverter.GetBytes((UInt16)AccumulatedPower);
            page[3] = b[0];
            page[4] = b[1];
            // Power must stay below 4096, or its high bits spill into the trainer-status nibble
            // when added.
            b = BitConverter.GetBytes((UInt16)Power);
            page[5] = b[0];
            page[6] = (byte)(b[1] + (byte)TrainerStatus);
            page[7] = (byte)((byte)TargetPowerLimits + (byte)State + (LapToggle ? 0x80 : 0x00));

            return page;
        }

        // Getters / Setters
        public byte UpdateEventCount { get { return _updateEventCount; } set { _updateEventCount = value; } }
        public byte Cadence { get { return _cadence; } set { _cadence = value; } }
        public int AccumulatedPower { get { return _accumulatedPower; } set { _accumulatedPower = value; } }
        public int Power { get { return _power; } set { _power = value; } }
        public TrainerStatus TrainerStatus { get { return _trainerStatus; } set { _trainerStatus = value; } }
        public TargetPowerLimits TargetPowerLimits { get { return _targetPowerLimits; } set { _targetPowerLimits = value; } }
        public FEState State { get { return _feState; } set { _feState = value; } }
        public bool LapToggle { get { return _lapToggle; } set { _lapToggle = value; } }
    }
}
