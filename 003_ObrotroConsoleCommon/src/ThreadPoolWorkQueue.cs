using System;
using System.Collections.Generic;
using System.Threading;


namespace Obrotro.Console.Common
{
    /// <summary>
    /// A work queue which runs queued actions in order on a worker thread and
    /// provides pending-work-finished guarantees like Thread.Join(), disposability
    /// and an exception handler. 
    /// </summary>
    public sealed class ThreadPoolWorkQueue : IDisposable
    {
        private readonly Queue<Action> _queuedActions = new Queue<Action>();
        private readonly object _lock = new object();
        /// <summary>
        /// Starts signalled because nothing is queued yet.
        /// </summary>
        private ManualResetEvent _isEmpty = new ManualResetEvent(true);
        private volatile bool _workerRunning;
        private bool _draining;

        /// <summary>
        /// Queue an action to have worker run on the work item. The worker will keep
        /// taking and running actions from the queue until it is empty,
        /// then it will exit and the queue will be considered empty.
        /// </summary>
        public void QueueAction(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            lock (_lock)
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException("Queue actions when disposed");
                }
            
                if (_draining)
                {
                    throw new ObjectDisposedException("Actions cannot be queued on a ThreadPoolWorkQueue that is draining");
                }

                _queuedActions.Enqueue(action);
                // Reset under the lock together with the enqueue, so Drain cannot see the queue as
                // empty while this action is pending.
                _isEmpty.Reset();

                if (!_workerRunning)
                {
                    // Setting this under the lock prevents signals from being lost
                    // at the cost of possibly spinning a new thread to run a worker that does
                    // nothing and then exits.
                    _workerRunning = true;

                    // A new foreground thread runs each worker, not a thread-pool thread, so it
                    // keeps the process alive until the queue is empty.
                    var t = new Thread(Worker);
                    t.Start();
                }
            }
        }

        private void Worker()
        {
            bool isAcquired = false;
            try
            {
                Monitor.Enter(_lock);
                isAcquired = true;

                // Count and Dequeue happen under the lock; the action itself runs with the lock
                // released so QueueAction is not blocked meanwhile.
                while (_queuedActions.Count > 0)
                {
                    var action = _queuedActions.Dequeue();

                    Monitor.Exit(_lock);
                    isAcquired = false;
                    try
                    {
                        action();
                    }
                    catch (Exception exception)
                    {
                        Func<Exception, bool> exceptionHandler = ExceptionHandler;
                        if (exceptionHandler == null || !exceptionHandler(exception))
                        {
                            // Rethrowing ends this worker with the remaining actions still queued;
                            // the next QueueAction starts a new worker for them. An unhandled
                            // exception on this thread terminates the process.
                            throw;
                        }
                    }

                    Monitor.Enter(_lock);
                    isAcquired = true;
                }
            }
            finally
            {
                // On normal exit the lock is still held here, so a QueueAction that enqueued after
                // the final empty check has already been run.
                _workerRunning = false;
                // Read into a local because Dispose can null the field; on the exception path this
                // runs without the lock.
                ManualResetEvent isEmptyWaitHandle = _isEmpty;
                if (isEmptyWaitHandle != null)
                {
                    isEmptyWaitHandle.Set();
                }

                if (isAcquired)
                {
                    Monitor.Exit(_lock);
                }
            }
        }

        /// <summary>
        /// An optional callback that may handle exceptions that arise during queued actions.
        /// If the callback returns true, the exception is caught and processing continues. If the callback returns false the exception
        /// continues to propogate. If no callback is specified all exceptions terminate the thread.
        /// </summary>
        public Func<Exception, bool> ExceptionHandler { get; set; }

        /// <summary>
        /// Returns when all actions queued at the time of this call have been completed.
        /// </summary>
        public void Drain()
        {
            lock (_lock)
            {
                if (_draining)
                {
                    throw new InvalidOperationException("Already draining");
                }

                if (IsDisposed)
                {
                    throw new ObjectDisposedException("Cannot drain when disposed");
                }

                _draining = true;
            }

            // Waits outside the lock so the worker can keep taking it. QueueAction throws while
            // draining, so the queue only shrinks during the wait.
            _isEmpty.WaitOne();

            lock (_lock)
            {
                // Cleared under the lock so queueing resumes only after the wait has returned.
                _draining = false;
            }
        }

        /// <summary>
        /// Indicates whether the queue has been disposed.
        /// </summary>
        public Boolean IsDisposed { get; private set; }

        /// <summary>
        /// Disposes the queue so that no further actions can be queued.
        /// </summary>
        public void Dispose()
        {
            lock (_lock)
            {
                if (IsDisposed)
                {
                    return;
                }

                IsDisposed = true;
                // Set before Close so any thread blocked in Drain is released rather than left
                // waiting on a closed handle.
                _isEmpty.Set();
                _isEmpty.Close();
                _isEmpty = null;
            }
        }
    }
}
