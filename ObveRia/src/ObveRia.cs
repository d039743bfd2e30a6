/*
 * Wraps objects held as NativeModule pointers in managed classes: AES coders in two modes, Base64
 * and ZLib coder handles, a serial port, and static tracing and helper calls. Encrypt and Decrypt
 * copy the caller's bytes into a native buffer, run the native coder, free that buffer, copy count
 * bytes of the result into a new managed array, and then free the native result. The disposable
 * classes follow the Dispose(bool) pattern: Dispose(true) releases native memory, and
 * GC.SuppressFinalize then skips finalization. Serial port names come from the Windows registry
 * rather than from the native module. Defining TRACE keeps the Trace.WriteLine calls compiled in,
 * because those methods are conditional on that symbol.
 */
#define TRACE

namespace ObveRia
{
	using global::System;
	using global::System.Collections.Generic;
	using global::System.Diagnostics;
	using global::System.Runtime.CompilerServices;
	using global::System.Runtime.ConstrainedExecution;
	using global::System.Runtime.InteropServices;

	public partial class AESCoder : IDisposable
	{
		/// <summary>
		/// The result array has exactly count bytes, because copyBytePointer is given count rather
		/// than a length reported by the native call. For example, Encrypt(data, 4, 32) encrypts
		/// data[4..35] and returns 32 bytes.
		/// </summary>
		public unsafe byte[] Encrypt(byte[] data, int offset, int count)
		{
			// Copying the slice into native memory means the native coder never touches the
			// managed array, which the garbage collector may move.
			byte *origBytes = NativeModule.copyByteArray(data, offset, count);
			// count is cast to uint, so a negative count becomes a very large value; callers
			// should keep count non-negative and offset + count within data.
			byte *bytes = NativeModule.AESCoderEncrypt(coder, origBytes, (uint)count);
			NativeModule.delete((void *)origBytes, 1UL);
			byte[] encData = NativeModule.copyBytePointer(bytes, count);
			// The native result is freed only after its bytes are copied into encData; swapping
			// these two steps would read freed memory.
			NativeModule.delete((void *)bytes, 1UL);
			return encData;
		}

		public byte[] Encrypt(byte[] data)
		{
			// Covers the whole array; a null data throws at data.Length before any native call.
			return this.Encrypt(data, 0, data.Length);
		}

		/// <summary>
		/// Mirrors Encrypt through the native decrypt routine, and the output length again equals
		/// count.
		/// </summary>
		public unsafe byte[] Decrypt(byte[] cipherText, int offset, int count)
		{
			byte *origBytes = NativeModule.copyByteArray(cipherText, offset, count);
			byte *bytes = NativeModule.AESCoderDecrypt(coder, origBytes, (uint)count);
			NativeModule.delete((void *)origBytes, 1UL);
			byte[] decData = NativeModule.copyBytePointer(bytes, count);
			NativeModule.delete((void *)bytes, 1UL);
			return decData;
		}

		public byte[] Decrypt(byte[] cipherText)
		{
			return this.Decrypt(cipherText, 0, cipherText.Length);
		}

		/// <summary>
		/// Only the Dispose() path passes true; with disposing false this method does nothing.
		/// </summary>
		protected unsafe virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.Release();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private unsafe PelriRa.AESCoder *coder;
	}

	public partial class AESCoder_ECB : IDisposable
	{
		/// <summary>
		/// Uses the same copy, call, free and copy-back sequence as AESCoder.Encrypt, but through
		/// the ECB coder handle.
		/// </summary>
		public unsafe byte[] Encrypt(byte[] data, int offset, int count)
		{
			byte *origBytes = NativeModule.copyByteArray(data, offset, count);
			byte *bytes = NativeModule.AESCoderECBEncrypt(coder, origBytes, (uint)count);
			NativeModule.delete((void *)origBytes, 1UL);
			byte[] encData = NativeModule.copyBytePointer(bytes, count);
			NativeModule.delete((void *)bytes, 1UL);
			return encData;
		}

		public byte[] Encrypt(byte[] data)
		{
			return this.Encrypt(data, 0, data.Length);
		}

		public unsafe byte[] Decrypt(byte[] cipherText, int offset, int count)
		{
			byte *origBytes = NativeModule.copyByteArray(cipherText, offset, count);
			byte *bytes = NativeModule.AESCoderECBDecrypt(coder, origBytes, (uint)count);
			NativeModule.delete((void *)origBytes, 1UL);
			byte[] decData = NativeModule.copyBytePointer(bytes, count);
			NativeModule.delete((void *)bytes, 1UL);
			return decData;
		}

