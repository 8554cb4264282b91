/*
 * Declares the web calls a resource client makes. Each call takes a target url and a token, and
 * each returns a WebResponseWrapper. Launch, subscription, power-off and desktop-assignment calls
 * also pass a parameter DTO and extra headers.
 */
namespace Obrotro.DeliveryServicesClients.Resources.RequestHandler
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.DazzleResources.Contract;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using Obrotro.DeliveryServicesClients.Utilities;

    public interface IResourcesRequestHandler
    {
        WebResponseWrapper GetResources(string url, string token, Dictionary<string, string> extraHeaders);

        WebResponseWrapper GetImage(string url, string token, int size);

        /// <summary>
        /// Same as the three-argument overload, with an extra acceptedMimeTypes string passed along
        /// with the image request.
        /// </summary>
        WebResponseWrapper GetImage(string url, string token, int size, string acceptedMimeTypes);

        /// <summary>
        /// Unlike the other header-taking calls, this one accepts any IDictionary, so callers need
        /// not pass a concrete Dictionary.
        /// </summary>
        WebResponseWrapper Launch(string url, string token, LaunchParametersDto launchParameters, IDictionary<string, string> extraHeaders);

        WebResponseWrapper UpdateSubscription(string url, string token, SubscriptionUpdateDto updateSubscriptionData, Dictionary<string, string> extraHeaders);

        WebResponseWrapper PowerOff(string url, string token, MachinePowerOffParametersDto powerOffParameters, Dictionary<string, string> extraHeaders);

        WebResponseWrapper AssignDesktop(string url, string token, AssignDesktopParametersDto desktopAssignmentParameters, Dictionary<string, string> extraHeaders);
    }
}
