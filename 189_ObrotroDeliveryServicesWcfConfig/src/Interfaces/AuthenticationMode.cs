/*
 * Lists the authentication choices an endpoint can carry: none, Windows, or certificate.
 */
namespace Obrotro.DeliveryServices.Wcf.Configuration.Interfaces
{
    public enum AuthenticationMode
    {
        none, 
        windows,
        certificate
    }
}
