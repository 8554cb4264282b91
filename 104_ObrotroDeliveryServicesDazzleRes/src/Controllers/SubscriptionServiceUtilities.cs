/*
 * Holds the fixed description of the subscription service: its id and a shared ServiceDto that
 * lists POST as the only HTTP method.
 */
using System.Collections.Generic;

using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{

    /// <summary>
    /// Static class for holding info about the subscription service.
    /// </summary>
    public static class SubscriptionServiceUtilities
    {
        public static readonly string SubscriptionServiceId = "subscription";
        
        /// <summary>
        /// Static initializers run in textual order, so this must stay below SubscriptionServiceId
        /// or Id would be null.
        /// </summary>
        public static readonly ServiceDto SubscriptionService = new ServiceDto {Id = SubscriptionServiceId, HttpMethods = new List<string>{ "POST"}};

        private const string PostVerb = "POST";
    }
}
