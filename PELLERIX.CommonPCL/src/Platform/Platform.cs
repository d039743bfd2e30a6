/*
 * Implements IPlatform on plain .NET by forwarding each call to the standard library and wrapping
 * files, sockets, addresses, timers, locks and log files in the Portable classes. Addresses and
 * endpoints handed back in are cast to PortableIPAddress or PortableIPEndPoint, so they must have
 * been made by this platform. Tracing and metric calls go on to the static Tracer and Metrics, so
 * every Platform instance shares that state. Features this platform lacks return empty strings,
 * false or null, do nothing, or throw.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using PELLERIX.CommonPCL;

namespace PELLERIX.Platform
{
	/// <summary>
	/// Portable IPlatform in plain .NET, used by the libraries when the application hands in none
	/// (e.g. DB.Platform). It has no UI thread: delegates are called on the calling thread. Things only
	/// a desktop platform has (speech, sound, registry, machine codes, the coder, DPAPI) are absent.
	/// </summary>
	public class Platform : IPlatform
	{
		/// <summary>
		/// Made on the first read of Environment and kept from then on, so every later read returns
		/// the same object.
		/// </summary>
		private PortableEnvironment _environment;

		/// <summary>
		/// Folder of the log files made by CreateLogFile (the temp folder unless set).
		/// </summary>
		public string LogFolder { get; set; }

		public Platform()
		{
			// CreateLogFile reads LogFolder at each call, so changing it affects only log files
			// created afterwards.
			LogFolder = Path.GetTempPath();
		}

		public IEnvironment Environment
		{
			get
			{
				// Lazy creation: nothing is built until a caller first asks for the environment.
				if (_environment == null)
				{
					_environment = new PortableEnvironment();
				}
				return _environment;
			}
		}

		public IPropertyNotifyBase CreatePropertyNotifyBase(PropertyNotifyBase thisPtr)
		{
			return new PortablePropertyNotifyBase(thisPtr);
		}

		public IMutex CreateMutex()
		{
			return new PortableMutex();
		}

		public void Sleep(int ms)
		{
			System.Threading.Thread.Sleep(ms);
		}

		public IReaderWriterLock CreateReaderWriterLock()
		{
			return new PortableReaderWriterLock();
		}

		public IDirectoryInfo GetDirectoryInfo(string path)
		{
			return new PortableDirectoryInfo(new DirectoryInfo(path));
		}

		public string CombinePath(string part1, string part2)
		{
			return Path.Combine(part1, part2);
		}

		public void DeleteFile(string name)
		{
			File.Delete(name);
		}

		public IFileInfo GetFileInfo(string name)
		{
			return new PortableFileInfo(new FileInfo(name));
		}

		public bool FileExists(string name)
		{
			return File.Exists(name);
		}

		public Stream OpenFileForReading(string name)
		{
			// FileMode.Open throws if the file does not exist; FileShare.Read lets other readers
			// in while this stream is open but refuses any writer.
			return new FileStream(name, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		public Stream OpenFileForWriting(string name)
		{
			// FileMode.Create creates the file or cuts an existing one to zero length;
			// FileShare.None refuses every other open until this stream is disposed.
			return new FileStream(name, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
		}

		public Stream OpenFile(string name, bool createNew, bool read, bool write, bool shareRead, bool shareWrite)
		{
			// Access starts as Read, so read=false with write=false still opens for reading.
			// Example: read=true, write=false gives Read; read=false, write=true gives Write; both
			// true give ReadWrite.
			FileAccess fileAccess = FileAccess.Read;
			if (write && read)
			{
				fileAccess = FileAccess.ReadWrite;
			}
			else if (write)
			{
				fileAccess = FileAccess.Write;
			}

			// Sharing starts as None and widens only for the flags that are set; both flags give
			// ReadWrite.
			FileShare fileShare = FileShare.None;
			if (shareRead && shareWrite)
			{
				fileShare = FileShare.ReadWrite;
			}
			else if (shareRead)
			{
				fileShare = FileShare.Read;
			}
			else if (shareWrite)
			{
				fileShare = FileShare.Write;
			}

			// With createNew an existing file is emptied; without it, its content is kept and the
			// stream starts at position 0.
			return new FileStream(name, createNew ? FileMode.Create : FileMode.OpenOrCreate, fileAccess, fileShare);
		}

		/// <summary>
		/// No machine code on a plain .NET platform: 0, as when none can be read.
		/// </summary>
		public int GetSecureCode()
		{
			return 0;
		}

		/// <summary>
		/// No hardware code on a plain .NET platform: the empty string, as when none can be determined.
		/// </summary>
		public string GetSecureCodeV2()
		{
			return "";
		}

		public string GetResourceString(string key)
		{
			// There are no resources here, so the key itself comes back and is what callers
			// display.
			return key;
		}

		/// <summary>
		/// No speech engine: null (callers then stay silent).
		/// </summary>
		public ISpeechSynthesizer CreateSpeech()
		{
			return null;
		}

		public string HtmlDecode(string str)
		{
			return WebUtility.HtmlDecode(str);
		}

		public void SetThreadExecutionState(uint state)
		{
		}

		public void PlaySound(string soundFile)
		{
		}

		public void CallDelegate(Delegate delegateToInvoke, object[] parameters)
		{
			// Runs synchronously on the calling thread. The parameters must match the delegate's
			// signature in count and type, and an exception thrown inside the delegate reaches the
			// caller wrapped in a TargetInvocationException.
			delegateToInvoke.DynamicInvoke(parameters);
		}

		/// <summary>
		/// Without a UI thread every thread counts as the main thread.
		/// </summary>
		public bool IsMainThread()
		{
			return true;
		}

		public void CallDelegateOnMainThread(Delegate delegateToInvoke, object[] parameters)
		{
			// Same as CallDelegate: because IsMainThread is always true, no switch of thread is
			// needed.
			delegateToInvoke.DynamicInvoke(parameters);
		}

		public ITcpClient CreateTCPClient()
		{
			return new PortableTcpClient();
		}

		public IUdpClient CreateUDPClient()
		{
			return new PortableUdpClient(new UdpClient());
		}

		public IUdpClient CreateUDPClient(IIPEndPoint endpoint)
		{
			// The cast throws InvalidCastException for any other IIPEndPoint type; this UdpClient
			// constructor binds the socket to that local endpoint.
			return new PortableUdpClient(new UdpClient(((PortableIPEndPoint)endpoint).EndPoint));
		}

		public IIPEndPoint CreateIPEndPoint(IIPAddress ip, int port)
		{
			return new PortableIPEndPoint(new IPEndPoint(((PortableIPAddress)ip).Address, port));
		}

		public IIPEndPoint CreateIPEndPoint(int port)
		{
			// IPAddress.Any listens on all local interfaces at the given port.
			return new PortableIPEndPoint(new IPEndPoint(IPAddress.Any, port));
		}

		public IIPAddress CreateIPAddress(byte[] addr)
		{
			return new PortableIPAddress(new IPAddress(addr));
		}

		public IIPAddress CreateIPAddress(long addr)
		{
			return new PortableIPAddress(new IPAddress(addr));
		}

		public IIPAddress CreateIPAddress(string addr)
		{
			// Starts from address 0 and then replaces it; IPAddress.Parse throws FormatException
			// on bad text, so no half-made address is returned.
			PortableIPAddress a = new PortableIPAddress(new IPAddress(0));
			a.FromString(addr);
			return a;
		}

		public IIPAddress GetAnyIPAddress()
		{
			return new PortableIPAddress(IPAddress.Any);
		}

		public IIPAddress[] GetLocalIPAddresses()
		{
			List<IIPAddress> addrList = new List<IIPAddress>();
			// Resolves this machine's own host name and keeps only the IPv4 entries, in the order
			// the resolver gives them; the result can be an empty array.
			foreach (var ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
			{
				if (ip.AddressFamily == AddressFamily.InterNetwork)
				{
					addrList.Add(new PortableIPAddress(ip));
				}
			}
			return addrList.ToArray();
		}

		public IIPAddress[] GetBroadcastIPAddresses()
		{
			return new IIPAddress[] { new PortableIPAddress(IPAddress.Broadcast) };
		}

		public string GetHostName()
		{
			return "";
		}

		public string GetHostName(IIPAddress address)
		{
			return "";
		}

		/// <summary>
		/// MD5 of the string's UTF-8 bytes as 32 lower case hex digits.
		/// </summary>
		public string createMD5(string str)
		{
			// Hashes UTF-8 bytes, so for non-ASCII text the result differs from createWideMD5,
			// which hashes UTF-16.
			return MD5.GetHashString(str, Encoding.UTF8);
		}

		public byte[] createMD5(byte[] buffer)
		{
			// The raw 16 hash bytes, not hex text.
			return System.Security.Cryptography.MD5.HashData(buffer);
		}

		/// <summary>
		/// The program's coder is part of the application, not of this platform.
		/// </summary>
		public byte[] Encrypt(byte[] buffer)
		{
			throw new NotSupportedException("Encrypt needs the application's platform.");
		}

		public byte[] Decrypt(byte[] buffer)
		{
			throw new NotSupportedException("Decrypt needs the application's platform.");
		}

		/// <summary>
		/// DPAPI exists only on Windows.
		/// </summary>
		public byte[] Protect(byte[] data, byte[] entropy, Protect_DataProtectionScope scope)
		{
			throw new PlatformNotSupportedException("Data protection needs the Windows platform.");
		}

		public byte[] Unprotect(byte[] data, byte[] entropy, Protect_DataProtectionScope scope)
		{
			throw new PlatformNotSupportedException("Data protection needs the Windows platform.");
		}

		/// <summary>
		/// MD5 of the string's UTF-16 bytes as four 32 bit words, each as 8 hex digits.
		/// </summary>
		public string createWideMD5(string str)
		{
			// Encoding.Unicode gives little-endian UTF-16 bytes, two per character for most text.
			byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.Unicode.GetBytes(str));
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < 4; i++)
			{
				// BitConverter reads each group of 4 bytes in the machine's byte order. On a
				// little-endian machine hash bytes 01 02 03 04 print as "04030201", so the text
				// can differ from the usual byte-by-byte hex form; the digits are upper case.
				sb.Append(BitConverter.ToUInt32(hash, i * 4).ToString("X8"));
			}
			return sb.ToString();
		}

		public void TraceWrite(string str)
		{
			System.Diagnostics.Trace.Write(str);
		}

		public void TraceWriteLine(string str)
		{
			System.Diagnostics.Trace.WriteLine(str);
		}

		public PELLERIX.CommonPCL.ITimer CreateTimer(TimerCallback cb, object state, int dueTime, int period)
		{
			return new PortableTimer(cb, state, dueTime, period);
		}

		public string GetDeviceManufacturer()
		{
			return "";
		}

		public string GetDeviceModel()
		{
			return "";
		}

		public string GetDeviceHardwareVersion()
		{
			return "";
		}

		public string GetDeviceFirmwareVersion()
		{
			return "";
		}

		public string GetDeviceName()
		{
			// Null rather than the empty string the other device getters return, so callers must
			// test for null.
			return null;
		}

		public void ReviewApp()
		{
		}

		public Task<bool> LaunchUriAsync(Uri uri)
		{
			// Nothing is opened; the task is already finished with false.
			return Task.FromResult(false);
		}

		public void TryEnterFullScreenMode()
		{
		}

		public bool IsFullScreenMode()
		{
			return false;
		}

		public void ExitFullScreenMode()
		{
		}

		/// <summary>
		/// No store on this platform: a purchase never succeeds.
		/// </summary>
		public Task<bool> RequestProductPurchase(string key)
		{
			return Task.FromResult(false);
		}

		public void SetAddRange(ref HttpWebRequest req, long start, long to)
		{
			// The range is inclusive at both ends: start 0 and to 99 ask for the first 100 bytes.
			req.AddRange(start, to);
		}

		public void SetUserAgent(ref HttpWebRequest req)
		{
			req.UserAgent = UserAgent();
		}

		public string UserAgent()
		{
			// Only the OS description changes between machines; the rest of the text is fixed.
			return "GARVATRO30 (" + System.Runtime.InteropServices.RuntimeInformation.OSDescription + "; Version:" + 30420.ToString() + ")";
		}

		public void TracerFail(string msg, string detail = "")
		{
			// This and the following tracer methods forward unchanged to the static Tracer, so all
			// platforms write to the same trace output.
			PELLERIX.Trace.Tracer.Fail(msg, detail);
		}

		public void TracerError(string msg, string detail = "")
		{
			PELLERIX.Trace.Tracer.Error(msg, detail);
		}

		public void TracerWarning(string msg, string detail = "")
		{
			PELLERIX.Trace.Tracer.Warning(msg, detail);
		}

		public void TracerInformation(string msg, string detail = "")
		{
			PELLERIX.Trace.Tracer.Information(msg, detail);
		}

		public void TracerWriteLine(string msg, string detail = "", TracerCategory category = TracerCategory.Monitor)
		{
			PELLERIX.Trace.Tracer.WriteLine(msg, detail, category);
		}

		public void TracerWrite(string msg, TracerCategory category = TracerCategory.Monitor)
		{
			PELLERIX.Trace.Tracer.Write(msg, category);
		}

		public ITraceChannel GetTraceChannel(string name)
		{
			// A new channel object on each call.
			return new PELLERIX.Trace.TraceChannel(name);
		}

		public void MetricSetValue(string key, double value)
		{
			PELLERIX.Trace.Metrics.SetMetric(key, value);
		}

		public void MetricIncValue(string key, double step = 1)
		{
			PELLERIX.Trace.Metrics.IncreaseMetric(key, step);
		}

		public void MetricDecValue(string key, double step = 1)
		{
			PELLERIX.Trace.Metrics.DecreaseMetric(key, step);
		}

		public IMetricChannel GetMetricChannel(string key)
		{
			// A new channel object each call, yet it shares value, minimum and maximum with every
			// other channel of the same key.
			return new PELLERIX.Trace.MetricChannel(key);
		}

		public ILogFile CreateLogFile(string name)
		{
			// The file is LogFolder/name.log and is emptied when opened. A second log with the
			// same name while the first is still open fails with an IOException, because the first
			// stream lets other handles only read.
			return new PortableLogFile(name, Path.Combine(LogFolder, name + ".log"));
		}

		public CultureInfo GetCurrentCultureInfo()
		{
			// The UI culture of the calling thread, not its formatting culture (CurrentCulture).
			return System.Threading.Thread.CurrentThread.CurrentUICulture;
		}
	}
}
