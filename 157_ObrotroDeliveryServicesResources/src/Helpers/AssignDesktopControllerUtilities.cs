namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    using System.Net;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.DesktopAssignment;
    using Obrotro.DeliveryServices.ResourcesCommon.Models;
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// Contains methods which assist with the AssignDesktop Controller
    /// </summary>
    public static class AssignDesktopControllerUtilities
    {
        /// <summary>
        /// Tracer instance for instrumentation
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;
        
        /// <summary>
        /// Parses the assign desktop parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns>A models set of parameters</returns>
        public static DesktopAssignmentSettings ParseAssignDesktopParameters(AssignDesktopParametersDto parameters)
        {
            // Null parameters give null settings rather than empty ones, so callers must handle a
            // missing body.
            if (parameters != null)
            {
                var desktopParameters = new DesktopAssignmentSettings
                {
                    ClientName = parameters.ClientName,
                    ClientAddress = parameters.ClientAddress
                };

                return desktopParameters;
            }

            return null;
        }

        /// <summary>
        /// Converts from an assign desktop result to something the user can interpret
        /// </summary>
        /// <param name="result">The result to convert to an action result</param>
        /// <returns>an action result</returns>
        public static ActionResult ConvertToResult(DesktopAssignmentResult result)
        {
            // result must not be null, since its type is read without a check.
            switch (result.DesktopAssignmentResultType)
            {
                case DesktopAssignmentResultType.NoReservation:
                    // A missing reservation maps to 404 with no body. Success and error both
                    // return the same XML media type.
                    return new HttpStatusActionResult(HttpStatusCode.NotFound);

                case DesktopAssignmentResultType.Success:
                    return new XmlResult
                    {
                        Data = AssignDesktopResultDto.CreateSuccessfulResult(result.NetBiosName),
                        ContentType = "application/vnd.obrotro.assigndesktop+xml"
                    };
                case DesktopAssignmentResultType.Error:
                    return new XmlResult
                    {
                        Data = AssignDesktopResultDto.CreateFailedResult(result.ErrorId),
                        ContentType = "application/vnd.obrotro.assigndesktop+xml"
                    };

                // Any type not handled above still gets a well-formed failure XML with the
                // "unspecified" error id instead of an exception.
                default:
                    // NOTE: end isn't needed, since this is a completely unexpected result
                    Tracer.WriteError("Code error: unexpected assign desktop result type: {0}", result.DesktopAssignmentResultType);

                    var error = DesktopAssignmentResult.CreateFailed("unspecified");

                    return new XmlResult
                    {
                        Data = AssignDesktopResultDto.CreateFailedResult(error.ErrorId),
                        ContentType = "application/vnd.obrotro.assigndesktop+xml"
                    };
            }
        }
    }
}
