/*
 * Hosts the WPF user interface on top of a running Velbelia context. Start builds a Unity
 * container holding the context, its package and dialog providers, its engine and the engine's
 * property store. It then constructs App with that container and runs it. On startup the main
 * window is resolved from the same container, so its dependencies come from these registrations.
 * If the window cannot be built, or an exception escapes the run loop, the error is shown in a
 * message box and the context is cancelled; a normal exit also cancels it.
 */
using System;
using System.Windows;
using Obrotro.Velbelia.Common;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using MessageBox = System.Windows.MessageBox;

namespace Obrotro.Velbelia.UserInterface.Wpf
{
    public class App : Application
    {
        public App(IUnityContainer container)
        {
            this.Container = container;
            // Resolving here needs IVelbeliaContext to be registered already, which Start does
            // before constructing App.
            this.VelbeliaContext = container.Resolve<IVelbeliaContext>();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            
            try
            {
                MainWindow window = this.Container.Resolve<MainWindow>();
                window.Show();
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.ToString());
                this.VelbeliaContext.Cancel();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            this.VelbeliaContext.Cancel();
        }

        public IUnityContainer Container { get; set; }
        public IVelbeliaContext VelbeliaContext { get; set; }

        public static void Start(IVelbeliaContext context)
        {
            var container = new UnityContainer();
            // Registering the container in itself lets resolved types ask for IUnityContainer, as
            // VelbeliaPropertyStore does.
            container.RegisterInstance<IUnityContainer>(container);
            container.RegisterInstance<IVelbeliaContext>(context);
            container.RegisterInstance<IPackageProvider>(context.GetPackageProvider());
            container.RegisterInstance<IDialogInfoProvider>(context.GetDialogProvider());
            container.RegisterInstance<IVelbeliaEngine>(context.Engine);
            // Registered under the name "VelbeliaPropertyStore", so consumers must resolve it with
            // that name; an unnamed request for the dictionary will not match.
            container.RegisterInstance(typeof(IDictionary<string, string>), "VelbeliaPropertyStore", context.Engine.PropertyStore);

            App app = new App(container);
            try
            {
                // Run blocks until the application shuts down, and OnExit cancels the context on
                // the way out.
                app.Run();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                context.Cancel();
            }
        }
    }
}
