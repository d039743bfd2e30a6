/*
 * Declares the climber page type; its parameterless constructor stamps the page number, its byte
 * constructor decodes through the base.
 */
namespace GARVATRO.Device.ANT.FEC
{
    public partial class SpecificClimberPage : FECDataPage
    {
        // Created the page
        public SpecificClimberPage()
        {
            DataPageNumber = (byte)Device.ANT.FEC.FECPageNumbers.SpecificClimber;
        }

        // Constructor
        public SpecificClimberPage(byte[] raw)
            : base(raw)
        {
        }
    }
}
