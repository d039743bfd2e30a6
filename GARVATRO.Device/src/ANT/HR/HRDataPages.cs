using System;
using System.Text;
using GARVATRO.Device.ANT.FEC;

namespace GARVATRO.Device.ANT.HR
{
    /// <summary>
    /// Cumulative Operating Time Page Class - decodes and encodes a "data page 1" class.
    /// </summary>
    public class CumulativeOperatingTimePage : HRDataPage
    {
        public CumulativeOperatingTimePage()
            : base()
        { DataPageNumber = (byte)HRPageNumbers.CumulativeOperatingTime; }
        public CumulativeOperatingTimePage(byte[] raw) : base(raw) { }

        private int _CumulativeOperatingTime;
        public int CumulativeOperatingTime
        {
            get { return _CumulativeOperatingTime; }
            set { _CumulativeOperatingTime = value; }
        }


        /// <summary>
        /// Decode the raw array of hr data into typed properties of this page.
        /// </summary>
        /// <param name="raw"></param>
        override public void Decode(byte[] raw)
        {
            DecodeBasePage(raw);

            // Operating time is a 24-bit value in raw[1..3]. The fourth byte is zeroed so that
            // ToUInt32 can read it.
            byte[] temp = new byte[4];
            temp[0] = raw[1];
            temp[1] = raw[2];
            temp[2] = raw[3];
            temp[3] = 0x00;
            _CumulativeOperatingTime = (int)BitConverter.ToUInt32(temp, 0);             // Bytes 1, 2 and 3 (LSB to MSB)
        }

        /// <summary>
        /// Encode the typed properties of this page into raw data array to send to ANT.
        /// </summary>
        /// <returns></returns>
        override public byte[] Encode()
        {
            byte[] raw = new byte[8];
            EncodeBasePage(ref raw);
            // Only the low three bytes are written, so values of 2^24 or more lose their top byte.
            byte[] temp = BitConverter.GetBytes(_CumulativeOperatingTime);
            raw[1] = temp[0];
            raw[2] = temp[1];
            raw[3] = temp[2];
            return raw;
        }
    }

    /// <summary>
    /// ManufacturerInformation Page Class - decodes and encodes a "data page 2" class
    /// </summary>
    public class ManufacturerInformationPage : HRDataPage
    {
        public ManufacturerInformationPage()
            : base()
        { DataPageNumber = (byte)HRPageNumbers.ManufacturerInformation; }
        public ManufacturerInformationPage(byte[] raw) : base(raw) { }

        private byte _ManufacturerID;
        private ushort _SerialNumber;


        public byte ManufacturerID
        {
            get { return _ManufacturerID; }
            set { _ManufacturerID = value; }
        }


        public Manufacturer? ManufacturerEnum
        {
            get 
            { 
                if (Enum.IsDefined(typeof(Manufacturer), (int)ManufacturerID))
                    return (Manufacturer)(int)ManufacturerID;
                else
                    return null;
            }
        }


        public ushort SerialNumber
        {
            get { return _SerialNumber; }
            set { _SerialNumber = value; }
        }


        /// <summary>
        /// Decode a raw array of data into typed properties of this page.
        /// </summary>
        /// <param name="raw"></param>
        override public void Decode(byte[] raw)
        {
            DecodeBasePage(raw);

            _ManufacturerID = raw[1];                 // Byte 1
            // The serial number is a ushort in raw[2..3], low byte first.
            _SerialNumber = BitConverter.ToUInt16(raw, 2); // Bytes 2 and 3 (LSB and MSB)
        }

        /// <summary>
        /// Encode the properties of this page into a raw data array to send out over ant.
        /// </summary>
        /// <returns></returns>
        override public byte[] Encode()
        {
	        byte[] raw = new byte[8];
            EncodeBasePage(ref raw);
            raw[1] = ManufacturerID; 
            byte[] temp = BitConverter.GetBytes(_SerialNumber);
            raw[2] = temp[0];
            raw[3] = temp[1];
            return raw;
        }
    }

    /// <summary>
    /// Product Information Page Class - decodes and encodes a "data page 3" class
    /// </summary>
    public class ProductInformationPage : HRDataPage
    {
        public ProductInformationPage()
            : base()
        { DataPageNumber = (byte)HRPageNumbers.ProductInformation; }
        public ProductInformationPage(byte[] raw) : base(raw) { }

        private byte _HardwareVersion;
        private byte _SoftwareVersion;
        private byte _ModelNumber;


        public byte HardwareVersion
        {
            get { return _HardwareVersion; }
            set { _HardwareVersion = value; }
        }


        public byte SoftwareVersion
        {
            get { return _SoftwareVersion; }
            set { _SoftwareVersion = value; }
        }


        public byte ModelNumber
        {
            get { return _ModelNumber; }
            set { _ModelNumber = value; }
        }


        /// <summary>
        /// Decode a raw array of data into typed properties of this page.
        /// </summary>
        /// <param name="raw"></param>
        override public void Decode(byte[] raw)
        {
	        DecodeBasePage(raw);

            _HardwareVersion = raw[1];
            _SoftwareVersion = raw[2];
            _ModelNumber = raw[3];
        }

