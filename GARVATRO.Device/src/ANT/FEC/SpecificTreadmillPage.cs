/*
 * Declares the treadmill page type; its parameterless constructor stamps the page number, its byte
 * constructor decodes through the base.
 */
namespace GARVATRO.Device.ANT.FEC
{
    public partial class SpecificTreadmillPage : FECDataPage
    {
        // Created the page
        public SpecificTreadmillPage()
        {
            DataPageNumber = (byte)Device.ANT.FEC.FECPageNumbers.SpecificTreadmill;
        }

        // Constructor
        public SpecificTreadmillPage(byte[] raw)
            : base(raw)
        {
        }
    }
}
