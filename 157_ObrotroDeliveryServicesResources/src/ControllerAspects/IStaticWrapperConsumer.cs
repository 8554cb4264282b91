namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    using Obrotro.DeliveryServices.WING.Adaptors;

    /// <summary>
    /// Used to get the StaticWrapper into the controller. Whenever you add this interface to a controller,
    /// normally you will simply add it as a parameter to your constructor and the AspectServices will auto-wire
    /// it.
    /// SimpleWrapper provides wrapped access to a bunch of static objects that help determine state and the like.
    /// One of its primary features is that it allows fake objects that resemble the WING interfaces to be easily
    /// substituted in unit test scenarios for these static objects.
    /// </summary>
    public interface IStaticWrapperConsumer
    {
        /// <summary>
        /// Going through this wrapper instead of the static objects directly lets tests substitute
        /// fakes shaped like the WING interfaces.
        /// </summary>
        IStaticWrapper StaticWrapper { get; set; }
    }
}
