using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;

namespace Obrotro.GroupPolicy.Utilities.Transactions
{
    /// <summary>
    /// A system-level electronic transaction.
    /// </summary>
    [DebuggerDisplay("Sequence = {_sequence}")]
    public sealed class Transaction
    {
        /// <summary>
        /// Initializes the <see cref="Transaction" /> class.
        /// </summary>
        static Transaction()
        {
            // The dummy transaction is the root of every chain of nested transactions and is never
            // committed or rolled back, so Previous always has a transaction to return to until
            // the dummy itself is reached.
            DummyTransaction = new Transaction
                {
                    State = TransactionState.Active,
                };

            // Current starts at the dummy, which is Active, so reads and writes on transactional
            // objects work before any transaction has been created.
            Current = DummyTransaction;
        }

        /// <summary>
        /// The synchronization map for event-handlers which should not be immediately attached while a transactional object is mutating.
        /// </summary>
        private readonly Dictionary<object, object> _deferredHandlerMap = new Dictionary<object, object>();

        /// <summary>
        /// The sequence number of this transaction.
        /// </summary>
        private readonly int _sequence;

        /// <summary>
        /// The number of scopes that joined this transaction.
        /// </summary>
        private int _scopeCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="Transaction" /> class.
        /// </summary>
        private Transaction()
        {
            // Sequence numbers come from a static counter that is never reset, so each transaction
            // gets a distinct number in creation order; the dummy, built first, gets 0.
            _sequence = _sequenceCount++;
        }

        /// <summary>
        /// Gets the sequence number of this transaction.
        /// </summary>
        /// <value>The sequence number of this transaction.</value>
        public int Sequence
        {
            get
            {
                return _sequence;
            }
        }

        /// <summary>
        /// The sequence counter.
        /// </summary>
        private static int _sequenceCount;

        /// <summary>
        /// The active transaction on this thread.
        /// </summary>
        [ThreadStatic]
        private static Transaction _current;

        /// <summary>
        /// Gets the current active transaction on this thread.
        /// </summary>
        public static Transaction Current
        {
            [DebuggerStepThrough]
            get
            {
                return _current ?? DummyTransaction;
            }

            [DebuggerStepThrough]
            private set
            {
                // The setter dereferences value to log it, so assigning null throws
                // NullReferenceException; Commit and Rollback rely on Previous being non-null for
                // every transaction other than the dummy.
                Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Setting current transaction to Sequence {0}", value.Sequence));
                _current = value;
            }
        }

        /// <summary>
        /// Gets the dummy transaction.
        /// </summary>
        public static Transaction DummyTransaction { get; private set; }

        #region Create
        /// <summary>
        /// Creates a new scope.
        /// </summary>
        /// <returns>The created scope.</returns>
        public static Transaction CreateNew()
        {
            return CreateNew(TransactionScopeOption.CreateNew);
        }

        /// <summary>
        /// Creates a new scope.
        /// </summary>
        /// <param name="option">The option.</param>
        /// <returns>The created scope.</returns>
        public static Transaction CreateNew(TransactionScopeOption option)
        {
            // A new transaction is always created when asked for, or when only the dummy is
            // active; any other option joins the current transaction and only counts one more
            // scope on it.
            if (option == TransactionScopeOption.CreateNew || Current == DummyTransaction)
            {
                // The enclosing transaction goes Idle so that GetWritableDataScope refuses writes
                // against it while the nested transaction is current.
                Current.State = TransactionState.Idle;

                var newTransaction = new Transaction
                    {
                        Previous = Current,
                        State = TransactionState.Active
                    };

                Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Transaction.CreateNew called with option='{0}'. Returning new transaction Sequence {1}", option, newTransaction.Sequence));

                Current = newTransaction;
                return newTransaction;
            }

            // A joined scope returns the same instance; each later Commit or Rollback call undoes
            // one join before the transaction can really finish.
            Current._scopeCount++;
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Transaction.CreateNew called with option='{0}'. Joining active transaction Sequence {1}. Incrementing scope count to {2}.", option, Current.Sequence, Current._scopeCount));
            return Current;
        }

        /// <summary>
        /// Gets or sets the prior scope.
        /// </summary>
        /// <value>The prior scope.</value>
        public Transaction Previous { get; set; }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>The state.</value>
        public TransactionState State { get; set; }
        #endregion

        #region Commit
        /// <summary>
        /// A doomed transaction still completes its scope count normally, but its final Commit
        /// turns into a Rollback.
        /// </summary>
        internal void MarkAsDoomed()
        {
            IsDoomed = true;
        }
        
        /// <summary>
        /// Gets a value indicating whether this <see cref="Transaction"/> is doomed.
        /// </summary>
        /// <value><c>true</c> if doomed; otherwise, <c>false</c>.</value>
        public bool IsDoomed { get; private set; }

