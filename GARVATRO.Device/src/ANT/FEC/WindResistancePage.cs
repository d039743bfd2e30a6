/*
 * Converts the wind resistance page between 8 bytes and three nullable values, wind resistance
 * coefficient, wind speed and drafting factor, held in bytes 5, 6 and 7; in each of these bytes
 * 0xFF means absent, and bytes 1–4 are written as 0xFF.
 */
namespace GARVATRO.Device.ANT.FEC
{
    public class WindResistancePage : FECDataPage
    {
        // Data
        private double? _windResistanceCoefficient; // 0xFF = Invalid, else value = Wind Resistance Coefficient × 0.01 kg/m
        private sbyte? _windSpeed; // 0xFF = Invalid, else value = Wind Speed m/s
        private double? _draftingFactor; // 0xFF = Invalid, else value = Drafting Factor × 0.01

        // Created the page
        public WindResistancePage()
        {
            DataPageNumber = (byte)FECPageNumbers.WindResistance;
        }

        // Constructor
        public WindResistancePage(byte[] raw)
            : base(raw)
        {
        }

        // Perform actual decoding
        public override void Decode(byte[] raw)
        {
            DataPageNumber = raw[0];
            // Raw 51 gives a coefficient of 0.51 kg/m.
            if (raw[5] != 0xFF)
                WindResistanceCoefficient = (double)raw[5] * 0.01;
            else
                WindResistanceCoefficient = null;

            // Byte 6 is read as a signed byte, so 0xF6 gives −10 m/s; 0xFF, which would be −1, is
            // taken as absent instead.
            if (raw[6] != 0xFF)
                WindSpeed = (sbyte)raw[6];
            else
                WindSpeed = null;

            // Raw 100 gives a drafting factor of 1.00.
            if (raw[7] != 0xFF)
                DraftingFactor = (double)raw[7] * 0.01;
            else
                DraftingFactor = null;
        }

        public override byte[] Encode()
        {
            byte[] page = new byte[8];
            page[0] = DataPageNumber;
            page[1] = page[2] = page[3] = page[4] = 0xFF; // Reserved
            // Dividing by 0.01 reverses the decode scale, and the cast truncates any fraction.
            if (WindResistanceCoefficient.HasValue)
                page[5] = (byte)(WindResistanceCoefficient.Value / 0.01);
            else
                page[5] = 0xFF;

            // The signed speed is cast back to a byte, so −10 is written as 0xF6, the same byte
            // Decode reads as −10.
            if (WindSpeed.HasValue)
                page[6] = (byte)(_windSpeed ?? 0);
            else
                page[6] = 0xFF;

            if (DraftingFactor.HasValue)
                page[7] = (byte)(DraftingFactor.Value / 0.01);
            else
                page[7] = 0xFF;

            return page;
        }

        // Getters / Setters
        public double? WindResistanceCoefficient { get { return _windResistanceCoefficient; } set { _windResistanceCoefficient = value; } }
        public sbyte? WindSpeed { get { return _windSpeed; } set { _windSpeed = value; } }
        public double? DraftingFactor { get { return _draftingFactor; } set { _draftingFactor = value; } }
    }
}
