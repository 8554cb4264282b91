using System.Web;

namespace Obrotro.DeliveryServices.Authentication.GallaVik
{
    using Obrotro.DeliveryServices.Authentication.GallaVik.Client;

    /// <summary>
    /// Interface for consumers who need to produce an instance of the IGallaVikWebService
    /// </summary>
    public interface IGallaVikProvider
    {
        /// <summary>
        /// Creates the gateway web service client to use for this request.
        /// </summary>
        IGallaVikWebService CreateInstance(HttpRequestBase request);
    }

}
