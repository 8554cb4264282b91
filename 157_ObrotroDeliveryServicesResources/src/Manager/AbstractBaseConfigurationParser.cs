using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Models;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Manager
{
    public abstract class AbstractBaseConfigurationParser<TSection> where TSection:class
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractBaseConfigurationParser{TSection}" /> class.
        /// </summary>
        /// <param name="sectionName">The section name.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        protected AbstractBaseConfigurationParser(string sectionName)
        {
            // Only null is rejected; an empty section name passes and fails later at lookup.
            if (sectionName == null) throw new ArgumentNullException("sectionName");
            SectionName = sectionName;
        }

        /// <summary>
        /// Gets or sets the name of the section.
        /// </summary>
        /// <value>
        /// The name of the section.
        /// </value>
        protected string SectionName { get; set; }

        /// <summary>
        /// Gets the configuration section.
        /// </summary>
        /// <returns></returns>
        protected TSection GetConfigurationSection()
        {
            return GetConfigurationSection<TSection>(SectionName);
        }

        /// <summary>
        /// Gets the configuration section.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sectionName">Name of the section.</param>
        /// <returns></returns>
        protected static T GetConfigurationSection<T>(string sectionName) where T : class
        {
            // A section of the wrong type is treated the same as a missing one, because the cast
            // gives null.
            var section = ConfigurationUtil.GetSection(sectionName) as T;
            if (section == null)
            {
                ResourcesLogger.LogInvalidOrMissingConfigurationSectionError(sectionName);
                // The error is logged before throwing, so this method never returns null.
                throw new ConfigurationErrorsException(
                    ResourcesLocaliser.InvalidOrMissingConfigurationSection(sectionName));
            }
            return section;
        }
    }
}
