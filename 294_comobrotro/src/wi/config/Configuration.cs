/*
 * Holds a site's loaded settings: version, site id, default locale, a raw settings map, per-farm
 * configs, farm groups and several policy objects. The abstract base's constructor creates each
 * policy object and the farm group map, and their private setters keep those instances. Version,
 * SiteId and Settings start null. ConfigurationException carries configuration errors, optionally
 * wrapping a cause.
 */
using com.obrotro.wing.config;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace com.obrotro.wi.config
{
    public abstract class Configuration
    {
        private List<MPSFarmConfig> mpsFarms = new List<MPSFarmConfig>();

        protected Configuration()
        {
            // Captures the UI culture current on the constructing thread. Later culture changes do
            // not alter it unless the property is set.
            DefaultLocale = CultureInfo.CurrentUICulture;
            AuthenticationConfiguration = new AuthenticationConfiguration();
            DiagnosticLoggerConfiguration = new DiagnosticLoggerConfiguration();
            DMZRoutingPolicy = new ConnectionRoutingPolicy();
            ClientProxyPolicy = new ClientProxyPolicy();
            GlobalConfig = new GlobalConfiguration();
            FarmGroups = new Dictionary<string, HashSet<string>>();
        }

    	public Dictionary<string, HashSet<string>> FarmGroups { get; private set; }

        public bool IsRoamingUserEnabled()
        {
            // Returns true exactly when the map holds at least one key, and false for an empty
            // map.
            return (FarmGroups.Count > 0); 
        }

        public string Version { get; set; }
        public CultureInfo DefaultLocale { get; set; }
        public string SiteId { get; set; }
        public Dictionary<string, string> Settings { get; set; }
        public GlobalConfiguration GlobalConfig { get; set; }

        public List<MPSFarmConfig> MPSFarmConfigs
        {
            get { return mpsFarms; }
            set
            {
                // Rejecting null keeps MPSFarmConfigs, which starts as an empty list, from ever
                // returning null.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                mpsFarms = value;
            }
        }

        public ConnectionRoutingPolicy DMZRoutingPolicy { get; private set; }
        public ClientProxyPolicy ClientProxyPolicy { get; private set; }
        public DiagnosticLoggerConfiguration DiagnosticLoggerConfiguration { get; private set; }
        public AuthenticationConfiguration AuthenticationConfiguration { get; private set; }
    }

    public class ConfigurationException : Exception
    {
        public ConfigurationException(string message) : base(message)
        {
        }

        public ConfigurationException(string message, Exception exception) : base(message, exception)
        {
        }
    }
}
