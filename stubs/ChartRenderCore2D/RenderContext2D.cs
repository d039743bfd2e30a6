// Stand-in for the 2D render core the DX chart is built on (a SharpDX/Direct2D scene engine):
// RenderContext2D, the device resources and the render host. Nothing here creates a device and
// nothing is ever rendered, so the values stay empty.
using SharpDX.Direct2D1;
using SharpDX.WIC;

namespace PELLERIX.Chart.DX
{
    /// <summary>
    /// Factories of the device a frame is drawn with.
    /// </summary>
    public interface IDevice2DResources
    {
        SharpDX.Direct2D1.Factory1 Factory2D { get; }
        ImagingFactory WICImgFactory { get; }
    }

    /// <summary>
    /// What a render core draws into during one frame.
    /// </summary>
    public sealed class RenderContext2D
    {
        public DeviceContext DeviceContext { get; set; }
        public IDevice2DResources DeviceResources { get; set; }
    }

    /// <summary>
    /// The host (viewport) scene nodes are attached to.
    /// </summary>
    public interface IRenderHost
    {
    }
}
