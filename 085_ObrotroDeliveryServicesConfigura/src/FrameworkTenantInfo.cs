/*
 * Transferable copies of framework tenants. Each FrameworkTenantInfo keeps a tenant's name, id and
 * certificate thumbprints, and FrameworkTenantsInfo is a plain list of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Tenant;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    public class FrameworkTenantCertificateInfo
    {
        public FrameworkTenantCertificateInfo()
        {
        }

        /// <summary>
        /// Only the thumbprint is kept. Nothing else about the certificate is transferred.
        /// </summary>
        public FrameworkTenantCertificateInfo(FrameworkTenantCertificate cert)
        {
            Thumbprint = cert.Thumbprint;
        }

        public string Thumbprint { get; set; }
    }

    public class FrameworkTenantsInfo : List<FrameworkTenantInfo>
    {
        public FrameworkTenantsInfo()
        {
        }
    }

    public class FrameworkTenantInfo
    {
        public FrameworkTenantInfo()
        {
        }

        public FrameworkTenantInfo(ReadonlyFrameworkTenant tenant)
        {
            Name = tenant.Name;
            Id = tenant.Id;
            Certificates = new List<FrameworkTenantCertificateInfo>();
            // A tenant with null Certificates produces an empty list, so objects built by this
            // constructor never have a null list. The parameterless constructor does leave it
            // null.
            if (tenant.Certificates != null)
            {
                Certificates.AddRange(tenant.Certificates.Select(c => new FrameworkTenantCertificateInfo(c)));
            }
        }

        public string Name { get; set; }
        public Guid Id { get; set; }
        public List<FrameworkTenantCertificateInfo> Certificates { get; set; }
    }
}
