// Stand-in for the 2D render core the DX chart is built on: the effects manager a viewport needs
// and the Disposer helper. It holds no device.
using System;

namespace PELLERIX.Chart.DX
{
    public class EffectsManager : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    public static class Disposer
    {
        /// <summary>
        /// Disposes the object and clears the reference; a null reference is left alone.
        /// </summary>
        public static void RemoveAndDispose<T>(ref T objectToDispose) where T : class, IDisposable
        {
            if (objectToDispose != null)
            {
                objectToDispose.Dispose();
                objectToDispose = null;
            }
        }
    }
}
