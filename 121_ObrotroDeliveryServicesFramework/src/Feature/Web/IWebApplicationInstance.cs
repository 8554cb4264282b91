namespace Obrotro.DeliveryServices.Framework.Web.Feature.Web
{
    /// <summary>
    /// Provides a common interface to a web feature instance shared by all versions of the web feature
    /// </summary>
    public interface IWebApplicationInstance
    {
        /// <summary>
        /// Implementations used by WebFeatureInstance must also implement
        /// IConfigurableFeatureInstance, because it is cast to that type.
        /// </summary>
        long SiteId { get; set; }

        string VirtualPath { get; set; }
    }
}
