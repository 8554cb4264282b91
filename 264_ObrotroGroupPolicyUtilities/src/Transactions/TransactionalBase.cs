using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace Obrotro.GroupPolicy.Utilities.Transactions
{
    /// <summary>
    /// A simple, non-storable transactional object.
    /// </summary>
    /// <typeparam name="T">The type to be wrapped.</typeparam>
    public abstract class TransactionalBase<T> : ITransactionalItem<T> where T : class, new()
    {
        /// <summary>
        /// The collection of data scopes.
        /// </summary>
        private readonly TransactionStack _scopeStack;

        /// <summary>
        /// Initializes a new instance of the <see cref="TransactionalBase{T}" /> class.
        /// </summary>
        internal TransactionalBase()
        {
            // Each instance created this way owns a new stack of working copies.
            _scopeStack = new TransactionStack(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransactionalBase{T}" /> class.
        /// </summary>
        /// <param name="source">The source.</param>
        protected TransactionalBase(TransactionalBase<T> source)
        {
            // The bound instance shares the stack, so both see and change the same data while
            // keeping their own handlers and transaction override.
            _scopeStack = source._scopeStack;
        }

        /// <summary>
        /// Gets the scope stack.
        /// </summary>
        /// <value>The scope stack.</value>
        internal TransactionStack ScopeStack
        {
            [DebuggerStepThrough]
            get
            {
                return _scopeStack;
            }
        }

        /// <summary>
        /// The transaction that all operations on this transactional object should execute under.
        /// </summary>
        private Transaction _thisCurrentTransaction;

        /// <summary>
        /// Gets or sets the transaction that all operations on this transactional object should execute under.
        /// </summary>
        /// <value>The transaction that all operations on this transactional object should execute under.</value>
        protected Transaction ThisCurrentTransaction
        {
            get
            {
                // With no explicit transaction set, every operation follows the thread's Current
                // transaction.
                return _thisCurrentTransaction ?? Transaction.Current;
            }

            set
            {
                _thisCurrentTransaction = value;
            }
        }

        /// <summary>
        /// Creates a clone item.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>A cloned item.</returns>
        public abstract T CreateCloneItem(T source);

        /// <summary>
        /// Updates the previous transaction item data.
        /// </summary>
        /// <param name="previousScopeItem">The previous scope item.</param>
        /// <param name="committingScopeItem">The committing scope item.</param>
        public abstract void UpdatePreviousTransactionItemData(T previousScopeItem, T committingScopeItem);

        /// <summary>
        /// Clears the event bindings from item.
        /// </summary>
        /// <param name="item">The item.</param>
        public abstract void ClearEventBindingsFromItem(T item);

        /// <summary>
        /// Raises the changed events.
        /// </summary>
        /// <param name="item">The item.</param>
        public abstract void RaiseChangedEvents(T item);

        /// <summary>
        /// Raised during the commit/rollback process to all system resources.
        /// </summary>
        /// <remarks>
        /// We need to get our own event elements so that we can properly raise the Preparing event.
        /// </remarks>
        public event EventHandler<EventArgs> Preparing
        {
            add
            {
                AddPreparingHandler(this, value);
            }

            remove
            {
                RemovePreparingHandler(this, value);
            }
        }

        /// <summary>
        /// The container for event handlers.
        /// </summary>
        private readonly List<Pair<object, EventHandler<EventArgs>>> _preparingEventHandlers = new List<Pair<object, EventHandler<EventArgs>>>();

        /// <summary>
        /// Occurs before the items in the scope are allowed to commit their changes.
        /// </summary>
        protected virtual void OnPreparing()
        {
            // The array copy lets a handler add or remove preparing handlers while the list is
            // being walked.
            foreach (var handlerKvp in _preparingEventHandlers.ToArray())
            {
                handlerKvp.Second(handlerKvp.First, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Attaches to the internal preparing event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="handler">The handler.</param>
        public void AddPreparingHandler(object sender, EventHandler<EventArgs> handler)
        {
            _preparingEventHandlers.Add(new Pair<object, EventHandler<EventArgs>>(sender, handler));
        }

        /// <summary>
        /// Detaches from the internal preparing event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="handler">The handler.</param>
        public void RemovePreparingHandler(object sender, EventHandler<EventArgs> handler)
        {
            var elementToRemove = new Pair<object, EventHandler<EventArgs>>(sender, handler);
            // Pair equality decides the match, so removing a handler that was never added does
            // nothing; with duplicates only the first is removed.
            if (_preparingEventHandlers.Contains(elementToRemove))
            {
                _preparingEventHandlers.Remove(elementToRemove);
            }
        }

        #region Nested type: TransactionStack

        /// <summary>
        /// Tracks all updates to a piece of data made during a transaction.
        /// </summary>
        internal sealed class TransactionStack
        {
            /// <summary>
            /// The collection of data scopes.
            /// </summary>
            private readonly Stack<ScopeItem> _stack = new Stack<ScopeItem>();

            /// <summary>
            /// The <see cref="TransactionalBase{T}"/> owner.
            /// </summary>
            private readonly TransactionalBase<T> _owner;

            /// <summary>
            /// Initializes a new instance of the <see cref="TransactionStack"/> class.
            /// </summary>
            /// <param name="owner">The owner.</param>
            internal TransactionStack(TransactionalBase<T> owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// Called when [new scope created].
            /// </summary>
            /// <param name="scopeItem">The scope item.</param>
            private void OnNewScopeCreated(ScopeItem scopeItem)
            {
                if (NewScopeCreated != null)
                {
                    NewScopeCreated(this, new NewScopeCreatedEventArgs<T>(scopeItem.Item));
                }
            }

            /// <summary>
            /// Occurs when a new scope is made for the data.
            /// </summary>
            internal event EventHandler<NewScopeCreatedEventArgs<T>> NewScopeCreated;

            /// <summary>
            /// Returns a reference to the data in the current transaction.
            /// </summary>
            /// <param name="currentTransaction">The transaction to get a data scope for.</param>
            /// <returns>A reference to the data in the current transaction.</returns>
            internal T GetReadOnlyDataScope(Transaction currentTransaction)
            {
                // The first read on an empty stack creates a scope for the given transaction, even
                // a non-active one, since reads do not check state.
                if (_stack.Count == 0)
                {
                    return CreateNewScope(currentTransaction).Item;
                }

                // Reads return the top copy whichever transaction owns it, so a nested transaction
                // sees the outer data until it first writes.
                return _stack.Peek().Item;
            }

            /// <summary>
            /// Gets the writable data scope.
            /// </summary>
            /// <param name="currentTransaction">The current transaction.</param>
            /// <returns>The writable data scope.</returns>
            internal T GetWritableDataScope(Transaction currentTransaction)
            {
                // Writes during Preparing, Prepared, Committing or on an Idle outer transaction
                // are refused, because they would change data already being merged.
                if (currentTransaction.State != TransactionState.Active)
                {
                    throw new InvalidOperationException("Writing is only allowed when a transaction is active. Are you trying to mutate a transactional object during Prepare or Commit?");
                }

                // The first write in a transaction clones the top copy; later writes in the same
                // transaction reuse that clone.
                if (_stack.Count != 0 && _stack.Peek().AssignedTransaction == currentTransaction)
                {
                    return _stack.Peek().Item;
                }

                return CreateNewScope(currentTransaction).Item;
            }

            /// <summary>
            /// Attaches the event.
            /// </summary>
            /// <param name="currentTransaction">The current transaction.</param>
            /// <param name="eventAttachmentAction">The event attachment action.</param>
            internal void AttachEvent(Transaction currentTransaction, Action<T> eventAttachmentAction)
            {
                // Handlers attach directly only to a copy owned by this transaction; otherwise
                // they wait until a copy for it is created or committed into it.
                if (_stack.Count != 0 && _stack.Peek().AssignedTransaction == currentTransaction)
                {
                    eventAttachmentAction(_stack.Peek().Item);
                    return;
                }

                currentTransaction.SaveEventAttachmentAction(this, eventAttachmentAction);
            }

            /// <summary>
            /// Updates the transaction scope item list.
            /// </summary>
            private void CommitCurrentTransactionScope()
            {
                var scopeItem = _stack.Peek();
                // Prior scopes are found by reference to Transaction.Current.Previous, which is
                // still the enclosing transaction because Current moves only after the Committing
                // handlers run.
                var priorTransactionScopes = _stack.Where(x => x.AssignedTransaction == Transaction.Current.Previous);

                var priorScope = priorTransactionScopes.FirstOrDefault();

                // Without an enclosing copy, the committing copy becomes the outer one: its
                // handlers from the inner transaction are removed, the outer's saved ones are
                // attached, and listeners are told the data changed.
                if (priorScope == null)
                {
                    var committingItem = scopeItem.Item;

                    _owner.ClearEventBindingsFromItem(committingItem);

                    AttachAnySavedEvents(Transaction.Current.Previous, committingItem);

                    // Reassigning moves the copy's commit and rollback handlers from the finishing
                    // transaction onto the enclosing one.
                    scopeItem.AssignedTransaction = Transaction.Current.Previous;
                    _owner.RaiseChangedEvents(committingItem);
                    return;
                }

                // With an enclosing copy, the data is copied into it and the inner copy is
                // discarded, so the outer object identity and its handlers stay unchanged.
                _owner.UpdatePreviousTransactionItemData(priorScope.Item, scopeItem.Item);
                _stack.Pop();
            }

            /// <summary>
            /// Rolls back the current transaction scope.
            /// </summary>
            private void RollbackCurrentTransactionScope()
            {
                // Discarding the top copy restores the enclosing transaction's view; this assumes
                // the top copy belongs to the transaction being rolled back.
                _stack.Pop();
            }

            /// <summary>
            /// Creates the new scope.
            /// </summary>
            /// <param name="transaction">The transaction.</param>
            /// <returns>The newly created scope item.</returns>
            private ScopeItem CreateNewScope(Transaction transaction)
            {
                T currentcy = null;
                if (_stack.Count != 0)
                {
                    currentcy = _stack.Peek().Item;
                }

                // A null source means a fresh empty item; otherwise the new copy starts from the
                // enclosing transaction's data.
                T clonedItem = _owner.CreateCloneItem(currentcy);

                var newScope = new ScopeItem(this)
                {
                    Item = clonedItem,
                    AssignedTransaction = transaction
                };

                // Saved handlers are attached before the push and before NewScopeCreated, so they
                // are in place before the copy is visible to readers.
                AttachAnySavedEvents(transaction, clonedItem);

                _stack.Push(newScope);
                OnNewScopeCreated(newScope);
                return newScope;
            }

            /// <summary>
            /// Attaches any saved events.
            /// </summary>
            /// <param name="transaction">The transaction.</param>
            /// <param name="item">The item.</param>
            private void AttachAnySavedEvents(Transaction transaction, T item)
            {
                var deferredEventAttachments = transaction.GetSavedEventAttachmentsActions(this);

                foreach (Action<T> attachmentAction in deferredEventAttachments)
                {
                    attachmentAction(item);
                }
            }

            /// <summary>
            /// The item that tracks scope information.
            /// </summary>
            private class ScopeItem
            {
                /// <summary>
                /// The assigned transaction.
                /// </summary>
                private Transaction _assignedTransaction;

                private readonly TransactionStack _owner;
                private readonly EventHandler<EventArgs> _committingDelegate;
                private readonly EventHandler<EventArgs> _rollingBackDelegate;
                private readonly EventHandler<EventArgs> _preparingDelegate;

                /// <summary>
                /// Initializes a new instance of the <see cref="ScopeItem"/> class.
                /// </summary>
                /// <param name="owner">Owner.</param>
                internal ScopeItem(TransactionStack owner)
                {
                    _owner = owner;

                    // The delegates are created once and kept so the same instances can be removed
                    // when the scope moves to another transaction.
                    _committingDelegate = (s, e) => _owner.CommitCurrentTransactionScope();
                    _rollingBackDelegate = (s, e) => _owner.RollbackCurrentTransactionScope();
                    _preparingDelegate = (s, e) => _owner._owner.OnPreparing();
                }

                /// <summary>
                /// Gets or sets the item.
                /// </summary>
                /// <value>The item.</value>
                internal T Item { get; set; }

                /// <summary>
                /// Gets or sets the assigned transaction.
                /// </summary>
                /// <value>The assigned transaction.</value>
                internal Transaction AssignedTransaction
                {
                    get
                    {
                        return _assignedTransaction;
                    }

                    set
                    {
                        // The dummy never raises commit or rollback events, so scopes owned by it
                        // need no subscriptions.
                        if (_assignedTransaction != null && _assignedTransaction != Transaction.DummyTransaction)
                        {
                            _assignedTransaction.Committing -= _committingDelegate;
                            _assignedTransaction.Aborting -= _rollingBackDelegate;
                            _assignedTransaction.Preparing -= _preparingDelegate;
                        }

                        _assignedTransaction = value;

                        if (value != null && value != Transaction.DummyTransaction)
                        {
                            _assignedTransaction.Committing += _committingDelegate;
                            _assignedTransaction.Aborting += _rollingBackDelegate;
                            _assignedTransaction.Preparing += _preparingDelegate;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
