/*
 * Wraps an FE-C payload in a frame with a four-byte header and a trailing XOR checksum, and pulls
 * the eight payload bytes back out of such a frame.
 */
namespace GARVATRO.Device.ANT.FEC
{
    public static class FECinBLE
    {
        public static byte[] Encode(byte[] data)
        {
            // The frame is the payload plus four header bytes plus one checksum byte, and its
            // length byte is the payload length plus one. For example, 8 bytes give a 13-byte
            // frame with length byte 9.
            byte[] retVal = new byte[data.Length + 5];
            //first 4 bytes are headers
            retVal[0] = 0xa4;
            retVal[1] = (byte)(data.Length + 1);
            retVal[2] = 0x4e;
            retVal[3] = 0x05;

            for (int i = 0; i < data.Length; i ++)
            {
                retVal[4 + i] = data[i];
            }
            byte crc = 0;
            // XOR of every byte before the last one, header included.
            for (int i = 0; i < retVal.Length - 1; i++)
            {
                crc ^= retVal[i];
            }
            retVal[retVal.Length - 1] = crc;
            return retVal;
        }
        /// <summary>
        /// Same as "Encode" but "Extended Data messages"
        /// http://www.thisisant.com/resources/fitness-equipment-device-profile/#page_5_6_2_2_7_request_data_page
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] EncodeRequest(byte[] data)
        {
            // Builds the same frame as Encode.
            byte[] retVal = new byte[data.Length + 5];
            //first 4 bytes are headers
            retVal[0] = 0xa4;
            retVal[1] = (byte)(data.Length + 1);
            retVal[2] = 0x4e;
            retVal[3] = 0x05;

            for (int i = 0; i < data.Length; i++)
            {
                retVal[4 + i] = data[i];
            }
            byte crc = 0;
            for (int i = 0; i < retVal.Length - 1; i++)
            {
                crc ^= retVal[i];
            }
            retVal[retVal.Length - 1] = crc;
            return retVal;
        }

        public static byte[] Decode(byte[] data)
        {
            // Copies bytes 4 to 11, where Encode places an 8-byte payload. Extra bytes and the
            // checksum are not read, and an input shorter than 12 bytes throws
            // IndexOutOfRangeException.
            byte[] retVal = new byte[8];
            for (int i = 4; i < 12; i++)
            {
                retVal[i-4] = data[i];
            }
            return retVal;
        }
    }
}
