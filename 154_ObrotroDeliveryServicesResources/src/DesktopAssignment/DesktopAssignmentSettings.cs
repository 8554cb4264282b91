/*
 * Holds a client's name and address as two settable strings.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.DesktopAssignment
{
    public class DesktopAssignmentSettings
    {
        public string ClientName { get; set; }
        public string ClientAddress { get; set; }
    }
}
