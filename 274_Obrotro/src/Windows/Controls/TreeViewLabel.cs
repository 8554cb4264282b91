/*
 * Keeps a Label's Target pointed at whatever is selected inside a chosen TreeView. Setting the
 * attached TargetTreeView property subscribes a small per-label context object to that tree's
 * SelectedItemChanged event. On each selection change the context sets the label's Target to the
 * selected item's container, or to the tree itself when nothing is selected or no container is
 * found. A context detaches itself the first time its tree fires after the label has been pointed
 * at another tree or at none.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Windows.Controls
{
    /// <summary>
    /// Helpers to connect a label with its tree-style input.
    /// </summary>
    public static class TreeViewLabel
    {
        /// <exception cref="ArgumentNullException">Parameter label is null</exception>
        public static TreeView GetTargetTreeView(Label label)
        {
            if (label == null) throw new ArgumentNullException("label");

            return (TreeView)label.GetValue(TargetTreeViewProperty);
        }

        /// <exception cref="ArgumentNullException">Parameter label is null</exception>
        public static void SetTargetTreeView(Label label, TreeView treeView)
        {
            if (label == null) throw new ArgumentNullException("label");

            label.SetValue(TargetTreeViewProperty, treeView);
        }

        /// <summary>
        /// Defaults to null, and the change callback runs each time a label gets a new value;
        /// setting it back to null subscribes nothing.
        /// </summary>
        public static readonly DependencyProperty TargetTreeViewProperty =
            DependencyProperty.RegisterAttached("TargetTreeView", typeof(TreeView), typeof(TreeViewLabel), new FrameworkPropertyMetadata(null, OnTargetTreeViewChanged));

        /// <summary>
        /// Subscribe to selection changes of the new target tree view
        /// </summary>
        private static void OnTargetTreeViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var label = d as Label;
            if (label == null)
                return;

            // Propagate changes to the value of the DependencyProperty
            var treeView = e.NewValue as TreeView;
            if (treeView == null)
                return;

            // The context holds the label so that the handler, which only receives the tree as
            // sender, knows which label to update.
            var context = new TargetTreeViewChangedContext(label);
            treeView.SelectedItemChanged += context.OnTreeViewSelectionChanged;
        }

        /// <summary>
        /// allows capturing label state
        /// </summary>
        private class TargetTreeViewChangedContext
        {
            private readonly Label _label;

            public TargetTreeViewChangedContext(Label label)
            {
                _label = label;
            }

            public void OnTreeViewSelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
            {
                var treeView = sender as TreeView;
                if (treeView == null)
                    return;

                TreeView target = GetTargetTreeView(_label);
                // When the label now targets a different tree or none, this handler unsubscribes
                // itself and leaves the label's Target unchanged.
                if (target != treeView)
                {
                    treeView.SelectedItemChanged -= OnTreeViewSelectionChanged;
                    return;
                }

                var selectedItem = treeView.SelectedItem;
                if (selectedItem == null)
                {
                    _label.Target = treeView;
                    return;
                }

                // ContainerFromItem gives null when this tree's generator holds no container for
                // the item, for instance an item below the top level, and the label then targets
                // the tree itself.
                var selectedItemContainer = treeView.ItemContainerGenerator.ContainerFromItem(selectedItem) as UIElement;
                _label.Target = selectedItemContainer ?? treeView;
            }
        }
    }
}
