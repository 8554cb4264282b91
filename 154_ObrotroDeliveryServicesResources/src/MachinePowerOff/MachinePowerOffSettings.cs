/*
 * Holds a client's name and address as two settable strings.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.MachinePowerOff
{
    public class MachinePowerOffSettings
    {
        public string ClientName { get; set; }
        public string ClientAddress { get; set; }
    }
}
