/*
 * Pairs a template name with a default client type.
 */
using com.obrotro.wing.types;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    public class IcaLaunchDefaultsConfiguration
    {
        public string TemplateName { get; set; }
        public ClientType ClientType { get; set; }
    }
}
