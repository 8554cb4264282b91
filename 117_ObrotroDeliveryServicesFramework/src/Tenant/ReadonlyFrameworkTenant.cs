using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace  Obrotro.DeliveryServices.Framework.Tenant
{
    /// <summary>
    /// A readonly version of a <see cref="FrameworkTenant"/>
    /// </summary>
    /// <remarks>
    /// Could be thrown away for a <see cref="FrameworkTenant"/> that returns readonly collections, but this
    /// keeps the interface clean for now.
    /// </remarks>
    public class ReadonlyFrameworkTenant
    {
        private readonly FrameworkTenant wrappedTenant;
        private ReadOnlyCollection<FrameworkTenantCertificate> certificates;

        /// <summary>
        /// Creates a new new instance of a <see cref="ReadonlyFrameworkTenant"/>
        /// </summary>
        /// <param name="tenant">The tenant to expose as read only</param>
        public ReadonlyFrameworkTenant(FrameworkTenant tenant)
        {
            wrappedTenant = tenant;
        }

        /// <summary>
        /// The tenant identifier (guid), guid.empty indicates the default tenant
        /// </summary>
        public Guid Id => wrappedTenant.Id;

        /// <summary>
        /// The name of the tenant
        /// </summary>
        public string Name => wrappedTenant.Name;

        /// <summary>
        /// The certificates associated with the tenant
        /// </summary>
        public ReadOnlyCollection<FrameworkTenantCertificate> Certificates
        {
            get
            {
                // The copied list is built once, on first read; later changes to the wrapped
                // tenant's certificates are not seen.
                if (certificates != null)
                {
                    return  certificates;
                }
                // Each certificate is copied so callers cannot change the wrapped tenant through
                // the returned objects.
                return 
                    certificates = new ReadOnlyCollection<FrameworkTenantCertificate>(
                    wrappedTenant.Certificates.Select(c => 
                        new FrameworkTenantCertificate { Thumbprint = c.Thumbprint })
                        .ToList());
            }
        }
    }
}
