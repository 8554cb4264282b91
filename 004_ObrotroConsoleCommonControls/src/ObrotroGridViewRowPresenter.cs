/*
 * A row presenter that sets up each cell element as it joins the row's visual children. For a new
 * cell it finds the cell's position, maps it to a GridViewColumn through the non-public
 * ActualIndex when reflection finds it, then applies cell margins and, for DisplayMemberBinding
 * text cells, the column's text settings from GridViewExtensions. The presenter's font and
 * foreground properties are then handed to AddPropertyForwarders for that cell.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Obrotro.Console.CommonControls.ListControls;

namespace Obrotro.Console.CommonControls
{
    public class ObrotroGridViewRowPresenter : GridViewRowPresenter
    {
        /// <summary>
        /// Text properties of this presenter passed to AddPropertyForwarders for each new cell.
        /// </summary>
        private static readonly DependencyProperty[] PropertiesToForward =
        {
            TextElement.ForegroundProperty,
            TextElement.FontFamilyProperty,
            TextElement.FontSizeProperty,
            TextElement.FontStretchProperty,
            TextElement.FontStyleProperty,
            TextElement.FontWeightProperty
        };

        /// <summary>
        /// Cells are kept in the order of each column's actual index, which does not change when
        /// columns are reordered.
        /// </summary>
        private static readonly PropertyInfo ActualIndexProperty =
            typeof(GridViewColumn).GetProperty("ActualIndex", BindingFlags.Instance | BindingFlags.NonPublic);

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            var fwe = visualAdded as FrameworkElement;
            if (fwe != null)
            {
                SetDefaults(fwe);
                fwe.AddPropertyForwarders(this, PropertiesToForward);
            }
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
        }

        private void SetDefaults(FrameworkElement fwe)
        {
            // The cell's position among visual children is matched to the column's actual index,
            // since children keep their creation order when columns are reordered.
            int itemIndex = GetItemIndex(fwe);
            // The element is not among this presenter's visual children; defaults are skipped, but
            // the caller still adds forwarders.
            if (itemIndex == -1)
            {
                return;
            }

            var column = GetColumnForChild(itemIndex);

            // Merge the GridView.CellMargins and RowPresenter.CellMargins
            var thickness = GridViewExtensions.GetCellMargins(column);
            // NullThickness marks an unset value: the column's margins win, the presenter's apply
            // only when the column has none, and with neither set the cell keeps its own Margin.
            if (thickness == GridViewExtensions.NullThickness)
            {
                thickness = GridViewExtensions.GetCellMargins(this);
            }
            if (thickness != GridViewExtensions.NullThickness)
            {
                fwe.Margin = thickness;
            }

            var tb = fwe as TextBlock;
            // Only TextBlock cells of columns with a DisplayMemberBinding get the column's text
            // settings; other cells are left as they are.
            if (column.DisplayMemberBinding != null && tb != null)
            {
                tb.TextAlignment = GridViewExtensions.GetTextAlignment(column);
                tb.TextTrimming = GridViewExtensions.GetTextTrimming(column);
                tb.TextWrapping = GridViewExtensions.GetTextWrapping(column);
            }
        }

        private int GetItemIndex(FrameworkElement fwe)
        {

            int count = VisualTreeHelper.GetChildrenCount(this);

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(this, i);
                if (ReferenceEquals(fwe, child))
                {
                    return i;
                }
            }

            return -1;
        }

        private GridViewColumn GetColumnForChild(int childIndex)
        {
            if (ActualIndexProperty != null)
            {
                foreach (GridViewColumn c in Columns)
                {
                    // Example: a row built for columns A, B, then reordered to B, A; cell 0 still
                    // belongs to A, whose ActualIndex is 0, while Columns[0] is B.
                    if ((int)ActualIndexProperty.GetValue(c, null) == childIndex)
                    {
                        return c;
                    }
                }
            }
            // Reached when ActualIndex was not found or no column matched; a child position past
            // the last column throws here.
            return Columns[childIndex];
        }

    }
}
