namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    using com.obrotro.wing.core;

    /// <summary>
    /// Whenever you add this to a controller, the Request Handler will ensure it has that class' non serialized
    /// Session Gateway State and return it with the next response. Add the gateway state to the returned data
    /// with Json Appenders or in the View Data dictionary to get it to be serialized.
    /// </summary>
    public interface IGatewayStateHolder
    {
        /// <summary>
        /// The request handler sets this before the action runs and reads it back to return with
        /// the next response, so it must stay settable.
        /// </summary>
        GatewayState GatewayState { get; set; }
    }
}
