/*
 * Base of the services: disposal runs once through Dispose(bool), releasing managed resources
 * only when called from Dispose() and unmanaged resources in both cases. A singleton service is
 * taken out of the provider's singleton cache when it is disposed. _lockObj guards derived state.
 */
using System;

namespace WpfApplicationFramework.Service
{
    public abstract class ServiceBase : IService, IDisposable
    {
        /// <summary>Lock object that derived services use for their own state.</summary>
        protected object _lockObj = new object();

        bool _disposed;

        protected ServiceBase()
        {
        }

        public void Dispose()
        {
            lock (_lockObj)
            {
                Dispose(true);
            }
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    OnDisposeManagedResource();
                    ServiceProvider.UnregisterService(GetType());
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
