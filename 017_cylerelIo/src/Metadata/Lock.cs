/*
 * Takes a monitor lock on the given object when constructed and releases it on Dispose, so a using
 * block holds the lock for its scope.
 */
using System;
using System.Threading;

namespace cylerel.Io.Metadata {
    public class Lock : IDisposable {
        private object m_pObject;
        public Lock(object pObject) {
            this.m_pObject = pObject;
            Monitor.Enter(this.m_pObject);
        }

        private void Unlock() {
            Monitor.Exit(this.m_pObject);
        }

        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                // Monitor.Exit requires the thread that entered the lock.
                Monitor.Exit(this.m_pObject);
            }
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
