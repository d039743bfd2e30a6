using System;
using System.Text;
using System.IO;

namespace PELLERIX.BinaryPCL
{
	/// <summary>
	/// Allows seamless writing and reading of binary message buffers.
	/// </summary>
	/// <remarks>
	/// Supports fragmented reads and combines messages, if they are fragmented or combined, when reading buffers from streams.
	/// </remarks>
	public class BinMsgIO : IDisposable
	{
		string traceString;
		static bool traceOutput;
		const UInt64 MAGICSEQUENCE = 0xEE23D600A55A1437;

		bool disposed = false;
		
		InternStream stream;
		Int16 messageLen = 0;

		public string TraceString { get { return traceString; } }

		public static bool TraceOutput { get { return traceOutput; } set { traceOutput = value; } }

		/// <summary>
		/// Constructor
		/// </summary>
		public BinMsgIO()
		{
			stream = null;
			messageLen = 0;
			traceString = "";
		}

		public BinMsgIO(BinMsgIO msg)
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

				while (rpos < bufLen - seq.Length && !found)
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

					if (!found) // not at start of buffer, move along
					{
						rpos++;
					}
				}


				// pull message length

				MemoryStream ms = new MemoryStream(buf);
				BinaryReader br = new BinaryReader(ms);

				rpos += 8;

				if (bufLen - rpos < 4) // not enough content to look at message length
					return bufLen;

				ms.Position = rpos + 2;
				messageLen = br.ReadInt16();

				br.Dispose();
				ms.Dispose();

				if (messageLen <= 0)
					return bufLen;

				if (stream != null)
					stream.Dispose();
				stream = new InternStream();

				if (bufLen - rpos > messageLen)
				{
					stream.buffer.Write(buf, rpos, messageLen);
				}
				else
				{
					stream.buffer.Write(buf, rpos, bufLen - rpos);
				}

