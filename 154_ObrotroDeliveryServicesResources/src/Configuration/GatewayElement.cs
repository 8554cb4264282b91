/*
 * Maps one gateway entry of the configuration onto typed properties. Each property reads and
 * writes the element's value store through an attribute or element name held in a constant. The
 * required name is the entry's key. The booleans and the bypass duration have defaults, so their
 * casts succeed when the attribute is absent.
 */
using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// A gateway that users reach the store through: its host names (host[:port]), its Secure
    /// Ticket Authorities and its ticket settings.
    /// </summary>
    public class GatewayElement : ConfigurationElement
    {
        /// <summary>
        /// These constants are the attribute and child element names as written in the
        /// configuration file; renaming one breaks existing files.
        /// </summary>
        private const string NameAttribute = "name";
        private const string AddressAttribute = "address";
        private const string HostnamesElement = "hostnames";
        private const string StaUrlsElement = "staUrls";
        private const string StasUseLoadBalancingAttribute = "stasUseLoadBalancing";
        private const string StasBypassDurationAttribute = "stasBypassDuration";
        private const string EnableSessionReliabilityAttribute = "enableSessionReliability";
        private const string UseTwoTicketsAttribute = "useTwoTickets";

        /// <summary>
        /// As the key, the name identifies this gateway among its siblings in the collection.
        /// </summary>
        [ConfigurationProperty(NameAttribute, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return this[NameAttribute] as string; }
            set { this[NameAttribute] = value; }
        }

        [ConfigurationProperty(AddressAttribute, IsRequired = false)]
        public string Address
        {
            get { return this[AddressAttribute] as string; }
            set { this[AddressAttribute] = value; }
        }

        /// <summary>
        /// The configuration framework creates the nested collection even when the element is
        /// absent, so the getter gives an empty list rather than null.
        /// </summary>
        [ConfigurationProperty(HostnamesElement, IsRequired = false)]
        public ValueElementCollection Hostnames
        {
            get { return this[HostnamesElement] as ValueElementCollection; }
        }

        [ConfigurationProperty(StaUrlsElement, IsRequired = false)]
        public ValueElementCollection StaUrls
        {
            get { return this[StaUrlsElement] as ValueElementCollection; }
        }

        /// <summary>
        /// This switch and the two other ticket switches are off unless they are set.
        /// </summary>
        [ConfigurationProperty(StasUseLoadBalancingAttribute, IsRequired = false, DefaultValue = false)]
        public bool StasUseLoadBalancing
        {
            get { return (bool)this[StasUseLoadBalancingAttribute]; }
            set { this[StasUseLoadBalancingAttribute] = value; }
        }

        /// <summary>
        /// The default string is converted by the TimeSpan converter, so an absent attribute reads
        /// as one hour; values use the hh:mm:ss form.
        /// </summary>
        [ConfigurationProperty(StasBypassDurationAttribute, IsRequired = false, DefaultValue = "01:00:00")]
        public TimeSpan StasBypassDuration
        {
            get { return (TimeSpan)this[StasBypassDurationAttribute]; }
            set { this[StasBypassDurationAttribute] = value; }
        }

        [ConfigurationProperty(EnableSessionReliabilityAttribute, IsRequired = false, DefaultValue = false)]
        public bool EnableSessionReliability
        {
            get { return (bool)this[EnableSessionReliabilityAttribute]; }
            set { this[EnableSessionReliabilityAttribute] = value; }
        }

        [ConfigurationProperty(UseTwoTicketsAttribute, IsRequired = false, DefaultValue = false)]
        public bool UseTwoTickets
        {
            get { return (bool)this[UseTwoTicketsAttribute]; }
            set { this[UseTwoTicketsAttribute] = value; }
        }
    }
}
