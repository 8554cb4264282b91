namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    using Obrotro.DeliveryServices.Mvc.Route;

    /// <summary>
    /// Provides a marker interface for the framework to inject a route resolver when its used with AspectServices.
    /// </summary>
    public interface IRouteResolverHolder
    {
        /// <summary>
        /// Set by the framework through AspectServices; a controller that implements this should
        /// expect it to be filled before its action runs.
        /// </summary>
        IRouteResolver RouteResolver { get; set; }
    }
}
