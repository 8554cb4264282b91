using System;
using System.Threading;

namespace Obrotro.DeliveryServices.CoreUtilities.LockingHelpers
{
    /// <summary>
    /// Releases on dispose the lock that the derived class entered; nothing if none was entered.
    /// </summary>
    public abstract class Locker : IDisposable
    {
        protected Locker(ReaderWriterLockSlim readerWriterLock)
        {
            if (readerWriterLock == null)
                throw new ArgumentNullException("readerWriterLock");

            ReaderWriterLock = readerWriterLock;
        }

        protected ReaderWriterLockSlim ReaderWriterLock { get; private set; }

        protected bool Held { get; set; }

        protected abstract void Exit();

        public void Dispose()
        {
            if (Held)
            {
                Held = false;
                Exit();
            }
        }
    }
}
