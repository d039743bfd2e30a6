/*
 * Declares the elliptical page type; its parameterless constructor stamps the page number, its
 * byte constructor decodes through the base.
 */
namespace GARVATRO.Device.ANT.FEC
{
    public partial class SpecificEllipticalPage : FECDataPage
    {
        // Created the page
        public SpecificEllipticalPage()
        {
            DataPageNumber = (byte)Device.ANT.FEC.FECPageNumbers.SpecificElliptical;
        }

        // Constructor
        public SpecificEllipticalPage(byte[] raw)
            : base(raw)
        {
        }
    }
}
