using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace GARVATRO
{
    /// <summary>
    /// The compression half of the native provider: zlib streams (as ObveRia's ZLibCoder names
    /// them), and zipped data carried as Base64 text in XML (as its Base64Coder names it).
    /// </summary>
    public partial class NativeProvider_Windows
    {
        public byte[] zip(byte[] src, out int resultLen)
        {
            MemoryStream ms = new MemoryStream();
            using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Optimal, true))
            {
                z.Write(src, 0, src.Length);
            }
            resultLen = (int)ms.Length;
            return ms.ToArray();
        }

        public byte[] unzip(byte[] src, out int resultLen)
        {
            MemoryStream ms = new MemoryStream();
            using (ZLibStream z = new ZLibStream(new MemoryStream(src), CompressionMode.Decompress))
            {
                z.CopyTo(ms);
            }
            resultLen = (int)ms.Length;
            return ms.ToArray();
        }

        public byte[] writezippedCDATA(byte[] data)
        {
            int len;
            byte[] zipped = zip(data, out len);
            return Encoding.ASCII.GetBytes(Convert.ToBase64String(zipped, 0, len));
        }

        public byte[] readzippedCDATA(byte[] data)
        {
            int len;
            return unzip(Convert.FromBase64String(Encoding.ASCII.GetString(data)), out len);
        }
    }
}
