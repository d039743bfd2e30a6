using System;

namespace PELLERIX.CommonPCL
{
	/// <summary>
	/// Static helpers of the portable libraries. The application sets Platform at start-up;
	/// without it the plain .NET PELLERIX.Platform.Platform is used.
	/// </summary>
	public static class Helper
	{
		private static IPlatform _platform;

		public static IPlatform Platform
		{
			get
			{
				if (_platform == null)
				{
					_platform = new PELLERIX.Platform.Platform();
				}
				return _platform;
			}
			set
			{
				_platform = value;
			}
		}

		/// <summary>
		/// Calls the delegate through the platform. A null delegate is ignored.
		/// </summary>
		public static void CallDelegate(Delegate delegateToInvoke, params object[] parameters)
		{
			if (delegateToInvoke == null) return;
			Platform.CallDelegate(delegateToInvoke, parameters);
		}

		/// <summary>
		/// Calls the delegate on the main (UI) thread of the platform. A null delegate is ignored.
		/// </summary>
		public static void CallDelegateOnMainThread(Delegate delegateToInvoke, params object[] parameters)
		{
			if (delegateToInvoke == null) return;
			Platform.CallDelegateOnMainThread(delegateToInvoke, parameters);
		}

		/// <summary>
		/// Length in bytes of a zero terminated UTF-16 string held in a fixed size buffer:
		/// the bytes before the first 0 character, or the whole (even) buffer without one.
		/// </summary>
		public static int GetWStringLength(byte[] buffer)
		{
			int i = 0;
			while (i + 1 < buffer.Length)
			{
				if (buffer[i] == 0 && buffer[i + 1] == 0)
				{
					return i;
				}
				i += 2;
			}
			return i;
		}
	}
}
