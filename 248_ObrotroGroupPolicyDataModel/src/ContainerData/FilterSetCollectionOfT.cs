/*
 * Transactional collection limited to FilterSetBase-derived items, with only a parameterless
 * constructor.
 */
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.GroupPolicy.DataModel.ContainerData
{
    internal class FilterSetCollection<T>
        : TransactionalCollection<T> where T : FilterSetBase
    {
        public FilterSetCollection()
            : base()
        {
        }
    }
}
