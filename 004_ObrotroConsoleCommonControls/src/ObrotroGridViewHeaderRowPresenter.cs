using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// Header row presenter that records each normal column header's position in Columns as an
    /// attached ColumnIndex, so header styles can vary by column.
    /// </summary>
    public class ObrotroGridViewHeaderRowPresenter : GridViewHeaderRowPresenter
    {
        /// <summary>
        /// Identifies the ColumnIndex attached property.
        /// </summary>
        public static readonly DependencyProperty ColumnIndexProperty =
            DependencyProperty.RegisterAttached(
                "ColumnIndex",
                typeof(int),
                typeof(ObrotroGridViewHeaderRowPresenter),
                new UIPropertyMetadata(0));

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            // Runs before the base call and renumbers every header, because adding or removing one
            // header shifts the positions of the others.
            UpdateAllColumns();
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
        }

        private void UpdateAllColumns()
        {
            var logicalChildren = LogicalChildren;
            if (logicalChildren != null)
            {
                // LogicalChildren is an enumerator that is never reset, so each call walks it once
                // from the start.
                while (logicalChildren.MoveNext())
                {
                    var child = logicalChildren.Current;
                    var childObject = child as DependencyObject;
                    if (childObject != null)
                    {
                        UpdateColumnIndex(childObject);
                    }
                }
            }
        }

        private void UpdateColumnIndex(DependencyObject visualAdded)
        {
            var child = visualAdded as GridViewColumnHeader;
            // Padding and floating headers have no place in Columns and are skipped, keeping their
            // default index of 0.
            if (child != null && child.Role == GridViewColumnHeaderRole.Normal)
            {
                SetColumnIndex(child, GetColumnIndex(child.Column));
            }
        }

        private int GetColumnIndex(GridViewColumn column)
        {
            // Returns -1 when the column is not in this presenter's Columns.
            return Columns.IndexOf(column);
        }

        /// <summary>
        /// Gets the value of the ColumnIndex property.
        /// </summary>
        /// <param name="obj">The object from which the property value is read.</param>
        /// <returns>The index of the column for the header.</returns>
        public static int GetColumnIndex(DependencyObject obj)
        {
            return (int)obj.GetValue(ColumnIndexProperty);
        }

        /// <summary>
        /// Sets the value of the ColumnIndex property.
        /// </summary>
        /// <param name="obj">The object on which to set the property value.</param>
        /// <param name="value">The new property value.</param>
        public static void SetColumnIndex(DependencyObject obj, int value)
        {
            obj.SetValue(ColumnIndexProperty, value);
        }
    }
}
