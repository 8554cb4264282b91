namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;

    /// <summary>
    /// Used to get the RequestWrapper into the controller. Whenever you add this interface to a controller,
    /// normally you will simply add it as a parameter to your constructor and the AspectServices will auto-wire
    /// it.
    /// <remarks>
    /// RequestWrappers encapsulate all the WING Authentication state, so this is a very powerful object.
    /// </remarks>
    /// </summary>
    public interface IRequestWrapperConsumer
    {
        /// <summary>
        /// Carries the WING authentication state for the request; it is set by auto-wiring, and
        /// controllers should not build their own.
        /// </summary>
        IRequestWrapper RequestWrapper { get; set; }
    }
}
