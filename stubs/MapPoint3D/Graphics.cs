// Stand-in for the Bing Maps 3D engine (Microsoft.MapPoint.Graphics3D, Microsoft.MapPoint.GraphicsAPI,
// Microsoft.MapPoint.Rendering3D.GraphicsProxy): graphics objects that only hold what is set on them;
// no device exists and nothing is drawn.
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.MapPoint.Geometry.VectorMath;

namespace Microsoft.MapPoint.GraphicsAPI.Graphics
{
    /// <summary>Native surface; the stand-in has none, so its pointer is zero.</summary>
    public class Surface
    {
        public IntPtr NativePointer { get { return IntPtr.Zero; } }
    }
}

namespace Microsoft.MapPoint.Graphics3D.Types
{
    public enum Format { Unknown, A8R8G8B8, X8R8G8B8 }

    public enum MultiSampleType { None }

    public class SurfaceDescription
    {
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public Format Format { get; internal set; }
        public MultiSampleType MultipleSampleType { get; internal set; }
    }

    public class Surface : IDisposable
    {
        private Microsoft.MapPoint.GraphicsAPI.Graphics.Surface internalSurface = new Microsoft.MapPoint.GraphicsAPI.Graphics.Surface();

        internal Surface(int width, int height, Format format, MultiSampleType multiSample)
        {
            Description = new SurfaceDescription { Width = width, Height = height, Format = format, MultipleSampleType = multiSample };
        }

        public SurfaceDescription Description { get; }

        public void Dispose()
        {
            internalSurface = null;
        }
    }
}

namespace Microsoft.MapPoint.Graphics3D
{
    using Microsoft.MapPoint.Graphics3D.Types;

    public class DeviceSettings
    {
        public int TargetFramesPerSecond { get; set; }
        public bool UseAnisotropicFiltering { get; set; }
    }

    public class Graphics3DDevice
    {
        /// <summary>
        /// Nothing in this stub raises either event, whereas a real device raises them when it is
        /// lost and when it is reset.
        /// </summary>
        public event EventHandler Graphics3DDeviceLost;
        public event EventHandler Graphics3DDeviceReset;

        public DeviceSettings Settings { get; } = new DeviceSettings();

        /// <summary>Size of the stand-in back buffer; the globe control sets it.</summary>
        public Size RenderTargetSize { get; set; } = new Size(800, 600);

        public Surface GetRenderTarget(int index)
        {
            // The index is ignored and every call builds a new surface of the current
            // RenderTargetSize, in X8R8G8B8 without multisampling, whereas a Direct3D device
            // returns the render target already bound at that index.
            return new Surface(RenderTargetSize.Width, RenderTargetSize.Height, Format.X8R8G8B8, MultiSampleType.None);
        }

        public Surface CreateRenderTarget(int width, int height, Format format, MultiSampleType multiSample, int multiSampleQuality, bool lockable)
        {
            // The quality level and lockable flag are ignored and no surface memory is allocated;
            // only the description is kept, unlike a Direct3D device, which creates an actual
            // surface.
            return new Surface(width, height, format, multiSample);
        }

        /// <summary>Copies nothing: no surface holds pixels.</summary>
        public void StretchRectangle(Surface source, Rectangle sourceRect, Surface destination, Rectangle destinationRect)
        {
        }
    }

    public class GraphicsEngine3D
    {
        public static readonly GraphicsEngine3D Instance = new GraphicsEngine3D();

        public Graphics3DDevice Device { get; } = new Graphics3DDevice();
        public bool CapFrameRate { get; set; } = true;

        public event EventHandler PostRender;

        internal void RaisePostRender()
        {
            PostRender?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Microsoft.MapPoint.Rendering3D.GraphicsProxy
{
    public enum LineMode { LineStrip, PersistentScreenWidth }

    public enum FaceCamera { None = 0, X = 1, Y = 2, XY = 3 }

    public enum TextureCreationOptions { None, OneTimeUse }

    public class Texture : IDisposable
    {
        private Texture(int width, int height) { Width = width; Height = height; }

        public int Width { get; }
        public int Height { get; }

        public static Texture FromBitmap(Bitmap bitmap, bool generateMipMaps, TextureCreationOptions options)
        {
            // Only the bitmap's width and height are kept: no pixels are copied and the mip-map
            // and options arguments are ignored, unlike the engine, which builds a device texture
            // from the bitmap.
            return new Texture(bitmap.Width, bitmap.Height);
        }

        public void Dispose() { }
    }

    public class LineGraphicsObject : IDisposable
    {
        public bool AlphaEnable { get; set; }
        public bool ZBufferEnable { get; set; }
        public Color Color { get; set; }
        public LineMode Mode { get; set; }
        public float Width { get; set; }
        public List<Vector3F> Points { get; } = new List<Vector3F>();

        public void Dispose() { }
    }

    public class BillboardGraphicsObject : IDisposable
    {
        public bool AlphaEnabled { get; set; }
        public bool ZBufferEnabled { get; set; }
        public bool Animation { get; set; }
        public Texture Texture { get; set; }
        public Vector3D Position { get; set; }
        public Vector2D Scale { get; set; }
        public FaceCamera FaceCamera { get; set; }
        public bool ProjectionEnabled { get; set; }
        public RollPitchYaw RollPitchYaw { get; set; }

        public void Dispose() { }
    }

    /// <summary>Collects what actors queue for a frame; nothing is drawn from it.</summary>
    public class RenderQueues
    {
        public List<KeyValuePair<double, object>> AlphaRenderables { get; } = new List<KeyValuePair<double, object>>();

        public void AddAlphaRenderable(double sortKey, object renderable)
        {
            AlphaRenderables.Add(new KeyValuePair<double, object>(sortKey, renderable));
        }
    }
}
