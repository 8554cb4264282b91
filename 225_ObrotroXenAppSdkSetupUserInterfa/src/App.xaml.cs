using System;
using System.Collections.Generic;
using System.Windows;
using Obrotro.Velbelia.Common;
using Microsoft.Practices.Unity;
using MessageBox = System.Windows.MessageBox;

namespace Obrotro.XenApp.SdkSetup.UserInterface
{
    public class App : Application
    {
        public App(IUnityContainer container)
        {
            this.Container = container;
            this.VelbeliaContext = container.Resolve<IVelbeliaContext>();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                var window = this.Container.Resolve<MainWindow>();

                window.Show();
            }
            catch (Exception ex)
            {
                // Any failure while building or showing the window is shown as raw text, and the
                // engine is cancelled.
                MessageBox.Show(ex.ToString());
                this.VelbeliaContext.Cancel();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            // Cancel is called on every exit, including after a completed install.
            this.VelbeliaContext.Cancel();
        }

        public IUnityContainer Container { get; set; }
        public IVelbeliaContext VelbeliaContext { get; set; }

        /// <summary>
        /// Entry point. The container registers itself so that types resolved from it, such as
        /// MainWindow, InstallModel and VelbeliaProperties, can take IUnityContainer.
        /// </summary>
        public static void VelbeliaStart(IVelbeliaContext context)
        {
            var container = new UnityContainer();
            container.RegisterInstance<IUnityContainer>(container);

            container.RegisterInstance(context);
            // This is a named registration. VelbeliaProperties resolves it by the same name, so the
            // two names must match.
            container.RegisterInstance(typeof(IDictionary<string, string>), "VelbeliaPropertyStore", context.Engine.PropertyStore);
            container.RegisterInstance<IPackageProvider>(context.GetPackageProvider());
            
            var app = new App(container);
            app.Run();
        }
    }
}
