using System.Windows.Controls;

namespace Obrotro.GroupPolicy.Gui.Views
{
    /// <summary>
    /// The computer and the user results of a modeling run, one above the other.
    /// </summary>
    public partial class GpmcModelingSplitResultsView : UserControl
    {
        public GpmcModelingSplitResultsView(HostResources hostResources, string computerResults, string userResults)
        {
            InitializeComponent();
            ComputerResultsTextBox.Text = computerResults;
            UserResultsTextBox.Text = userResults;
        }
    }
}
