/*
 * Implemented by controllers that receive the RefreshToken parsed by
 * RefreshTokenConsumerAttribute.
 */
namespace Obrotro.DeliveryServices.Security.Messages.Attributes
{
    public interface IRefreshTokenConsumer
    {
        RefreshToken RefreshToken { get; set; }
    }
}
