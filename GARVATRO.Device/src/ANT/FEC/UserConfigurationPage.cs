/*
 * Converts the user configuration page, which packs user weight, bicycle weight, wheel diameter, a
 * wheel diameter offset and gear ratio into fixed-point fields. The bicycle weight is a 12-bit
 * value split across the high nibble of byte 4 and all of byte 5, sharing byte 4 with the 4-bit
 * offset. The constructor without arguments sets working defaults, and the raw constructor leaves
 * decoding to the base class.
 */
using System;
using System.Text;

namespace GARVATRO.Device.ANT.FEC
{
    public class UserConfigurationPage : FECDataPage
    {
        /// <summary>
        /// Defaults are 75 kg user, 10 kg bicycle, 0.7 m wheel and a gear ratio of 1.
        /// </summary>
        public UserConfigurationPage() : base()
        { 
            DataPageNumber = (byte)FECPageNumbers.FEUserConfiguration;
            UserWeight = 75;
            BicycleWeight = 10;
            BicycleWheelDiameter = 0.7;
            BicycleWheelDiameterOffset = 0;
            GearRatio = 1;
        }
        public UserConfigurationPage(byte[] raw)
            : base(raw) { }

        private double _userWeight;
        public double UserWeight
        {
            get { return _userWeight; }
            set { _userWeight = value; }
        }

        private byte _bicycleWheelDiameterOffset;
        public byte BicycleWheelDiameterOffset
        {
            get { return _bicycleWheelDiameterOffset; }
            set { _bicycleWheelDiameterOffset = value; }
        }

        private double _bicycleWeight;
        public double BicycleWeight
        {
            get { return _bicycleWeight; }
            set { _bicycleWeight = value; }
        }

        private double _bicycleWheelDiameter;
        public double BicycleWheelDiameter
        {
            get { return _bicycleWheelDiameter; }
            set { _bicycleWheelDiameter = value; }
        }

        private double _gearRatio;
        public double GearRatio
        {
            get { return _gearRatio; }
            set { _gearRatio = value; }
        }

        public override void Decode(byte[] raw)
        {
            DataPageNumber = raw[0];

            // User weight is in 0.01 kg steps, so 7500 gives 75.0.
            UserWeight = BitConverter.ToUInt16(raw, 1) * 0.01; // kg
            BicycleWheelDiameterOffset = (byte)(raw[4] & 0x0F);
            // The low nibble of byte 4 is the offset. Weight is byte 5 shifted up four bits plus
            // the high nibble of byte 4: raw[5]=0x0C with high nibble 0x8 gives 200, which is 10.0
            // kg.
            BicycleWeight = (((raw[5] << 4) + ((raw[4] & 0xF0) >> 4)) * 0.05); // kg
            BicycleWheelDiameter = raw[6] * 0.01; // m
            // Gear ratio is in 0.03 steps, so 33 gives 0.99.
            GearRatio = raw[7] * 0.03;
        }
        public override byte[] Encode()
        {
	        byte[] raw = { DataPageNumber, 0, 0, 0, 0, 0, 0, 0 };

            byte[] temp = BitConverter.GetBytes((ushort)Math.Round(UserWeight * 100)); //0.01kg LSB
            raw[1] = temp[0];
            raw[2] = temp[1];
            raw[3] = 0xFF; //Reserved
            // 10 kg times 20 gives 200 (0xC8). Its low nibble 0x8 goes into the high half of byte
            // 4 and 0x0C into byte 5.
            ushort bwTemp = ((ushort)Math.Round(BicycleWeight*20)); //0.05 kg LSB
            // The offset is added into the low nibble, so it must stay within 0 to 15 to leave the
            // weight bits intact.
            raw[4] = (byte)(BicycleWheelDiameterOffset + (byte)((bwTemp & 0x0F)<<4));
            raw[5] = (byte)((bwTemp & 0xFF0)>>4);
            raw[6] = (byte)Math.Round(BicycleWheelDiameter / 0.01); //m LSB
            // The division is cast directly to a byte: the default ratio 1 gives 33.33 and is
            // stored as 33, which decodes to 0.99.
            raw[7] = (byte)(GearRatio / 0.03);

	        return raw;
        }
    }
}
