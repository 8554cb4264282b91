namespace Obrotro.DeliveryServices.Security.Tokens.Configuration
{
    using System.Configuration;

    /// <summary>
    /// An audience a token service's tokens may be presented to: &lt;add url="https://host:port/" /&gt;.
    /// </summary>
    public class AudienceElement : ConfigurationElement
    {
        private const string UrlPropertyName = "url";

        [ConfigurationProperty(UrlPropertyName, IsRequired = true, IsKey = true)]
        public string Url
        {
            get { return this[UrlPropertyName] as string; }
            set { this[UrlPropertyName] = value; }
        }
    }
}
