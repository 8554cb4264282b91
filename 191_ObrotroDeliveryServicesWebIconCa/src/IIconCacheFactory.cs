namespace Obrotro.DeliveryServices.Web.IconCache
{
    /// <summary>
    /// The implementation shown hands out one shared FileSystemIconCache.
    /// </summary>
    public interface IIconCacheFactory
    {
        /*
         * Interface used to allowed overriding in of the IIconCache implementation for testing purposes. Should not be used elsewhere
         */
        IIconCache GetInstance();
    }
}
