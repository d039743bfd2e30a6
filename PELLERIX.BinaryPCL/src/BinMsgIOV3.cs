/*
 * Frames binary messages as a 6-byte header followed by payload fields, and writes or parses typed
 * fields in one in-memory buffer: an Int16 type sits at offset 0 and an Int32 length at offset 2.
 * For reading, addReaderBuf scans incoming chunks for the 8-byte magic marker, reads the length
 * from the header and gathers bytes across calls until the message is complete. reset() then moves
 * to the first payload byte, and the get*Value methods consume fields in the order they were
 * written. For writing, initWriter reserves the header, the write*Value methods append fields, and
 * getBuffer puts the length into the header and copies the message out, with the magic in front if
 * asked. Filling, reading and writing all share one stream position and messageLen, so an instance
 * holds one message at a time.
 */
using System;
using System.IO;
using System.Text;

namespace PELLERIX.BinaryPCL
{
	/// <summary>
	/// aus Kompatibilitätsgruenden beibehalten, evtl später flexibleres/dynamischeres Headerformat implementieren
	/// </summary>
	public class BinMsgIOV3 : IDisposable
	{
		private bool disposed = false;

		/// <summary>
		/// Holds the buffer plus a reader and writer over it. It stays null until a message start
		/// is found or a writer or buffer is set, and addReaderBuf treats null as still searching
		/// for the magic.
		/// </summary>
		private InternStream stream = null;
		/// <summary>
		/// Total message size in bytes, including the 6-byte header but not the magic; the getters
		/// refuse to read past it.
		/// </summary>
		private int messageLen = 0;
		private byte[] magic;
		/// <summary>
		/// When true, the header's length field counts only payload bytes, so 6 is added when
		/// parsing and subtracted when producing output.
		/// </summary>
		private bool messageLenOnlyFromData = false;

		public BinMsgIOV3()
		{
			// BinaryWriter stores this value little-endian, and those 8 bytes become the
			// start-of-message marker.
			UInt64 header = 17149988856003559423;
			messageLenOnlyFromData = false;
			this.magic = new byte[8];

			MemoryStream memStr = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(memStr);
			bw.Write(header);
			memStr.Position = 0;
		    memStr.Read(this.magic, 0, 8);
            bw.Dispose();
		    memStr.Dispose();
			
			this.stream = null;
			this.messageLen = 0;
		}

		public byte[] Magic
		{
			get { return this.magic; }
			set { this.magic = value; }
		}

		public bool MessageLenghtOnlyFromData
		{
			get { return this.messageLenOnlyFromData; }
			set { this.messageLenOnlyFromData = value; }
		}

		/// <summary>
		/// Copies the buffer contents, position, length, flag and magic, so the two instances share
		/// no stream.
		/// </summary>
		public BinMsgIOV3(BinMsgIOV3 msg)
		{
			this.stream = null;
			this.messageLen = 0;
			this.copyObject(msg);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The disposed flag makes repeated calls harmless; only the managed path releases the
		/// stream.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (this.disposed)
				return;
			
			if (disposing)
			{
				if (this.stream != null) this.stream.Dispose();

				this.stream = null;
			}

			this.disposed = true;
		}

		/// <summary>
		/// Drops the current stream without disposing it, so the next addReaderBuf starts searching
		/// for the magic again.
		/// </summary>
		public void initReader()
		{
			this.stream = null;
			this.messageLen = 0;
		}

		/// <summary>
		/// Copies buf[start..start+len) into a new array and passes it to the single-array
		/// overload. If the range does not fit inside buf, nothing is consumed and len is returned
		/// as if every byte were left over.
		/// </summary>
		public int addReaderBuf(byte[] buf, int start, int len)
		{
			if (buf.Length >= (start + len) && start < buf.Length && start >= 0)
			{
				byte[] part = new byte[len];
				for(int i = 0; i < len; i++)
				{
					part[i] = buf[start + i];
				}

				return this.addReaderBuf(part);
			}

			return len;
		}

