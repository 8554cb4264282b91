/*
 * Reads one group element, keyed by its required name, with a required sid that decides whether
 * the group stands for every user.
 */
using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// A group of users, by name and sid.
    /// </summary>
    public class GroupElement : ConfigurationElement
    {
        private const string NameAttribute = "name";
        private const string SidAttribute = "sid";
        /// <summary>
        /// The well-known Windows security identifier of the Everyone group.
        /// </summary>
        private const string EveryoneSid = "S-1-1-0";

        [ConfigurationProperty(NameAttribute, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this[NameAttribute]; }
            set { this[NameAttribute] = value; }
        }

        [ConfigurationProperty(SidAttribute, IsRequired = true)]
        public string Sid
        {
            get { return (string)this[SidAttribute]; }
            set { this[SidAttribute] = value; }
        }

        /// <summary>
        /// Whether the group is Everyone (all users).
        /// </summary>
        public bool IsEveryone()
        {
            // The comparison is ordinal and ignores case, so a sid written as s-1-1-0 also
            // matches. A missing sid gives false rather than an exception.
            return string.Equals(Sid, EveryoneSid, StringComparison.OrdinalIgnoreCase);
        }
    }
}
