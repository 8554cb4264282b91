/*
 * Two entry points, each building a Unity container, registering everything MainWindow resolves in
 * its constructor and running that window in a new WPF Application. Start uses the Core.Mocks
 * types in Configure mode. VelbeliaStart takes its services from the given context and ties the
 * window's lifetime to that context.
 */
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.XenApp.Interfaces;
using Microsoft.Practices.Unity;
using System.Windows;
using System;

namespace Obrotro.DeliveryServices.Install.ServerSetup
{
    public class Main
    {
        [STAThread]
        public static void Start()
        {
            var app = new Application();

            UnityContainer container = new UnityContainer();
            // Set before MainWindow is resolved, because its constructor reads localized strings
            // through the resource manager.
            VelbeliaResourceManager.Engine = new Core.Mocks.MockEngine();
            var installProvider = new Core.Mocks.MockInstallProvider();
            var mockInstallModal = new Core.Mocks.MockInstallModel
                                                {
                                                    Mode = Core.InstallMode.Configure
                                                };
            
            container.RegisterInstance<Core.IInstallModel>(mockInstallModal);
            container.RegisterInstance<Core.IInstallProvider>(installProvider);
            // MainWindow subscribes to the context's message boxes; on the mock engine this
            // context raises none.
            container.RegisterInstance<IVelbeliaContext>(new SetupUserInterface { Engine = VelbeliaResourceManager.Engine });
            // Named registration; MainWindow resolves this key and loads the file only if it
            // exists.
            container.RegisterInstance(typeof(string), "EulaPath", @"Eula.rtf");

            // Every instance must be registered before this call, since the window's constructor
            // resolves the context, the model and the EULA path.
            var window = (MainWindow)container.Resolve(typeof(MainWindow));

            app.Run(window);
        }

        [STAThread]
        public static void VelbeliaStart(IVelbeliaContext context)
        {
            Application app = new Application();

            UnityContainer container = new UnityContainer();

            try
            {
                container.RegisterInstance(context);
                container.RegisterInstance(context.Engine);
                container.RegisterInstance(context.GetRoleProvider());
                // The command line and the install model receive the container itself rather than
                // single services.
                container.RegisterInstance(typeof(Core.VelbeliaCommandLine), new Core.VelbeliaCommandLine(container));
                container.RegisterInstance<Core.IInstallProvider>(new Core.VelbeliaInstallProvider(context));
                container.RegisterInstance<Core.IInstallModel>(new Core.InstallModel(container));
                container.RegisterInstance(typeof(string), "EulaPath", GetEulaPath(context));

                var window = (MainWindow)container.Resolve(typeof(MainWindow));

                window.Loaded += (sender, args) =>
                                    {
                                        context.Engine.BroadcastEvent("ui_started", null);
                                    };
                // Closing the window cancels the context, whether or not setup finished.
                window.Closed += (sender, args) => context.Cancel();

                app.Run(window);
            }
            catch(Exception)
            {
                // Any failure in setup or in the message loop stops the dispatcher and cancels the
                // context; the bare throw keeps the original stack trace.
                app.Dispatcher.InvokeShutdown();
                context.Cancel();
                throw;
            }
        }

        private static string GetEulaPath(IVelbeliaContext context)
        {
            string eulaPath;
            // A missing property yields an empty path, which LoadEula treats as no EULA and turns
            // into an empty document.
            return context.Engine.PropertyStore.TryGetValue("Strings.Paths.EulaRtf", out eulaPath) ? eulaPath : string.Empty;
        }
    }
}
