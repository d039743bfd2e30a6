using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

namespace PELLERIX.Common
{
    /// <summary>
    /// Helpers that GARVATROControls calls: threads, file names and GDI handles.
    /// </summary>
    public partial class Helper
    {
        /// <summary>
        /// Runs the delegate on the WPF application's main thread and waits for it; without a
        /// running WPF application, or on the main thread itself, it runs at once.
        /// </summary>
        public static void callDelegateSync(Delegate d, params object[] args)
        {
            if (d == null)
            {
                return;
            }
            if (!wpfLoaded() || !invokeOnMainThread(d, args))
            {
                d.DynamicInvoke(args);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool invokeOnMainThread(Delegate d, object[] args)
        {
            Application app = Application.Current;
            if (app == null || app.Dispatcher.CheckAccess())
            {
                return false;
            }
            app.Dispatcher.Invoke(d, args);
            return true;
        }

        /// <summary>
        /// The name with every character that Windows does not allow in a file name replaced by
        /// '_', e.g. "Ride 5/3: hills" gives "Ride 5_3_ hills".
        /// </summary>
        public static string cleanFilename(string name)
        {
            StringBuilder sb = new StringBuilder(name);
            for (int i = 0; i < sb.Length; i++)
            {
                if (sb[i] < ' ' || "\\/:*?\"<>|".IndexOf(sb[i]) >= 0)
                {
                    sb[i] = '_';
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Frees a GDI object, such as the handle of Bitmap.GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
    }
}
