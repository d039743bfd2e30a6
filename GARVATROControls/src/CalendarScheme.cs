/*
 * Supplies resources for an Infragistics calendar editor by overriding GetResource, so that chosen
 * resource ids draw their brushes and styles from the running application's resource dictionary.
 * Each call first looks up the named brushes. A switch then maps groups of numeric ids onto one
 * brush, a style, a fixed transparent brush or a number, and any id not listed goes to the base
 * provider.
 */
using Infragistics.Controls.Editors;
using System;
using System.Windows;
using System.Windows.Media;

namespace GARVATRO.Controls
{
    /// <summary>
    /// Ids are matched as raw integer casts of CalendarResourceId, so each case depends on the
    /// numeric values of that enum.
    /// </summary>
    class CalendarScheme : CalendarResourceProvider
    {
        protected override object GetResource(CalendarResourceId id)
        {
            try
            {
                // All ten lookups run on every call before the id is examined. A missing key
                // yields null, but a non-Brush value or an absent Application.Current throws, and
                // then every id goes through the catch block to the base provider.
                Brush LightTextBrush = (Brush)Application.Current.Resources["LightTextBrush"];
                Brush NormalTextBrush = (Brush)Application.Current.Resources["NormalTextBrush"];
                Brush NormalBrush = (Brush)Application.Current.Resources["NormalBrush"];
                Brush AlternateBackgroundBrush = (Brush)Application.Current.Resources["AlternateBackgroundBrush"];
                Brush WindowBackgroundBrush = (Brush)Application.Current.Resources["WindowBackgroundBrush"];
                Brush SystemButtonBrush = (Brush)Application.Current.Resources["SystemButtonBrush"];
                Brush CloseButtonBrush = (Brush)Application.Current.Resources["CloseButtonBrush"];
                Brush NormalBorderBrush = (Brush)Application.Current.Resources["NormalBorderBrush"];
                Brush SelectedBackgroundBrush = (Brush)Application.Current.Resources["SelectedBackgroundBrush"];
                Brush HeaderBrushV = (Brush)Application.Current.Resources["HeaderBrushV"];

                switch (id)
                {
                    // Id 0 and the transparent group below both return the shared, frozen
                    // Brushes.Transparent.
                    case (CalendarResourceId)0:
                        return Brushes.Transparent;

                    case (CalendarResourceId)1:
                        return Application.Current.Resources["NavCalendarDayStyle"];

                    case (CalendarResourceId)3:
                        return AlternateBackgroundBrush;

                    case (CalendarResourceId)4:
                    case (CalendarResourceId)9:
                    case (CalendarResourceId)15:
                    case (CalendarResourceId)19:
                    case (CalendarResourceId)23:
                    case (CalendarResourceId)36:
                    case (CalendarResourceId)39:
                    case (CalendarResourceId)45:
                    case (CalendarResourceId)49:
                    case (CalendarResourceId)54:
                        return LightTextBrush;


                    case (CalendarResourceId)35:
                    case (CalendarResourceId)37:
                        return SystemButtonBrush;

                    case (CalendarResourceId)5:
                    case (CalendarResourceId)38:
                        return NormalBorderBrush;

                    case (CalendarResourceId)43:
                    case (CalendarResourceId)47:
                        return SelectedBackgroundBrush;

                    case (CalendarResourceId)51:
                        return CloseButtonBrush;

                    case (CalendarResourceId)14:
                    case (CalendarResourceId)16:
                        return WindowBackgroundBrush;

                    case (CalendarResourceId)17:
                    case (CalendarResourceId)20:
                    case (CalendarResourceId)40:
                    case (CalendarResourceId)44:
                    case (CalendarResourceId)46:
                    case (CalendarResourceId)48:
                    case (CalendarResourceId)50:
                    case (CalendarResourceId)52:
                    case (CalendarResourceId)59:
                        return Brushes.Transparent;

                    // This id returns the integer 2 rather than a brush, so the caller receives it
                    // as a plain object.
                    case (CalendarResourceId)18:
                        return 2;

                    case (CalendarResourceId)53:
                        return Application.Current.Resources["DefaultButton"];

                    // Unlisted ids leave the try block directly through the base provider and
                    // never reach the trailing fallback.
                    default:
                        return base.GetResource(id);

                }
            }
            catch (Exception ex)
            {
                // Only the message is traced. The exception is swallowed, so a theming failure
                // falls back to the base resource instead of reaching the control.
                System.Diagnostics.Trace.WriteLine("CalendarScheme: " + ex.Message);
            }
            // Default to base.
            return base.GetResource(id);
        }
    }
}
