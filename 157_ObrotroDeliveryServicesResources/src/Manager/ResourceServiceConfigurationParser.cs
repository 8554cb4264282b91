using System;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Models;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Manager
{
    /// <summary>
    /// A parser to read resources services configuration settings.
    /// </summary>
    public class ResourceServiceConfigurationParser
        : AbstractBaseConfigurationParser<ResourcesServiceSection>
    {
        /// <summary>
        /// The default section name
        /// </summary>
        public static readonly String DefaultSectionName = "obrotro.deliveryservices/resourcesService";

        public ResourceServiceConfigurationParser()
            : base(DefaultSectionName)
        {
            
        }

        public ResourcesServiceSection Create()
        {
            // The raw section is returned unchanged; a missing or mistyped section throws in the
            // base lookup.
            return GetConfigurationSection();
        }
    }
}
