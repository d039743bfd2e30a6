// Stand-in for the 2D render core the DX chart is built on: the resource keeping shared by scene
// nodes and render cores (collected device resources are disposed with their owner).
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELLERIX.Chart.DX.Core2D
{
    public abstract class ResourceOwner2D : IDisposable
    {
        private readonly HashSet<IDisposable> disposables = new HashSet<IDisposable>();

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Keeps the resource to be disposed with this owner and returns it.
        /// </summary>
        public T Collect<T>(T toDispose)
        {
            if (toDispose is IDisposable d)
                disposables.Add(d);
            return toDispose;
        }

        /// <summary>
        /// Disposes the resource, forgets it and clears the caller's reference.
        /// </summary>
        public void RemoveAndDispose<T>(ref T objectToDispose)
        {
            if (objectToDispose is IDisposable d)
            {
                disposables.Remove(d);
                d.Dispose();
                objectToDispose = default(T);
            }
        }

        protected virtual void OnDispose(bool disposeManagedResources)
        {
            foreach (var d in disposables.ToArray())
                d.Dispose();
            disposables.Clear();
        }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                OnDispose(true);
                IsDisposed = true;
            }
        }
    }
}
