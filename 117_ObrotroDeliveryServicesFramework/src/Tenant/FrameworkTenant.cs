using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Framework.Tenant
{
    /// <summary>
    /// A tenant of the framework and the certificates it owns, as the framework repository stores it.
    /// </summary>
    [Serializable]
    public class FrameworkTenant
    {
        /// <summary>
        /// The tenant that owns the instances of the normal (single tenant) mode.
        /// </summary>
        public static readonly Guid DefaultTenantId = Guid.Empty;

        public const string DefaultTenantName = "Default";

        public static readonly ReadonlyFrameworkTenant DefaultTenant = new ReadonlyFrameworkTenant(
            new FrameworkTenant { Id = DefaultTenantId, Name = DefaultTenantName });

        public FrameworkTenant()
        {
            Certificates = new List<FrameworkTenantCertificate>();
        }

        [XmlAttribute("id")]
        public Guid Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlArray("certificates")]
        [XmlArrayItem("certificate")]
        public List<FrameworkTenantCertificate> Certificates { get; set; }
    }
}
