/*
 * Round-trips messages through BinMsgIOV2 and BinMsgIOV4. Each test builds a writer, writes a
 * message type and typed values, and takes the buffer and its length from getBuffer. A fresh
 * reader then gets those len bytes and is positioned with reset, or with decryptData for encrypted
 * frames. Values are read back in the exact order they were written. AesCryptor adapts .NET
 * AES-CBC to ICryptor for the encrypted cases.
 */
using System;
using System.Security.Cryptography;
using PELLERIX.BinaryPCL;
using Xunit;

namespace GARVATRO.Tests
{
    public class BinaryPCLTests
    {
        [Fact]
        public void BinMsgIOV2_RoundTrip()
        {
            var w = new BinMsgIOV2();
            w.initWriter();
            w.writeMessageType(7);
            w.writeIntValue(42);
            w.writeDoubleValue(3.25);
            w.writeStringValue("Hallo Welt");
            w.writeBlobValue(new byte[] { 1, 2, 3 });
            byte[] buf;
            // The returned length, not buf.Length, is what the reader gets below.
            int len = w.getBuffer(out buf, true);

            var r = new BinMsgIOV2();
            r.initReader();
            r.addReaderBuf(buf, 0, len);
            // Reading begins only after reset; the encrypted tests use decryptData at this point
            // instead.
            r.reset();
            Assert.Equal(7, r.getMessageType());
            Assert.Equal(42, r.getIntValue());
            Assert.Equal(3.25, r.getDoubleValue());
            Assert.Equal("Hallo Welt", r.getStringValue());
            Assert.Equal(new byte[] { 1, 2, 3 }, r.getBlobValue());
        }

        /// <summary>
        /// Stores the key and IV from setKey and builds a new Aes object for each call; EncryptCbc
        /// and DecryptCbc pad with PKCS7 by default, so ciphertext length is a multiple of 16.
        /// </summary>
        class AesCryptor : ICryptor
        {
            byte[] key, iv;
            public void setKey(byte[] key, byte[] iv) { this.key = key; this.iv = iv; }
            Aes Make() { var a = Aes.Create(); a.Key = key; a.IV = iv; return a; }
            public byte[] encrypt(byte[] data, int offset, int length) { using var a = Make(); return a.EncryptCbc(data.AsSpan(offset, length), iv); }
            public byte[] decrypt(byte[] data, int offset, int length) { using var a = Make(); return a.DecryptCbc(data.AsSpan(offset, length), iv); }
        }

        [Fact]
        public void BinMsgIOV4_EncryptedRoundTrip()
        {
            var c = new AesCryptor();
            // A 16-byte key selects AES-128.
            c.setKey(new byte[16] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 }, new byte[16]);
            var w = new BinMsgIOV4 { Cryptor = c };
            w.initWriter();
            w.writeMessageType(3);
            w.writeIntValue(-5);
            w.writeStringValue("secret");
            byte[] buf;
            // In the plain-frame test this same flag is false, and that reader uses reset instead
            // of decryptData.
            int len = w.getBuffer(out buf, true, true);

            var r = new BinMsgIOV4 { Cryptor = c };
            r.initReader();
            r.addReaderBuf(buf, 0, len);
            r.decryptData();
            Assert.Equal(3, r.getMessageType());
            Assert.Equal(-5, r.getIntValue());
            Assert.Equal("secret", r.getStringValue());
        }


        [Fact]
        public void BinMsgIOV4_DecryptedMessageEndsAfterItsLastField()
        {
            var c = new AesCryptor();
            c.setKey(new byte[16] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 }, new byte[16]);
            var w = new BinMsgIOV4 { Cryptor = c };
            w.initWriter();
            w.writeMessageType(3);
            w.writeIntValue(-5);
            byte[] buf;
            int len = w.getBuffer(out buf, true, true);

            var r = new BinMsgIOV4 { Cryptor = c };
            r.initReader();
            r.addReaderBuf(buf, 0, len);
            r.decryptData();
            Assert.Equal(3, r.getMessageType());
            Assert.Equal(-5, r.getIntValue());
            // After the last written field eof is true, and a further getIntValue returns 0
            // instead of throwing.
            Assert.True(r.eof());
            Assert.Equal(0, r.getIntValue());
        }    

        [Fact]
        public void BinMsgIOV4_PlainFrameCarriesItsLength()
        {
            var w = new BinMsgIOV4();
            w.initWriter();
            w.writeMessageType(9);
            w.writeStringValue("plain");
            byte[] buf;
            int len = w.getBuffer(out buf, true, false);

            var r = new BinMsgIOV4();
            r.initReader();
            // Once all len bytes of the plain frame are added, the test accepts only zero or a
            // negative result from addReaderBuf.
            Assert.True(r.addReaderBuf(buf, 0, len) <= 0);
            r.reset();
            Assert.Equal(9, r.getMessageType());
            Assert.Equal("plain", r.getStringValue());
        }
    }
}
