/*
 * Checks the tenant section of a multi-tenant framework file against the "MultipleTenancyMode"
 * property and against each feature instance's "Tenant" read-only item, and makes copies of tenant
 * lists for writing. ValidateFeatures runs the base feature checks first and then ValidateTenants.
 * ValidateTenants works out whether the file is multi-tenant, and ValidateFeatureInstances uses
 * that flag to check which tenant owns each instance. GetTenants copies the controller's tenants
 * into a new list for serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.FileBased.Helpers;
using Obrotro.DeliveryServices.Framework.Tenant;
using Obrotro.DeliveryServices.Framework.Tenant.Exceptions;

namespace Obrotro.DeliveryServices.Framework.FileBased.DataObjects
{
    public class FrameworkMultiTenantDTOHelper:FrameworkDTOHelper
    {
        /// <summary>
        /// Clone a list of tenants.
        /// </summary>
        /// <param name="tenants"> The enumeration of tenants to clone. </param>
        /// <returns> Clone of the list of tenants. </returns>
        public static List<FrameworkTenant> GetTenants(IList<FrameworkTenant> tenants)
        {
            List<FrameworkTenant> instanceDTOs;

            // A null list and an empty list both give a new empty list, never null.
            if (tenants != null && tenants.Count > 0)
            {
                instanceDTOs = new List<FrameworkTenant>(tenants.Count);
                // Each tenant and its certificates are rebuilt, so changes to the result never
                // touch the source objects. A tenant with null Certificates keeps
                // null Certificates in the copy.
                instanceDTOs.AddRange(tenants.Select(tenant => new FrameworkTenant{Name = tenant.Name,Id = tenant.Id,Certificates = tenant.Certificates == null ? null : CloneCertificates(tenant.Certificates)}));
            }
            else
            {
                instanceDTOs = new List<FrameworkTenant>();
            }

            return instanceDTOs;
        }

        private static List<FrameworkTenantCertificate> CloneCertificates(IEnumerable<FrameworkTenantCertificate> from)
        {
            return new List<FrameworkTenantCertificate>(from.Select(c => new FrameworkTenantCertificate(c)));
        }

        /// <summary>
        /// Validate featureDTOs properties and instances
        /// </summary>
        /// <exception cref="FileBased.Exceptions.FeaturesDTOException"></exception>
        public static void ValidateFeatures(List<FrameworkPropertyDTO> properties, List<FrameworkTenant> tenants, List<FeatureClass> classes, List<FeatureInstanceDTO> instances)
        {
            // The base checks run outside the try block, so their exceptions reach the caller as
            // the base method throws them, without the extra wrapping below.
            FrameworkDTOHelper.ValidateFeatures(properties, classes, instances);

            try
            {
                // Any exception from the tenant checks is wrapped as a FeaturesDTOException with
                // the read-error message. This includes a bool parse failure or a "Tenant" value
                // that new Guid cannot parse.
                bool multiTenant = ValidateTenants(properties, tenants, instances);

                // Instance ownership is checked only when a classes list was deserialized.
                // Tenant-level checks still run when it is null.
                if (classes != null)
                {
                    ValidateFeatureInstances(multiTenant,tenants, instances);
                }
            }
            catch (Exception ex)
            {
                throw new FileBased.Exceptions.FeaturesDTOException(Properties.Resources.FeatureDTOReadError, ex);
            }
        }

        private static bool ValidateTenants(IEnumerable<FrameworkPropertyDTO> properties, List<FrameworkTenant> tenants, List<FeatureInstanceDTO> featureInstances)
        {
            bool multiTenant=false;

            // Tenancy mode is off unless the property is present and parses as true. bool.TryParse
            // accepts "true"/"False" in any case, so a value such as "1" throws a FormatException.
            FrameworkPropertyDTO multiTenancyProperty = properties.FirstOrDefault(p => p.Name == "MultipleTenancyMode");
            if (multiTenancyProperty != null)
            {
                if (!bool.TryParse(multiTenancyProperty.Value, out multiTenant))
                {
                    throw new FormatException(FileBased.Properties.Resources.InvalidTenancyModeValueError);
                }
            }

            if (multiTenant)
            {
                // An instance with no "Tenant" item has TenantId Guid.Empty, which is not the
                // default tenant, so it counts as tenant-owned here.
                bool atLeastOneInstanceOwnedByTenant = featureInstances.Any(instance => instance.TenantId != FrameworkTenant.DefaultTenantId);

                // Example: multi-tenant mode, no tenants, and one instance with no "Tenant" item.
                // TenantId is Empty, so atLeastOneInstanceOwnedByTenant is true and the error is
                // thrown. If every instance belongs to the default tenant, the check passes.
                if (tenants.Count == 0 && featureInstances.Count>0)
                {
                    if (atLeastOneInstanceOwnedByTenant)
                    {
                        throw new FileBased.Exceptions.TenantException(
                        FileBased.Properties.Resources.NoTenantsDefinedError);
                    }
                }
                if (tenants.Count > 0)
                {
                    foreach (FrameworkTenant tenant in tenants)
                    {
                        // Empty and the default tenant id are both reserved, so a declared tenant
                        // must use another id.
                        if (tenant.Id == Guid.Empty || tenant.Id == FrameworkTenant.DefaultTenantId)
                        {
                            throw new ArgumentOutOfRangeException("FrameworkTenant.Id");
                        }

                        if (String.IsNullOrEmpty(tenant.Name))
                        {
                            throw new ArgumentOutOfRangeException("FrameworkTenant.Name");
                        }

                        // Each tenant is counted against the whole list, so the duplicate checks
                        // cost quadratic time. The first tenant of a duplicated pair is the one
                        // reported.
                        if (tenants.Count(t => t.Id == tenant.Id) > 1)
                        {
                            throw new DuplicateTenantException(tenant.Id.ToString());
                        }

                        // Names are compared ignoring case, so "Alpha" and "alpha" clash.
                        if (tenants.Count(t => t.Name.Equals(tenant.Name, StringComparison.OrdinalIgnoreCase)) > 1)
                        {
                            throw new DuplicateTenantException(tenant.Name);
                        }

                        if (tenant.Certificates != null && tenant.Certificates.Count > 0)
                        {
                            foreach (FrameworkTenantCertificate cert in tenant.Certificates)
                            {
                                FrameworkTenantCertificate.ValidateTenantCertificate(cert);
                            }
                        }
                    }
                }
            }
            else
            {
                // With tenancy mode off or absent, the file must not declare any tenants.
                if (tenants.Count != 0)
                {
                    throw new FileBased.Exceptions.TenantException(
                        FileBased.Properties.Resources.TenantsNotExpectedError);
                }
            }
            return multiTenant;
        }

        private static void ValidateFeatureInstances(bool multiTenant, List<FrameworkTenant> tenants, List<FeatureInstanceDTO> featureInstances)
        {
            if (featureInstances != null && featureInstances.Count > 0)
            {
                foreach (FeatureInstanceDTO featureInstance in featureInstances)
                {
                    Guid instTenantId = featureInstance.TenantId;
                    FrameworkTenant owningTenant;

                    //if multitenant, all tenanted features must be owned by a valid tenant.
                    if (multiTenant)
                    {
                        // In multi-tenant mode every instance needs a "Tenant" item.
                        if (instTenantId == Guid.Empty)
                        {
                            throw new FileBased.Exceptions.TenantException(FileBasedControllerLocaliser.NoTenantInInstance(featureInstance));
                        }

                        // Instances of the default tenant are accepted without a lookup, because
                        // the default tenant is never in the declared list.
                        if (instTenantId != FrameworkTenant.DefaultTenantId)
                        {
                            // The tenant id must match one of the declared tenants, which
                            // ValidateTenants has already checked for uniqueness.
                            owningTenant = tenants.FirstOrDefault(t => t.Id == instTenantId);
                            if (owningTenant == null)
                            {
                                throw new FileBased.Exceptions.TenantException(FileBasedControllerLocaliser.InvalidTenantInInstance(featureInstance));
                            }
                        }
                    }
                        //For Single Tenancy instances should not have any tenant info (or should belong to the default tenant)
                    else if (!(instTenantId == Guid.Empty || instTenantId == FrameworkTenant.DefaultTenantId))
                    {
                        throw new FileBased.Exceptions.TenantException(FileBasedControllerLocaliser.InvalidTenantInInstance(featureInstance));
                    }
                }
            }
        }
    }
}
