/*
 * Provides Win32 interop helpers for the attached monitors. GetDisplays walks every monitor
 * through EnumDisplayMonitors and a callback that queries GetMonitorInfo, collecting each
 * monitor's geometry. Separately, the Screen extension methods read each WinForms Screen's native
 * monitor handle through reflection and pass it to GetDpiForMonitor.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;

namespace GARVATRO
{
    public static class WinScreen
    {
        private const Int32 CCHDEVICENAME = 32;

        #region Structures

        [StructLayout(LayoutKind.Sequential)]
        public struct RectStruct
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

        }

        /// <summary>
        /// Layout must match the native MONITORINFOEX structure. With Unicode marshalling the size
        /// is 4 + 16 + 16 + 4 + 32 UTF-16 characters (64 bytes), which totals the 104 bytes set in
        /// Init.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct MonitorInfoEx
        {
            public Int32 Size;
            public RectStruct Monitor;
            public RectStruct WorkArea;
            public UInt32 Flags;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
            public String DeviceName;

            public void Init()
            {
                this.Size = 104;
                this.DeviceName = string.Empty;
            }
        }

        #endregion

        /// <summary>
        /// Width and height are stored as decimal strings. Availability holds the raw monitor flags
        /// as a decimal string.
        /// </summary>
        public class DisplayInfo
        {
            public string Availability { get; set; }
            public string ScreenHeight { get; set; }
            public string ScreenWidth { get; set; }
            public RectStruct MonitorArea { get; set; }
            public RectStruct WorkArea { get; set; }
        }

        public class DisplayInfoCollection : List<DisplayInfo> { }

        /// <summary>
        /// The callback runs once per monitor while EnumDisplayMonitors executes, so the collection
        /// is complete when the call returns. Monitors whose info query fails are skipped.
        /// </summary>
        public static DisplayInfoCollection GetDisplays()
        {
            DisplayInfoCollection col = new DisplayInfoCollection();

            EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero,
                //https://stackoverflow.com/questions/262380/why-does-a-callback-from-an-c-sharp-appear-to-crash-when-it-has-multiple-paramet
                delegate (IntPtr hMonitor, IntPtr hdcMonitor, ref RectStruct lprcMonitor, IntPtr dwData)
                {
                    MonitorInfoEx mi = new MonitorInfoEx();
                    // Size must be set before GetMonitorInfo, which uses it to decide how much of
                    // the structure to fill.
                    mi.Size = Marshal.SizeOf(mi);
                    bool success = GetMonitorInfo(hMonitor, ref mi);

                    if (success)
                    {
                        DisplayInfo di = new DisplayInfo();
                        // Width and height come from the monitor rectangle. For example,
                        // Left=-1920 and Right=0 give "1920", so negative coordinates on secondary
                        // screens still produce positive sizes.
                        di.ScreenWidth = (mi.Monitor.Right - mi.Monitor.Left).ToString();
                        di.ScreenHeight = (mi.Monitor.Bottom - mi.Monitor.Top).ToString();
                        di.MonitorArea = mi.Monitor;
                        di.WorkArea = mi.WorkArea;
                        di.Availability = mi.Flags.ToString();
                        col.Add(di);
                    }
                    // Returning true tells Windows to continue with the next monitor.
                    return true;
                }, IntPtr.Zero);

            return col;
        }

        //https://stackoverflow.com/questions/262380/why-does-a-callback-from-an-c-sharp-appear-to-crash-when-it-has-multiple-paramet
        private delegate Boolean MonitorEnumDelegate(IntPtr hMonitor, IntPtr hdcMonitor, ref RectStruct lprcMonitor, IntPtr dwData);

        [DllImport("user32.dll")]
        static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumDelegate lpfnEnum, IntPtr dwData);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool GetMonitorInfo(IntPtr hMonitor, ref MonitorInfoEx lpmi);

        [DllImport("Shcore.dll")]
        static extern int GetDpiForMonitor(IntPtr hmonitor, Int32 dpiType, out uint dpiX, out uint dpiY);

        /// <summary>
        /// Both outputs start at 0 and stay 0 when no handle is found. The HRESULT from the native
        /// call is ignored.
        /// </summary>
        private static void GetDpiForMonitor(Screen screen, out uint dpiX, out uint dpiY)
        {
            dpiX = 0;
            dpiY = 0;

            IntPtr hmonitor = screen.GetHandle();
            if (hmonitor != IntPtr.Zero)
            {
                GetDpiForMonitor(hmonitor, 0, out dpiX, out dpiY);
            }
        }

        /// <summary>
        /// Reads Screen's non-public "hmonitor" field by reflection. Returns IntPtr.Zero when the
        /// field does not exist or does not hold an IntPtr.
        /// </summary>
        public static IntPtr GetHandle(this Screen screen)
        {
            FieldInfo fieldInfo = screen.GetType().GetField("hmonitor", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fieldInfo != null)
            {
                if (fieldInfo.GetValue(screen) is IntPtr handle)
                {
                    return handle;
                }
            }
            return IntPtr.Zero;
        }

        public static void GetDPI(this Screen screen, out uint dpiX, out uint dpiY)
        {
            GetDpiForMonitor(screen, out dpiX, out dpiY);
        }

    }
}