				return bufLen - rpos - messageLen;

			}

			// otherwise fill in stream with fragmented message, or start next message

			else
			{
				// first look for end of current message

				if (stream.buffer.Position < messageLen) // end not found yet
				{
					int bytesToWrite = 0;

					if (stream.buffer.Position + bufLen > messageLen)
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
		/// Resets the read position to 4, so that messages may be read again from the buffer.
		/// </summary>
		/// <remarks>
		/// This would be used to first read the message type to check which message type it is (and so to decode a beyond this point)
		/// and then move the read point back to the start before reading the whole message.
		/// 
		/// Sort-of like putting the current reading 'message' back in the envelope, ready to open again, if the the information in the label is ok.
		/// </remarks>
		public void reset()
		{
			stream.buffer.Position = 4;
		}

		public bool eof()
		{
			if (stream.buffer.Position >= stream.buffer.Length)
				return true;
			return false;
		}

		/// <summary>
		/// Gets the message type identifier of the message as encoded when the writer wrote the message.
		/// </summary>
		/// <remarks>
		/// This is functionally not the best place to put this.  It should be part of some encapsulating data acquisition.  But this was the first method of getting messages and types etc, and core functionality should not be changed for backward compatibility reasons.
		/// </remarks>
		/// 
		/// <returns>Message type identifier.</returns>
		public Int16 getMessageType()
		{
			Int64 pos = stream.buffer.Position;
			stream.buffer.Position = 0;
			Int16 val = stream.br.ReadInt16();
			stream.buffer.Position = pos;
			return val;
		}

		/// <summary>
		/// Gets the message length.
		/// </summary>
		/// <remarks>
		/// This is functionally not the best place to put this.  It should be part of some encapsulating data acquisition.  But this was the first method of getting messages and types etc, and core functionality should not be changed for backward compatibility reasons.
		/// </remarks>
		/// <returns>The message length.</returns>
		public Int16 getMessageLength()
		{
			Int64 pos = stream.buffer.Position;
			stream.buffer.Position = 2;
			Int16 val = stream.br.ReadInt16();
			stream.buffer.Position = pos;
			return val;
		}

		/// <summary>
		/// Gets the next 16-bit integer value in the byte buffer, presumed to be read in the same sequence as it was written.
		/// </summary>
		/// <remarks>
		/// If the next value to be read is not a 16-bit integer value, this function will read gibberish at best.
		/// 
		/// Make sure you check eof() before you read any data!
		/// </remarks>
		/// <returns>16-bit integer value.</returns>
		public Int16 getShortValue()
		{
			if (stream.buffer.Position + 2 <= messageLen)
				return stream.br.ReadInt16();
			return 0;
		}

		/// <summary>
		/// Gets the next 32-bit integer value in the byte buffer, presumed to be read in the same sequence as it was written.
		/// </summary>
		/// <remarks>
		/// If the next value to be read is not a 32-bit integer value, this function will read gibberish at best.
		/// 
		/// Make sure you check eof() before you read any data!
		/// </remarks>
		/// <returns>32-bit integer value.</returns>
		public Int32 getIntValue()
		{
			if (stream.buffer.Position + 4 <= messageLen)
				return stream.br.ReadInt32();
			return 0;
		}

		/// <summary>
		/// Gets the next 32-bit IEEE 754 floating point value in the byte buffer, presumed to be read in the same sequence as it was written.
		/// </summary>
		/// <remarks>
		/// If the next value to be read is not a 32-bit floating point value, this function will read gibberish at best.
		/// 
		/// Make sure you check eof() before you read any data!
		/// </remarks>
		/// <returns>32-bit IEEE 754 floating point value</returns>
		public float getFloatValue()
		{
			if (stream.buffer.Position + 4 <= messageLen)
				return stream.br.ReadSingle();
			return 0;
		}

		/// <summary>
		/// Gets the next 64-bit IEEE 754 floating point value in the byte buffer, presumed to be read in the same sequence as it was written.
		/// </summary>
		/// <remarks>
		/// If the next value to be read is not a 64-bit floating point value, this function will read gibberish at best.
		/// 
		/// Make sure you check eof() before you read any data!
		/// </remarks>
		/// <returns>64-bit IEEE 754 floating point value</returns>
		public double getDoubleValue()
		{
			if (stream.buffer.Position + 8 <= messageLen)
				return stream.br.ReadDouble();
			return 0;
		}

		/// <summary>
		/// Gets the next string value in the byte buffer, presumed to be read in the same sequence as it was written.
		/// </summary>
		/// <remarks>
		/// If the next value to be read is not a string value, this function will read gibberish at best.
		/// 
		/// Make sure you check eof() before you read any data!
		/// </remarks>
		/// <returns>A string value</returns>
		public string getStringValue()
		{
			if (stream.buffer.Position + 2 <= messageLen)
			{
				Int16 strLen = stream.br.ReadInt16();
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

		/// <summary>
		/// Gets the next boolean value in the byte buffer, presumed to be read in the same sequence as it was written.
		/// </summary>
		/// <remarks>
		/// If the next value to be read is not a boolean value, this function will read gibberish at best.
		/// 
		/// Make sure you check eof() before you read any data!
		/// </remarks>
		/// <returns>True/False</returns>
		public bool getBoolValue()
		{
			if(stream.buffer.Position + 1 <= messageLen)
				return stream.br.ReadBoolean();
			return false;
		}

		/// <summary>
		/// Gets the next byte (8-bit unsigned integer) value in the byte buffer, presumed to be read in the same sequence as it was written.
		/// </summary>
		/// <remarks>
		/// If the next value to be read is not a 8-bit unsigned integer value, this function will read gibberish at best.
		/// 
		/// Make sure you check eof() before you read any data!
		/// </remarks>
		/// <returns>8-bit unsigned integer value.</returns>
		public byte getByteValue()
		{
			if (stream.buffer.Position + 1 <= messageLen)
				return stream.br.ReadByte();
			return 0;
		}

		public Int16 getBlobLength()
		{
			Int64 pos = stream.buffer.Position;
			Int16 len = getShortValue();
			stream.buffer.Position = pos;
			return len;
		}

		/// <summary>
		/// Gets the next byte blob.
		/// </summary>
		/// <remarks>
		/// This is used to retrieve a generalised chunk of binary data such as an image.
		/// 
		/// The length of the chunk comes first, followed by the chunk itself.
		///         messy, i know...
		/// 
		/// If the next value to be read is not a byte blob (and length), this function will read gibberish at best.
		/// 
		/// Make sure you check eof() before you read any data!
		/// 
		/// </remarks>
		/// <returns>Byte array, the byte blob.</returns>
		public byte[] getBlobValue()
		{
			if (stream.buffer.Position + 2 <= messageLen)
			{
				int valLen = getShortValue();

				if (valLen < 0 || stream.buffer.Position + valLen > messageLen)
					return null;

				byte[] val = new byte[valLen];

				stream.buffer.Read(val, 0, valLen);
				return val;
			}

			return null;
		}

		/// <summary>
		/// Gets the next 64-bit integer value in the byte buffer, presumed to be read in the same sequence as it was written.
		/// </summary>
		/// <remarks>
		/// If the next value to be read is not a 64-bit long integer, this function will read gibberish at best.
		/// 
		/// Make sure you check eof() before you read any data!
		/// </remarks>
		/// <returns>64-bit integer value.</returns>
		public Int64 getInt64Value()
		{
			if (stream.buffer.Position + 8 <= messageLen)
				return stream.br.ReadInt64();
			return 0;
		}

		/// <summary>
		/// Gets the next unsigned 64-bit integer value in the byte buffer, presumed to be read in the same sequence as it was written.
		/// </summary>
		/// <remarks>
		/// If the next value to be read is not a unsigned 64-bit long integer, this function will read gibberish at best.
		/// 
		/// Make sure you check eof() before you read any data!
		/// </remarks>
		/// <returns>64-bit integer value.</returns>
		public UInt64 getUInt64Value()
		{
			if (stream.buffer.Position + 8 <= messageLen)
				return stream.br.ReadUInt64();
			return 0;
		}

		/// <summary>
		/// Gets the next BinMsgIO value in the byte buffer, presumed to be read in the same sequence as it was written.
		/// </summary>
		/// <remarks>
		/// If the next value to be read is not a BinMsgIO Object (and length), this function will read gibberish at best.
		/// 
		/// Make sure you check eof() before you read any data!
		/// </remarks>
		/// <returns>BinMsgIO value.</returns>
		public BinMsgIO getBinMsgIOValue()
		{
			BinMsgIO val = new BinMsgIO();
			int valLen = getShortValue();

			if (valLen >= 0 && stream.buffer.Position + valLen <= messageLen)
			{
				byte[] blob = new byte[valLen];
				stream.buffer.Read(blob, 0, valLen);
				val.setBuffer(blob, valLen);
				
			}

			return val;
		}

		/// <summary>
		/// Allows an object to be constructed as output or other buffer for writing.
		/// </summary>
		/// <remarks>
		/// Must be called before writing begins.
		/// </remarks>
		public void initWriter()
		{
			if (stream != null)
				stream.Dispose();
			
			stream = new InternStream(1024);
			stream.buffer.Position = 4;

			messageLen = 4;
			traceString = "";

		}

		/// <summary>
		/// Writes the message type identifier.
		/// </summary>
		/// <remarks>
		/// This is normally the first value written to a message, so that a reader can safely determine message type on reading the buffer. 
		/// </remarks>
		/// <param name="type">Type identifier, committed to the buffer.</param>
		public void writeMessageType(Int16 type)
		{
			// special case, write at the beginning of the stream!

			Int64 pos = stream.buffer.Position;
			stream.buffer.Position = 0;
			stream.bw.Write(type);

			stream.buffer.Position = pos;

			if (traceOutput)
				traceString = type.ToString();
		}

		/// <summary>
		/// Writes a 16-bit integer value in the byte buffer, which can be read in the same sequence as it was read.
		/// </summary>
		/// <param name="val">16-bit short</param>
		public void writeShortValue(Int16 val)
		{
			stream.bw.Write(val);
			if (traceOutput)
				traceString += "|" + val.ToString();
		}

		/// <summary>
		/// Writes a 32-bit integer value in the byte buffer, which can be read in the same sequence as it was read.
		/// </summary>
		/// <param name="val">32-bit int</param>
		public void writeIntValue(Int32 val)
		{
			stream.bw.Write(val);
			if (traceOutput)
				traceString += "|" + val.ToString();
		}

		/// <summary>
		/// Writes a 32-bit IEEE 754 floating point value in the byte buffer, which can be read in the same sequence as it was read.
		/// </summary>
		/// <param name="val">32-bit Float</param>
		public void writeFloatValue(float val)
		{
			stream.bw.Write(val);
			if (traceOutput)
				traceString += "|" + val.ToString("F2");
		}

		/// <summary>
		/// Writes a 64-bit IEEE 754 floating point value in the byte buffer, which can be read in the same sequence as it was read.
		/// </summary>
		/// <param name="val">64-bit Double</param>
		public void writeDoubleValue(double val)
		{
			stream.bw.Write(val);
			if (traceOutput)
				traceString += "|" + val.ToString("F3");
		}

		/// <summary>
		/// Writes a string value in the byte buffer, which can be read in the same sequence as it was read.
		/// </summary>
		/// <remarks>
		/// Automatically writes the length of the string first, so that the reader knows how far to read when decoding. (message writing/reading subsystem only, generic streaming is dependent on the coder.)
		/// </remarks>
		/// <param name="val">String</param>
		public void writeStringValue(string val)
		{
			Byte[] arr = Encoding.Unicode.GetBytes(val);
			writeShortValue((Int16)arr.Length);
			stream.buffer.Write(arr, 0, Math.Min(arr.Length, 30000));
			if (traceOutput)
				traceString += "|" + val;

		}

		/// <summary>
		/// Writes a boolean value in the byte buffer, which can be read in the same sequence as it was read.
		/// </summary>
		/// <param name="val">Boolean</param>
		public void writeBoolValue(bool val)
		{
			stream.bw.Write(val);
			if (traceOutput)
				traceString += "|" + val.ToString();
		}

		/// <summary>
		/// Writes a byte (8-bit unsigned integer) value in the byte buffer, which can be read in the same sequence as it was read.
		/// </summary>
		/// <param name="val">byte value.</param>
		public void writeByteValue(Byte val)
		{
			stream.bw.Write(val);
		}

		/// <summary>
		/// Writes a blob (array of bytes) value in the byte buffer, which can be read in the same sequence as it was read.
		/// </summary>
		/// <remarks>
		/// Automatically writes the length of the blob array first, so that the reader knows how far to read when decoding. (message writing/reading subsystem only, generic streaming is dependent on the coder.)
		/// </remarks>
		/// <param name="val">Byte array value.</param>
		public void writeBlobValue(Byte[] val)
		{
			writeShortValue((Int16)val.Length);
			stream.buffer.Write(val, 0, val.Length);
			if (traceOutput)
				traceString += "|BLOB";
		}

		/// <summary>
		/// Writes a 64-bit integer value in the byte buffer, which can be read in the same sequence as it was read.
		/// </summary>
		/// <param name="val">64-bit int</param>
		public void writeInt64Value(Int64 val)
		{
			stream.bw.Write(val);
			if (traceOutput)
				traceString += "|" + val.ToString();
		}

		/// <summary>
		/// Writes a unsigned 64-bit integer value in the byte buffer, which can be read in the same sequence as it was read.
		/// </summary>
		/// <param name="val">u64-bit int</param>
		public void writeUInt64Value(UInt64 val)
		{
			stream.bw.Write(val);
			if (traceOutput)
				traceString += "|" + val.ToString();
		}

		/// <summary>
		/// Writes a BinMsgIO value in the byte buffer, which can be read in the same sequence as it was read.
		/// </summary>
		/// <param name="val">BinMsgIO value.</param>
		public void writeBinMsgIOValue(BinMsgIO val)
		{
			Byte[] buf = null;
			int len = val.getBuffer(out buf, false);
			this.writeShortValue((Int16)len);
			stream.buffer.Write(buf, 0, len);
			if (traceOutput)
				traceString += "|{" + val.TraceString + "}";

		}

		/// <summary>
		/// Gets the encapsulated buffer message that has been built up while writing.
		/// </summary>
		/// <param name="buf">The buffer as a byte array stream.</param>
		/// <param name="withMagic">True if the magic sequence to detect the start of a message should be added.</param>
		/// <returns>The length of the message or stream.</returns>
		public int getBuffer(out Byte[] buf, bool withMagic)
		{
			messageLen = (Int16)stream.buffer.Position;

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

		/// <summary>
		/// Sets the buffer to be read as a complete message, byte by byte.
		/// </summary>
		/// <remarks>
		/// Note: Must not send fragmented buffers to setBuffer.  Sending complete buffers of your own making is fine, or if you are keeping track of the bytes yourself.
		/// </remarks>
		/// <param name="buf">The complete message buffer in byte array form.</param>
		/// <param name="len"></param>
		public void setBuffer(Byte[] buf, int len)
		{
			initReader();

			messageLen = (Int16) len;

			if(stream != null)
				stream.Dispose();

			stream = new InternStream();

			stream.buffer.Write(buf, 0, len);
		}

		/// <summary>
		/// Copies the contents of another BinMsgIO obejct into this one for read or some other purpose.
		/// </summary>
		/// <param name="io">The buffer to duplicate.</param>
		void copyObject(BinMsgIO io)
		{
			if(stream != null)
				stream.Dispose();

			stream = new InternStream(io.stream.buffer.ToArray());

			messageLen = io.messageLen;
			stream.buffer.Position = io.stream.buffer.Position;
			traceString = io.traceString;

		}
    }
}
