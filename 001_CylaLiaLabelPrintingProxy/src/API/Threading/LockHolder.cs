/*
 * Tries to take a Monitor lock within a timeout and releases it on Dispose, for use in a using
 * block. Callers must check LockSuccessful. Dispose exits only when the lock was taken, and later
 * calls do nothing.
 */
using System;
using System.Diagnostics.Contracts;
using System.Threading;

namespace CylaLia.LabelPrintingProxy.API.Threading
{
    public sealed class LockHolder<T> : IDisposable where T : class
    {
        private readonly T handle;

        private bool holdsLock;
        public LockHolder(T handle, int milliSecondTimeout)
        {
            this.handle = handle;
            holdsLock = Monitor.TryEnter(handle, milliSecondTimeout);
        }

        public bool LockSuccessful
        {
            get { return holdsLock; }
        }

        public void Dispose()
        {
            if (holdsLock)
                Monitor.Exit(handle);
            holdsLock = false;
        }
    }
}
