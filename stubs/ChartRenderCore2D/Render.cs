// Stand-in for the 2D render core the DX chart is built on: the Direct3D device context wrapper
// kept in a pool, and the image source a viewport presents. No device is used.
using System;
using SharpDX.Direct3D11;

namespace PELLERIX.Chart.DX.Render
{
    public sealed class DeviceContextProxy : IDisposable
    {
        public DeviceContextProxy(Device device)
        {
        }

        public void ClearRenderTagetBindings()
        {
        }

        public void Reset()
        {
        }

        public void Dispose()
        {
        }
    }

    public interface IDeviceContextPool : IDisposable
    {
        DeviceContextProxy Get();
        void Put(DeviceContextProxy context);
    }
}

namespace PELLERIX.Chart.DX.Controls
{
    /// <summary>
    /// The WPF image a viewport draws its frames into.
    /// </summary>
    public class DX11ImageSource : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
