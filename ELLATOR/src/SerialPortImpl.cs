/*
 * Gives the rest of the program an ISerialPort backed by one ObveRia.SerialPort created in the
 * constructor. Every member forwards straight to that port and converts enum types by numeric
 * cast. It keeps no state of its own, and exceptions from the port pass through unhandled.
 */
using System;
using GARVATRO.Device;

namespace GARVATRO
{
	/// <summary>
	/// Thin adapter over ObveRia.SerialPort that turns its ref parameters into out parameters for
	/// ISerialPort.
	/// </summary>
	public class SerialPortImpl : ISerialPort
	{
        ObveRia.SerialPort _port;

		public SerialPortImpl(string portname, int baudrate, Parity parity, int dataBits, StopBits stopBits)
		{
            // Parity and StopBits are cast by numeric value, so their members must share the
            // underlying numbers of the port's enums.
            _port = new ObveRia.SerialPort(portname, baudrate, (ObveRia.SerialPort.ParityEnum)parity, dataBits, (ObveRia.SerialPort.StopBitsEnum)stopBits);
		}
		
		public bool open(out uint err)
		{
			uint _err = 0;
            // err receives the port's error code; it stays 0 if the port leaves the ref argument
            // unchanged.
            bool rc = _port.Open(ref _err);

			err = _err;

			return rc;
		}

		public void close()
		{
            _port.Close();
		}

		public void Dispose() 
		{
            _port.Dispose();
		}

		public bool isOpen()
		{
            return _port.IsOpen;
		}

		public bool readLine(out String line)
		{
			String _line = "";
			// line starts as an empty string, which is what the caller gets if the port leaves it
			// unchanged.
			bool bres = _port.ReadLine(ref _line);

			line = _line;

			return bres;
		}

		public bool read(ref Byte[] buf, int bytesToRead, out int bytesRead)
		{
			int numRead = 0 ;
            // buf is passed on by ref, so the port may hand back a different array; bytesRead is
            // whatever count the port reports.
            bool bres = _port.Read(ref buf, bytesToRead, ref numRead);

			bytesRead = numRead;

			return bres;
		}

		public bool writeLine(String msg)
		{
            return _port.WriteLine(msg);
		}

		public bool write(String msg)
		{
            return _port.Write(msg);
		}

		public bool readChar(out Byte c)
		{
			byte tmp = 0;
            bool retVal = _port.ReadChar(ref tmp);

			c = tmp;

			return retVal;
		}

		public bool writeBuf(Byte[] buf, int len)
		{
			return _port.WriteBuf(buf, len);
		}

		public void setNewLine(String nl)
		{
            _port.NewLine = nl;
		}

		public String getNewLine()
		{
            return _port.NewLine;
		}

		public String getPortName()
		{
			return _port.PortName;
		}

		public int getBaudrate()
		{
            return _port.Baudrate;
		}

		public Parity getParity()
		{
			// Cast back by numeric value, mirroring the constructor.
			return (Parity)_port.Parity;
		}

		public int getDataBits()
		{
            return _port.DataBits;
		}

		public StopBits getStopBits()
		{
			return (StopBits)_port.StopBits;
		}

		public int GetLastError()
		{
			return _port.GetLastError();
		}

		public uint getReadTimeout()
		{
            return _port.ReadTimeout;
		}

		public void setReadTimeout(uint timeout)
		{
            _port.ReadTimeout = timeout;
		}

		public int GetCommModemStatus(out uint modemStatus)
		{
			uint stat = 0;
			int errz = _port.GetCommModemStatus(ref stat);

			modemStatus = stat;
			
			return errz;
		}

		public int EscapeCommFunction(ExtendedFunctions func)
		{
			// The function is passed as its numeric value, so ExtendedFunctions members must carry
			// the codes the port expects.
			return _port.EscapeCommFunction((uint)func);
		}
	}
}
