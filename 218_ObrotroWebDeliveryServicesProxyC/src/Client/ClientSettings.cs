using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Xml;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    /// <summary>
    /// Configuration element
    /// </summary>
    public class ClientSettings : System.Configuration.ConfigurationElement
    {
        private const string AuthManagerAttribute = "authManager";
        private const string PrePopulatedCredentialsAttribute = "prePopulatedCredentials";
        private const string StoreProxyAttribute = "storeProxy";
        private const string PluginAssistantAttribute = "pluginAssistant";
        private const string UserInterfaceAttribute = "userInterface";

        /// <summary>
        /// Cache for the Xml property. Stays null until Xml is first read.
        /// </summary>
        private string ClientSettingsXML
        {
            get;
            set;
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(AuthManagerAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public AuthManager AuthManager
        {
            get { return (AuthManager)base[AuthManagerAttribute]; }
            set { base[AuthManagerAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(PrePopulatedCredentialsAttribute, IsRequired = false)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public PrePopulatedCredentials PrePopulatedCredentials
        {
            get { return (PrePopulatedCredentials)base[PrePopulatedCredentialsAttribute]; }
            set { base[PrePopulatedCredentialsAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(StoreProxyAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public StoreProxy StoreProxy
        {
            get { return (StoreProxy)base[StoreProxyAttribute]; }
            set { base[StoreProxyAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(PluginAssistantAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public PluginAssistant PluginAssistant
        {
            get { return (PluginAssistant)base[PluginAssistantAttribute]; }
            set { base[PluginAssistantAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(UserInterfaceAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public UserInterface UserInterface
        {
            get { return (UserInterface)base[UserInterfaceAttribute]; }
            set { base[UserInterfaceAttribute] = value; }
        }

        public string Xml
        {
            get
            {                
                // Returns the cached text. Property changes made after the first read are not
                // reflected.
                if (ClientSettingsXML != null)
                {
                    return ClientSettingsXML;
                }
                // 1000 is only the builder's starting capacity, so longer output still fits.
                var output = new StringBuilder(1000);
                // XmlWriter.Create with default settings writes an XML declaration at the start of
                // the text.
                var writter = XmlWriter.Create(output);

                writter.WriteStartElement("clientSettings");
                // Writes this element's attributes and children inside the clientSettings wrapper.
                // false means collection keys are not serialized on their own.
                this.SerializeElement(writter, false);
                writter.WriteEndElement();
                // Close flushes the writer into the builder, so the text is only complete after
                // this call.
                writter.Close();

                ClientSettingsXML = output.ToString();

                return ClientSettingsXML;
            }
        }
    }
}
