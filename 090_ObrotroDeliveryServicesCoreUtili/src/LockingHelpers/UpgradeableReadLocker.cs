using System.Threading;

namespace Obrotro.DeliveryServices.CoreUtilities.LockingHelpers
{
    /// <summary>
    /// Holds an upgradeable read lock on a <see cref="ReaderWriterLockSlim"/> from the enter call
    /// until it is disposed.
    /// </summary>
    public sealed class UpgradeableReadLocker : Locker
    {
        public UpgradeableReadLocker(ReaderWriterLockSlim readerWriterLock)
            : base(readerWriterLock)
        {
        }

        public void EnterUpgradeableReadLock()
        {
            ReaderWriterLock.EnterUpgradeableReadLock();
            Held = true;
        }

        protected override void Exit()
        {
            ReaderWriterLock.ExitUpgradeableReadLock();
        }
    }
}
