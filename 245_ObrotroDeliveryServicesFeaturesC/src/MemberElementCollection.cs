/*
 * Collection of member elements, keyed by string, written in XML as "member" items.
 */
using System.Configuration;

using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Features.ClusterManagement.Configuration
{
    [ConfigurationCollection(typeof(MemberElement), AddItemName = "member")]
    public class MemberElementCollection : ConfigurationElementCollection<string, MemberElement>
    {
        /// <summary>
        /// Hides the inherited indexer and looks up by hostname key through BaseGet, giving null
        /// when no member has that key.
        /// </summary>
        public new MemberElement this[string key]
        {
            get { return BaseGet(key) as MemberElement; }
        }
    }
}
