// The native half of ObveRia (the PelriRa classes and the module functions the managed wrapper
// calls), written in C#: AES through System.Security.Cryptography, the serial port through
// System.IO.Ports, tracing through System.Diagnostics.Trace. Native objects live in unmanaged
// memory from NativeModule.@new; an object that needs managed state keeps a GCHandle to it.

namespace PelriRa
{
	using global::System;
	using global::System.Security.Cryptography;

	/// <summary>
	/// AES in CBC mode. Key and IV come from the constructor's strings, one byte per character:
	/// a key of 32 or more characters gives AES-256 (first 32), 24 to 31 AES-192, anything shorter
	/// AES-128 (zero-padded to 16). The IV is the first 16 characters, zero-padded.
	/// </summary>
	internal unsafe struct AESCoder
	{
		public int keyLength;
		public fixed byte key[32];
		public fixed byte iv[16];
	}

	/// <summary>
	/// AES in ECB mode, key and IV taken as for AESCoder (the IV is only used for a trailing
	/// partial block).
	/// </summary>
	internal unsafe struct AESCoder_ECB
	{
		public int keyLength;
		public fixed byte key[32];
		public fixed byte iv[16];
	}

	internal struct Base64Coder
	{
	}

	internal struct ZLibCoder
	{
	}

	/// <summary>
	/// Holds a GCHandle to the SerialPortState that owns the System.IO.Ports port.
	/// </summary>
	internal struct SerialPort
	{
		public IntPtr state;
	}

	internal sealed class SerialPortState
	{
		public global::System.IO.Ports.SerialPort port;
		public string name;
		public uint readTimeout;
	}

	internal static class AES
	{
		/// <summary>
		/// Whole 16-byte blocks go through CBC or ECB without padding, so the result is as long as
		/// the input. A trailing partial block is XORed with the encryption of the last cipher
		/// block (or of the IV when there is no whole block), which decrypts the same way.
		/// </summary>
		public static byte[] Transform(byte[] key, byte[] iv, byte[] data, bool cbc, bool encrypt)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				int full = data.Length & ~15;
				byte[] result = new byte[data.Length];
				if (full > 0)
				{
					ReadOnlySpan<byte> blocks = new ReadOnlySpan<byte>(data, 0, full);
					byte[] done;
					if (cbc)
					{
						done = encrypt ? aes.EncryptCbc(blocks, iv, PaddingMode.None) : aes.DecryptCbc(blocks, iv, PaddingMode.None);
					}
					else
					{
						done = encrypt ? aes.EncryptEcb(blocks, PaddingMode.None) : aes.DecryptEcb(blocks, PaddingMode.None);
					}
					Buffer.BlockCopy(done, 0, result, 0, full);
				}
				if (full < data.Length)
				{
					byte[] cipherBlocks = encrypt ? result : data;
					ReadOnlySpan<byte> last = (full > 0) ? new ReadOnlySpan<byte>(cipherBlocks, full - 16, 16) : new ReadOnlySpan<byte>(iv);
					byte[] pad = aes.EncryptEcb(last, PaddingMode.None);
					for (int i = full; i < data.Length; i++)
					{
						result[i] = (byte)(data[i] ^ pad[i - full]);
					}
				}
				return result;
			}
		}
	}
}

namespace ObveRia
{
	using global::System;
	using global::System.Buffers.Binary;
	using global::System.Diagnostics;
	using global::System.Runtime.InteropServices;
	using global::System.Security.Cryptography;
	using global::System.Text;
	using Ports = global::System.IO.Ports;

	internal static unsafe class NativeModule
	{
		// Win32 error codes as the native port reported them.
		private const uint ERROR_INVALID_HANDLE = 6;
		private const uint ERROR_GEN_FAILURE = 31;
		private const uint ERROR_SEM_TIMEOUT = 0x461;

		// EscapeCommFunction codes.
		private const uint SETRTS = 3;
		private const uint CLRRTS = 4;
		private const uint SETDTR = 5;
		private const uint CLRDTR = 6;
		private const uint SETBREAK = 8;
		private const uint CLRBREAK = 9;

		// GetCommModemStatus bits.
		private const uint MS_CTS_ON = 0x10;
		private const uint MS_DSR_ON = 0x20;
		private const uint MS_RLSD_ON = 0x80;

		[ThreadStatic]
		private static uint lastError;

		#region memory

		public static void* @new(ulong size)
		{
			return NativeMemory.AllocZeroed((nuint)size);
		}

