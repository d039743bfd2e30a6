using System;
using System.Text;
using System.IO;

namespace PELLERIX.BinaryPCL
{
    public class BinMsgIOV2 : IDisposable
    {
		const UInt64 MAGICSEQUENCE = 0xEE23D600A55A1437;

		bool disposed = false;

		InternStream stream;
		Int32 messageLen = 0;

        public BinMsgIOV2()
        {
            stream = null;
            messageLen = 0;
        }

		public BinMsgIOV2(BinMsgIOV2 msg)
		{
			stream = null;
			messageLen = 0;
			copyObject(msg);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposed)
				return;

			if(disposing)
			{
				if (stream != null)
					stream.Dispose();
				stream = null;
			}

			disposed = true;
		}

		/// <summary>
		/// Must be called before reading;
		/// </summary>
		public void initReader()
		{
			if(stream != null)
				stream.Dispose();
			stream = null;
			messageLen = 0;
		}

        public int addReaderBuf(byte[] buf, int start, int len)
        {
			if (buf.Length >= start + len && start < buf.Length && start >= 0)
			{
				byte[] istream = new byte[len];
				for (int i = 0; i < len; i++)
				{
					istream[i] = buf[start + i];
				}
				return addReaderBuf(istream);

			}

			return len;
        }

		/// <summary>
		/// Call this to pump bytes into the object, when reading from a byte stream.
		///
		/// fragmentation of buffers is automatically handled.
		///
		/// e.g. System.Stream example:
		///
		/// byte[] buf = new byte[4096];
		///	
		/// while(true)
		/// {
		/// 	if(str.Read(buf, 0, 4096))
		/// 	{
		/// 		obj.addReaderBuf(buf);
		/// 		
		/// 		while(!obj.eof())
		/// 			readMsg(obj.getMessageType());
		/// 	}
		/// }
		///	
		/// </summary>
		/// <param name="buf"></param>
		public int addReaderBuf(byte[] buf)
		{
			int bufLen = buf.Length;

			// no message reader object, need to detect magic sequence
			// and create one, then fill below.

			if (stream == null)
			{
				if (bufLen < 8)
					return bufLen;

				int rpos = 0;

				bool found = false;

				byte[] seq = BitConverter.GetBytes(MAGICSEQUENCE);

				while(rpos < bufLen - seq.Length && !found)
				{
					found = true; // until proven otherwise...
					for (int i = 0; i < seq.Length; i++)
					{
						if (seq[i] != buf[rpos + i])
						{
							found = false;
							break;
						}
					}

					if(!found) // not at start of buffer, move along
					{
						rpos++;
					}
				}


				// pull message length

				MemoryStream ms = new MemoryStream(buf);
				BinaryReader br = new BinaryReader(ms);

				rpos += 8;

				if (bufLen - rpos < 6) // not enough content to look at message length
					return bufLen;

				ms.Position = rpos + 2;
				messageLen = br.ReadInt32();

				br.Dispose();
				ms.Dispose();

				if (messageLen <= 0)
					return bufLen;

				stream = new InternStream();

				if (bufLen - rpos > messageLen)
					stream.buffer.Write(buf, rpos, messageLen);
				else
					stream.buffer.Write(buf, rpos, bufLen - rpos);

				return bufLen - rpos - messageLen;

			}

			// otherwise fill in stream with fragmented message, or start next message

			else
			{
				// first look for end of current message

				if (stream.buffer.Position < messageLen) // end not found yet
				{

					//
					// make sure our stream buf isn't overrunning something virtual - for mobile platforms
					//

					int bytesToWrite = 0;

					if(stream.buffer.Position + bufLen > messageLen)
					{
						bytesToWrite = messageLen - (int) stream.buffer.Position;

						stream.buffer.Write(buf, 0, bytesToWrite);

						return bufLen - bytesToWrite;
					}
					else
					{
						bytesToWrite = bufLen;

						stream.buffer.Write(buf, 0, bytesToWrite);

						return -(messageLen - (int) stream.buffer.Position);
					}
				}
				else // otherwise this must be the start of next msg
				{
					return bufLen;
				}
			}
		}


		/// <summary>
		/// Resets the read position to 6, so that messages may be read again from the buffer.
		/// </summary>
		/// <remarks>
		/// This would be used to first read the message type to check which message type it is (and so to decode a beyond this point)
		/// and then move the read point back to the start before reading the whole message.
		/// 
		/// Sort-of like putting the current reading 'message' back in the envelope, ready to open again, if the the information in the label is ok.
		/// </remarks>
		public void reset()
		{
			stream.buffer.Position = 6;
		}

		public bool eof()
		{
			if (stream.buffer.Position >= stream.buffer.Length)
				return true;
			return false;
		}

		public Int16 getMessageType()
		{
			Int64 pos = stream.buffer.Position;
			stream.buffer.Position = 0;
			Int16 val = stream.br.ReadInt16();
			stream.buffer.Position = pos;
			return val;
		}

		public Int32 getMessageLength()
		{
			Int64 pos = stream.buffer.Position;
			stream.buffer.Position = 2;
			Int32 val = stream.br.ReadInt32();
			stream.buffer.Position = pos;
			return val;
		}

		public Int16 getShortValue()
		{
			if(stream.buffer.Position + 2 <= messageLen)
				return stream.br.ReadInt16();
			return 0;
		}

		public Int32 getIntValue()
		{
			if (stream.buffer.Position + 4 <= messageLen)
				return stream.br.ReadInt32();
			return 0;
		}

		public float getFloatValue()
		{
			if (stream.buffer.Position + 4 <= messageLen)
				return stream.br.ReadSingle();
			return 0;
		}

		public double getDoubleValue()
		{
			if (stream.buffer.Position + 8 <= messageLen)
				return stream.br.ReadDouble();
			return 0;
		}

