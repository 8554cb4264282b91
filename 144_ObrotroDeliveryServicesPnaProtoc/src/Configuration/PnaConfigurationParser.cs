/*
 * Loads the redirect configuration section by name and returns it as a PnaRedirectSection. Create
 * uses SectionName when it is set and otherwise a fixed default name. It throws
 * ConfigurationErrorsException when no usable section comes back.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Redirect.Configuration
{
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Helpers;

    public class PnaConfigurationParser
    {
        private const string DefaultSectionName = "obrotro.deliveryservices/pnaRedirect";

        public string SectionName { get; set; }

        public PnaRedirectSection Create()
        {
            // A null SectionName and an empty one both select the default, so callers need not set
            // it.
            string sectionName = string.IsNullOrEmpty(this.SectionName) ? DefaultSectionName : this.SectionName;
            
            return GetConfigurationSection(sectionName);
        }

        private static PnaRedirectSection GetConfigurationSection(string sectionName)
        {
            ConfigurationSection section = ConfigurationUtil.GetSection(sectionName);

            PnaRedirectSection redirectSection = section as PnaRedirectSection;

            // The as-cast yields null both when no section is returned and when the section has
            // another type, so both cases throw with the section name in the message.
            if (redirectSection == null)
            {
                throw new ConfigurationErrorsException(PnaRedirectLocaliser.GetInvalidSectionMessage(sectionName));
            }

            return redirectSection;
        }
    }
}
