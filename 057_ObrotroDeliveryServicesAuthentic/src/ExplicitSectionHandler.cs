using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration
{
    /// <summary>
    /// Enum representing the possible custom values for the AllowUserPasswordChange Setting.
    /// </summary>
    public enum AllowPasswordChangeValue { Always, Never, ExpiredOnly, OnlyWhenPasswordExpired = ExpiredOnly, Allow = Always, Partial = Always }

    /// <summary>
    /// Enum representing the possible custom values for the PasswordExpiryWarning Setting.
    /// </summary>
    public enum PasswordExpiryWarningValue { Never, Windows, Custom, DoNotWarnOfExpiredPassword = Never, WarnOfExpiredPasswordForDaysSettingOnly = Custom }

    /// <summary>
    /// Configuration section for the Explicit settings.
    /// </summary>
    public class ExplicitSectionHandler : ConfigurationSection
    {
        /// <summary>
        /// Each of these strings must equal an AllowPasswordChangeValue member name, because
        /// GetAllowPasswordChangeValue converts the value with Enum.Parse. If you rename a constant
        /// or a member, change both.
        /// </summary>
        public const string AllowPasswordChangeAlways = "Always";
        public const string AllowPasswordChangeExpiredOnly = "ExpiredOnly";
        public const string AllowPasswordChangeExpiredNever = "Never";

        /// <summary>
        /// Each of these strings must equal a PasswordExpiryWarningValue member name, because
        /// GetPasswordExpiryWarningValue converts the value with Enum.Parse.
        /// </summary>
        public const string PasswordExpiryWarningNever = "Never";
        public const string PasswordExpiryWarningWindows = "Windows";
        public const string PasswordExpiryWarningCustom = "Custom";

        public const string SettingsGroupCollectionName = "";

        public const string AuthenticatorPropertyName = "authenticator";
        public const string HideDomainFieldAttribute = "hideDomainField";
        public const string AllowUserPwdChangeAttribute = "allowUserPasswordChange";
        public const string ShowPwdExpiryWarningAttribute = "showPasswordExpiryWarning";
        public const string PwdExpiryWarningPeriodAttribute = "passwordExpiryWarningPeriod";
        public const string DomainSelectionAttribute = "domainSelection";
        public const string RequireSecurityIdsAttribute = "requireAccountSIDs";
        public const string AllowZeroLengthPasswordAttribute = "allowZeroLengthPassword";

        /// <summary>
        /// Internal settings read from configuration.
        /// </summary>
        private ExplicitSettings internalExplicitSettings;

        /// <summary>
        /// The attribute is required, so the section fails to load when it is absent, even though a
        /// default value is declared.
        /// </summary>
        [ConfigurationProperty(AuthenticatorPropertyName, IsRequired = true, DefaultValue = "defaultAuthenticator")]
        public string AuthenticatorName
        {
            get { return this[AuthenticatorPropertyName] as string; }
            set { this[AuthenticatorPropertyName] = value; }
        }

        /// <summary>
        /// Indicates whether the AccountSIDs property of the Credentials class should be
        /// populated during authentication.
        /// </summary>
        [ConfigurationProperty(RequireSecurityIdsAttribute, IsRequired = false, DefaultValue = false)]
        public bool RequireAccountSIDs
        {
            get { return (bool)this[RequireSecurityIdsAttribute]; }
            set { this[RequireSecurityIdsAttribute] = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not to hide the domain field.
        /// </summary>
        /// <value><c>true</c> if the domain field should be hidden; otherwise, <c>false</c>.</value>
        [ConfigurationProperty(HideDomainFieldAttribute, IsRequired = false, DefaultValue = false)]
        public bool HideDomainField
        {
            get { return (bool)this[HideDomainFieldAttribute]; }
            set { this[HideDomainFieldAttribute] = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to allow user password change.
        /// </summary>
        [AllowedStringsValidator(new[] { AllowPasswordChangeAlways, AllowPasswordChangeExpiredOnly, AllowPasswordChangeExpiredNever }, CaseSensitive = false)]
        [ConfigurationProperty(AllowUserPwdChangeAttribute, IsRequired = false, DefaultValue = AllowPasswordChangeExpiredNever)]
        public string AllowUserPasswordChange
        {
            get { return (string)this[AllowUserPwdChangeAttribute]; }
            set { this[AllowUserPwdChangeAttribute] = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not to show password expiry warning.
        /// </summary>
        [AllowedStringsValidator(new[] { PasswordExpiryWarningNever, PasswordExpiryWarningWindows, PasswordExpiryWarningCustom }, CaseSensitive = false)]
        [ConfigurationProperty(ShowPwdExpiryWarningAttribute, IsRequired = false, DefaultValue = PasswordExpiryWarningNever)]
        public string ShowPasswordExpiryWarning
        {
            get { return (string)this[ShowPwdExpiryWarningAttribute]; }
            set { this[ShowPwdExpiryWarningAttribute] = value; }
        }

        /// <summary>
        /// This class does no range check, so zero and negative values pass straight into
        /// ExplicitSettings.
        /// </summary>
        [ConfigurationProperty(PwdExpiryWarningPeriodAttribute, IsRequired = false, DefaultValue = 14)]
        public int PasswordExpiryWarningPeriod
        {
            get { return (int)this[PwdExpiryWarningPeriodAttribute]; }
            set { this[PwdExpiryWarningPeriodAttribute] = value; }
        }

        /// <summary>
        /// As the default collection, domain entries sit directly inside the section element, with
        /// no wrapping domainSelection element.
        /// </summary>
        [ConfigurationProperty(DomainSelectionAttribute, IsRequired = false, IsDefaultCollection = true)]
        public DomainSelectionCollection DomainSelection
        {
            get { return this[DomainSelectionAttribute] as DomainSelectionCollection; }
            set { this[DomainSelectionAttribute] = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not to allow zero-length passwords.
        /// </summary>
        /// <value><c>true</c> if zero-length passwords are allowed; otherwise, <c>false</c>.</value>
        [ConfigurationProperty(AllowZeroLengthPasswordAttribute, IsRequired = false, DefaultValue = false)]
        public bool AllowZeroLengthPassword
        {
            get { return (bool)this[AllowZeroLengthPasswordAttribute]; }
            set { this[AllowZeroLengthPasswordAttribute] = value; }
        }

        /// <summary>
        /// Gets the explicit settings.
        /// </summary>
        /// <value>The explicit settings.</value>
        public ExplicitSettings ExplicitSettings
        {
            get
            {
                // The settings are built once, on the first read, and then cached, so later calls
                // to the setters do not change them. If building throws (duplicate domain,
                // untrusted default), the field stays null and every later read
                // tries again and throws again.
                return internalExplicitSettings ?? (internalExplicitSettings = new ExplicitSettings
                {
                    AuthenticatorName = AuthenticatorName,
                    AllowUserPasswordChange = GetAllowPasswordChangeValue(),
                    AllowZeroLengthPassword = AllowZeroLengthPassword,
                    DefaultDomain = DomainSelection.GetDefaultDomain(),
                    Domains = GetDomains(),
                    HideDomainField = HideDomainField,
                    PasswordExpiryWarningPeriod = PasswordExpiryWarningPeriod,
                    RequireAccountSIDs = RequireAccountSIDs,
                    ShowPasswordExpiryWarning = GetPasswordExpiryWarningValue()
                });
            }
        }

        private IList<string> GetDomains()
        {
            string[] allDomains = DomainSelection.ToArray();
            if (allDomains.Length == 0)
            {
                // With no domains this is an empty list, and DefaultDomain is null.
                return new List<string>();
            }

            var allDomainsList = new List<string>(allDomains.Length);

            // The default goes first and the remaining domains keep their configured order. For
            // example, domains "b", "A", "c" with default "a" give "a", "b", "c": the default
            // keeps its spelling from the default attribute, and "A" is dropped as a
            // case-insensitive match.
            string defaultDomain = DomainSelection.GetDefaultDomain();

            // Add the default domain.
            allDomainsList.Add(defaultDomain);

            // Add the other domains which are not the default domain.
            allDomainsList.AddRange(allDomains.Where(domain => string.Compare(domain, defaultDomain, StringComparison.OrdinalIgnoreCase) != 0));

            return allDomainsList;
        }

        private AllowPasswordChangeValue GetAllowPasswordChangeValue()
        {
            // The validator only lets through the strings declared in the constants above, which
            // are also the member names; it ignores case, and so does this parse.
            return (AllowPasswordChangeValue)Enum.Parse(typeof(AllowPasswordChangeValue), AllowUserPasswordChange, true);
        }

        private PasswordExpiryWarningValue GetPasswordExpiryWarningValue()
        {
            return (PasswordExpiryWarningValue)Enum.Parse(typeof(PasswordExpiryWarningValue), ShowPasswordExpiryWarning, true);
        }
    }
}
