/*
 * Presents the items of a base list, converted to another type, as an observable collection kept
 * in step with that list. The constructor fills itself from the base list, then starts a typed
 * synchronizer with itself as the second list. Disposing the collection disposes the synchronizer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Obrotro.Console.CommonControls.ListSynchronizer
{
    public sealed class SynchronizingObservableCollection<TBase,TThis>  : ObservableCollection<TThis>, IDisposable where TBase : class where TThis : class
    {
        private readonly IList<TBase> _baseList;
        private readonly CollectionSynchronizer<TBase,TThis> _synchronizer;
        private bool _disposed;

        public SynchronizingObservableCollection(IList<TBase> baseList, Func<TBase,TThis> baseToThis, Func<TThis,TBase> thisToBase)
        {
            if(baseList==null) throw new ArgumentNullException("baseList");
            _baseList = baseList;

            // These Adds happen before the synchronizer exists, so they are not replayed and the
            // objects are not tracked for disposal.
            foreach (var item in baseList)
            {
                base.Add(baseToThis(item));
            }

            // Throws unless constructed on a thread with a Dispatcher. Passing true means
            // converted objects created during later replays are disposed when removed or on
            // Dispose.
            _synchronizer = new CollectionSynchronizer<TBase,TThis>(_baseList, this, baseToThis, thisToBase, true);
            _synchronizer.Start();
        }





        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(Boolean disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _synchronizer.Dispose();
                }
                _disposed = true;
            }
        }

        ~SynchronizingObservableCollection()
        {
            Dispose(false);
        }

        #endregion
    }
}
