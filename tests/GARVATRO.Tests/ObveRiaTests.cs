/*
 * Checks ObveRia's AES coders, its serial port and double disposal. The AES tests compare one
 * known block in CBC and ECB mode, then round-trip partial blocks whose ciphertext keeps the
 * plaintext's length. The serial tests open a libc pseudo-terminal through the PseudoTerminal
 * helpers, hand the slave path to SerialPort and read and write the master descriptor directly as
 * the other end of the line. Each test makes and disposes its own coder or port, so nothing is
 * shared between tests.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using ObveRia;
using Xunit;
using static GARVATRO.Tests.PseudoTerminal;

namespace GARVATRO.Tests
{
    public class ObveRiaTests
    {
        // The coders take key and IV as strings, one character per byte.
        private static string chars(string hex)
        {
            // Latin1 maps each byte 0–255 to the character with the same code, so the hex bytes
            // pass through the string unchanged.
            return Encoding.Latin1.GetString(Convert.FromHexString(hex));
        }

        /// <summary>
        /// Key, IV and plaintext block of a published test vector, written as hex.
        /// </summary>
        private const string NistKey = "2b7e151628aed2a6abf7158809cf4f3c";
        private const string NistIV = "000102030405060708090a0b0c0d0e0f";
        private const string NistPlain = "6bc1bee22e409f96e93d7e117393172a";

        [Fact]
        public void AesCbc_KnownVectorAndRoundTrip()
        {
            // NIST SP 800-38A, F.2.1 CBC-AES128.Encrypt, first block.
            using (AESCoder coder = new AESCoder(chars(NistKey), chars(NistIV)))
            {
                byte[] plain = Convert.FromHexString(NistPlain);
                byte[] enc = coder.Encrypt(plain);
                Assert.Equal("7649abac8119b246cee98e9b12e9197d", Convert.ToHexStringLower(enc));
                Assert.Equal(plain, coder.Decrypt(enc));
            }
        }

        [Fact]
        public void AesEcb_KnownVectorAndRoundTrip()
        {
            // NIST SP 800-38A, F.1.1 ECB-AES128.Encrypt, first block.
            using (AESCoder_ECB coder = new AESCoder_ECB(chars(NistKey), chars(NistIV)))
            {
                byte[] plain = Convert.FromHexString(NistPlain);
                byte[] enc = coder.Encrypt(plain);
                Assert.Equal("3ad77bb40d7a3660a89ecaf32466ef97", Convert.ToHexStringLower(enc));
                Assert.Equal(plain, coder.Decrypt(enc));
            }
        }

        [Fact]
        public void Aes_PartialBlocksRoundTripAtTheirLength()
        {
            // Callers encrypt any length (a sync password, a length-prefixed buffer) and expect
            // exactly that many bytes back; a long key string gives AES-256.
            string key = "3F2504E0-4F89-11D3-9A0C-0305E82C3301}";
            byte[] data = Encoding.UTF8.GetBytes("..SALT_PLACEHOLDER_secret password!");
            // The counts cover less than a block, exactly one block, and two blocks plus one byte.
            foreach (int count in new[] { 5, 16, 33 })
            {
                // The same string serves as both key and IV for both modes.
                using (AESCoder cbc = new AESCoder(key, key))
                using (AESCoder_ECB ecb = new AESCoder_ECB(key, key))
                {
                    // Encrypting from offset 2 checks that offset and count are honoured rather
                    // than the whole array.
                    byte[] c1 = cbc.Encrypt(data, 2, count);
                    byte[] c2 = ecb.Encrypt(data, 2, count);
                    // The ciphertext has exactly count bytes, so no padding is added.
                    Assert.Equal(count, c1.Length);
                    Assert.NotEqual(new ArraySegment<byte>(data, 2, count).ToArray(), c1);
                    Assert.Equal(new ArraySegment<byte>(data, 2, count).ToArray(), cbc.Decrypt(c1));
                    Assert.Equal(new ArraySegment<byte>(data, 2, count).ToArray(), ecb.Decrypt(c2));
                }
            }
        }

        #region pseudo-terminal

        [Fact]
        public void SerialPort_TalksOverPseudoTerminal()
        {
            string slave;
            // The master descriptor is closed in finally, even when an assertion throws.
            int master = openPty(out slave);
            try
            {
                using (SerialPort port = new SerialPort(slave, 9600, SerialPort.ParityEnum.pNone, 8, SerialPort.StopBitsEnum.sbOne))
                {
                    uint err = 0;
                    // On failure, err would receive the error code, as the missing-port test
                    // shows.
                    Assert.True(port.Open(ref err));
                    Assert.True(port.IsOpen);
                    Assert.Equal(slave, port.PortName);
                    Assert.Equal(SerialPort.ParityEnum.pNone, port.Parity);

                    // Nothing has arrived: reads return at once.
                    byte c = 0;
                    Assert.False(port.ReadChar(ref c));

                    Assert.True(port.WriteLine("ID"));
                    // WriteLine appends CR LF, so "ID" arrives as 4 bytes.
                    Assert.Equal("ID\r\n", readMaster(master, 4));

                    // The reply is one line plus one extra byte. ReadLine must return the text
                    // without CR LF and leave the K for ReadChar.
                    byte[] reply = Encoding.ASCII.GetBytes("VE 2.1\r\nK");
                    Assert.Equal(reply.Length, (int)write(master, reply, (nuint)reply.Length));
                    // The timeout lets ReadLine wait for bytes that the pty delivers after write
                    // returns.
                    port.ReadTimeout = 2000;
                    string line = "";
                    Assert.True(port.ReadLine(ref line));
                    Assert.Equal("VE 2.1", line);
                    Assert.True(port.ReadChar(ref c));
                    Assert.Equal((byte)'K', c);

                    port.Close();
                    Assert.False(port.IsOpen);
                }
            }
            finally
            {
                // Closing the master also ends the pseudo-terminal once the port has released the
                // slave.
                close(master);
            }
        }

        [Fact]
        public void SerialPort_OpenOfMissingPortReportsError()
        {
            using (SerialPort port = new SerialPort("/dev/no-such-port-garvatro", 9600, SerialPort.ParityEnum.pNone, 8, SerialPort.StopBitsEnum.sbOne))
            {
                uint err = 0;
                Assert.False(port.Open(ref err));
                // Open reports the failure through err, and GetLastError returns the same code.
                Assert.NotEqual(0u, err);
                Assert.Equal((int)err, port.GetLastError());
                Assert.False(port.IsOpen);
            }
        }

        #endregion

        [Fact]
        public void SerialPortAndCoders_DisposeTwiceFreesOnce()
        {
            // Each object is disposed twice, and the test passes as long as the second call does
            // not throw.
            SerialPort port = new SerialPort("/dev/no-such-port-garvatro", 9600, SerialPort.ParityEnum.pNone, 8, SerialPort.StopBitsEnum.sbOne);
            port.Dispose();
            port.Dispose();
            Base64Coder base64 = new Base64Coder();
            base64.Dispose();
            base64.Dispose();
            ZLibCoder zlib = new ZLibCoder();
            zlib.Dispose();
            zlib.Dispose();
        }
    }

    /// <summary>
    /// A pseudo-terminal of libc for the serial port tests: the master side plays the device.
    /// </summary>
    internal static class PseudoTerminal
    {
        /// <summary>
        /// Linux flag values for opening the master; O_NOCTTY keeps the pty from becoming the
        /// process's controlling terminal.
        /// </summary>
        internal const int O_RDWR = 2;
        internal const int O_NOCTTY = 0x100;
        internal const short POLLIN = 1;

        /// <summary>
        /// Matches C struct pollfd field for field and in order, so poll can fill in revents.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc", SetLastError = true)] internal static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] internal static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] internal static extern int unlockpt(int fd);
        /// <summary>
        /// Writes the NUL-terminated slave path into buf.
        /// </summary>
        [DllImport("libc", SetLastError = true)] internal static extern int ptsname_r(int fd, byte[] buf, nuint len);
        [DllImport("libc", SetLastError = true)] internal static extern nint read(int fd, byte[] buf, nuint count);
        [DllImport("libc", SetLastError = true)] internal static extern nint write(int fd, byte[] buf, nuint count);
        [DllImport("libc", SetLastError = true)] internal static extern int poll(ref PollFd fds, nuint nfds, int timeout);
        [DllImport("libc", SetLastError = true)] internal static extern int close(int fd);

        /// <summary>
        /// Opens a pseudo-terminal; returns the master and the slave's path.
        /// </summary>
        internal static int openPty(out string slave)
        {
            // grantpt and unlockpt must follow posix_openpt before the slave path can be opened.
            int master = posix_openpt(O_RDWR | O_NOCTTY);
            Assert.True(master >= 0);
            Assert.Equal(0, grantpt(master));
            Assert.Equal(0, unlockpt(master));
            byte[] name = new byte[128];
            Assert.Equal(0, ptsname_r(master, name, (nuint)name.Length));
            // The path ends at the first NUL byte.
            slave = Encoding.ASCII.GetString(name, 0, Array.IndexOf(name, (byte)0));
            return master;
        }

        /// <summary>
        /// Reads from the master side until expected bytes arrived or 2 s passed.
        /// </summary>
        internal static string readMaster(int fd, int expected)
        {
            StringBuilder sb = new StringBuilder();
            byte[] buf = new byte[256];
            DateTime end = DateTime.UtcNow.AddSeconds(2);
            // The loop stops once enough characters have arrived, the deadline passes, or read
            // returns 0 or an error.
            while (sb.Length < expected && DateTime.UtcNow < end)
            {
                PollFd p = new PollFd { fd = fd, events = POLLIN };
                // Each wait lasts at most 100 ms, so the deadline is checked often.
                if (poll(ref p, 1, 100) > 0)
                {
                    nint n = read(fd, buf, (nuint)buf.Length);
                    if (n <= 0) break;
                    // ASCII decoding yields one char per byte, so sb.Length counts the bytes
                    // received.
                    sb.Append(Encoding.ASCII.GetString(buf, 0, (int)n));
                }
            }
            return sb.ToString();
        }
    }
}
