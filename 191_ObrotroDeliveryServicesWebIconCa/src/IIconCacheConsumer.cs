/*
 * Lets a component have the icon cache it uses assigned to it.
 */
namespace Obrotro.DeliveryServices.Web.IconCache
{
    public interface IIconCacheConsumer
    {
        IIconCache IconCache { get; set; }
    }
}
