using System;
using System.Threading;

namespace Obrotro.DeliveryServices.CoreUtilities.LockingHelpers
{
    /// <summary>
    /// Holds a write lock on a <see cref="ReaderWriterLockSlim"/> from the enter call until it is
    /// disposed.
    /// </summary>
    public sealed class WriteLocker : Locker
    {
        public WriteLocker(ReaderWriterLockSlim readerWriterLock)
            : base(readerWriterLock)
        {
        }

        public void EnterWriteLock()
        {
            ReaderWriterLock.EnterWriteLock();
            Held = true;
        }

        public bool TryEnterWriteLock(TimeSpan timeout)
        {
            Held = ReaderWriterLock.TryEnterWriteLock(timeout);
            return Held;
        }

        protected override void Exit()
        {
            ReaderWriterLock.ExitWriteLock();
        }
    }
}
