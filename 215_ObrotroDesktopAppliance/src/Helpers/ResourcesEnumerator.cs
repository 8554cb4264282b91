/*
 * Loads the session's desktop list from the resources service. GetResources calls the service with
 * the stored token. On a challenge, ProcessAuthChallenge drops that token and records the
 * challenge on the AuthManager; for an expired token it requests a new one and the call is
 * retried. Any other outcome ends with the string "DACGeneralError". A successful answer rebuilds
 * the session's resource and icon URL caches from desktop entries only, and null is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DesktopAppliance.Models;
using Obrotro.DeliveryServicesClients.Resources;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.Web.AuthenticationManager;
using Obrotro.Web.Proxy.Filters;

namespace Obrotro.DesktopAppliance.Helpers
{
    public class ResourcesEnumerator
    {
        /// <summary>
        /// Challenge reason that triggers a token renewal; any other reason fails at once.
        /// </summary>
        private const string TOKEN_EXPIRED = "expired";

        private readonly DaSessionState _daSessionState;
        private readonly AuthManager _authManager;
        private readonly ResourcesClient _resClient;

        /// <summary>
        /// The auth manager and resources client are taken from the session once, at construction.
        /// </summary>
        public ResourcesEnumerator(DaSessionState daSessionState)
        {
            _daSessionState = daSessionState;
            _authManager = _daSessionState.AuthManager;
            _resClient = _daSessionState.ResourcesClient;
        }

        public string GetResources()
        {
            // A missing stored token is sent as an empty string.
            string token = _authManager.GetTokenString(_daSessionState.ResourcesServiceUrl) ?? "";
            ResourcesRet result;
            // Each pass either gets a result without a challenge or obtains a renewed token and
            // tries again; a failed renewal returns straight away. For example: the first call
            // returns an "expired" challenge, RequestToken succeeds, and the second call uses the
            // new token and returns the resources.
            do
            {
                result = _resClient.GetResources(_daSessionState.ResourcesServiceUrl, token, null);

                if (result.Challenge != null)
                {
                    WebReceiverChallenge wrChallenge;

                    ProcessAuthChallenge(result.Challenge, out token, out wrChallenge);

                    if (wrChallenge != null)
                    {
                        // Fail with some error string (Not WiFChallengeXML)
                        return "DACGeneralError";
                    }
                }
            } while (result.Challenge != null);

            if (result.ResourcesInfo != null)
            {
                // Both caches are sized to the full resource count, though only desktops are kept.
                // The icon map is replaced before the loop, so an answer with no desktops leaves
                // both caches empty.
                var resourcesCache = new Dictionary<string, InternalResourceData>(result.ResourcesInfo.Resources.Count);
                _daSessionState.IconIdToUrlCache = new Dictionary<string, string>(result.ResourcesInfo.Resources.Count);

                foreach (ResourceInfo resource in result.ResourcesInfo.Resources)
                {
                    if (resource.Type == "Obrotro.MPS.Desktop")
                    {
                        InternalResourceData resourceData = ConvertResourceData(resource);
                        // Add throws on a second desktop with the same Id, while the icon map
                        // keeps the last URL for a repeated IconId.
                        resourcesCache.Add(resourceData.XmlResourceData.Id, resourceData);
                        UpdateIconIdToUrlMap(resource);
                    }
                }
                _daSessionState.ResourcesCache = resourcesCache;

                // Null means success; callers get an error string only on failure.
                return null;
            }

            // Fail with some error string (Not WiFChallengeXML)
            return "DACGeneralError";
        }

        private void UpdateIconIdToUrlMap(ResourceInfo newResource)
        {
            // Entries lacking either an icon id or an icon URL are left out of the map.
            if (!string.IsNullOrEmpty(newResource.IconId) && !string.IsNullOrEmpty(newResource.IconUrl))
            {
                _daSessionState.IconIdToUrlCache[newResource.IconId] = newResource.IconUrl;
            }
        }

        protected void ProcessAuthChallenge(ObneZoChallenge challenge, out string newToken, out WebReceiverChallenge wrChallenge)
        {
            newToken = null;
            wrChallenge = null;

            // The rejected token for the resources URL is removed, and the challenge is kept on
            // the AuthManager, where the federated login reads it later.
            _authManager.RemoveToken(_daSessionState.ResourcesServiceUrl);
            _authManager.AuthChallenge = challenge;

            // This is just basic handling of the most likely problem (most of the time the WebReceiver
            // Service would have checked if the token had expired while it was idle
            if (challenge.Reason == TOKEN_EXPIRED)
            {
                //Session State
                _authManager.AuthChallenge = challenge;
                ObneZoChallenge reqTokenChallenge;
                // Success is signalled by a null out challenge, and only then is the response's
                // token handed back for the retry.
                var response = _authManager.RequestToken(_daSessionState.ResourcesServiceUrl, out reqTokenChallenge);
                if (reqTokenChallenge == null)
                {
                    newToken = response.Token;
                }
                else
                {
                    // A second "expired" reason maps to ExpiredToken and any other reason to
                    // UnexpectedError. Either way, GetResources sees a set challenge and returns
                    // "DACGeneralError".
                    WebReceiverChallengeType wrChallengeType = (reqTokenChallenge.Reason == TOKEN_EXPIRED) ?
                        WebReceiverChallengeType.ExpiredToken : WebReceiverChallengeType.UnexpectedError;

                    // Only need to return the challenge type with this instance
                    wrChallenge = new WebReceiverChallenge
                    {
                        ChallengeType = wrChallengeType
                    };
                }
            }
            else
            {
                // If it wasn't 'expired' just create a 'General failure' XML response and send it on.
                wrChallenge = new WebReceiverChallenge();
            }
        }

        private InternalResourceData ConvertResourceData(ResourceInfo resource)
        {
            // Copies the id, the title (as Name) and the icon id into the XML-facing record, and
            // keeps the original resource alongside it.
            var returnResource = new InternalResourceData
                                     {
                                         ResourceInfo = resource,
                                         XmlResourceData = new ResourceData
                                                               {
                                                                   Id = resource.Id,
                                                                   Name = resource.Title,
                                                                   IconId = resource.IconId
                                                               }
                                     };
            return returnResource;
        }
    }
}
