using System.Windows.Controls;
using Obrotro.GroupPolicy.Filters.Resources;

namespace Obrotro.GroupPolicy.Filters.Views
{
    /// <summary>
    /// Edit view of a client IP filter: the address, range or subnet it matches. The filter is the view's data context.
    /// </summary>
    public partial class ClientIPFilterEdit : UserControl, IFilterEdit
    {
        public ClientIPFilterEdit()
        {
            InitializeComponent();
            ValueLabel.Content = ClientIPFilterStrings.ClientIP;
        }

        public IFilter Filter
        {
            get { return DataContext as IFilter; }
            set { DataContext = value; }
        }
    }
}
