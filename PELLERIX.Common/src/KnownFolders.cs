/*
 * Maps a KnownFolder to its path through Environment.GetFolderPath; LocalAppData is the only case
 * handled, and any other value returns an empty string.
 */
using System;

namespace PELLERIX.Common
{
    public enum KnownFolder
    {
        LocalAppData
    }

    /// <summary>
    /// Paths of the Windows known folders.
    /// </summary>
    public static class KnownFolders
    {
        public static string GetPath(KnownFolder folder)
        {
            switch (folder)
            {
                case KnownFolder.LocalAppData:
                    return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            }
            return "";
        }
    }
}
