// Stand-in for a serial port of the platform (ELLATOR's SerialPortImpl over ObveRia.SerialPort)
// with a simulated device on the other end: every complete line written is answered at once by
// the device, and reads return what is waiting without blocking. A port without a device
// answers nothing.
using System;
using System.Text;
using GARVATRO.Device;

namespace Stubs.Ergometer
{
    public class ErgometerPort : ISerialPort
    {
        private readonly SimulatedErgometer device;
        private readonly string name;
        private readonly bool exists;
        private readonly StringBuilder input = new StringBuilder();
        private readonly StringBuilder output = new StringBuilder();
        private bool opened;

        public ErgometerPort(SimulatedErgometer device, string name, bool exists = true)
        {
            this.device = device;
            this.name = name;
            this.exists = exists;
        }

        public bool open(out uint err)
        {
            opened = exists;
            err = exists ? 0u : 2u;
            return opened;
        }

        public void close()
        {
            opened = false;
        }

        public void Dispose()
        {
            close();
        }

        public bool isOpen()
        {
            return opened;
        }

        public bool write(string msg)
        {
            if (!opened)
                return false;
            lock (output)
            {
                input.Append(msg);
                string text = input.ToString();
                int end;
                while ((end = text.IndexOf('\n')) > -1)
                {
                    string line = text.Substring(0, end).TrimEnd('\r');
                    text = text.Substring(end + 1);
                    if ((device != null) && (line.Length > 0))
                    {
                        output.Append(device.Process(line)).Append("\r\n");
                    }
                }
                input.Clear().Append(text);
            }
            return true;
        }

        public bool writeLine(string msg)
        {
            return write(msg + "\r\n");
        }

        public bool writeBuf(byte[] buf, int len)
        {
            return write(Encoding.ASCII.GetString(buf, 0, len));
        }

        public bool read(ref byte[] buf, int bytesToRead, out int bytesRead)
        {
            lock (output)
            {
                bytesRead = Math.Min(Math.Min(bytesToRead, buf.Length), output.Length);
                byte[] data = Encoding.ASCII.GetBytes(output.ToString(0, bytesRead));
                Array.Copy(data, buf, bytesRead);
                output.Remove(0, bytesRead);
            }
            return opened;
        }

        public bool readChar(out byte c)
        {
            byte[] buf = new byte[1];
            int n;
            read(ref buf, 1, out n);
            c = buf[0];
            return n == 1;
        }

        public string getPortName()
        {
            return name;
        }

        public int GetLastError()
        {
            return 0;
        }

        public void setReadTimeout(uint timeout)
        {
        }

        /// <summary>
        /// No key panel is wired to the status lines.
        /// </summary>
        public int GetCommModemStatus(out uint modemStatus)
        {
            modemStatus = 0;
            return opened ? 1 : 0;
        }

        public int EscapeCommFunction(ExtendedFunctions func)
        {
            return opened ? 1 : 0;
        }
    }
}
