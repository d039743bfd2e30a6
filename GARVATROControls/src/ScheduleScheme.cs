/*
 * Supplies two Infragistics schedule colour schemes that override CreateBrush on
 * Office2010ColorScheme so that chosen brush ids get custom brushes. ScheduleScheme takes its
 * brushes from the running application's resource dictionary, while ScheduleSchemePrint uses fixed
 * black, gray and transparent brushes. Both share the same id-to-brush mapping. Most id groups
 * return one prepared brush, ids 21 and 42 build a new frozen solid brush from a fixed colour, and
 * every other id falls through to the base scheme with the base colour. Any exception is traced
 * and also ends in the base scheme.
 */
using Infragistics.Controls.Schedules;
using Infragistics.Controls.Schedules.Primitives;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;

namespace GARVATRO.Controls
{
    /// <summary>
    /// Screen scheme whose look follows the application's theme resources, so it depends on those
    /// keys being present whenever brushes are requested.
    /// </summary>
    class ScheduleScheme : Office2010ColorScheme
    {
        /// <summary>
        /// baseColor is used only when forwarding to the base scheme; none of the custom branches
        /// read it.
        /// </summary>
        protected override Brush CreateBrush(Infragistics.Controls.Schedules.Primitives.CalendarBrushId id, Color baseColor)
        {
            try
            {
                // Every lookup runs before the switch. If one throws (a non-Brush value or no
                // current Application), all ids go to the base scheme, not only those that use
                // that key. A missing key gives null instead of throwing.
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

                // Assigned only in the cases that break out of the switch. Every other case
                // returns, which satisfies definite assignment before the brush is built below.
                Color color;
                switch (id)
                {
                    case (CalendarBrushId)4:
                    case (CalendarBrushId)43:
                    case (CalendarBrushId)44:
                    case (CalendarBrushId)45:
                        return AlternateBackgroundBrush;

                    case (CalendarBrushId)15:
                    case (CalendarBrushId)19:
                    case (CalendarBrushId)25:
                    case (CalendarBrushId)38:
                    case (CalendarBrushId)41:
                    case (CalendarBrushId)65:
                    case (CalendarBrushId)66:
                    case (CalendarBrushId)75:
                        return LightTextBrush;

                    case (CalendarBrushId)14:
                    case (CalendarBrushId)24:
                    case (CalendarBrushId)36:
                    case (CalendarBrushId)73:
                        return SystemButtonBrush;

                    case (CalendarBrushId)13:
                    case (CalendarBrushId)16:
                    case (CalendarBrushId)17:
                    case (CalendarBrushId)23:
                    case (CalendarBrushId)37:
                    case (CalendarBrushId)46:
                    case (CalendarBrushId)60:
                    case (CalendarBrushId)61:
                    case (CalendarBrushId)64:
                    case (CalendarBrushId)67:
                    case (CalendarBrushId)68:
                    case (CalendarBrushId)74:
                    case (CalendarBrushId)77:
                        return NormalBorderBrush;

                    case (CalendarBrushId)52:
                    case (CalendarBrushId)53:
                    case (CalendarBrushId)54:
                        return SelectedBackgroundBrush;

                    case (CalendarBrushId)62:
                    case (CalendarBrushId)63:
                        return HeaderBrushV;

                    // Red and transparent are the only branches that leave the switch to build a
                    // brush instead of returning one.
                    case (CalendarBrushId)21:
                        color = Colors.Red;
                        break;

                    case (CalendarBrushId)42:
                        color = Colors.Transparent;
                        break;

                    case (CalendarBrushId)18:
                    case (CalendarBrushId)20:
                        return CloseButtonBrush;

                    case (CalendarBrushId)22:
                    case (CalendarBrushId)35:
                    case (CalendarBrushId)76:
                        return WindowBackgroundBrush;

                    default:
                        return base.CreateBrush(id, baseColor);

                }
                // Freezing makes the new brush read-only, which lets WPF share it across threads
                // and skip change tracking.
                SolidColorBrush brush = new SolidColorBrush(color);
                brush.Freeze();
                return brush;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("ScheduleScheme: " + ex.Message);
            }

            // Reached only after an exception, because every path inside the try returns.
            return base.CreateBrush(id, baseColor);
        }
    }

