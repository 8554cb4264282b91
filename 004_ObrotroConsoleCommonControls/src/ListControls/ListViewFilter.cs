/*
 * Decides which items a grouped list shows. A header is shown when it belongs to the grouping
 * property, and any header is shown when no property is set. Items that cannot be grouped always
 * show, and a groupable row shows while its header is expanded or when it has no header.
 */
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.ListControls
{
    public class ListViewFilter
    {
        readonly string _property;

        public ListViewFilter(string property)
        {
            _property = property;
        }

        public bool FilterFunction(object listItem)
        {
            var itemAsGroupHeader = listItem as IGroupHeader;
            if (itemAsGroupHeader != null)
            {
                if (_property == null)
                {
                    return true;
                }
                return string.Equals(itemAsGroupHeader.PropertyName, _property);
            }
            var itemAsGroupable = listItem as ICanBeGrouped;
            if (itemAsGroupable == null)
            {
                return true;
            }
            var itemGroupHeader = itemAsGroupable.GetGroupHeader(_property);
            // A row whose header is collapsed is hidden, so collapsing a header hides its group.
            return itemGroupHeader == null || itemGroupHeader.IsExpanded;
        }
    }
}
