using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration.Properties;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration
{
    [ConfigurationCollection(typeof(DomainSelectionElement))]
    public class DomainSelectionCollection : ConfigurationElementCollection<string, DomainSelectionElement>, IDictionaryArrayProvider
    {
        public const string DefaultDomainPropertyName = "default";

        /// <summary>
        /// Gets or sets the default domain.
        /// </summary>
        /// <value>The default domain.</value>
        [ConfigurationProperty(DefaultDomainPropertyName, IsRequired = false, DefaultValue = null)]
        public string DefaultDomain
        {
            get { return base[DefaultDomainPropertyName] as string; }
            set { base[DefaultDomainPropertyName] = value; }
        }

        /// <summary>
        /// Gets the default domain.
        /// </summary>
        /// <returns></returns>
        public string GetDefaultDomain()
        {
            // If the list is empty, then the default is null.
            if (Count == 0)
            {
                return null;
            }

            // List is not empty, so we must return the default domain or throw an error.
            string[] domains = ToArray();
            // The default must equal one listed domain, ignoring case. A null default or one not
            // in the list throws instead of falling back to the first entry. ToArray can also
            // throw here on duplicate domains.
            if (domains.Any(MatchesDomain(DefaultDomain)))
            {
                return DefaultDomain;
            }

            throw new ConfigurationErrorsException(Resources.DefaultDomainNotTrusted);
        }

        /// <summary>
        /// The match is ordinal and ignores case, so "Corp" matches "CORP". A null testDomain
        /// matches only a null entry.
        /// </summary>
        private static Func<string, bool> MatchesDomain(string testDomain)
        {
            return domain => string.Compare(testDomain, domain, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Returns a <see cref="T:System.String[]"/> that represents the domain selection
        /// </summary>
        /// <returns></returns>
        public string[] ToArray()
        {
            if (Count == 0)
            {
                // This returns an empty array, never null, so callers can test Length without a
                // null check.
                return new string[0];
            }

            var distinctDomains = new List<string>();
            var ids = from DomainSelectionElement domain in this
                      select domain.Domain;

            foreach (string domain in ids)
            {
                // Domains that differ only by case count as duplicates, and the whole read fails.
                // The other domains keep the order they have in the configuration.
                if (distinctDomains.Any(MatchesDomain(domain)))
                {
                    throw new ConfigurationErrorsException(string.Format(Resources.DomainAlreadySpecified, domain));
                }

                distinctDomains.Add(domain);
            }

            return distinctDomains.ToArray();
        }
    }
}
