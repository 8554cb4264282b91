namespace Obrotro.DeliveryServices.Web.IconCache
{
    public class IconCacheFactory : IIconCacheFactory
    {
        /*
         * Interface used to allowed overriding in of the IIconCache implementation for testing purposes. Should not be used elsewhere
         */
        public IIconCache GetInstance()
        {
            // Every call returns the same instance, so all consumers share one in-memory cache.
            return singleton;
        }

        private static readonly IIconCache singleton = new FileSystemIconCache();
    }
}
