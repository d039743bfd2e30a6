/*
 * Defines the common base for the FE-C data pages: each subclass turns an 8-byte array into its
 * fields in Decode and back in Encode, while the base holds the page number from byte 0. Building
 * a page from bytes goes through the base constructor, which calls the subclass's Decode before
 * the subclass constructor body runs. DecodePage reads byte 0 of an incoming array and hands the
 * whole array to the matching subclass. ToString lists a page's properties under shortened names
 * for debugging.
 */
using System;
using System.Reflection;

namespace GARVATRO.Device.ANT.FEC
{
    public abstract class FECDataPage
    {
        // Data
        protected byte _pageNumber;

        // Constructor
        public FECDataPage()
        {
        }
        public FECDataPage(byte[] raw)
        {
            // Decode is virtual, so this runs the subclass override first; the shown subclass byte
            // constructors have empty bodies, so nothing overwrites the decoded values.
            Decode(raw);
        }

        // Attributes
        public byte DataPageNumber { get { return _pageNumber; } set { _pageNumber = value; } }
        /// <summary>
        /// A byte with no named enum member is still cast and kept as its number, which ToString
        /// then prints as digits.
        /// </summary>
        public FECPageNumbers DataPageNumberEnum { get { return (FECPageNumbers)_pageNumber; } }

        // Peform actual decoding
        public abstract void Decode(byte[] raw);

        // Encode data page
        public abstract byte[] Encode();

        // Override toString for debugging
        public override string ToString()
        {
            string res = DataPageNumberEnum.ToString() + " ";
            string sub = "";
            // Every property found on the runtime type is listed except the two page-number
            // properties already shown at the start, and a null value prints as empty; a target
            // power page gives e.g. "TargetPower TarPow: 100".
            foreach (var item in this.GetType().GetRuntimeProperties())
            {
                if (item.Name != "DataPageNumber" && item.Name != "DataPageNumberEnum")
                    sub += (sub != "" ? "; " : "") + ShortName(item.Name, 2) + ": " + item.GetValue(this)?.ToString();
            }

            res += sub;
            return res;
        }

        // Shorten a name
        private static bool IsUpper(char c)
        {
            // Any character left unchanged by ToUpper counts as upper, so digits and symbols also
            // start a new group in ShortName.
            var uc = c.ToString() ?? "";
            if (uc == uc.ToUpper()) return true;
            return false;
        }

        public static string ShortName(string name, int lowerLen = 2)
        {
            string res = "";
            int count = 0;
            // Each upper-case character is kept and starts a group, then up to lowerLen more
            // characters are kept and the rest dropped until the next capital; characters before
            // the first capital are dropped. For "TargetPower" with lowerLen 2: T, a, r kept
            // (count reaches 3 and resets), g, e, t dropped, then P, o, w kept, giving "TarPow".
            for (int i = 0; i < name.Length; i++)
            {
                if (IsUpper(name[i]))
                {
                    res += name[i].ToString();
                    count = 1; // Count includes 1st char
                    continue;
                }
                if (count > 0)
                {
                    res += name[i].ToString();
                    count++;
                    if (count > lowerLen)
                        count = 0;
                    continue;
                }
            }
            return res;
        }

        // Factory to decode a page
        public static FECDataPage DecodePage(byte[] raw)
        {
            FECDataPage res = null;

            // raw must hold at least one byte; a page number with no case leaves res null, so the
            // caller gets null for unknown pages.
            switch ((FECPageNumbers)raw[0])
            {
                case FECPageNumbers.BasicResistance:
                    res = new BasicResistancePage(raw);
                    break;
                case FECPageNumbers.Calibration:
                    res = new CalibrationPage(raw);
                    break;
                case FECPageNumbers.CalibrationProgress:
                    res = new CalibrationProgressPage(raw);
                    break;
                case FECPageNumbers.CommandStatus:
                    res = new CommandStatusPage(raw);
                    break;
                case FECPageNumbers.FECapabilities:
                    res = new FECapabilitiesPage(raw);
                    break;
                case FECPageNumbers.GeneralFEData:
                    res = new GeneralFEDataPage(raw);
                    break;
                case FECPageNumbers.GeneralFEMetabolic:
                    res = new GeneralFEMetabolicPage(raw);
                    break;
                case FECPageNumbers.GeneralSettings:
                    res = new GeneralSettingsPage(raw);
                    break;
                case FECPageNumbers.ManufacturerInformation:
                    res = new ManufacturerInformationPage(raw);
                    break;
                case FECPageNumbers.ProductInformation:
                    res = new ProductInformationPage(raw);
                    break;
                case FECPageNumbers.RequestData:
                    res = new RequestDataPage(raw);
                    break;
                case FECPageNumbers.SpecificClimber:
                    res = new SpecificClimberPage(raw);
                    break;
                case FECPageNumbers.SpecificElliptical:
                    res = new SpecificEllipticalPage(raw);
                    break;
                case FECPageNumbers.SpecificNordicSkier:
                    res = new SpecificNordicSkierPage(raw);
                    break;
                case FECPageNumbers.SpecificRower:
                    res = new SpecificRowerPage(raw);
                    break;
                case FECPageNumbers.SpecificTrainer:
                    res = new SpecificTrainerPage(raw);
                    break;
                case FECPageNumbers.SpecificTrainerTorque:
                    res = new SpecificTrainerTorquePage(raw);
                    break;
                case FECPageNumbers.SpecificTreadmill:
                    res = new SpecificTreadmillPage(raw);
                    break;
                case FECPageNumbers.TargetPower:
                    res = new TargetPowerPage(raw);
                    break;
                case FECPageNumbers.TrackResistance:
                    res = new TrackResistancePage(raw);
                    break;
                case FECPageNumbers.UserConfiguration:
                    res = new UserConfigurationPage(raw);
                    break;
                case FECPageNumbers.WindResistance:
                    res = new WindResistancePage(raw);
                    break;
                default:
                    break;
            }

            return res;
        }

    }
}
