/*
 * Reads a route's PNA resource settings from a configuration section built on RouteSection, one
 * attribute per property, each name held in a constant. The password-change policy and method are
 * stored as strings and turned into enums on demand by their Get methods, which share ParseEnum.
 * The logon method and Kerberos flag are typed directly, and the password-change URL may be left
 * out.
 */
using System;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Web.Route.Configuration;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration
{
    public class PnaResourcesSection : RouteSection
    {
        /// <summary>
        /// These strings are the attribute names in the configuration markup; each property indexes
        /// the section by its constant, so renaming one changes the markup that is read.
        /// </summary>
        const string changePasswordUrlAttribute = "changePasswordUrl";
        const string changePasswordAllowedAttribute = "changePasswordAllowed";
        const string changePasswordMethodAttribute = "changePasswordMethod";
        const string logonMethodAttribute = "logonMethod";
        const string kerberosEnabledAttribute = "kerberosEnabled";

        [System.Configuration.ConfigurationProperty(changePasswordAllowedAttribute, IsRequired = true, DefaultValue = "Never")]
        [EnumValidator(typeof(ChangePasswordAllowedValue))]
        public string ChangePasswordAllowed
        {
            get { return (string)this[changePasswordAllowedAttribute]; }
            set { this[changePasswordAllowedAttribute] = value; }
        }
        /// <summary>
        /// Returns Never when the stored text is empty or is not a member name of
        /// ChangePasswordAllowedValue.
        /// </summary>
        public ChangePasswordAllowedValue GetChangePasswordAllowedValue()
        {
            return ParseEnum(ChangePasswordAllowed, ChangePasswordAllowedValue.Never);
        }

        [System.Configuration.ConfigurationProperty(logonMethodAttribute, IsRequired = true, DefaultValue = LogonMethodValue.prompt)]
        public LogonMethodValue LogonMethod
        {
            get { return (LogonMethodValue)this[logonMethodAttribute]; }
            set { this[logonMethodAttribute] = value; }
        }

        [System.Configuration.ConfigurationProperty(kerberosEnabledAttribute, IsRequired = true, DefaultValue = false)]
        public bool KerberosEnabled
        {
            get { return (bool)this[kerberosEnabledAttribute]; }
            set { this[kerberosEnabledAttribute] = value; }
        }

        [System.Configuration.ConfigurationProperty(changePasswordMethodAttribute, IsRequired = true, DefaultValue = "DirectOnly")]
        [EnumValidator(typeof(ChangePasswordMethodValue))]
        public string ChangePasswordMethod
        {
            get { return (string)this[changePasswordMethodAttribute]; }
            set { this[changePasswordMethodAttribute] = value; }
        }
        public ChangePasswordMethodValue GetChangePasswordMethodValue()
        {
            return ParseEnum(ChangePasswordMethod, ChangePasswordMethodValue.DirectOnly);
        }

        [UriValidator(new string[] { "http", "https" }, AllowMissing = true)]
        [System.Configuration.ConfigurationProperty(changePasswordUrlAttribute, IsRequired = false)]
        public string ChangePasswordUrl
        {
            get { return this[changePasswordUrlAttribute] as string; }
            set { this[changePasswordUrlAttribute] = value; }
        }

        /// <summary>
        /// Returns the default when the value is null or empty, or when Enum.Parse throws
        /// ArgumentException.
        /// </summary>
        private static TEnum ParseEnum<TEnum>(string value, TEnum defaultValue)
        {
            if (String.IsNullOrEmpty(value)) return defaultValue;
            try
            {
                // Matching is case-sensitive because ignoreCase is false, so "expiredOnly" falls
                // back to the default. A numeric string such as "1" still parses, giving
                // ExpiredOnly.
                return (TEnum)Enum.Parse(typeof(TEnum), value, false);
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
        }
    }

    public enum ChangePasswordMethodValue
    {
        DirectOnly,
        Proxy,
        DirectWithFallback
    }
    public enum LogonMethodValue
    {
        /// <summary>
        /// Member names are lowercase, so configured values must use these exact spellings.
        /// </summary>
        prompt,
        sson,
        smartcard_sson
    }
    public enum ChangePasswordAllowedValue
    {
        Never,
        ExpiredOnly
    }
}
