using System.Windows.Controls;
using Obrotro.GroupPolicy.Filters.Resources;

namespace Obrotro.GroupPolicy.Filters.Views
{
    /// <summary>
    /// Edit view of a branch repeater filter: connections with (Allow) or without (Deny) a branch repeater. The filter is the view's data context.
    /// </summary>
    public partial class BranchRepeaterFilterEdit : UserControl, IFilterEdit
    {
        public BranchRepeaterFilterEdit()
        {
            InitializeComponent();
            ModeLabel.Content = BranchRepeaterFilterStrings.FilterElementEditor_ModeLabel;
            AllowItem.Content = BranchRepeaterFilterStrings.FilterElementEditor_Allow;
            AllowItem.Tag = Mode.Allow;
            DenyItem.Content = BranchRepeaterFilterStrings.FilterElementEditor_Deny;
            DenyItem.Tag = Mode.Deny;
        }

        public IFilter Filter
        {
            get { return DataContext as IFilter; }
            set { DataContext = value; }
        }
    }
}
