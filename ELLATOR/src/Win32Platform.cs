using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using System.IO;
using System.Text;
using System.Management;
using System.Windows.Controls;
using System.Net.Sockets;
using System.Net;
using System.Globalization;
using System.Resources;
using Microsoft.Win32;
using System.Linq;
using System.Collections.Concurrent;

using System.Threading;
using System.Web;
using System.Security.Cryptography;
using InTheHand.Net;

using PELLERIX.CommonPCL;
using PELLERIX.Common;

namespace GARVATRO
{
	#region Win32PlatformImpl

	/// <summary>
	/// Win32 implementation of the IPlatform.
	/// </summary>
	public class Win32PlatformImpl : IPlatform
	{
		#region IPlatform Members

		Win32Environment _environment;

		/// <summary>
		/// Gets an instance of the IEnvironment.
		/// </summary>
		public IEnvironment Environment
		{
			get
			{
				// Created lazily; not guarded against concurrent first access, so two threads may
				// each create an instance.
				if (_environment == null)
				{
					_environment = new Win32Environment();
				}
				return _environment;
			}
		}

		/// <summary>
		/// Constructor for the INotifyPropertyChanged interface.
		/// </summary>
		/// <param name="thisPtr">this pointer of the object that uses this interface</param>
		/// <returns></returns>
		public IPropertyNotifyBase CreatePropertyNotifyBase(PELLERIX.CommonPCL.PropertyNotifyBase thisPtr)
		{
			return new Win32PropertyNotifyBase(thisPtr);
		}

		/// <summary>
		/// Creates a mutex object.
		/// </summary>
		/// <returns></returns>
		public IMutex CreateMutex()
		{
			return new Win32PlatformMutex();
		}

		/// <summary>
		/// Wraps the platform specific sleeping mechanism for the current thread.
		/// </summary>
		/// <param name="ms">the time to sleep in milliseconds</param>
		public void Sleep(int ms)
		{
			System.Threading.Thread.Sleep(ms);
		}

		/// <summary>
		/// Creates the platform specific reader/writer lock.
		/// </summary>
		/// <returns></returns>
		public IReaderWriterLock CreateReaderWriterLock()
		{
			return new Win32PlatformReaderWriterLock();
		}

		/// <summary>
		/// Returns the DirectoryInfo of a directory.
		/// </summary>
		/// <param name="path">the path to the directory</param>
		/// <returns></returns>
		public IDirectoryInfo GetDirectoryInfo(string path)
		{
			return new DirectoryInfo_Win32(path);
		}

		/// <summary>
		/// Combines two parts of a path together separated by the OSs directory separater.
		/// On Win the separator is '\', on IOS it is '/'.
		/// </summary>
		/// <param name="part1">the first part of the path</param>
		/// <param name="part2">the second part of the path</param>
		/// <returns></returns>
		public string CombinePath(string part1, string part2)
		{
			return Path.Combine(part1, part2);
		}

		/// <summary>
		/// Deletes a given file.
		/// </summary>
		/// <param name="name">name of the file to be deleted</param>
		public void DeleteFile(string name)
		{
			File.Delete(name);
		}

		/// <summary>
		/// Returns the FileInfo of a file.
		/// </summary>
		/// <param name="name">name of the file</param>
		/// <returns></returns>
		public IFileInfo GetFileInfo(string name)
		{
			return new FileInfo_Win32(name);
		}

		/// <summary>
		/// Checks if a file exists.
		/// </summary>
		/// <param name="name">name of the file</param>
		/// <returns></returns>
		public bool FileExists(string name)
		{
			return File.Exists(name);
		}