        /// <summary>
        /// Returns a count of zero or more trailing bytes that lie beyond this message, or minus
        /// the number of bytes still missing. Example: a 20-byte chunk with the magic at 0 and a
        /// length of 10 gives i = 8, copies 10 bytes and returns 2. With a length of 30 it copies
        /// 12 and returns -18. Until the magic and a full header are seen, the whole chunk length
        /// is returned.
        /// </summary>
        public int addReaderBuf(byte[] buf)
		{
			int length = buf.Length;
			if (this.stream == null)
			{
				if (length >= this.magic.Length)
				{
					int i = 0;
					bool messageStart = false;

					// If the magic is not found, i ends at length - magic.Length, so the
					// remaining-bytes check below fails and the chunk is reported unused.
					while (i < (length - this.magic.Length) && !messageStart)
					{
						messageStart = true;

						for (int j = 0; j < this.magic.Length; j++)
						{
							if (this.magic[j] != buf[i + j])
							{
								messageStart = false;
								break;
							}
						}

						if (!messageStart) i++;
					}

					MemoryStream memStr = new MemoryStream(buf);
					BinaryReader br = new BinaryReader(memStr);

					// i now points at the message type, where the stored message begins; the magic
					// is not kept.
					i += this.magic.Length;

					// The whole 6-byte header must be in this chunk for the length to be read.
					if((length - i) >= 6)
					{
						memStr.Position = i + 2;

						this.messageLen = br.ReadInt32();
						br.Dispose();
						memStr.Dispose();

						// Rejects negative lengths, and also zero unless the length counts payload
						// only. On rejection the stream stays null and the chunk is returned as
						// unused.
						if(!(this.messageLenOnlyFromData && this.messageLen < 0 || !this.messageLenOnlyFromData && this.messageLen <= 0))
						{
							if (this.messageLenOnlyFromData)
								this.messageLen = this.messageLen + 6;

							this.stream = new InternStream();

							// When the chunk holds more than this message, only the message is
							// copied and the rest is left for the caller.
							if((length - i) > this.messageLen)
							{
								this.stream.buffer.Write(buf, i, (int)this.messageLen);
							}
							else
							{
								this.stream.buffer.Write(buf, i, length - i);
							}

							return length - i - this.messageLen;
						}
						
					}

					return length;
				}
				return length;
			}

			// For continuation chunks the stream position equals the bytes gathered so far, since
			// every Write advances it. Once it reaches messageLen, further chunks are returned
			// unused.
			if (this.stream.buffer.Position < this.messageLen)
			{
				int neededBytes = 0;

				// Example: messageLen 30 with 12 bytes held; a 25-byte chunk copies 18 and returns
				// 7, while a 10-byte chunk is taken whole and returns -8.
				if (this.stream.buffer.Position + length > this.messageLen)
				{
					neededBytes = this.messageLen - (int)this.stream.buffer.Position;
					
					this.stream.buffer.Write(buf, 0, neededBytes);

					return length - neededBytes;
				}
				else
				{
					neededBytes = length;

					this.stream.buffer.Write(buf, 0, neededBytes);

					return -(this.messageLen - (int)this.stream.buffer.Position);
				}		
			}

			return length;
		}

		/// <summary>
		/// Must be called before the getters, because filling and setBuffer leave the position at
		/// the end of the data.
		/// </summary>
		public void reset()
		{
			this.stream.buffer.Position = 6;
		}

		/// <summary>
		/// Compares against the buffer length, not messageLen.
		/// </summary>
		public bool eof()
		{
			if (this.stream.buffer.Position >= this.stream.buffer.Length)
				return true;

			return false;
		}

		/// <summary>
		/// Peeks at offset 0 and restores the position, so it can be called between field reads.
		/// </summary>
		public Int16 getMessageType()
		{
			int readerPos = (int)this.stream.buffer.Position;
			this.stream.buffer.Position = 0;
			Int16 type = this.stream.br.ReadInt16();
			this.stream.buffer.Position = readerPos;
			return type;
		}

		/// <summary>
		/// Reads the header field rather than messageLen, adding 6 when the field counts payload
		/// only.
		/// </summary>
		public int getMessageLength()
		{
			int readerPos = (int)this.stream.buffer.Position;
			this.stream.buffer.Position = 2;
			int msgLen = this.stream.br.ReadInt32();
			this.stream.buffer.Position = readerPos;

			if(this.messageLenOnlyFromData)
				msgLen = msgLen + 6;

			return msgLen;
		}

		/// <summary>
		/// Each fixed-size getter reads only if the value ends within messageLen. Otherwise it
		/// returns a zero default without moving the position.
		/// </summary>
		public Int16 getShortValue()
		{
			if((this.stream.buffer.Position + 2) <= this.messageLen)
				return this.stream.br.ReadInt16();

			return 0;		
		}

		public int getIntValue()
		{
			if ((this.stream.buffer.Position + 4) <= this.messageLen)
				return this.stream.br.ReadInt32();

			return 0;
		}

		public float getFloatValue()
		{
			if ((this.stream.buffer.Position + 4) <= this.messageLen)
				return this.stream.br.ReadSingle();

			return 0f;
		}

		public double getDoubleValue()
		{
			if ((this.stream.buffer.Position + 8) <= this.messageLen)
				return this.stream.br.ReadDouble();

			return 0;
		}


		public string getStringValue()
		{
			return this.getStringValue(true);
		}

