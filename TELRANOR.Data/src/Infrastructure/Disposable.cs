/*
 * Base dispose pattern in which subclasses override DisposeCore to release resources, and
 * DisposeCore runs only from an explicit Dispose call.
 */
using System;

namespace TELRANOR.Data.Infrastructure
{
    public class Disposable : IDisposable
    {
        private bool isDisposed;

        ~Disposable()
        {
            Dispose(false);
        }
        public void Dispose()
        { 
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The finalizer passes false, so DisposeCore is skipped there, and a second Dispose
            // call does nothing.
            if(!isDisposed && disposing)
            {
                DisposeCore();
            }
            isDisposed = true;
        }
        protected virtual void DisposeCore()
        {
            //meant for inheritance
        }
    }
}
