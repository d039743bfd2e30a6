// Stand-in for the Bing Maps 3D engine (Microsoft.MapPoint.Rendering3D.GlobeControl): the Windows Forms
// control that hosts a globe. It owns a Host and keeps the graphics device's back-buffer size in step
// with its own size; it paints nothing.
using System;
using System.Windows.Forms;
using Microsoft.MapPoint.Graphics3D;

namespace Microsoft.MapPoint.Rendering3D
{
    public class GlobeControl : System.Windows.Forms.Control
    {
        public class GlobeControlInitializationOptions
        {
            public bool DelayRenderThreadCreation { get; set; }
            public bool AllowImmersiveAds { get; set; }
            public bool UseMultithreadedDevice { get; set; }
        }

        [Flags]
        public enum PaintLoadingFlags { None = 0, Loading = 1, Failed = 2 }

        public GlobeControl() : this(new GlobeControlInitializationOptions()) { }

        public GlobeControl(GlobeControlInitializationOptions options)
        {
            Options = options;
            Host = new Host(this);
        }

        public GlobeControlInitializationOptions Options { get; }
        public Host Host { get; private set; }
        public bool SaveUserSettings { get; set; }
        public long PersistentCacheFileSize { get; set; }
        public bool UseDefaultConfiguration { get; set; }
        public bool FixedView { get; set; }

        public void ManualInitialize() { }

        protected virtual void OnPaintLoading(PaintEventArgs e, string text, PaintLoadingFlags flags, float progressPercent, string progressMessage) { }

        protected virtual void OnUIThreadYield(int timeoutInMilliseconds) { }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            GraphicsEngine3D.Instance.Device.RenderTargetSize = Size;
        }
    }
}
