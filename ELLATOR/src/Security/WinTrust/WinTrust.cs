/*
 * Checks a file's embedded Authenticode signature by calling WinVerifyTrust with the generic
 * verify action. WinTrustFileInfo copies the path into COM task memory, and WinTrustData copies
 * that structure into a second block that the trust data points to as a file choice, with no UI
 * and no revocation checks. VerifyEmbeddedSignature builds both, makes the call and frees both in
 * finally.
 */
using System;
using System.Runtime.InteropServices;

namespace GARVATRO.Security.WinTrust
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal class WinTrustFileInfo
	{
		/// <summary>
		/// The API reads the structure size from its first field, so this must stay first and be
		/// taken from the marshalled layout.
		/// </summary>
		uint StructSize = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo));
		IntPtr pszFilePath;
		IntPtr hFile = IntPtr.Zero;
		IntPtr pgKnownSubject = IntPtr.Zero;

		public WinTrustFileInfo(string filePath)
		{
			// With CharSet.Unicode this is a UTF-16 copy that this object owns until Free.
			pszFilePath = Marshal.StringToCoTaskMemAuto(filePath);
		}

		public void Free()
		{
			// Zeroing the pointer makes a second Free do nothing.
			if (pszFilePath != IntPtr.Zero)
			{
				Marshal.FreeCoTaskMem(pszFilePath);
				pszFilePath = IntPtr.Zero;
			}
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	internal class WinTrustData
	{
		uint StructSize = (uint)Marshal.SizeOf(typeof(WinTrustData));
		IntPtr PolicyCallbackData = IntPtr.Zero;
		IntPtr SIPClientData = IntPtr.Zero;
		WinTrustDataUIChoice UIChoice = WinTrustDataUIChoice.None;
		WinTrustDataRevocationChecks RevocationChecks = WinTrustDataRevocationChecks.None;
		WinTrustDataChoice UnionChoice = WinTrustDataChoice.File;
		IntPtr FileInfoPtr;
		WinTrustDataStateAction StateAction = WinTrustDataStateAction.Ignore;
		IntPtr StateData = IntPtr.Zero;
		string URLReference = null;
		uint ProvFlags = 0;
		WinTrustDataUIContext UIContext = WinTrustDataUIContext.Execute;

		public WinTrustData(WinTrustFileInfo fileInfo)
		{
			// StructureToPtr copies the path pointer, not the string, so the path memory of
			// fileInfo must outlive this block.
			FileInfoPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(WinTrustFileInfo)));
			Marshal.StructureToPtr(fileInfo, FileInfoPtr, false);
		}

		public void Free()
		{
			if (FileInfoPtr != IntPtr.Zero)
			{
				Marshal.FreeCoTaskMem(FileInfoPtr);
				FileInfoPtr = IntPtr.Zero;
			}
		}
	}

	/// <summary>
	/// Checks the Authenticode signature embedded in a file through the Windows trust API.
	/// </summary>
	public static class WinTrust
	{
		static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

		[DllImport("wintrust.dll", ExactSpelling = true, SetLastError = false, CharSet = CharSet.Unicode)]
		static extern uint WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, [In] WinTrustData pWVTData);

		/// <summary>
		/// True only when the file carries a valid signature that chains to a trusted root.
		/// </summary>
		public static bool VerifyEmbeddedSignature(string fileName)
		{
			WinTrustFileInfo fileInfo = new WinTrustFileInfo(fileName);
			WinTrustData data = new WinTrustData(fileInfo);
			// Zero means the signature verified; any other result returns false.
			try
			{
				// INVALID_HANDLE_VALUE: no UI is shown.
				return WinVerifyTrust(new IntPtr(-1), WINTRUST_ACTION_GENERIC_VERIFY_V2, data) == 0;
			}
			finally
			{
				// The trust data is freed first because its block points into the path memory that
				// fileInfo frees.
				data.Free();
				fileInfo.Free();
			}
		}
	}
}
