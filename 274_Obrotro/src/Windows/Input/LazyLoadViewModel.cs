/*
 * Queues view models for loading when they are activated and loads them one at a time. A static
 * list guarded by one lock holds the pending items, and a flag records whether a drain is running.
 * The first LazyLoad starts a BackgroundWorker that begins the first item. Each subclass must call
 * EndLoad when its BeginLoad work finishes; EndLoad pulls the next item, so loads run in sequence,
 * not in parallel. Deactivating an unloaded item removes it from the queue.
 */
namespace Obrotro.Windows.Input;

using System.Collections.Generic;
using System.ComponentModel;

public abstract class LazyLoadViewModel : ActivateAwareViewModel {
    /// <summary>
    /// Shared by all instances and served first-in, first-out.
    /// </summary>
    private static readonly List<LazyLoadViewModel> _itemsToBeLazyLoaded = new List<LazyLoadViewModel>();
    private static readonly object _syncWorker = new object();
    /// <summary>
    /// True from the moment a drain starts until ProcessNextItem finds the list empty; read and
    /// written only under _syncWorker.
    /// </summary>
    private static bool WorkerActive;

    private bool _hasBeenLazyLoaded;

    protected LazyLoadViewModel() {
    }

    public bool HasBeenLazyLoaded {
        get { return _hasBeenLazyLoaded; }
        set {
            if (_hasBeenLazyLoaded != value) {
                _hasBeenLazyLoaded = value;
                OnPropertyChanged("HasBeenLazyLoaded");
            }
        }
    }

    protected abstract void BeginLoad();

    /// <summary>
    /// A failure while the item is still active queues it again. Because WorkerActive is still true
    /// at that point, no new worker starts, and the ProcessNextItem call below can pick the same
    /// item up again.
    /// </summary>
    protected virtual void EndLoad(bool success) {
        HasBeenLazyLoaded = success;
        if (!success && IsActive) {
            LazyLoad();
        }
        ProcessNextItem();
    }

    /// <summary>
    /// An already loaded item returns before the base call, so base.OnActivated is skipped for it.
    /// </summary>
    protected override void OnActivated() {
        if (HasBeenLazyLoaded) {
            return;
        }
        LazyLoad();
        base.OnActivated();
    }

    /// <summary>
    /// Only pending items are removed. An item whose BeginLoad has already run is no longer in the
    /// list, so its load goes on.
    /// </summary>
    protected override void OnDeactivated() {
        if (HasBeenLazyLoaded) {
            return;
        }
        CancelLoad();
        base.OnDeactivated();
    }

    /// <summary>
    /// Setting HasBeenLazyLoaded back to false on an active item queues it again, which forces a
    /// reload.
    /// </summary>
    protected override void OnPropertyChanged(string propertyName) {
        base.OnPropertyChanged(propertyName);
        if (propertyName == "HasBeenLazyLoaded") {
            if (!HasBeenLazyLoaded && IsActive) {
                LazyLoad();
            }
        }
    }

    /// <summary>
    /// Contains keeps an item queued at most once. Only the caller that flips WorkerActive from
    /// false to true starts a worker, and it does so after leaving the lock.
    /// </summary>
    private void LazyLoad() {
        lock (_syncWorker) {
            if (_itemsToBeLazyLoaded.Contains(this)) {
                return;
            }
            _itemsToBeLazyLoaded.Add(this);
            if (WorkerActive) {
                return;
            }
            WorkerActive = true;
        }
        // The worker begins only the first item; each later item begins from EndLoad, on whichever
        // thread calls it.
        var worker = new BackgroundWorker();
        worker.DoWork += ProcessItems;
        worker.RunWorkerAsync();
    }

    private void CancelLoad() {
        lock (_syncWorker) {
            _itemsToBeLazyLoaded.Remove(this);
        }
    }

    private static void ProcessItems(object sender, DoWorkEventArgs e) {
        ProcessNextItem();
    }

    /// <summary>
    /// Dequeues under the lock but calls BeginLoad outside it, so other threads can queue or cancel
    /// while a load begins.
    /// </summary>
    private static void ProcessNextItem() {
        LazyLoadViewModel item;
        lock (_syncWorker) {
            if (_itemsToBeLazyLoaded.Count == 0) {
                WorkerActive = false;
                return;
            }
            item = _itemsToBeLazyLoaded[0];
            _itemsToBeLazyLoaded.RemoveAt(0);
        }
        // Loaded items are skipped by recursing to the next one, and each skipped item adds one
        // stack frame.
        if (item.HasBeenLazyLoaded) {
            ProcessNextItem();
            return;
        }
        item.BeginLoad();
    }
}
