/*
 * Event arguments that carry one DX11ImageSource to handlers in the readonly Source field, which
 * is set once by the constructor.
 */
using System;

namespace PELLERIX.Chart.DX.Controls
{
    public sealed class DX11ImageSourceArgs : EventArgs
    {
        public readonly DX11ImageSource Source;

        public DX11ImageSourceArgs(DX11ImageSource source)
        {
            this.Source = source;
        }
    }
}
