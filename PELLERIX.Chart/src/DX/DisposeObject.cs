/*
 * Tracks IDisposable objects collected by a derived class and disposes them together when the
 * owner is disposed. Collect registers an object, and RemoveAndDispose releases one early. Dispose
 * runs only once: it raises Disposing, calls OnDispose (which by default disposes every collected
 * object), marks IsDisposed and then raises Disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELLERIX.Chart.DX
{
    #region Disposable object
    public abstract class DisposeObject  : IDisposable
    {
        /// <summary>
        /// Set of owned objects. The HashSet keeps each object only once, so DisposeAndClear
        /// disposes it only once.
        /// </summary>
        private readonly HashSet<IDisposable> disposables = new HashSet<IDisposable>();
        public event EventHandler<BoolArgs> Disposing;
        public event EventHandler<BoolArgs> Disposed;
        public int Count { get { return disposables.Count; } }

        public virtual void DisposeAndClear()
        {
            // Iterates over a snapshot because an object's Dispose may call back into Remove, and
            // changing a HashSet inside its own foreach throws.
            foreach (var d in disposables.ToArray())
                d.Dispose();
            disposables.Clear();
        }

        protected virtual void OnDispose(bool disposeManagedResources)
        {
            DisposeAndClear();
        }

        /// <summary>
        /// Returns its argument, so a caller can collect and assign in one expression. A null
        /// argument returns default, and a value that is not IDisposable throws ArgumentException.
        /// </summary>
        public T Collect<T>(T toDispose)
        {
            if (toDispose == null)
                return default(T);
            var d = toDispose as IDisposable;
            if (d != null)
            {
                if (!Equals(toDispose, default(T)) && !disposables.Contains(d))
                    disposables.Add(d);
            }
            else
                throw new ArgumentException("Argument must be IDisposable");
            return toDispose;
        }

        public void RemoveAndDispose<T>(ref T objectToDispose)
        {
            if (objectToDispose == null)
                return;
            var disposable = objectToDispose as IDisposable;
            if (disposable != null)
            {
                Remove(disposable);
                disposable.Dispose();
                // Resets the caller's field, so a later call with the same field finds null and
                // returns at once.
                objectToDispose = default(T);
            }
        }


        public void Remove<T>(T toDisposeArg)
        {
            if (toDisposeArg is IDisposable d)
            {
                disposables.Remove(d);
            }
        }

        public bool IsDisposed { get; private set; }
        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // This guard makes every call after the first do nothing.
            if (!IsDisposed)
            {
                Disposing?.Invoke(this, disposing ? BoolArgs.TrueArgs : BoolArgs.FalseArgs);

                OnDispose(disposing);
                IsDisposed = true;

                Disposed?.Invoke(this, disposing ? BoolArgs.TrueArgs : BoolArgs.FalseArgs);
                // Drops all handlers so the disposed object no longer holds references to its
                // subscribers.
                Disposing = null;
                Disposed = null;
            }
        }

        /// <summary>
        /// Stores the value and returns true only when it differs from the current one under the
        /// default equality comparer; otherwise leaves the field alone and returns false.
        /// </summary>
        protected bool Set<T>(ref T backingField, T value)
        {
            if (EqualityComparer<T>.Default.Equals(backingField, value))
                return false;
            backingField = value;
            return true;
        }
    }
    #endregion
}
