/*
 * Adapts standard .NET types to the PELLERIX.CommonPCL interfaces; Platform creates each of them.
 * Address and endpoint wrappers expose their inner .NET value in a public field so that Platform
 * and PortableUdpClient can unwrap them, and they compare by that value, so two wrappers made
 * separately for the same address are equal. Most wrappers only forward calls. PortableLogFile
 * owns its stream and serialises writes with its own lock.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PELLERIX.CommonPCL;

namespace PELLERIX.Platform
{
	/// <summary>System.Environment behind IEnvironment.</summary>
	public class PortableEnvironment : IEnvironment
	{
		public string CurrentDirectory
		{
			get { return System.Environment.CurrentDirectory; }
			// Changes the directory for the whole process, so relative paths resolve differently
			// on every thread from then on.
			set { System.Environment.CurrentDirectory = value; }
		}

		public int ProcessorCount { get { return System.Environment.ProcessorCount; } }
		public string CommandLine { get { return System.Environment.CommandLine; } }

		public int ExitCode
		{
			get { return System.Environment.ExitCode; }
			set { System.Environment.ExitCode = value; }
		}

		/// <summary>
		/// Milliseconds since system start as an int; it wraps to negative after about 24.9 days,
		/// so measure intervals by subtraction, not by comparing values.
		/// </summary>
		public int TickCount { get { return System.Environment.TickCount; } }
		public int SystemPageSize { get { return System.Environment.SystemPageSize; } }
		public string NewLine { get { return System.Environment.NewLine; } }
		public Version Version { get { return System.Environment.Version; } }
		public long WorkingSet { get { return System.Environment.WorkingSet; } }
		public string StackTrace { get { return System.Environment.StackTrace; } }
		public bool Is64BitProcess { get { return System.Environment.Is64BitProcess; } }
		public bool Is64BitOperatingSystem { get { return System.Environment.Is64BitOperatingSystem; } }
		public bool HasShutdownStarted { get { return System.Environment.HasShutdownStarted; } }
		public string UserName { get { return System.Environment.UserName; } }
		public bool UserInteractive { get { return System.Environment.UserInteractive; } }
		public string UserDomainName { get { return System.Environment.UserDomainName; } }
		public int CurrentManagedThreadId { get { return System.Environment.CurrentManagedThreadId; } }
		public string SystemDirectory { get { return System.Environment.SystemDirectory; } }
		public string MachineName { get { return System.Environment.MachineName; } }
		public string PersonalFolder { get { return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal); } }
	}

	/// <summary>Raises PropertyChanged at once on the calling thread.</summary>
	public class PortablePropertyNotifyBase : IPropertyNotifyBase
	{
		private readonly PropertyNotifyBase _this;

		public PortablePropertyNotifyBase(PropertyNotifyBase thisPtr)
		{
			_this = thisPtr;
		}

		public void OnPropertyChanged(string propertyName)
		{
			// Subscribers are read anew on every notification, so ones added after this wrapper
			// was made are still reached.
			PropertyChangedEventHandler handler = _this.GetPropertyChangedHandler();
			if (handler != null)
			{
				// Handlers run synchronously on the calling thread; an exception in one stops the
				// rest and reaches the caller of OnPropertyChanged.
				handler(_this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	/// <summary>System.Threading.Mutex (reentrant, owned by the thread that waited).</summary>
	public class PortableMutex : IMutex
	{
		/// <summary>
		/// An unnamed mutex, seen only through this object. Each WaitOne needs one ReleaseMutex on
		/// the same thread; a release from a thread that does not own it throws
		/// ApplicationException.
		/// </summary>
		private readonly Mutex mutex = new Mutex();

		public bool WaitOne()
		{
			// Waits without a timeout, so the result is true unless an exception such as
			// AbandonedMutexException is thrown.
			return mutex.WaitOne();
		}

		public void ReleaseMutex()
		{
			mutex.ReleaseMutex();
		}
	}

	/// <summary>System.Threading.ReaderWriterLock.</summary>
	public class PortableReaderWriterLock : IReaderWriterLock
	{
		private readonly ReaderWriterLock rwLock = new ReaderWriterLock();

		/// <summary>
		/// -1 waits forever; when a finite timeout runs out, ReaderWriterLock throws
		/// ApplicationException instead of returning.
		/// </summary>
		public void AcquireReaderLock(int millisecondsTimeout = -1)
		{
			rwLock.AcquireReaderLock(millisecondsTimeout);
		}

		public void AcquireWriterLock(int millisecondsTimeout = -1)
		{
			// A thread that still holds a reader lock must give it up first; otherwise it waits on
			// its own lock, which never ends when the timeout is -1.
			rwLock.AcquireWriterLock(millisecondsTimeout);
		}

		public void ReleaseReaderLock()
		{
			rwLock.ReleaseReaderLock();
		}

		public void ReleaseWriterLock()
		{
			rwLock.ReleaseWriterLock();
		}

		public void ReleaseLock()
		{
			// Releases every reader or writer lock this thread holds, however many times it
			// acquired them.
			rwLock.ReleaseLock();
		}
	}

	/// <summary>System.Threading.Timer.</summary>
	public class PortableTimer : PELLERIX.CommonPCL.ITimer
	{
		private readonly Timer timer;

		public PortableTimer(PELLERIX.CommonPCL.TimerCallback cb, object state, int dueTime, int period)
		{
			// The timer starts at once: the first callback comes after dueTime ms, then every
			// period ms on thread pool threads. A period of 0 or -1 fires only once, and a dueTime
			// of -1 waits for Change.
			timer = new Timer(new System.Threading.TimerCallback(cb), state, dueTime, period);
		}

		public bool Change(int dueTime, int period)
		{
			return timer.Change(dueTime, period);
		}

		public void Dispose()
		{
			// Stops further callbacks; a callback already running can still finish after this
			// returns.
			timer.Dispose();
		}
	}

	/// <summary>
	/// FileInfo caches its values on first read, so Exists and Length keep the state of that
	/// moment; Length throws FileNotFoundException when the file is missing.
	/// </summary>
	public class PortableFileInfo : IFileInfo
	{
		private readonly FileInfo info;

		public PortableFileInfo(FileInfo info)
		{
			this.info = info;
		}

		public string Name { get { return info.Name; } }
		public string FullName { get { return info.FullName; } }
		public string DirectoryName { get { return info.DirectoryName; } }
		public bool Exists { get { return info.Exists; } }
		public long Length { get { return info.Length; } }
		public DateTime LastWriteTimeUtc { get { return info.LastWriteTimeUtc; } }
	}

	public class PortableDirectoryInfo : IDirectoryInfo
	{
		private readonly DirectoryInfo info;

		public PortableDirectoryInfo(DirectoryInfo info)
		{
			this.info = info;
		}

		public string Name { get { return info.Name; } }
		public string FullName { get { return info.FullName; } }
		public bool Exists { get { return info.Exists; } }

		public IFileInfo[] GetFiles(string searchPattern)
		{
			// Matches * and ? against names in this folder only, not in subfolders; throws
			// DirectoryNotFoundException when the folder is missing.
			FileInfo[] files = info.GetFiles(searchPattern);
			IFileInfo[] result = new IFileInfo[files.Length];
			for (int i = 0; i < files.Length; i++)
			{
				result[i] = new PortableFileInfo(files[i]);
			}
			return result;
		}
	}

	public class PortableIPAddress : IIPAddress
	{
		/// <summary>
		/// Equals and GetHashCode follow this field, so it must not be changed, for example by
		/// FromString, while the object is a key in a hash table.
		/// </summary>
		public IPAddress Address;

		public PortableIPAddress(IPAddress address)
		{
			Address = address;
		}

		public string DisplayIP
		{
			get { return Address.ToString(); }
		}

		public void FromString(string addr)
		{
			// Accepts IPv4 and IPv6 text and throws FormatException otherwise, leaving the old
			// address in place.
			Address = IPAddress.Parse(addr);
		}

		public override string ToString()
		{
			return DisplayIP;
		}

		public override bool Equals(object obj)
		{
			PortableIPAddress other = obj as PortableIPAddress;
			// Only another PortableIPAddress can be equal, never a plain IPAddress.
			return other != null && Address.Equals(other.Address);
		}

		public override int GetHashCode()
		{
			return Address.GetHashCode();
		}
	}

	public class PortableIPEndPoint : IIPEndPoint
	{
		public IPEndPoint EndPoint;

		public PortableIPEndPoint(IPEndPoint endPoint)
		{
			EndPoint = endPoint;
		}

		public IIPAddress Address
		{
			// Returns a fresh wrapper each call, which still compares equal because equality goes
			// by the address value.
			get { return new PortableIPAddress(EndPoint.Address); }
		}

		public int Port
		{
			get { return EndPoint.Port; }
		}

		public override string ToString()
		{
			return EndPoint.ToString();
		}

		public override bool Equals(object obj)
		{
			PortableIPEndPoint other = obj as PortableIPEndPoint;
			// Equal when both address and port match.
			return other != null && EndPoint.Equals(other.EndPoint);
		}

		public override int GetHashCode()
		{
			return EndPoint.GetHashCode();
		}
	}

	/// <summary>System.Net.Sockets.UdpClient behind IUdpClient.</summary>
	public class PortableUdpClient : IUdpClient
	{
		private readonly UdpClient client;

		public PortableUdpClient(UdpClient client)
		{
			this.client = client;
		}

		public bool EnableBroadcast
		{
			get { return client.EnableBroadcast; }
			set { client.EnableBroadcast = value; }
		}

		public bool DontFragment
		{
			get { return client.DontFragment; }
			set { client.DontFragment = value; }
		}

		public IAsyncResult BeginReceive(AsyncCallback requestCallback, object state)
		{
			return client.BeginReceive(requestCallback, state);
		}

		public byte[] EndReceive(IAsyncResult asyncResult, ref IIPEndPoint remoteEP)
		{
			// EndReceive fills remote with the sender of the datagram that arrived.
			IPEndPoint remote = null;
			byte[] data = client.EndReceive(asyncResult, ref remote);
			// Replaces the caller's variable, so whatever it held before is dropped.
			remoteEP = new PortableIPEndPoint(remote);
			return data;
		}

		public IAsyncResult BeginSend(byte[] datagram, int bytes, IIPEndPoint endPoint, AsyncCallback requestCallback, object state)
		{
			// The cast throws InvalidCastException unless the endpoint was made by this platform.
			return client.BeginSend(datagram, bytes, ((PortableIPEndPoint)endPoint).EndPoint, requestCallback, state);
		}

		public IAsyncResult BeginSend(byte[] datagram, int bytes, AsyncCallback requestCallback, object state)
		{
			return client.BeginSend(datagram, bytes, requestCallback, state);
		}

		public int EndSend(IAsyncResult asyncResult)
		{
			return client.EndSend(asyncResult);
		}

		public void Close()
		{
			client.Close();
		}

		public void Dispose()
		{
			client.Dispose();
		}
	}

	/// <summary>System.Net.Sockets.TcpClient behind ITcpClient.</summary>
	public class PortableTcpClient : ITcpClient
	{
		/// <summary>
		/// Created with the wrapper, so each PortableTcpClient can hold only one connection.
		/// </summary>
		private readonly TcpClient client = new TcpClient();

		public IAsyncResult BeginConnect(string host, int port, AsyncCallback requestCallback, object state)
		{
			return client.BeginConnect(host, port, requestCallback, state);
		}

		public void EndConnect(IAsyncResult asyncResult)
		{
			client.EndConnect(asyncResult);
		}

		public Stream GetStream()
		{
			// Throws InvalidOperationException until EndConnect has succeeded; the stream closes
			// along with the client.
			return client.GetStream();
		}

		public void Close()
		{
			client.Close();
		}

		public void Dispose()
		{
			client.Dispose();
		}
	}

	/// <summary>A log file written line by line with the time of each line; the file is replaced when opened.</summary>
	public class PortableLogFile : ILogFile, IDisposable
	{
		/// <summary>
		/// Serialises WriteLine with Dispose, so a line is never written to a writer that is being
		/// closed.
		/// </summary>
		private readonly object sync = new object();
		private readonly string _name;
		private StreamWriter writer;

		public PortableLogFile(string name, string path)
		{
			_name = name;
			// FileMode.Create empties an existing file; other handles may read while it is
			// written, and with AutoFlush each line reaches the file at once.
			writer = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read), Encoding.UTF8);
			writer.AutoFlush = true;
		}

		public string Name
		{
			get { return _name; }
		}

		public void WriteLine(string line)
		{
			lock (sync)
			{
				// After Dispose the writer is null and further lines are dropped without an error.
				if (writer != null)
				{
					// Local time of day with no date, e.g. "14:05:09.123 started".
					writer.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
				}
			}
		}

		public void Dispose()
		{
			lock (sync)
			{
				if (writer != null)
				{
					writer.Dispose();
					// Setting null makes a second Dispose, and any later WriteLine, do nothing.
					writer = null;
				}
			}
		}
	}
}
