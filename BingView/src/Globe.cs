/*
 * Extends the 3D globe control with manual rendering control, a custom loading screen, and public
 * methods that forward keyboard and mouse input to the control's protected handlers. When built
 * with DelayRenderThreadCreation, the UI-thread yield is skipped and InitRenderEngine starts the
 * renderer by hand; Dispose releases the renderer before disposing the base control. The loading
 * screen comes in three forms: the base one, nothing at all, or a bitmap with a title, progress
 * bar and message, depending on the two loading-screen flags. A window-message hook toggles a
 * private host flag around one message.
 */
namespace GARVATRO.BingView
{
    using Microsoft.MapPoint.Rendering3D;
    using Microsoft.MapPoint.Rendering3D.Utility;
    using System;
    using System.Drawing;
    using System.Drawing.Text;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class Globe : GlobeControl, IDisposable
    {
        protected bool overrideLoadingScreen;
        protected bool manualRender;
        protected bool showOwnLoadingScreen;

        /// <summary>
        /// The try/finally with the initialized flag disposes the base control if any field
        /// assignment throws, so a half-built control does not stay alive.
        /// </summary>
        public Globe(GlobeControlInitializationOptions options) : base(options)
        {
            bool initialized = false;
            try
            {
                this.overrideLoadingScreen = false;
                this.showOwnLoadingScreen = false;
                this.manualRender = options.DelayRenderThreadCreation;
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// This form leaves manualRender false, so OnUIThreadYield always defers to the base.
        /// </summary>
        public Globe()
        {
            bool initialized = false;
            try
            {
                this.overrideLoadingScreen = false;
                this.showOwnLoadingScreen = false;
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Skipped once the control reports IsDisposed, so the render engine is not touched after
        /// base disposal.
        /// </summary>
        private void releaseRender()
        {
            if (!base.IsDisposed)
            {
                base.Host.RenderEngine.ManuallyUninitializeRender();
            }
        }

        public bool OverrideLoadingScreen
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.overrideLoadingScreen;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.overrideLoadingScreen = value;
            }
        }

        public bool ShowOwnLoadingScreen
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.showOwnLoadingScreen;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.showOwnLoadingScreen = value;
            }
        }

        /// <summary>
        /// ManualInitialize runs first. Only if the host is still not ready is the render engine
        /// initialized by hand and two frames requested.
        /// </summary>
        public void InitRenderEngine()
        {
            base.ManualInitialize();
            if (!base.Host.Ready)
            {
                base.Host.RenderEngine.ManuallyInitializeRender();
                base.Host.RenderEngine.ManuallyRenderNextFrame();
                base.Host.RenderEngine.ManuallyRenderNextFrame();
            }
        }

        /// <summary>
        /// The Do* methods expose the protected handlers so another control can forward its input
        /// to the globe; each raises the same events as real input.
        /// </summary>
        public void DoKeyDown(KeyEventArgs e)
        {
            this.OnKeyDown(e);
        }

        public void DoKeyUp(KeyEventArgs e)
        {
            this.OnKeyUp(e);
        }

        public void DoMouseDown(MouseEventArgs e)
        {
            this.OnMouseDown(e);
        }

        public void DoMouseUp(MouseEventArgs e)
        {
            this.OnMouseUp(e);
        }

        public void DoMouseDoubleClick(MouseEventArgs e)
        {
            this.OnMouseDoubleClick(e);
        }

        public void DoMouseMove(MouseEventArgs e)
        {
            this.OnMouseMove(e);
        }

        public void DoMouseWheel(MouseEventArgs e)
        {
            this.OnMouseWheel(e);
        }

        public void DoMouseClick(MouseEventArgs e)
        {
            this.OnMouseClick(e);
        }

        protected override void OnPaintLoading(PaintEventArgs e, string text, GlobeControl.PaintLoadingFlags flags, float progressPercent, string progessMessage)
        {
            // Override off shows the base screen; override on with the own screen off paints
            // nothing at all.
            if (!this.overrideLoadingScreen)
            {
                base.OnPaintLoading(e, text, flags, progressPercent, progessMessage);
            }
            else if (this.showOwnLoadingScreen)
            {
                // The bitmap is loaded from the assembly's BingView.BingView resources on every
                // paint.
                ResourceManager manager = new ResourceManager("BingView.BingView", Assembly.GetAssembly(typeof(Globe)));
                Bitmap bitmap = (Bitmap) manager.GetObject("bingsample");
                Color white = Color.White;
                e.Graphics.Clear(white);
                e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                // Layout from the top: the bitmap is centred horizontally with a quarter of the
                // spare height above it; the text sits 10 px below the bitmap, the progress bar 10
                // px below the text, and the message 10 px below the 20 px bar. Example: an
                // 800×600 control with a 400×200 bitmap puts the bitmap at (200, 100) and the text
                // at y = 310.
                Point point = new Point((base.Width - bitmap.Width) / 2, (base.Height - bitmap.Height) / 4);
                e.Graphics.DrawImageUnscaled(bitmap, point);
                int bitmapTop = (base.Height - bitmap.Height) / 4;
                int bitmapBottom = bitmap.Height + bitmapTop;
                Font font = new Font("Arial", 12f, FontStyle.Bold);
                SizeF size = e.Graphics.MeasureString(text, font);
                double textAreaWidth = base.Width;
                e.Graphics.DrawString(text, font, Brushes.DarkBlue, (float) ((textAreaWidth - size.Width) * 0.5), (float) (bitmapBottom + 10));
                float textTop = bitmapBottom + 10;
                // The fill width is the bitmap width times progressPercent, so the value is used
                // here as a fraction from 0 to 1. The black outline is 2 px larger on each side: 4
                // px wider and 24 px tall, starting 2 px higher.
                e.Graphics.FillRectangle(Brushes.LightBlue, (base.Width - bitmap.Width) / 2, (int) (((double) size.Height) + ((double) textTop) + 10.0), (int) (((float) bitmap.Width) * progressPercent), 20);
                e.Graphics.DrawRectangle(Pens.Black, (base.Width - bitmap.Width) / 2 - 2, (int) ((((double) size.Height) + ((double) textTop)) + 8.0), bitmap.Width + 4, 0x18);
                Font messageFont = new Font("Arial", 10f, FontStyle.Regular);
                SizeF messageSize = e.Graphics.MeasureString(progessMessage, messageFont);
                double messageAreaWidth = base.Width;
                e.Graphics.DrawString(progessMessage, messageFont, Brushes.DarkBlue, (float) ((messageAreaWidth - messageSize.Width) * 0.5), (float) ((((size.Height + textTop) + 10f) + 20.0) + 10.0));
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
        }

        /// <summary>
        /// When render thread creation was delayed, the base yield is skipped entirely.
        /// </summary>
        protected override void OnUIThreadYield(int timeoutInMilliseconds)
        {
            if (!this.manualRender)
            {
                base.OnUIThreadYield(timeoutInMilliseconds);
            }
        }

        /// <summary>
        /// For window message 130 only, Host's private loadFailed field is found by reflection, set
        /// to true while the base handles the message, and reset to false afterwards. If the field
        /// is missing or Host is null, the message is passed on without the toggle.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 130)
            {
                FieldInfo field = typeof(Host).GetField("loadFailed", BindingFlags.NonPublic | BindingFlags.Instance);
                if ((field != null) && (base.Host != null))
                {
                    field.SetValue(base.Host, true);
                }
                base.WndProc(ref m);
                if ((field != null) && (base.Host != null))
                {
                    field.SetValue(base.Host, false);
                }
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The finally runs base disposal even when releaseRender throws. On the finalizer path
            // the renderer is not touched at all.
            if (disposing)
            {
                try
                {
                    this.releaseRender();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
