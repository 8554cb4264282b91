using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration
{
    /// <summary>
    /// Class that represents a domain to select on the login page
    /// </summary>
    public class DomainSelectionElement : ConfigurationElement
    {
        public const string DomainAttribute = "domain";

        /// <summary>
        /// This is the required key of each entry. Duplicates that differ only by case are rejected
        /// later, in DomainSelectionCollection.ToArray.
        /// </summary>
        [PathNameProperty]
        [ConfigurationProperty(DomainAttribute, IsRequired = true, IsKey = true, DefaultValue = "_")]
        public string Domain
        {
            get { return base[DomainAttribute] as string; }
            set { base[DomainAttribute] = value; }
        }
    }
}