        /// <summary>
        /// Commits this transaction.
        /// </summary>
        public void Commit()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Beginning commit, Sequence {0}", Sequence));

            // Only the innermost transaction may finish; calling this on an outer one while a
            // nested one is current throws.
            VerifyCurrentTransaction();

            // A joined scope only gives back its count here, so with two joins the real commit
            // happens on the third Commit call.
            if (_scopeCount > 0)
            {
                Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Commit decreasing scope count, Sequence {0}", Sequence));
                _scopeCount--;
                return;
            }

            // A Rollback from any joined scope doomed the transaction, so the outermost Commit
            // discards every change instead of merging.
            if (IsDoomed)
            {
                Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Commit was called and the transaction had been marked as doomed, Sequence {0}. Calling Rollback.", Sequence));
                Rollback();
                return;
            }

            // Preparing and Prepared handlers may throw to veto the commit; the state then returns
            // to Active so the caller can still write, retry or roll back.
            try
            {
                State = TransactionState.Preparing;
                Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Preparing, Sequence {0}", Sequence));
                OnPreparing();

                State = TransactionState.Prepared;
                Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Post prepare, Sequence {0}", Sequence));
                OnPrepared();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Prepare failed, Sequence {0}: {1}", Sequence, ex));
                State = TransactionState.Active;
                throw;
            }

            // Committing and Committed run outside the try block, so an exception there propagates
            // with the transaction left Committing or Committed and Current not moved back.
            State = TransactionState.Committing;

            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Committing, Sequence {0}", Sequence));
            // Committing handlers merge each scope item into Previous; they read
            // Transaction.Current.Previous, so Current must still be this transaction at this
            // point.
            OnCommitting();

            State = TransactionState.Committed;
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Post commit, Sequence {0}", Sequence));
            OnCommitted();

            // Current is moved back only after all handlers ran, and the outer transaction is
            // reactivated before Completed so Completed handlers can write again.
            Current.State = TransactionState.Complete;
            Current = Previous;
            Current.State = TransactionState.Active;
            // OnCompleted also drops every handler and saved attachment, so this instance cannot
            // raise events once it is finished.
            OnCompleted();
        }
        #endregion

        #region Unregister

        /// <summary>
        /// Clearing the events releases the scope items and handlers this finished transaction
        /// would otherwise keep alive.
        /// </summary>
        private void UnRegisterEvents()
        {
            Preparing = null;
            Prepared = null;
            Committing = null;
            Committed = null;
            Aborting = null;
            Aborted = null;
            Completed = null;
        }

        #endregion Unregister

        #region Rollback

        /// <summary>
        /// Rolls the back the changes made during this transaction.
        /// </summary>
        public void Rollback()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Beginning rollback, Sequence {0}", Sequence));
            VerifyCurrentTransaction();

            // Rolling back a joined scope dooms the whole transaction rather than discarding
            // anything now, because the joined scopes share one set of working copies.
            if (_scopeCount > 0)
            {
                Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Rollback decrementing scope count and marking transaction doomed, Sequence {0}", Sequence));
                MarkAsDoomed();
                _scopeCount--;
                return;
            }

            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Aborting transaction, Sequence {0}", Sequence));

            // Aborting handlers pop each object's working copy, so the enclosing transaction sees
            // its data as it was before this transaction began.
            OnAborting();

            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Post abort transaction, Sequence {0}", Sequence));
            OnAborted();

