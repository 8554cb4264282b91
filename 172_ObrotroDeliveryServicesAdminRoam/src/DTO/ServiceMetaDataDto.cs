/*
 * Holds a service's plugin names, trust settings and name-value properties; trust and simple
 * settings are small classes of a name and a value.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    public class ServiceMetaDataDto
    {
        /// <summary>
        /// All three lists start empty rather than null, so callers can add to them or enumerate
        /// them without checking first.
        /// </summary>
        public ServiceMetaDataDto()
        {
            Plugins = new List<string>();
            TrustSettings = new List<TrustSettingDto>();
            SimpleProperties = new List<SimplePropertyDto>();
        }

        public List<string> Plugins { get; set; }
        public List<TrustSettingDto> TrustSettings { get; set; }
        public List<SimplePropertyDto> SimpleProperties { get; set; }
    }

    public class TrustSettingDto
    {
        public string Name { get; set; }
        public TrustValueDto Value { get; set; }
    }

    public class SimplePropertyDto
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