		public string getStringValue()
		{
			if (stream.buffer.Position + 4 <= messageLen)
			{
				Int32 strLen = stream.br.ReadInt16();
                if (strLen == -1)
					return null;

				string val = "";

				if (strLen >= 0 && stream.buffer.Position + strLen <= messageLen)
				{
					Byte[] arr = stream.br.ReadBytes(strLen);
					val = Encoding.Unicode.GetString(arr, 0, arr.Length);
				}
				return val;


			}
			return "";
		}

		public bool getBoolValue()
		{
			if (stream.buffer.Position + 1 <= messageLen)
				return stream.br.ReadBoolean();
			return false;
		}

		public byte getByteValue()
		{
			if (stream.buffer.Position + 1 <= messageLen)
				return stream.br.ReadByte();
			return 0;
		}

		public Int32 getBlobLength()
		{
			Int64 pos = stream.buffer.Position;
			Int32 len = getIntValue();
			stream.buffer.Position = pos;
			return len;
		}

		public byte[] getBlobValue()
		{
			if (stream.buffer.Position + 4 <= messageLen)
			{
				int valLen = getIntValue();

                if (valLen == 0)
					return null;

				if (valLen < 0 || stream.buffer.Position + valLen > messageLen)
					return null;

				byte[] val = new byte[valLen];

				stream.buffer.Read(val, 0, valLen);
				return val;
			}

			return null;
		}

		public Int64 getInt64Value()
		{
			if (stream.buffer.Position + 8 <= messageLen)
				return stream.br.ReadInt64();
			return 0;
		}

		public UInt64 getUInt64Value()
		{
			if (stream.buffer.Position + 8 <= messageLen)
				return stream.br.ReadUInt64();
			return 0;
		}

		public BinMsgIOV2 getBinMsgIOValue()
		{
			BinMsgIOV2 val = new BinMsgIOV2();
			int valLen = getShortValue();

			if (valLen >= 0 && stream.buffer.Position + valLen <= messageLen)
			{
				byte[] blob = new byte[valLen];
				stream.buffer.Read(blob, 0, valLen);
				val.setBuffer(blob, valLen);
				
			}

			return val;
		}

		public void initWriter()
		{
			if (stream != null)
				stream.Dispose();

			stream = new InternStream(1024);
			stream.buffer.Position = 6;

			messageLen = 6;

		}

		public void writeMessageType(short type)
		{
			// special case, write at the beginning of the stream!

			long pos = stream.buffer.Position;
			stream.buffer.Position = 0;
			stream.bw.Write(type);

			stream.buffer.Position = pos;
		}

		public void writeShortValue(Int16 val)
		{
			stream.bw.Write(val);
		}

		public void writeIntValue(Int32 val)
		{
			stream.bw.Write(val);
		}

		public void writeFloatValue(float val)
		{
			stream.bw.Write(val);
		}

		public void writeDoubleValue(double val)
		{
			stream.bw.Write(val);
		}

		public void writeStringValue(string val)
		{
			if (val != null)
			{
				Byte[] arr = Encoding.Unicode.GetBytes(val);
				stream.bw.Write((Int16)arr.Length);
				stream.buffer.Write(arr, 0, arr.Length);
			}
			else
			{
                Int16 len = -1;
				stream.bw.Write(len);
			}
		}

		public void writeBoolValue(bool val)
		{
			stream.bw.Write(val);
		}

		public void writeByteValue(Byte val)
		{
			stream.bw.Write(val);
		}

		public void writeBlobValue(Byte[] val)
		{
			writeIntValue(val != null ? val.Length : 0);
			if(val != null)
				stream.buffer.Write(val, 0, val.Length);
		}

		public void writeInt64Value(Int64 val)
		{
			stream.bw.Write(val);
		}

		public void writeUInt64Value(UInt64 val)
		{
			stream.bw.Write(val);
		}

        public void writeBinMsgIOValue(BinMsgIOV2 val, bool delVal = false)
		{
			Byte[] buf = null;
			int len = val.getBuffer(out buf, false);
			this.writeShortValue((Int16)len);
			stream.buffer.Write(buf, 0, len);
            if (delVal)
                val.Dispose();
		}

		public int getBuffer(out Byte[] buf, bool withMagic)
		{
			messageLen = (int)stream.buffer.Position;

			stream.buffer.Position = 2;
			stream.bw.Write(messageLen);

			if (withMagic)
			{
				MemoryStream ms = new MemoryStream();
				BinaryWriter bw = new BinaryWriter(ms);
				bw.Write(MAGICSEQUENCE);

				ms.Write(stream.buffer.ToArray(), 0, messageLen);

				buf = ms.ToArray();

				bw.Dispose();
				ms.Dispose();

				stream.buffer.Position = messageLen;

				return messageLen + 8;
			}

			buf = new byte[messageLen];

			stream.buffer.Position = 0;
			stream.buffer.Read(buf, 0, messageLen);
			stream.buffer.Position = messageLen;
				
			return messageLen;
		}

		public byte[] getBuffer(bool withMagic)
		{
			byte[] buf = null;
			getBuffer(out buf, withMagic);
			return buf;
		}

		public void setBuffer(Byte[] buf, int len)
		{
			initReader();

			messageLen = len;

			stream = new InternStream(buf, len);
		}
		public void setBuffer(Byte[] buf)
		{
			initReader();

			messageLen = buf.Length;


			stream = new InternStream(buf);

		}

		void copyObject(BinMsgIOV2 io)
		{
			if(stream != null)
				stream.Dispose();

			stream = new InternStream(io.stream.buffer.ToArray());

			messageLen = io.messageLen;
			stream.buffer.Position = io.stream.buffer.Position;

		}
    }
}
