using System.Collections.Generic;
using System.Web;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.util;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public static class RequestWrapperExtensions
    {
        /// <summary>
        /// Set the client IP address detected by Web Interface.
        /// </summary>
        /// <param name="request">The request wrapper.</param>
        /// <param name="detectedClientAddress">The IP address detected by Web Interface.</param>
        public static void SetDetectedClientAddress(this IRequestWrapper request, string detectedClientAddress)
        {
            // Null or empty addresses are ignored, leaving any earlier detected address in place.
            if (!string.IsNullOrEmpty(detectedClientAddress))
            {
                request.Context.ClientDeviceInfo.setDetectedAddress(detectedClientAddress);
            }
        }

        public static void SetDetectedClientAddress(this IRequestWrapper requestWrapper, HttpRequestBase httpRequest)
        {
            // Takes the address from the HTTP request; it is recorded only if non-empty.
            requestWrapper.SetDetectedClientAddress(httpRequest.GetClientAddress());
        }

        public static void SetClientDeviceInfo(
            this IRequestWrapper request,
            string suppliedClientAddress,
            string clientName,
            string deviceId = null)
        {
            // Each value is set only when non-empty, so missing values never clear ones already
            // recorded.
            if (!string.IsNullOrEmpty(deviceId))
            {
                request.Context.ClientDeviceInfo.DeviceId = deviceId;
            }

            if (!string.IsNullOrEmpty(clientName))
            {
                request.Context.ClientDeviceInfo.ClientName = clientName;
            }

            const bool isCaseInsensitive = false;
            const bool isLeadingAlphabet = false;
            const bool isBracedNumeral = false;
            // Only strings made of hex digits, colons and dots are accepted, the characters of
            // IPv4 and IPv6 text; anything else is silently dropped. This checks characters only,
            // not address form.
            if (
                !string.IsNullOrEmpty(suppliedClientAddress) &&
                Strings.isValidString(suppliedClientAddress, isLeadingAlphabet, isCaseInsensitive, isBracedNumeral,
                    "0123456789abcdefABCDEF:."))
            {
                request.Context.ClientDeviceInfo.setSuppliedAddress(suppliedClientAddress);
            }
        }

        /// <summary>
        /// Gets the scope.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>The scope.</returns>
        public static string GetScope(this IRequestWrapper request)
        {
            return request.Context.ScopeInfo;
        }

        /// <summary>
        /// Sets the scope.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="value">The value.</param>
        public static void SetScope(this IRequestWrapper request, string value)
        {
            request.Context.ScopeInfo = value;
        }

        /// <summary>
        /// Gets the gateway.
        /// </summary>
        /// <param name="request">The request.</param>
        public static GatewayState GetGateway(this IRequestWrapper request)
        {
            // Returns null when no gateway has been stored for this operation.
            return (GatewayState)request.Context.OperationCache.GetOrDefault(GatewayState.GatewayStateKey);
        }

        /// <summary>
        /// Sets the gateway.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="value">The value.</param>
        public static void SetGateway(this IRequestWrapper request, GatewayState value)
        {
            request.Context.OperationCache[GatewayState.GatewayStateKey] = value;
        }

        /// <summary>
        /// Returns the Wing <seealso cref="AccessPrefs"/> object for the Wing <seealso cref="Context"/> of the request.
        /// </summary>
        public static AccessPrefs GetAccessPrefs(this IRequestWrapper request)
        {
            return request.Context.AccessPrefs;
        }
    }
}
