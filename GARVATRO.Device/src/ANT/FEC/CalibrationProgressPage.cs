/*
 * Converts the calibration progress page between its 8-byte form and typed fields: Decode fills
 * the fields from the bytes, Encode rebuilds the bytes, and the properties expose each field.
 * Flags in byte 1, condition bits in byte 2, temperature in byte 3, target speed in bytes 4–5 and
 * target spin-down time in bytes 6–7 are read and written at the same offsets and masks, so a
 * decoded page encodes back to the same layout. A page built from bytes gets its values only from
 * Decode, which the base constructor calls.
 */
using System;
using System.Text;

namespace GARVATRO.Device.ANT.FEC
{
    public class CalibrationProgressPage : FECDataPage
    {
        // Data
        private bool _zeroOffsetCalibrationPending; //0 = No zero offset calibration in progress; 1 = Zero offset calibration in progress (FE-C setting), else reserved
        private bool _spinDownCalibrationPending;  //0 = Spin-down calibration not in progress; 1 = Spin-down calibration in progress (FE-C setting), else reserved
        private CalibrationTemperatureCondition _temperatureCondition; // 0 = Reserved; 1 = Temperature warm-up in progress; 2 = Reserve; 3 = Temperature Condition Satisfied
        private CalibrationSpeedCondition _speedCondition;// 0 = Reserved; 1 = Target Speed Unreached; 2 = Reserve; 3 = Target Speed Condition Satisfied
        private double? _temperature; // value  = raw × 0.5° C - 25° C
        private double? _targetSpeed; // value  = Target Speed × 0.001 m/s
        private ushort _targetSpinDownTime; // 65535 = Invalid(FE-C setting); else reserved

        // Created the page
        public CalibrationProgressPage()
        {
            DataPageNumber = (byte)Device.ANT.FEC.FECPageNumbers.CalibrationProgress;
            // Only the parameterless constructor sets this to 65535; a page built from bytes takes
            // the value from bytes 6–7 instead.
            _targetSpinDownTime = 65535;
        }

        // Constructor
        public CalibrationProgressPage(byte[] raw)
            : base(raw)
        {
        }

        // Perform actual decoding
        public override void Decode(byte[] raw)
        {
            // Extract data
            DataPageNumber = raw[0];
            byte b = raw[1];
            _zeroOffsetCalibrationPending = ((b & 0x40) == 0x40);
            _spinDownCalibrationPending = ((b & 0x80) == 0x80);
            b = raw[2];
            // The masks keep the bits in place rather than shifting them down, so the enums hold
            // the masked byte values and Encode can add them straight back into byte 2.
            _temperatureCondition = (CalibrationTemperatureCondition)(b & 0x30);
            _speedCondition = (CalibrationSpeedCondition)(b & 0xC0);
            b = raw[3];
            // 0xFF marks an unknown temperature and becomes null; otherwise raw 90 gives 90 × 0.5
            // − 25 = 20 °C.
            if (b != 0xFF)
                _temperature = (float)b * 0.5 - 25;
            else
                _temperature = null;
            // Bytes 4–5 are joined in the host's byte order (low byte first on little-endian
            // machines), so 0x10, 0x27 gives 10000, i.e. 10.0 m/s; 0xFFFF becomes null.
            ushort uiTmp = BitConverter.ToUInt16(raw, 4);
            if (uiTmp != 0xFFFF)
                _targetSpeed = (float)uiTmp * 0.001;
            else
                _targetSpeed = null;
            _targetSpinDownTime = BitConverter.ToUInt16(raw, 6);
        }

        // Encode data page
        public override byte[] Encode()
        {
            byte[] page = new byte[8];
            page[0] = DataPageNumber;
            page[1] = (byte)((_zeroOffsetCalibrationPending ? 0x40 : 0x00) + (_spinDownCalibrationPending ? 0x80 : 0x00));
            page[2] = (byte)((byte)_temperatureCondition + (byte)_speedCondition);
            if (_temperature.HasValue)
                page[3] = (byte)((_temperature.Value + 25) / 0.5);
            else
                page[3] = 0xFF;

            // A null target speed is written as 0xFFFF, the value Decode maps back to null; a
            // present value is truncated, not rounded, by the cast.
            ushort targetSpeed16 = 0xFFFF;
            if (_targetSpeed.HasValue)
                targetSpeed16 = (ushort)(_targetSpeed.Value / 0.001);

            byte[] b = BitConverter.GetBytes(targetSpeed16);
            page[4] = b[0];
            page[5] = b[1];

            b = BitConverter.GetBytes(_targetSpinDownTime);
            page[6] = b[0];
            page[7] = b[1];

            return page;
        }

        // Getters / Setters
        public bool ZeroOffsetCalibrationPending { get { return _zeroOffsetCalibrationPending; } set { _zeroOffsetCalibrationPending = value; } }
        public bool SpinDownCalibrationPending { get { return _spinDownCalibrationPending; } set { _spinDownCalibrationPending = value; } }
        public CalibrationTemperatureCondition TemperatureCondition { get { return _temperatureCondition; } set { _temperatureCondition = value; } }
        public CalibrationSpeedCondition SpeedCondition { get { return _speedCondition; } set { _speedCondition = value; } }
        public double? Temperature { get { return _temperature; } set { _temperature = value; } }
        public double? TargetSpeed { get { return _targetSpeed; } set { _targetSpeed = value; } }
        public ushort TargetSpinDownTime { get { return _targetSpinDownTime; } set { _targetSpinDownTime = value; } }

    }
}
