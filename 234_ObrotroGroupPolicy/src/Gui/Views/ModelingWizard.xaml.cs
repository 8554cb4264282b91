using System.Collections.Generic;
using System.Windows;
using Unity;

namespace Obrotro.GroupPolicy.Gui.Views
{
    /// <summary>
    /// Asks for the computer and the user to model and models the farm's policies for them when it
    /// is finished.
    /// </summary>
    public partial class ModelingWizard : Window
    {
        public ModelingWizard(ModelingScopeContext context, HostResources hostResources, [Dependency("hostContext")] IDictionary<string, object> hostContext)
        {
            InitializeComponent();
            ViewModel = new ModelingWizardViewModel(context);
            DataContext = ViewModel;
        }

        public ModelingWizardViewModel ViewModel { get; private set; }

        private void FinishButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Run();
            DialogResult = true;
        }
    }
}
