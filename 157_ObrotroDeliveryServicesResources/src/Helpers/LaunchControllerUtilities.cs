/*
 * Turns an incoming LaunchIca request's parameter DTO into LaunchSettings, and turns the outcome
 * of a launch back into a LaunchResultDto. The public ParseLaunchParameters wraps the private
 * overload so that any exception thrown while mapping fields becomes a logged 400 BadRequest
 * instead of escaping; a rejected title is one such exception. Enum fields are mapped one-to-one
 * by small switch methods, while display sizes are clamped into valid ranges rather than rejected.
 * ConvertToDto picks a builder from the runtime type of the launch result. The retry builder uses
 * the constants below and RouteValueUtilities.ControllerKey/ActionKey to resolve a URL for
 * retrying the launch.
 */
using System;
using System.Linq;
using System.Net;
using System.Web.Mvc;
using System.Web.Routing;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.LaunchResultDetails;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Launch;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using com.obrotro.wing;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    /// <summary>
    /// Contains methods to help with processing the LaunchIca.
    /// </summary>
    public static class LaunchControllerUtilities
    {
        /// <summary>
        /// Action name placed in the retry URL's route values, so a retry targets the LaunchIca
        /// action of the calling controller.
        /// </summary>
        private const string LaunchIcaAction = "LaunchIca";
        /// <summary>
        /// Route value key that carries the sanitised retry key of a delayed launch.
        /// </summary>
        private const string LaunchIcaRetryKey = "retryKey";
        /// <summary>
        /// Route value key that carries the sanitised id hint of an aggregated resource retry.
        /// </summary>
        private const string LaunchRetryIdHint = "retryIdHint";

        /// <summary>
        /// Fallback size, 640x480, used only when an absolute display is requested without a size.
        /// </summary>
        private const int DefaultWidth = 640;
        private const int DefaultHeight = 480;

        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Tries to parse the parameters from a LaunchIca request.
        /// 
        /// Returns null if they are unable to be parsed, and errorResult will be set to a BadRequest.
        /// </summary>
        /// <param name="launchParams">The launch parameters to be parsed.</param>
        /// <param name="errorResult">When invalid parameters are provided, this error result can be used.</param>
        /// <returns>The launch settings.</returns>
        public static LaunchSettings ParseLaunchParameters(LaunchParametersDto launchParams, out ActionResult errorResult)
        {
            // A missing DTO is answered with 400 straight away, without logging, since there is
            // nothing to parse.
            if (launchParams == null)
            {
                errorResult = BadRequest();
                return null;
            }

            try
            {
                // The out parameter must be assigned on every path; it stays null on success, and
                // the catch block overwrites it if the inner parse throws.
                errorResult = null;

                // The private overload never returns null, so a non-null result here always comes
                // with a null errorResult.
                return ParseLaunchParameters(launchParams);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. For example, a title of "App=1" makes
                // ValidateTitle throw an ArgumentException, which lands here and yields a 400.
                Tracer.WriteError("LaunchIca request with invalid parameter value: {0}", ex.Message);

                errorResult = BadRequest();
                return null;
            }
        }

        private static ActionResult BadRequest()
        {
            return new HttpStatusActionResult(HttpStatusCode.BadRequest);
        }

        private static LaunchSettings ParseLaunchParameters(LaunchParametersDto launchParameters)
        {
            // A request with no display type, or with an unrecognised one, yields null from the
            // parser, and the launch falls back to a seamless display.
            var displayLaunchParameters = ParseDisplayLaunchParameters(launchParameters) ?? DisplaySize.CreateSeamless();

            // Unknown enum values in the converters produce null fields with a warning rather than
            // an exception, so they do not fail the parse.
            var launchSettings = new LaunchSettings
                                     {
                                         DeviceId = launchParameters.DeviceId,
                                         ClientName = launchParameters.ClientName,
                                         ClientAddress = launchParameters.ClientAddress,
                                         AudioQuality = ConvertAudioType(launchParameters.AudioType),
                                         ClearTypeRemoting = launchParameters.ClearTypeRemoting,
                                         ColorDepth = ConvertColorDepth(launchParameters.ColorDepth),
                                         ClientPrinter = launchParameters.ClientPrinter,
                                         KeyPassthrough = ConvertKeyPassthrough(launchParameters.TransparentKeyPassthrough),
                                         SpecialFolderRedirection = launchParameters.SpecialFolderRedirection,
                                         VirtualComPort = launchParameters.VirtualComPort,
                                         ComPortMapping = launchParameters.ComPortMapping,
                                         DisplaySize = displayLaunchParameters,
                                         Launcher = launchParameters.Launcher,
                                         ShowDesktopViewer = launchParameters.ShowDesktopViewer,
                                         Title = ValidateTitle(launchParameters.Title),
                                         Template = launchParameters.Template
                                     };

            return launchSettings;
        }

        // There are characters which cause significant issues with the title on the client machine.
        // These are are subset of all invalid file characters, and mostly control characters.
        // But the client parsing requires a few others to be removed (eg '='). ='s that they found are #,\,:,;,[,],=,\0.
        private static string ValidateTitle(string title)
        {
            // A null title is accepted and passed through unchanged.
            if (title != null)
            {
                // Empty or whitespace-only titles are rejected, and so are titles with any control
                // character or any of [ ] = # \ : ;. For example, "  " trims to length 0 and
                // throws.
                if (title.Trim().Length == 0 ||
                    title.Any(IsInvalidChar))
                {
                    // The public ParseLaunchParameters catches this exception and turns it into a
                    // 400 response.
                    throw new ArgumentException("Invalid applicationTitle specified in launch parameters", "title");
                }
            }

            return title;
        }

        private static bool IsInvalidChar(char ch)
        {
            // Control characters are rejected outright; a non-control character is invalid only if
            // it matches one of the listed punctuation marks.
            if (!char.IsControl(ch))
            {
                if (!('['.Equals(ch)))
                    if (!(']'.Equals(ch)))
                        if (!('='.Equals(ch)))
                            if (!('#'.Equals(ch)))
                                if (!('\\'.Equals(ch)))
                                    if (!(':'.Equals(ch)))
                                        if (!(';'.Equals(ch)))
                                            return '\0'.Equals(ch);
            }

            // Reached for every control character, which includes tab, newline and the null
            // character.
            return true;
        }

        // Returns null if the request does not contain display type parameters
        private static DisplaySize ParseDisplayLaunchParameters(LaunchParametersDto launchParameters)
        {
            int width;
            int height;
            int percentage;

            // Each explicit display type maps to its DisplaySize factory; only Absolute and
            // Percent carry values, and those are clamped rather than validated.
            switch (launchParameters.Display)
            {
                case DisplayTypeDto.Absolute:
                    GetSafeSize(launchParameters.DisplayAbsolute, out width, out height);
                    return DisplaySize.CreateAbsolute(width, height);
                case DisplayTypeDto.Percent:
                    percentage = GetSafePercentage(launchParameters.DisplayPercent);
                    return DisplaySize.CreatePercentage(percentage);
                case DisplayTypeDto.Fullscreen:
                    return DisplaySize.CreateFullscreen();
                case DisplayTypeDto.Seamless:
                    return DisplaySize.CreateSeamless();
                // No display type given: returning null lets the caller apply its seamless
                // default.
                case null:
                    return null;
            }

            // An enum value outside the listed cases also returns null, so it is treated like a
            // missing display type.
            return null;
        }

        // If no size is submitted, a default size is given; other values are constrained. This supports random requests.
        private static void GetSafeSize(Size2DDto size, out int width, out int height)
        {
            // Each dimension is clamped to at least 1 with no upper limit. Width 0 and height -20
            // become 1 x 1, while 1920 x 1080 passes through unchanged.
            if (size != null)
            {
                width = ConstrainValue(size.Width, 1, int.MaxValue);
                height = ConstrainValue(size.Height, 1, int.MaxValue);
            }
            else
            {
                // An absolute display with no size object gets the 640x480 defaults.
                width = DefaultWidth;
                height = DefaultHeight;
            }
        }

        // If no percentage is submitted, 100 is used; other values are constrained. This supports random requests.
        private static int GetSafePercentage(int? percentage)
        {
            // For example, null gives 100, 150 clamps to 100, 0 or -5 clamps to 1, and 75 stays
            // 75.
            return ConstrainValue(percentage ?? 100, 1, 100);
        }

        private static int ConstrainValue(int value, int min, int max)
        {
            // Expects min <= max. A value below min returns min, a value above max returns max,
            // and anything else is returned as is. With min 1 and max 100, 250 becomes 100.
            return value < min ? min : (value > max ? max : value);
        }

        private static KeyPassthrough? ConvertKeyPassthrough(TransparentKeyTypeDto? value)
        {
            // A null input stays null, meaning the setting is not specified; an unrecognised enum
            // value also yields null after a warning instead of failing the request.
            KeyPassthrough? keyPassThrough = null;
            if(value!=null)
            {
                switch (value.Value)
                {
                    case TransparentKeyTypeDto.Off:
                        keyPassThrough = KeyPassthrough.Off;
                        break;

                    case TransparentKeyTypeDto.Local:
                        keyPassThrough = KeyPassthrough.Local;
                        break;

                    case TransparentKeyTypeDto.Full:
                        keyPassThrough = KeyPassthrough.Full;
                        break;

                    default:
                        Tracer.WriteWarning("Unknown TransparentKeyTypeDto value: {0}", value.Value);
                        break;
                }
            }

            return keyPassThrough;
        }

        private static ColorDepth? ConvertColorDepth(ColorDepthTypeDto? value)
        {
            // Same pattern as the key passthrough mapping: null in gives null out, each known DTO
            // colour depth maps to its counterpart, and anything else logs a warning and returns
            // null.
            ColorDepth? colorDepth = null;

            if (value != null)
            {
                switch (value.Value)
                {
                    case ColorDepthTypeDto.Color16:
                        colorDepth = ColorDepth.Color16;
                        break;

                    case ColorDepthTypeDto.Color256:
                        colorDepth = ColorDepth.Color256;
                        break;

                    case ColorDepthTypeDto.High:
                        colorDepth = ColorDepth.High;
                        break;

                    case ColorDepthTypeDto.True:
                        colorDepth = ColorDepth.True;
                        break;

                    default:
                        Tracer.WriteWarning("Unknown ColorDepthTypeDto value: {0}", value.Value);
                        break;
                }
            }

            return colorDepth;
        }

        private static AudioQuality? ConvertAudioType(AudioTypeDto? value)
        {
            AudioQuality? audioQuality = null;

            if (value != null)
            {
                switch (value.Value)
                {
                    case AudioTypeDto.Off:
                        audioQuality = AudioQuality.Off;
                        break;

                    case AudioTypeDto.Low:
                        audioQuality = AudioQuality.Low;
                        break;

                    case AudioTypeDto.Medium:
                        // The DTO's Medium corresponds to the model's Med member.
                        audioQuality = AudioQuality.Med;
                        break;

                    case AudioTypeDto.High:
                        audioQuality = AudioQuality.High;
                        break;

                    default:
                        Tracer.WriteWarning("Unknown AudioTypeDto value: {0}", value);
                        break;
                }
            }

            return audioQuality;
        }

        /// <summary>
        /// Converts the given LaunchResult to a DTO.
        /// </summary>
        /// <param name="routeResolver">The route resolver.</param>
        /// <param name="controllerName">The name of the controller creating the DTO.</param>
        /// <param name="result">The result to convert.</param>
        /// <returns>A DTO representing this result.</returns>
        public static LaunchResultDto ConvertToDto(IRouteResolver routeResolver, string controllerName, LaunchResult result)
        {
            // The result is tested against each outcome type in turn, and the first match decides
            // the DTO. A result of none of these types gives null, which callers must handle.
            var successfulIcaLaunch = result as IcaLaunchSuccessful;
            if (successfulIcaLaunch != null)
            {
                return CreateSuccessfulIcaResult(successfulIcaLaunch);
            }

            var successfulRadeLaunch = result as RadeLaunchSuccessful;
            if (successfulRadeLaunch != null)
            {
                return CreateSuccessfulRadeResult(successfulRadeLaunch);
            }

            var failedLaunch = result as LaunchFailed;
            if (failedLaunch != null)
            {
                return CreateErrorResult(failedLaunch);
            }

            var retryLaunch = result as LaunchDelayed;
            if (retryLaunch != null)
            {
                return CreateRetryResult(retryLaunch, routeResolver, controllerName);
            }

            return null;
        }

        private static LaunchResultDto CreateSuccessfulIcaResult(IcaLaunchSuccessful icaLaunchSuccessful)
        {
            // The ICA file content goes into the detail unchanged. Logon tickets are added only
            // when present, after TicketIntegrityHelper converts them to protected values.
            var resultDetail = new LaunchResultDetailDto {Ica = icaLaunchSuccessful.IcaFile};
            var logonTickets = icaLaunchSuccessful.LogonTickets;
            if (logonTickets != null)
            {
                var ticketIntegrityHelper = new TicketIntegrityHelper();
                resultDetail.LogonTickets = ticketIntegrityHelper.CreateProtectedTicketValues(logonTickets);
            }
            return new LaunchResultDto {Status = LaunchResultDto.LaunchStatus.Success, ResultDetail = resultDetail};
        }

        private static LaunchResultDto CreateSuccessfulRadeResult(RadeLaunchSuccessful radeLaunchSuccessful)
        {
            // A RADE success carries only the RAD file; no logon tickets are attached.
            return new LaunchResultDto {Status = LaunchResultDto.LaunchStatus.Success, ResultDetail = new LaunchResultDetailDto {Rade = radeLaunchSuccessful.RadFile}};
        }

        private static LaunchResultDto CreateErrorResult(LaunchFailed failed)
        {
            ErrorCodes.ConvertToAuthenticationException(failed.MessageKey);
            
            // The failure's message key becomes the error detail, and its remedy hints go to the
            // client alongside it.
            var resultDetail = new LaunchResultDetailDto
                                {
                                    Error = new ErrorDetail(failed.MessageKey),
                                    RemedyHints = failed.RemedyHints
                                };

            return new LaunchResultDto {Status = LaunchResultDto.LaunchStatus.Failure, ResultDetail = resultDetail};
        }

        private static LaunchResultDto CreateRetryResult(LaunchDelayed delayed, IRouteResolver routeResolver, string controllerName)
        {
            // The retry URL targets the LaunchIca action of the controller that handled the
            // original request, resolved through the named route controllerName +
            // ".LaunchIca.Retry". For example, a controller named Resources uses
            // Resources.LaunchIca.Retry.
            var routeValues = new RouteValueDictionary
                                  {
                                      {RouteValueUtilities.ControllerKey, controllerName},
                                      {RouteValueUtilities.ActionKey, LaunchIcaAction}
                                  };

            // The retry key goes through IdSanitiser before it enters the URL; an empty key adds
            // no route value.
            if (!string.IsNullOrEmpty(delayed.RetryKey))
            {
                routeValues[LaunchIcaRetryKey] = IdSanitiser.GetSanitisedId(delayed.RetryKey);
            }

            // For an aggregated resource retry without an id hint, the retryKey route value is set
            // to null. With a hint, the sanitised hint is added under retryIdHint and any retryKey
            // stays.
            if(delayed.AggregatedResourceRetry)
            {
                if(string.IsNullOrEmpty(delayed.AggregatedResourceRetryIdHint))
                {
                    routeValues[LaunchIcaRetryKey] = null;
                }
                else
                {
                    routeValues[LaunchRetryIdHint] = IdSanitiser.GetSanitisedId(delayed.AggregatedResourceRetryIdHint);
                }
            }

            // ReSharper disable PossibleInvalidOperationException
            var retry = new RetryDetail
                            {
                                After = delayed.RetryHint,
                                Reason = delayed.RetryReason,
                                Url = routeResolver.ResolveRoute(routeValues, controllerName + ".LaunchIca.Retry")
                            };
            // ReSharper restore PossibleInvalidOperationException

            return new LaunchResultDto
                             {
                                 Status = LaunchResultDto.LaunchStatus.Retry,
                                 ResultDetail = new LaunchResultDetailDto
                                                    {
                                                        Retry = retry,
                                                        RemedyHints = delayed.RemedyHints
                                                    }
                             };
        }
    }
}
