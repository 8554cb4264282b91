/*
 * Presents a transactional collection of filter nodes as a read-only view, adding only a
 * pass-through constructor.
 */
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.GroupPolicy.DataModel.ContainerData
{
    internal class ReadOnlyFilterCollection
        : ReadOnlyTransactionalCollection<FilterNode>
    {
        public ReadOnlyFilterCollection(TransactionalCollection<FilterNode> filters)
            : base(filters)
        {
        }
    }
}
