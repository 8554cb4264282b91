using System;
using System.Diagnostics;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.Logging;
using Obrotro.DeliveryServices.Logging.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.IconCache;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.Web.DeliveryServicesProxy.Config.Server;
using Obrotro.Web.DeliveryServicesProxy.Logging;

namespace Obrotro.Web.DeliveryServicesProxy
{
    /// <summary>
    /// The web proxy's application: loads the webReceiver section, readies the icon cache, starts
    /// discovery and maps the controllers' routes.
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        private static readonly TraceSource TraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.Application");
        private static readonly WebReceiverLogger Logger = new WebReceiverLogger(TraceSource);

        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            routes.MapRoute(
                "Default", // Route name
                "{controller}/{action}/{id}", // URL with parameters
                new { id = UrlParameter.Optional } // Parameter defaults
            );
        }

        /// <summary>
        /// The container comes first, since logging goes through it; the configuration is loaded
        /// before the icon cache and discovery read it, and routes are registered last.
        /// </summary>
        protected void Application_Start()
        {
            TraceSource.TraceInformation("Web proxy Application_Start begins");

            SetupIOCContainer();

            Logger.LogApplicationStartInfo();

            // Failures are logged by the loader itself; requests then fail on the missing section.
            ConfigLoader.Configuration.LoadWebConfig();

            var configuration = ConfigLoader.Configuration.GetConfiguration();
            if (configuration != null)
            {
                InitialiseIconCache(configuration.ServerSettings.ResourcesService);

                if (configuration.ServerSettings.DiscoveryService.RunDiscoveryAtAppStart)
                {
                    ConfigLoader.Discovery.StartDiscovery();
                }
            }

            RegisterRoutes(RouteTable.Routes);
        }

        protected void Application_Error(object sender, EventArgs e)
        {
            Exception ex = Context.Error;
            Logger.LogUnhandledException(ex);
        }

        protected static void SetupIOCContainer()
        {
            WindsorServiceLocatorInitializer.Initialize();

            // The central logger is built from the logger section, as the web application module
            // builds it.
            WindsorServiceLocatorInitializer.Locator.Container.Register(Component.For<ILogger>()
                .Named("logger")
                .UsingFactoryMethod(() => new LoggerConfigurationParser().CreateLogger()));
        }

        /// <summary>
        /// The icon cache the controllers get through IIconCacheFactory; it keeps icons on disk
        /// under the application folder when the resources service settings ask for it.
        /// </summary>
        private void InitialiseIconCache(ResourcesService resourcesService)
        {
            try
            {
                IIconCache iconCache = ServiceLocation.GetInstance<IIconCacheFactory>().GetInstance();
                iconCache.Initialise(resourcesService.PersistentIconCacheEnabled ? Server.MapPath("~") : null, resourcesService.IconSize);
            }
            catch (Exception ex)
            {
                Logger.LogInitialiseIconCacheFailure(ex);
            }
        }
    }
}