        /// <summary>
        /// Encode the properties of this page into a raw data array to send out over ant.
        /// </summary>
        /// <returns></returns>
        override public byte[] Encode()
        {
            byte[] raw = new byte[8];
            EncodeBasePage(ref raw);

            raw[1] = _HardwareVersion;
            raw[2] = _SoftwareVersion;
            raw[3] = _ModelNumber;

            return raw;
        }
    }

    /// <summary>
    /// PreviousHeartBeat Page Class - decodes and encodes a "data page 4" class
    /// </summary>
    public class PreviousHeartBeatPage : HRDataPage
    {
        public PreviousHeartBeatPage() 
            : base()
        { DataPageNumber = (byte)HRPageNumbers.PreviousHeartBeat; }
        public PreviousHeartBeatPage(byte[] raw): base(raw) { }

        private byte _ManufacturerSpecific;
        private double _PreviousHeartBeatEventTime;


        public byte ManufacturerSpecific
        {
            get { return _ManufacturerSpecific; }
            set { _ManufacturerSpecific = value; }
        }


        public double PreviousHeartBeatEventTime
        {
            get { return _PreviousHeartBeatEventTime; }
            set { _PreviousHeartBeatEventTime = value; }
        }


        /// <summary>
        /// Decode a raw array of data into typed properties of this page.
        /// </summary>
        /// <param name="raw"></param>
        override public void Decode(byte[] raw)
        {
            DecodeBasePage(raw);

            _ManufacturerSpecific = raw[1];                                    // Byte 1
            // This uses the same 1/1024 s units and 64 s wrap as HeartBeatEventTime.
            _PreviousHeartBeatEventTime = (BitConverter.ToUInt16(raw, 2)/1024d); // Byte 2 and 3 (LSB and MSB)
        }

        /// <summary>
        /// Encode the properties of this page into a raw data array to send out over ant.
        /// </summary>
        /// <returns></returns>
        override public byte[] Encode()
        {
            byte[] raw = new byte[8];
            EncodeBasePage(ref raw);

            raw[1] = _ManufacturerSpecific;
            byte[] temp = BitConverter.GetBytes((ushort)(_PreviousHeartBeatEventTime * 1024d));
            raw[2] = temp[0];
            raw[3] = temp[1];

            return raw;
        }
    }

    /// <summary>
    /// SwimIntervalSummary Page Class - decodes and encodes a "data page 0x05" class
    /// </summary>
    public class SwimIntervalSummaryPage : HRDataPage
    {
        public SwimIntervalSummaryPage()
            : base()
        { DataPageNumber = (byte)HRPageNumbers.SwimIntervalSummary; }
        public SwimIntervalSummaryPage(byte[] raw) : base(raw) { }

        private byte _IntervalAverageHeartRate;
        private byte _IntervalMaximumHeartRate;
        private byte _SessionAverageHeartRate;


        public byte IntervalAverageHeartRate
        {
            get { return _IntervalAverageHeartRate; }
            set { _IntervalAverageHeartRate = value; }
        }


        public byte IntervalMaximumHeartRate
        {
            get { return _IntervalMaximumHeartRate; }
            set { _IntervalMaximumHeartRate = value; }
        }


        public byte SessionAverageHeartRate
        {
            get { return _SessionAverageHeartRate; }
            set { _SessionAverageHeartRate = value; }
        }


        /// <summary>
        /// Decode a raw array of data into typed properties of this page.
        /// </summary>
        /// <param name="raw"></param>
        override public void Decode(byte[] raw)
        {
            DecodeBasePage(raw);

            _IntervalAverageHeartRate = raw[1];
            _IntervalMaximumHeartRate = raw[2];
            _SessionAverageHeartRate = raw[3];
        }

        /// <summary>
        /// Encode the properties of this page into a raw data array to send out over ant.
        /// </summary>
        /// <returns></returns>
        override public byte[] Encode()
        {
            byte[] raw = new byte[8];
            EncodeBasePage(ref raw);

            raw[1] = _IntervalAverageHeartRate;
            raw[2] = _IntervalMaximumHeartRate;
            raw[3] = _SessionAverageHeartRate;

            return raw;
        }
    }

    /// <summary>
    /// Capabilities Page Class - decodes and encodes a "data page 0x06" class.
    /// </summary>
    public class CapabilitiesPage : HRDataPage
    {
        public CapabilitiesPage() : base() { DataPageNumber = (byte)HRPageNumbers.Capabilities; }
        public CapabilitiesPage(byte[] raw) : base(raw) { }

        private byte _FeaturesSupported;
        private byte _FeaturesEnabled;


        public byte FeaturesSupported
        {
            get { return _FeaturesSupported; }
            set { _FeaturesSupported = value; }
        }


        public byte FeaturesEnabled
        {
            get { return _FeaturesEnabled; }
            set { _FeaturesEnabled = value; }
        }


