using System.Windows.Controls;
using Obrotro.GroupPolicy.Filters.Resources;

namespace Obrotro.GroupPolicy.Filters.Views
{
    /// <summary>
    /// Edit view of a client name filter: the name it matches. The filter is the view's data context.
    /// </summary>
    public partial class ClientNameFilterEdit : UserControl, IFilterEdit
    {
        public ClientNameFilterEdit()
        {
            InitializeComponent();
            ValueLabel.Content = ClientNameFilterStrings.ClientName;
        }

        public IFilter Filter
        {
            get { return DataContext as IFilter; }
            set { DataContext = value; }
        }
    }
}
