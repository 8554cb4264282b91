using System.Configuration;

namespace Obrotro.DesktopAppliance.Config
{
    /// <summary>
    /// Sign-in with a user name and password through the explicit forms protocol.
    /// </summary>
    public class ExplicitFormsElement : ConfigurationElement
    {
        private const string EnabledAttribute = "enabled";

        [ConfigurationProperty(EnabledAttribute, IsRequired = false, DefaultValue = true)]
        public bool Enabled
        {
            get { return (bool)base[EnabledAttribute]; }
        }
    }
}
