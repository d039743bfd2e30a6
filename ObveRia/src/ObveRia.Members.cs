namespace ObveRia
{
	using global::System;
	using global::System.Collections.Generic;

	public partial class AESCoder
	{
		public unsafe AESCoder(string key, string iv)
		{
			PelriRa.AESCoder *ptr = (PelriRa.AESCoder *)NativeModule.@new((ulong)sizeof(PelriRa.AESCoder));
			NativeModule.AESCoderConstruct(ptr, key, iv);
			this.coder = ptr;
		}

		private unsafe void Release()
		{
			if (this.coder != null)
			{
				NativeModule.delete((void *)this.coder, (ulong)sizeof(PelriRa.AESCoder));
				this.coder = null;
			}
		}
	}

	public partial class AESCoder_ECB
	{
		public unsafe AESCoder_ECB(string key, string iv)
		{
			PelriRa.AESCoder_ECB *ptr = (PelriRa.AESCoder_ECB *)NativeModule.@new((ulong)sizeof(PelriRa.AESCoder_ECB));
			NativeModule.AESCoderECBConstruct(ptr, key, iv);
			this.coder = ptr;
		}

		private unsafe void Release()
		{
			if (this.coder != null)
			{
				NativeModule.delete((void *)this.coder, (ulong)sizeof(PelriRa.AESCoder_ECB));
				this.coder = null;
			}
		}
	}

	public partial class Helper
	{
		/// <summary>
		/// Adds the parts of input between delimiters to results and returns how many were added;
		/// with skipEmpty, empty parts are left out.
		/// </summary>
		public static int SplitWString(string input, List<string> results, string delimiter, bool skipEmpty)
		{
			int count = 0;
			foreach (string part in input.Split(delimiter))
			{
				if (!skipEmpty || part.Length > 0)
				{
					results.Add(part);
					count++;
				}
			}
			return count;
		}

		public static string createMD5(string str)
		{
			return NativeModule.createMD5(str);
		}

		public static byte[] createMD5(byte[] buffer)
		{
			return NativeModule.createMD5(buffer);
		}

		public static string createWideMD5(string str)
		{
			return NativeModule.createWideMD5(str);
		}
	}

	public partial class SerialPort
	{
		public unsafe SerialPort(string portName, int baudrate, SerialPort.ParityEnum parity, int dataBits, SerialPort.StopBitsEnum stopBits)
		{
			PelriRa.SerialPort *ptr = (PelriRa.SerialPort *)NativeModule.@new(96UL);
			NativeModule.SerialPortConstruct(ptr, portName, baudrate, (int)parity, dataBits, (int)stopBits);
			this.port = ptr;
		}

		/// <summary>
		/// err is set only when the open fails.
		/// </summary>
		public unsafe bool Open(ref uint err)
		{
			return NativeModule.SerialPortOpen(this.port, ref err);
		}

		public unsafe string PortName
		{
			get
			{
				return NativeModule.SerialPortGetName(this.port);
			}
		}

		public unsafe string NewLine
		{
			get
			{
				return NativeModule.SerialPortGetNewLine(this.port);
			}

			set
			{
				NativeModule.SerialPortSetNewLine(this.port, value);
			}
		}

		public unsafe bool WriteBuf(byte[] buf, int len)
		{
			return NativeModule.SerialPortWriteBuf(this.port, buf, len);
		}

		public unsafe bool Write(string msg)
		{
			return NativeModule.SerialPortWrite(this.port, msg);
		}

		public bool WriteLine(string msg)
		{
			return this.Write(msg + this.NewLine);
		}

		/// <summary>
		/// A null or shorter buf is replaced by a new array of bytesToRead bytes.
		/// </summary>
		public unsafe bool Read(ref byte[] buf, int bytesToRead, ref int bytesRead)
		{
			if (buf == null || buf.Length < bytesToRead)
			{
				buf = new byte[bytesToRead];
			}
			return NativeModule.SerialPortRead(this.port, buf, bytesToRead, ref bytesRead);
		}

		/// <summary>
		/// False at once when no byte has arrived.
		/// </summary>
		public bool ReadChar(ref byte c)
		{
			byte[] buf = new byte[1];
			int n = 0;
			if (this.Read(ref buf, 1, ref n) && n == 1)
			{
				c = buf[0];
				return true;
			}
			return false;
		}

		/// <summary>
		/// Waits up to ReadTimeout for a whole line and returns it without the line end.
		/// </summary>
		public unsafe bool ReadLine(ref string line)
		{
			return NativeModule.SerialPortReadLine(this.port, ref line);
		}

		/// <summary>
		/// Nonzero on success, as the Win32 call; modemStatus holds the MS_*_ON bits.
		/// </summary>
		public unsafe int GetCommModemStatus(ref uint modemStatus)
		{
			return NativeModule.SerialPortGetCommModemStatus(this.port, ref modemStatus);
		}

		/// <summary>
		/// Win32 codes SETRTS/CLRRTS/SETDTR/CLRDTR/SETBREAK/CLRBREAK; nonzero on success.
		/// </summary>
		public unsafe int EscapeCommFunction(uint func)
		{
			return NativeModule.SerialPortEscapeCommFunction(this.port, func);
		}
	}

	public partial class Tracer
	{
		public static void Fail(string msg, string category)
		{
			NativeModule.TracerWrite(Tracer.Category.tcCritical, msg, category);
		}

		public static void Error(string msg, string category)
		{
			NativeModule.TracerWrite(Tracer.Category.tcError, msg, category);
		}

		public static void Warning(string msg, string category)
		{
			NativeModule.TracerWrite(Tracer.Category.tcWarning, msg, category);
		}

		public static void Information(string msg, string category)
		{
			NativeModule.TracerWrite(Tracer.Category.tcInformation, msg, category);
		}
	}
}
