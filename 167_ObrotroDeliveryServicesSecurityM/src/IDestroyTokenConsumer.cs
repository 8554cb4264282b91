/*
 * Implemented by controllers that receive the DestroyToken parsed by
 * DestroyTokenConsumerAttribute.
 */
namespace Obrotro.DeliveryServices.Security.Messages.Attributes
{
    public interface IDestroyTokenConsumer
    {
        DestroyToken DestroyToken { get; set; }
    }
}