		public static void delete(void* ptr, ulong size)
		{
			NativeMemory.Free(ptr);
		}

		public static byte* copyByteArray(byte[] data, int offset, int count)
		{
			byte* bytes = (byte*)@new((ulong)Math.Max(count, 1));
			Marshal.Copy(data, offset, (IntPtr)bytes, count);
			return bytes;
		}

		public static byte[] copyBytePointer(byte* bytes, int count)
		{
			byte[] data = new byte[count];
			Marshal.Copy((IntPtr)bytes, data, 0, count);
			return data;
		}

		public static uint GetLastError()
		{
			return lastError;
		}

		#endregion

		#region AES

		/// <summary>
		/// One byte per character; characters above 255 keep their low byte.
		/// </summary>
		private static byte[] narrow(string s)
		{
			return Encoding.Latin1.GetBytes(s);
		}

		private static void setKey(byte* keyField, byte* ivField, int* keyLength, string key, string iv)
		{
			byte[] k = narrow(key);
			byte[] v = narrow(iv);
			*keyLength = (k.Length >= 32) ? 32 : ((k.Length >= 24) ? 24 : 16);
			for (int i = 0; i < 32; i++)
			{
				keyField[i] = (i < *keyLength && i < k.Length) ? k[i] : (byte)0;
			}
			for (int i = 0; i < 16; i++)
			{
				ivField[i] = (i < v.Length) ? v[i] : (byte)0;
			}
		}

		private static byte* transform(byte* keyField, byte* ivField, int keyLength, byte* data, uint count, bool cbc, bool encrypt)
		{
			byte[] result = PelriRa.AES.Transform(copyBytePointer(keyField, keyLength), copyBytePointer(ivField, 16), copyBytePointer(data, (int)count), cbc, encrypt);
			return copyByteArray(result, 0, result.Length);
		}

		public static void AESCoderConstruct(PelriRa.AESCoder* coder, string key, string iv)
		{
			setKey(coder->key, coder->iv, &coder->keyLength, key, iv);
		}

		public static byte* AESCoderEncrypt(PelriRa.AESCoder* coder, byte* data, uint count)
		{
			return transform(coder->key, coder->iv, coder->keyLength, data, count, true, true);
		}

		public static byte* AESCoderDecrypt(PelriRa.AESCoder* coder, byte* data, uint count)
		{
			return transform(coder->key, coder->iv, coder->keyLength, data, count, true, false);
		}

		public static void AESCoderECBConstruct(PelriRa.AESCoder_ECB* coder, string key, string iv)
		{
			setKey(coder->key, coder->iv, &coder->keyLength, key, iv);
		}

		public static byte* AESCoderECBEncrypt(PelriRa.AESCoder_ECB* coder, byte* data, uint count)
		{
			return transform(coder->key, coder->iv, coder->keyLength, data, count, false, true);
		}

		public static byte* AESCoderECBDecrypt(PelriRa.AESCoder_ECB* coder, byte* data, uint count)
		{
			return transform(coder->key, coder->iv, coder->keyLength, data, count, false, false);
		}

		#endregion

		#region Helper

		public static int swapEndian(int v)
		{
			return BinaryPrimitives.ReverseEndianness(v);
		}

		public static uint swapEndian(uint v)
		{
			return BinaryPrimitives.ReverseEndianness(v);
		}

		public static short swapEndian(short v)
		{
			return BinaryPrimitives.ReverseEndianness(v);
		}

		public static ushort swapEndian(ushort v)
		{
			return BinaryPrimitives.ReverseEndianness(v);
		}

		/// <summary>
		/// MD5 of the string's bytes, one byte per character, as 32 lower-case hex digits.
		/// </summary>
		public static string createMD5(string str)
		{
			return Convert.ToHexStringLower(MD5.HashData(narrow(str)));
		}

		public static byte[] createMD5(byte[] buffer)
		{
			return MD5.HashData(buffer);
		}

		/// <summary>
		/// MD5 of the string's UTF-16 (wide) bytes, written as its four 32-bit little-endian words,
		/// eight hex digits each.
		/// </summary>
		public static string createWideMD5(string str)
		{
			byte[] digest = MD5.HashData(Encoding.Unicode.GetBytes(str));
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < 4; i++)
			{
				sb.Append(BinaryPrimitives.ReadUInt32LittleEndian(new ReadOnlySpan<byte>(digest, i * 4, 4)).ToString("x8"));
			}
			return sb.ToString();
		}