		/// <summary>
		/// With a prefix, the text is an Int32 byte count followed by UTF-16 little-endian bytes,
		/// where -1 means null. Any other negative count, or one that overruns messageLen, gives an
		/// empty string after the prefix has been consumed. Without a prefix, the rest of the
		/// message is decoded.
		/// </summary>
		public string getStringValue(bool withLength)
		{
			if (withLength)
			{
				if ((this.stream.buffer.Position + 4) <= this.messageLen)
				{
					int strLen = this.stream.br.ReadInt32();
					if (strLen == -1) return null;

					string str = "";

					if (strLen >= 0 && (this.stream.buffer.Position + strLen) <= this.messageLen)
					{
						byte[] buffer = this.stream.br.ReadBytes((int)strLen);

						str = Encoding.Unicode.GetString(buffer, 0, buffer.Length);
					}
					return str;
				}
			}
			else
			{
				int strLen = this.messageLen - (int)this.stream.buffer.Position;
				byte[] buffer = this.stream.br.ReadBytes((int)strLen);

				return Encoding.Unicode.GetString(buffer, 0, buffer.Length);
			}

			return "";
		}

		public bool getBoolValue()
		{
			if ((this.stream.buffer.Position + 1) <= this.messageLen)
				return this.stream.br.ReadBoolean();

			return false;
		}

		public Byte getByteValue()
		{
			if ((this.stream.buffer.Position + 1) <= this.messageLen)
				return this.stream.br.ReadByte();

			return 0;
		}

		/// <summary>
		/// Peeks at the next blob's Int32 prefix without consuming it; returns 0 when fewer than 4
		/// bytes remain.
		/// </summary>
		public int getBlobLength()
		{
			int readerPos = (int)this.stream.buffer.Position;
			int blobLen = this.getIntValue();
			this.stream.buffer.Position = readerPos;
			return blobLen;
		}

		public byte[] getBlobValue()
		{
			return this.getBlobValue(true);
		}

		/// <summary>
		/// With a prefix it returns null unless both the prefix and the blob fit; without one it
		/// returns every byte up to messageLen.
		/// </summary>
		public byte[] getBlobValue(bool withLength)
		{
			if (withLength)
			{
				if ((this.stream.buffer.Position + 4) <= this.messageLen)
				{
					int blobLen = this.getIntValue();

					if (blobLen >= 0 && (this.stream.buffer.Position + blobLen) <= this.messageLen)
					{
						byte[] blobBuffer = new byte[blobLen];
						this.stream.buffer.Read(blobBuffer, 0, blobLen);
						return blobBuffer;
					}
				}
			}
			else
			{
				int blobLen = this.messageLen - (int)this.stream.buffer.Position;

				byte[] blobBuffer = new byte[blobLen];
				this.stream.buffer.Read(blobBuffer, 0, blobLen);
				return blobBuffer;
			}

			return null;
		}

		public Int64 getInt64Value()
		{
			if ((this.stream.buffer.Position + 8) <= this.messageLen)
				return this.stream.br.ReadInt64();

			return 0;
		}

		public UInt64 getUInt64Value()
		{
			if ((this.stream.buffer.Position + 8) <= this.messageLen)
				return this.stream.br.ReadUInt64();

			return 0;
		}

		/// <summary>
		/// Reads an Int32 size followed by a nested message, header included. The result has the
		/// default magic and flag and needs reset() before reading. If the size does not fit, the
		/// returned instance has no stream.
		/// </summary>
		public BinMsgIOV3 getBinMsgIOValue()
		{
			BinMsgIOV3 value = new BinMsgIOV3();

			int buffLen = this.getIntValue();

			if (buffLen >= 0 && (this.stream.buffer.Position + buffLen) <= this.messageLen)
			{
				byte[] buff = new byte[buffLen];
				this.stream.buffer.Read(buff, 0, buffLen);
				value.setBuffer(buff, buffLen);
			}

			return value;
		}

		/// <summary>
		/// Moves past the 6 header bytes, which writeMessageType and getBuffer fill in later.
		/// </summary>
		public void initWriter()
		{
			if(this.stream != null) this.stream.Dispose();

			this.stream = new InternStream(1024);

			this.stream.buffer.Position = 6;

			this.messageLen = 6;
		}

		/// <summary>
		/// Returns to the current write position afterwards, so the type can be set before or after
		/// the fields.
		/// </summary>
		public void writeMessageType(Int16 type)
		{
			int readerPos = (int)this.stream.buffer.Position;
			this.stream.buffer.Position = 0;
			this.stream.bw.Write(type);
			this.stream.buffer.Position = readerPos;
		}

		public void writeShortValue(Int16 val)
		{
			this.stream.bw.Write(val);
		}

		public void writeIntValue(int val)
		{
			this.stream.bw.Write(val);
		}

