using System.Windows.Controls;

namespace Obrotro.GroupPolicy.Filters.Views
{
    /// <summary>
    /// Edit view of a desktop group filter: the desktop group it matches. The filter is the view's data context.
    /// </summary>
    public partial class DesktopGroupFilterEdit : UserControl, IFilterEdit
    {
        public DesktopGroupFilterEdit()
        {
            InitializeComponent();
        }

        public IFilter Filter
        {
            get { return DataContext as IFilter; }
            set { DataContext = value; }
        }
    }
}
