/*
 * Shared base for the tenant cmdlets. It holds the noun constants their Cmdlet attributes use, and
 * it adds these names on top of DSCmdletBase.
 */
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant
{
    public abstract class DSTenantBase : DSCmdletBase
    {
        protected const string TenantNoun = "DSTenant";
        protected const string TenantCertificateOwnershipNoun = "DSTenantCertificateOwnership";
        protected const string MultiTenantNoun = "DSMultipleTenancyMode";
    }
}
