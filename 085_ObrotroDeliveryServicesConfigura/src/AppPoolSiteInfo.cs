/*
 * Ties one site, by numeric id and virtual path, to an application pool. Create is a shorthand for
 * the object initializer.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    public class AppPoolSiteInfo
    {
        public AppPoolSiteInfo()
        {
        }

        public long SiteId { get; set; }
        public string VirtualPath { get; set; }

        public static AppPoolSiteInfo Create(long siteId, string virtualPath)
        {
            return new AppPoolSiteInfo {SiteId = siteId, VirtualPath = virtualPath};
        }
    }
}
