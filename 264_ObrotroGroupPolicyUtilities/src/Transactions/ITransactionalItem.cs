using System.Diagnostics.CodeAnalysis;

namespace Obrotro.GroupPolicy.Utilities.Transactions {
    /// <summary>
    /// Interface defining the common methods assumed to be available in objects providing transactional support.
    /// </summary>
    /// <exclude />
    /// <threadsafety instance="false" />
    public interface ITransactionalItem<T> where T : class, new()
    {
        /// <summary>
        /// Create a transactionally safe clone for this scope.
        /// </summary>
        /// <param name="source">The source object to copy.</param>
        /// <returns>The copied object.</returns>
        T CreateCloneItem(T source);

        /// <summary>
        /// Intelligently update the transaction clone item.
        /// </summary>
        /// <param name="previousScopeItem">The source of the original values.</param>
        /// <param name="committingScopeItem">The clone item to update / clean.</param>
        void UpdatePreviousTransactionItemData(T previousScopeItem, T committingScopeItem);

        /// <summary>
        /// Clears event bindings from the provided item that link it to other objects.
        /// </summary>
        /// <param name="item">The provided item.</param>
        void ClearEventBindingsFromItem(T item);

        /// <summary>
        /// Cause events to be raised.
        /// </summary>
        /// <param name="item">The item to raise events for.</param>
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        void RaiseChangedEvents(T item);

    }
}
