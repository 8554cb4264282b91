/*
 * Transactional collection of FilterSet items with only a parameterless constructor.
 */
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.GroupPolicy.DataModel.ContainerData {
    class FilterSetCollection : TransactionalCollection<FilterSet> {
        public FilterSetCollection() { }
    }
}
