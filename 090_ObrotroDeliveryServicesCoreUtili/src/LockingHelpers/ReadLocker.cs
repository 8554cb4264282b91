using System.Threading;

namespace Obrotro.DeliveryServices.CoreUtilities.LockingHelpers
{
    /// <summary>
    /// Holds a read lock on a <see cref="ReaderWriterLockSlim"/> from the enter call until it is
    /// disposed.
    /// </summary>
    public sealed class ReadLocker : Locker
    {
        public ReadLocker(ReaderWriterLockSlim readerWriterLock)
            : base(readerWriterLock)
        {
        }

        public void EnterReadLock()
        {
            ReaderWriterLock.EnterReadLock();
            Held = true;
        }

        protected override void Exit()
        {
            ReaderWriterLock.ExitReadLock();
        }
    }
}
