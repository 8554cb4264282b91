/*
 * Copies tenant lists and checks the tenant part of a features document after the general feature
 * checks. ValidateFeatures first runs the three-argument ValidateFeatures overload.
 * ValidateTenants then reads the "MultipleTenancyMode" property to decide whether tenants are
 * allowed at all, and checks each tenant's id, name, uniqueness and certificates. When classes are
 * supplied, ValidateFeatureInstances checks every instance's TenantId against that mode and the
 * tenant list. Failures in the tenant and instance checks are rethrown as FeaturesDTOException.
 * GetTenants builds a new list of new tenant objects with cloned certificate lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.FileBased;
using Obrotro.DeliveryServices.Framework.FileBased.Properties;
using Obrotro.DeliveryServices.Framework.FileBased.Exceptions;
using Obrotro.DeliveryServices.Framework.FileBased.Helpers;
using Obrotro.DeliveryServices.Framework.Tenant;
using Obrotro.DeliveryServices.Framework.Tenant.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature;

namespace Obrotro.DeliveryServices.Framework.FileBased.DataObjects
{
    public class FrameworkMultiTenantDTOHelper : FrameworkDTOHelper
    {
        /// <summary>
        /// Performs a deep copy of IList<FrameworkTenant> for Serialization since we are serializaing 
        /// IList<FrameworkTenant> instead of List<FrameworkTenant> in FrameworkAccessUpdateDTO.
        /// </summary>
        /// <param name="tenants"></param>
        /// <returns></returns>
        public static List<FrameworkTenant> GetTenants(IList<FrameworkTenant> tenants)
        {
            List<FrameworkTenant> returnTenants;

            // Null and empty input both give a new empty list, so callers never receive null.
            if (tenants != null && tenants.Count > 0)
            {
                returnTenants = new List<FrameworkTenant>(tenants.Count);
                // Each copy gets its own certificate list, built from new
                // FrameworkTenantCertificate objects made from the originals, so adding to or
                // removing from the copy's list leaves the source tenant's list unchanged.
                returnTenants.AddRange(tenants.Select(tenant => new FrameworkTenant()
                {
                    Name = tenant.Name,
                    Id = tenant.Id,
                    Certificates = CloneCertificates(tenant.Certificates)
                }));
            }
            else
            {
                returnTenants = new List<FrameworkTenant>();
            }

            return returnTenants;
        }

        private static List<FrameworkTenantCertificate> CloneCertificates(IEnumerable<FrameworkTenantCertificate> from)
        {
            // A tenant whose Certificates is null keeps null in the copy.
            if (from == null)
            {
                return null;
            }
            return new List<FrameworkTenantCertificate>(from.Select(c => new FrameworkTenantCertificate(c)));
        }

        public static void ValidateFeatures(List<FrameworkPropertyDTO> properties, List<FrameworkTenant> tenants,
                    List<FeatureClass> classes, List<FeatureInstanceDTO> instances)
        {
            // The general feature checks run outside the try block, so their exceptions reach the
            // caller without the FeaturesDTOException wrapper.
            ValidateFeatures(properties, classes, instances);

            // A tenants element marked nil yields null, which is treated as no tenants.
            tenants = tenants ?? new List<FrameworkTenant>();

            try
            {
                // The tenancy mode returned here decides which rules ValidateFeatureInstances
                // applies to the instances.
                bool isMultiTenant = ValidateTenants(properties, tenants, instances);

                // If we are dealing with class definitions, validate them against the instances
                if (classes != null)
                {
                    ValidateFeatureInstances(isMultiTenant, tenants, instances);
                }
            }
            catch (Exception e)
            {
                // Every failure from the tenant and instance checks ends up here, including
                // FormatException, TenantException, DuplicateTenantException and
                // ArgumentOutOfRangeException, and the original is kept as the inner exception.
                throw new FeaturesDTOException(Resources.FeatureDTOReadError, e);
            }
        }

        /// <summary>
        /// Validates tenant configuration data stored in the features XML
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="tenants"></param>
        /// <param name="featureInstances"></param>
        /// <returns>Whether the Features should be deserialized in a multi-tenant cotner</returns>
        private static bool ValidateTenants(IEnumerable<FrameworkPropertyDTO> properties,
            List<FrameworkTenant> tenants, List<FeatureInstanceDTO> featureInstances)
        {
            // If the property is absent, the document is treated as single-tenant.
            bool isMultiTenant = false;

            // The name match is exact and case-sensitive, and the first matching property wins.
            FrameworkPropertyDTO multiTenantProp = properties.FirstOrDefault(p => p.Name == "MultipleTenancyMode");
            if (null != multiTenantProp)
            {
                // Parse Tenancy Mode Property
                if (!bool.TryParse(multiTenantProp.Value, out isMultiTenant))
                {
                    // bool.TryParse accepts only "true" or "false", ignoring case and surrounding
                    // whitespace, so a value such as "yes" or "1" fails here.
                    throw new FormatException(Resources.InvalidTenancyModeValueError);
                }
            }

            if (isMultiTenant)
            {
                // first of all: If we have no tenants defined but there are some instances, throw for now
                bool hasNonDefaultInstances = featureInstances.Any(instance => instance.TenantId != FrameworkTenant.DefaultTenantId);

                // This throws only when the tenant list is empty and at least one instance names a
                // non-default tenant. For example, two instances that both carry the default
                // tenant id pass with no tenants defined.
                if (((tenants.Count == 0) && (featureInstances.Count != 0)) && hasNonDefaultInstances)
                {
                    throw new TenantException(Resources.NoTenantsDefinedError);
                }

                if (tenants.Count > 0)
                {
                    // validate the Tenant data:
                    foreach (FrameworkTenant tenant in tenants)
                    {
                        // Guid.Empty and the default tenant id are reserved, so no listed tenant
                        // may use either one.
                        if (tenant.Id == Guid.Empty || tenant.Id == FrameworkTenant.DefaultTenantId)
                        {
                            throw new ArgumentOutOfRangeException("FrameworkTenant.Id");
                        }

                        if (string.IsNullOrEmpty(tenant.Name))
                        {
                            throw new ArgumentOutOfRangeException("FrameworkTenant.Name");
                        }

                        // Check that the tenant ID is unique
                        if (tenants.Count(t => t.Id == tenant.Id) > 1)
                        {
                            throw new DuplicateTenantException(tenant.Id.ToString());
                        }

                        // Check that the tenant Name is unique
                        if (tenants.Count(t => t.Name.Equals(tenant.Name, StringComparison.OrdinalIgnoreCase)) > 1)
                        {
                            throw new DuplicateTenantException(tenant.Name);
                        }

                        // Certificates are checked one at a time, and a null or empty certificate
                        // list is skipped.
                        if (tenant.Certificates != null && tenant.Certificates.Count > 0)
                        {
                            foreach (FrameworkTenantCertificate c in tenant.Certificates)
                            {
                                FrameworkTenantCertificate.ValidateTenantCertificate(c);
                            }
                        }
                    }
                }
            }
            else
            {
                if (tenants.Count > 0)
                {
                    // In single-tenant mode, any tenant entry is an error.
                    throw new TenantException(Resources.TenantsNotExpectedError);
                }
            }

            return isMultiTenant;
        }

        private static void ValidateFeatureInstances(bool multiTenant, List<FrameworkTenant> tenants, List<FeatureInstanceDTO> featureInstances)
        {
            // A null or empty instance list passes without any checks.
            if (featureInstances != null && featureInstances.Count > 0)
            {
                // check that the tenant ID on the instance is actually a valid tenant (or at least the default)
                FrameworkTenant tenant;

                foreach (FeatureInstanceDTO instance in featureInstances)
                {
                    Guid tenantId = instance.TenantId;

                    if (multiTenant)
                    {
                        // In multi-tenant mode, an empty TenantId means the instance has no owner.
                        if (tenantId == Guid.Empty)
                        {
                            throw new TenantException(FileBasedControllerLocaliser.NoTenantInInstance(instance));
                        }

                        // The default tenant id is accepted without appearing in the list. Any
                        // other id must match a listed tenant.
                        if (tenantId != FrameworkTenant.DefaultTenantId)
                        {
                            tenant = tenants.FirstOrDefault(t => t.Id == tenantId);

                            if (tenant == null)
                            {
                                throw new TenantException(FileBasedControllerLocaliser.InvalidTenantInInstance(instance));
                            }
                        }
                    }
                    else
                    {
                        // In single-tenant mode, only an empty id or the default tenant id is
                        // allowed.
                        if (tenantId != Guid.Empty && tenantId != FrameworkTenant.DefaultTenantId)
                        {
                            throw new TenantException(FileBasedControllerLocaliser.InvalidTenantInInstance(instance));
                        }
                    }
                }
            }
        }
    }
}
