using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using RouteCollection = System.Web.Routing.RouteCollection;

namespace Obrotro.DeliveryServices.Web.Route
{
    public class RouteHelper
    {
#region Route mapping

        /// <summary>
        /// All RouteTables and RouteTable2s will be mapped in the configuration file.
        /// </summary>
        public static void MapAllRoutes()
        {
            MapAllRoutes(RouteTableHelper.GetAllRouteTableElements(), RouteTable.Routes);
        }
        
        /// <summary>
        /// All RouteTables and RouteTable2s provided by the configuration will be mapped.
        /// </summary>
        /// <param name="configuration"></param>
        public static void MapAllRoutes(System.Configuration.Configuration configuration)
        {
            MapAllRoutes(GetAllRouteTableElements(configuration), RouteTable.Routes);
        }
        
        /// <summary>
        /// All RouteTables and RouteTable2s provided by the configuration will be mapped to the target RouteTable.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="targetRouteCollection"></param>
        public static void MapAllRoutes(System.Configuration.Configuration configuration, RouteCollection targetRouteCollection)
        {
            MapAllRoutes(GetAllRouteTableElements(configuration), targetRouteCollection);
        }

        static List<RouteTableElement> GetAllRouteTableElements(System.Configuration.Configuration configuration)
        {
            List<RouteTableElement> allRouteTableElements;

            using (new ConfigurationOverride(configuration)) // Ensure the configuration is mapped correctly.
            {
                allRouteTableElements = RouteTableHelper.GetAllRouteTableElements();
            }

            return allRouteTableElements;
        }

        /// <summary>
        /// Clears the target first, so each call replaces every route already in the collection
        /// instead of appending to it.
        /// </summary>
        static void MapAllRoutes(List<RouteTableElement> routeTableElements, RouteCollection targetRouteCollection)
        {
            Trace.WriteLine("MapAllRoutes starts");
            targetRouteCollection.Clear();

            routeTableElements.ForEach(routeTableElement => MapRoutes(routeTableElement, targetRouteCollection));

            Trace.WriteLine("MapAllRoutes completed.");
        }

        /// <summary>
        /// Maps a RouteTableElement to RouteTable.
        /// </summary>
        /// <param name="routeTable">A RouteTableElement that contains the Routes/IgnoreRoutes to be registered.</param>
        public static void MapRoutes(RouteTableElement routeTable)
        {
            MapRoutes(routeTable, RouteTable.Routes);
        }

        /// <summary>
        /// Maps a RouteTableElement to the target RouteCollection.
        /// </summary>
        /// <param name="routeTable">A RouteTableElement that contains the Routes/IgnoreRoutes to be registered.</param>
        /// <param name="targetRouteCollection">A RouteCollection that represents the RouteCollection to be appended the IgnoreRoutes/Routes.</param>
        public static void MapRoutes(RouteTableElement routeTable, RouteCollection targetRouteCollection)
        {
            // Ignore routes are added before normal routes so they are matched first; entries with
            // an empty Url are skipped.
            var ignoreRoutes = routeTable.IgnoreRoutes;
            if (ignoreRoutes != null)
            {
                foreach (IgnoreElement define in ignoreRoutes)
                {
                    if (!string.IsNullOrEmpty(define.Url))
                    {
                        Trace.WriteLine("Adding ignore route '" + define.Url + "'");
                        targetRouteCollection.IgnoreRoute(define.Url, new RouteValueDictionary());
                        Trace.WriteLine("Ignore route added");
                    }
                }
            }

            var routes = routeTable.Routes;
            if (routes != null)
            {
                // Entries without a Url are skipped and the rest are added in ascending Order, so
                // a lower Order matches earlier. Each route is added under its configured Name.
                foreach (RouteElement routeDef in routes.Entries().Where(r => r != null && r.Url != null).OrderBy(r => r.Order))
                {
                    Trace.WriteLine(string.Format("Adding route name='{0}' order={1}, url='{2}'", 
                        routeDef.Name, routeDef.Order, routeDef.Url));
                    var route = CreateRoute(routeDef);
                    // A route whose handler can't be resolved is left out without stopping the
                    // others.
                    if (route != null)
                    {
                        targetRouteCollection.Add(routeDef.Name, route);
                        Trace.WriteLine("Route added");
                    }
                }
            }
        }

        static System.Web.Routing.Route CreateRoute(RouteElement routeDef)
        {
            IRouteHandler handler = GetRouteHandler(routeDef);
            if (handler == null)
            {
                Trace.WriteLine("No route handler found");
                return null;
            }

            Trace.WriteLine("Route handler type is " + handler.GetType().FullName); 
            Trace.TraceInformation("Data:{0}", ElementTraceUtil.ElementDescription(routeDef.Data));

            // Missing Defaults, Constraints or Data become empty dictionaries so the route never
            // holds null collections.
            var route = new System.Web.Routing.Route(routeDef.Url, handler)
            {
                Defaults = routeDef.Defaults != null ? routeDef.Defaults.GetValues() : new RouteValueDictionary(),
                Constraints = routeDef.Constraints != null ? routeDef.Constraints.GetValues() : new RouteValueDictionary(),
                DataTokens = routeDef.Data != null ? new RouteValueDictionary(routeDef.Data.GetValues()) : new RouteValueDictionary()
            };


            return route;
        }

        /// <summary>
        /// An empty handler name means MVC. Returns null when the type can't be found or doesn't
        /// implement IRouteHandler; the type needs a public parameterless constructor.
        /// </summary>
        static IRouteHandler GetRouteHandler(RouteElement routeDef)
        {
            IRouteHandler handler;
            if (string.IsNullOrEmpty(routeDef.Handler))
            {
                handler = new MvcRouteHandler();
            }
            else
            {
                // The name must be assembly-qualified unless the type is in the calling assembly
                // or mscorlib.
                var handlerType = Type.GetType(routeDef.Handler);
                if (handlerType == null)
                {
                    Trace.WriteLine("Failed to find type for handler: " + routeDef.Handler);
                    return null;
                }
                handler = Activator.CreateInstance(handlerType) as IRouteHandler;
                Trace.WriteLineIf(handler == null, "Specified handler type does not implement IRouteHandler: " + routeDef.Handler);
            }

            return handler;
        }
#endregion

    }
}
