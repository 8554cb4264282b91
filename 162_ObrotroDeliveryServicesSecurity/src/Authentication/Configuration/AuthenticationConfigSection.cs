using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Security.Authentication.Configuration
{
    /// <summary>
    /// Configuration Section for Obrotro Authentication Elements.
    /// </summary>
    /// <include file='IncludeComments.xml' path='AuthenticationConfigurationElementDocumentation/AuthenticationConfigurationElementComments/*' />
    /// <include file='IncludeComments.xml' path='AuthenticationConfigurationElementDocumentation/CodeExamples/*' />
    public class AuthenticationConfigSection : ConfigurationSection
    {
        /// <summary>
        /// The logging attribute name
        /// </summary>
        public const string LoggingLevelAttribute = "logging";

        /// <summary>
        /// The hide account errors attribute name
        /// </summary>
        public const string HideAccountErrorsAttribute = "hideAccountErrors";

        /// <summary>
        /// The loggin level None attribute name
        /// </summary>
        public const string LoggingLevelNone = "None";
        /// <summary>
        /// The loggin level Failures attribute name
        /// </summary>
        public const string LoggingLevelFailures = "Failures";
        /// <summary>
        /// The loggin level all attribute name
        /// </summary>
        public const string LoggingLevelAll = "All";

        /// <summary>
        /// Built once on first read of AuthenticationSettings and then reused, so later changes to
        /// LoggingLevel or HideAccountErrors on this instance are not reflected in it.
        /// </summary>
        private AuthenticationSettings authenticationSettings;

        /// <summary>
        /// The optional attribute (if present) specifies the level of logging for the 
        /// credential validator. Authentication logging is disabled by default.
        /// </summary>
        [AllowedStringsValidator(new[] { LoggingLevelNone, LoggingLevelFailures, LoggingLevelAll }, CaseSensitive = false)]
        [ConfigurationProperty(LoggingLevelAttribute, IsRequired = false, DefaultValue=LoggingLevelNone)]
        public string LoggingLevel
        {
            get { return (string)base[LoggingLevelAttribute]; }
            set { base[LoggingLevelAttribute] = value; }
        }

        /// <summary>
        /// The optional attribute (if present) specifies whether known Active Directory errors due to the hosting account
        /// cannot be used for Pass-Through Authentication (or obtaining remote tokens).
        /// </summary>
        [ConfigurationProperty(HideAccountErrorsAttribute, IsRequired=false, DefaultValue=false)]
        public bool HideAccountErrors
        {
            get { return (bool)base[HideAccountErrorsAttribute]; }
            set { base[HideAccountErrorsAttribute] = value; }
        }

        /// <summary>
        /// Returning false lets the section's properties be set at run time instead of throwing on
        /// write.
        /// </summary>
        public override bool IsReadOnly()
        {
            return false;
        }

        /// <summary>
        /// Lazily builds the settings object from the configured attributes on first access.
        /// </summary>
        public AuthenticationSettings AuthenticationSettings
        {
            get
            {
                return 
                    authenticationSettings 
                    ??
                    (authenticationSettings = new AuthenticationSettings() 
                                                  { 
                                                      LoggingLevel = GetLoggingLevel(),
                                                      HideAccountErrors = HideAccountErrors
                                                  });
            }
        }

        #region Internal logic

        /// <summary>
        /// Get the logging level configured in the authentication configuration. Since it has already been
        /// validated, we know it is valid.
        /// </summary>
        /// <returns></returns>
        private AuthenticationSettings.LogLevel GetLoggingLevel()
        {
            // Enum.Parse here ignores case, as the validator does, so "all" passes
            // validation and parses to the matching LogLevel member.
            return (AuthenticationSettings.LogLevel)Enum.Parse(typeof(AuthenticationSettings.LogLevel), LoggingLevel, true);
        }

        /// <summary>
        /// Gets the authentication section.
        /// </summary>
        /// <param name="sectionName">Name of the section.</param>
        public static AuthenticationConfigSection GetSection(string sectionName)
        {
            // Returns null when the section is absent or is declared with another type.
            return ConfigurationManager.GetSection(sectionName) as AuthenticationConfigSection;
        }

        #endregion
    }
}
