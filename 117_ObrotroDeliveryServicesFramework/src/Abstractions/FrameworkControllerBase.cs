namespace Obrotro.DeliveryServices.Framework.Abstractions
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.AccessControl;
    using System.Security.Principal;

    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Tenant.Exceptions;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.DeliveryServices.Framework.Utilities.Exceptions;
    using Obrotro.DeliveryServices.Framework.Feature.Data;
    using Obrotro.DeliveryServices.Diagnostics;

    using FeatureClasses = System.Collections.Generic.Dictionary<System.Guid,Obrotro.DeliveryServices.Framework.Feature.FeatureClass>;
    using IFeatureInstances = System.Collections.Generic.Dictionary<System.Guid,Obrotro.DeliveryServices.Framework.Feature.Interfaces.IFeatureInstance>;
    using FeatureTenants = System.Collections.Generic.List<Obrotro.DeliveryServices.Framework.Tenant.FrameworkTenant>;
    using PropertyCollection = System.Collections.Generic.Dictionary<string, string>;
    using System.Collections;
    using System.Threading;
    using System.ServiceProcess;
    using Install.ZipPackage;
    using DSRegistry = Obrotro.DeliveryServices.Framework.Install.DSRegistry;
    using System.Globalization;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
    using Obrotro.DeliveryServices.Framework.Feature.Abstractions;

    /// <summary>
    /// Holder for the Framework instance
    /// </summary>
    public abstract class FrameworkControllerBase : IFrameworkController
    {
        /// <summary>
        /// Key in framework properties relating to tenancy mode
        /// </summary>
        public const string TenancyModePropertyKey = "MultipleTenancyMode";

        /// <summary>
        /// Key in instance read-only data representing the instance name
        /// </summary>
        public const string ReadOnlyDataInstanceNameKey = "Name";

        /// <summary>
        /// Key in instance read-only data representing the installer cmdlet
        /// </summary>
        public const string ReadOnlyDataCmdletKey = "Cmdlet";

        /// <summary>
        /// Key in instance read-only data representing the installer snapin
        /// </summary>
        public const string ReadOnlyDataSnapinKey = "Snapin";

        /// <summary>
        /// Key in instance read-only data representing the owning tenant
        /// </summary>
        public const string ReadOnlyDataTenantIdKey = "Tenant";

        /// <summary>
        /// Key in instance parameter data representing the owning tenant
        /// </summary>
        public const string ParameterDataTenantIdKey = "TenantId";

        /// <summary>
        /// Key in instance data for certificate thumbprint value
        /// </summary>
        public const string CertificateThumbprintDataKey = "CertificateThumbprint";

        /// <summary>
        /// Key in read only instance data for service flag
        /// </summary>
        public const string ReadOnlyServiceNameKey = "IsService";

        /// <summary>
        /// Key in read only instance data for Windows service name
        /// </summary>
        public const string ReadOnlyWindowsServiceNameKey = "WindowsServiceName";

        /// <summary>
        /// Directories that are to be replicated by the deployment service. 
        /// </summary>
        protected List<string> ReplicatedFolders { get; set; }

        /// <summary>
        /// List of known features
        /// </summary>
        protected FeatureClasses featureClasses;

        /// <summary>
        /// List of known feature instances
        /// </summary>
        protected IFeatureInstances featureInstances;

        /// <summary>
        /// List of known tenants.
        /// </summary>
        protected FeatureTenants featureTenants;

        /// <summary>
        /// Map of framework properties, these properties are persisted by the deployment service
        /// </summary>
        protected PropertyCollection frameworkProperties;

        /// <summary>
        /// Assembly version of Framework
        /// </summary>
        public static Version FrameworkVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version;
            }
        }

        /// <summary>
        /// Initializes a new instance of the FrameworkControllerBase class
        /// </summary>
        protected FrameworkControllerBase()
        {
            Clear();
        }

        /// <summary>
        /// Reinitializes the base class state
        /// </summary>
        protected void Clear()
        {
            ReplicatedFolders = new List<string>();
            frameworkProperties = new PropertyCollection();
            featureInstances = new IFeatureInstances();
            featureClasses = new FeatureClasses();
            featureTenants = new FeatureTenants();
        }

        #region IFrameworkController

        /// <summary>Gets the FeatureClasses</summary>
        public virtual ReadOnlyCollection<Feature.FeatureClass> FeatureClasses
        {
            get
            {
                return new ReadOnlyCollection<Feature.FeatureClass>(featureClasses.Values.ToList());
            }
        }

        /// <summary>Gets the FeatureInstances</summary>
        public virtual ReadOnlyCollection<Feature.Interfaces.IFeatureInstance> FeatureInstances
        {
            get
            {
                // Must create a clone so the caller cannot remove the instance from our list
                return new ReadOnlyCollection<Feature.Interfaces.IFeatureInstance>(featureInstances.Values.ToArray());        
            }
        }

        /// <summary>Determines whether the framework is in multiple tenancy mode</summary>
        public bool IsMultipleTenancyMode
        {
            get
            {
                string tenancyMode = GetFrameworkProperty(FrameworkControllerBase.TenancyModePropertyKey);
                if (String.IsNullOrEmpty(tenancyMode))
                {
                    return false;
                }
                else
                {
                    bool retval;
                    if (Boolean.TryParse(tenancyMode, out retval))
                    {
                        return retval;
                    }
                    else
                    {
                        return false;
                    }     
                }
            }
        }

        /// <summary>Get the tenants</summary>
        public ReadOnlyCollection<Tenant.ReadonlyFrameworkTenant> Tenants
        {
            get
            {
                return new ReadOnlyCollection<Tenant.ReadonlyFrameworkTenant>(
                    featureTenants.Select(t => new Tenant.ReadonlyFrameworkTenant(t)).ToList());        
            }
        }

        /// <summary>Gets the default tenant</summary>
        public Tenant.ReadonlyFrameworkTenant DefaultTenant
        {
            get
            {
                return Tenant.FrameworkTenant.DefaultTenant;
            }
        }

        /// <summary>
        /// Add a new tenant
        /// </summary>
        /// <param name="tenantName">name of the tenant</param>
        /// <returns></returns>
        public Tenant.FrameworkTenant AddTenant(string tenantName)
        {
            Guid tenantId = Guid.NewGuid();
            return AddTenant(tenantId, tenantName);
        }

        /// <summary>
        /// Add a new tenant
        /// </summary>
        /// <param name="tenantId">guid of the tenant</param>
        /// <param name="tenantName">name of the tenant</param>
        /// <returns></returns>
        public Tenant.FrameworkTenant AddTenant(Guid tenantId, string tenantName)
        {
            if (!IsMultipleTenancyMode)
            {
                TraceLine("Error: Tenant functionality disabled, not in multiple tenant mode");
                throw new MultipleTenancyModeRequiredException(Framework.Properties.Resources.MultipleTenancyModeRequiredError);
            }

            if (tenantId == Tenant.FrameworkTenant.DefaultTenantId)
            {
                TraceLine("Error: Tenant Id matches default tenant");
                throw new ArgumentOutOfRangeException("tenantId");
            }

            // The name is trimmed before the checks, so "  Acme " and "acme" count as the same
            // tenant and an all-blank name is rejected.
            string trimmedName = tenantName == null ? null : tenantName.Trim();
            if (string.IsNullOrEmpty(trimmedName))
            {
                TraceLine("Error: Tenant name '{0}' invalid", tenantName);
                throw new ArgumentOutOfRangeException("tenantName");
            }

            // Name clashes are found ignoring case, while the Id clash below is checked
            // separately; both raise the same exception.
            Tenant.FrameworkTenant existingTenant = featureTenants.FirstOrDefault(
                t => t.Name.Equals(trimmedName, StringComparison.OrdinalIgnoreCase));

            if (existingTenant != null)
            {
                TraceLine("Error: Tenant with name '{0}' already exists", trimmedName);
                throw new Tenant.Exceptions.DuplicateTenantException();
            }

            existingTenant = featureTenants.FirstOrDefault(t => t.Id == tenantId);
            if (existingTenant != null)
            {
                TraceLine("Error: Tenant with Id '{0}' already exists", tenantId);
                throw new Tenant.Exceptions.DuplicateTenantException();
            }

            // The tenant is stored with the trimmed name, so later lookups by name see it without
            // the surrounding spaces.
            Tenant.FrameworkTenant newTenant = new Tenant.FrameworkTenant() { Id = tenantId, Name = trimmedName };
            featureTenants.Add(newTenant);

            TraceLine("Tenant added with Id '{0}' and Name '{1}'", tenantId, trimmedName);

            return newTenant;            
        }

        /// <summary>
        /// Add ownership of certificate to tenant.
        /// </summary>
        /// <param name="tenantId">id of the tenant</param>
        /// <param name="certificateThumbprint">thumbprint of the certficate in hexadecimal format</param>
        public void AddTenantCertificateOwnership(Guid tenantId, string certificateThumbprint)
        {
            if (!IsMultipleTenancyMode)
            {
                TraceLine("Error: Tenant functionality disabled, not in multiple tenant mode");
                throw new MultipleTenancyModeRequiredException(Framework.Properties.Resources.MultipleTenancyModeRequiredError);
            }

            if (tenantId == Guid.Empty)
            {
                TraceLine("Tenant Id '{0}' invalid", tenantId);
                throw new ArgumentOutOfRangeException("tenantId");
            }

            if (tenantId == Tenant.FrameworkTenant.DefaultTenantId)
            {
                TraceLine("Tenant Id '{0}' invalid, is default tenant", tenantId);
                throw new ArgumentOutOfRangeException("tenantId");
            }

            Tenant.FrameworkTenant targetTenant = featureTenants.FirstOrDefault(t => t.Id == tenantId);

            if (targetTenant == null)
            {
                TraceLine("No tenant with Id '{0}' found", tenantId);
                throw new Tenant.Exceptions.TenantNotFoundException(
                    String.Format(CultureInfo.CurrentCulture,
                        Framework.Properties.Resources.TenantNotFoundError, tenantId));
            }

            // Thumbprints are kept in upper case, so "ab12" and "AB12" are one certificate in
            // every ownership check below. A null thumbprint throws here, before the format check.
            string upperThumbprint = certificateThumbprint.ToUpperInvariant();

            if (!Tenant.FrameworkTenantCertificate.IsWellFormedCertificateThumbprint(upperThumbprint))
            {
                TraceLine("Error: Certificate thumbprint '{0}' not well formed", certificateThumbprint);
                throw new ArgumentOutOfRangeException("certificateThumbprint");
            }

            // A tenant may own a certificate or one shared instance may own it, never both. Other
            // tenants are checked here and instances below, while the target tenant itself is
            // skipped so a repeat call does not fail.
            List<Tenant.FrameworkTenant> tenants = featureTenants.Where(
                t => t.Id != tenantId &&
                     t.Certificates.Any(c => c.Thumbprint == upperThumbprint)).ToList();

            if (tenants.Count != 0)
            {
                TraceLine("Error: Certificate with thumbprint '{0}' is already owned by another tenant", certificateThumbprint);
                throw new Tenant.Exceptions.CertificateOwnershipException(
                    String.Format(CultureInfo.CurrentCulture,
                        Framework.Properties.Resources.CertificateAlreadyOwnedError, certificateThumbprint));
            }

            List<Feature.Interfaces.IFeatureInstance> instances = featureInstances.Values.Where(
                f =>
                    f.Data.ContainsKey(FrameworkControllerBase.CertificateThumbprintDataKey) &&
                    f.Data[FrameworkControllerBase.CertificateThumbprintDataKey] == upperThumbprint).ToList();

            // Any instance holding this thumbprint blocks tenant ownership, whatever tenant that
            // instance belongs to.
            if (instances.Count > 0)
            {
                TraceLine("Error: Certificate with thumbprint '{0}' is already owned by instance '{1}'",
                    certificateThumbprint, instances[0].Id);
                throw new Tenant.Exceptions.CertificateOwnershipException(
                    String.Format(CultureInfo.CurrentCulture,
                        Framework.Properties.Resources.CertificateAlreadyOwnedError, certificateThumbprint));
            }

            // This comparison upper-cases the stored value as well, so an entry stored in another
            // case still counts as a duplicate. The checks above compare stored values exactly and
            // would miss such an entry.
            if (!targetTenant.Certificates.Any(c => c.Thumbprint.ToUpperInvariant() == upperThumbprint))
            {
                targetTenant.Certificates.Add(new Tenant.FrameworkTenantCertificate() { Thumbprint = upperThumbprint });

                TraceLine("Added certificate '{0}' to tenant '{1}'", certificateThumbprint, targetTenant.Id);
            }
            else
            {
                TraceLine("Tenant '{0}' already owns certificate '{1}'", targetTenant.Id, certificateThumbprint);
            }
        }

        /// <summary>
        /// Add ownership of certificate to instance.
        /// </summary>
        /// <param name="instanceId">id of the instance</param>
        /// <param name="certificateThumbprint">thumbprint of the certficate in hexadecimal format</param>
        public void AddInstanceCertificateOwnership(Guid instanceId, string certificateThumbprint)
        {
            if (!IsMultipleTenancyMode)
            {
                TraceLine("Error: Instance certificate functionality disabled, not in multiple tenant mode");
                throw new MultipleTenancyModeRequiredException(Framework.Properties.Resources.MultipleTenancyModeRequiredError);
            }

            Feature.Interfaces.IFeatureInstance instance;
            if (!featureInstances.TryGetValue(instanceId, out instance))
            {
                TraceLine("Error: No feature instance was found with Id '{0}'", instanceId);
                throw new Feature.Exceptions.FeatureInstanceNotFoundException(instanceId);
            }

            // Only instances of the default tenant may own a certificate directly. Instances of
            // any other tenant reach a certificate through their tenant.
            if (instance.TenantId != Tenant.FrameworkTenant.DefaultTenantId)
            {
                TraceLine("Error: A tenant owned instance cannot directly own a certificate, the certificate must be owned by the tenant");
                throw new CertificateOwnershipException(Properties.Resources.InstanceTenantInvalidForCertificateOwnershipError);
            }

            string upperThumbprint = certificateThumbprint.ToUpperInvariant();

            if (!Tenant.FrameworkTenantCertificate.IsWellFormedCertificateThumbprint(upperThumbprint))
            {
                TraceLine("Error: Certificate thumbprint '{0}' not well formed", certificateThumbprint);
                throw new ArgumentOutOfRangeException("certificateThumbprint");
            }

            // The instance itself is left out of the search, so setting the same thumbprint again
            // succeeds.
            List<Feature.Interfaces.IFeatureInstance> instances = featureInstances.Values.Where(
                f => f.Id != instance.Id &&
                     f.Data.ContainsKey(FrameworkControllerBase.CertificateThumbprintDataKey) &&
                     f.Data[FrameworkControllerBase.CertificateThumbprintDataKey] == upperThumbprint).ToList();

            if (instances.Count != 0)
            {
                TraceLine("Error: Certificate with thumbprint '{0}' already owned by another instance", certificateThumbprint);
                throw new Tenant.Exceptions.CertificateOwnershipException(
                    String.Format(CultureInfo.CurrentCulture,
                        Framework.Properties.Resources.CertificateAlreadyOwnedError, certificateThumbprint));
            }

            List<Tenant.FrameworkTenant> tenants = featureTenants.Where(
                t => t.Certificates.Any(c => c.Thumbprint == upperThumbprint)).ToList();

            if (tenants.Count > 0)
            {
                TraceLine("Error: Certificate with thumbprint '{0}' already owned by a tenant", certificateThumbprint);
                throw new Tenant.Exceptions.CertificateOwnershipException(
                    String.Format(CultureInfo.CurrentCulture,
                        Framework.Properties.Resources.CertificateAlreadyOwnedError, certificateThumbprint));
            }

            // Any earlier thumbprint on this instance is overwritten, so one instance holds at
            // most one certificate.
            instance.Data[FrameworkControllerBase.CertificateThumbprintDataKey] = upperThumbprint;

            TraceLine("Set certificate thumbprint for instance '{0}' to '{1}'", instance.Id, certificateThumbprint);
        }

        /// <summary>
        /// Check ownership of certificate by instance.
        /// </summary>
        /// <param name="instanceId">id of the instance</param>
        /// <param name="certificateThumbprint">thumbprint of the certficate in hexadecimal format</param>
        public void CheckInstanceCertificateOwnership(Guid instanceId, string certificateThumbprint)
        {
            if (!IsMultipleTenancyMode)
            {
                TraceLine("Error: Instance certificate functionality disabled, not in multiple tenant mode");
                throw new MultipleTenancyModeRequiredException(Framework.Properties.Resources.MultipleTenancyModeRequiredError);
            }

            if (!featureInstances.ContainsKey(instanceId))
            {
                TraceLine("Error: No feature instance was found with Id '{0}'", instanceId);
                throw new Feature.Exceptions.FeatureInstanceNotFoundException(instanceId);
            }

            Feature.Interfaces.IFeatureInstance instance = featureInstances[instanceId];

            // Default-tenant instances have no entry in the tenant list, so a missing tenant is an
            // error only when the instance belongs to another tenant.
            bool isDefaultTenant = instance.TenantId == Tenant.FrameworkTenant.DefaultTenantId;

            Tenant.FrameworkTenant instanceTenant = featureTenants.FirstOrDefault(t => t.Id == instance.TenantId);

            if ((instanceTenant == null) && (!isDefaultTenant))
            {
                TraceLine("Error: Tenant '{0}' for instance '{1}' not found", instance.TenantId, instance.Id);
                throw new Tenant.Exceptions.TenantNotFoundException(
                    String.Format(CultureInfo.CurrentCulture, Framework.Properties.Resources.TenantNotFoundError, instance.TenantId));
            }

            string upperThumbprint = certificateThumbprint.ToUpperInvariant();

            if (!Tenant.FrameworkTenantCertificate.IsWellFormedCertificateThumbprint(upperThumbprint))
            {
                TraceLine("Error: Certificate thumbprint '{0}' not well formed", certificateThumbprint);
                throw new ArgumentOutOfRangeException("certificateThumbprint");
            }

            List<Tenant.FrameworkTenant> tenants = featureTenants.Where(
                t => t.Certificates.Any(c => c.Thumbprint == upperThumbprint)).ToList();

            List<Feature.Interfaces.IFeatureInstance> instances = featureInstances.Values.Where(
                f => f.Data.ContainsKey(FrameworkControllerBase.CertificateThumbprintDataKey) &&
                     f.Data[FrameworkControllerBase.CertificateThumbprintDataKey] == upperThumbprint).ToList();

            // The add methods above should never let two owners share a thumbprint. These counts
            // are checked anyway, so state loaded from storage that breaks the rule is reported
            // instead of one owner being picked.
            if (tenants.Count > 1)
            {
                TraceLine("Error: Certificate with thumbprint '{0}' is owned by more than one tenant", certificateThumbprint);
                throw new Tenant.Exceptions.CertificateOwnershipException(
                    String.Format(CultureInfo.CurrentCulture,
                        Framework.Properties.Resources.CertificateMultipleTenantOwnershipError, certificateThumbprint));
            }

            if (instances.Count > 1)
            {
                TraceLine("Error: Certificate with thumbprint '{0}' is owned by more than one instance", certificateThumbprint);
                throw new Tenant.Exceptions.CertificateOwnershipException(
                    String.Format(CultureInfo.CurrentCulture,
                        Framework.Properties.Resources.CertificateMultipleInstanceOwnershipError, certificateThumbprint));
            }

            // With no owning tenant, the certificate must belong to exactly one instance of the
            // default tenant, the shared owner. The instance checked is the owner, not necessarily
            // the instance being asked about.
            if (tenants.Count == 0)
            {
                if (instances.Count == 0)
                {
                    TraceLine("Error: Certificate with thumbprint '{0}' is not owned by a tenant or a shared service", certificateThumbprint);
                    throw new Tenant.Exceptions.CertificateOwnershipException(
                        String.Format(CultureInfo.CurrentCulture,
                            Framework.Properties.Resources.CertificateNotOwnedError, certificateThumbprint));
                }

                if (instances[0].TenantId != Tenant.FrameworkTenant.DefaultTenantId)
                {
                    TraceLine("Error: Certificate ownership error. Certificate with thumbprint '{0}' is owned by a tenant instance '{1}'",
                        certificateThumbprint, instances[0].Id);
                    throw new Tenant.Exceptions.CertificateOwnershipException(
                        String.Format(CultureInfo.CurrentCulture,
                            Framework.Properties.Resources.CertificateOwnedByInstanceError, certificateThumbprint, instances[0].Id));
                }
            }
            else
            {
                // With an owning tenant, it must be the asking instance's tenant. A default-tenant
                // instance never matches here, because default is never in the tenant list.
                if (tenants[0].Id != instance.TenantId)
                {
                    TraceLine(
                        "Error: Certificate ownership mismatch. Certificate with thumbprint '{0}' is owned by tenant '{1}' not '{2}'"
                        , certificateThumbprint, tenants[0].Name, instanceTenant == null ? DefaultTenant.Name : instanceTenant.Name);
                    throw new Tenant.Exceptions.CertificateOwnershipException(
                        String.Format(CultureInfo.CurrentCulture,
                            Framework.Properties.Resources.CertificateOwnershipMismatchError, certificateThumbprint
                            , tenants[0].Name, (instanceTenant == null ? DefaultTenant.Name : instanceTenant.Name)));
                }
            }
        }

        /// <summary>
        /// Remove a tenant
        /// </summary>
        /// <param name="tenantId"></param>
        public void RemoveTenant(Guid tenantId)
        {
            if (!IsMultipleTenancyMode)
            {
                TraceLine("Tenant functionality disabled, not in multiple tenant mode");
                throw new MultipleTenancyModeRequiredException(Framework.Properties.Resources.MultipleTenancyModeRequiredError);
            }

            if (tenantId == Guid.Empty)
            {
                TraceLine("Tenant Id '{0}' invalid", tenantId);
                throw new ArgumentOutOfRangeException("tenantId");
            }

            if (tenantId == Tenant.FrameworkTenant.DefaultTenantId)
            {
                TraceLine("Tenant Id '{0}' invalid, is default tenant", tenantId);
                throw new ArgumentOutOfRangeException("tenantId");
            }

            Tenant.FrameworkTenant targetTenant = featureTenants.FirstOrDefault(t => t.Id == tenantId);

            if (targetTenant == null)
            {
                TraceLine("No tenant with Id '{0}' found", tenantId);
                throw new Tenant.Exceptions.TenantNotFoundException(
                    String.Format(CultureInfo.CurrentCulture,
                        Framework.Properties.Resources.TenantNotFoundError, tenantId));
            }

            // A tenant cannot be removed while any instance still refers to it, because that
            // instance would be left pointing at a tenant that no longer exists.
            if (featureInstances.Any(instance => instance.Value.TenantId == tenantId))
            {
                TraceLine("Tenant with Id '{0}' owns instances, cannot remove", tenantId);
                throw new Tenant.Exceptions.TenantOwnsInstancesException(
                    String.Format(CultureInfo.CurrentCulture,
                        Framework.Properties.Resources.TenantOwnsInstancesError, tenantId));
            }

            featureTenants.Remove(targetTenant);

            TraceLine("Tenant with Id '{0}' removed", tenantId);
        }

        /// <summary>
        /// Sets new replicated folder.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        public virtual void SetReplicatedFolder(string folderPath)
        {
            // Only full local paths are accepted here. The removal method below accepts any
            // non-empty path and resolves it first.
            if (string.IsNullOrEmpty(folderPath) || !folderPath.IsFullLocalPath())
            {
                throw new ArgumentOutOfRangeException("folderPath");
            }

            // FullName normalises the path, so equal paths written differently are stored once,
            // and duplicates are judged ignoring case.
            DirectoryInfo folder = new DirectoryInfo(folderPath);

            if (!ReplicatedFolders.Contains(folder.FullName, StringComparer.OrdinalIgnoreCase))
            {
                ReplicatedFolders.Add(folder.FullName);
            }
        }

        /// <summary>
        /// Removes the replicated folder.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        public virtual void RemoveReplicatedFolder(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                throw new ArgumentOutOfRangeException("folderPath");
            }

            DirectoryInfo folder = new DirectoryInfo(folderPath);

            if (ReplicatedFolders.Contains(folder.FullName, StringComparer.OrdinalIgnoreCase))
            {
                // Lower-case matching finds the same entry that the case-insensitive Contains
                // check above found.
                ReplicatedFolders.RemoveAt(ReplicatedFolders.FindIndex(fld => fld.ToLower() == folder.FullName.ToLower()));
            }
        }

        /// <summary>
        /// Gets a list of the known replicated folders, their path represented as a string.
        /// </summary>
        /// <value>The replicated folder names.</value>
        public virtual ReadOnlyCollection<string> ReplicatedFolderNames
        {
            get
            {
                // This is a read-only view of the live list, so callers see later changes but
                // cannot make their own.
                return ReplicatedFolders.AsReadOnly();
            }
        }

        /// <summary>Returns framework property names</summary>
        public ReadOnlyCollection<string> FrameworkPropertyNames
        {
            get
            {
                return new ReadOnlyCollection<string>(frameworkProperties.Keys.ToList());
            }
        }

        /// <summary>Sets a framework property</summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public virtual void SetFrameworkProperty(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentOutOfRangeException("name");
            }

            frameworkProperties[name] = value;
        }

        /// <summary>Removes a framework property</summary>
        /// <param name="name"></param>
        public virtual void RemoveFrameworkProperty(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentOutOfRangeException("name");
            }

            if (frameworkProperties.ContainsKey(name))
            {
                frameworkProperties.Remove(name);
            }
        }

        /// <summary>Returns a framework property value</summary>
        public string GetFrameworkProperty(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentOutOfRangeException("name");
            }

            string retval;
            if (frameworkProperties.TryGetValue(name, out retval))
            {
                return retval;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Installs a new FeatureClass from a class package
        /// </summary>
        /// <param name="packageFilePath">Full path to the package</param>
        public virtual void InstallFeatureClassFromFile(string packageFilePath)
        {
            string traceHeader = string.Format("{0} {1}", "InstallClass",
                Path.GetFileNameWithoutExtension(packageFilePath));

            using (FileTracerWrapper tracer = Framework.Diagnostics.FrameworkTraceHelper.GetFileTracerWrapper(traceHeader,
                "InstallClass", true))
            {
                using (Extractor installPackage = new Extractor(packageFilePath))
                {
                    // The features root must exist before the extracted package directory is moved
                    // under it.
                    DSRegistry.GetRegistry().Path.EnsureFeaturesPathExists();

                    FeatureClass newFeatureClass = installPackage.ExtractFeatureClass();

                    // The class is checked before any files move, so a duplicate class or an unmet
                    // dependency leaves the disk untouched.
                    VerifyFeatureClassForAdd(newFeatureClass);

                    // Each class is installed to <features path>\<class name>. Two classes with
                    // the same name would collide here, and VerifyDirectoryDoesNotExist below only
                    // removes an empty leftover folder.
                    newFeatureClass.DirectoryPath = Path.Combine(DSRegistry.GetRegistry().Path.FeaturesPath,
                        newFeatureClass.Name);
                    newFeatureClass.PackageFilename = Path.GetFileName(packageFilePath);

                    DirectoryInfo featureClassFolder = new DirectoryInfo(newFeatureClass.DirectoryPath);
                    VerifyDirectoryDoesNotExist(featureClassFolder);

                    DirectoryInfo packageDirectory = new DirectoryInfo(installPackage.TemporaryDirectory.FullName);
                    VerifyDirectoryExists(packageDirectory);

                    // The move renames the extraction folder, so installPackage.TemporaryDirectory
                    // no longer points at the files afterwards.
                    packageDirectory.MoveTo(featureClassFolder.FullName);

                    // pass in featureClassFolder not packageDirectory as the latter doesn't exist and is no longer valid
                    newFeatureClass.Install(featureClassFolder.FullName);

                    // Add admin full control to installed directory so admin can manage files/folders as needed
                    GrantAdminFolderAccess(featureClassFolder.FullName);

                    // The class is registered only after files, install and permissions succeed. A
                    // failure before this point leaves the directory in place but no registration.
                    AddClass(newFeatureClass);
                }
            }
        }

        static void GrantAdminFolderAccess(string directory)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(directory);

            if (!directoryInfo.Exists)
            {
                Trace.WriteLine(string.Format("Folder not found to grant permission on: \"{0}\"", directory));
                throw new DirectoryNotFoundException(directory);
            }

            // Create admin full control rule
            FileSystemAccessRule adminAllowControlrule = new FileSystemAccessRule(NTAccountExtensions.LocalAdministratorsGroup, 
                FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);

            // Get access control so that new rule can be added
            DirectorySecurity accessControl = directoryInfo.GetAccessControl();

            // Add new rule and set
            accessControl.AddAccessRule(adminAllowControlrule);
            directoryInfo.SetAccessControl(accessControl);
        }

        /// <summary>
        /// Returns the specified FeatureClass
        /// </summary>
        /// <param name="classId">The internal class Id of the FeatureClass to be returned</param>
        /// <returns>The FeatureClass requested or null if none exists</returns>
        public virtual Feature.FeatureClass GetClass(Guid classId)
        {
            if (classId == Guid.Empty)
            {
                // An empty Guid is reported as a null argument.
                throw new ArgumentNullException("classId");
            }

            if (!featureClasses.ContainsKey(classId))
            {
                return null;
            }

            return featureClasses[classId];
        }

        /// <summary>
        /// Get allowed sub classes for given feature instance.
        /// </summary>
        /// <param name="instance">The feature instance</param>
        /// <returns>A list of classes that it's parent can contain</returns>
        public virtual ReadOnlyCollection<Feature.FeatureClass> GetAllowedChildClasses(Feature.Interfaces.IFeatureInstance instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            if (instance.ClassType == Guid.Empty)
            {
                throw new ArgumentException("instance");
            }

            // A child class with Multiplicity 0 or below is never capped. One with Multiplicity 2
            // drops out once the parent has 2 children of that class.
            List<Feature.FeatureClass> featureClassList = featureClasses.Values.Where(featureClass => featureClass.ParentType == instance.ClassType).ToList();

            const int NoMultiplicity = 0;

            if (featureClassList.Count > 0)
            {
                List<Feature.FeatureClass> classesToBeRemoved = new List<Feature.FeatureClass>();

                foreach (Feature.FeatureClass featureClass in featureClassList)
                {
                    // Multiplicity here caps instances per parent. GetInstanceMultipleAllowed
                    // applies the same per-parent cap when an instance is created.
                    if (featureClass.Multiplicity > NoMultiplicity)
                    {
                        IList<Feature.Interfaces.IFeatureInstance> instances = GetChildInstancesOfClass(instance, featureClass.Type);

                        if (instances != null && instances.Count >= featureClass.Multiplicity)
                        {
                            classesToBeRemoved.Add(featureClass);
                        }
                    }
                }

                if (classesToBeRemoved.Count > 0)
                {
                    foreach (Feature.FeatureClass featureClass in classesToBeRemoved)
                    {
                        featureClassList.Remove(featureClass);
                    }
                }
            }

            return new ReadOnlyCollection<Feature.FeatureClass>(featureClassList);
        }

        /// <summary>
        /// Builds a list of features to uninstall, starting with the features that have no dependents.
        /// </summary>
        /// <returns>An ordered list of Ids to be used to uninstall FeatureClasses</returns>
        public virtual IEnumerable<Guid> BuildFeatureClassUninstallList()
        {
            return Feature.FeatureDependencyHelper.GetClassUninstallOrder(this);
        }

        /// <summary>
        /// Uninstalls the specified FeatureClass
        /// </summary>
        /// <param name="classId">The internal class Id of the FeatureClass to be removed</param>
        public virtual void UninstallFeatureClass(Guid classId)
        {
            string traceHeader = string.Format("{0} {1}", "UninstallClass", classId);

            using (FileTracerWrapper tracer = Framework.Diagnostics.FrameworkTraceHelper.GetFileTracerWrapper(traceHeader,
                "UninstallClass", true))
            {
                TraceLine("UninstallFeatureClass called for class id {0}", classId);

                // CanRemoveClass throws rather than returning false, so a class with instances or
                // dependents raises an exception here.
                if (CanRemoveClass(classId))
                {
                    FeatureClass featureClass = GetClass(classId);

                    TraceLine("Uninstalling class {0} ({1})", featureClass.Name, classId);

                    // the files to be deleted
                    string dirPath = featureClass.DirectoryPath;

                    // Loop through the assemblies to find all assemblies that could be InstallUtil executed
                    IList<string> loadedAssemblyFiles = featureClass.FindLoadedInstallUtilAssemblies(dirPath);

                    // Check that none of these assemblies are loaded since they cannot be unloaded currently
                    if (!IsNullOrEmpty(loadedAssemblyFiles))
                    {
                        TraceLine("[FrameworkControllerBase.UninstallFeature] The following assemblies are in use so the feature cannot be uninstalled:");
                        foreach (string loadedAssemblyFile in loadedAssemblyFiles)
                        {
                            TraceLine(loadedAssemblyFile);
                        }
                        throw new Install.Exceptions.CannotDeleteLoadedAssemblyException { Files = loadedAssemblyFiles };
                    }

                    DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
                    string lockedFile;

                    // Uninstall runs only if every file in the class folder can be opened
                    // exclusively; lockedFile names the first file that blocks it.
                    if (!FileUtilities.CanGetExclusiveAccess(dirInfo, out lockedFile))
                    {
                        throw new CannotGetExclusiveAccessException { FolderName = dirInfo.FullName, FileName = lockedFile };
                    }

                    // Uninstall
                    featureClass.Uninstall(dirPath);

                    // Delete directory, this must occur after the uninstall to allow access to the files by the uninstall code
                    TraceLine("[FrameworkControllerBase.UninstallFeature] Deleting feature directory: {0}", dirPath);
                    dirInfo.Delete(true);

                    TraceLine("[FrameworkControllerBase.UninstallFeature]Removing Feature Class: {0} ({1})", featureClass.Name, featureClass.Type);
                    //Clean the feature class store
                    featureClasses.Remove(featureClass.Type);

                    // Update Storage
                    DeleteFromStorage(featureClass);

                    TraceLine("[FrameworkControllerBase.UninstallFeature] Completed successfully");
                }
            }
        }

        /// <summary>
        /// Install a new instance of a given class
        /// </summary>
        /// <param name="featureClass">The class from which to derive the instance</param>
        /// <param name="parent">The parent of the new instance or null if the new instance is to be a top level instance</param>
        /// <param name="data">The data dictionary to be associated with the new instance</param>
        /// <returns>The new feature instance</returns>
        public virtual Feature.Interfaces.IFeatureInstance CreateInstance(Feature.FeatureClass featureClass, Feature.Interfaces.IFeatureInstance parent, InstanceProperties data)
        {
            return CreateInstance(featureClass, parent, data, Guid.NewGuid());
        }

        /// <summary>
        /// Install a new instance of a given class
        /// </summary>
        /// <param name="featureClass">The class from which to derive the instance</param>
        /// <param name="parent">The parent of the new instance or null if the new instance is to be a top level instance</param>
        /// <param name="data">The data dictionary to be associated with the new instance</param>
        /// <param name="id">The specific Id to use for the new instance</param>
        /// <returns>The new feature instance</returns>        
        public virtual Feature.Interfaces.IFeatureInstance CreateInstance(Feature.FeatureClass featureClass, Feature.Interfaces.IFeatureInstance parent, InstanceProperties data, Guid id)
        {
            if (featureClass == null)
            {
                throw new ArgumentNullException("featureClass");
            }

            if (Guid.Empty == id)
            {
                throw new ArgumentException("id");
            }

            string traceHeader = string.Format("{0} {1}", "CreateInstance", featureClass.Name);

            using (FileTracerWrapper tracer = Framework.Diagnostics.FrameworkTraceHelper.GetFileTracerWrapper(traceHeader,
                "CreateInstance", true))
            {
                // A duplicate caller-supplied Id is refused before any multiplicity or dependency
                // check.
                if (GetInstance(id) != null)
                {
                    throw new Feature.Exceptions.FeatureInstanceCreationException(
                        string.Format(CultureInfo.CurrentCulture, Framework.Properties.Resources.IdAlreadyExistsError, id));
                }

                // A null parent counts top-level instances, because GetChildInstancesOfClass maps
                // null to the empty parent Id.
                if (!GetInstanceMultipleAllowed(featureClass, parent))
                {
                    throw new Feature.Exceptions.MaximumInstanceMultiplicityReachedException();
                }

                IList<Guid> missingDependencies = Feature.FeatureDependencyHelper.GetMissingInstanceDependencies(featureClass, parent);

                if (!IsNullOrEmpty(missingDependencies))
                {
                    throw new Feature.Exceptions.FeatureInstanceDependencyNotFoundException(featureClass.Type, missingDependencies);
                }

                // Create new instance
                // Make deployment call on Instance type to let instance configure.
                Feature.Interfaces.IFeatureInstance instance = featureClass.CreateInstance(parent, data, id);

                // The instance joins the list only after Deploy succeeds, so a failed deploy
                // leaves no registration.
                Feature.Interfaces.IFeatureInstance deployedInstance = DeployInstance(parent, data, instance);

                return deployedInstance;
            }
        }

        /// <summary>
        /// This function returns a list of instances which have no parents - they are the root instances.
        /// </summary>
        /// <returns>Ordered list of root instances.</returns>
        public virtual IEnumerable<Guid> FindRootInstances()
        {
            // Top-level instances are those whose parent Id is Guid.Empty, the same marker
            // GetChildInstances uses for a null parent.
            return FeatureInstances.Where(x => x.ParentInstance.Equals(Guid.Empty)).Select(x => x.Id).ToList();
        }

        /// <summary>
        /// Returns the specified FeatureInstance
        /// </summary>
        /// <param name="instanceId">The internal Id of the instance to be returned</param>
        /// <returns>The instance specified by instanceId or null if no such instance exists</returns>
        public virtual Feature.Interfaces.IFeatureInstance GetInstance(Guid instanceId)
        {
            if (instanceId == Guid.Empty)
            {
                throw new ArgumentNullException("instanceId");
            }

            if (!featureInstances.ContainsKey(instanceId))
            {
                return null;
            }
            return featureInstances[instanceId];
        }

        /// <summary>
        /// Find the instance in Feature Instances collection based on Instance Name
        /// </summary>
        /// <param name="instanceName">The name of the instance to be returned</param>
        /// <returns>The instance specified by instanceName or null if no such instance exists</returns>
        public virtual Feature.Interfaces.IFeatureInstance GetInstance(string instanceName)
        {
            // Only the empty string is rejected; null passes through and matches instances with no
            // name value. The name entry is read through an indexer, so an instance without it may
            // throw, depending on the ReadOnlyData type.
            if (instanceName == String.Empty)
            {
                throw new ArgumentNullException("instanceName");
            }

            List<Feature.Interfaces.IFeatureInstance> linqResults = featureInstances.Values.Where(instance =>
                instance.ReadOnlyData[ReadOnlyDataInstanceNameKey] == instanceName).ToList();

            if (linqResults.Count > 0)
            {
                // If several instances share a name, the first one found is returned.
                return linqResults[0];
            }

            return null;
        }

        /// <summary>
        /// Returns a list of child instances of the specified parent or all the instances if no parent is specified
        /// </summary>
        /// <param name="parentInstance">The parent to be targeted or null if all instances are to be returned</param>
        /// <returns>The list of instances requested</returns>
        public virtual ReadOnlyCollection<Feature.Interfaces.IFeatureInstance> GetChildInstances(Feature.Interfaces.IFeatureInstance parentInstance)
        {
            // A null parent selects the top-level instances, not all instances as the summary
            // says.
            Guid parentId = (parentInstance == null) ? Guid.Empty : parentInstance.Id;
            return (new ReadOnlyCollection<Feature.Interfaces.IFeatureInstance>(featureInstances.Values.Where(instance =>
                instance.ParentInstance == parentId).ToList()));
        }

        /// <summary>Returns a list of instances of the specified type</summary>
        public virtual ReadOnlyCollection<Feature.Interfaces.IFeatureInstance> GetInstancesOfClass(Guid classId)
        {
            if (classId == Guid.Empty)
            {
                throw new ArgumentNullException("classId");
            }
            return (new ReadOnlyCollection<Feature.Interfaces.IFeatureInstance>(featureInstances.Values.Where(instance =>
                instance.ClassType == classId).ToList()));
        }

        /// <summary>
        /// Returns a list of the child instances of the specified parent that are of the specified class Id
        /// </summary>
        /// <param name="classType">The Id of the class type of the instances to be returned</param>
        /// <param name="parentInstance">The parent of the instances to be returned</param>
        /// <returns>The list of instances requested</returns>
        public virtual ReadOnlyCollection<Feature.Interfaces.IFeatureInstance> GetChildInstancesOfClass(Feature.Interfaces.IFeatureInstance parentInstance, Guid classType)
        {
            if (classType == Guid.Empty)
            {
                throw new ArgumentException("classType");
            }

            Guid parentId = (parentInstance == null) ? Guid.Empty : parentInstance.Id;
            return (new ReadOnlyCollection<Feature.Interfaces.IFeatureInstance>(featureInstances.Values.Where(instance =>
                instance.ParentInstance == parentId
                && instance.ClassType == classType).ToList()));
        }

        /// <summary>
        /// Returns list of all descendents of given feature instance.
        /// </summary>
        /// <param name="parentInstance">The parent feature instance.</param>
        /// <returns>A list of descendents.</returns>
        public virtual ReadOnlyCollection<Feature.Interfaces.IFeatureInstance> GetDescendentInstances(Feature.Interfaces.IFeatureInstance parentInstance)
        {
            return GetDescendentInstances(parentInstance, 
                (Feature.Interfaces.IFeatureInstance featureInstance) => { return true; });
        }

        /// <summary>
        /// Returns list of all descendents of a given class type of a given feature instance.
        /// </summary>
        /// <param name="parentInstance">The parent feature instance.</param>
        /// <param name="classType">The Id of the class type of the instances to be returned</param>
        /// <returns>A list of descendents.</returns>
        public virtual ReadOnlyCollection<Feature.Interfaces.IFeatureInstance> GetDescendentInstancesOfClass(Feature.Interfaces.IFeatureInstance parentInstance, Guid classType)
        {
            Predicate<Feature.Interfaces.IFeatureInstance> test = (Feature.Interfaces.IFeatureInstance featureInstance) =>
                {
                    return featureInstance.ClassType == classType;
                };

            return GetDescendentInstances(parentInstance, test);
        }

        /// <summary>
        /// Returns the root parent of given instance.
        /// </summary>
        /// <param name="instance">The instance to query</param>
        /// <returns>The root parent or the given instance if it is a root parent</returns>
        public virtual Feature.Interfaces.IFeatureInstance GetRootParentInstance(Feature.Interfaces.IFeatureInstance instance)
        {
            Feature.Interfaces.IFeatureInstance parent = instance;

            // The walk follows parent Ids to the top. If a parent Id is not registered,
            // GetInstance returns null and the next step dereferences it.
            while (!parent.ParentInstance.Equals(Guid.Empty))
            {
                parent = GetInstance(parent.ParentInstance);
            }

            return parent;
        }

        /// <summary>
        /// Returns a list of all the instances that have Windows services
        /// </summary>
        public virtual ReadOnlyCollection<Feature.Interfaces.IFeatureInstance> GetWindowsServiceInstances()
        {
            return new ReadOnlyCollection<Feature.Interfaces.IFeatureInstance>(FeatureInstances.Where(IsWindowsServiceInstance).ToList()); 
        }

        /// <summary>
        /// Question an instance as to whether it is a Windows service
        /// </summary>
        /// <param name="instance">The instance to query</param>
        /// <returns>True if the instance is a Windows service instance</returns>
        private static bool IsWindowsServiceInstance(Feature.Interfaces.IFeatureInstance instance)
        {
            return instance.IsWindowsService();
        }

        /// <summary>
        /// Returns a list of all the instances that are Web applications
        /// </summary>
        public virtual List<Feature.Interfaces.IFeatureInstance> GetWebApplicationInstances()
        {
            return new List<Feature.Interfaces.IFeatureInstance>(FeatureInstances.Where(IsWebApplicationInstance)); 
        }

        /// <summary>
        /// Question an instance as to whether it is a Web application
        /// </summary>
        /// <param name="instance">The instance to query</param>
        /// <returns>True if the instance is a Web application instance</returns>
        private static bool IsWebApplicationInstance(Feature.Interfaces.IFeatureInstance instance)
        {
            return instance.IsWebApplication();
        }

        /// <summary>
        /// Deletes all instances
        /// </summary>
        public virtual void DeleteAllInstances()
        {
            // The order comes from FeatureDependencyHelper, so each instance is deleted only after
            // the instances that depend on it.
            IEnumerable<Guid> instances = Feature.FeatureDependencyHelper.GetInstanceDeletionOrder(this);

            foreach (Guid instance in instances)
            {
                TraceLine("Removing feature instance {0}", instance);
                // Lookups rely on each listed Id still being registered when its turn comes.
                DeleteLeafInstance(GetInstance(instance));
            }
        }

        /// <summary>
        /// Deletes a specified instance and optionally all of its children - recursively
        /// </summary>
        /// <param name="instanceId">The Id of the instance to be deleted</param>
        /// <param name="recursive">Whether or not to delete all the descendents of the instance to be deleted as well</param>
        public virtual void DeleteInstance(Guid instanceId, bool recursive)
        {
            string traceHeader = string.Format("{0} {1}", "DeleteInstance", instanceId);

            using (FileTracerWrapper tracer = Framework.Diagnostics.FrameworkTraceHelper.GetFileTracerWrapper(traceHeader,
                "DeleteInstance", true))
            {
                TraceLine("DeleteInstance starts for instance id {0} with recursive: {1}", instanceId, recursive);

                if (instanceId == Guid.Empty)
                {
                    throw new ArgumentNullException("instanceId");
                }

                Feature.Interfaces.IFeatureInstance toBeDeleted = GetInstance(instanceId);
                if (toBeDeleted == null)
                {
                    throw new Feature.Exceptions.FeatureInstanceNotFoundException(instanceId);
                }

                TraceLine("DeleteInstance: toBeDeleted instance type is {0}", toBeDeleted.GetType().AssemblyQualifiedName);

                Feature.FeatureClass featureClass = GetClass(toBeDeleted.ClassType);
                if (featureClass == null)
                {
                    throw new Feature.Exceptions.FeatureClassNotFoundException() { FeatureId = toBeDeleted.ClassType };
                }

                TraceLine("DeleteInstance toBeDeleted feature class is {0} ({1})", featureClass.Name, featureClass.Type);

                // Even a non-recursive delete goes through the dependency order, so the returned
                // list decides what else, if anything, is removed.
                var toBeDeletedIds = Feature.FeatureDependencyHelper.GetInstanceDeletionOrder(this, toBeDeleted.Id, recursive);

                foreach (Guid toBeDeletedInstance in toBeDeletedIds)
                {
                    DeleteLeafInstance(GetInstance(toBeDeletedInstance));
                }

                TraceLine("DeleteInstance removed feature with instance id: {0} ", instanceId);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Loads the startup FeatureList stored as a a serialized list in a file specified in App.Config
        /// </summary>
        public virtual void Load()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Saves the FeatureList as a serialized list to file specified in App.Config
        /// </summary>
        public virtual void Save()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Delete the FeatureInstance from storage.
        /// </summary>
        /// <param name="toBeDeleted">The FeatureInstance to delete.</param>
        /// <exception cref="System.NotImplementedException">Always thrown in this class.</exception>
        protected virtual void DeleteFromStorage(Feature.Interfaces.IFeatureInstance toBeDeleted)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Create the FeatureInstance in storage.
        /// </summary>
        /// <param name="instance">The FeatureInstance to create.</param>
        /// <exception cref="System.NotImplementedException">Always thrown in this class.</exception>
        protected virtual void CreateInStorage(Feature.Interfaces.IFeatureInstance instance)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Create the FeatureClass in storage.
        /// </summary>
        /// <param name="featureClass">The FeatureClass to create.</param>
        /// <exception cref="System.NotImplementedException">Always thrown in this class.</exception>
        protected virtual void CreateInStorage(Feature.FeatureClass featureClass)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Delete a FeatureClass from storage.
        /// </summary>
        /// <param name="toBeDeleted">The FeatureClass to delete.</param>
        /// <exception cref="System.NotImplementedException">Always thrown in this class.</exception>
        protected virtual void DeleteFromStorage(Feature.FeatureClass toBeDeleted)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Adds the given class to the FeatureController
        /// </summary>
        /// <param name="featureClass">The FeatureClass to be added</param>
        public virtual void AddClass(Feature.FeatureClass featureClass)
        {
            if (featureClass == null)
            {
                throw new ArgumentNullException("featureClass");
            }

            if (featureClasses.ContainsKey(featureClass.Type))
            {
                throw new Feature.Exceptions.ClassAlreadyAddedException(featureClass.Type);
            }

            if (string.IsNullOrEmpty(featureClass.DirectoryPath))
            {
                throw new ArgumentException("featureClass.DirectoryPath");
            }

            IList<Feature.FeatureDependency> featureDependencies = Feature.FeatureDependencyHelper.GetDependencies(featureClass);
            IList<Guid> missingClassDependencies = Feature.FeatureDependencyHelper.GetMissingClasses(this, featureDependencies);
            if (!IsNullOrEmpty(missingClassDependencies))
            {
                throw new Feature.Exceptions.ClassDependencyNotFoundException(featureClass.Type, missingClassDependencies);
            }

            featureClasses.Add(featureClass.Type, featureClass);

            featureClass.FrameworkController = this;

            // Update Storage
            CreateInStorage(featureClass);
        }

        /// <summary>
        /// Removes the specified FeatureClass from the FeatureController and removes its class directory
        /// </summary>
        /// <param name="classType">The internal class Id of the FeatureClass to be removed</param>
        public virtual void RemoveClass(Guid classType)
        {
            if (CanRemoveClass(classType))
            {
                Feature.FeatureClass classToDelete = GetClass(classType);

                // remove it from the containers
                featureClasses.Remove(classType);

                // Update Storage
                DeleteFromStorage(classToDelete);
            }
        }

        /// <summary>
        /// Determine if the FeatureClass can be removed by ensuring that no instances exist and no other classes depend upon it.
        /// </summary>
        /// <param name="classId">The internal class Id of the FeatureClass to be verified</param>
        /// <returns>True if the FeatureClass can be removed or an exception will be thrown if not</returns>
        protected virtual bool CanRemoveClass(Guid classId)
        {
            if (classId == Guid.Empty)
            {
                throw new ArgumentException("classId");
            }

            // Check to see if the class is there first
            Feature.FeatureClass featureClass = GetClass(classId);
            if (featureClass == null)
            {
                throw new Feature.Exceptions.FeatureClassNotFoundException();
            }

            // Check to see that no instances of the class exist first.
            if (!IsNullOrEmpty(GetInstancesOfClass(classId)))
            {
                throw new Feature.Exceptions.InstancesOfClassExistException(classId);
            }

            // Then check to see if any other classes are dependent upon the class to be deleted
            IList<Feature.FeatureClass> dependentClasses = Feature.FeatureDependencyHelper.GetDirectClassDependents(this, classId);
            if (!IsNullOrEmpty(dependentClasses))
            {
                TraceLine("[FrameworkControllerBase.UninstallFeature] Cannot uninstall feature. The following features are dependent upon it:");
                foreach (Feature.FeatureClass dependentClass in dependentClasses)
                {
                    TraceLine(" {0}, {1}",dependentClass.Name, dependentClass.Type);
                }

               throw new Feature.Exceptions.FeatureDependenciesExistException(dependentClasses.Select(x=>x.Type));
            }

            return true;
        }

        private bool GetInstanceMultipleAllowed(Feature.FeatureClass featureClass, Feature.Interfaces.IFeatureInstance parent)
        {
            const int MultipleInstancesAllowed = -1;
            bool permitted;

            // -1 or below means no limit. 0 allows no instances, and N allows N per parent, for
            // example 1 when there are no siblings yet.
            if (featureClass.Multiplicity <= MultipleInstancesAllowed)
            {
                permitted = true;       // there is no maximum, multiple instances are permitted.
            }
            else
            {
                // We pass in the parent here to determine whether we are permitted to create further instances
                // of the class under the parent.
                IList<Feature.Interfaces.IFeatureInstance> siblings = GetChildInstancesOfClass(parent, featureClass.Type);

                // Permitted only while the number of existing siblings is below the class multiplicity
                permitted = (siblings != null && siblings.Count < featureClass.Multiplicity);
            }
            return permitted;
        }

        /// <summary>
        /// Extra dependencies are attached before Deploy so the instance deploys with its full
        /// dependency set.
        /// </summary>
        private Feature.Interfaces.IFeatureInstance DeployInstance(Feature.Interfaces.IFeatureInstance parent, InstanceProperties data, Feature.Interfaces.IFeatureInstance instance)
        {
            // Add additional instance dependencies.
            Feature.FeatureDependencyHelper.BuildAdditionalInstanceDependencies(instance);

            instance.Deploy(parent, data);

            // Add it to the list of instances
            featureInstances.Add(instance.Id, instance);

            // Update Storage
            CreateInStorage(instance);

            return instance;
        }

        /// <summary>
        /// Deletes a leaf instance, leaf instances are those instances that are not dependent upon by other instances.
        /// </summary>
        /// <param name="instance">The instance to be deleted</param>        
        private void DeleteLeafInstance(Feature.Interfaces.IFeatureInstance instance)
        {
            TraceLine("DeleteLeafInstance: id:{0}, Deployed: {1}", instance.Id, instance.IsDeployed);

            // Tell instance to get ready to delete - e.g., remove themselves from processing
            instance.Retract();

            // Get rid of it
            featureInstances.Remove(instance.Id);

            // Update Storage
            DeleteFromStorage(instance);

            TraceLine("DeleteLeafInstance: removed feature instance with id: {0} ", instance.Id);
        }

        private ReadOnlyCollection<Feature.Interfaces.IFeatureInstance> GetDescendentInstances(Feature.Interfaces.IFeatureInstance parentInstance, Predicate<Feature.Interfaces.IFeatureInstance> test)
        {
            List<Feature.Interfaces.IFeatureInstance> descendants = new List<Feature.Interfaces.IFeatureInstance>();
            FindDescendents(parentInstance, test, descendants);
            return new ReadOnlyCollection<Feature.Interfaces.IFeatureInstance>(descendants);
        }

        /// <summary>
        /// This is a depth-first walk. A child that fails the predicate is still descended into, so
        /// matching grandchildren are found.
        /// </summary>
        private void FindDescendents(Feature.Interfaces.IFeatureInstance instance, Predicate<Feature.Interfaces.IFeatureInstance> predicate, ICollection<Feature.Interfaces.IFeatureInstance> accumulator)
        {
            IEnumerable<Feature.Interfaces.IFeatureInstance> children = GetChildInstances(instance);

            if (children != null)
            {
                // Recurse through children
                foreach (Feature.Interfaces.IFeatureInstance child in children)
                {
                    if (predicate(child))
                    {
                        accumulator.Add(child);
                    }

                    FindDescendents(child, predicate, accumulator);
                }
            }
        }

        /// <summary>
        /// Verifies whether or not the feature class can be added by checking dependencies
        /// </summary>
        /// <param name="featureClass">The FeatureClass to be added</param>
        protected void VerifyFeatureClassForAdd(Feature.FeatureClass featureClass)
        {
            if (featureClass == null)
            {
                throw new ArgumentNullException("featureClass");
            }

            // Verify that the feature can be added by checking that it has not already been added and that its dependencies are met

            TraceLine("[FrameworkControllerBase.VerifyFeatureClassForAdd] Checking that the feature can be added...");

            // This duplicate check runs before install and raises a different exception from
            // AddClass's check of the same condition.
            if (featureClasses.Keys.Contains(featureClass.Type))
            {
                TraceLine("[FrameworkControllerBase.VerifyFeatureClassForAdd] A Feature class already exists for type: {0}", featureClass.Type);
                throw new Install.Exceptions.FeatureAlreadyInstalledException();
            }

            Feature.FeatureDependencyHelper.VerifyFeatureClassDependencies(this, featureClass);

            TraceLine("[FrameworkControllerBase.VerifyFeatureClassForAdd] The feature can be added.");

        }
        #endregion

        private static void VerifyDirectoryExists(DirectoryInfo directory)
        {
            if (!directory.Exists)
            {
                TraceLine("[FrameworkControllerBase.VerifyDirectoryExists] Directory {0} does not exist", directory.FullName);
                throw new DirectoryNotFoundException();
            }
        }

        private static void VerifyDirectoryDoesNotExist(DirectoryInfo directory)
        {
            if (directory.Exists)
            {
                TraceLine("[FrameworkControllerBase.VerifyDirectoryDoesNotExist] Directory {0} already exists, attempting to recreate", directory.FullName);
                // A leftover folder is deleted only when it is empty; a non-empty one stops the
                // install so existing files are never overwritten.
                if (!FileUtilities.IsEmpty(directory))
                {
                    TraceLine("[FrameworkControllerBase.VerifyDirectoryDoesNotExist] Directory {0} is not empty, cannot delete", directory.FullName);
                    throw new Install.Exceptions.DirectoryAlreadyExistsException() { DirectoryName = directory.FullName };
                }
                directory.Delete();
                TraceLine("[FrameworkControllerBase.VerifyDirectoryDoesNotExist] Directory {0} deleted", directory.FullName);
            }
        }

        private static bool IsNullOrEmpty<T>(ICollection<T> collection)
        {
            return (collection == null || collection.Count == 0);
        }

        /// <summary>
        /// Wrapper for trace operation
        /// </summary>
        protected static void TraceLine([Localizable(false)] string formatter, params object[] args)
        {
            // With no arguments, string.Format still treats braces in the text as format items.
            Trace.WriteLine(string.Format(formatter, args));
        }

    }

}
