/*
 * Lets a consumer take its ITokenClaimsEnumerator through a settable property, so the
 * implementation can be swapped.
 */
namespace Obrotro.DeliveryServicesClients.TokenValidation
{
    public interface ITokenClaimsEnumeratorConsumer
    {
        ITokenClaimsEnumerator TokenClaimsEnumerator { get; set; }
    }
}
