using System.Linq;
using Obrotro.DeliveryServicesClients.AppController.RequestHandler;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.AppController
{
    /// <summary>
    /// Returns a session ticket that can be sent to the DesktopDelivery Controller,
    /// and from there to a Desktop Delivery Server when the user clicks
    /// to launch a desktop or app, without requiring the user to reauthenticate.
    /// </summary>
    public class AppControllerClient
    {
        /// <summary>
        /// Set once by a constructor and never replaced, so every PreLaunch call on this instance
        /// goes through the same handler.
        /// </summary>
        private IAppControllerRequestHandler RequestHandler { get; set; }

        public AppControllerClient()
        {
            RequestHandler = new AppControllerHttpRequestHandler();
        }

        /// <summary>
        /// Accepts any handler, for example a test double; a null handler is stored as given and
        /// only fails when PreLaunch is called.
        /// </summary>
        public AppControllerClient(IAppControllerRequestHandler customHandler)
        {
            RequestHandler = customHandler;
        }

        /// <summary>
        /// Posts a request to the URL to get a session ticket.
        /// The URL and token are passed in from the user session response when the user logs in.
        /// The contentUrl is an optional parameter. It points
        /// to a StoreFront server for an absolute URL that is later used by the Desktop Controller
        /// to retrieve StoreFront content.
        /// </summary>
        public string PreLaunch(string serviceUrl, string token, string contentUrl)
        {
            // The three arguments are forwarded unchanged; handling of a missing contentUrl is
            // left to the handler.
            var response = RequestHandler.PreLaunch(serviceUrl, token, contentUrl);
            // Only the body text is returned, so status and headers from the response wrapper are
            // not visible to callers.
            return response.Contents;
        }
    }
}