		/// <summary>
		/// Opens an existing file for reading.
		/// </summary>
		/// <param name="name">name of the file</param>
		/// <returns></returns>
		public Stream OpenFileForReading(string name)
		{
			// Other processes may still read the file but cannot write it while it is open.
			return new FileStream(name, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		/// <summary>
		/// Opens a file for writing.
		/// If it already exists it will be overwritten.
		/// </summary>
		/// <param name="name">name of the file</param>
		/// <returns></returns>
		public Stream OpenFileForWriting(string name)
		{
			// Truncates an existing file and opens it exclusively.
			return new FileStream(name, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
		}

		/// <summary>
		/// Opens a file with the given attributes.
		/// </summary>
		/// <param name="name">name of the file</param>
		/// <param name="createNew">if nonzero a new file will be created and overwrite an existing file</param>
		/// <param name="read">if nonzero the file will be open for reading</param>
		/// <param name="write">if nonzero the file will be open for writing</param>
		/// <param name="shareRead">if nonzero the file can be shared for reading</param>
		/// <param name="shareWrite">if nonzero the file can be shared for writing</param>
		/// <returns></returns>
		public Stream OpenFile(string name, bool createNew, bool read, bool write, bool shareRead, bool shareWrite)
		{
			// With neither read nor write set, access falls back to read-only.
			FileAccess fileAccess = FileAccess.Read;
			if (write && read)
			{
				fileAccess = FileAccess.ReadWrite;
			}
			else if (write)
			{
				fileAccess = FileAccess.Write;
			}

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

			// Without createNew an existing file is kept and its contents are not truncated.
			return new FileStream(name, createNew ? System.IO.FileMode.Create : System.IO.FileMode.OpenOrCreate, fileAccess, fileShare);
		}

		/// <summary>
		/// Gets the unique for creating the local secure file.
		/// </summary>
		public int GetSecureCode()
		{
			int secureCode = 0;
			try
			{
				int iDefValue = 0;
				object value1 = null;
				object value2 = null;
				// Both registry views are read because a 32-bit process would otherwise see only
				// the redirected view; the larger value wins.
				RegistryKey reg64 = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry64);
				reg64 = reg64.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
				if (reg64 != null)
				{
					value2 = reg64.GetValue("InstallDate", iDefValue);
				}

				RegistryKey reg32 = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry32);
				reg32 = reg32.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
				if (reg32 != null)
				{
					value1 = reg32.GetValue("InstallDate", iDefValue);
				}

				// A missing value or key leaves null, which converts to 0, so the code is 0 when
				// neither view has a value.
				uint intValue1 = System.Convert.ToUInt32(value1); // because of 32bit
				uint intValue2 = System.Convert.ToUInt32(value2); // because of 64bit
				// Values above int.MaxValue turn negative through the unchecked cast.
				secureCode = (int)((intValue2 > intValue1) ? intValue2 : intValue1);
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("LicenseConfig.loadSecureCode: " + e.Message);
			}

			// Returns 0 on any failure, which callers cannot tell apart from a missing value.
			return secureCode;
		}

		/// <summary>
		/// Implements the second version of creating the unique code for
		/// license and secure file protection.
		/// 
		/// The code is built from the board and BIOS informations of the hardware.
		/// </summary>
		///<returns>Returns an emprty string, if none could be determined.</returns>
		public string GetSecureCodeV2()
		{
			string result = "";
			try
			{
				string mBios = WMIIdentifier("Win32_BIOS", "Manufacturer");
				string nBios = WMIIdentifier("Win32_BIOS", "SerialNumber");
				string mBaseboard = WMIIdentifier("Win32_BaseBoard", "Manufacturer");
				string nBaseboard = WMIIdentifier("Win32_BaseBoard", "SerialNumber");

				// Labels keep the fields apart, so the same text cannot shift from one field into
				// the next and give the same hash. Changing labels or order changes every derived
				// code.
				result = createMD5("BIOSM:" + mBios + "BIOSS:" + nBios + "BOARDM:" + mBaseboard + "BOARDS:" + nBaseboard);
			}
			catch (Exception)
			{
				result = "";
			}

			return result;
		}

		/// <summary>
		/// Gets a WMI identifier for the computer.
		/// </summary>
		/// <param name="wmiClass">the wm class name</param>
		/// <param name="wmiProperty">the wmi property name</param>
		public string WMIIdentifier(string wmiClass, string wmiProperty)
		{
			string result = "";
			ManagementClass mc = new ManagementClass(wmiClass);
			// Takes the first instance whose property is readable; a null property throws and the
			// next instance is tried.
			foreach (ManagementObject mo in mc.GetInstances())
			{
				if (result == "")
				{
					try
					{
						result = mo[wmiProperty].ToString().Trim();
						break;
					}
					catch (Exception)
					{
					}
				}
			}
			// Empty string if the class has no instances or none has a readable value.
			return result;

		}

		/// <summary>
		/// Gets a string from the platform's resource file.
		/// </summary>
		/// <param name="key">the key/name of the string</param>
		/// <returns></returns>
		public string GetResourceString(string key)
		{
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.Contains(key))
			{
				return (string)Application.Current.Resources[key];
			}
			// A missing key comes back as the key itself, never as null.
			return key;
		}

