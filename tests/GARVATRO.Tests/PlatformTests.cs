/*
 * Checks the portable IPlatform implementation through its interface: file create, append and
 * delete, the MD5 helpers, and the reader-writer lock. The lock tests hold a lock on the test
 * thread and probe it from short-lived threads. Each thread is joined with a timeout, so a
 * deadlock fails the test instead of hanging it.
 */
using System;
using System.IO;
using System.Threading;
using PELLERIX.CommonPCL;
using Xunit;

namespace GARVATRO.Tests
{
	public class PlatformTests
	{
		private readonly IPlatform platform = new PELLERIX.Platform.Platform();

		[Fact]
		public void Files_WriteReadInfoDelete()
		{
			string name = Path.Combine(Path.GetTempPath(), "garvatro_platform_" + Guid.NewGuid().ToString("N") + ".dat");
			using (Stream s = platform.OpenFileForWriting(name))
			{
				s.Write(new byte[] { 1, 2, 3, 4, 5 }, 0, 5);
			}
			Assert.True(platform.FileExists(name));
			Assert.Equal(5, platform.GetFileInfo(name).Length);

			// Opened without createNew the existing content stays (DownloadTask resumes this way).
			using (Stream s = platform.OpenFile(name, false, false, true, true, false))
			{
				s.Seek(0, SeekOrigin.End);
				s.WriteByte(6);
			}
			byte[] buf = new byte[10];
			int n;
			using (Stream s = platform.OpenFileForReading(name))
			{
				n = s.Read(buf, 0, buf.Length);
			}
			// Trace: five bytes written and a sixth appended after seeking to the end, so the read
			// returns 6 and only buf[..n] is compared.
			Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, buf[..n]);

			platform.DeleteFile(name);
			Assert.False(platform.FileExists(name));
		}

		[Fact]
		public void Md5_IsHexOfDigest()
		{
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", platform.createMD5("abc"));
			// The byte overload returns the raw 16-byte digest rather than its hex text.
			Assert.Equal(16, platform.createMD5(new byte[] { 0x61, 0x62, 0x63 }).Length);
		}

		[Fact]
		public void ReaderWriterLock_WriterWaitsForReaders()
		{
			IReaderWriterLock rw = platform.CreateReaderWriterLock();
			rw.AcquireReaderLock();

			// A second reader gets in while the first holds the lock.
			bool secondReader = false;
			Thread t = new Thread(() => { rw.AcquireReaderLock(1000); secondReader = true; rw.ReleaseReaderLock(); });
			t.Start();
			// Join makes the flag set on the other thread visible here.
			Assert.True(t.Join(2000));
			Assert.True(secondReader);

			// A writer times out while a reader holds the lock.
			Exception writerError = null;
			// A writer-lock timeout surfaces as an ApplicationException, caught on the thread and
			// checked after Join.
			t = new Thread(() => { try { rw.AcquireWriterLock(100); rw.ReleaseWriterLock(); } catch (Exception e) { writerError = e; } });
			t.Start();
			Assert.True(t.Join(2000));
			Assert.IsAssignableFrom<ApplicationException>(writerError);

			rw.ReleaseReaderLock();
			bool writer = false;
			t = new Thread(() => { rw.AcquireWriterLock(1000); writer = true; rw.ReleaseWriterLock(); });
			t.Start();
			Assert.True(t.Join(2000));
			Assert.True(writer);
		}

		[Fact]
		public void ReaderWriterLock_ReleaseLockFreesNestedLocks()
		{
			// The online client frees a list lock with ReleaseLock however often it was taken.
			IReaderWriterLock rw = platform.CreateReaderWriterLock();
			rw.AcquireWriterLock();
			rw.AcquireWriterLock();
			// One ReleaseLock drops both nested writer acquisitions; otherwise the other thread's
			// one-second attempt would time out.
			rw.ReleaseLock();

			bool other = false;
			Thread t = new Thread(() => { rw.AcquireWriterLock(1000); other = true; rw.ReleaseWriterLock(); });
			t.Start();
			Assert.True(t.Join(2000));
			Assert.True(other);
		}
	}
}
