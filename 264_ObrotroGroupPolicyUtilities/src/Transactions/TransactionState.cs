using System.Diagnostics.CodeAnalysis;

namespace Obrotro.GroupPolicy.Utilities.Transactions
{
    /// <summary>
    /// The state of a transaction.
    /// </summary>
    public enum TransactionState
    {
        /// <summary>
        /// The transaction is idle.
        /// </summary>
        Idle = 0,
        /// <summary>
        /// The transaction is active.
        /// </summary>
        Active = 1,
        /// <summary>
        /// The transaction is preparing to commit.
        /// </summary>
        Preparing = 2,
        /// <summary>
        /// The transaction is committing.
        /// </summary>
        Committing = 3,
        /// <summary>
        /// The transaction is complete.
        /// </summary>
        Complete = 4,
        /// <summary>
        /// The transaction has been aborted.
        /// </summary>
        Aborted = 5,
        /// <summary>
        /// The transaction has been prepared for commit.
        /// </summary>
        Prepared = 6,
        /// <summary>
        /// The transaction has been committed.
        /// </summary>
        Committed = 7
    }

}