            // Unlike Commit, there is no preparing phase here; no handler can stop the rollback.
            Current.State = TransactionState.Aborted;
            Current = Previous;
            Current.State = TransactionState.Active;
            OnCompleted();
        }
        #endregion

        #region Verify
        /// <summary>
        /// Verifies that the current transaction would be commited or rolled back.
        /// </summary>
        private void VerifyCurrentTransaction()
        {
            // Comparison is by reference; the dummy fails this check unless it is current, so
            // Commit or Rollback on the dummy while nested transactions are open throws.
            if (Current != this)
            {
                Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "VerifyCurentTransaction failed: Current is {0} and this transaction is {1}", Current.Sequence, Sequence));
                throw new InvalidOperationException("Attempt to operate on a transaction other than the most current.");
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised during the commit/rollback process to all system resources.
        /// </summary>
        public event EventHandler<EventArgs> Preparing;

        /// <summary>
        /// Occurs before the transaction prepares.
        /// </summary>
        private void OnPreparing()
        {
            // Copying the delegate first keeps a handler that unsubscribes during the call from
            // changing the list being invoked.
            var copy = Preparing;

            if (copy != null)
            {
                copy(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised after the preparation successfully occurs.
        /// </summary>
        public event EventHandler<EventArgs> Prepared;

        /// <summary>
        /// Occurs after the preparation phase of the commit process has completed successfully.
        /// </summary>
        private void OnPrepared()
        {
            var copy = Prepared;

            if (copy != null)
            {
                copy(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised when a commit is about to occur.
        /// </summary>
        public event EventHandler<EventArgs> Committing;

        /// <summary>
        /// Occurs when the transactional items are about to commit.
        /// </summary>
        private void OnCommitting()
        {
            var copy = Committing;

            if (copy != null)
            {
                copy(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised after the commit successfully occurs.
        /// </summary>
        public event EventHandler<EventArgs> Committed;

        /// <summary>
        /// Occurs after the transactional item has committed successfully.
        /// </summary>
        private void OnCommitted()
        {
            var copy = Committed;

            if (copy != null)
            {
                copy(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised when a rollback is about to occur.
        /// </summary>
        public event EventHandler<EventArgs> Aborting;

        /// <summary>
        /// Occurs when the transactional items are about to roll back.
        /// </summary>
        private void OnAborting()
        {
            var copy = Aborting;

            if (copy != null)
            {
                copy(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised after a rollback successfully occurs.
        /// </summary>
        public event EventHandler<EventArgs> Aborted;

        /// <summary>
        /// Occurs after the transactional item has rolled back successfully.
        /// </summary>
        private void OnAborted()
        {
            var copy = Aborted;

            if (copy != null)
            {
                copy(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised whenever the transaction has finished.
        /// </summary>
        public event EventHandler<EventArgs> Completed;

        /// <summary>
        /// Occurs when this transaction has completed.
        /// </summary>
        private void OnCompleted()
        {
            // Completed is raised before handlers and saved attachments are cleared, so Completed
            // handlers still see them.
            var copy = Completed;

            if (copy != null)
            {
                copy(this, EventArgs.Empty);
            }

            ClearSavedAttachmentsActions();
            UnRegisterEvents();
        }

        #endregion

        #region SaveAttachmentsActions/GetSavedAttachmentsActions/ClearSavedAttachmentsActions

        /// <summary>
        /// Saves an attachment action for a later time when the active transaction matches this transaction.
        /// </summary>
        /// <param name="owner">The <see cref="TransactionalBase{T}"/> that owns the action.</param>
        /// <param name="eventAttachmentAction">The attachment action.</param>
        internal void SaveEventAttachmentAction(object owner, object eventAttachmentAction)
        {
            // Attachments saved against the dummy are dropped, because the dummy never completes
            // and would never replay them.
            if (this == DummyTransaction)
            {
                return;
            }

            // A completed transaction has already replayed or cleared its attachments, so a new
            // one would never be used.
            if (State == TransactionState.Complete)
            {
                throw new InvalidOperationException("This transaction has been completed.");
            }

            List<object> ownerSavedHandlers;

            // The lock only protects the map; adding to the owner's list happens outside it, so
            // concurrent saves for one owner on separate threads are not serialized.
            lock (_deferredHandlerMap)
            {
                if (_deferredHandlerMap.TryGetValue(owner, out var handlerList))
                {
                    ownerSavedHandlers = (List<object>)handlerList;
                }
                else
                {
                    ownerSavedHandlers = new List<object>();
                    _deferredHandlerMap.Add(owner, ownerSavedHandlers);
                }
            }

            ownerSavedHandlers.Add(eventAttachmentAction);
        }

        /// <summary>
        /// Gets the saved attachment actions for an owner.
        /// </summary>
        /// <param name="owner">The <see cref="TransactionalBase{T}"/> that owns the list of saved attachments.</param>
        /// <returns>A collection of the saved attachment actions for the given owner.</returns>
        internal IEnumerable<object> GetSavedEventAttachmentsActions(object owner)
        {
            if (State == TransactionState.Complete)
            {
                throw new InvalidOperationException("This transaction has been completed.");
            }

            lock (_deferredHandlerMap)
            {
                // The list is removed while it is handed out, so each saved action is replayed at
                // most once.
                if (_deferredHandlerMap.TryGetValue(owner, out var valueList))
                {
                    _deferredHandlerMap.Remove(owner);
                    return (IEnumerable<object>)valueList;
                }
            }

            // An owner with nothing saved gets an empty sequence rather than null, so callers can
            // always enumerate.
            return new object[0];
        }

        /// <summary>
        /// Clears the saved attachments actions.
        /// </summary>
        private void ClearSavedAttachmentsActions()
        {
            lock (_deferredHandlerMap)
            {
                _deferredHandlerMap.Clear();
            }
        }

        #endregion
    }
}