		public byte[] Decrypt(byte[] cipherText)
		{
			return this.Decrypt(cipherText, 0, cipherText.Length);
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.Release();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private unsafe PelriRa.AESCoder_ECB *coder;
	}

	public class Base64Coder : IDisposable
	{
		/// <summary>
		/// Native storage is allocated at construction, and this instance owns the pointer until
		/// Dispose.
		/// </summary>
		public unsafe Base64Coder()
		{
			PelriRa.Base64Coder *ptr = (PelriRa.Base64Coder *)NativeModule.@new(1UL);
			this.coder = ptr;
		}

		protected unsafe virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// Nulling the field after delete keeps this instance from holding the freed
				// address.
				NativeModule.delete((void *)this.coder, 1UL);
				this.coder = null;
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private unsafe PelriRa.Base64Coder *coder;
	}

	public partial class Helper
	{
		/// <summary>
		/// Splits with the fourth argument set to true; the overload below also fixes the delimiter
		/// to ";". The count returned comes from the four-argument overload.
		/// </summary>
		public static int SplitWString(string input, List<string> results, string delimiter)
		{
			return SplitWString(input, results, delimiter, true);
		}

		public static int SplitWString(string input, List<string> results)
		{
			return SplitWString(input, results, ";", true);
		}

		/// <summary>
		/// Byte-order reversal is delegated to the native module, with one overload for each
		/// integer width.
		/// </summary>
		public static int swapEndian(int v)
		{
			return NativeModule.swapEndian(v);
		}

		public static uint swapEndian(uint v)
		{
			return NativeModule.swapEndian(v);
		}

		public static short swapEndian(short v)
		{
			return NativeModule.swapEndian(v);
		}

		public static ushort swapEndian(ushort v)
		{
			return NativeModule.swapEndian(v);
		}
	}

	public partial class SerialPort : IDisposable
	{
		/// <summary>
		/// Each read queries the registry afresh and keeps the Port of every entry whose value name
		/// does not start with \DEVICE\BT, ignoring case. For example, "\Device\Serial0"→"COM1" and
		/// "\Device\BtModem0"→"COM5" yield only "COM1".
		/// </summary>
		public static List<string> SerialPorts
		{
			get
			{
				int i = 0;
				List<SerialPort.PortMapping> portMaps = SerialPort.getPortMappings();
				List<string> lPortNames = new List<string>();
				while (i < portMaps.Count)
				{
					try
					{
						// A null Key throws here; the catch logs the error and i still increments,
						// so a bad entry skips only itself.
						if (!portMaps[i].Key.StartsWith("\\DEVICE\\BT", StringComparison.CurrentCultureIgnoreCase))
						{
							lPortNames.Add(portMaps[i].Port);
						}
					}
					catch (Exception e)
					{
						Trace.WriteLine("Common::getSerialPorts: " + e.Message);
					}
					i++;
				}
				return lPortNames;
			}
		}

		/// <summary>
		/// The native destructor runs before the 96-byte block is freed. Setting port to null
		/// afterwards makes a second Release do nothing.
		/// </summary>
		private unsafe void Release()
		{
			PelriRa.SerialPort *ptr = this.port;
			if (ptr != null)
			{
				NativeModule.SerialPortDestruct(ptr);
				NativeModule.delete((void *)ptr, 96UL);
				this.port = null;
			}
		}

		public unsafe void Close()
		{
			// Close does not free the native object; only Dispose does.
			NativeModule.SerialPortClose(this.port);
		}

		public unsafe bool IsOpen
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return NativeModule.SerialPortIsOpen(this.port);
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteBuf(byte[] buf)
		{
			return this.WriteBuf(buf, buf.Length);
		}

		public int GetLastError()
		{
			return (int)NativeModule.GetLastError();
		}

		public unsafe int Baudrate
		{
			get
			{
				return NativeModule.SerialPortGetBaudrate(this.port);
			}
		}

		public unsafe SerialPort.ParityEnum Parity
		{
			get
			{
				// The native integer is cast directly, so 0 maps to pEven and 4 to pSpace;
				// ParityEnum's order must match the native values.
				return (SerialPort.ParityEnum)NativeModule.SerialPortGetParity(this.port);
			}
		}

		public unsafe int DataBits
		{
			get
			{
				return NativeModule.SerialPortGetDataBits(this.port);
			}
		}

		public unsafe SerialPort.StopBitsEnum StopBits
		{
			get
			{
				// Cast by value, as with Parity: 1 gives sbOne and 3 gives sbOnePointFive.
				return (SerialPort.StopBitsEnum)NativeModule.SerialPortGetStopBits(this.port);
			}
		}

