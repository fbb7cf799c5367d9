/*
 * Base of disposable helpers: disposal runs once, releasing managed resources only when called
 * from Dispose() and unmanaged resources in both cases.
 */
using System;

namespace WpfApplicationFramework
{
    public abstract class DisposableObject : IDisposable
    {
        bool _disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    OnDisposeManagedResource();
                }
                OnDisposeUnmanagedResource();
                _disposed = true;
            }
        }

        protected virtual void OnDisposeManagedResource()
        {
        }

        protected virtual void OnDisposeUnmanagedResource()
        {
        }
    }
}
