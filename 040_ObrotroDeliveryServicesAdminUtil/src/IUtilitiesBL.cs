using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces
{
    /// <summary>
    /// Utilities relating to administrative tasks.
    /// </summary>
    public interface IUtilitiesBL
    {
        /// <summary>
        /// Gets the associated server info.
        /// </summary>
        ServerInfo LocalServer { get; }

        /// <summary>
        /// Gets the delivery services web applications.
        /// </summary>
        IList<IISSiteDetails> GetDeliveryServicesWebApplications();

        /// <summary>
        /// Determines whether the delivery services site is already configured.
        /// </summary>
        bool IsSiteConfigured();

        /// <summary>
        /// Gets the service uri that base hosts a Delivery Services Site.
        /// </summary>
        /// <param name="hostBaseUri">Receives the uri string (or null).</param>
        /// <param name="siteId">Receives the site ID from the uri, if it exists.</param>
        void GetBaseHostUri(out string hostBaseUri, out long siteId);

        /// <summary>
        /// Sets the service uri that base hosts a Delivery Services Site.
        /// </summary>
        /// <param name="uri">The uri of the service.</param>
        /// <param name="siteId">The ID of the site</param>
        void SetBaseHostUri(string uri, long siteId);

        /// <summary>
        /// Gets the suggested service uri that base hosts a Delivery Services Site.
        /// </summary>
        /// <param name="siteId">The site id to use for the uri.</param>
        /// <returns>Returns a uri string matching the given server and site id.</returns>
        string GetSuggestedBaseHostUri(long siteId);

        /// <summary>
        /// Gets whether a plugin is enabled or not with the given name.
        /// </summary>
        /// <param name="pluginName">Plugin name without the extension.</param>
        /// <returns>True if enabled, false if not.</returns>
        bool GetPluginEnabledStatus(string pluginName);

        /// <summary>
        /// Sets whether a plugin is enabled or not with the given name.
        /// </summary>
        /// <param name="pluginName">Plugin name without the extension.</param>
        /// <param name="isEnabled">Whether it is enabled or not.</param>
        void SetPluginEnabledStatus(string pluginName, bool isEnabled);

        /// <summary>
        /// Removes the service uri that base hosts a Delivery Services Site.
        /// </summary>
        void RemoveBaseHostUri();
    }
}
