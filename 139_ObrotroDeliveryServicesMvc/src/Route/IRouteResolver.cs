using System.Web.Routing;

namespace Obrotro.DeliveryServices.Mvc.Route
{
    /// <summary>
    /// Resolves a URI from a set of RouteValues
    /// </summary>
    public interface IRouteResolver
    {
        /// <summary>
        /// Resolves a route to a relative URI based on the provided RouteValueDictionary and an optional hint used to
        /// identify which route to use. The URI returned is an absolute path but is relative to the context of the current host.
        /// 
        /// For MVC the route values dictionary is passed to the <see cref="System.Web.Routing.RouteData"/> instance within the route
        /// table. This object determines the target controller (MVC controller). The URI returned by this method will also
        /// never contain query string parameters.
        /// 
        /// Implementors must define the behaviour of the value passed as routeHint, if it is used. This value allows a particular
        /// route to be selected from a set of possibilities whenever the RouteValueDictionary matches more than one route in the
        /// route table.
        /// </summary>
        /// <param name="routeValues">MVC routing data passed to an MVC RouteValueDictionary. This provides controller names, action names and route data</param>
        /// <param name="routeHint">An optional value to use when the RouteValueDictionary matches more than one route in the route table</param>
        /// <returns>A relative path</returns>
        string ResolveRoute(RouteValueDictionary routeValues, string routeHint);
    }
}
