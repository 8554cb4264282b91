using System.Windows.Controls;
using Obrotro.GroupPolicy.Filters.Resources;

namespace Obrotro.GroupPolicy.Filters.Views
{
    /// <summary>
    /// Edit view of an access control filter: the connection type, farm and condition. The filter is the view's data context.
    /// </summary>
    public partial class AccessControlFilterEdit : UserControl, IFilterEdit
    {
        public AccessControlFilterEdit()
        {
            InitializeComponent();
            ConnectionTypeLabel.Content = AccessControlFilterStrings.ConnectionType;
            ConnectionTypeComboBox.ItemsSource = System.Enum.GetValues(typeof(AccessControlConnectionType));
            FarmLabel.Content = AccessControlFilterStrings.AGFarmName;
            ConditionLabel.Content = AccessControlFilterStrings.AccessCondition;
        }

        public IFilter Filter
        {
            get { return DataContext as IFilter; }
            set { DataContext = value; }
        }
    }
}
