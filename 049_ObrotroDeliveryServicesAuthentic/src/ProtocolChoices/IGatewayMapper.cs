using System.Web;
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.ProtocolChoices
{
    /// <summary>
    /// This interface represents the behaviors of the object that determines which of the Obrotro AccessGateways that are known a particular request applies to
    /// </summary>
    public interface IGatewayMapper
    {
        /// <summary>
        /// Determine if there is an AccessGateway that is associated with the current request
        /// </summary>
        /// <param name="request">HttpRequestBase</param>
        /// <returns>AG or null</returns>
        AccessGateway FindGateway(HttpRequestBase request);
    }
}
