/*
 * Wraps the WPF CompositionTarget.Rendering event so that subscribers get one callback per
 * distinct RenderingTime. The public Rendering event hooks the static WPF event only while it has
 * at least one handler. The private handler compares each frame's RenderingTime with the last one
 * seen before it forwards to the stored handlers. Dispose and the finalizer both unhook the static
 * event.
 */
using System;
using System.Windows.Media;
using SW = System.Windows;
using SWC = System.Windows.Controls;
using System.Windows;

namespace PELLERIX.Chart.DX.Controls
{
    public sealed class CompositionTargetEx : IDisposable
    {
        private bool disposedValue = false;

        public event EventHandler<RenderingEventArgs> Rendering
        {
            add
            {
                // The static event is hooked only for the first subscriber, so adding more
                // handlers never attaches the forwarding handler twice.
                if (this._FrameUpdating == null)
                {
                    CompositionTarget.Rendering += this.CompositionTarget_Rendering;
                }
                this._FrameUpdating += value;
            }
            remove
            {
                this._FrameUpdating -= value;
                // Once the last handler is removed, the static event is unhooked and WPF stops
                // calling this object every frame.
                if (this._FrameUpdating == null)
                {
                    CompositionTarget.Rendering -= this.CompositionTarget_Rendering;
                }
            }
        }

        private event EventHandler<RenderingEventArgs> _FrameUpdating = null;

        /// <summary>
        /// Holds the RenderingTime of the last frame that was forwarded; it starts at zero.
        /// </summary>
        private TimeSpan _last = TimeSpan.Zero;

        public CompositionTargetEx()
        {

        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            var renderingArgs = (RenderingEventArgs)e;

            // WPF can raise Rendering more than once for the same frame, so a repeated
            // RenderingTime is dropped and handlers run once per frame.
            if (renderingArgs.RenderingTime == this._last)
            {
                return;
            }
            this._last = renderingArgs.RenderingTime;

            this._FrameUpdating?.Invoke(sender, renderingArgs);
        }

        private void Dispose(bool disposing)
        {
            // Unhooking runs on every call, whether from Dispose or the finalizer, and whether or
            // not the object was already disposed.
            CompositionTarget.Rendering -= this.CompositionTarget_Rendering;

            if (!this.disposedValue)
            {
                this.disposedValue = true;
            }
        }

        ~CompositionTargetEx()
        {
            // 不要更改此代码。请将清理代码放入“Dispose(bool disposing)”方法中
            this.Dispose(false);
        }

        public void Dispose()
        {
            // 不要更改此代码。请将清理代码放入“Dispose(bool disposing)”方法中
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