		#endregion

		#region SerialPort

		private static PelriRa.SerialPortState state(PelriRa.SerialPort* port)
		{
			return (PelriRa.SerialPortState)GCHandle.FromIntPtr(port->state).Target;
		}

		private static uint errorOf(Exception e)
		{
			// Win32 failures carry their code in the low word of a FACILITY_WIN32 HRESULT.
			if (((uint)e.HResult & 0xFFFF0000) == 0x80070000)
			{
				return (uint)e.HResult & 0xFFFF;
			}
			if (e is TimeoutException)
			{
				return ERROR_SEM_TIMEOUT;
			}
			if (e is InvalidOperationException)
			{
				return ERROR_INVALID_HANDLE;
			}
			return ERROR_GEN_FAILURE;
		}

		private static Ports.Parity toParity(int parity)
		{
			switch ((ObveRia.SerialPort.ParityEnum)parity)
			{
				case ObveRia.SerialPort.ParityEnum.pEven: return Ports.Parity.Even;
				case ObveRia.SerialPort.ParityEnum.pMark: return Ports.Parity.Mark;
				case ObveRia.SerialPort.ParityEnum.pOdd: return Ports.Parity.Odd;
				case ObveRia.SerialPort.ParityEnum.pSpace: return Ports.Parity.Space;
			}
			return Ports.Parity.None;
		}

		/// <summary>
		/// The port opens on first Open. Its name may carry the Win32 device prefix \\.\ (needed
		/// there for COM10 and up); System.IO.Ports takes the bare name, PortName keeps the given
		/// one. Reads return at once with what has arrived; line end is CR LF, text is ASCII.
		/// </summary>
		public static void SerialPortConstruct(PelriRa.SerialPort* port, string name, int baudrate, int parity, int dataBits, int stopBits)
		{
			string portName = name.StartsWith("\\\\.\\", StringComparison.Ordinal) ? name.Substring(4) : name;
			Ports.SerialPort p = new Ports.SerialPort(portName, baudrate, toParity(parity), dataBits);
			if (stopBits != (int)Ports.StopBits.None)
			{
				p.StopBits = (Ports.StopBits)stopBits;
			}
			p.NewLine = "\r\n";
			PelriRa.SerialPortState s = new PelriRa.SerialPortState();
			s.port = p;
			s.name = name;
			port->state = GCHandle.ToIntPtr(GCHandle.Alloc(s));
		}

		public static void SerialPortDestruct(PelriRa.SerialPort* port)
		{
			GCHandle handle = GCHandle.FromIntPtr(port->state);
			((PelriRa.SerialPortState)handle.Target).port.Dispose();
			handle.Free();
			port->state = IntPtr.Zero;
		}

		public static bool SerialPortOpen(PelriRa.SerialPort* port, ref uint err)
		{
			try
			{
				state(port).port.Open();
				return true;
			}
			catch (Exception e)
			{
				err = lastError = errorOf(e);
				Trace.WriteLine("SerialPort::Open: " + e.Message);
				return false;
			}
		}

		public static void SerialPortClose(PelriRa.SerialPort* port)
		{
			state(port).port.Close();
		}

		public static bool SerialPortIsOpen(PelriRa.SerialPort* port)
		{
			return state(port).port.IsOpen;
		}

		public static string SerialPortGetName(PelriRa.SerialPort* port)
		{
			return state(port).name;
		}

		public static string SerialPortGetNewLine(PelriRa.SerialPort* port)
		{
			return state(port).port.NewLine;
		}

		public static void SerialPortSetNewLine(PelriRa.SerialPort* port, string nl)
		{
			state(port).port.NewLine = nl;
		}

		public static int SerialPortGetBaudrate(PelriRa.SerialPort* port)
		{
			return state(port).port.BaudRate;
		}

		public static int SerialPortGetParity(PelriRa.SerialPort* port)
		{
			switch (state(port).port.Parity)
			{
				case Ports.Parity.Even: return (int)ObveRia.SerialPort.ParityEnum.pEven;
				case Ports.Parity.Mark: return (int)ObveRia.SerialPort.ParityEnum.pMark;
				case Ports.Parity.Odd: return (int)ObveRia.SerialPort.ParityEnum.pOdd;
				case Ports.Parity.Space: return (int)ObveRia.SerialPort.ParityEnum.pSpace;
			}
			return (int)ObveRia.SerialPort.ParityEnum.pNone;
		}

