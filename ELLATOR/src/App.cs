/*
 * Starts, runs and shuts down the desktop application. Main checks the embedded signatures of the
 * program's files, hooks a fallback assembly loader that reads DLLs from embedded resources, shows
 * a splash screen and runs App. The App constructor captures all Trace output in a memory stream,
 * hands the platform implementation to the libraries, loads configuration and sets culture and
 * language codes. Application_Startup then claims a single-instance mutex, loads folder, license,
 * panel and remote settings, opens the databases, finds devices and starts the view. On exit or on
 * an unhandled exception, the captured trace goes to an error log or into a crash report, and the
 * shared singletons are shut down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks.Schedulers;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Resources;
using System.Runtime.Serialization.Json;
using GARVATRO.CourseManager;
using GARVATRO.DataModel;
using GARVATRO.Database;
using GARVATRO.Device;
using GARVATRO.TrainingController;
using GARVATRO.Controls;
using GARVATRO.OnlineClient;
using PELLERIX.Common;
using InTheHand.Net;
using Infragistics.Windows.DataPresenter;
using GARVATRO.ErrorReport;
using Report = GARVATRO.ErrorReport.Report;
using GARVATRO.Security.WinTrust;
using PELLERIX.VideoWrapper;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace GARVATRO {
	/// <summary>
	/// The steps of App's start that need no window, in the order it runs them.
	/// </summary>
	public static class AppStart {
		/// <summary>
		/// Hands the platform implementations to every library. Every static Platform must be
		/// assigned before initializeDataModel, config loading and the database calls that use it.
		/// </summary>
		public static void handOverPlatform(PELLERIX.CommonPCL.IPlatform pl) {
			// Helper.Platform is set first; the other libraries each receive this same pl
			// instance, alongside the Windows-specific native, crypto and connection
			// implementations assigned here.
			PELLERIX.CommonPCL.Helper.Platform = pl;
			// initialize static CourseManger Platform
			GARVATRO.CourseManager.Manager.SetNativeImplementation(new NativeProvider_Windows());
			GARVATRO.CourseManager.Manager.Platform = pl;
			// initialize static GARVATRODataModel Platform
			GARVATRODataModel.Platform = pl;
			GARVATRO.DataModel.RemoteControl.Cryptor = new RemoteControlCryptor();
			// initialize static DB Platform
			DB.Platform = pl;
			GARVATRO.Device.DeviceFactory.ConnectionInterfaces = new ConnectionInterfacesImpl();
			GARVATRO.Device.DeviceFactory.Platform = pl;
			GARVATRO.TrainingController.Controller.Platform = pl;
			GARVATRO.OnlineClient.Client.Platform = pl;
		}

		/// <summary>
		/// The language of the lang.* marker file in the parent folder. The first file found in
		/// this order decides, and English is the default.
		/// </summary>
		public static string langFileLanguage() {
			// The paths are relative to the current working directory, not to the executable's
			// folder. With both lang.fr and lang.de present, de is returned because it is tested
			// first.
			if (File.Exists(@"..\lang.de")) {
				return "de";
			}
			else if (File.Exists(@"..\lang.en")) {
				return "en";
			}
			else if (File.Exists(@"..\lang.fr")) {
				return "fr";
			}
			else if (File.Exists(@"..\lang.it")) {
				return "it";
			}
			else if (File.Exists(@"..\lang.nl")) {
				return "nl";
			}
			else if (File.Exists(@"..\lang.el")) {
				return "el";
			}
			else if (File.Exists(@"..\lang.ru")) {
				return "ru";
			}
			else {
				return "en";
			}
		}

		/// <summary>
		/// The auto-logout logs the user out with logout (as the menu's Logout does) and ends its
		/// countdown; every key of a device panel or controller counts as the user's interaction.
		/// </summary>
		public static void joinAutoLogout(Action logout) {
			AutoLogout autoLogout = GARVATRODataModel.Instance.AutoLogoutObject;
			autoLogout.Logout += (s, e) => { autoLogout.Active = false; logout(); };
			DeviceFactory.Instance.OnKeyPanel += args => autoLogout.userInteraction();
			DeviceFactory.Instance.OnControllerEvent += args => autoLogout.userInteraction();
		}
	}

	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App {
		/// <summary>
		/// Accepts a server certificate only when SslPolicyErrors is None; any chain, name or
		/// unavailability error makes the TLS handshake fail. The constructor installs it
		/// process-wide through ServicePointManager.
		/// </summary>
		private static bool RemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
			return sslPolicyErrors == SslPolicyErrors.None;
		}

		public App() {
			System.Net.ServicePointManager.ServerCertificateValidationCallback = RemoteCertificateValidationCallback;
			PropertyNotifyBase.ActivateProfiling = false;

			PropertyNotifyBase.ActivateProfiling = false;

			// The configuration folder under the common application data folder; it holds the
			// trace-mode marker and the config XML files read below.
			String d = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ELNERIO\TourConcept\";

			// Everything written to Trace is kept in memory for the whole run. It is appended to
			// garvatro3_error.txt on exit, or attached to a crash report.
			this.trace = new MemoryStream();
			// Added before anything else, so the platform, data model and config loading below are
			// captured too.
			this.traceListener = new TextWriterTraceListener(this.trace);
			Trace.Listeners.Add(this.traceListener);

			// Only the marker file's presence matters, not its content.
			if (File.Exists(d + "GARVATROTraceMode.dat")) {
				Trace.Listeners.Add(new PELLERIX.Trace.TraceListener());
				if (PropertyNotifyBase.ActivateProfiling) {
					this.uiTracer = new UITraceListener();
					Trace.Listeners.Add(this.uiTracer);
				}
			}
			Version requiredOSVersion = new Version(6, 2, 9200, 0);

			StaTaskScheduler.Scheduler = new StaTaskScheduler(10);

			// initialize static PELLERIX.CommonPCL.Helper Platform
			Win32PlatformImpl pl = new Win32PlatformImpl();
			AppStart.handOverPlatform(pl);
			// load DataModel (Config, Configuration)			
			GARVATRODataModel.ActivateRemoteControl = true;
			GARVATRO.DataModel.GARVATRODataModel.initializeDataModel(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
			LibVLC.initializeVideoWrapper();

			// All three conditions must hold: an NT platform, a version of at least
			// requiredOSVersion, and Helper.CompareWindowsVersion(10, 0). Only then are heart-rate
			// and Bluetooth Smart devices enabled; otherwise these flags keep whatever values they
			// had.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= requiredOSVersion && Helper.CompareWindowsVersion(10, 0)) {
				GARVATRODataModel.IsWindows10 = true;
				GARVATRODataModel.ActivateHeartRateDevices = true;
				DeviceFactory.ActivateBTSmartDevices = true;
			}

			// The event edition reads its own config file; both files live in folder d.
			if (GARVATRO.DataModel.GARVATRODataModel.EventVersion) {
				Config.loadConfig(d + "GARVATRO3Config_event.xml");
			}
			else {
				Config.loadConfig(d + "GARVATRO3Config.xml");
			}
			VideoConfig.loadConfig(d + "VideoConfig.xml");

			// A video folder named in the main config is merged into VideoConfig once; VideoConfig
			// is saved only when the folder was missing, so later starts don't rewrite it.
			if (!String.IsNullOrEmpty(Config.Instance.VideoFolder)) {
				if (!VideoConfig.Instance.ContainsFolder(Config.Instance.VideoFolder)) {
					VideoConfig.Instance.Folders.Add(new VideoFolder(Config.Instance.VideoFolder));
					VideoConfig.saveConfig();
				}
			}

			// The lang marker file is consulted only when no config file was loaded, so a saved
			// config's language wins.
			if (! Config.Loaded) {
				// set language according to 'lang'-file
				Config.Instance.Language = AppStart.langFileLanguage();
			}
			// Both thread cultures and WPF's default element language come from the same code, so
			// formatting in bindings follows it; WPF elements otherwise default to en-US. An
			// unknown code makes new CultureInfo throw and aborts the constructor.
			System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(Config.Instance.Language);
			System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(Config.Instance.Language);
			FrameworkElement.LanguageProperty.OverrideMetadata(
				typeof(FrameworkElement),
				new FrameworkPropertyMetadata(
					XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

			// Each supported language sets the course manager's LANG_CODE and the map culture; el
			// and ru keep an en-US map culture. Any other language string leaves both at their
			// prior values.
			if (Config.Instance.Language == "de") {
				Manager.LANG_CODE = 1031;
				PELLERIX.Maps.Map.MapCulture = "de-DE";
			}
			else if (Config.Instance.Language == "en") {
				Manager.LANG_CODE = 1033;
				PELLERIX.Maps.Map.MapCulture = "en-US";
			}
			else if (Config.Instance.Language == "fr") {
				Manager.LANG_CODE = 1036;
				PELLERIX.Maps.Map.MapCulture = "fr-FR";
			}
			else if (Config.Instance.Language == "it") {
				Manager.LANG_CODE = 1040;
				PELLERIX.Maps.Map.MapCulture = "it-IT";
			}
			else if (Config.Instance.Language == "el") {
				Manager.LANG_CODE = 1032;
				PELLERIX.Maps.Map.MapCulture = "en-US";
			}
			else if (Config.Instance.Language == "nl") {
				Manager.LANG_CODE = 1043;
				PELLERIX.Maps.Map.MapCulture = "nl-NL";
			}
			else if (Config.Instance.Language == "ru") {
				Manager.LANG_CODE = 1049;
				PELLERIX.Maps.Map.MapCulture = "en-US";
			}
		}

		[STAThread]
		public static void Main() {

			// Every listed file must carry a valid embedded signature; || stops at the first
			// failure, and the app shows a message and returns before any App is created.
			if ((!WinTrust.VerifyEmbeddedSignature("ELLATOR.exe") || 
				!WinTrust.VerifyEmbeddedSignature("BingView.dll") ||
				!WinTrust.VerifyEmbeddedSignature("BingViewWPF.dll") ||
				!WinTrust.VerifyEmbeddedSignature("GARVATRO.ErgoStick.dll") ||
				!WinTrust.VerifyEmbeddedSignature("GARVATROControls.dll") ||
				!WinTrust.VerifyEmbeddedSignature("GARVATRORes.dll") ||
				!WinTrust.VerifyEmbeddedSignature("VideoWrapper.dll") ||
				!WinTrust.VerifyEmbeddedSignature("WMLib.net.dll") ||
				!WinTrust.VerifyEmbeddedSignature("PELLERIX.Chart.dll") ||
				!WinTrust.VerifyEmbeddedSignature("PELLERIX.Common.dll") ||
				!WinTrust.VerifyEmbeddedSignature("PELLERIX.Controls.dll") ||
				!WinTrust.VerifyEmbeddedSignature("PELLERIX.Maps.dll"))) {
				MessageBox.Show("Installation corrupt!");
				return;
			}
			// Registered before new App() so assembly loads triggered by the constructor can
			// already fall back to the embedded DLLs.
			AppDomain.CurrentDomain.AssemblyResolve +=
				new ResolveEventHandler(CurrentDomain_AssemblyResolve);
			// Show(true) makes the splash close itself once the application has loaded.
			SplashScreen sp = new SplashScreen("res/garvatro_splash3.png");
			sp.Show(true);

			App app = new App();
			app.InitializeComponent();
			// Run blocks until the application shuts down.
			app.Run();

		}

		/// <summary>
		/// Fallback loader for assemblies the runtime cannot find, loading them from embedded
		/// resources under DLL/ in the GARVATRORes component. A name of the form "X, Version=...,
		/// Culture=de" maps to DLL/de/X.dll, and "Culture=neutral" maps to DLL/X.dll. Names
		/// starting with GARVATRORes are never served here. Any failure, including a name with fewer
		/// than three comma parts, returns null so the runtime reports the original load error.
		/// </summary>
		private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
			try {
				string[] assInfo = args.Name.Split(',');
				if (!assInfo[0].StartsWith("GARVATRORes")) {
					string cult = assInfo[2].Split('=')[1];
					StreamResourceInfo ssi = Application.GetResourceStream(new Uri("/GARVATRORes;component/DLL/" + (cult == "neutral" ? "" : cult + "/") + assInfo[0] + ".dll", UriKind.Relative));
					if (ssi != null) {
						Byte[] buffer = null;
						// The whole resource is read into a byte array and loaded from memory, so
						// the loaded assembly has no file location.
						Stream stream = ssi.Stream;
						buffer = new Byte[stream.Length];
						stream.Read(buffer, 0, (int)stream.Length);
						stream.Close();
						return Assembly.Load(buffer);
					}
				}
			}
			catch (Exception) {
			}
			return null;
		}

		/// <summary>
		/// Stays null unless the trace-mode file exists and profiling is on.
		/// </summary>
		private UITraceListener uiTracer;

		public UITraceListener UITracer {
			get { return uiTracer; }
		}

		/// <summary>
		/// Logs the exception and one level of inner exception to Trace, so both land in the memory
		/// trace, and asks whether to send a report. The exception is then marked handled and the
		/// app shuts down in every case, even when reporting throws.
		/// </summary>
		private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e) {
			try {
				System.Diagnostics.Trace.WriteLine("Exception: " + e.Exception.Message + "\r\n" + e.Exception.StackTrace);
				if (e.Exception.InnerException != null) {
					System.Diagnostics.Trace.Indent();
					System.Diagnostics.Trace.WriteLine("Inner Exception: " + e.Exception.InnerException.Message + "\r\n" + e.Exception.InnerException.StackTrace);
					System.Diagnostics.Trace.Unindent();
				}
				// Msg_GeneralError is a format string whose {0} receives the exception message.
				if (MessageBox.Show(Current.MainWindow, String.Format((string)Resources["Msg_GeneralError"], e.Exception.Message), "ELNERIO WORLD TOURS", MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
					sendReport(e.Exception);
				}


			}
			catch (Exception) {
			}
			
			e.Handled = true;
			Application.Current.Shutdown();
		}

		/// <summary>
		/// The in-memory copy of all Trace output for the run and the listener writing into it;
		/// Application_Exit and sendReport both read them.
		/// </summary>
		private MemoryStream trace;
		private System.Diagnostics.TextWriterTraceListener traceListener;

		/// <summary>
		/// True when this process created the single-instance mutex, or when creating it failed;
		/// false means another instance holds it.
		/// </summary>
		public static bool StartupMutexCreatedNew {
			get { return startupMutexCreatedNew; }
		}

		/// <summary>
		/// Flushes the listener so buffered text reaches the stream, rewinds it and appends the
		/// whole run's trace, under a header with version and timestamp, to garvatro3_error.txt in
		/// the config folder. Any failure here is ignored so the shutdown steps below still run.
		/// </summary>
		private void Application_Exit(object sender, ExitEventArgs e) {
			if (this.traceListener != null && this.trace != null) {
				try {
					GARVATROModel.TraceMemory();
					this.traceListener.Flush();
					this.trace.Position = 0;
					Byte[] buffer = new Byte[this.trace.Length];
					this.trace.Read(buffer, 0, ((int)this.trace.Length));

					StreamWriter sw = File.AppendText(GARVATROModel.Instance.DataModel.ConfigFolder + "garvatro3_error.txt");
					sw.WriteLine("-------------------------------------------------------------------");
					sw.WriteLine("-- GARVATRO {1} Error Log {0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), GARVATROModel.Instance.AppVersion);
					sw.WriteLine("-------------------------------------------------------------------");
					sw.Write(Encoding.UTF8.GetString(buffer));
					sw.Close();


				}
				catch (Exception) {
				}
			}
			// Shuts down the download manager, the device factory, both databases and the model,
			// then saves the config and releases the mutex so a new instance can start.
			GARVATRO.DataModel.DownloadManager.Shutdown();
			GARVATRO.Device.DeviceFactory.killInstance();
			GARVATRO.Database.DB.killInstance();
			GARVATRO.Database.MapDB.killInstance();
			GARVATROModel.shutdown();
			Config.saveConfig();
			
			if (this.startupMutex != null) {
				this.startupMutex.Dispose();
			}
		}

		/// <summary>
		/// The Global\ prefix makes the mutex visible across all sessions, so the check is per
		/// machine, not per user.
		/// </summary>
		private const string MutexName = @"Global\{FE40E33D-7C2B-4a7f-A0DB-67B548B16AFE}";
		private Mutex startupMutex;
		private static bool startupMutexCreatedNew;

		private void Application_Startup(object sender, StartupEventArgs e) {
			try {
				// check if another instance already running
				try {
					// initiallyOwned is false: the mutex only detects whether it already existed
					// and is never locked.
					startupMutex = new Mutex(false, MutexName, out startupMutexCreatedNew);
				}
				catch (Exception ex) {
					// If the mutex can't be created, startup continues as if this were the only
					// instance.
					Trace.WriteLine("App::Application_Startup: " + ex.Message);
					startupMutex = null;
					startupMutexCreatedNew = true;
				}
				if (!StartupMutexCreatedNew) {
					startupMutex = null;
					// another instance is running: this one ends before it opens the database
					Application.Current.Shutdown();
					return;
				}
				// globalDataFolder falls back to configFolder unless the config names a folder
				// that exists.
				String configFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ELNERIO\TourConcept\";
				String globalDataFolder = configFolder;
			if (Config.Instance.GlobalDataFolder != "") {
				if (Directory.Exists(Config.Instance.GlobalDataFolder)) {
					globalDataFolder = Config.Instance.GlobalDataFolder;
				}
			}
			GARVATROModel.Instance.DataModel.ConfigFolder = configFolder;
			// The event edition loads no license file.
			if (! GARVATRODataModel.EventVersion) {
				GARVATROModel.Instance.DataModel.LicenseConfiguration.load(configFolder + "GARVATRO3License.xml");
			}
			Manager.DataFolder = globalDataFolder;
			Manager.ConfigFolder = configFolder;
			Manager.ProgramFolderGARVATRO20 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\ELNERIO\\WORLD TOURS 2.0\\";
			Manager.VideoFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ELNERIO\TourConcept\Video\";
			GARVATROModel.Instance.DataModel.DataFolder = globalDataFolder;
			if (GARVATRODataModel.EventVersion) {
				GARVATROModel.Instance.DataModel.PanelConfiguration.Load(configFolder + "GARVATRO3PanelConfig_event.xml");
			}
			else {
				GARVATROModel.Instance.DataModel.PanelConfiguration.Load(configFolder + "GARVATRO3PanelConfig.xml");
			}
			// the paired remote apps and the program's ID, saved on every pairing
			RemoteControl.Instance.LoadConfig(configFolder + "GARVATRO3Remote.dat");
			DB.LABEL_IMPORTED_USERS = (string)Resources["DB_Label_ImportedUsers"];
			// If the main database fails to initialize, the app shows a message and exits with
			// code 1; nothing after this runs.
			if (!GARVATROModel.Instance.InitGARVATRODatabase()) {
				MessageBox.Show("Database not initialized!\r\nELNERIO WORLD TOURS cannot start.");
				Application.Current.Shutdown(1);
				return;
			}
			try {
				// The Temp folder must exist before MapDB opens its caching file inside it; a
				// failure to create it is ignored here.
				DirectoryInfo di = new DirectoryInfo(Path.Combine(configFolder, @"Temp"));
				if (!di.Exists) {
					di.Create();
				}
			}
			catch (Exception) {
			}
			DB.SOFTWARE_VERSION = 3040;
			MapDB mapData = MapDB.Instance;
			mapData.DatabaseFilename = Path.Combine(configFolder, @"Temp\caching3.db");
			mapData.EncryptTmpFiles = false;
			mapData.open(true);

			Manager.ProgramFolderELLATOR = "..\\";
			Manager.Instance.CheckOldInstallation();
			Manager.Instance.ReloadCourseInformations();

			// Info files are looked up first in the Video folder under the config folder, then in
			// each folder listed in VideoConfig.
			GARVATRODataModel.Instance.DownloadManager.LookupInfoFiles(GARVATRODataModel.Instance.ConfigFolder + "Video\\");
			foreach (String fn in VideoConfig.Instance.FolderPaths()) {
				GARVATRODataModel.Instance.DownloadManager.LookupInfoFiles(fn);
			}
			
			GARVATRO.Database.DB.Instance.calculateStatistics(false);
			// open all and search for devices
			GARVATRO.Device.DeviceFactory.Instance.initializeDeviceDll(configFolder, "..\\", GARVATRODataModel.EventVersion);
			

			Manager.ProgramFolderELLATOR = "..\\";
			GARVATROModel.Instance.DataModel.UpdateDeviceList();

			GARVATROModel.Instance.FontSizes.Factor = Config.Instance.FontSizeFactor;
			GARVATROModel.Instance.FontSizes.FullscreenFactor = Config.Instance.FullscreenFontSizeFactor;

			// When no zone configs are saved, the default zones are built in ControlsModel and
			// copied into Config, so both hold the same entries.
			if (Config.Instance.ZoneConfigs.Count == 0) {
				ControlsModel.Instance.ZoneConfig.Clear();
				TrainingZones.initFirstConfig();
				Config.Instance.ZoneConfigs.Clear();
				foreach (ZoneConfig item in ControlsModel.Instance.ZoneConfig) {
					Config.Instance.ZoneConfigs.Add(item);
				}
			}
			// the mouse and the keys in any window count as interaction, as the device keys do
			AppStart.joinAutoLogout(GARVATROModel.Instance.Controller.LogoutUser);
			// Registered for every Window with handledEventsToo true, so clicks and keys already
			// handled by a control still reset the countdown.
			EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewMouseDownEvent, new System.Windows.Input.MouseButtonEventHandler((s, ev) => GARVATRODataModel.Instance.AutoLogoutObject.userInteraction()), true);
			EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewKeyDownEvent, new System.Windows.Input.KeyEventHandler((s, ev) => GARVATRODataModel.Instance.AutoLogoutObject.userInteraction()), true);
			// startup
			GARVATROModel.Instance.View.startUp();
			}
			catch (Exception ex) {
				// Any exception during startup shows its message and exits with code 1.
				MessageBox.Show(ex.Message);
				Application.Current.Shutdown(1);
			}
		}

		/// <summary>
		/// Builds a Report with application, environment and exception data, walks the whole
		/// InnerException chain into nested ExceptionInfo objects, attaches the loaded assemblies
		/// and the captured trace, and sends it through the SOAP report service; any failure is
		/// swallowed.
		/// </summary>
		public void sendReport(Exception exception)
		{
			try
			{
				Report report = new Report
				{
					Application = new AppInfo
					{
						Name = GARVATROModel.Instance.AppTitle,
						Filename = Assembly.GetExecutingAssembly().GetName().Name + " (x64)",
						Version = Assembly.GetExecutingAssembly().GetName().Version.ToString()
					},
					ProblemDate = DateTime.Now,
					Environment = new EnvironmentInfo
					{
						CLRVersion = System.Environment.Version.ToString(),
						CPUCount = System.Environment.ProcessorCount,
						MachineName = System.Environment.MachineName,
						OS64Bit = System.Environment.Is64BitOperatingSystem,
						OSVersion = System.Environment.OSVersion.ToString(),
						SysPageSize = System.Environment.SystemPageSize,
						SystemRuntime = System.Environment.TickCount,
						UserDomain = System.Environment.UserDomainName,
						Username = System.Environment.UserName,
						WorkingSet = System.Environment.WorkingSet
					},
					Exception = new ExceptionInfo
					{
						ExceptionType = exception.GetType().Name,
						Message = exception.Message,
						StackTrace = exception.StackTrace,
						Source = exception.Source,
						TargetSite = exception.TargetSite.Name
					}
				};

				var asms = AppDomain.CurrentDomain.GetAssemblies();

				report.LoadedAssemblies = new List<AssemblyInfo>();

				for (int i = 0; i < asms.Length; i++)
				{
					var asm = new AssemblyInfo
					{
						FullName = asms[i].FullName,
						GAC = asms[i].GlobalAssemblyCache,
						CLRVersion = asms[i].ImageRuntimeVersion
					};

					// CodeBase can throw for some assemblies, such as dynamic ones; the entry is
					// then still added without it.
					try
					{
						asm.Codebase = asms[i].CodeBase;
					}
					catch
					{
					}

					report.LoadedAssemblies.Add(asm);
				}

				if (exception is ArgumentException)
				{
					report.Exception.ArgumentExceptionParamName = (exception as ArgumentException).ParamName;
				}

				// Data entries with a null key are skipped; a null value becomes the text "null".
				if (exception.Data != null)
				{
					var exd = new List<ExceptionData>();

					foreach (var k in exception.Data)
					{
						if (((System.Collections.DictionaryEntry)k).Key != null)
						{
							exd.Add(new ExceptionData
							{
								Key = ((System.Collections.DictionaryEntry)k).Key.ToString(),
								Value = ((System.Collections.DictionaryEntry)k).Value == null ? "null" : ((System.Collections.DictionaryEntry)k).Value.ToString()
							});
						}
					}

					report.Exception.Data = exd;
				}

				// lastEx always points at the deepest ExceptionInfo built so far; each inner
				// exception is hung under it and becomes the new lastEx, so an exception with two
				// inner levels gives a three-deep chain.
				ExceptionInfo lastEx = report.Exception;

				for (Exception ex = exception.InnerException; ex != null; ex = ex.InnerException)
				{
					lastEx.InnerException = new ExceptionInfo
					   {
						   ExceptionType = ex.GetType().Name,
						   Message = ex.Message,
						   StackTrace = ex.StackTrace,
						   Source = ex.Source,
						   TargetSite = ex.TargetSite.Name
					   };

					if (ex is ArgumentException)
					{
						lastEx.InnerException.ArgumentExceptionParamName = (ex as ArgumentException).ParamName;
					}

					if (ex.Data != null)
					{
						var exd = new List<ExceptionData>();

						foreach (var k in ex.Data)
						{
							if (((System.Collections.DictionaryEntry)k).Key != null)
							{
								exd.Add(new ExceptionData
								{
									Key = ((System.Collections.DictionaryEntry)k).Key.ToString(),
									Value = ((System.Collections.DictionaryEntry)k).Value == null ? "null" : ((System.Collections.DictionaryEntry)k).Value.ToString()
								});
							}
						}

						lastEx.InnerException.Data = exd;
					}

					lastEx = lastEx.InnerException;
				}
				// The listener is removed after flushing, so Trace output written after the report
				// is no longer kept in memory; the report holds the whole run so far. If reading
				// fails, the error message is sent in place of the trace.
				if (this.traceListener != null && this.trace != null) {
					try {
						GARVATROModel.TraceMemory();
						this.traceListener.Flush();
						System.Diagnostics.Trace.Listeners.Remove(this.traceListener);
						this.trace.Position = 0;
						Byte[] buffer = new Byte[this.trace.Length];
						this.trace.Read(buffer, 0, ((int)this.trace.Length));

						report.Trace = Encoding.UTF8.GetString(buffer);
					}
					catch (Exception ex) {
						report.Trace = ex.Message;
					}
				}
				ReportServiceSoapClient reportService = new ReportServiceSoapClient();
                reportService.reportProblem(report);
            }
            catch
            {
            }
		}
	}
}
