/*
 * Exercises Win32PlatformImpl and the serial and detection classes from outside, through the same
 * calls the device and online code make. A pseudo-terminal stands in for serial hardware. The test
 * writes to its master end and reads what the port wrote. In the detection test, a background
 * thread answers each line through a simulated ergometer. The detection test sets process-wide
 * DeviceFactory state, and it must call killInstance before the pseudo-terminal and temporary
 * files are removed.
 */
extern alias ELLATOR;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using GARVATRO.Device;
using PELLERIX.CommonPCL;
using Stubs.Ergometer;
using Xunit;
using ELLATOR::GARVATRO;
using static GARVATRO.Tests.PseudoTerminal;

namespace GARVATRO.Tests
{
    /// <summary>
    /// The program's platform classes as the libraries call them: Win32PlatformImpl's
    /// portable members, the serial port the device layer opens through ObveRia (on a
    /// pseudo-terminal), and device detection through ConnectionInterfacesImpl. The device factory
    /// and the native provider are process-wide, so these tests join the serial collection.
    /// </summary>
    [Collection("DB.Instance")]
    public class PlatformImplTests
    {
        /// <summary>
        /// A fresh instance per test, since xUnit constructs the class once for each test method;
        /// the detection test also hands this instance to DeviceFactory.
        /// </summary>
        private readonly Win32PlatformImpl platform = new Win32PlatformImpl();

        [Fact]
        public void SerialPortImpl_OpensAPortThroughObveRia()
        {
            // openPty gives the master descriptor and the slave path; the port under test opens
            // the slave while the test talks through the master.
            string slave;
            int master = openPty(out slave);
            try
            {
                // as the device layer opens a port: 8N1, read timeout set before open
                using (SerialPortImpl port = new SerialPortImpl(slave, 9600, Parity.pNone, 8, StopBits.sbOne))
                {
                    ISerialPort sp = port;
                    // Two seconds bounds each blocking read below, including the readChar that is
                    // expected to find nothing.
                    sp.setReadTimeout(2000);
                    uint err;
                    Assert.True(sp.open(out err));
                    Assert.Equal(0u, err);
                    Assert.True(sp.isOpen());
                    Assert.Equal(slave, sp.getPortName());
                    // the device layer's enums reach ObveRia and come back unchanged
                    Assert.Equal(Parity.pNone, port.getParity());
                    Assert.Equal(StopBits.sbOne, port.getStopBits());
                    Assert.Equal(9600, port.getBaudrate());

                    byte c;
                    // Nothing has been written to the master yet, so the read waits out the
                    // timeout and reports no byte.
                    Assert.False(sp.readChar(out c));

                    // writeLine terminates the line with CR LF, as the four bytes read back from
                    // the master show.
                    Assert.True(sp.writeLine("ID"));
                    Assert.Equal("ID\r\n", readMaster(master, 4));

                    // One complete line plus two unterminated bytes: readLine must stop at CR LF
                    // and leave "KI" buffered for the raw read that follows.
                    byte[] reply = Encoding.ASCII.GetBytes("VE 2.1\r\nKI");
                    Assert.Equal(reply.Length, (int)write(master, reply, (nuint)reply.Length));
                    string line;
                    Assert.True(port.readLine(out line));
                    Assert.Equal("VE 2.1", line);
                    byte[] buf = new byte[2];
                    int n;
                    // read reports in n how many of the requested 2 bytes it placed in buf; here
                    // both leftover bytes arrive.
                    Assert.True(sp.read(ref buf, 2, out n));
                    Assert.Equal(2, n);
                    Assert.Equal("KI", Encoding.ASCII.GetString(buf, 0, n));

                    // Closing before Dispose checks that isOpen follows close; the using block
                    // then disposes an already closed port.
                    sp.close();
                    Assert.False(sp.isOpen());
                }
            }
            finally
            {
                // The master is a raw descriptor owned by no .NET object, so it is released by
                // hand even when an assertion fails.
                close(master);
            }
        }

        [Fact]
        public void SerialPortImpl_OpenOfMissingPortGivesTheError()
        {
            // Opening a path that does not exist must fail with a nonzero code, and GetLastError
            // must report that same code.
            using (SerialPortImpl port = new SerialPortImpl("/dev/no-such-port-garvatro", 9600, Parity.pNone, 8, StopBits.sbOne))
            {
                uint err;
                Assert.False(port.open(out err));
                Assert.NotEqual(0u, err);
                Assert.Equal((int)err, port.GetLastError());
                Assert.False(port.isOpen());
            }
        }

