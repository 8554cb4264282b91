/*
 * Reads an endpoint's throttling limits as three optional integers. ThrottlingSettings hands them
 * to ThrottlingSettings.BuildThrottlingSettings, and ServiceHostExtensions.ApplyThrottling applies
 * the result to a host.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// &lt;throttling maxConcurrentCalls= maxConcurrentInstances= maxConcurrentSessions=/&gt;; a value
    /// below one keeps WCF's own limit.
    /// </summary>
    public class ThrottlingElement : ConfigurationElement
    {
        private const string MaxConcurrentCallsPropertyName = "maxConcurrentCalls";

        private const string MaxConcurrentInstancesPropertyName = "maxConcurrentInstances";

        private const string MaxConcurrentSessionsPropertyName = "maxConcurrentSessions";

        /// <summary>
        /// An omitted attribute reads as 0. Thus &lt;throttling maxConcurrentCalls="32"/&gt; gives
        /// calls 32, while instances and sessions stay at 0 and keep WCF's limits.
        /// </summary>
        [ConfigurationProperty(MaxConcurrentCallsPropertyName, IsRequired = false, DefaultValue = 0)]
        public int MaxConcurrentCalls
        {
            get { return (int)this[MaxConcurrentCallsPropertyName]; }
            set { this[MaxConcurrentCallsPropertyName] = value; }
        }

        [ConfigurationProperty(MaxConcurrentInstancesPropertyName, IsRequired = false, DefaultValue = 0)]
        public int MaxConcurrentInstances
        {
            get { return (int)this[MaxConcurrentInstancesPropertyName]; }
            set { this[MaxConcurrentInstancesPropertyName] = value; }
        }

        [ConfigurationProperty(MaxConcurrentSessionsPropertyName, IsRequired = false, DefaultValue = 0)]
        public int MaxConcurrentSessions
        {
            get { return (int)this[MaxConcurrentSessionsPropertyName]; }
            set { this[MaxConcurrentSessionsPropertyName] = value; }
        }

        public ThrottlingSettings ThrottlingSettings
        {
            // A new ThrottlingSettings is built on each read, from the raw values including zeros.
            // ApplyThrottling then sets only the limits that carry a value.
            get { return ThrottlingSettings.BuildThrottlingSettings(MaxConcurrentCalls, MaxConcurrentInstances, MaxConcurrentSessions); }
        }
    }
}
