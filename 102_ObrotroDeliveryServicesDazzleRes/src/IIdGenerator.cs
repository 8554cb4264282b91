/*
 * Contract for producing string identifiers from a requested size.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public interface IIdGenerator
    {
        string GenerateId(int length);
    }
}
