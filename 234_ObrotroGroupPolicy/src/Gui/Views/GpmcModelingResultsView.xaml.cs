using System.Windows.Controls;

namespace Obrotro.GroupPolicy.Gui.Views
{
    /// <summary>
    /// The results of a modeling run, as the host gives them.
    /// </summary>
    public partial class GpmcModelingResultsView : UserControl
    {
        public GpmcModelingResultsView(HostResources hostResources, string results)
        {
            InitializeComponent();
            ResultsTextBox.Text = results;
        }
    }
}
