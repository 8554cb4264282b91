using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config
{
    /// <summary>
    /// A wrapper for the System.Web.Configuration.WebConfigurationManager method, as that needs to
    /// run within a web context supported via System.Web.dll.  This way we protect ourselves from
    /// the system trying to load it when it's not there.
    /// </summary>
    public class WebConfigurationManagerWrapper : IConfigurationManager
    {
        /// <summary>
        /// Opens configuration based on an instance.  This method creates an <see cref="IConfiguration"/>
        /// instance from a <see cref="IWebApplicationInstance"/>.
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public IConfiguration Open(IFeatureInstance instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            IWebApplicationInstance webInstance = (IWebApplicationInstance) instance;
            
            // OpenWebConfiguration expects a virtual path that starts at the root, hence the
            // leading slash.
            string virtualPath = "/" + webInstance.VirtualPath;
            // This must match the name of the IIS site containing the service.
            string webSiteName = webInstance.SiteId.ToString();
            return
                new ConfigurationWrapper(
                    System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration(virtualPath, webSiteName));            
        }
    }
}
