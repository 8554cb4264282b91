/*
 * Maps a ServiceType to text: Store becomes lowercase "store", and any other value gives its enum
 * member name from ToString.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    public static class ServiceTypeDTOExtension
    {
        public static string ToDTOString(this ServiceType serviceType)
        {
            return serviceType == ServiceType.Store ? "store" : serviceType.ToString();
        }
    }
}
