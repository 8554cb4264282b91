/*
 * Shows the filter sets of every given scope as one flat list, scope after scope, and maps a
 * double-clicked filter set back to the scope that holds it before calling the action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Obrotro.GroupPolicy.DataModel;

namespace Obrotro.GroupPolicy.Gui.Views
{
    /// <summary>
    /// The policies of one or more scopes, in priority order; double-clicking one runs the given
    /// action for its scope.
    /// </summary>
    public partial class PolicyView : UserControl
    {
        private readonly IEnumerable<Scope> _scopes;
        private readonly Action<Scope> _doubleClickAction;

        public PolicyView(IEnumerable<Scope> scopes, Action<Scope> doubleClickAction)
        {
            InitializeComponent();
            _scopes = scopes;
            _doubleClickAction = doubleClickAction;
            // The list is copied once here, so filter sets added to a scope afterwards do not
            // appear.
            PoliciesListBox.ItemsSource = scopes.SelectMany(s => s.FilterSets).ToList();
        }

        private void PoliciesListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var policy = PoliciesListBox.SelectedItem as FilterSet;
            if (policy != null && _doubleClickAction != null)
            {
                // A filter set held by two scopes resolves to the first of them.
                _doubleClickAction(_scopes.First(s => s.FilterSets.Contains(policy)));
            }
        }
    }
}