		public unsafe uint ReadTimeout
		{
			get
			{
				return NativeModule.SerialPortGetReadTimeout(this.port);
			}

			set
			{
				NativeModule.SerialPortSetReadTimeout(this.port, value);
			}
		}

		/// <summary>
		/// Reads each value under HKLM\HARDWARE\DEVICEMAP\SERIALCOMM and pairs the value name with
		/// its data. Any failure, such as OpenSubKey returning null when the key is absent, is
		/// logged, and the entries collected so far are returned, possibly none.
		/// </summary>
		private static List<SerialPort.PortMapping> getPortMappings()
		{
			Microsoft.Win32.RegistryKey registryKey = null;
			int i = 0;
			string key = null;
			string[] keyNames = null;
			List<SerialPort.PortMapping> getPortMappings = new List<SerialPort.PortMapping>();
			try
			{
				registryKey = Microsoft.Win32.Registry.LocalMachine;
				registryKey = registryKey.OpenSubKey("HARDWARE\\DEVICEMAP\\SERIALCOMM");
				keyNames = registryKey.GetValueNames();
				for (i = 0; i < keyNames.Length; i++)
				{
					key = keyNames[i];
					SerialPort.PortMapping portMapping = default(SerialPort.PortMapping);
					portMapping.Key = key;
					// A value whose data is not a string throws InvalidCastException, which ends
					// the loop through the catch; earlier entries are kept.
					portMapping.Port = (string)registryKey.GetValue(key);
					getPortMappings.Add(portMapping);
				}
				registryKey.Close();
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				Trace.WriteLine("Common::getPortMappings: " + ex2.Message);
			}
			return getPortMappings;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.Release();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private unsafe PelriRa.SerialPort *port;

		/// <summary>
		/// Parity casts the native integer onto these members by declaration order, 0 to 4.
		/// </summary>
		public enum ParityEnum
		{
			pEven,
			pMark,
			pNone,
			pOdd,
			pSpace
		}

		/// <summary>
		/// Key holds the registry value name and Port holds its data, the port name.
		/// </summary>
		private struct PortMapping
		{
			public string Key;

			public string Port;
		}

		public enum StopBitsEnum
		{
			sbNone,
			sbOne,
			sbTwo,
			sbOnePointFive
		}
	}
}

namespace ObveRia
{
	using global::System;
	using global::System.Diagnostics;
	using global::System.Runtime.CompilerServices;
	using global::System.Runtime.ConstrainedExecution;
	using global::System.Runtime.InteropServices;

	public partial class Tracer
	{
		/// <summary>
		/// These calls forward straight to the native tracer, so indent size, indent level and open
		/// state live in native code and are shared by every caller.
		/// </summary>
		public static void setIndentSize(int size)
		{
			NativeModule.TracerSetIndentSize(size);
		}

		public static int getIndentSize()
		{
			return NativeModule.TracerGetIndentSize();
		}

		public static void setIndentLevel(int level)
		{
			NativeModule.TracerSetIndentLevel(level);
		}

		public static int getIndentLevel()
		{
			return NativeModule.TracerGetIndentLevel();
		}

		public static void Open()
		{
			NativeModule.TracerOpen();
		}

		public static void Close()
		{
			NativeModule.TracerClose();
		}

		/// <summary>
		/// The one-argument forms pass an empty second string to the two-argument overloads.
		/// </summary>
		public static void Fail(string msg)
		{
			Tracer.Fail(msg, "");
		}

		public static void Error(string msg)
		{
			Tracer.Error(msg, "");
		}

		public static void Warning(string msg)
		{
			Tracer.Warning(msg, "");
		}

		public static void Information(string msg)
		{
			Tracer.Information(msg, "");
		}

		public enum Category
		{
			tcNoCategory,
			tcCritical,
			tcError,
			tcWarning,
			tcInformation,
			tcResume,
			tcStart,
			tcStop,
			tcSuspend,
			tcTransfer,
			tcVerbose
		}
	}
}

namespace ObveRia
{
	using global::System;
	using global::System.Runtime.CompilerServices;
	using global::System.Runtime.ConstrainedExecution;
	using global::System.Runtime.InteropServices;

	public class ZLibCoder : IDisposable
	{
		public unsafe ZLibCoder()
		{
			// Ownership works as in Base64Coder: the memory is allocated here and freed and nulled
			// in Dispose(true).
			PelriRa.ZLibCoder *ptr = (PelriRa.ZLibCoder *)NativeModule.@new(1UL);
			this.coder = ptr;
		}

		protected unsafe virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				NativeModule.delete((void *)this.coder, 1UL);
				this.coder = null;
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private unsafe PelriRa.ZLibCoder *coder;
	}
}
