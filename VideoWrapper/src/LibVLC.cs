using System;
using System.Diagnostics;
using System.IO;
using VLC = LibVLCSharp.Shared;

namespace PELLERIX.VideoWrapper
{
    /// <summary>
    /// The program's access to libvlc (through LibVLCSharp). initializeVideoWrapper loads the native
    /// libvlc once at start: from the program's folder (libvlc\win-x64 or win-x86 as the VideoLAN
    /// package lays it out, or the folder itself), else from an installed VLC. canUseVLC tells
    /// whether that worked; without it the program plays videos with WPF's own MediaElement.
    /// </summary>
    public static class LibVLC
    {
        private static readonly object _lock = new object();
        private static VLC.LibVLC _instance;
        private static bool _initialized;

        /// <summary>Loads libvlc; failures only make canUseVLC false.</summary>
        public static void initializeVideoWrapper()
        {
            lock (_lock)
            {
                if (_initialized)
                    return;
                _initialized = true;
                foreach (string dir in candidateFolders())
                {
                    try
                    {
                        if (dir != null && !File.Exists(Path.Combine(dir, "libvlc.dll")))
                            continue;
                        VLC.Core.Initialize(dir);
                        _instance = new VLC.LibVLC("--no-osd", "--quiet", "--no-video-title-show");
                        return;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("LibVLC::initializeVideoWrapper (" + (dir ?? "default") + "): " + ex.Message);
                    }
                }
            }
        }

        private static string[] candidateFolders()
        {
            string app = AppContext.BaseDirectory;
            string arch = Environment.Is64BitProcess ? "win-x64" : "win-x86";
            string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            return new string[]
            {
                Path.Combine(app, "libvlc", arch),
                app,
                string.IsNullOrEmpty(programFiles) ? null : Path.Combine(programFiles, "VideoLAN", "VLC"),
                null
            };
        }

        /// <summary>True when libvlc was loaded by initializeVideoWrapper.</summary>
        public static bool canUseVLC()
        {
            lock (_lock)
            {
                return _instance != null;
            }
        }

        internal static VLC.LibVLC Instance
        {
            get
            {
                lock (_lock)
                {
                    return _instance;
                }
            }
        }
    }
}
