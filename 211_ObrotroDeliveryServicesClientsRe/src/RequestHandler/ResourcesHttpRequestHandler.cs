using System.Collections.Generic;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServicesClients.Utilities;


namespace Obrotro.DeliveryServicesClients.Resources.RequestHandler
{
    /// <summary>
    /// This class implements the interface for resources request
    /// http handler.
    /// </summary>
    public class ResourcesHttpRequestHandler : IResourcesRequestHandler
    {
        /// <summary>
        ///   Gets the resources document from the specified url.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="token">The token.</param>
        /// <param name="extraHeaders"></param>
        /// <returns></returns>
        public WebResponseWrapper GetResources(string url, string token, Dictionary<string, string> extraHeaders)
        {
            // The token and any extra headers go through unchanged; the groups query string is
            // added by the caller, not here.
            var response = HttpHelpers.ReceiveResponse(url, token, new HttpRequestParameters { Method = "GET", ExtraHeaders = extraHeaders});
            return response;
        }

        /// <summary>
        ///    Gets image document from the specified url.
        /// </summary>
        /// <param name="url">The url of the image</param>
        /// <param name="token"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public WebResponseWrapper GetImage(string url, string token, int size)
        {
            // The size becomes the last path segment, so a url ending in "/icon" with size 32
            // requests "/icon/32".
            var response = HttpHelpers.ReceiveResponse(url + "/" + size, token, new HttpRequestParameters{Method = "GET"});

            return response;
        }

        /// <summary>
        ///    Gets image document from the specified url.
        /// </summary>
        /// <param name="url">The url of the image</param>
        /// <param name="token"></param>
        /// <param name="size">Required size of the image</param>
        /// <param name="acceptedMimeTypes">Accepted mime types of the image</param>
        /// <returns></returns>
        public WebResponseWrapper GetImage(string url, string token, int size, string acceptedMimeTypes)
        {
            // Same url shape as the overload above, but the Accept header limits which image
            // formats the service may return.
            var response = HttpHelpers.ReceiveResponse(url + "/" + size, token, new HttpRequestParameters { Method = "GET", Accept = acceptedMimeTypes });

            return response;
        }

        /// <summary>
        ///    Posts the launch parameters to the specified url.
        /// </summary>
        /// <param name="url">The launch url</param>
        /// <param name="token"></param>
        /// <param name="launchParameters"></param>
        /// <param name="extraHeaders"></param>
        /// <returns></returns>
        public WebResponseWrapper Launch(string url, string token, LaunchParametersDto launchParameters, IDictionary<string, string> extraHeaders)
        {
            // No Method is set here, unlike GetResources and AssignDesktop, so the verb comes from
            // whatever HttpRequestParameters or HttpHelpers uses when a body is given.
            var response = HttpHelpers.ReceiveResponse(url, token, new HttpRequestParameters
                          {
                              ContentType = "application/vnd.obrotro.launchparams+xml",
                              ExtraHeaders = extraHeaders
                          },
                          launchParameters);

            return response;
        }

        /// <summary>
        ///   Updates subscription based on values specified in updateSubscriptionData. 
        /// </summary>
        /// <param name="url"></param>
        /// <param name="token"></param>
        /// <param name="updateSubscriptionData"></param>
        /// <param name="extraHeaders"></param>
        /// <returns></returns>
        public WebResponseWrapper UpdateSubscription(string url, string token, SubscriptionUpdateDto updateSubscriptionData, Dictionary<string, string> extraHeaders)
        {
            // The content type names the subscription update format so the service can tell this
            // body apart from launch parameters.
            var response = HttpHelpers.ReceiveResponse(url, token, new HttpRequestParameters
                          {
                              ContentType = "application/vnd.obrotro.subscriptionupdate+xml",
                              ExtraHeaders = extraHeaders
                          },
                          updateSubscriptionData);

            return response;
        }

        /// <summary>
        ///   Performs machine power off operation. Returns the link to machine power off status.
        /// </summary>
        /// <param name="url">Url of resource</param>
        /// <param name="token"></param>
        /// <param name="powerOffParameters"></param>
        /// <param name="extraHeaders">Any additional parameters that maybe specific to the launcher client.</param>
        /// <returns></returns>
        public WebResponseWrapper PowerOff(string url, string token, MachinePowerOffParametersDto powerOffParameters, Dictionary<string, string> extraHeaders)
        {
            // Accept asks for the power off result format, while ContentType describes the
            // parameters being posted.
            var response = HttpHelpers.ReceiveResponse(url, token, new HttpRequestParameters
                          {
                              Accept = "application/vnd.obrotro.machinepoweroff+xml",
                              ContentType = "application/vnd.obrotro.machinepoweroffparams+xml",
                              ExtraHeaders = extraHeaders
                          },
                          powerOffParameters);

            return response;
        }

        /// <summary>
        ///   Performs assign desktop operation. Returns the link to  desktop status.
        /// </summary>
        /// <param name="url">Url of resource</param>
        /// <param name="token"></param>
        /// <param name="desktopAssignmentParameters"></param>
        /// <param name="extraHeaders">Any additional parameters that maybe specific to the launcher client.</param>
        /// <returns></returns>
        public WebResponseWrapper AssignDesktop(string url, string token, AssignDesktopParametersDto desktopAssignmentParameters, Dictionary<string, string> extraHeaders)
        {
            // This is the only body-carrying call that sets POST explicitly.
            var response = HttpHelpers.ReceiveResponse(url, token, new HttpRequestParameters
                          {
                              Method = "POST",
                              Accept = "application/vnd.obrotro.assigndesktop+xml",
                              ContentType = "application/vnd.obrotro.assigndesktopparams+xml",
                              ExtraHeaders = extraHeaders
                          },
                          desktopAssignmentParameters);

            return response;
        }
    }
}