		/// <summary>
		/// Creates a text to speak interface.
		/// </summary>
		/// <returns></returns>
		public ISpeechSynthesizer CreateSpeech()
		{
			return new SpeechSynthesizer_Win32();
		}

		/// <summary>
		/// Decodes HTML entities.
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public string HtmlDecode(string str)
		{
			return HttpUtility.HtmlDecode(str);
		}

		/// <summary>
		/// Calls the native version of SetThreadExecutionState.
		/// </summary>
		/// <param name="state">execution state flags</param>
		public void SetThreadExecutionState(uint state)
		{
			PELLERIX.Common.Helper.SetThreadExecutionState((PELLERIX.Common.EXECUTION_STATE)state);
		}

		/// <summary>
		/// Plays a sound file.
		/// </summary>
		/// <param name="soundFile"></param>
		public void PlaySound(string soundFile)
		{
			System.Media.SoundPlayer player = new System.Media.SoundPlayer(soundFile);
			player.Play();
		}

		/// <summary>
		/// Calls the given delegate on the main thread.
		/// </summary>
		/// <param name="delegateToInvoke">the delegate to be invoked</param>
		/// <param name="parameters">parameters of the delegate</param>
		public void CallDelegate(System.Delegate delegateToInvoke, object[] parameters)
		{
			PELLERIX.Common.Helper.callDelegate(delegateToInvoke, parameters);
		}

		/// <summary>
		/// Checks if the current thread is the mainthread.
		/// </summary>
		public bool IsMainThread()
		{
			System.Windows.Threading.Dispatcher mainDispatcher = Application.Current != null ? Application.Current.Dispatcher : null;
			// Without a running WPF application every thread counts as the main thread.
			return mainDispatcher == null || mainDispatcher.Thread == Thread.CurrentThread;
		}

		/// <summary>
		/// Calls the given delegate on the main thread.
		/// </summary>
		/// <param name="delegateToInvoke">the delegate to be invoked</param>
		/// <param name="parameters">parameters of the delegate</param>
		public void CallDelegateOnMainThread(System.Delegate delegateToInvoke, object[] parameters)
		{
			PELLERIX.Common.Helper.callDelegate(delegateToInvoke, parameters);
		}

		/// <summary>
		/// Creates an instance of the tcp client.
		/// </summary>
		public ITcpClient CreateTCPClient()
		{
			return new Win32TcpClient();
		}

		/// <summary>
		/// Creates an instance of the udp client.
		/// </summary>
		public IUdpClient CreateUDPClient()
		{
			return new Win32UdpClient();
		}

		/// <summary>
		/// Creates an instance of the udp client for the given endpoint.
		/// </summary>
		public IUdpClient CreateUDPClient(IIPEndPoint endpoint)
		{
			// Accepts only endpoints created by this platform; any other implementation fails the
			// cast.
			return new Win32UdpClient(((Win32IPEndPoint)endpoint).endPoint);
		}

		/// <summary>
		/// Creates an instance of the IIPEndPoint.
		/// </summary>
		/// <param name="ip"></param>
		/// <param name="port"></param>
		public IIPEndPoint CreateIPEndPoint(IIPAddress ip, int port)
		{
			return new Win32IPEndPoint(((Win32IPAddress)ip).address, port);
		}

		/// <summary>
		/// Creates an instance of the IIPEndPoint for tcp listeners.
		/// </summary>
		/// <param name="port"></param>
		/// <returns></returns>
		public IIPEndPoint CreateIPEndPoint(int port)
		{
			return new Win32IPEndPoint(IPAddress.Any, port);
		}

		/// <summary>
		/// Creates an instance of the IIPAddress from an array of bytes.
		/// </summary>
		public IIPAddress CreateIPAddress(byte[] addr)
		{
			return new Win32IPAddress(new IPAddress(addr));
		}

		/// <summary>
		/// Creates an instance of the IIPAddreess from a long number.
		/// </summary>
		public IIPAddress CreateIPAddress(long addr)
		{
			// The long holds the IPv4 address in network byte order in its low 32 bits.
			return new Win32IPAddress(new IPAddress(addr));
		}

