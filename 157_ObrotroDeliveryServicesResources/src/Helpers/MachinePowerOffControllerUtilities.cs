namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    #region Using Directives

    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Net;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.MachinePowerOff;
    using Obrotro.DeliveryServices.Security;
    using Obrotro.DeliveryServices.ResourcesCommon.Models;

    #endregion

    /// <summary>
    ///     Utility methods for controllers related to power off requests.
    /// </summary>
    public static class MachinePowerOffControllerUtilities
    {
        #region Constants and Fields

        /// <summary>
        ///     The tracer.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1401:FieldsMustBePrivate", 
            Justification = "This is a Tracer, not an instance field")]
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        #endregion

        #region Public Methods

        /// <summary>
        /// Parses the machine power off parameters, and returns a domain object instance representing those parameters.
        /// </summary>
        /// <param name="powerOffParameters">The power off parameters.</param>
        /// <returns>A domain object that represents the same power off parameters as those passed in.</returns>
        public static MachinePowerOffSettings ParseMachinePowerOffParameters(MachinePowerOffParametersDto powerOffParameters)
        {
            // A null DTO yields null rather than an empty settings object, so callers must handle
            // a null result.
            if (null != powerOffParameters)
            {
                // Only the client name and address are carried over; any other DTO content is not
                // read here.
                return 
                    new MachinePowerOffSettings
                    {
                        ClientName = powerOffParameters.ClientName,
                        ClientAddress = powerOffParameters.ClientAddress
                    };
            }

            return null;
        }

        /// <summary>
        /// Converts the machine power off result to an action result that is suitable for returning as a response from a controller.
        /// </summary>
        /// <param name="powerOffResult">The power off result.</param>
        /// <returns>An action result.</returns>
        public static ActionResult ConvertToResult(MachinePowerOffResult powerOffResult)
        {
            // The result itself must not be null; only its type is switched on.
            switch (powerOffResult.PowerOffResultType)
            {
                // An unsupported power-off is reported as HTTP 404 with a reason, not as an XML
                // failure body.
                case MachinePowerOffResult.ResultType.NotSupported:

                    return new HttpStatusActionResult(HttpStatusCode.NotFound) { ErrorReason = "UnsupportedOperation" };

                case MachinePowerOffResult.ResultType.Success:

                    return new XmlResult
                               {
                                   Data = MachinePowerOffResultDto.CreateSuccessfulPowerOffResult(), 
                                   ContentType = "application/vnd.obrotro.machinepoweroff+xml"
                               };

                // Failure and unknown types both send the same vendor XML content type as success,
                // so clients tell them apart by the body.
                case MachinePowerOffResult.ResultType.Failure:

                    return new XmlResult
                               {
                                   Data = MachinePowerOffResultDto.CreateFailedPowerOffResult(powerOffResult.ErrorId), 
                                   ContentType = "application/vnd.obrotro.machinepoweroff+xml"
                               };

                // An unexpected result type is logged as an error but still answered as a failure
                // with the error id "unspecified".
                default:

                    Tracer.WriteError("Code error: unexpected power off result type: {0}", powerOffResult.PowerOffResultType);
                    return new XmlResult
                               {
                                   Data = MachinePowerOffResultDto.CreateFailedPowerOffResult("unspecified"), 
                                   ContentType = "application/vnd.obrotro.machinepoweroff+xml"
                               };
            }
        }

        #endregion
    }
}
