/*
 * Pool of device context proxies for one Direct3D 11 device. Get hands out a pooled proxy or
 * creates a new one, and Put cleans a proxy and returns it to the pool. Disposing the pool
 * disposes every proxy that is still in it.
 */
using System.Collections.Concurrent;
using SharpDX.Direct3D11;

namespace PELLERIX.Chart.DX.Render;

public sealed class DeviceContextPool : DisposeObject, IDeviceContextPool
{
    private readonly Device device;
    /// <summary>
    /// A ConcurrentBag is used so that Get and Put can run from several threads without a lock on
    /// the common path.
    /// </summary>
    private readonly ConcurrentBag<DeviceContextProxy> contextPool = new ConcurrentBag<DeviceContextProxy>();

    public DeviceContextPool(Device device)
    {
        this.device = device;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public DeviceContextProxy Get()
    {
        if (contextPool.TryTake(out var context))
        {
            return context;
        }

        // Only the creation of a new proxy is locked. A pooled proxy is taken without locking.
        lock (this)
        {
            // New proxies are passed through Collect before they are returned. Collect is a
            // DisposeObject member.
            return Collect(new DeviceContextProxy(device));
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public void Put(DeviceContextProxy context)
    {
        // Bindings are cleared and state is reset before the proxy goes back into the bag. The
        // next caller of Get therefore starts with no render targets and default state left over
        // from the last use.
        context.ClearRenderTagetBindings();
        context.Reset();
        contextPool.Add(context);
    }

    protected override void OnDispose(bool disposeManagedResources)
    {
        // Drains the bag one proxy at a time and disposes each proxy through RemoveAndDispose,
        // then lets the base class finish its own disposal.
        while (!contextPool.IsEmpty)
        {
            if (contextPool.TryTake(out var dctx))
            {
                RemoveAndDispose(ref dctx);
            }
        }

        base.OnDispose(disposeManagedResources);
    }
}
