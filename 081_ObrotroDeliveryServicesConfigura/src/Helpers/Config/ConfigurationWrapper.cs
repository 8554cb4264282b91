/*
 * Puts a System.Configuration.Configuration behind IConfiguration. Section and section-group
 * access passes straight through to it. Save writes only modified settings, retries failed writes
 * after a short delay, and flags ConfigurationLevel as modified once a write succeeds.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Web.Configuration;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Settings;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config
{
    public class ConfigurationWrapper : IConfiguration
    {
        /// <summary>
        /// Never null, because the constructor rejects a null config.
        /// </summary>
        private readonly System.Configuration.Configuration configuration;

        // the number of times to retry a save in the event of a file IO error
        private const int SaveRetries = 5;
        
        // the time (in milliseconds) to wait when retrying a save.
        private const int RetryDelay = 200;  

        public ConfigurationWrapper(System.Configuration.Configuration config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            configuration = config;
        }        

        #region IConfiguration Members

        public ConfigurationSectionCollection Sections
        {
            get { return configuration.Sections; }
        }

        public ConfigurationSectionGroupCollection SectionGroups
        {
            get { return configuration.SectionGroups; }
        }

        public ConfigurationSection GetSection(string sectionName)
        {
            return configuration.GetSection(sectionName);
        }

        public ConfigurationSectionGroup GetSectionGroup(string sectionGroupName)
        {
            return configuration.GetSectionGroup(sectionGroupName);
        }

        public void Save()
        {
            // With SaveRetries at 5, failures occur at retry values 5, 4, 3, 2, 1 and 0. That
            // gives up to six attempts and five 200 ms waits before the last exception is
            // rethrown.
            int retry = SaveRetries;

            while (retry >= 0)
            {
                try
                {
                    configuration.Save(ConfigurationSaveMode.Modified);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format("[ConfigurationWrapper::Save] Exception saving configuration {0}", ex));
                    // The post-decrement tests the old value, so a failure at 0 leaves no retries
                    // and rethrows the original exception.
                    if (retry-- > 0)
                    {
                        // save threw due to concurrency issue, probably shared file usage.  Wait a while and try again
                        Trace.WriteLine("[ConfigurationWrapper::Save] Retrying after delay");
                        Thread.Sleep(RetryDelay);
                    }
                    else
                    {
                        Trace.WriteLine("[ConfigurationWrapper::Save] No retries remaining, rethrowing");
                        throw;
                    }

                    continue;
                }
                // Reached only when Save returned without throwing; failures loop back through
                // continue.
                break;
            }

            // Runs only after a successful write, because the final failure rethrows before
            // reaching it.
            ConfigurationLevel.SetModified();

        }

        #endregion
    }
}
