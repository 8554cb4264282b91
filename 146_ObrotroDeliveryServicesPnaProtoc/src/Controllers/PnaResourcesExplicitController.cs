/*
 * Exposes the four PNA resource actions for clients that log on at an explicit prompt. Each action
 * is POST-only and limited to the prompt logon method. Each binds the request XML with a
 * protocol-specific model binder and the client address with ClientAddressModelBinder. It then
 * hands off to the shared base method with a factory that builds PnaResourcesLogic lazily. Only
 * Launch runs the gateway filter first, so GatewayState is filled only for that action.
 */
using System.Web;
using System.Web.Mvc;
using NFuseProtocol;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.ModelBinders;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
using WingCore = com.obrotro.wing.core;
using AppData1 = NFuseProtocol;
using MachineControlProtocol;
using PNAgentProtocol;
using static Obrotro.DeliveryServices.PnaProtocol.Resources.PnaErrorIds;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers
{
    /// <summary>
    /// Request validation is off so that posted XML bodies are not rejected by ASP.NET as dangerous
    /// input.
    /// </summary>
    [ValidateInput(false)]
    public class PnaResourcesExplicitController : BasePnaResourcesController, IPnaController
    {
        [CompatibleLogonMethods(LogonMethodValue.prompt)]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Enumerate([ModelBinder(typeof(NFuseProtocolXmlModelBinder))] TRequestAppData xmlMessage,
                        [ModelBinder(typeof(ClientAddressModelBinder))] string userHostAddress)
        {
            // The lambda captures the client address and defers building the logic until the base
            // method's try block.
            return Enumerate(xmlMessage, userHostAddress, () => GetLogic(userHostAddress));
        }

        [AcceptVerbs(HttpVerbs.Post)]
        [CompatibleLogonMethods(LogonMethodValue.prompt)]
        [PnaGatewayFilter]
        public ActionResult Launch([ModelBinder(typeof(PnaProtocolXmlModelBinder))] TPNAgentResourceRequest xmlMessage,
                        [ModelBinder(typeof(ClientAddressModelBinder))] string userHostAddress)
        {
            return Launch(xmlMessage, userHostAddress, () => GetLogic(userHostAddress));
        }

        [AcceptVerbs(HttpVerbs.Post)]
        [CompatibleLogonMethods(
                        LogonMethodValue.prompt)]
        public ActionResult DesktopControl([ModelBinder(typeof(MachineProtocolXmlModelBinder))] TRequestPowerOffMachine xmlMessage,
                            [ModelBinder(typeof(ClientAddressModelBinder))] string userHostAddress)
        {
            return DesktopControl(xmlMessage, userHostAddress, () => GetLogic(userHostAddress));
        }

        [CompatibleLogonMethods(
                        LogonMethodValue.prompt)]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Reconnect([ModelBinder(typeof(NFuseProtocolXmlModelBinder))] TRequestReconnectSessionData xmlMessage,
                        [ModelBinder(typeof(ClientAddressModelBinder))] string userHostAddress)
        {
            return Reconnect(xmlMessage, userHostAddress, () => GetLogic(userHostAddress));
        }

        private PnaResourcesLogic GetLogic(string detectedClientAddress)
        {
            // Passes no Windows identity and false, where the integrated controller passes
            // RequestUserIdentity and true.
            return new PnaResourcesLogic(ControllerContext, detectedClientAddress,null, false);
        }
    }
}
