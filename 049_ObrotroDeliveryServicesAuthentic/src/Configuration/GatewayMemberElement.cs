/*
 * Maps one member gateway of a cluster, keyed by name and with an optional address, and converts
 * it into the IGatewayIdentifier held in the cluster's member list.
 */
namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration
{
    using System.Configuration;
    using System.Net;

    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;

    /// <summary>
    /// A gateway of a cluster, by host name and, where known, address.
    /// </summary>
    public class GatewayMemberElement : ConfigurationElement
    {
        public const string NameAttribute = "name";

        public const string AddressAttribute = "address";

        [ConfigurationProperty(NameAttribute, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this[NameAttribute]; }
            set { this[NameAttribute] = value; }
        }

        [ConfigurationProperty(AddressAttribute, IsRequired = false, DefaultValue = "")]
        public string Address
        {
            get { return (string)this[AddressAttribute]; }
            set { this[AddressAttribute] = value; }
        }

        public IGatewayIdentifier ToGatewayIdentifier()
        {
            return new GatewayIdentifierBase
                {
                    Name = this.Name,
                    Address = string.IsNullOrEmpty(this.Address) ? null : IPAddress.Parse(this.Address)
                };
        }
    }
}
