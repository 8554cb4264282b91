using System;
using System.Configuration;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Properties;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration
{
    /// <summary>Configuration section for the DirectoryClaimFactory</summary>
    public class Section : ConfigurationSection
    {
        private const string RootAttributeName = "root";
        private const string ReferralChasingAttributeName = "referralChasing";
        private const string SearchScopeAttributeName = "searchScope";
        private const string UserAttributeNameAttributeName = "userAttributeName";
        private const string UserClassNameAttributeName = "userClassName";
        private const string UserCategoryNameAttributeName = "userCategory";
        private const string SerializersCollectionName = "serializers";

        /// <summary>Gets or sets the root of the LDAP tree to query e.g. GC://forestname.forest.tld</summary>
        [ConfigurationProperty(RootAttributeName, IsRequired = true, DefaultValue = "")]
        public string LdapSearchRoot
        {
            get { return (string)this[RootAttributeName]; }
            set { this[RootAttributeName] = value; }
        }

        /// <summary>Gets or sets the ldap referral chasing configuration e.g. how to follow results referring other LDAP servers</summary>
        [ConfigurationProperty(ReferralChasingAttributeName, IsRequired = false, DefaultValue = "None")]
        [EnumValidator(typeof(ReferralChasingOption))]
        public string LdapReferralChasing
        {
            get { return (string)this[ReferralChasingAttributeName]; }
            set { this[ReferralChasingAttributeName] = value; }
        }

        /// <summary>Gets or sets the scope for LDAP searches</summary>
        [ConfigurationProperty(SearchScopeAttributeName, IsRequired = false, DefaultValue = "Subtree")]
        [EnumValidator(typeof(SearchScope))]
        public string LdapSearchScope
        {
            get { return (string)this[SearchScopeAttributeName]; }
            set { this[SearchScopeAttributeName] = value; }
        }

        /// <summary>Gets or sets the attribute to use for searching (e.g. sAMAccountName))</summary>
        [ConfigurationProperty(UserAttributeNameAttributeName, IsRequired = false, DefaultValue = "sAMAccountName")]
        public string UserAttributeName
        {
            get { return (string)this[UserAttributeNameAttributeName]; }
            set { this[UserAttributeNameAttributeName] = value; }
        }

        /// <summary>Gets or sets the class to contrain the search to</summary>
        [ConfigurationProperty(UserClassNameAttributeName, IsRequired = false, DefaultValue = "user")]
        public string UserClass
        {
            get { return (string)this[UserClassNameAttributeName]; }
            set { this[UserClassNameAttributeName] = value; }
        }

        /// <summary>Gets or sets the category to contrain the search to</summary>
        [ConfigurationProperty(UserCategoryNameAttributeName, IsRequired = false, DefaultValue = "person")]
        public string UserCategory
        {
            get { return (string)this[UserCategoryNameAttributeName]; }
            set { this[UserCategoryNameAttributeName] = value; }
        }

        /// <summary>Gets or sets the directory serializer collection</summary>
        [ConfigurationProperty(SerializersCollectionName)]
        public SerializerCollection SerializerCollection
        {
            get { return (SerializerCollection)this[SerializersCollectionName]; }
            set { this[SerializersCollectionName] = value; }
        }

        /// <summary>Unpacks the configuration blob into a simple settings class which will be used to set up the directory claim
        /// factory</summary>
        ///
        /// <returns>The simple to use configuration data</returns>
        /// <exception cref="ConfigurationErrorsException">
        /// Thrown if the section is not well formed and a factory instance cannot be created
        /// </exception>
        public DirectoryClaimFactorySettings GetDirectoryClaimFactorySettings()
        {
            var ldapRoot = GetLdapRoot();

            // The root is resolved before the check, so an empty configured root has already been
            // replaced by the global catalog root of the machine's forest; the check then fails
            // only if that lookup also yields nothing.
            if (string.IsNullOrEmpty(ldapRoot) || string.IsNullOrEmpty(UserAttributeName) || string.IsNullOrEmpty(UserCategory) || string.IsNullOrEmpty(UserClass))
            {
                // The message echoes all four values so the empty one can be spotted in the log.
                throw new ConfigurationErrorsException(
                    string.Format(
                        Resources.LdapQueryIsNotWellFormedFormat,
                        ldapRoot,
                        UserAttributeName,
                        UserClass,
                        UserCategory
                        )
                    );
            }

            return new DirectoryClaimFactorySettings
            {
                UserAttributeName = UserAttributeName,
                UserCategoryName = UserCategory,
                UserClassName = UserClass,
                LdapRoot = ldapRoot,
                ReferralChasing = ReferralChasingOption,
                SearchScope = SearchScope,
                Serializers = SerializerCollection.Serializers
            };
        }

        /// <summary>
        /// An empty value or a name that is not a member of the enum yields the default rather than
        /// an error, so a mistyped setting silently falls back.
        /// </summary>
        private static TEnum ParseEnum<TEnum>(string value, TEnum defaultValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            try
            {
                // Enum.Parse here is case sensitive, so "subtree" does not match Subtree and falls
                // back to the default.
                return (TEnum)Enum.Parse(typeof(TEnum), value);
            }
            catch (ArgumentException)
            {
                // Note that an ArgumentNullException should not be possible thanks to the guard clause at the start of the method
                return defaultValue;
            }
        }

        private ReferralChasingOption ReferralChasingOption => ParseEnum(LdapReferralChasing, ReferralChasingOption.None);

        private SearchScope SearchScope => ParseEnum(LdapSearchScope, SearchScope.Subtree);

        [System.ComponentModel.Localizable(false)]
        private string GetLdapRoot()
        {
            // A non-empty configured root always wins; the forest lookup only runs when the root
            // is empty.
            return !string.IsNullOrEmpty(LdapSearchRoot) ? LdapSearchRoot : GetGlobalCatalogRoot();
        }

        private static string GetGlobalCatalogRoot()
        {
            using (var domain = Domain.GetComputerDomain())
            {
                return $"GC://{domain.Forest.Name}";
            }
        }
    }
}
