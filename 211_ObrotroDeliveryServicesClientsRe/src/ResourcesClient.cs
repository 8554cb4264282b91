/*
 * Sends resource, image, launch, subscription, power-off and desktop-assignment requests to a
 * resources service and turns each response into a typed result. Each request method on
 * ResourcesClient goes through the IResourcesRequestHandler the client was built with. It parses
 * the body with ResourceParser or XML deserialization and returns a result object that pairs the
 * parsed value with an ObneZoChallenge. When a call fails with a WebException that ObneZoChallenge
 * recognizes, the challenge is returned instead of a value and its realm is kept in
 * ResourcesServiceId. Any other failure propagates to the caller. ResourcesClientHelper turns a
 * downloaded image back into bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesHelpers;
using Obrotro.DeliveryServicesClients.Utilities;

using Obrotro.DeliveryServicesClients.Resources.RequestHandler;

namespace Obrotro.DeliveryServicesClients.Resources
{
    /// <summary>
    /// Each result type holds either the parsed value or a Challenge; after a caught challenge, the
    /// value members stay null.
    /// </summary>
    public class ResourcesRet : IChallengeable
    {
        public ResourcesInfo ResourcesInfo { get; set; }
        public ObneZoChallenge Challenge { get; set; }
    }

    public class ResourceRet : IChallengeable
    {
        public ResourceInfo Resource { get; set; }
        public ObneZoChallenge Challenge { get; set; }
    }

    public class ImageRet : IChallengeable
    {
        public Image Image { get; set; }
        public ObneZoChallenge Challenge { get; set; }
    }

    public class LaunchRet : IChallengeable
    {
        public LaunchResultDto LaunchResult { get; set; }
        public ObneZoChallenge Challenge { get; set; }
    }

    /// <summary>
    /// SubscriptionResult or ConflictResult is set depending on the response content type, and both
    /// stay null for any other type.
    /// </summary>
    public class SubscribeRet : IChallengeable
    {
        public SubscriptionResultDto SubscriptionResult { get; set; }
        public SubscriptionConflictDto ConflictResult { get; set; }
        public ObneZoChallenge Challenge { get; set; }
    }

    public class PowerOffRet : IChallengeable
    {
        public MachinePowerOffResultDto PowerOffResult { get; set; }
        public ObneZoChallenge Challenge { get; set; }
    }


    public class AssignDesktopRet : IChallengeable
    {
        public AssignDesktopResultDto AssignDesktopResult { get; set; }
        public ObneZoChallenge Challenge { get; set; }
    }

    /// <summary>
    /// This Class provides APIs that can be used to talk to
    /// Obrotro Delivery Services Resources Service.
    /// Typical usage involves getting the resources from the service
    /// and then calling the Launch API to get the launch file that can used
    /// to launch the resources.
    /// </summary>
    public class ResourcesClient
    {
        /// <summary>
        /// Holds the realm of the most recent challenge and stays null until a call receives one.
        /// </summary>
        public string ResourcesServiceId { get; private set; }

        private IResourcesRequestHandler RequestHandler { get; set;}

        /// <summary>
        /// By default, requests go over HTTP through ResourcesHttpRequestHandler; the second
        /// constructor lets callers substitute another handler, for example a test double.
        /// </summary>
        public ResourcesClient()
        {
            RequestHandler = new ResourcesHttpRequestHandler();
        }

        public ResourcesClient(IResourcesRequestHandler customHandler)
        {
            RequestHandler = customHandler;
        }

        /// <summary>
        /// The result starts with both members null, and one of them is filled unless an exception
        /// that is not a challenge escapes.
        /// </summary>
        public ResourcesRet GetResources(string serviceUrl, string token, Dictionary<string, string> extraHeaders)
        {
            var ret = new ResourcesRet
                      {
                          Challenge = null,
                          ResourcesInfo = null
                      };
            // The group query is added only to the request URL; the challenge below is parsed
            // against serviceUrl as it was passed in.
            var fullServiceUrl = AppendGroupsQueryString(serviceUrl);

            try
            {

                var response = RequestHandler.GetResources(fullServiceUrl, token, extraHeaders);
                ret.ResourcesInfo = ResourceParser.TryParseResources(response.Contents);

            }
            catch (Exception ex)
            {
                ret.Challenge = TryGetChallenge(ex, serviceUrl);
            }

            return ret;
        }

        public ResourceRet GetResourceDetails(string serviceUrl, string token, Dictionary<string, string> extraHeaders)
        {
            var ret = new ResourceRet();

            try
            {
                // Uses the same GET request and group query as GetResources, but parses the body
                // as a single resource.
                var response = RequestHandler.GetResources(AppendGroupsQueryString(serviceUrl), token, extraHeaders);
                ret.Resource = ResourceParser.ParseResource(response.Contents);
            }
            catch (Exception ex)
            {
                ret.Challenge = TryGetChallenge(ex, serviceUrl);
            }

            return ret;
        }

        /// <summary>
        ///   Gets the Icon image from the specified url.
        /// </summary>
        /// <param name="serviceUrl"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public ImageRet GetPNGImage(string serviceUrl, string token)
        {
            // Defaults to size 32, which the HTTP handler appends as a final path segment, so a
            // URL u is fetched as u/32.
            return GetPNGImage(serviceUrl, token, 32);
        }

        public ImageRet GetPNGImage(string serviceUrl, string token, int size)
        {
            var ret = new ImageRet
                      {
                          Challenge = null,
                          Image = null
                      };

            try
            {
                
                    // PNG_MIMETYPE is sent as the Accept header, and the image is decoded straight
                    // from the response stream.
                    var response = RequestHandler.GetImage(serviceUrl, token, size, PNG_MIMETYPE);
                    ret.Image = Image.FromStream(response.Response.GetResponseStream());
            }
            catch (Exception ex)
            {
                ret.Challenge = TryGetChallenge(ex, serviceUrl);
            }

            return ret;
        }

        public byte[] GetPNGImageData(string serviceUrl, string token, int size)
        {
            string imageUri = serviceUrl;
            // Any challenge in the result is not passed on; only the image bytes are returned.
            var image = GetPNGImage(imageUri, token, size);
            var imageData = ResourcesClientHelper.ImageToByteArray(image.Image);
            return imageData;
        }

        public LaunchRet Launch(string serviceUrl, string token, string clientAddress, string deviceId, 
                                bool showDesktopViewer, string displayNameDesktopTitle, IDictionary<string, string> extraHeaders, string icaTemplate, string launcher)
        {
            var ret = new LaunchRet
                      {
                          Challenge = null,
                          LaunchResult = null
                      };

            try
            {
                // The device id fills both ClientName and DeviceId, and the display type is set to
                // pool for every launch.
                var launchParameters = new LaunchParametersDto
                                       {
                                           Display = DisplayTypeDto.Pool,
                                           ClientAddress = clientAddress,
                                           ClientName = deviceId,
                                           DeviceId = deviceId,
                                           Title = displayNameDesktopTitle,
                                           ShowDesktopViewer = showDesktopViewer,
                                           Template = icaTemplate,
                                           Launcher = launcher
                                       };

                var response = RequestHandler.Launch(serviceUrl, token, launchParameters, extraHeaders);
                // A deserialization failure is not a WebException, so TryGetChallenge rethrows it
                // instead of returning a challenge.
                ret.LaunchResult = Serialization.DeserializeXml<LaunchResultDto>(response.Contents);
            }
            catch (Exception ex)
            {
                ret.Challenge = TryGetChallenge(ex, serviceUrl);
            }

            return ret;
        }

        /// <summary>
        /// Subscription and UpdateSubscriptionData send the same request and fill the result in the
        /// same way.
        /// </summary>
        public SubscribeRet Subscription(string serviceUrl, string token, SubscriptionUpdateDto data, Dictionary<string, string> extraHeaders)
        {
            var ret = new SubscribeRet();

            try
            {
                var webResponse = RequestHandler.UpdateSubscription(serviceUrl, token, data, extraHeaders);

                // The response content type decides which result member is filled.
                GetSubscriptionResult(ret, webResponse, webResponse.Response.ContentType);
            }
            catch (Exception ex)
            {
                ret.Challenge = TryGetChallenge(ex, serviceUrl);
            }

            return ret;
        }

        public void GetSubscriptionResult(SubscribeRet result, WebResponseWrapper response, string responseContentType)
        {

            // Content types are compared exactly and case-sensitively, so a value with added
            // parameters such as a charset matches neither branch and leaves both results null.
            if (responseContentType.Equals("application/vnd.obrotro.subscriptionresult+xml"))
            {
                result.SubscriptionResult = Serialization.DeserializeXml<SubscriptionResultDto>(response.Contents);
            }

            else if (responseContentType.Equals("application/vnd.obrotro.subscriptionconflict+xml"))
            {
                result.ConflictResult = Serialization.DeserializeXml<SubscriptionConflictDto>(response.Contents);
            }
        }

        public SubscribeRet UpdateSubscriptionData(string serviceUrl, string token, SubscriptionUpdateDto data, Dictionary<string, string> extraHeaders)
        {
            var ret = new SubscribeRet();

            try
            {
                var webResponse = RequestHandler.UpdateSubscription(serviceUrl, token, data, extraHeaders);

                GetSubscriptionResult(ret, webResponse, webResponse.Response.ContentType);
            }
            catch (Exception ex)
            {
                ret.Challenge = TryGetChallenge(ex, serviceUrl);
            }

            return ret;
        }

        public PowerOffRet PowerOff(string serviceUrl, string token, string clientAddress, string deviceId, Dictionary<string, string> extraHeaders)
        {
            var ret = new PowerOffRet();

            try
            {

                // As in Launch, the device id doubles as the client name.
                var powerOffParameters = new MachinePowerOffParametersDto()
                {
                    ClientAddress = clientAddress,
                    ClientName = deviceId,
                };

                // The handler sends the parameters with the power-off media types as the Accept
                // and Content-Type headers.
                var response = RequestHandler.PowerOff(serviceUrl, token, powerOffParameters, extraHeaders);
                ret.PowerOffResult = Serialization.DeserializeXml<MachinePowerOffResultDto>(response.Contents);
            }
            catch (Exception ex)
            {
                ret.Challenge = TryGetChallenge(ex, serviceUrl);
            }

            return ret;
        }

        public AssignDesktopRet AssignDesktop(string serviceUrl, string token, string clientAddress, string deviceId, Dictionary<string, string> extraHeaders)
        {
            var ret = new AssignDesktopRet();

            try
            {
                var desktopAssignmentParameters = new AssignDesktopParametersDto
                                        {
                                            ClientAddress = clientAddress,
                                            ClientName = deviceId
                                        };

                // Unlike the Launch, subscription and power-off handler calls, this one sets the
                // POST method explicitly, along with the assign-desktop media types.
                var response = RequestHandler.AssignDesktop(serviceUrl, token, desktopAssignmentParameters, extraHeaders);
                ret.AssignDesktopResult = Serialization.DeserializeXml<AssignDesktopResultDto>(response.Contents);
            }
            catch (Exception ex)
            {
                ret.Challenge = TryGetChallenge(ex, serviceUrl);
            }

            return ret;
        }

        /// <summary>
        /// Builds
        /// serviceUrl?group=core&amp;group=launch&amp;group=keywords&amp;group=sub&amp;group=vm&amp;group=desktop,
        /// where Substring(1) drops the leading ampersand so the first group follows the question
        /// mark directly. For example, svc becomes svc?group=core&amp;...&amp;group=desktop.
        /// </summary>
        private static string AppendGroupsQueryString(string resourcesServiceUrl)
        {
            const string groupsQueryString = "&group=core" +
                                             "&group=launch" +
                                             "&group=keywords" + 
                                             "&group=sub" + 
                                             "&group=vm" +
                                             "&group=desktop";

            return resourcesServiceUrl + "?" + groupsQueryString.Substring(1);
        }

        private ObneZoChallenge TryGetChallenge(Exception ex, string serviceUrl)
        {
            // Only a WebException that ObneZoChallenge recognizes becomes a challenge, and it is
            // parsed against a Uri built from serviceUrl, so a malformed URL throws here.
            var webEx = ex as System.Net.WebException;
            if (webEx != null)
            {
                if (ObneZoChallenge.IsObneZoChallenge(webEx))
                {
                    var challenge = ObneZoChallenge.Parse(webEx, new Uri(serviceUrl));
                    // This is the only place where ResourcesServiceId changes, so it tracks the
                    // latest challenge across calls on this client.
                    ResourcesServiceId = challenge.Realm;
                    return challenge;
                }
            }

            // Any other exception leaves both this method and the caller's catch, and reaches
            // whoever called the public method.
            throw ex;
        }

        public const string METHOD_ICON = "icon";
        public const string METHOD_LAUNCH_ICA = "ica";
        public const string METHOD_LAUNCH_RADE = "rade";
        /// <summary>
        /// The Accept value used by GetPNGImage.
        /// </summary>
        public const string PNG_MIMETYPE = "image/png";
    }

    /// <summary>
    /// Helper functions for Resources Download.
    /// </summary>
    public static class ResourcesClientHelper
    {
        /// <summary>
        /// Function to convert image to byte array
        /// </summary>
        /// <param name="image">Image</param>
        /// <returns>Byte array of image</returns>
        public static byte[] ImageToByteArray(Image image)
        {
            using (var ms = new MemoryStream())
            {
                // Save to memory using the original format
                image.Save(ms, image.RawFormat);
                // ToArray copies out only the bytes that were written, not the stream's spare
                // buffer capacity, and the stream is disposed right after.
                return ms.ToArray();
            }
        }
    }
}