        /// <summary>
        /// Each flag setter clears its own bit and then adds it back if true, leaving the other
        /// bits unchanged.
        /// </summary>
        public bool ExtendedRunningFeaturesSupported
        {
            get { return (FeaturesSupported & 0x01) == 0x01; }
            set { _FeaturesSupported = (byte)((_FeaturesSupported & 0xFE) + (value ? 0x01 : 0x00)); }
        }


        public bool ExtendedCyclingFeaturesSupported
        {
            get { return (FeaturesSupported & 0x02) == 0x02; }
            set { _FeaturesSupported = (byte)((_FeaturesSupported & 0xFD) + (value ? 0x02 : 0x00)); }
        }


        public bool ExtendedSwimmingFeaturesSupported
        {
            get { return (_FeaturesSupported & 0x04) == 0x04; }
            set { _FeaturesSupported = (byte)((_FeaturesSupported & 0xFB) + (value ? 0x04 : 0x00)); }
        }


        public bool ExtendedRunningFeaturesEnabled
        {
            get { return (_FeaturesEnabled & 0x01) == 0x01; }
            set { _FeaturesEnabled = (byte)((_FeaturesEnabled & 0xFE) + (value ? 0x01 : 0x00)); }
        }


        public bool ExtendedCyclingFeaturesEnabled
        {
            get { return (_FeaturesEnabled & 0x02) == 0x02; }
            set { _FeaturesEnabled = (byte)((_FeaturesEnabled & 0xFD) + (value ? 0x02 : 0x00)); }
        }


        public bool ExtendedSwimmingFeaturesEnabled
        {
            get { return (_FeaturesEnabled & 0x04) == 0x04; }
            set { _FeaturesEnabled = (byte)((_FeaturesEnabled & 0xFB) + (value ? 0x04 : 0x00)); }
        }


        /// <summary>
        /// Decode a raw array of data into typed properties of this page.
        /// </summary>
        /// <param name="raw"></param>
        override public void Decode(byte[] raw)
        {
            DecodeBasePage(raw); // Decode the base class properties

            // raw[1] is not read. Encode writes it as 0xFF.
            _FeaturesSupported = raw[2];
            _FeaturesEnabled = raw[3];
        }

        /// <summary>
        /// Encode the properties of this page into a raw data array to send out over ant.
        /// </summary>
        /// <returns></returns>
        override public byte[] Encode()
        {
	        byte[] raw = new byte[8];

            EncodeBasePage(ref raw);

            raw[1] = 0xFF;
            raw[2] = _FeaturesSupported;
            raw[3] = _FeaturesEnabled;

	        return raw;
        }
    }

    /// <summary>
    /// BatteryStatus Page Class - decodes and encodes a "data page 0x07" class
    /// </summary>
    public class BatteryStatusPage : HRDataPage
    {
        public BatteryStatusPage() : base() { DataPageNumber = (byte)HRPageNumbers.BatteryStatus; }
        public BatteryStatusPage(byte[] raw) : base(raw) { }

        private byte _BatteryLevel;
        private byte _FractionalBatteryVoltage;
        private byte _DesciptiveBitField;


        public byte BatteryLevel
        {
            get { return _BatteryLevel; }
            set { _BatteryLevel = value; }
        }


        public byte FractionalBatteryVoltage
        {
            get { return _FractionalBatteryVoltage; }
            set { _FractionalBatteryVoltage = value; }
        }


        public byte DesciptiveBitField
        {
            get { return _DesciptiveBitField; }
            set { _DesciptiveBitField = value; }
        }

        /// <summary>
        /// The coarse voltage is the low nibble of the descriptive byte.
        /// </summary>
        public byte CoarseBatteryVoltage
        {
            get { return (byte)(_DesciptiveBitField & 0x0F); }
            set { _DesciptiveBitField = (byte)((_DesciptiveBitField & 0xF0) + value); }
        }

        /// <summary>
        /// The status is bits 4-6. The setter keeps bit 7 and the low nibble by masking with 0x8F.
        /// </summary>
        public BatteryStatus BatteryStatus
        {
            get { return (BatteryStatus)((_DesciptiveBitField & 0x70)>>4); }
            set { _DesciptiveBitField = (byte)((_DesciptiveBitField & 0x8F) + ((int)value << 4)); }
        }


        /// <summary>
        /// Decode a raw array of data into typed properties of this page.
        /// </summary>
        /// <param name="raw"></param>
        override public void Decode(byte[] raw)
        {
            DecodeBasePage(raw); // Decodes the base class properties
            _BatteryLevel = raw[1];
            _FractionalBatteryVoltage = raw[2];
            _DesciptiveBitField = raw[3];
        }

        /// <summary>
        /// Encode the properties of this page into a raw data array to send out over ant.
        /// </summary>
        /// <returns></returns>
        override public byte[] Encode()
        {
            byte[] raw = new byte[8];
            EncodeBasePage(ref raw);
            raw[1] = _BatteryLevel;
            raw[2] = _FractionalBatteryVoltage;
            raw[3] = _DesciptiveBitField;
            return raw;
        }
    }
}
