using System;
using System.Linq;
using System.Text;
using System.Reflection;

namespace GARVATRO.Device.ANT.HR
{
    /// <summary>
    /// HR Basic page class - contains the data fields that are common to all data pages.
    /// </summary>
    public abstract class HRDataPage
    {
        /// <summary>
        /// Fields shared by every heart-rate page. Byte 0 carries the page number in bits 0-6 and
        /// the toggle in bit 7, bytes 4-5 carry the beat time, byte 6 the beat count and byte 7 the
        /// heart rate.
        /// </summary>
        protected byte _pageNumber;
        protected bool _PageChangeToggle;                // bit 7 of byte1
        protected double _HeartBeatEventTime;            // Bytes 4 and 5 (LSB and MSB) - contain time in seconds, represented as an ushort, LSB 1/1024th seconds
        protected byte _HeartBeatCount;                  // Byte 6
        protected byte _ComputedHeartRate;               // Byte7

        /// <summary>
        /// Abtract method to decode the raw array into typed properties for this page.
        /// </summary>
        /// <param name="raw"></param>
        public abstract void Decode(byte[] raw);

        /// <summary>
        /// Abstract method to encode typed properties of this page into raw data array
        /// </summary>
        /// <returns></returns>
        public abstract byte[] Encode();

        public HRDataPage() { }
        /// <summary>
        /// Decode runs from the base constructor, before the derived constructor body executes.
        /// </summary>
        public HRDataPage(byte[] raw) { Decode(raw); }

        /// <summary>
        /// DataPageNumber - return a byte value
        /// </summary>
        public byte DataPageNumber
        {
            get { return _pageNumber; }
            set { _pageNumber = value; }
        }
        /// <summary>
        /// DataPageNumber - return an HRPageNumbers Enum value
        /// </summary>
        public HRPageNumbers DataPageNumberEnum
        {
            get { return (HRPageNumbers)_pageNumber; }
        }

        /// <summary>
        /// PageChangeToggle - bit 7 of byte1. Toggles to identify when data updates occur.
        /// </summary>
        public bool PageChangeToggle
        {
            get { return _PageChangeToggle; }
            set { _PageChangeToggle = value; }
        }


        /// <summary>
        /// HeartBeatEventTime - Bytes 4 and 5 (LSB and MSB) - contain time in seconds, represented as an ushort, LSB 1/1024th seconds
        /// </summary>
        public double HeartBeatEventTime
        {
            get { return _HeartBeatEventTime; }
            set { _HeartBeatEventTime = value; }
        }


        /// <summary>
        /// HeartBeatCount - Byte 6
        /// </summary>
        public byte HeartBeatCount
        {
            get { return _HeartBeatCount; }
            set { _HeartBeatCount = value; }
        }


        /// <summary>
        /// ComputedHeartRate - Byte (7)
        /// </summary>
        public byte ComputedHeartRate
        {
            get { return _ComputedHeartRate; }
            set { _ComputedHeartRate = value; }
        }


        /// <summary>
        /// Decode BasePage
        /// </summary>
        /// <param name="raw">Raw Data Array of the page coming in from ANT</param>
        protected void DecodeBasePage(byte[] raw)
        {
            // Arrays shorter than 8 bytes leave the common fields untouched.
            if (raw != null && raw.Length >= 8)
            {
                _pageNumber = (byte)(raw[0] & 0x7F);            // just bits 0 - 6
                _PageChangeToggle = (raw[0] & 0x80) == 0x80;    // bit 7 of byte1

                // The ushort is in 1/1024 s units. For example, 2048 gives 2.0 s. The value wraps
                // after 65535/1024, about 64 s.
                _HeartBeatEventTime = (BitConverter.ToUInt16(raw, 4) / 1024d);               // Bytes 4 and 5 (LSB and MSB) - contain time in seconds, represented as an ushort, LSB 1/1024th seconds
                _HeartBeatCount = raw[6];                  // Byte 6
                _ComputedHeartRate = raw[7];               // Byte 7
            }
        }

        /// <summary>
        /// Encode BasePage
        /// </summary>
        /// <param name="raw">Raw Data array</param>
        protected void EncodeBasePage(ref byte[] raw)
        {
            // Adding 128 sets bit 7 only when DataPageNumber stays below 0x80.
            raw[0] = (byte)(DataPageNumber + (PageChangeToggle ? 128 : 0));
            // Seconds are scaled back to 1/1024 units. For example, 2.0 s gives 2048.
            byte[] temp = BitConverter.GetBytes((ushort)(HeartBeatEventTime * 1024d));
            raw[4] = temp[0];
            raw[5] = temp[1];
            raw[6] = HeartBeatCount;
            raw[7] = ComputedHeartRate;
        }

        /// <summary>
        /// Display the properties of this page class, handles typed data pages.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string result = DataPageNumberEnum.ToString() + " ";
            string props = "";
            foreach (PropertyInfo p in GetType().GetRuntimeProperties())
            {
                if (p.Name != "DataPageNumber" && p.Name != "DataPageNumberEnum")
                {

                    props += (props != "" ? "; " : "") + GARVATRO.Device.ANT.FEC.FECDataPage.ShortName(p.Name, 2) + ": " + p.GetValue(this);
                }
            }
            result += props;
            return result;
        }


        /// <summary>
        /// The toggle bit is masked off before choosing the page type. An unrecognised page number
        /// returns null.
        /// </summary>
        public static HRDataPage DecodePage(byte[] raw)
        {
            HRDataPage dp = null;

            switch ((HRPageNumbers)(raw[0] & 0x7F))
            {
                case HRPageNumbers.BatteryStatus:
                    dp = new BatteryStatusPage(raw);
                    break;
                case HRPageNumbers.Capabilities:
                    dp = new CapabilitiesPage(raw);
                    break;
                case HRPageNumbers.CumulativeOperatingTime:
                    dp = new CumulativeOperatingTimePage(raw);
                    break;
                case HRPageNumbers.ManufacturerInformation:
                    dp = new ManufacturerInformationPage(raw);
                    break;
                case HRPageNumbers.ModeSettingsPage:
                    dp = new ModeSettingsPage(raw);
                    break;
                case HRPageNumbers.PreviousHeartBeat:
                    dp = new PreviousHeartBeatPage(raw);
                    break;
                case HRPageNumbers.ProductInformation:
                    dp = new ProductInformationPage(raw);
                    break;
                case HRPageNumbers.RequestDataPage:
                    dp = new RequestDataPage(raw);
                    break;
                case HRPageNumbers.SwimIntervalSummary:
                    dp = new SwimIntervalSummaryPage(raw);
                    break;
            }
            return dp;
        }
    }
}
