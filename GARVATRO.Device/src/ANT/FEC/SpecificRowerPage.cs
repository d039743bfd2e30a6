/*
 * Declares the rower page type; its parameterless constructor stamps the page number, its byte
 * constructor decodes through the base.
 */
namespace GARVATRO.Device.ANT.FEC
{
    public partial class SpecificRowerPage : FECDataPage
    {
        // Created the page
        public SpecificRowerPage()
        {
            DataPageNumber = (byte)Device.ANT.FEC.FECPageNumbers.SpecificRower;
        }

        // Constructor
        public SpecificRowerPage(byte[] raw)
            : base(raw)
        {
        }
    }
}
