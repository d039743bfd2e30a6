namespace GARVATRO.ZalvevexIF
{
	class Kermit
	{
		/// <summary>
		/// Entries hold only 16-bit values; the table stays all zero until initCrcKermit runs, so
		/// updates before that only shift the checksum right.
		/// </summary>
		uint[] crcKermitTab = new uint[256];

		/// <summary>
		/// 33800 is 0x8408, the bit-reversed form of 0x1021, so the table shifts right.
		/// </summary>
		private const int P_KERMIT = 33800;

		private uint txCrc16;
		private uint rxCrc16;

		private uint packetTxCrc16;
		private uint packetRxCrc16;

		public void initCrcKermit()
		{
			for (uint i = 0; i < 256; ++i)
			{
				// Calculate the CRC table using the CRC-CCITT polynomial      
				uint crc = 0;
				uint inchar = i;
				for (uint j = 0; j < 8; ++j)
				{
					// Compares the low bits of checksum and input, which makes each byte feed in
					// least significant bit first.
					if (((crc ^ inchar) & 0x0001) != 0)
					{
						crc = (uint)(((crc >> 1) ^ P_KERMIT));
					}
					else
					{
						crc = (uint)(crc >> 1);
					}
					inchar >>= 1;
				}
				crcKermitTab[i] = (uint)(crc);
			}
		}

		public void resetTxCrc16()
		{
			// Start value is zero and nothing is XORed at the end.
			txCrc16 = (uint)0x00000000;
		}
		public void resetRxCrc16()
		{
			rxCrc16 = (uint)0x00000000;
		}
		public void doTxCrc16(byte data)
		{
			txCrc16 = updateCrcKermit(txCrc16, data);
		}
		public void doRxCrc16(byte data)
		{
			rxCrc16 = updateCrcKermit(rxCrc16, data);
		}
		public uint getTxCrc16()
		{
			// Because there is no Final Xor in the code
			return (txCrc16);
		}

		public uint getRxCrc16()
		{
			// Because there is no Final Xor in the code
			return (rxCrc16);
		}

		public void resetPacketTxCrc16()
		{
			packetTxCrc16 = (uint)0x00000000;
		}
		public void resetPacketRxCrc16()
		{
			packetRxCrc16 = (uint)0x00000000;
		}
		public void doPacketTxCrc16(byte data)
		{
			packetTxCrc16 = updateCrcKermit(packetTxCrc16, data);
		}
		public void doPacketRxCrc16(byte data)
		{
			packetRxCrc16 = updateCrcKermit(packetRxCrc16, data);
		}
		public uint getPacketTxCrc16()
		{
			// Because there is no Final Xor in the code
			return (packetTxCrc16);
		}

		public uint getPacketRxCrc16()
		{
			// Because there is no Final Xor in the code
			return (packetRxCrc16);
		}

		public uint updateCrcKermit(uint crc, byte c)
		{
			uint short_c, tmp;
			short_c = (uint)(0x00FF & c);

			tmp = crc ^ short_c;
			// The top byte becomes zero after the shift, so the result keeps 16 bits.
			crc = (uint)((crc >> 8) ^ (crcKermitTab[(tmp & 0xFF)]));
			return (uint)(crc);
		}
	}
}
