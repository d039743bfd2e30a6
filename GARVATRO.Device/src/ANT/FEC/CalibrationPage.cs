using System;
using System.Text;

namespace GARVATRO.Device.ANT.FEC
{
    public class CalibrationPage : FECDataPage
    {
        // Data
        private bool _zeroOffsetCalibration; //0 = No zero offset calibration in progress; 1 = Zero offset calibration in progress (FE-C setting), else reserved
        private bool _spinDownCalibration;  //0 = Spin-down calibration not in progress; 1 = Spin-down calibration in progress (FE-C setting), else reserved
        private double? _temperature;   // value  = raw × 0.5° C - 25° C (Resolution = 0.5° C , Offset = -25° C)
        private ushort _zeroOffset;     // 65535 = Invalid(FE-C setting); else reserved
        private ushort _spinDownTime;   // 65535 = Invalid(FE-C setting); else reserved

        // Created the page
        public CalibrationPage()
        {
            _pageNumber = (byte)Device.ANT.FEC.FECPageNumbers.Calibration;
            _spinDownTime = 65535;
            _zeroOffset = 65535;
        }

        // Constructor
        public CalibrationPage(byte[] raw)
            : base(raw)
        {
        }

        // Perform actual decoding
        public override void Decode(byte[] raw)
        {
            // Short or null input leaves every field at its default instead of throwing.
            if (raw == null || raw.Length < 8)
                return;

            // Extract data
            _pageNumber = raw[0];
            byte b = raw[1];
            // Bit 6 flags zero-offset calibration and bit 7 flags spin-down; the lower bits are
            // ignored.
            _zeroOffsetCalibration = ((b & 0x40) == 0x40);
            _spinDownCalibration = ((b & 0x80) == 0x80);
            b = raw[3];
            // 0xFF means no temperature; otherwise raw 100 gives 100 × 0.5 − 25 = 25 °C.
            if (b != 0xFF)
                _temperature = (float)b * 0.5 - 25;
            else
                _temperature = null;
            // Both words are read little-endian on a little-endian host, as BitConverter follows
            // host byte order.
            _zeroOffset = BitConverter.ToUInt16(raw, 4);
            _spinDownTime = BitConverter.ToUInt16(raw, 6);
        }

        // Encode data page
        public override byte[] Encode()
        {
            byte[] page = new byte[8];
            page[0] = _pageNumber;
            page[1] = (byte)((_zeroOffsetCalibration ? 0x40 : 0x00) + (_spinDownCalibration ? 0x80 : 0x00));
            page[2] = 0x00; // Reserved
            if (_temperature.HasValue)
                page[3] = (byte)((_temperature.Value + 25) / 0.5);
            else
                page[3] = 0xFF;

            byte[] b = BitConverter.GetBytes(_zeroOffset);
            page[4] = b[0];
            page[5] = b[1];
            b = BitConverter.GetBytes(_spinDownTime);
            page[6] = b[0];
            page[7] = b[1];

            return page;
        }

        // Getters / Setters
        public bool ZeroOffsetCalibration { get { return _zeroOffsetCalibration; } set { _zeroOffsetCalibration = value; } }
        public bool SpinDownCalibration { get { return _spinDownCalibration; } set { _spinDownCalibration = value; } }
        public double? Temperature { get { return _temperature; } set { _temperature = value; } }
        public ushort ZeroOffset { get { return _zeroOffset; } set { _zeroOffset = value; } }
        public ushort SpinDownTime { get { return _spinDownTime; } set { _spinDownTime = value; } }

    }
}
