using System.Configuration;

namespace Obrotro.DesktopAppliance.Config
{
    /// <summary>
    /// An endpoints document's url.
    /// </summary>
    public class Endpoints : ConfigurationElement
    {
        private const string UrlAttribute = "url";

        private string _url;

        /// <summary>
        /// The configured value, until it is set in memory.
        /// </summary>
        [ConfigurationProperty(UrlAttribute, IsRequired = false, DefaultValue = null)]
        public string Url
        {
            get { return _url ?? (_url = (string)base[UrlAttribute]); }
            set { _url = value; }
        }
    }
}
