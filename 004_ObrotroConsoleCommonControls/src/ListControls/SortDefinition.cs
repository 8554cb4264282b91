/*
 * One sort key: a property name, a typed comparer for it, and its direction.
 */
using System.ComponentModel;

namespace Obrotro.Console.CommonControls.ListControls
{
    public class SortDefinition
    {
        public string FieldName { get; set; }
        public object Comparer { get; set; }
        public ListSortDirection Direction { get; set; }
    }
}
