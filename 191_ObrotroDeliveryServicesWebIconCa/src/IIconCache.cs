/*
 * Contract for an icon cache that is set up once, then returns icons by id.
 */
namespace Obrotro.DeliveryServices.Web.IconCache
{
    public interface IIconCache
    {
        void Initialise(string physicalApplicationPath, int iconSize);
        Icon GetIcon(string token,
                     string id,
                     string iconUrl,
                     out System.Exception iconPersistenceException);
    }
}
