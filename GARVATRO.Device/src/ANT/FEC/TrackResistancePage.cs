/*
 * Converts the track resistance page between 8 bytes and a nullable grade and rolling-resistance
 * coefficient, with 0xFFFF and 0xFF marking absent values in both directions and bytes 1–4 filled
 * with 0xFF.
 */
using System;
using System.Text;

namespace GARVATRO.Device.ANT.FEC
{
    public class TrackResistancePage : FECDataPage
    {
        // Data
        private double? _grade; // 0xFFFF = Invalid, else value = Grade × 0.01 %
        private double? _rollingResistance; // 0xFF = Invalid, else value = Rolling Resistance Coefficient × 0.0001

        // Created the page
        public TrackResistancePage()
        {
            DataPageNumber = (byte)FECPageNumbers.TrackResistance;
        }

        // Constructor
        public TrackResistancePage(byte[] raw)
            : base(raw)
        {
        }

        // Actual decode
        public override void Decode(byte[] raw)
        {
            DataPageNumber = raw[0];
            // The two bytes are checked for 0xFFFF before being reinterpreted as signed, so grades
            // can be negative: 0x06, 0xFF gives −250, i.e. −2.5 %.
            ushort us = BitConverter.ToUInt16(raw, 5);
            if (us == 0xFFFF)
                Grade = null;
            else
                Grade = (double)((Int16)us) * 0.01;
            // Raw 50 gives a coefficient of 50 × 0.0001 = 0.005.
            if (raw[7] == 0xFF)
                RollingResistance = null;
            else
                RollingResistance = (double)raw[7] * 0.0001;
        }

        // Encode page
        public override byte[] Encode()
        {
            byte[] page = new byte[8];
            page[0] = DataPageNumber;
            page[1] = page[2] = page[3] = page[4] = 0xFF; // Reserved
            if (Grade.HasValue)
            {
                // Encoding goes through Int16 so a negative grade keeps its two's-complement form,
                // matching the signed read in Decode.
                byte[] b = BitConverter.GetBytes((Int16)(Grade.Value / 0.01));
                page[5] = b[0];
                page[6] = b[1];
            }
            else
            {
                page[5] = 0xFF;
                page[6] = 0xFF;
            }
            // The coefficient is divided by 0.0001 and truncated into one byte.
            if (RollingResistance.HasValue)
                page[7] = (byte)(RollingResistance.Value / 0.0001);
            else
                page[7] = 0xFF;

            return page;
        }

        // Getters / Setters
        public double? Grade { get { return _grade; } set { _grade = value; } }
        public double? RollingResistance { get { return _rollingResistance; } set { _rollingResistance = value; } }
    }
}
