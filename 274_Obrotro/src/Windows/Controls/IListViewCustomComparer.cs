/*
 * A non-generic comparer that also exposes its sort descriptions and takes a property name and
 * direction to sort by.
 */
namespace Obrotro.Windows.Controls;

using System.Collections;
using System.ComponentModel;

public interface IListViewCustomComparer : IComparer {
    SortDescriptionCollection SortDescriptions { get; }

    void SortBy(string propertyName, ListSortDirection direction);
}
