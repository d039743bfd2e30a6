/*
 * Enumerations that choose where a fullscreen layout docks, how it is sized, and where the user
 * status docks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using PELLERIX.Trace;

namespace GARVATRO
{
    public enum FullscreenLayoutDockType
    {
        /// <summary>
        /// A zero value gives dtNone, so an enum field left unset means no docking.
        /// </summary>
        dtNone=0,
        dtTopLeft, dtTopRight,
        dtBottomLeft, dtBottomRight,
        dtTopCenter, dtBottomCenter
    }

    public enum FullscreenLayoutSizeType
    {
        stByContent=0,
        stByLayout,
        stByLayoutSquared
    }

    public enum FullscreenUserStatusDockType
    {
        dtNone = 0,
        dtTop, dtBottom
    }
}