		public void writeFloatValue(float val)
		{
			this.stream.bw.Write(val);
		}

		public void writeDoubleValue(double val)
		{
			this.stream.bw.Write(val);
		}

		public void writeStringValue(string val)
		{
			this.writeStringValue(val, true);
		}

		/// <summary>
		/// A null value is written as a -1 count with no bytes, whatever withLength says, and
		/// getStringValue(true) turns it back into null.
		/// </summary>
		public void writeStringValue(string val, bool withLength)
		{
			if (val != null)
			{
				byte[] buff = Encoding.Unicode.GetBytes(val);
				if (withLength)
				{
					this.stream.bw.Write(buff.Length);
				}
				this.stream.buffer.Write(buff, 0, buff.Length);
			}
			else
			{
				Int32 buffLen = -1;
				this.stream.bw.Write(buffLen);
			}
		}

		public void writeBoolValue(bool val)
		{
			this.stream.bw.Write(val);
		}

		public void writeByteValue(Byte val)
		{
			this.stream.bw.Write(val);
		}

		public void writeBlobValue(byte[] val)
		{
			this.writeBlobValue(val, true);
		}

		/// <summary>
		/// Without the prefix, the reader can only take this blob with getBlobValue(false), as the
		/// final field.
		/// </summary>
		public void writeBlobValue(byte[] val, bool withLength)
		{
			if (withLength) 
			{
				this.writeIntValue(val.Length);
			}
			this.stream.buffer.Write(val, 0, val.Length);
		}

		public void writeInt64Value(Int64 val)
		{
			this.stream.bw.Write(val);
		}

		public void writeUInt64Value(UInt64 val)
		{
			this.stream.bw.Write(val);
		}

		public void writeBinMsgIOValue(BinMsgIOV3 val)
		{
			this.writeBinMsgIOValue(val, false);
		}

		/// <summary>
		/// Nests val as an Int32 size followed by its bytes without magic; calling getBuffer on val
		/// also sets the length in val's own header.
		/// </summary>
		public void writeBinMsgIOValue(BinMsgIOV3 val, bool disposeValue)
		{
			byte[] buff = null;
			int buffLen = val.getBuffer(out buff, false);

			this.writeIntValue(buffLen);
			this.stream.buffer.Write(buff, 0, buffLen);

			if (disposeValue)
			{
				val.Dispose();
			}
		}

		/// <summary>
		/// Uses the current position as the end of the message, so call it only after the last
		/// field is written. The length goes into offset 2, and the bytes are copied out with the
		/// magic in front when withMagic is set. Example: 6 header + 10 field bytes return 16, or
		/// 24 with the magic. The position ends at the message end, so writing can continue.
		/// </summary>
		public int getBuffer(out byte[] buf, bool withMagic)
		{
			this.messageLen = (int)this.stream.buffer.Position;

			this.stream.buffer.Position = 2;
			if (this.messageLenOnlyFromData)
			{
				this.stream.bw.Write(this.messageLen - 6);
			}
			else
			{
				this.stream.bw.Write(this.messageLen);
			}

			if (withMagic)
			{
				MemoryStream memStr = new MemoryStream();

				memStr.Write(this.magic, 0, this.magic.Length);
				memStr.Write(this.stream.buffer.ToArray(), 0, this.messageLen);

				buf = memStr.ToArray();

				memStr.Dispose();

				this.stream.buffer.Position = this.messageLen;

				return this.messageLen + 8;
			}
			else
			{
				buf = new byte[this.messageLen];
				this.stream.buffer.Position = 0;
				this.stream.buffer.Read(buf, 0, this.messageLen);

				this.stream.buffer.Position = this.messageLen;

				return this.messageLen;
			}
		}

		/// <summary>
		/// Loads a complete message (header included, no magic) and takes len as messageLen; call
		/// reset() before the getters.
		/// </summary>
		public void setBuffer(byte[] buf, int len)
		{
			this.initReader();

			this.messageLen = len;

			if (this.stream != null) this.stream.Dispose();

			this.stream = new InternStream();

			this.stream.buffer.Write(buf, 0, len);
		}

		/// <summary>
		/// Copies the magic element by element so the two instances do not share that array.
		/// </summary>
		private void copyObject(BinMsgIOV3 io)
		{
			if (this.stream != null) this.stream.Dispose();

			this.stream = new InternStream(io.stream.buffer.ToArray());

			this.messageLen = io.messageLen;

			this.stream.buffer.Position = io.stream.buffer.Position;

			this.messageLenOnlyFromData = io.messageLenOnlyFromData;

			this.magic = new byte[io.magic.Length];
			for (int i = 0; i < io.magic.Length; i++)
			{
				this.magic[i] = io.magic[i];
			}
		}
	}
}
