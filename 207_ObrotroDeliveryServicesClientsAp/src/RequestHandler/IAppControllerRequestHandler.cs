/*
 * Declares the pre-launch call the client delegates to; a custom handler can replace the HTTP one.
 */
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.AppController.RequestHandler
{
    public interface IAppControllerRequestHandler
    {
        /// <summary>
        /// The client reads only the returned wrapper's Contents.
        /// </summary>
        WebResponseWrapper PreLaunch(string url, string token, string contentUrl);
    }
}
