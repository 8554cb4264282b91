using System.Windows.Controls;

namespace Obrotro.GroupPolicy.Filters.Views
{
    /// <summary>
    /// Edit view of an organizational unit filter: the unit's name and distinguished name. The filter is the view's data context.
    /// </summary>
    public partial class OrgUnitFilterEdit : UserControl, IFilterEdit
    {
        public OrgUnitFilterEdit()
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
