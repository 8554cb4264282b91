/*
 * Returns a new TokenClaimsEnumerator on every CreateInstance call, with no caching or shared
 * state.
 */
namespace Obrotro.DeliveryServicesClients.TokenValidation
{
    public class TokenClaimsEnumeratorFactory :  ITokenClaimsEnumeratorFactory
    {
        public ITokenClaimsEnumerator CreateInstance()
        {
            return new TokenClaimsEnumerator();
        }
    }
}
