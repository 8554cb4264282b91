/*
 * Abstracts creating ITokenClaimsEnumerator instances, so callers don't construct a concrete
 * enumerator themselves.
 */
namespace Obrotro.DeliveryServicesClients.TokenValidation
{
    public interface ITokenClaimsEnumeratorFactory
    {
        ITokenClaimsEnumerator CreateInstance();
    }
}
