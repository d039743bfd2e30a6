/*
 * Wraps a Bluetooth serial-profile connection to a paired device as an IBTPort. The constructor
 * resolves the address and the paired device. beginOpen connects in the background and creates the
 * stream, and the read and write methods then work on that stream. Errors are not thrown: methods
 * return false and keep the message in lastExceptionMessage.
 */
using System;
using System.Text;
using InTheHand.Net;
using InTheHand.Net.Sockets;
using System.Net.Sockets;
using InTheHand.Net.Bluetooth;
using GARVATRO.Device;
using BluetoothDeviceInfo = InTheHand.Net.Sockets.BluetoothDeviceInfo;

namespace GARVATRO
{
	public class BTPortImpl : IBTPort
	{
		private BluetoothAddress deviceAddress;
		private BluetoothClient client; 
		private BluetoothDeviceInfo device;
		/// <summary>
		/// Stays null until beginOpen completes a connection; every read and write method goes
		/// through it.
		/// </summary>
		private NetworkStream stream;

		/// <summary>
		/// True while beginOpen is awaiting the connection; callers poll it through isPending.
		/// </summary>
		private bool pending;
		private string lastExceptionMessage;

		public BTPortImpl(ulong btPortAddress)
		{
			lastExceptionMessage = "";
			
			stream = null;
			try
			{
				// client
				client = new BluetoothClient();

				// address
				deviceAddress = new BluetoothAddress(btPortAddress);

				// load device with paired devices
				foreach(BluetoothDeviceInfo dev in client.PairedDevices)
				{
					// When no paired device matches, device stays null and DeviceName returns an
					// empty string.
					if (dev.DeviceAddress.ToUInt64() == btPortAddress)
						device = dev;
				}
			}
			catch (Exception ex)
			{
				lastExceptionMessage = ex.Message;
				System.Diagnostics.Trace.WriteLine("BTPort.BTPort: " + ex.Message);
			}
		}

		public void Dispose()
		{
			if (client != null)
			{
				if (client.Connected)
					client.Close();
				client.Dispose();
			}
		}

		public bool readChar(out byte c)
		{
			c = 0;
			int iRes = -1;

			try
			{
				// Non-blocking: a byte is read only when one is already buffered, so no data gives
				// false rather than a wait.
				if (stream.CanRead && stream.DataAvailable)
				{
					iRes = stream.ReadByte();
				}
			}
			catch (Exception)
			{
				// Any exception, including one from a stream not yet set, gives false without
				// touching lastExceptionMessage.
				return false;
			}

			if (iRes > -1)
			{
				c = (byte)iRes;
				return true;
			}
			
			return false;
		}

		public bool writeBuf(byte[] buf)
		{
			return writeBuf(buf, (int)buf.Length);
		}

		public bool writeBuf(byte[] buf, int len)
		{
			try
			{
				for(int i = 0; i < len; i++)
				{
					// Bytes go out one at a time, so a failure midway leaves the earlier bytes
					// sent while the call returns false.
					stream.WriteByte(buf[i]);
				}
			}
			catch (Exception ex)
			{
				lastExceptionMessage = ex.Message;
				return false;
			}

			return true;
		}

		public bool writeBuf(byte[] buf, int start, int len)
		{
			try
			{
				// Counts from start, e.g. start 3 and len 2 write buf[3] and buf[4].
				for (int i = start; (i-start) < len; i++)
				{
					stream.WriteByte(buf[i]);
				}
			}
			catch (Exception ex)
			{
				lastExceptionMessage = ex.Message;
				return false;
			}

			return true;
		}

		public bool writeLine(String line)
		{
			try
			{
				// The CR LF terminator is added before encoding; ASCII encoding replaces any
				// non-ASCII character with '?'.
				byte[] msgBuffer = Encoding.ASCII.GetBytes(line + "\r\n");

				stream.Write(msgBuffer, 0, msgBuffer.Length);
			}
			catch (Exception ex)
			{
				lastExceptionMessage = ex.Message;
				return false;
			}

			return true;
		}

		public bool write(String line)
		{
			try
			{
				byte[] msgBuffer = Encoding.ASCII.GetBytes(line);

				stream.Write(msgBuffer, 0, msgBuffer.Length);
			}
			catch (Exception ex)
			{
				lastExceptionMessage = ex.Message;
				return false;
			}

			return true;
		}

		public bool isOpen()
		{
			return client != null && client.Connected;
		}

		public bool isPending()
		{
			return pending;
		}

		public void close()
		{
			if (client != null)
				client.Close();
		}

		public void open()
		{
			if (client != null)
				client.Connect(deviceAddress, BluetoothService.SerialPort);
		}

		/// <summary>
		/// Being async void, the call returns at the first await, and callers learn the outcome
		/// only through isPending, isOpen and LastExceptionMessage.
		/// </summary>
		public async void beginOpen()
		{
			if (client == null)
				return;

			pending = true;

			try
			{
				// connect
				await client.ConnectAsync(deviceAddress, BluetoothService.SerialPort);

				// over it
				client.Client.UseOnlyOverlappedIO = true;

				// and stream
				stream = client.GetStream();

				pending = false;
			}
			catch (Exception ex)
			{
				lastExceptionMessage = ex.Message;
				// Cleared on failure as well, so pending being false does not by itself mean the
				// connection succeeded.
				pending = false;
			}
		}

		public string DeviceName
		{
			get
			{
				if (device != null)
					return device.DeviceName;
				return "";
			}
		}

		public string LastExceptionMessage
		{
			get
			{
				return lastExceptionMessage;
			}
		}
	}
}
