/*
 * Groups three settable URL strings for listing available sessions, disconnecting one and logging
 * one off.
 */
namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class SessionsService
    {
        public string ListAvailableSessionsUrl { get; set; }

        public string DisconnectSessionUrl { get; set; }

        public string LogoffSessionUrl { get; set; }
    }
}
