/*
 * Turns the four PNA resource requests into HTTP results: enumerate, launch, desktop control and
 * session reconnect. Each request's parsed message goes to a PnaResourcesLogic that is built on
 * demand from a factory the caller supplies. Every action follows the same path. A null message
 * yields the generic error result. Otherwise the logic is created and called inside a try, and its
 * string output is wrapped as pre-serialized XML. A PnaResourcesException becomes an error result
 * with its own error id. Any other exception is traced, logged with the request and answered with
 * a default error result. GatewayState is the slot a gateway filter fills before Launch runs.
 */
using System;
using System.Text;
using System.Web.Mvc;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects;
using MachineControlProtocol;
using PNAgentProtocol;
using NFuseProtocol;
using static Obrotro.DeliveryServices.PnaProtocol.Resources.PnaErrorIds;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers
{
    public abstract class BasePnaResourcesController : Controller, IGatewayStateHolder
    {
        private static readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// Set from outside through IGatewayStateHolder; the gateway filter sets it to null when no
        /// gateway handler is registered.
        /// </summary>
        public GatewayState GatewayState { get; set; }

        protected ActionResult Enumerate(TRequestAppData xmlMessage, string userHostAddress,
            Func<PnaResourcesLogic> logicCreator)
        {
            #region check parameters

            // A null message means the model binder produced nothing, so the logic is never
            // created and the client gets the generic error id.
            if (xmlMessage == null)
                return new PnaErrorResult { ErrorId = CharlotteError };

            #endregion
            try
            {
                // The factory runs inside the try, so a failure while building the logic is also
                // turned into an error result.
                var logic = logicCreator();
                string response = logic.Enumerate(xmlMessage);
                // This goes straight to PreSerializedXmlActionResult, so content type and encoding
                // are that class's defaults rather than the text/xml and UTF-8 that PnaContent
                // sets for the other actions.
                return new PreSerializedXmlActionResult(response);
            }
            catch (PnaResourcesException e)
            {
                tracer.WriteError("PnaResourcesController: PnaResourcesException from enumerate {0}", e);
                // Only the error id is carried over here; the other three actions also copy the
                // exception's additional headers.
                var errorResult = new PnaErrorResult { ErrorId = e.ErrorId };
                return errorResult;
            }
            catch (Exception e)
            {
                tracer.WriteError("PnaResourcesController: Exception from enumerate {0}", e);
                PnaResourcesLogger.EnumerateError(e, xmlMessage);
                // No ErrorId is set, so the client gets PnaErrorResult's default id, while the
                // exception details go only to the trace and PnaResourcesLogger.
                var errorResult = new PnaErrorResult();
                return errorResult;
            }
        }

        protected ActionResult Launch(TPNAgentResourceRequest xmlMessage, string userHostAddress, Func<PnaResourcesLogic> logicCreator)
        {
            #region check parameters

            if (xmlMessage == null)
                return new PnaErrorResult {ErrorId = CharlotteError};

            #endregion
            try
            {
                var logic = logicCreator();
                var launchDirectives = logic.GetLaunchDirectives(xmlMessage);
                // Launch uses the content type the logic chose for its directives instead of the
                // text/xml default.
                return PnaContent(launchDirectives.Directives, launchDirectives.ContentType);
            }
            catch (PnaResourcesException e)
            {
                tracer.WriteError("PnaResourcesController: PnaResourcesException from launch {0}", e);
                var errorResult = new PnaErrorResult {ErrorId = e.ErrorId};
                // AddAll copies the exception's extra headers onto the error response, so they
                // reach the client along with the id.
                errorResult.AdditionalHeaders.AddAll(e.AdditionalHeaders);
                return errorResult;
            }
            catch (Exception e)
            {
                tracer.WriteError("PnaResourcesController: Exception from launch {0}", e);
                PnaResourcesLogger.LaunchError(e, xmlMessage);
                var errorResult = new PnaErrorResult();
                return errorResult;
            }
        }

        protected ActionResult DesktopControl(TRequestPowerOffMachine xmlMessage, string userHostAddress, Func<PnaResourcesLogic> logicCreator)
        {
            #region check parameters

            if (xmlMessage == null)
                return new PnaErrorResult { ErrorId = CharlotteError };

            #endregion
            try
            {
                var logic = logicCreator();
                string response = logic.DesktopControl(xmlMessage);
                return PnaContent(response);
            }
            catch (PnaResourcesException e)
            {
                tracer.WriteError("PnaResourcesController: PnaResourcesException from desktop control {0}", e);
                var errorResult = new PnaErrorResult { ErrorId = e.ErrorId };
                errorResult.AdditionalHeaders.AddAll(e.AdditionalHeaders);
                return errorResult;
            }
            catch (Exception e)
            {
                tracer.WriteError("PnaResourcesController: Exception from desktop control {0}", e);
                PnaResourcesLogger.DesktopControlError(e, xmlMessage);
                var errorResult = new PnaErrorResult();
                return errorResult;
            }
        }

        protected ActionResult Reconnect(TRequestReconnectSessionData xmlMessage, string userHostAddress,
            Func<PnaResourcesLogic> logicCreator)
        {
            #region check parameters

            if (xmlMessage == null)
                return new PnaErrorResult { ErrorId = CharlotteError };

            #endregion
            try
            {
                var logic = logicCreator();
                string response = logic.SessionReconnect(xmlMessage);
                return PnaContent(response);
            }
            catch (PnaResourcesException e)
            {
                tracer.WriteError("PnaResourcesController: PnaResourcesException from session reconnect {0}", e);
                var errorResult = new PnaErrorResult {ErrorId = e.ErrorId};
                errorResult.AdditionalHeaders.AddAll(e.AdditionalHeaders);
                return errorResult;
            }
            catch (Exception e)
            {
                tracer.WriteError("PnaResourcesController: Exception from session reconnect {0}", e);
                PnaResourcesLogger.SessionReconnectError(e, xmlMessage);
                var errorResult = new PnaErrorResult();
                return errorResult;
            }
        }

        /// <summary>
        /// Wraps text that is already serialized and always sets UTF-8 as the encoding;
        /// DesktopControl and Reconnect pass no type and so get text/xml.
        /// </summary>
        private ActionResult PnaContent(string content, string contentType = "text/xml")
        {
            var result = new PreSerializedXmlActionResult(content);
            result.ContentType = contentType;
            result.ContentEncoding = Encoding.UTF8;

            return result;
        }
    }
}
