/*
 * Offers the same four actions as the explicit controller, for single sign-on clients
 * authenticated by integrated Windows authentication. Each action is limited to the sson logon
 * method and also needs the local integrated-auth attribute. RequestUserIdentity is passed into
 * PnaResourcesLogic with a true flag, where the explicit controller passes null and false. The
 * attribute order differs between methods, but each has the same set, and Launch adds the gateway
 * filter.
 */
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using NFuseProtocol;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.ModelBinders;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
using MachineControlProtocol;
using PNAgentProtocol;
using static Obrotro.DeliveryServices.PnaProtocol.Resources.PnaErrorIds;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers
{
    [ValidateInput(false)]
    public class PnaResourcesIntegratedController : BasePnaResourcesController, IPnaController, IIntegratedWindowsAuthenticationConsumer
    {
        /// <summary>
        /// This nested subclass only hands the base attribute this assembly's tracer, since
        /// attribute arguments must be constants and cannot supply a Tracer instance.
        /// </summary>
        private class LocalIntegratedWindowsAuthenticationRequiredAttribute : IntegratedWindowsAuthenticationRequiredAttribute
        {
            public LocalIntegratedWindowsAuthenticationRequiredAttribute() : base(TraceHelper.Tracer)
            {
            }
        }

        [LocalIntegratedWindowsAuthenticationRequired]
        [AcceptVerbs(HttpVerbs.Post)]
        [CompatibleLogonMethods(LogonMethodValue.sson)]
        public ActionResult Enumerate([ModelBinder(typeof(NFuseProtocolXmlModelBinder))] TRequestAppData xmlMessage, [ModelBinder(typeof(ClientAddressModelBinder))] string userHostAddress)
        {
            return Enumerate(xmlMessage, userHostAddress, () => GetLogic(userHostAddress));
        }

        [CompatibleLogonMethods(LogonMethodValue.sson)]
        [PnaGatewayFilter]
        [AcceptVerbs(HttpVerbs.Post)]
        [LocalIntegratedWindowsAuthenticationRequired]
        public ActionResult Launch([ModelBinder(typeof(PnaProtocolXmlModelBinder))] TPNAgentResourceRequest xmlMessage,
                        [ModelBinder(typeof(ClientAddressModelBinder))] string userHostAddress)
        {
             return Launch(xmlMessage, userHostAddress, () => GetLogic(userHostAddress));
        }

        [CompatibleLogonMethods(LogonMethodValue.sson)]
        [LocalIntegratedWindowsAuthenticationRequired]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult DesktopControl([ModelBinder(typeof(MachineProtocolXmlModelBinder))] TRequestPowerOffMachine xmlMessage,
                            [ModelBinder(typeof(ClientAddressModelBinder))] string userHostAddress)
        {
            return DesktopControl(xmlMessage, userHostAddress, () => GetLogic(userHostAddress));
        }

        [AcceptVerbs(HttpVerbs.Post)]
        [CompatibleLogonMethods(LogonMethodValue.sson)]
        [LocalIntegratedWindowsAuthenticationRequired]
        public ActionResult Reconnect([ModelBinder(typeof(NFuseProtocolXmlModelBinder))] TRequestReconnectSessionData xmlMessage,
                        [ModelBinder(typeof(ClientAddressModelBinder))] string userHostAddress)
        {
            return Reconnect(xmlMessage, userHostAddress, () => GetLogic(userHostAddress));
        }

        /// <summary>
        /// Read only when GetLogic runs inside the base action, so it must be assigned before the
        /// action body executes; if nothing assigns it, null is passed.
        /// </summary>
        public WindowsIdentity RequestUserIdentity { get; set; }

        private PnaResourcesLogic GetLogic(string detectedClientAddress)
        {
            return new PnaResourcesLogic(ControllerContext, detectedClientAddress, RequestUserIdentity, true);
        }
    }
}