		/// <summary>
		/// Creates an instance of the IIPAddress from a string.
		/// </summary>
		public IIPAddress CreateIPAddress(string addr)
		{
			// Starts from address 0 and is then overwritten by the parsed string.
			Win32IPAddress a = new Win32IPAddress(new IPAddress(0));
			a.FromString(addr);
			return a;
		}

		/// <summary>
		/// Gets the ip address that stands for all local interfaces.
		/// </summary>
		public IIPAddress GetAnyIPAddress()
		{
			return new Win32IPAddress(IPAddress.Any);
		}

		/// <summary>
		/// Returns all IP addresses of the local network interfaces.
		/// </summary>
		public IIPAddress[] GetLocalIPAddresses()
		{
			List<Win32IPAddress> addrList = new List<Win32IPAddress>();

			// Add all IPv4 addresses
			foreach (var ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
			{
				if (ip.AddressFamily == AddressFamily.InterNetwork)
				{
					addrList.Add(new Win32IPAddress(ip));
				}
			}

			return addrList.ToArray<IIPAddress>();
		}

		/// <summary>
		/// Gets the broadcast ip address for broadcast transmission.
		/// </summary>
		public IIPAddress[] GetBroadcastIPAddresses()
		{
			// Only the limited broadcast address, not per-subnet broadcast addresses.
			return new IIPAddress[] { new Win32IPAddress(IPAddress.Broadcast) };
		}

		/// <summary>
		/// Returns the host name of the computer.
		/// </summary>
		public string GetHostName()
		{
			return "";
		}

		/// <summary>
		/// Returns the host name of computer running with the given ip address.
		/// </summary>
		/// <param name="address"></param>
		/// <returns></returns>
		public string GetHostName(IIPAddress address)
		{
			return "";
		}

		public string createMD5(string str)
		{
			return ObveRia.Helper.createMD5(str);
		}

		public byte[] createMD5(byte[] buffer)
		{
			return ObveRia.Helper.createMD5(buffer);
		}

		/// <summary>
		/// Shared coder, created on first use.
		/// </summary>
		private static GARVATRO.CourseManager.Coder coder;
		private static void initializeCoder()
		{
			if (coder != null)
			{
				return;
			}

			string gid = "{CODER_KEY_PLACEHOLDER}";
			// Substring drops the leading brace of the key string.
			coder = new GARVATRO.CourseManager.Coder("platformImpl", gid.Substring(1));
		}

		/// <summary>
		/// Encrypts the given buffer.
		/// </summary>
		public byte[] Encrypt(byte[] buffer)
		{
			initializeCoder();
			MemoryStream mem = new MemoryStream();
			BinaryWriter br = new BinaryWriter(mem, Encoding.UTF8);
			// Length prefix first, so Decrypt knows how many payload bytes to return and can
			// ignore padding after them.
			br.Write(buffer.Length);
			br.Write(buffer, 0, buffer.Length);
			// Payloads under 50 bytes get a fixed trailing string, so the encrypted block is never
			// tiny; Decrypt discards it through the length prefix.
			if (buffer.Length < 50)
			{
				br.Write("fwggn1vMnVv97BDOFdQMtEtGiqkC9CTIUHcYkEyDVBhyCAdKssKoWIL6D1lWtMNcxfqMhkerk7NNFaidvcvb1O3wHxrjzXacCEDa");
			}

			// The writer is not flushed before reading back; this relies on BinaryWriter passing
			// writes straight to the MemoryStream.
			mem.Position = 0;
			byte[] buf = new byte[mem.Length];
			int num = mem.Read(buf, 0, (int)mem.Length);
			br.Dispose();
			mem.Dispose();
			return coder.Encrypt(buf);
		}

		/// <summary>
		/// Decrypts the given buffer.
		/// </summary>
		public byte[] Decrypt(byte[] buffer)
		{
			initializeCoder();

			MemoryStream mem = new MemoryStream(coder.Decrypt(buffer));
			mem.Position = 0;
			BinaryReader br = new BinaryReader(mem, Encoding.UTF8);
			// The first four bytes give the payload length; a corrupt or foreign buffer gives a
			// wrong length and the allocation or read fails.
			int le = br.ReadInt32();
			byte[] buf = new byte[le];
			// Trailing padding after the payload is never read.
			int num = mem.Read(buf, 0, le);
			br.Dispose();
			mem.Dispose();
			return buf;
		}

		/// <summary>
		/// Protects sensitive data by encrypting it using the Windows Data Protection API (DPAPI).
		/// </summary>
		/// <param name="data">The data to encrypt.</param>
		/// <param name="entropy">An optional additional byte array used to increase the complexity of the encryption, or null for no additional complexity.</param>
		/// <param name="scope">A DataProtectionScope value that specifies the scope of encryption.</param>
		/// <returns>An array of bytes representing the encrypted data.</returns>
		public byte[] Protect(byte[] data, byte[] entropy, Protect_DataProtectionScope scope)
		{
			// The same entropy and scope must be passed to Unprotect. CurrentUser data can only be
			// decrypted by the same user; LocalMachine data only on the same machine.
			return ProtectedData.Protect(data, entropy, (DataProtectionScope)scope);
		}

		/// <summary>
		/// Decrypts data protected by the Windows Data Protection API (DPAPI).
		/// </summary>
		/// <param name="data">The data to decrypt.</param>
		/// <param name="entropy">The additional byte array that was used to encrypt the data, or null.</param>
		/// <param name="scope">A DataProtectionScope value that specifies the scope of encryption.</param>
		/// <returns>An array of bytes representing the decrypted data.</returns>
		public byte[] Unprotect(byte[] data, byte[] entropy, Protect_DataProtectionScope scope)
		{
			return ProtectedData.Unprotect(data, entropy, (DataProtectionScope)scope);
		}

		/// <summary>
		/// Creates a MD5 value as 4 * long as string.
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public string createWideMD5(string str)
		{
			return ObveRia.Helper.createWideMD5(str);
		}

		public void TraceWrite(string str)
		{
			System.Diagnostics.Trace.Write(str);
		}

		public void TraceWriteLine(string str)
		{
			System.Diagnostics.Trace.WriteLine(str);
		}

		/// <summary>
		/// Creates a timer for the native platform.
		/// </summary>
		/// <param name="cb">the callback to be called when the timer triggers</param>
		/// <param name="state">the state to be passed to the callback</param>
		/// <param name="dueTime">the due time of the callback in milliseconds</param>
		/// <param name="period">the callback repetition time in milliseconds</param>
		public PELLERIX.CommonPCL.ITimer CreateTimer(PELLERIX.CommonPCL.TimerCallback cb, object state, int dueTime, int period)
		{
			return new Win32Timer(cb, state, dueTime, period);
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
			return null;
		}

		public async void ReviewApp()
		{
		}

		public async Task<bool> LaunchUriAsync(Uri uri)
		{
			return false;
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

		public async Task<bool> RequestProductPurchase(string key)
		{
			return false;
		}

		public void SetAddRange(ref System.Net.HttpWebRequest req, long start, long to)
		{
			req.AddRange(start, to);
		}

		public void SetUserAgent(ref System.Net.HttpWebRequest req)
		{
			req.UserAgent = UserAgent();
		}

		public string UserAgent()
		{
			// The platform version comes from OSVersion, whose result depends on the application
			// manifest on newer Windows.
			return "GARVATRO30 (Windows NT " + System.Environment.OSVersion.Version.Major.ToString() + "." + System.Environment.OSVersion.Version.Minor.ToString() + "; Version:" + 30420.ToString() + ")";
		}

		public void TracerFail(string msg, string detail = "")
		{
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

		public void TracerWriteLine(string msg, string detail = "", PELLERIX.CommonPCL.TracerCategory category = TracerCategory.Monitor)
		{
			PELLERIX.Trace.Tracer.WriteLine(msg, detail, category);
		}

		public void TracerWrite(string msg, PELLERIX.CommonPCL.TracerCategory category = TracerCategory.Monitor)
		{
			PELLERIX.Trace.Tracer.Write(msg, category);
		}

		public PELLERIX.CommonPCL.ITraceChannel GetTraceChannel(string name)
		{
			return new Win32TraceChannel(name);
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

		public PELLERIX.CommonPCL.IMetricChannel GetMetricChannel(string key)
		{
			return new Win32MetricChannel(key);
		}

		public PELLERIX.CommonPCL.ILogFile CreateLogFile(string name)
		{
			return new Win32LogFile(name);
		}

		/// <summary>
		/// Gets the current culture info set for the UI.
		/// </summary>
		/// <returns></returns>
		public CultureInfo GetCurrentCultureInfo()
		{
			return System.Threading.Thread.CurrentThread.CurrentUICulture;
		}

		#endregion
	}
	#endregion

	public class Win32TraceChannel : PELLERIX.CommonPCL.ITraceChannel
	{
		PELLERIX.Trace.TraceChannel _channel;

		public Win32TraceChannel(string name)
		{
			_channel = new PELLERIX.Trace.TraceChannel(name);
		}

		public string Name
		{
			get
			{
				return _channel.Name;
			}
		}

		public int IndentSize
		{
			get
			{
				return _channel.IndentSize;
			}
			set
			{
				_channel.IndentSize = value;
			}
		}

		public int IndentLevel
		{
			get
			{
				return _channel.IndentLevel;
			}
			set
			{
				_channel.IndentLevel = value;
			}
		}

		public void Fail(string msg, string detail = "")
		{
			_channel.Fail(msg, detail);
		}

		public void Error(string msg, string detail = "")
		{
			_channel.Error(msg, detail);
		}

		public void Warning(string msg, string detail = "")
		{
			_channel.Warning(msg, detail);
		}

		public void Information(string msg, string detail = "")
		{
			_channel.Information(msg, detail);
		}

		public void Write(string msg, TracerCategory category = TracerCategory.Monitor)
		{
			_channel.Write(msg, category);
		}

		public void WriteLine(string msg, string detail = "", TracerCategory category = TracerCategory.Monitor)
		{
			_channel.WriteLine(msg, detail, category);
		}
	}

	public class Win32MetricChannel : PELLERIX.CommonPCL.IMetricChannel
	{
		PELLERIX.Trace.MetricChannel channel;

		public Win32MetricChannel(string key)
		{
			channel = new PELLERIX.Trace.MetricChannel(key);
		}

		public string Key
		{
			get
			{
				return channel.Key;
			}
		}

		public double Value
		{
			get
			{
				return channel.Value;
			}
			set
			{
				channel.Value = value;
			}
		}

		public double MinValue
		{
			get
			{
				return channel.MinValue;
			}
			set
			{
				channel.MinValue = value;
			}
		}

		public double MaxValue
		{
			get
			{
				return channel.MaxValue;
			}
			set
			{
				channel.MaxValue = value;
			}
		}

		public void SetValue(double value)
		{
			channel.SetValue(value);
		}

		public void Increase(double step = 1)
		{
			channel.Increase(step);
		}

		public void Decrease(double step = 1)
		{
			channel.Decrease(step);
		}
	}

	public class Win32LogFile : PELLERIX.CommonPCL.ILogFile, IDisposable
	{
		string _name;
		public string Name
		{
			get
			{
				return _name;
			}
		}

		/// <summary>
		/// Plain fields shared between threads with no volatile, so a change can become visible
		/// late.
		/// </summary>
		bool terminate = false;
		bool terminated = false;

		class MsgLine
		{
			public DateTime Timestamp;
			public string Line;

			public MsgLine(string line)
			{
				// Timestamp taken when the line is queued, not when it is written, so the order of
				// times matches the order of calls.
				Timestamp = DateTime.Now;
				Line = line;
			}
		}
		ConcurrentQueue<MsgLine> _lines = new ConcurrentQueue<MsgLine>();

		public Win32LogFile(string name)
		{
			_name = name;
			// Long-running task, so the polling writer loop gets its own thread and does not block
			// the pool.
			Task.Factory.StartNew(Execute, TaskCreationOptions.LongRunning);
		}

		public void Dispose()
		{
			// Only signals the writer loop; lines still queued at that moment are dropped and the
			// file closes within about 100 ms.
			terminate = true;
		}

		void Execute()
		{
			TextWriter writer = null;
			try
			{
				// Overwrites any earlier log with the same name. A failure to open ends the task,
				// and later lines are no longer queued.
				writer = new StreamWriter(Path.Combine(GARVATROModel.Instance.DataModel.ConfigFolder, _name + ".log"), false, Encoding.UTF8);
				while (!terminate)
				{
					MsgLine ml = null;
					if (_lines.TryDequeue(out ml))
					{
						writer.WriteLine(ml.Timestamp.ToString("HH:mm:ss.fff") + " " + ml.Line);
					}
					else
					{
						// Polls every 100 ms when idle, so a write can reach the file up to 100 ms
						// late.
						System.Threading.Thread.Sleep(100);
					}
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message);
			}
			finally
			{
				if (writer != null) writer.Dispose();
			}
			// Set after the file is closed, whether the loop ended normally or by an exception.
			terminated = true;
		}

		public void WriteLine(string line)
		{
			// After the writer ends, lines are discarded so the queue stops growing; lines queued
			// before that but not yet written are lost.
			if (!terminated)
			{
				_lines.Enqueue(new MsgLine(line));
			}
		}
	}
	/// <summary>
	/// System.Threading.Mutex: reentrant, owned by the thread that waited.
	/// </summary>
	public class Win32PlatformMutex : IMutex
	{
		Mutex _mutex = new Mutex();

		public bool WaitOne()
		{
			return _mutex.WaitOne();
		}

		public void ReleaseMutex()
		{
			_mutex.ReleaseMutex();
		}
	}

	/// <summary>
	/// System.Threading.ReaderWriterLock; a timeout of -1 waits forever.
	/// </summary>
	public class Win32PlatformReaderWriterLock : IReaderWriterLock
	{
		ReaderWriterLock _lock = new ReaderWriterLock();

		public void AcquireReaderLock(int millisecondsTimeout = -1)
		{
			_lock.AcquireReaderLock(millisecondsTimeout);
		}

		public void AcquireWriterLock(int millisecondsTimeout = -1)
		{
			_lock.AcquireWriterLock(millisecondsTimeout);
		}

		public void ReleaseReaderLock()
		{
			_lock.ReleaseReaderLock();
		}

		public void ReleaseWriterLock()
		{
			_lock.ReleaseWriterLock();
		}

		public void ReleaseLock()
		{
			_lock.ReleaseLock();
		}
	}

	/// <summary>
	/// System.Threading.Timer calling the platform callback.
	/// </summary>
	public class Win32Timer : PELLERIX.CommonPCL.ITimer
	{
		Timer _timer;

		public Win32Timer(PELLERIX.CommonPCL.TimerCallback cb, object state, int dueTime, int period)
		{
			_timer = new Timer(new System.Threading.TimerCallback(cb), state, dueTime, period);
		}

		public bool Change(int dueTime, int period)
		{
			return _timer.Change(dueTime, period);
		}

		public void Dispose()
		{
			_timer.Dispose();
		}
	}

	public class FileInfo_Win32 : IFileInfo
	{
		FileInfo _info;

		public FileInfo_Win32(string name)
		{
			_info = new FileInfo(name);
		}

		public string Name { get { return _info.Name; } }
		public string FullName { get { return _info.FullName; } }
		public string DirectoryName { get { return _info.DirectoryName; } }
		public bool Exists { get { return _info.Exists; } }
		public long Length { get { return _info.Length; } }
		public DateTime LastWriteTimeUtc { get { return _info.LastWriteTimeUtc; } }
	}

	public class DirectoryInfo_Win32 : IDirectoryInfo
	{
		DirectoryInfo _info;

		public DirectoryInfo_Win32(string path)
		{
			_info = new DirectoryInfo(path);
		}

		public string Name { get { return _info.Name; } }
		public string FullName { get { return _info.FullName; } }
		public bool Exists { get { return _info.Exists; } }

		public IFileInfo[] GetFiles(string searchPattern)
		{
			return _info.GetFiles(searchPattern).Select(f => (IFileInfo)new FileInfo_Win32(f.FullName)).ToArray();
		}
	}

	public class Win32IPAddress : IIPAddress
	{
		public IPAddress address;

		public Win32IPAddress(IPAddress address)
		{
			this.address = address;
		}

		public string DisplayIP
		{
			get { return address.ToString(); }
		}

		public void FromString(string addr)
		{
			address = IPAddress.Parse(addr);
		}
	}

	public class Win32IPEndPoint : IIPEndPoint
	{
		public IPEndPoint endPoint;

		public Win32IPEndPoint(IPAddress address, int port)
		{
			endPoint = new IPEndPoint(address, port);
		}

		public IIPAddress Address
		{
			get { return new Win32IPAddress(endPoint.Address); }
		}

		public int Port
		{
			get { return endPoint.Port; }
		}
	}

	/// <summary>
	/// System.Net.Sockets.UdpClient; endpoints are the platform's Win32IPEndPoint.
	/// </summary>
	public class Win32UdpClient : IUdpClient
	{
		UdpClient _client;

		public Win32UdpClient()
		{
			_client = new UdpClient();
		}

		/// <summary>
		/// Bound to the given local endpoint.
		/// </summary>
		public Win32UdpClient(IPEndPoint localEP)
		{
			_client = new UdpClient(localEP);
		}

		public bool EnableBroadcast
		{
			get { return _client.EnableBroadcast; }
			set { _client.EnableBroadcast = value; }
		}

		public bool DontFragment
		{
			get { return _client.DontFragment; }
			set { _client.DontFragment = value; }
		}

		public IAsyncResult BeginReceive(AsyncCallback requestCallback, object state)
		{
			return _client.BeginReceive(requestCallback, state);
		}

		public byte[] EndReceive(IAsyncResult asyncResult, ref IIPEndPoint remoteEP)
		{
			IPEndPoint remote = null;
			byte[] data = _client.EndReceive(asyncResult, ref remote);
			remoteEP = new Win32IPEndPoint(remote.Address, remote.Port);
			return data;
		}

		public IAsyncResult BeginSend(byte[] datagram, int bytes, IIPEndPoint endPoint, AsyncCallback requestCallback, object state)
		{
			return _client.BeginSend(datagram, bytes, ((Win32IPEndPoint)endPoint).endPoint, requestCallback, state);
		}

		public IAsyncResult BeginSend(byte[] datagram, int bytes, AsyncCallback requestCallback, object state)
		{
			return _client.BeginSend(datagram, bytes, requestCallback, state);
		}

		public int EndSend(IAsyncResult asyncResult)
		{
			return _client.EndSend(asyncResult);
		}

		public void Close()
		{
			_client.Close();
		}

		public void Dispose()
		{
			_client.Dispose();
		}
	}

	/// <summary>
	/// System.Net.Sockets.TcpClient.
	/// </summary>
	public class Win32TcpClient : ITcpClient
	{
		TcpClient _client = new TcpClient();

		public IAsyncResult BeginConnect(string host, int port, AsyncCallback requestCallback, object state)
		{
			return _client.BeginConnect(host, port, requestCallback, state);
		}

		public void EndConnect(IAsyncResult asyncResult)
		{
			_client.EndConnect(asyncResult);
		}

		public Stream GetStream()
		{
			return _client.GetStream();
		}

		public void Close()
		{
			_client.Close();
		}

		public void Dispose()
		{
			_client.Dispose();
		}
	}

	public class VoiceInfo_Win32 : IVoiceInfo
	{
		System.Speech.Synthesis.VoiceInfo _info;

		public VoiceInfo_Win32(System.Speech.Synthesis.VoiceInfo info)
		{
			_info = info;
		}

		public string Id { get { return _info.Id; } }
		public string Name { get { return _info.Name; } }
		public string Culture { get { return _info.Culture.Name; } }
	}

	/// <summary>
	/// Text to speech over System.Speech.
	/// </summary>
	public class SpeechSynthesizer_Win32 : ISpeechSynthesizer
	{
		System.Speech.Synthesis.SpeechSynthesizer _synth = new System.Speech.Synthesis.SpeechSynthesizer();

		public SpeechSynthesizer_Win32()
		{
			_synth.SpeakProgress += (s, e) =>
			{
				if (SpeakProgress != null)
					SpeakProgress(this, new PELLERIX.CommonPCL.SpeakProgressEventArgs(e.CharacterPosition, e.CharacterCount, e.Text));
			};
			_synth.SpeakCompleted += (s, e) =>
			{
				if (SpeakCompleted != null)
					SpeakCompleted(this, new PELLERIX.CommonPCL.SpeakCompletedEventArgs(e.Cancelled, e.Error));
			};
		}

		public event SpeakProgressDelegate SpeakProgress;
		public event SpeakCompletedDelegate SpeakCompleted;

		public IVoiceInfo Voice
		{
			get { return new VoiceInfo_Win32(_synth.Voice); }
		}

		public IVoiceInfo[] GetInstalledVoices()
		{
			return _synth.GetInstalledVoices().Select(v => (IVoiceInfo)new VoiceInfo_Win32(v.VoiceInfo)).ToArray();
		}

		public void SelectVoice(string name)
		{
			_synth.SelectVoice(name);
		}

		public void SetOutputToDefaultAudioDevice()
		{
			_synth.SetOutputToDefaultAudioDevice();
		}

		public void SpeakAsync(string text)
		{
			_synth.SpeakAsync(text);
		}

		public void SpeakAsyncCancelAll()
		{
			_synth.SpeakAsyncCancelAll();
		}
	}
}
