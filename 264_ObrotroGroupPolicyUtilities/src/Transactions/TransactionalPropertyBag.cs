/*
 * Puts one keyed property-bag API in front of a stack of property bags, one per transaction, and
 * supplies a disposable scope that commits or rolls back a transaction. Every read and write on
 * TransactionalPropertyBag asks ScopeStack for the data scope of ThisCurrentTransaction. Set and
 * Clear use the writable scope and Get and enumeration use the read-only one, so which bag answers
 * depends on the transaction current at call time. The overrides at the end give TransactionalBase
 * the type-specific steps for InternalTransactionalPropertyBag items: cloning, copying state back,
 * unbinding events and raising change events.
 */
namespace Obrotro.GroupPolicy.Utilities.Transactions
{
    using System;
    using System.Linq.Expressions;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.ConstrainedExecution;
    using System.ComponentModel;
    
    [SuppressMessage("Microsoft.Naming","CA1710:IdentifiersShouldHaveCorrectSuffix")]
    public sealed class TransactionalPropertyBag : TransactionalBase<InternalTransactionalPropertyBag>, INotifyPropertyChanged, IEnumerable<KeyValuePair<string, object>>, IEnumerable
    {
        public TransactionalPropertyBag()
        {
            // Each scope item the stack creates gets its PropertyChanged forwarded to
            // InternalPropertyChanged, with this bag as sender. Listeners of that event therefore
            // hear changes from any such scope, not just the one current when they subscribed.
            ScopeStack.NewScopeCreated += (sender, e) =>
            {
                e.NewScopeItem.PropertyChanged += (s, ee) => OnInternalPropertyChanged(ee);
            };
        }        

        /// <summary>
        /// The host argument is ignored; this overload behaves exactly like the parameterless
        /// constructor.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "host")]
        public TransactionalPropertyBag(object host) : this() {}
        /// <summary>
        /// The key is the member name read from the lambda by TypeInspection.NameOf, so Set(()
        /// =&gt; Title, "x") stores "x" under "Title". A lambda whose body is not a member access
        /// throws ArgumentException before anything is written.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "It's just the way that Expressions work")]
        public void Set<T>(Expression<Func<T>> expr, T value)
        {
            ScopeStack.GetWritableDataScope(ThisCurrentTransaction).Set<T>(TypeInspection.NameOf<T>(expr), value);
        }

        public void Set<T>(string name, T value)
        {
            ScopeStack.GetWritableDataScope(ThisCurrentTransaction).Set<T>(name, value);
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "It's just the way that Expressions work")]
        public T Get<T>(Expression<Func<T>> expr)
        {
            // default(T) is passed as the fallback value, e.g. 0 for int or null for a reference
            // type.
            return ScopeStack.GetReadOnlyDataScope(ThisCurrentTransaction).Get(TypeInspection.NameOf<T>(expr), default(T));
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "It's just the way that Expressions work")]
        public T Get<T>(Expression<Func<T>> expr, T defaultValue)
        {
            return ScopeStack.GetReadOnlyDataScope(ThisCurrentTransaction).Get(TypeInspection.NameOf<T>(expr), defaultValue);
        }

        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public T Get<T>(string name)
        {
            return ScopeStack.GetReadOnlyDataScope(ThisCurrentTransaction).Get(name, default(T));
        }

        public T Get<T>(string name, T defaultValue)
        {
            return ScopeStack.GetReadOnlyDataScope(ThisCurrentTransaction).Get(name, defaultValue);
        }

        public void Clear()
        {
            // Clear goes through the writable scope of the current transaction, like Set, not
            // through the read-only one.
            ScopeStack.GetWritableDataScope(ThisCurrentTransaction).Clear();
        }

        /// <summary>
        /// Enumerates the read-only scope of the transaction that is current when GetEnumerator is
        /// called.
        /// </summary>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return ScopeStack.GetReadOnlyDataScope(ThisCurrentTransaction).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Adding or removing a handler is routed through ScopeStack.AttachEvent for the current
        /// transaction, passing this bag as sender. Unlike InternalPropertyChanged, no delegate is
        /// stored on this object.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this.AddPropertyChangedHandler(this, value);
            }
            remove
            {
                this.RemovePropertyChangedHandler(this, value);
            }
        }

        public void AddPropertyChangedHandler(object sender, PropertyChangedEventHandler handler)
        {
            this.ScopeStack.AttachEvent(this.ThisCurrentTransaction, x => x.AddPropertyChangedHandler(sender, handler));
        }

        public void RemovePropertyChangedHandler(object sender, PropertyChangedEventHandler handler)
        {
            this.ScopeStack.AttachEvent(this.ThisCurrentTransaction, x => x.RemovePropertyChangedHandler(sender, handler));
        }

        void OnInternalPropertyChanged(PropertyChangedEventArgs e)
        {
            if (InternalPropertyChanged != null)
                InternalPropertyChanged(this, e);
        }

        public event PropertyChangedEventHandler InternalPropertyChanged;

        /// <summary>
        /// Builds the copy with the item's copy constructor; how deep the copy goes is up to
        /// InternalTransactionalPropertyBag.
        /// </summary>
        public override InternalTransactionalPropertyBag CreateCloneItem(InternalTransactionalPropertyBag source)
        {
            return new InternalTransactionalPropertyBag(source);
        }

        /// <summary>
        /// The committing item's state is copied into the previous item, so the previous item ends
        /// up holding the committed values.
        /// </summary>
        public override void UpdatePreviousTransactionItemData(InternalTransactionalPropertyBag previousScopeItem, InternalTransactionalPropertyBag committingScopeItem)
        {
            previousScopeItem.CopyStateFrom(committingScopeItem);
        }

        public override void ClearEventBindingsFromItem(InternalTransactionalPropertyBag item)
        {
            item.ClearEventBindings();
        }

        public override void RaiseChangedEvents(InternalTransactionalPropertyBag item)
        {
            item.RaiseChangedEvent();
        }
    }

    /// <summary>
    /// Creates a Transaction on construction and settles it on Dispose: it commits only if Complete
    /// was called first, and otherwise it rolls back.
    /// </summary>
    public sealed class TransactionScope : IDisposable
    {
        bool _completeCalled;

        /// <summary>
        /// TransactionScopeOption keeps its default value here, since only the other constructor
        /// sets it.
        /// </summary>
        public TransactionScope()
        {
            this.CurrentTransaction = Transaction.CreateNew();
        }

        public TransactionScope(TransactionScopeOption option)
        {
            this.CurrentTransaction = Transaction.CreateNew(option);
            this.TransactionScopeOption = option;
        }

        public TransactionScopeOption TransactionScopeOption
        {
            get;
            private set;
        }

        /// <summary>
        /// Only sets a flag; the commit itself waits until Dispose.
        /// </summary>
        public void Complete()
        {
            _completeCalled = true;
        }

        Transaction CurrentTransaction
        {
            get;
            set;
        }
        
        public void Dispose()
        {   
            if (_completeCalled)
            {
                try
                {
                    this.CurrentTransaction.Commit();
                }
                catch(Exception)
                {
                    // If Commit throws, the transaction is rolled back and the same exception is
                    // rethrown with its stack intact, so the caller still sees the commit failure.
                    this.CurrentTransaction.Rollback();
                    throw;
                }
            }
            else
            {
                // Reached when Dispose runs without Complete, for example when an exception leaves
                // a using block early.
                this.CurrentTransaction.Rollback();
            }
        }
    }
}