        [Fact]
        public void Win32Platform_Files()
        {
            // A unique temporary folder per run, removed recursively in finally.
            string dir = Path.Combine(Path.GetTempPath(), "garvatro-win32-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // The path built here is later compared with FullName from the directory listing,
                // so both must form it the same way.
                string name = platform.CombinePath(dir, "a.dat");
                using (Stream s = platform.OpenFileForWriting(name))
                {
                    s.Write(new byte[] { 1, 2, 3 }, 0, 3);
                }
                Assert.True(platform.FileExists(name));
                Assert.Equal(3, platform.GetFileInfo(name).Length);

                // without createNew the content stays and the stream starts at its beginning
                using (Stream s = platform.OpenFile(name, false, true, true, true, false))
                {
                    Assert.Equal(1, s.ReadByte());
                    s.Seek(0, SeekOrigin.End);
                    s.WriteByte(4);
                }
                // with createNew it is emptied
                using (Stream s = platform.OpenFile(name, true, false, true, false, false))
                {
                    s.WriteByte(9);
                }
                // Size trace: 3 bytes written, then 4 after the append, then the createNew open
                // truncates and writes one byte, so the reader sees length 1 holding 9.
                using (Stream s = platform.OpenFileForReading(name))
                {
                    Assert.Equal(1, s.Length);
                    Assert.Equal(9, s.ReadByte());
                }

                // The pattern filter must return the single file, with Name as the bare file name
                // and FullName equal to the combined path.
                IFileInfo[] files = platform.GetDirectoryInfo(dir).GetFiles("*.dat");
                Assert.Single(files);
                Assert.Equal("a.dat", files[0].Name);
                Assert.Equal(name, files[0].FullName);

                platform.DeleteFile(name);
                Assert.False(platform.FileExists(name));
                // GetFileInfo still returns an object for a deleted path; only its Exists is
                // false.
                Assert.False(platform.GetFileInfo(name).Exists);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Win32Platform_MD5()
        {
            // The string overload returns the digest as lowercase hex, and the byte overload must
            // return the same 16 bytes in raw form.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", platform.createMD5("abc"));
            Assert.Equal(Convert.FromHexString("900150983cd24fb0d6963f7d28e17f72"), platform.createMD5(Encoding.ASCII.GetBytes("abc")));
        }

        [Fact]
        public void Win32Platform_TimerCallsWithItsStateUntilStopped()
        {
            int calls = 0;
            object seen = null;
            object state = new object();
            // The callback runs on timer threads, so it counts with Interlocked and the test reads
            // the count with Volatile; it also records the state object it was handed.
            using (PELLERIX.CommonPCL.ITimer timer = platform.CreateTimer(s => { seen = s; Interlocked.Increment(ref calls); }, state, 10, 20))
            {
                // Polls up to five seconds for two callbacks instead of sleeping a fixed time, so
                // a slow machine only slows the test.
                DateTime end = DateTime.UtcNow.AddSeconds(5);
                while (Volatile.Read(ref calls) < 2 && DateTime.UtcNow < end)
                    Thread.Sleep(10);
                Assert.True(calls >= 2);
                Assert.Same(state, seen);

                // Change(-1, -1) disables the timer; the 50 ms pause lets a callback already in
                // flight finish before sampling, after which the count must stay put for 100 ms.
                Assert.True(timer.Change(-1, -1));
                Thread.Sleep(50);
                int stopped = Volatile.Read(ref calls);
                Thread.Sleep(100);
                Assert.Equal(stopped, Volatile.Read(ref calls));
            }
        }

        /// <summary>
        /// Binding to port 0 lets the OS assign a free loopback port; the probe is disposed before
        /// returning so the receiver can bind that number.
        /// </summary>
        private static int freeUdpPort()
        {
            using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
        }

        /// <summary>
        /// As the remote control does: a client bound to a local address receives, another sends
        /// to an endpoint made from an address and port.
        /// </summary>
        [Fact]
        public void Win32Platform_UdpClientsSendAndReceive()
        {
            IIPAddress local = platform.CreateIPAddress("127.0.0.1");
            Assert.Equal("127.0.0.1", local.DisplayIP);
            IIPEndPoint endPoint = platform.CreateIPEndPoint(local, freeUdpPort());

            // The receiver is bound to the endpoint at creation; the sender has no local endpoint
            // and gets an ephemeral port when it sends.
            using (IUdpClient receiver = platform.CreateUDPClient(endPoint))
            using (IUdpClient sender = platform.CreateUDPClient())
            {
                // The receive is started before the send, and the state string passed here must
                // come back as AsyncState.
                IAsyncResult received = receiver.BeginReceive(null, "state");
                byte[] msg = new byte[] { 7, 8, 9 };
                IAsyncResult sent = sender.BeginSend(msg, msg.Length, platform.CreateIPEndPoint(platform.CreateIPAddress(0x0100007FL), endPoint.Port), null, null);
                Assert.Equal(3, sender.EndSend(sent));

                Assert.True(received.AsyncWaitHandle.WaitOne(5000));
                Assert.Equal("state", received.AsyncState);
                // remote starts as the receiver's own endpoint and EndReceive replaces it with the
                // sender's, so its port differs while the address stays loopback.
                IIPEndPoint remote = endPoint;
                Assert.Equal(msg, receiver.EndReceive(received, ref remote));
                Assert.Equal("127.0.0.1", remote.Address.DisplayIP);
                Assert.NotEqual(endPoint.Port, remote.Port);
            }
        }

        /// <summary>
        /// As the race client does: connect with itself as the state, then write to the stream.
        /// </summary>
        [Fact]
        public void Win32Platform_TcpClientConnectsAndWrites()
        {
            // The OS picks the port; it is read back from LocalEndpoint after Start.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                using (ITcpClient client = platform.CreateTCPClient())
                {
                    // The client passes itself as the state, and the same reference must come back
                    // in AsyncState.
                    IAsyncResult ar = client.BeginConnect("127.0.0.1", port, null, client);
                    Assert.True(ar.AsyncWaitHandle.WaitOne(5000));
                    Assert.Same(client, ar.AsyncState);
                    client.EndConnect(ar);
                    // The connection is already established, so it waits in the listener's backlog
                    // and AcceptTcpClient returns at once.
                    using (TcpClient accepted = listener.AcceptTcpClient())
                    {
                        client.GetStream().Write(new byte[] { 1, 2 }, 0, 2);
                        byte[] buf = new byte[2];
                        // A receive timeout keeps the read from hanging if the two bytes never
                        // arrive.
                        accepted.ReceiveTimeout = 5000;
                        Assert.Equal(2, accepted.GetStream().Read(buf, 0, 2));
                        Assert.Equal(new byte[] { 1, 2 }, buf);
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// The coder of the platform (over the native provider): short buffers are padded and
        /// length-prefixed, and come back at their length.
        /// </summary>
        [Fact]
        public void Win32Platform_EncryptDecryptRoundTrip()
        {
            // Encrypt and Decrypt go through the process-wide native implementation, which must be
            // installed before the first call.
            GARVATRO.CourseManager.Manager.SetNativeImplementation(new NativeProvider_Windows());
            // Lengths include empty input; each buffer comes from a Random seeded with its length,
            // so the data is the same on every run.
            foreach (int length in new[] { 0, 5, 49, 50, 200 })
            {
                byte[] data = new byte[length];
                new Random(length).NextBytes(data);
                byte[] enc = platform.Encrypt(data);
                // The output is at least four bytes longer than the input, room for the length
                // prefix that lets Decrypt return exactly length bytes.
                Assert.True(enc.Length >= 4 + length);
                // For inputs longer than four bytes, the bytes at offset 4 must differ from the
                // plain data, so the coder really transformed them.
                if (length > 4)
                    Assert.NotEqual(data, new ArraySegment<byte>(enc, 4, length).ToArray());
                Assert.Equal(data, platform.Decrypt(enc));
            }
        }

        /// <summary>
        /// The device table comes from GERAETE.DAT, the password-protected archive in the program
        /// folder; ports are COMn, which ObveRia opens by name: here a link to a pseudo-terminal
        /// with the simulated ergometer on its other side.
        /// </summary>
        [Fact]
        public void DeviceDetection_ReachesCheckDevicePortThroughConnectionInterfacesImpl()
        {
            // Port 57 becomes the name COM57, created as a symbolic link in the working directory
            // where the port is opened by name.
            const int port = 57;
            string folder = Path.Combine(Path.GetTempPath(), "garvatro-detect-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string link = Path.Combine(Environment.CurrentDirectory, "COM" + port);
            string slave;
            int master = openPty(out slave);
            bool stop = false;
            Thread device = null;
            try
            {
                // GERAETE.DAT is built fresh as a password-protected zip holding GERAETE.INI from
                // the test output folder at the archive root.
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    zip.Password = "<zip-password>";
                    zip.AddFile(Path.Combine(AppContext.BaseDirectory, "GERAETE.INI"), "");
                    zip.Save(Path.Combine(folder, "GERAETE.DAT"));
                }
                // CreateSymbolicLink fails if the name already exists, so a link left by an
                // aborted run is removed first.
                if (File.Exists(link))
                    File.Delete(link);
                File.CreateSymbolicLink(link, slave);

                SimulatedErgometer ergo = new SimulatedErgometer(ErgometerKind.Ergometer, "SE1X0105", "3300", "SE1X\tC120", "0", "000123");
                // Responder for the master side: it gathers input, splits it at LF, strips a
                // trailing CR, passes each nonempty line to the simulated ergometer and writes the
                // answer back with CR LF.
                device = new Thread(() =>
                {
                    StringBuilder input = new StringBuilder();
                    byte[] buf = new byte[256];
                    while (!Volatile.Read(ref stop))
                    {
                        PollFd p = new PollFd { fd = master, events = POLLIN };
                        // The 50 ms poll timeout lets the loop check the stop flag regularly
                        // instead of blocking in read.
                        if (poll(ref p, 1, 50) <= 0)
                            continue;
                        nint n = read(master, buf, (nuint)buf.Length);
                        // A failed or empty read backs off 20 ms rather than spinning.
                        if (n <= 0)
                        {
                            Thread.Sleep(20);
                            continue;
                        }
                        input.Append(Encoding.ASCII.GetString(buf, 0, (int)n));
                        string text = input.ToString();
                        int end;
                        // Worked case: buffered "ID\r\nV" yields the line "ID", and "V" stays as
                        // the start of the next line.
                        while ((end = text.IndexOf('\n')) > -1)
                        {
                            string line = text.Substring(0, end).TrimEnd('\r');
                            text = text.Substring(end + 1);
                            if (line.Length > 0)
                            {
                                byte[] reply = Encoding.ASCII.GetBytes(ergo.Process(line) + "\r\n");
                                write(master, reply, (nuint)reply.Length);
                            }
                        }
                        // Only the unfinished tail is kept for the next read.
                        input.Clear().Append(text);
                    }
                });
                // As a background thread it cannot keep the test process alive if the Join below
                // times out.
                device.IsBackground = true;
                device.Start();

                // DeviceFactory is process-wide: its interfaces and platform are set before
                // initializeDeviceDll reads the device table from the given folders.
                DeviceFactory.ConnectionInterfaces = new ConnectionInterfacesImpl();
                DeviceFactory.Platform = platform;
                DeviceFactory.Instance.initializeDeviceDll(folder, folder, false);

                // Detection on COM57 must reach the simulated ergometer, send it an ID command,
                // and answer with device entry 27, whose type name is C120.
                Assert.Equal(27, DeviceFactory.Instance.checkDevicePort(port));
                Assert.Equal("C120", DeviceFactory.Instance.getTypeName(27));
                Assert.Contains("ID", ergo.Received);
                // -11: a port that does not exist does not open
                Assert.Equal(-11, DeviceFactory.Instance.checkDevicePort(port + 1));
            }
            finally
            {
                // Teardown order: kill the factory, pause, stop and join the responder, and only
                // then close the master so the thread is not reading a closed descriptor.
                DeviceFactory.killInstance();
                Thread.Sleep(150);
                Volatile.Write(ref stop, true);
                if (device != null)
                    device.Join(2000);
                close(master);
                // The link and the folder holding GERAETE.DAT are removed even when detection
                // fails.
                File.Delete(link);
                Directory.Delete(folder, true);
            }
        }
    }
}
