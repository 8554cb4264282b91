/*
 * Hosts the select-object editor view and binds it to the view model it is given.
 */
using System.Windows.Controls;

namespace Obrotro.GroupPolicy.Schema
{
    public sealed partial class SelectObjectEdit : UserControl
    {
        public SelectObjectEdit(SelectObjectEditViewModel model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
