/*
 * Packs a color's four 8-bit channels into one 32-bit ARGB value and back, with alpha in the top
 * byte and blue in the lowest.
 */
using System.Xml.Serialization;

namespace GARVATRO.DataModel
{
    public struct CColor
    {
        public byte A;
        public byte R;
        public byte G;
        public byte B;

        public uint ToUInt32()
        {
            return (uint)A << 24 | (uint)R << 16 | (uint)G << 8 | (uint)B;
        }

        /// <summary>
        /// Overwrites all four channels; for example, 0x80FF0000 gives A=128, R=255, G=0, B=0, and
        /// ToUInt32 returns the same value.
        /// </summary>
        public void FromUInt32(uint c)
        {
            A = (byte)((c >> 24) & 0xFF);
            R = (byte)((c >> 16) & 0xFF);
            G = (byte)((c >> 8) & 0xFF);
            B = (byte)((c) & 0xFF);
        }

        public static CColor CreateFromUInt32(uint c)
        {
            CColor color = new CColor();

            color.FromUInt32(c);

            return color;
        }

        public static CColor CreateFromARGB(byte a, byte r, byte g, byte b)
        {
            return new CColor() { A = a, R = r, G = g, B = b };
        }
    }
}
