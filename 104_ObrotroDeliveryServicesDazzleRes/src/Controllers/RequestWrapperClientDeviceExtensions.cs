/*
 * Extension methods that copy a client's address, name and device id from client parameters onto a
 * request wrapper. A null parameters object passes three nulls instead of throwing. The launch
 * variants go through an overload that falls back to the client name when no device id is given,
 * then set the same device info as the plain variant.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    using System;

    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;

    public static class RequestWrapperClientDeviceExtensions
    {
        /// <summary>
        /// Passes the device id through as is, with no fallback to the client name.
        /// </summary>
        public static void SetClientDeviceInfo(this IRequestWrapper request, IClientParameters clientParameters)
        {
            request.SetClientDeviceInfo(clientParameters != null ? clientParameters.ClientAddress : null,
                                        clientParameters != null ? clientParameters.ClientName : null,
                                        clientParameters != null ? clientParameters.DeviceId : null);
        }

        /// <summary>
        /// Unlike SetClientDeviceInfo, this path replaces a missing device id with the client name
        /// through the overload below.
        /// </summary>
        public static void SetLaunchClientDeviceInfo(this IRequestWrapper request, IClientParameters clientParameters)
        {
            request.SetLaunchClientDeviceInfo(clientParameters != null ? clientParameters.ClientAddress : null,
                                        clientParameters != null ? clientParameters.ClientName : null,
                                        clientParameters != null ? clientParameters.DeviceId : null);
        }

        public static void SetLaunchClientDeviceInfo(this IRequestWrapper request,
                                           string clientAddress,
                                           string clientName,
                                           string deviceId)
        {
            // A null or empty device id is replaced by the client name: deviceId "" with
            // clientName "PC1" stores "PC1" as the device id.
            if (String.IsNullOrEmpty(deviceId))
            {
                deviceId = clientName;
            }
            request.SetClientDeviceInfo(clientAddress, clientName, deviceId);
        }
    }
}