		public static int SerialPortGetDataBits(PelriRa.SerialPort* port)
		{
			return state(port).port.DataBits;
		}

		public static int SerialPortGetStopBits(PelriRa.SerialPort* port)
		{
			return (int)state(port).port.StopBits;
		}

		public static uint SerialPortGetReadTimeout(PelriRa.SerialPort* port)
		{
			return state(port).readTimeout;
		}

		/// <summary>
		/// The timeout only bounds ReadLine; values of int.MaxValue and above wait without limit.
		/// </summary>
		public static void SerialPortSetReadTimeout(PelriRa.SerialPort* port, uint timeout)
		{
			PelriRa.SerialPortState s = state(port);
			s.readTimeout = timeout;
			s.port.ReadTimeout = (timeout >= int.MaxValue) ? Ports.SerialPort.InfiniteTimeout : (int)timeout;
		}

		public static bool SerialPortWriteBuf(PelriRa.SerialPort* port, byte[] buf, int len)
		{
			try
			{
				state(port).port.Write(buf, 0, len);
				return true;
			}
			catch (Exception e)
			{
				lastError = errorOf(e);
				return false;
			}
		}

		public static bool SerialPortWrite(PelriRa.SerialPort* port, string msg)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(msg);
			return SerialPortWriteBuf(port, bytes, bytes.Length);
		}

		/// <summary>
		/// Reads what has arrived, at most bytesToRead bytes, without waiting; bytesRead is 0 when
		/// nothing is there.
		/// </summary>
		public static bool SerialPortRead(PelriRa.SerialPort* port, byte[] buf, int bytesToRead, ref int bytesRead)
		{
			try
			{
				Ports.SerialPort p = state(port).port;
				int n = Math.Min(bytesToRead, p.BytesToRead);
				bytesRead = (n > 0) ? p.Read(buf, 0, n) : 0;
				return true;
			}
			catch (Exception e)
			{
				lastError = errorOf(e);
				return false;
			}
		}

		public static bool SerialPortReadLine(PelriRa.SerialPort* port, ref string line)
		{
			try
			{
				line = state(port).port.ReadLine();
				return true;
			}
			catch (Exception e)
			{
				lastError = errorOf(e);
				return false;
			}
		}

		public static int SerialPortGetCommModemStatus(PelriRa.SerialPort* port, ref uint modemStatus)
		{
			try
			{
				Ports.SerialPort p = state(port).port;
				uint stat = 0;
				if (p.CtsHolding) stat |= MS_CTS_ON;
				if (p.DsrHolding) stat |= MS_DSR_ON;
				if (p.CDHolding) stat |= MS_RLSD_ON;
				modemStatus = stat;
				return 1;
			}
			catch (Exception e)
			{
				lastError = errorOf(e);
				return 0;
			}
		}

		public static int SerialPortEscapeCommFunction(PelriRa.SerialPort* port, uint func)
		{
			try
			{
				Ports.SerialPort p = state(port).port;
				switch (func)
				{
					case SETRTS: p.RtsEnable = true; return 1;
					case CLRRTS: p.RtsEnable = false; return 1;
					case SETDTR: p.DtrEnable = true; return 1;
					case CLRDTR: p.DtrEnable = false; return 1;
					case SETBREAK: p.BreakState = true; return 1;
					case CLRBREAK: p.BreakState = false; return 1;
				}
				lastError = ERROR_GEN_FAILURE;
				return 0;
			}
			catch (Exception e)
			{
				lastError = errorOf(e);
				return 0;
			}
		}

		#endregion

		#region Tracer

		public static void TracerOpen()
		{
			Trace.AutoFlush = true;
		}

		public static void TracerClose()
		{
			Trace.Flush();
		}

		public static void TracerSetIndentSize(int size)
		{
			Trace.IndentSize = size;
		}

		public static int TracerGetIndentSize()
		{
			return Trace.IndentSize;
		}

		public static void TracerSetIndentLevel(int level)
		{
			Trace.IndentLevel = level;
		}

		public static int TracerGetIndentLevel()
		{
			return Trace.IndentLevel;
		}

		/// <summary>
		/// One line "Level: message" under the given category (none when empty).
		/// </summary>
		public static void TracerWrite(Tracer.Category level, string msg, string category)
		{
			string text = level.ToString().Substring(2) + ": " + msg;
			if (string.IsNullOrEmpty(category))
			{
				Trace.WriteLine(text);
			}
			else
			{
				Trace.WriteLine(text, category);
			}
		}

		#endregion
	}
}
