using System.Windows.Controls.Primitives;

namespace PELLERIX.Common
{
    /// <summary>Scroll bar helpers for the graph scroll bars.</summary>
    public static class ScrollBarExtensions
    {
        /// <summary>
        /// Sizes the thumb for a visible part of the given length (in the bar's value units):
        /// the thumb then takes length / (Maximum - Minimum + length) of the track.
        /// </summary>
        public static void SetThumbLength(this ScrollBar scrollBar, double length)
        {
            scrollBar.ViewportSize = length;
        }
    }
}
