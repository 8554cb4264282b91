/*
 * Starts the web application. Application_Start sets up the service locator container, logs
 * start-up details, loads configuration, creates the icon cache and starts automatic discovery;
 * areas and routes are registered only after that. Failures in configuration loading and icon
 * cache setup are logged, and start-up carries on past them. Application_Error logs any unhandled
 * request exception.
 */
using System;
using System.Diagnostics;
using Obrotro.DesktopAppliance.Config;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.DesktopAppliance.Logging;
using System.Web.Mvc;
using System.Web.Routing;
using Obrotro.DeliveryServices.Web.IconCache;
using Obrotro.Web.Proxy.Utilities;
using Obrotro.DeliveryServices.Web.Helpers;


namespace Obrotro.DesktopAppliance
{
    public class MvcApplication : System.Web.HttpApplication
    {
        private static readonly TraceSource TraceSource = new TraceSource("Obrotro.DesktopAppliance.Application");
        private static readonly DesktopApplianceLogger Logger = new DesktopApplianceLogger(TraceSource);

        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            // The empty pattern keeps requests for the site root out of MVC routing.
            routes.IgnoreRoute("");

            // Any other path maps to controller, action and optional id, defaulting to Home and
            // Index.
            routes.MapRoute(
                "Default", // Route name
                "{controller}/{action}/{id}", // URL with parameters
                new { controller = "Home", action = "Index", id = UrlParameter.Optional } // Parameter defaults
            );

        }

        protected void Application_Start()
        {
            TraceSource.TraceInformation("DesktopAppliance Application_Start Begins");

            SetupIOCContainer();

            Logger.LogApplicationStartInfo();

            //Need to catch this one
            try
            {
                // A load failure is logged rather than rethrown, so icon cache setup, discovery
                // and route registration still run.
                ConfigLoader.Configuration.Load();
            }
            catch (Exception ex)
            {
                Logger.LogConfigurationLoadFailure(ex);
            }

            InitialiseIconCache();

            // Start automatic discovery
            ConfigLoader.Discovery.StartDiscovery();

            AreaRegistration.RegisterAllAreas();
            RegisterRoutes(RouteTable.Routes);
        }

        protected void Application_Error(object sender, EventArgs e)
        {
            Exception ex = Context.Error;
            // This only logs. The error is not cleared, so ASP.NET's normal error handling still
            // follows.
            Logger.LogUnhandledException(ex);
        }

        protected static void SetupIOCContainer()
        {
            WindsorServiceLocatorInitializer.Initialize();

        }

        private void InitialiseIconCache()
        {
            //Add icon cache into application context to be loaded by webreceiver proxy
            try
            {
                // Initialise local icon cache for UI to retrieve icons
                IIconCache fileSystemIconCache = new FileSystemIconCache();
                // The cache is placed in application state before Initialise runs, so it stays
                // there even if Initialise throws. That failure is logged through the
                // configuration load failure entry.
                HttpContextBaseUtilities.Current.Application["CTXS_ICON_CACHE"] = fileSystemIconCache;

                fileSystemIconCache.Initialise(null, 96);
            }
            catch (Exception ex)
            {
                Logger.LogConfigurationLoadFailure(ex);
            }
        }
    }
}
