using System;

namespace GARVATRO.ZalvevexIF
{
    /// <summary>
    /// Frames of the packet protocol: STX, the message (two ID bytes, sub type, payload length
    /// high and low byte, payload) and its Kermit CRC16 low byte first, ETX. A message or CRC byte
    /// equal to STX, ETX or DLE is sent as DLE followed by the byte.
    /// </summary>
    class Packet
    {
        private Kermit _kermit = new Kermit();
        private byte[] inPacket = new byte[VALUES.MAX_PACKET_SIZE];
        private int inLen;
        private bool inFrame;
        private bool inEscape;
        private byte[] outPacket = new byte[VALUES.MAX_PACKET_SIZE];
        private int outLen;

        public Kermit kermit()
        {
            return _kermit;
        }

        /// <summary>
        /// Drops a partly received frame.
        /// </summary>
        public void clear()
        {
            inLen = 0;
            inFrame = false;
            inEscape = false;
        }

        /// <summary>
        /// Feeds one received byte. Returns 1 when a frame with a correct CRC is complete, 2 when a
        /// frame ended with a wrong CRC or was too long, and 0 otherwise.
        /// </summary>
        public byte processPacketChar(byte c)
        {
            if (!inFrame)
            {
                if (c == VALUES.STX)
                {
                    inFrame = true;
                    inEscape = false;
                    inLen = 0;
                }
                return 0;
            }
            if (inEscape)
            {
                inEscape = false;
            }
            else if (c == VALUES.DLE)
            {
                inEscape = true;
                return 0;
            }
            else if (c == VALUES.STX)
            {
                inLen = 0;
                return 0;
            }
            else if (c == VALUES.ETX)
            {
                inFrame = false;
                if (inLen < (int)MSGIDX.MSGIDX_PAYLOAD + 2)
                {
                    return 2;
                }
                _kermit.resetPacketRxCrc16();
                for (int i = 0; i < inLen - 2; i++)
                {
                    _kermit.doPacketRxCrc16(inPacket[i]);
                }
                uint crc = (uint)(inPacket[inLen - 2] + (inPacket[inLen - 1] << 8));
                inLen -= 2;
                return (byte)((crc == _kermit.getPacketRxCrc16()) ? 1 : 2);
            }
            if (inLen >= inPacket.Length)
            {
                inFrame = false;
                return 2;
            }
            inPacket[inLen++] = c;
            return 0;
        }

        /// <summary>
        /// The message of the last complete frame, without its CRC.
        /// </summary>
        public byte[] getInPacket()
        {
            byte[] res = new byte[inLen];
            Array.Copy(inPacket, res, inLen);
            return res;
        }

        /// <summary>
        /// Starts a message of type id with sub type sub and len payload bytes, all zero.
        /// </summary>
        public void createOutPacketHeader(int id, int sub, int len)
        {
            outLen = (int)MSGIDX.MSGIDX_PAYLOAD + len;
            outPacket = new byte[outLen];
            outPacket[(int)MSGIDX.MSGIDX_ID1] = (byte)((id >> 8) & 0xFF);
            outPacket[(int)MSGIDX.MSGIDX_ID2] = (byte)(id & 0xFF);
            outPacket[(int)MSGIDX.MSGIDX_SUB] = (byte)sub;
            outPacket[(int)MSGIDX.MSGIDX_PL1] = (byte)((len >> 8) & 0xFF);
            outPacket[(int)MSGIDX.MSGIDX_PL2] = (byte)(len & 0xFF);
        }

        public byte[] getOutPacket()
        {
            return outPacket;
        }

        public void setOutPacket(byte[] data)
        {
            outPacket = data;
            outLen = data.Length;
        }

        /// <summary>
        /// The framed message ready to send; len is the number of bytes to write.
        /// </summary>
        public byte[] sendPacket(out int len)
        {
            byte[] frame = new byte[2 * (outLen + 2) + 2];
            int n = 0;
            frame[n++] = VALUES.STX;
            _kermit.resetPacketTxCrc16();
            for (int i = 0; i < outLen; i++)
            {
                _kermit.doPacketTxCrc16(outPacket[i]);
                n = putEscaped(frame, n, outPacket[i]);
            }
            uint crc = _kermit.getPacketTxCrc16();
            n = putEscaped(frame, n, (byte)(crc & 0xFF));
            n = putEscaped(frame, n, (byte)((crc >> 8) & 0xFF));
            frame[n++] = VALUES.ETX;
            len = n;
            return frame;
        }

        private static int putEscaped(byte[] frame, int n, byte b)
        {
            if ((b == VALUES.STX) || (b == VALUES.ETX) || (b == VALUES.DLE))
            {
                frame[n++] = VALUES.DLE;
            }
            frame[n++] = b;
            return n;
        }
    }
}
