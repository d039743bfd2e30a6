/*
 * Wraps one in-memory stream with a binary reader and writer that share its single position, so
 * writes and reads move the same cursor.
 */
namespace PELLERIX.BinaryPCL
{
	using System;
	using System.IO;

    class InternStream : IDisposable
    {
        public MemoryStream buffer;
        public BinaryReader br;
        public BinaryWriter bw;

        public InternStream()
        {
            this.buffer = new MemoryStream();
            this.br = new BinaryReader(this.buffer);
            this.bw = new BinaryWriter(this.buffer);
        }

        public InternStream(int size)
        {
            // Sets capacity only; the stream still starts empty.
            this.buffer = new MemoryStream(size);
            this.br = new BinaryReader(this.buffer);
            this.bw = new BinaryWriter(this.buffer);
        }

        public InternStream(byte[] buf)
        {
            this.buffer = new MemoryStream();
            // Copying the bytes leaves Position at the end, so a caller must seek back to zero
            // before reading them through br.
            this.buffer.Write(buf, 0, buf.Length);
            this.br = new BinaryReader(this.buffer);
            this.bw = new BinaryWriter(this.buffer);
        }

        public InternStream(byte[] buf, int len)
        {
            this.buffer = new MemoryStream();
            // Only the first len bytes are copied, and a len larger than buf.Length throws.
            this.buffer.Write(buf, 0, len);
            this.br = new BinaryReader(this.buffer);
            this.bw = new BinaryWriter(this.buffer);
        }

        /// <summary>
        /// Nulling each field after disposing it makes a second Dispose call a no-op.
        /// </summary>
        public void Dispose()
        {
            if (this.br != null)
                this.br.Dispose();
            this.br = null;
            if (this.bw != null)
                this.bw.Dispose();
            this.bw = null;
            if (this.buffer != null)
                this.buffer.Dispose();
            this.buffer = null;
        }
    }
}
