/*
 * Holds the standard MVC route keys for controller and action and builds RouteValueDictionary
 * instances from them; LaunchControllerUtilities uses these keys when it builds its retry URL.
 */
using System.Collections.Generic;
using System.Web.Routing;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    public static class RouteValueUtilities
    {
        public static readonly string ControllerKey = "controller";
        public static readonly string ActionKey = "action";

        public static RouteValueDictionary CreateActionRouteValues(IDictionary<string, object> values)
        {
            return new RouteValueDictionary(values);
        }

        public static RouteValueDictionary CreateActionRouteValues(string controller, string action)
        {
            // Produces a two-entry dictionary; for example, ("Launch", "LaunchIca") gives
            // controller=Launch and action=LaunchIca.
            var routeValues = new RouteValueDictionary
                                  {
                                      {ControllerKey, controller},
                                      {ActionKey, action}
                                  };

            return routeValues;
        }
    }
}