    /// <summary>
    /// Print variant with the same id mapping as ScheduleScheme but fixed brushes, so its output
    /// does not depend on the application's theme resources.
    /// </summary>
    class ScheduleSchemePrint : Office2010ColorScheme
    {
        protected override Brush CreateBrush(Infragistics.Controls.Schedules.Primitives.CalendarBrushId id, Color baseColor)
        {
            try
            {
                // Text and borders print black, while window, selection and header areas are
                // transparent, so the page background shows through.
                Brush LightTextBrush = System.Windows.Media.Brushes.Black;
                Brush NormalTextBrush = System.Windows.Media.Brushes.Black;
                Brush NormalBrush = System.Windows.Media.Brushes.Transparent;

                // Unlike the other fixed brushes, this light gray is a new unfrozen brush created
                // on every call, so each returned alternate background is a separate instance.
                Brush AlternateBackgroundBrush = new SolidColorBrush(Color.FromRgb(240, 240, 240));
                Brush WindowBackgroundBrush = System.Windows.Media.Brushes.Transparent;
                Brush SystemButtonBrush = System.Windows.Media.Brushes.LightGray;
                Brush CloseButtonBrush = System.Windows.Media.Brushes.LightGray;
                Brush NormalBorderBrush = System.Windows.Media.Brushes.Black;
                Brush SelectedBackgroundBrush = System.Windows.Media.Brushes.Transparent;
                Brush HeaderBrushV = System.Windows.Media.Brushes.Transparent;

                Color color;
                // The case groups match ScheduleScheme case for case. An id added to one scheme
                // needs the same line in the other to keep screen and print aligned.
                switch (id)
                {
                    case (CalendarBrushId)4:
                    case (CalendarBrushId)43:
                    case (CalendarBrushId)44:
                    case (CalendarBrushId)45:
                        return AlternateBackgroundBrush;

                    case (CalendarBrushId)15:
                    case (CalendarBrushId)19:
                    case (CalendarBrushId)25:
                    case (CalendarBrushId)38:
                    case (CalendarBrushId)41:
                    case (CalendarBrushId)65:
                    case (CalendarBrushId)66:
                    case (CalendarBrushId)75:
                        return LightTextBrush;

                    case (CalendarBrushId)14:
                    case (CalendarBrushId)24:
                    case (CalendarBrushId)36:
                    case (CalendarBrushId)73:
                        return SystemButtonBrush;

                    case (CalendarBrushId)13:
                    case (CalendarBrushId)16:
                    case (CalendarBrushId)17:
                    case (CalendarBrushId)23:
                    case (CalendarBrushId)37:
                    case (CalendarBrushId)46:
                    case (CalendarBrushId)60:
                    case (CalendarBrushId)61:
                    case (CalendarBrushId)64:
                    case (CalendarBrushId)67:
                    case (CalendarBrushId)68:
                    case (CalendarBrushId)74:
                    case (CalendarBrushId)77:
                        return NormalBorderBrush;

                    case (CalendarBrushId)52:
                    case (CalendarBrushId)53:
                    case (CalendarBrushId)54:
                        return SelectedBackgroundBrush;

                    case (CalendarBrushId)62:
                    case (CalendarBrushId)63:
                        return HeaderBrushV;

                    case (CalendarBrushId)21:
                        color = Colors.Red;
                        break;

                    case (CalendarBrushId)42:
                        color = Colors.Transparent;
                        break;

                    case (CalendarBrushId)18:
                    case (CalendarBrushId)20:
                        return CloseButtonBrush;

                    case (CalendarBrushId)22:
                    case (CalendarBrushId)35:
                    case (CalendarBrushId)76:
                        return WindowBackgroundBrush;

                    default:
                        return base.CreateBrush(id, baseColor);

                }
                // Reached only for ids 21 and 42, as in the screen scheme.
                SolidColorBrush brush = new SolidColorBrush(color);
                brush.Freeze();
                return brush;
            }
            catch (Exception ex)
            {
                // Any failure is traced with the same prefix as the screen scheme before the base
                // brush is returned.
                Trace.WriteLine("ScheduleScheme: " + ex.Message);
            }

            return base.CreateBrush(id, baseColor);
        }
    }
}
