using System;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.GenericApplications.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Manager;

namespace Obrotro.DeliveryServices.GenericApplications
{
    /// <summary>
    /// Manages access to Generic Applications configurations.
    /// </summary>
    public static class GenericApplicationsManager
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// The default configuration section name for Generic Applications
        /// </summary>
        public static readonly string DefaultSectionName = "obrotro.deliveryservices/genericApplications";

        /// <summary>
        /// Get Generic Applications configuration from the <see cref="DefaultSectionName"/> configuration section.
        /// </summary>
        /// <returns>Generic Applications configuration built from configuration file.</returns>
        /// <exception cref="ConfigurationException">if no section is found for path, or if the config section
        /// is not an instance of <see cref="GenericApplicationsSection"/>.</exception>
        public static GenericApplicationsSection GetConfiguration()
        {
            // Delegates with the fixed default name, so the same errors apply as when the name is
            // passed explicitly.
            return GetConfiguration(DefaultSectionName);
        }

        /// <summary>
        /// Get Generic Applications configuration from the config section defined by <paramref name="sectionName"/>.
        /// </summary>
        /// <param name="sectionName">The path of the config section to retrieve or build.</param>
        /// <returns>Generic Applications configuration built from configuration file.</returns>
        /// <exception cref="ArgumentNullException">if <paramref name="sectionName"/> is null.</exception>
        /// <exception cref="ConfigurationException">if no section is found for path, or if the config section
        /// is not an instance of <see cref="GenericApplicationsSection"/>.</exception>
        public static GenericApplicationsSection GetConfiguration(string sectionName)
        {
            // Only null is rejected here; an empty or unknown name reaches the configuration
            // system and comes back as a missing or invalid section.
            if (sectionName == null)
            {
                throw new ArgumentNullException("sectionName");
            }

            // The try/catch is here because the GetSection below maybe the first call to the configuration system,
            // that's when the validation occurs.
            System.Configuration.ConfigurationElement element;
            try
            {
                // Configuration validation errors surface on the first access, so this call is
                // where a malformed section throws.
                element = ConfigurationUtil.GetSection(sectionName);
            }
            catch (System.Configuration.ConfigurationErrorsException ex)
            {
                Tracer.WriteError("Reading failed for section '{0}' : {1}", sectionName, ex);
                GenericApplicationsLogger.LogInvalidConfigurationError(sectionName, ex);
                // The original exception is logged and traced but not wrapped; callers only see a
                // ConfigurationException naming the section.
                throw ConfigurationExceptionFactory.ExceptionForInvalidElement(null, sectionName);
            }

            // A null element means the section is not declared at all, which is reported
            // separately from a malformed one.
            if (element == null)
            {
                Tracer.WriteError("Create, no section found with path '{0}'", sectionName);
                GenericApplicationsLogger.LogMissingConfigurationError(sectionName, null);
                throw ConfigurationExceptionFactory.ExceptionForMissingElement(sectionName);
            }

            // A section registered under this name with a different handler type is treated as
            // invalid rather than cast blindly.
            var config = element as GenericApplicationsSection;
            if (config == null)
            {
                string elementDescription = ElementTraceUtil.ElementDescription(element);
                Tracer.WriteError("Create, wrong type of section found with path '{0}': {1}",
                    sectionName, elementDescription);
                GenericApplicationsLogger.LogInvalidConfigurationError(sectionName, null);
                throw ConfigurationExceptionFactory.ExceptionForInvalidElement(element, sectionName);
            }

            return config;
        }
    }
}
