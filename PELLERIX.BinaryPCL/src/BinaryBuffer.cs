/*
 * Accumulates incoming byte arrays in a private memory stream that InitReader creates; until then,
 * AddReaderBuf discards what it is given. The copy constructor clones the bytes and read position
 * of another instance, and Dispose releases the stream once.
 */
using System;
using System.IO;

namespace PELLERIX.BinaryPCL
{
	public class BinaryBuffer : IDisposable
	{
		bool disposed = false;
		MemoryStream buffer;

		public BinaryBuffer()
		{
			buffer = null;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposed)
				return;

			if(disposing)
			{
				if (buffer != null)
					buffer.Dispose();
				buffer = null;
			}

			disposed = true;
		}

		public BinaryBuffer(BinaryBuffer buf)
		{
			buffer = null;
			CopyObject(buf);
		}

		public void InitReader()
		{
			buffer = new MemoryStream();
		}

        public int AddReaderBuf(byte[] buf)
        {
			if (buffer != null)
				buffer.Write(buf, 0, buf.Length);
            // Returns 0 whether or not the bytes were stored.
            return 0;
        }

		void CopyObject(BinaryBuffer io)
		{
			if (buffer != null)
				buffer.Dispose();

			// Copies the bytes into a new stream so the two instances share no storage; a source
			// with no stream leaves this one without one.
			buffer = io.buffer != null ? new MemoryStream(io.buffer.ToArray()) : null;
			if (buffer != null)
				buffer.Position = io.buffer.Position;
		}
    }
}
