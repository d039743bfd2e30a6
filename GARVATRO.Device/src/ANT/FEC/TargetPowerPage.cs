/*
 * Converts the target power page between its 8-byte form and a wattage in quarter-watt steps, with
 * bytes 1–5 written as 0xFF and ignored on decode.
 */
using System;
using System.Text;

namespace GARVATRO.Device.ANT.FEC
{
    public class TargetPowerPage : FECDataPage
    {
        // Data
        private double _targetPower; // value = Target Power × 0.25 W

        // Created the page
        public TargetPowerPage()
        {
            DataPageNumber = (byte)Device.ANT.FEC.FECPageNumbers.TargetPower;
        }

        // Constructor
        public TargetPowerPage(byte[] raw)
            : base(raw)
        {
        }

        // Perform actual decoding
        public override void Decode(byte[] raw)
        {
            // Bytes 6–7 hold the value in host byte order; 0x90, 0x01 gives 400 × 0.25 = 100 W.
            DataPageNumber = raw[0];
            // raw[1:5] = Reserved (0xFF)
            TargetPower = (float)BitConverter.ToUInt16(raw, 6) * 0.25;
        }

        // Encode page
        public override byte[] Encode()
        {
            byte[] page = new byte[8];
            page[0] = DataPageNumber;
            page[1] = page[2] = page[3] = page[4] = page[5] = 0xFF; // Reserved
            // Dividing by 0.25 reverses the decode (100 W → 400); the cast truncates any fraction.
            byte[] b = BitConverter.GetBytes((ushort)(TargetPower / 0.25));
            page[6] = b[0];
            page[7] = b[1];

            return page;
        }
        public double TargetPower { get { return _targetPower; } set { _targetPower = value; } }
    }
}
