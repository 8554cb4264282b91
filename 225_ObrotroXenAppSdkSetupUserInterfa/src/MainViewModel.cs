using System;
using Obrotro.Velbelia.Common;
using Microsoft.Practices.Unity;

namespace Obrotro.XenApp.SdkSetup.UserInterface
{
    /// <summary>
    /// View model of the setup window: the packages to install and the settings they read, the
    /// install run and its outcome; tells the window when the wizard has ended.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel(IUnityContainer container)
        {
            this.InstallModel = container.Resolve<InstallModel>();
            this.Properties = container.Resolve<VelbeliaProperties>();

            this.InstallModel.InstallCompleted += (sender, e) => this.OnInstallEnded(true);
            this.InstallModel.InstallFailed += (sender, e) => this.OnInstallEnded(false);
            this.InstallModel.SelectPackages();
        }

        public event EventHandler WizardCancelled = delegate { };

        public event EventHandler WizardFinished = delegate { };

        public InstallModel InstallModel { get; private set; }

        public VelbeliaProperties Properties { get; private set; }

        public bool Finished
        {
            get { return this.Get<bool>("Finished"); }
            private set { this.Set("Finished", value); }
        }

        public bool InstallSucceeded
        {
            get { return this.Get<bool>("InstallSucceeded"); }
            private set { this.Set("InstallSucceeded", value); }
        }

        public void Install()
        {
            this.InstallModel.InstallAsync();
        }

        public void Finish()
        {
            this.WizardFinished(this, EventArgs.Empty);
        }

        /// <summary>
        /// Refused while the install runs; otherwise the install is cancelled and the wizard ends.
        /// </summary>
        public bool Cancel()
        {
            if (this.InstallModel.Installing)
            {
                return false;
            }

            this.InstallModel.Cancel();
            this.WizardCancelled(this, EventArgs.Empty);
            return true;
        }

        private void OnInstallEnded(bool succeeded)
        {
            this.InstallSucceeded = succeeded;
            this.Finished = true;
        }
    }
}
