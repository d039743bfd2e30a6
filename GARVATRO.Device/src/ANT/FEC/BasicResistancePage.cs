namespace GARVATRO.Device.ANT.FEC
{
    /// <summary>
    /// Support for the Basic Resistance control page (Page 48)
    /// </summary>
    public class BasicResistancePage : FECDataPage
    {
        // Data
        private double _totalResistance; // 0xFF = Invalid; else value = Total Resistance × 0.5 %

        // Created the page
        public BasicResistancePage()
        {
            DataPageNumber = (byte)Device.ANT.FEC.FECPageNumbers.BasicResistance;
        }

        // Constructor
        public BasicResistancePage(byte[] raw)
            : base(raw)
        {
        }

        // Perform actual decoding
        public override void Decode(byte[] raw)
        {
            DataPageNumber = raw[0];
            // raw[1:6] = Reserved (0xFF)
            TotalResistance = (float)raw[7] * 0.5;
        }

        // Encode page
        public override byte[] Encode()
        {
            byte[] page = new byte[8];
            page[0] = DataPageNumber;
            // Bytes 1–6 are reserved and always sent as 0xFF.
            page[1] = page[2] = page[3] = page[4] = page[5] = page[6] = 0xFF; // Reserved
            // 50 % is sent as 100; over 127.5 % does not fit a byte.
            page[7] = (byte)(TotalResistance / 0.5);

            return page;
        }

        // Attributes / Getters / Setters
        public double TotalResistance { get { return _totalResistance; } set { _totalResistance = value; } }
    }
}
