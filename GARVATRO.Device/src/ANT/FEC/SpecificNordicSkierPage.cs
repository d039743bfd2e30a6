/*
 * Declares the Nordic skier page type; its parameterless constructor stamps the page number, its
 * byte constructor decodes through the base.
 */
namespace GARVATRO.Device.ANT.FEC
{
    public partial class SpecificNordicSkierPage : FECDataPage
    {
        // Created the page
        public SpecificNordicSkierPage()
        {
            DataPageNumber = (byte)Device.ANT.FEC.FECPageNumbers.SpecificNordicSkier;
        }

        // Constructor
        public SpecificNordicSkierPage(byte[] raw)
            : base(raw)
        {
        }
    }
}
