/*
 * Enumerations whose explicit uint values match the Windows WINTRUST_DATA constants, so
 * renumbering any member would change what Windows receives.
 */
namespace GARVATRO.Security.WinTrust
{
	internal enum WinTrustDataChoice : uint
	{
		File = 1,
		Catalog = 2,
		Blob = 3,
		Signer = 4,
		Certificate = 5
	}

	internal enum WinTrustDataRevocationChecks : uint
	{
		None = 0,
		WholeChain = 1
	}

	internal enum WinTrustDataStateAction : uint
	{
		Ignore = 0,
		Verify = 1,
		/// <summary>
		/// Close releases the state that an earlier Verify call kept open.
		/// </summary>
		Close = 2,
		AutoCache = 3,
		AutoCacheFlush = 4
	}

	internal enum WinTrustDataUIChoice : uint
	{
		All = 1,
		None = 2,
		NoBad = 3,
		NoGood = 4
	}

	internal enum WinTrustDataUIContext : uint
	{
		Execute = 0,
		Install = 1
	}
}
