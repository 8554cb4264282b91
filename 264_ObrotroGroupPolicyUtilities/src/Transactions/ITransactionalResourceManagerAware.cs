using System;

namespace Obrotro.GroupPolicy.Utilities.Transactions {
    /// <summary>
    /// Internal interface definition providing all the transactional support needed by a resource being enlisted within the
    /// transaction.
    /// </summary>
    /// <exclude />
    /// <threadsafety instance="false" />
    interface ITransactionalResourceManagerAware<T> {
        /// <summary>
        /// The transaction to which this resource is enlisted.
        /// </summary>
        Transaction AssignedTransaction {
            set;
            get;
        }

        /// <summary>
        /// The method called before the first enlistment occurs (ie. deliver the transactional snapshot).
        /// </summary>
        /// <param name="outerScope">The transactional snapshot to deliver.</param>
        void Initialize(T outerScope);

        /// <summary>
        /// The event that is fired when the transaction completes.
        /// </summary>
        event EventHandler<EventArgs> Completed;

        /// <summary>
        /// Send all outstanding change events out for the objects affected by this transaction in as efficient a way as possible.
        /// </summary>
        void SendUpdateEvents();

        /// <summary>
        /// Optional object associated with this resource.
        /// </summary>
        object Host
        {
            set;
            get;
        }
    }
}
