/*
 * Declares four PNA protocol actions: enumerating resources, launching a resource, powering off a
 * machine and reconnecting sessions. Each takes a deserialized protocol request and the caller's
 * host address, and returns an MVC result.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers
{
    using System.Security.Principal;
    using System.Web;
    using System.Web.Mvc;
    using com.obrotro.wing.types;

    using System.Xml.Serialization;
    using System.Web.Mvc.Async;

    public interface IPnaController
    {
        ActionResult Enumerate(NFuseProtocol.TRequestAppData xmlMessage, string userHostAddress);
        ActionResult Launch(PNAgentProtocol.TPNAgentResourceRequest xmlMessage, string userHostAddress);
        ActionResult DesktopControl(MachineControlProtocol.TRequestPowerOffMachine xmlMessage, string userHostAddress);
        ActionResult Reconnect(NFuseProtocol.TRequestReconnectSessionData xmlMessage, string userHostAddress);
    }
}
