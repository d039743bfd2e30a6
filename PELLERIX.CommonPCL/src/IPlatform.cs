/*
 * Declares the services the portable libraries get from an injected platform object: environment
 * facts, locks, file access, thread dispatch, sockets, hashing and data protection, speech,
 * tracing, metrics, and device and store features. Helper.Platform holds the instance and creates
 * a PELLERIX.Platform.Platform on first use when none was set. Helper's CallDelegate and
 * CallDelegateOnMainThread return early on a null delegate, so calls that come through Helper
 * always carry one. The interfaces, delegates, enums and event-argument classes below are the
 * types these members take and return.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace PELLERIX.CommonPCL
{
	/// <summary>
	/// Platform services the portable libraries call. Each application hands in its own implementation
	/// (ELLATOR's Win32PlatformImpl); PELLERIX.Platform.Platform is the plain .NET one.
	/// </summary>
	public interface IPlatform
	{
		IEnvironment Environment { get; }
		/// <summary>
		/// Returns the object that raises PropertyChanged on behalf of thisPtr; that object decides
		/// where and when the handlers run.
		/// </summary>
		IPropertyNotifyBase CreatePropertyNotifyBase(PropertyNotifyBase thisPtr);
		IMutex CreateMutex();
		void Sleep(int ms);
		IReaderWriterLock CreateReaderWriterLock();

		IDirectoryInfo GetDirectoryInfo(string path);
		string CombinePath(string part1, string part2);
		void DeleteFile(string name);
		IFileInfo GetFileInfo(string name);
		bool FileExists(string name);
		Stream OpenFileForReading(string name);
		Stream OpenFileForWriting(string name);
		Stream OpenFile(string name, bool createNew, bool read, bool write, bool shareRead, bool shareWrite);

		int GetSecureCode();
		string GetSecureCodeV2();
		string GetResourceString(string key);
		ISpeechSynthesizer CreateSpeech();
		string HtmlDecode(string str);
		void SetThreadExecutionState(uint state);
		void PlaySound(string soundFile);

		/// <summary>
		/// parameters holds the delegate's arguments in order; Helper forwards its params array
		/// unchanged, so a call with no extra arguments arrives as an empty array, not null.
		/// </summary>
		void CallDelegate(Delegate delegateToInvoke, object[] parameters);
		bool IsMainThread();
		/// <summary>
		/// Takes the same arguments as CallDelegate, but the delegate is run on the platform's main
		/// thread.
		/// </summary>
		void CallDelegateOnMainThread(Delegate delegateToInvoke, object[] parameters);

		ITcpClient CreateTCPClient();
		IUdpClient CreateUDPClient();
		IUdpClient CreateUDPClient(IIPEndPoint endpoint);
		IIPEndPoint CreateIPEndPoint(IIPAddress ip, int port);
		IIPEndPoint CreateIPEndPoint(int port);
		/// <summary>
		/// Three ways to build an address: from raw bytes, from a numeric value or from text;
		/// DisplayIP gives back the text form.
		/// </summary>
		IIPAddress CreateIPAddress(byte[] addr);
		IIPAddress CreateIPAddress(long addr);
		IIPAddress CreateIPAddress(string addr);
		IIPAddress GetAnyIPAddress();
		IIPAddress[] GetLocalIPAddresses();
		IIPAddress[] GetBroadcastIPAddresses();
		string GetHostName();
		string GetHostName(IIPAddress address);

		string createMD5(string str);
		byte[] createMD5(byte[] buffer);
		byte[] Encrypt(byte[] buffer);
		byte[] Decrypt(byte[] buffer);
		byte[] Protect(byte[] data, byte[] entropy, Protect_DataProtectionScope scope);
		byte[] Unprotect(byte[] data, byte[] entropy, Protect_DataProtectionScope scope);
		string createWideMD5(string str);

		void TraceWrite(string str);
		void TraceWriteLine(string str);
		/// <summary>
		/// TimerCallback here resolves to the delegate declared further down in this namespace,
		/// because the file does not import System.Threading, so cb takes a single object state.
		/// </summary>
		ITimer CreateTimer(TimerCallback cb, object state, int dueTime, int period);

		string GetDeviceManufacturer();
		string GetDeviceModel();
		string GetDeviceHardwareVersion();
		string GetDeviceFirmwareVersion();
		string GetDeviceName();
		void ReviewApp();
		Task<bool> LaunchUriAsync(Uri uri);
		void TryEnterFullScreenMode();
		bool IsFullScreenMode();
		void ExitFullScreenMode();
		Task<bool> RequestProductPurchase(string key);
		/// <summary>
		/// The request is passed by ref, so an implementation may replace it with another object;
		/// callers should use their variable after the call, not an earlier copy of the reference.
		/// </summary>
		void SetAddRange(ref System.Net.HttpWebRequest req, long start, long to);
		void SetUserAgent(ref System.Net.HttpWebRequest req);
		string UserAgent();

		/// <summary>
		/// When a call goes through IPlatform, optional parameters take the defaults written here,
		/// whatever defaults an implementation declares: detail becomes an empty string and
		/// category becomes Monitor.
		/// </summary>
		void TracerFail(string msg, string detail = "");
		void TracerError(string msg, string detail = "");
		void TracerWarning(string msg, string detail = "");
		void TracerInformation(string msg, string detail = "");
		void TracerWriteLine(string msg, string detail = "", TracerCategory category = TracerCategory.Monitor);
		void TracerWrite(string msg, TracerCategory category = TracerCategory.Monitor);
		/// <summary>
		/// A named channel offers the same Fail to WriteLine calls as the Tracer members, plus its
		/// own indentation settings.
		/// </summary>
		ITraceChannel GetTraceChannel(string name);
		/// <summary>
		/// Metrics are addressed by key here, or through the IMetricChannel that GetMetricChannel
		/// returns for a key; steps default to 1.
		/// </summary>
		void MetricSetValue(string key, double value);
		void MetricIncValue(string key, double step = 1);
		void MetricDecValue(string key, double step = 1);
		IMetricChannel GetMetricChannel(string key);
		ILogFile CreateLogFile(string name);
		CultureInfo GetCurrentCultureInfo();
	}

	/// <summary>Process and system facts (System.Environment on desktop .NET).</summary>
	public interface IEnvironment
	{
		string CurrentDirectory { get; set; }
		int ProcessorCount { get; }
		string CommandLine { get; }
		int ExitCode { get; set; }
		int TickCount { get; }
		int SystemPageSize { get; }
		string NewLine { get; }
		Version Version { get; }
		long WorkingSet { get; }
		string StackTrace { get; }
		bool Is64BitProcess { get; }
		bool Is64BitOperatingSystem { get; }
		bool HasShutdownStarted { get; }
		string UserName { get; }
		bool UserInteractive { get; }
		string UserDomainName { get; }
		int CurrentManagedThreadId { get; }
		string SystemDirectory { get; }
		string MachineName { get; }
		string PersonalFolder { get; }
	}

	/// <summary>Raises PropertyChanged for a PropertyNotifyBase the way the platform wants it (e.g. on the UI thread).</summary>
	public interface IPropertyNotifyBase
	{
		void OnPropertyChanged(string propertyName);
	}

	public interface IMutex
	{
		bool WaitOne();
		void ReleaseMutex();
	}

	/// <summary>Reader/writer lock with the semantics of System.Threading.ReaderWriterLock (reentrant, timeout -1 waits forever).</summary>
	public interface IReaderWriterLock
	{
		void AcquireReaderLock(int millisecondsTimeout = -1);
		void AcquireWriterLock(int millisecondsTimeout = -1);
		void ReleaseReaderLock();
		void ReleaseWriterLock();
		/// <summary>Releases the lock fully, however often the current thread acquired it.</summary>
		void ReleaseLock();
	}

	public delegate void TimerCallback(object state);

	public interface ITimer : IDisposable
	{
		bool Change(int dueTime, int period);
	}

	public interface IFileInfo
	{
		string Name { get; }
		string FullName { get; }
		string DirectoryName { get; }
		bool Exists { get; }
		long Length { get; }
		DateTime LastWriteTimeUtc { get; }
	}

	public interface IDirectoryInfo
	{
		string Name { get; }
		string FullName { get; }
		bool Exists { get; }
		IFileInfo[] GetFiles(string searchPattern);
	}

	public interface IIPAddress
	{
		/// <summary>The address as text, e.g. "192.168.0.1".</summary>
		string DisplayIP { get; }
		/// <summary>
		/// Changes this address in place from text, where CreateIPAddress(string) returns a new
		/// object.
		/// </summary>
		void FromString(string addr);
	}

	public interface IIPEndPoint
	{
		IIPAddress Address { get; }
		int Port { get; }
	}

	public interface IUdpClient : IDisposable
	{
		bool EnableBroadcast { get; set; }
		bool DontFragment { get; set; }
		/// <summary>
		/// The asynchronous calls follow the Begin/End pattern: each BeginReceive or BeginSend is
		/// completed by passing its IAsyncResult to the matching End method.
		/// </summary>
		IAsyncResult BeginReceive(AsyncCallback requestCallback, object state);
		/// <summary>
		/// remoteEP is passed by ref so the call can hand back the endpoint the datagram came from.
		/// </summary>
		byte[] EndReceive(IAsyncResult asyncResult, ref IIPEndPoint remoteEP);
		IAsyncResult BeginSend(byte[] datagram, int bytes, IIPEndPoint endPoint, AsyncCallback requestCallback, object state);
		IAsyncResult BeginSend(byte[] datagram, int bytes, AsyncCallback requestCallback, object state);
		int EndSend(IAsyncResult asyncResult);
		void Close();
	}

	public interface ITcpClient : IDisposable
	{
		/// <summary>
		/// As with IUdpClient, the IAsyncResult from BeginConnect is passed to EndConnect.
		/// </summary>
		IAsyncResult BeginConnect(string host, int port, AsyncCallback requestCallback, object state);
		void EndConnect(IAsyncResult asyncResult);
		Stream GetStream();
		void Close();
	}

	public delegate void SpeakProgressDelegate(object sender, SpeakProgressEventArgs e);
	public delegate void SpeakCompletedDelegate(object sender, SpeakCompletedEventArgs e);

	/// <summary>
	/// The constructor sets all three values and the setters are private, so handlers can read them
	/// but not change them.
	/// </summary>
	public class SpeakProgressEventArgs : EventArgs
	{
		public SpeakProgressEventArgs(int characterPosition, int characterCount, string text)
		{
			CharacterPosition = characterPosition;
			CharacterCount = characterCount;
			Text = text;
		}

		public int CharacterPosition { get; private set; }
		public int CharacterCount { get; private set; }
		public string Text { get; private set; }
	}

	public class SpeakCompletedEventArgs : EventArgs
	{
		public SpeakCompletedEventArgs(bool cancelled, Exception error)
		{
			Cancelled = cancelled;
			Error = error;
		}

		public bool Cancelled { get; private set; }
		public Exception Error { get; private set; }
	}

	/// <summary>An installed voice of the speech engine.</summary>
	public interface IVoiceInfo
	{
		string Id { get; }
		string Name { get; }
		/// <summary>Culture name, e.g. "de-DE".</summary>
		string Culture { get; }
	}

	/// <summary>Text to speech (System.Speech.Synthesis.SpeechSynthesizer on Windows).</summary>
	public interface ISpeechSynthesizer
	{
		event SpeakProgressDelegate SpeakProgress;
		event SpeakCompletedDelegate SpeakCompleted;
		IVoiceInfo Voice { get; }
		IVoiceInfo[] GetInstalledVoices();
		void SelectVoice(string name);
		void SetOutputToDefaultAudioDevice();
		void SpeakAsync(string text);
		void SpeakAsyncCancelAll();
	}

	/// <summary>Same values as System.Security.Cryptography.DataProtectionScope.</summary>
	public enum Protect_DataProtectionScope
	{
		/// <summary>
		/// The explicit numbers keep a cast to or from
		/// System.Security.Cryptography.DataProtectionScope meaning the same scope.
		/// </summary>
		CurrentUser = 0,
		LocalMachine = 1
	}

	/// <summary>
	/// Monitor is the default category of every Tracer and trace-channel write method that takes a
	/// category.
	/// </summary>
	public enum TracerCategory
	{
		Monitor,
		Connection,
		Protocol
	}

	public interface ITraceChannel
	{
		string Name { get; }
		int IndentSize { get; set; }
		int IndentLevel { get; set; }
		void Fail(string msg, string detail = "");
		void Error(string msg, string detail = "");
		void Warning(string msg, string detail = "");
		void Information(string msg, string detail = "");
		void Write(string msg, TracerCategory category = TracerCategory.Monitor);
		void WriteLine(string msg, string detail = "", TracerCategory category = TracerCategory.Monitor);
	}

	public interface IMetricChannel
	{
		string Key { get; }
		/// <summary>
		/// SetValue, Increase and Decrease change Value; Increase and Decrease step by 1 unless
		/// given another step.
		/// </summary>
		double Value { get; set; }
		double MinValue { get; set; }
		double MaxValue { get; set; }
		void SetValue(double value);
		void Increase(double step = 1);
		void Decrease(double step = 1);
	}

	public interface ILogFile
	{
		string Name { get; }
		void WriteLine(string line);
	}
}
