using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace PELLERIX.Common
{
    /// <summary>
    /// Colour packing and dispatcher helpers of the WPF screens.
    /// </summary>
    public partial class Helper
    {
        #region Colors

        /// <summary>
        /// A colour stored as 0xAARRGGBB (as the database and the themes keep it).
        /// </summary>
        public static Color UInt32ToColor(uint color)
        {
            return Color.FromArgb((byte)((color >> 24) & 0xFF), (byte)((color >> 16) & 0xFF), (byte)((color >> 8) & 0xFF), (byte)(color & 0xFF));
        }

        /// <summary>
        /// The reverse of UInt32ToColor.
        /// </summary>
        public static uint ColorToUInt32(Color color)
        {
            return ((uint)color.A << 24) | ((uint)color.R << 16) | ((uint)color.G << 8) | (uint)color.B;
        }

        #endregion

        #region Dispatcher

        private static Dispatcher mainDispatcher()
        {
            Application app = Application.Current;
            return (app != null) ? app.Dispatcher : null;
        }

        /// <summary>
        /// Queues the delegate on the application's dispatcher at the given priority and returns
        /// the queued operation; without an application it runs at once and null is returned.
        /// </summary>
        public static DispatcherOperation callDispatcherDelegate(Delegate d, object[] args, DispatcherPriority priority)
        {
            if (d == null)
            {
                return null;
            }
            Dispatcher dispatcher = mainDispatcher();
            if (dispatcher == null)
            {
                d.DynamicInvoke(args);
                return null;
            }
            return dispatcher.BeginInvoke(d, priority, args);
        }

        /// <summary>The same at normal priority, the arguments given one by one.</summary>
        public static DispatcherOperation callDispatcherDelegate(Delegate d, params object[] args)
        {
            return callDispatcherDelegate(d, args, DispatcherPriority.Normal);
        }

        #endregion

        #region Bindings

        /// <summary>
        /// Writes the bound values of the given properties back to their sources, for obj and every
        /// element below it in the visual tree.
        /// </summary>
        public static void UpdateBindingSources(DependencyObject obj, params DependencyProperty[] properties)
        {
            foreach (DependencyProperty property in properties)
            {
                BindingExpression be = BindingOperations.GetBindingExpression(obj, property);
                if (be != null)
                {
                    be.UpdateSource();
                }
            }
            int count = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < count; i++)
            {
                UpdateBindingSources(VisualTreeHelper.GetChild(obj, i), properties);
            }
        }

        #endregion
    }
}
