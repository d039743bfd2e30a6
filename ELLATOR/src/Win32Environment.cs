namespace GARVATRO
{
	/// <summary>
	/// Win32 implementation of the IEnvironment.
	/// </summary>
	public class Win32Environment : PELLERIX.CommonPCL.IEnvironment
	{
		#region IEnvironment Members

		/// <summary>
		/// Gets/Sets the current directory.
		/// </summary>
		public string CurrentDirectory
		{
			// Process-wide state: changing it affects relative paths used by every thread.
			get
			{
				return System.Environment.CurrentDirectory;
			}
			set
			{
				System.Environment.CurrentDirectory = value;
			}
		}

		/// <summary>
		/// Gets the number of cores of the system.
		/// </summary>
		public int ProcessorCount
		{
			get
			{
				return System.Environment.ProcessorCount;
			}
		}

		/// <summary>
		/// Gets the command line of the application.
		/// </summary>
		public string CommandLine
		{
			get
			{
				return System.Environment.CommandLine;
			}
		}

		/// <summary>
		/// Gets/Sets an exit code for the application.
		/// </summary>
		public int ExitCode
		{
			get
			{
				return System.Environment.ExitCode;
			}
			set
			{
				System.Environment.ExitCode = value;
			}
		}

		/// <summary>
		/// Gets the number of milliseconds elapsed since the system was started.
		/// </summary>
		public int TickCount
		{
			// Wraps to negative after about 24.9 days of system uptime, so compare only
			// differences between values.
			get
			{
				return System.Environment.TickCount;
			}
		}

		/// <summary>
		/// Gets the memory page size for the system.
		/// </summary>
		public int SystemPageSize
		{
			get
			{
				return System.Environment.SystemPageSize;
			}
		}

		/// <summary>
		/// Gets the platform's newline string.
		/// </summary>
		public string NewLine
		{
			get
			{
				return System.Environment.NewLine;
			}
		}

		/// <summary>
		/// Gets the version of the common language runtime.
		/// </summary>
		public System.Version Version
		{
			get
			{
				return System.Environment.Version;
			}
		}

		/// <summary>
		/// Gets the current physical memory usage of the applicaiton.
		/// </summary>
		public System.Int64 WorkingSet
		{
			// Value in bytes, as a 64-bit number so large processes do not overflow.
			get
			{
				return System.Environment.WorkingSet;
			}
		}

		/// <summary>
		/// Gets the current stack trace.
		/// </summary>
		public string StackTrace
		{
			// Built on every read, which is costly inside loops.
			get
			{
				return System.Environment.StackTrace;
			}
		}

		/// <summary>
		/// Gets whether the application is running as a 64 bit application.
		/// </summary>
		public bool Is64BitProcess
		{
			get
			{
				return System.Environment.Is64BitProcess;
			}
		}

		/// <summary>
		/// Gets whether the operating system is 64 bit.
		/// </summary>
		public bool Is64BitOperatingSystem
		{
			get
			{
				return System.Environment.Is64BitOperatingSystem;
			}
		}

		/// <summary>
		/// Gets whether the application is shutting down.
		/// </summary>
		public bool HasShutdownStarted
		{
			get
			{
				return System.Environment.HasShutdownStarted;
			}
		}

		/// <summary>
		/// Gets the name of the current user of the operating system.
		/// </summary>
		public string UserName
		{
			get
			{
				return System.Environment.UserName;
			}
		}

		/// <summary>
		/// Gets whether the application has a UI, that can be used.
		/// </summary>
		public bool UserInteractive
		{
			get
			{
				return System.Environment.UserInteractive;
			}
		}

		/// <summary>
		/// Gets the user's domain name.
		/// </summary>
		public string UserDomainName
		{
			get
			{
				return System.Environment.UserDomainName;
			}
		}

		/// <summary>
		/// Gets the unique id of the current managed thread.
		/// </summary>
		public int CurrentManagedThreadId
		{
			// Unique only among live threads; an id can be reused after a thread ends.
			get
			{
				return System.Environment.CurrentManagedThreadId;
			}
		}

		/// <summary>
		/// Gets the path of the system directory.
		/// </summary>
		public string SystemDirectory
		{
			get
			{
				return System.Environment.SystemDirectory;
			}
		}

		/// <summary>
		/// Gets the name of the computer.
		/// </summary>
		public string MachineName
		{
			get
			{
				return System.Environment.MachineName;
			}
		}

		/// <summary>
		/// Gets the path of the private folder.
		/// </summary>
		public string PersonalFolder
		{
			// The user's Documents folder, resolved on every read.
			get
			{
				return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			}
		}

		#endregion
	}
}
