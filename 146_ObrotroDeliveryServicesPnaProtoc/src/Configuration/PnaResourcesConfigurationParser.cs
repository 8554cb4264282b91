using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration
{
    /// <summary>
    /// Reads the PNA resources section of the store's configuration.
    /// </summary>
    public class PnaResourcesConfigurationParser
    {
        private const string DefaultSectionName = "obrotro.deliveryservices/pnaProtocolResources";

        public PnaResourcesSection CreateConfiguration()
        {
            // A missing section and a section of another type fail the same way, naming the path.
            var pnaSection = ConfigurationUtil.GetSection(DefaultSectionName) as PnaResourcesSection;
            if (pnaSection == null)
            {
                throw new ConfigurationErrorsException(string.Format(Properties.Resources.InvalidSection, DefaultSectionName));
            }

            return pnaSection;
        }
    }
}
