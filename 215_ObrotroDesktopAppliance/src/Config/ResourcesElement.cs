using System.Configuration;

namespace Obrotro.DesktopAppliance.Config
{
    /// <summary>
    /// The resources service: whether the user picks among several desktops, and its url, which
    /// discovery sets.
    /// </summary>
    public class ResourcesElement : ConfigurationElement
    {
        private const string ShowMultiDesktopAttribute = "showMultiDesktop";
        private const string UrlAttribute = "url";

        private string _url;

        [ConfigurationProperty(ShowMultiDesktopAttribute, IsRequired = false, DefaultValue = false)]
        public bool ShowMultiDesktop
        {
            get { return (bool)base[ShowMultiDesktopAttribute]; }
        }

        [ConfigurationProperty(UrlAttribute, IsRequired = false, DefaultValue = null)]
        public string Url
        {
            get { return _url ?? (_url = (string)base[UrlAttribute]); }
            set { _url = value; }
        }
    }
}
