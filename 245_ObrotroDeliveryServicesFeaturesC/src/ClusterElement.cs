/*
 * Maps the cluster element, whose members collection is its default collection, so member entries
 * can sit directly inside it.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.Features.ClusterManagement.Configuration
{
    public class ClusterElement : ConfigurationElement
    {
        [ConfigurationProperty(Constants.MembersCollectionElementName, IsDefaultCollection = true, IsRequired = false)]
        public MemberElementCollection Members
        {
            // The "as" cast gives null rather than throwing if the stored value is not a
            // MemberElementCollection.
            get { return this[Constants.MembersCollectionElementName] as MemberElementCollection; }
            set { this[Constants.MembersCollectionElementName] = value; }
        }
    }
}
