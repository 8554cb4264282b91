/*
 * Hosts the wizard window, with MainViewModel as its DataContext, and serves this window's
 * resources through IHaveResources. Two flags make sure closing happens once, whether the user or
 * the wizard starts it.
 */
using System;
using System.Windows;
using Obrotro.Velbelia.Common;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Install.ServerSetup.UserInterface;

namespace Obrotro.XenApp.SdkSetup.UserInterface
{
    public partial class MainWindow : Window, IHaveResources, System.Windows.Markup.IComponentConnector
    {
        bool _closedByWizard;
        bool _closing;

        public MainWindow(IUnityContainer container)
        {
            // Handles setting the window’s resources.
            this.InitializeComponent();
            Title = VelbeliaResourceManager.GetString("AppTitle");

            // The window is registered before MainViewModel is resolved, so that resolution can
            // receive this window.
            container.RegisterInstance<IHaveResources>(this);

            var viewModel = container.Resolve<MainViewModel>();

            viewModel.WizardCancelled += ClosedByWizard;
            viewModel.WizardFinished += ClosedByWizard;

            this.Closing += (sender, e) =>
                {
                    _closing = true;
                    if (!_closedByWizard)
                    {
                        // When the user closes the window, viewModel.Cancel decides the outcome,
                        // and false keeps the window open. If the close is cancelled, _closing is
                        // reset so a later wizard event can still close the window.
                        e.Cancel = !viewModel.Cancel();
                    }
                    _closing = !e.Cancel;
                };

            this.DataContext = viewModel;
        }

        void ClosedByWizard(object sender, EventArgs e)
        {
            _closedByWizard = true;
            // This skips calling Close again when the wizard ends while a close is already under
            // way.
            if (!_closing)
            {
                this.Close();
            }
        }

        public object GetResource(string key)
        {
            // A missing key gives null instead of throwing.
            return this.Resources.Contains(key)
                ? this.Resources[key]
                : null;
        }
    }
}
