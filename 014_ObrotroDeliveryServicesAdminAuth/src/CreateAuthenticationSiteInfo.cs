/*
 * Turns a set of packages into the feature lists needed to create an authentication site.
 * AddAuthMethods picks the selected AuthenticationPackage entries. From them it builds three
 * lists: uninstalled packages to install (by Name, dependencies first), dependency feature class
 * IDs to deploy to the web application, and the selected packages' own class IDs to deploy to the
 * auth service. The three builders share one selection, and each clears its own list first, so a
 * second call replaces the earlier results. Merchandising server URLs are collected on their own
 * through AddMerchandisingServers. All lists are returned live through the properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Authentication.Model
{
    public class CreateAuthenticationSiteInfo : CreateSiteInfoBase
    {        
        #region Fields

        /// <summary>
        /// These two class IDs are left out of the web deployment walk, along with everything
        /// reachable only through them.
        /// </summary>
        public const string AuthServiceFeatureClassId = "f6187c57-9ed1-4169-9c81-bfd94c9b1123";
        public const string WebApplicationFeatureClassId = "1a6f66d6-1128-4c79-ad96-a7a0589f2d58";

        private readonly List<string> MerchandisingServers = new List<string>();
        private readonly List<string> FeaturesToInstall = new List<string>();
        private readonly List<string> WebFeaturesToDeploy = new List<string>();
        private readonly List<string> AuthFeaturesToDeploy = new List<string>();

        #endregion Fields
        #region Constructors

        #region AuthenticationSiteInfo

        public CreateAuthenticationSiteInfo(string hostBaseUrl, IISSite iisSite) : base(hostBaseUrl, iisSite)
        {
            
        }
        #endregion AuthenticationSiteInfo

        #endregion Constructors

        #region Properties

        public List<string> MerchandisingServerUrls
        {
            get
            {
                return MerchandisingServers;
            }
        }

        /// <summary>
        /// Gets the list of Feature class IDs to install 
        /// </summary>
        public List<string> InstallFeatures
        {
            get
            {
                return FeaturesToInstall;
            }
        }

        /// <summary>
        /// Gets the list of feature class IDs to deploy
        /// </summary>
        public List<string> DeployWebFeatures
        {
            get
            {
                return WebFeaturesToDeploy;
            }
        }

        /// <summary>
        /// Gets the list of feature class IDs to deploy
        /// </summary>
        public List<string> DeployAuthFeatures
        {
            get
            {
                return AuthFeaturesToDeploy;
            }
        } 

        #endregion Properties

        #region Public Methods
        #region AddMerchandisingServers

        public void AddMerchandisingServers(IEnumerable<string> merchandisingServers)
        {
            // Null or empty input is ignored. Otherwise the servers are appended as given, with no
            // duplicate check.
            if (merchandisingServers != null && merchandisingServers.Any())
            {
                MerchandisingServerUrls.AddRange(merchandisingServers);
            }
        }
        #endregion AddMerchandisingServers

        #region AddAuthMethods

        public void AddAuthMethods(IList<Package> packages)
        {
            // May return null when packages is null. Each builder treats null or empty input as
            // "clear and stop".
            List<Package> selectedAuthPackages = GetSelectedAuthMethods(packages);
            BuildFeaturesToInstall(packages, selectedAuthPackages);
            BuildWebFeaturesToDeploy(packages, selectedAuthPackages); 
            BuildAuthFeaturesToDeploy(packages, selectedAuthPackages);
        }

        #endregion AddAuthMethods

        #endregion Public Methods

        #region Private Methods
        private static List<Package> GetSelectedAuthMethods(IEnumerable<Package> packages)
        {
            // Keeps only AuthenticationPackage entries whose IsSelected is true, in their original
            // order.
            return packages == null
                       ? null
                       : packages.Where(p => p is AuthenticationPackage && ((AuthenticationPackage)p).IsSelected).ToList();
        }

        private void BuildFeaturesToInstall(IList<Package> packages, List<Package> selectedAuthPackages)
        {
            FeaturesToInstall.Clear();

            if (selectedAuthPackages == null || selectedAuthPackages.Count == 0
                || packages == null || packages.Count == 0)
            {
                return;
            }

            foreach (Package selectedPackage in selectedAuthPackages)
            {
                // Dependencies are added before the package itself. If selected A depends on B, B
                // on C, and none is installed, the list becomes C, B, A.
                BuildUninstalledDependencies(selectedPackage, packages);                

                // Entries are deduplicated by Name, so a package shared by several selected
                // packages appears once.
                if (!selectedPackage.IsClassInstalled && !FeaturesToInstall.Contains(selectedPackage.Name))
                {
                    FeaturesToInstall.Add(selectedPackage.Name);
                }
            }
        }

        private void BuildUninstalledDependencies(Package package, IEnumerable<Package> packages)
        {
            IList<string> featuresToInstall = package.Dependencies;
            // Dependencies is rebuilt on every call and is never null, so this only skips packages
            // without dependencies.
            if (featuresToInstall.Count == 0)
            {
                return;
            }
            // Each dependency ID is matched case-insensitively against FeatureClassId in the full
            // package list. IDs with no matching package are dropped.
            IEnumerable<Package> dependencies = featuresToInstall.Select(dep => packages.FirstOrDefault(p => string.Compare(p.FeatureClassId, dep, true) == 0)).
                                                                  Where(pkg => pkg != null);
            foreach (Package dependency in dependencies)
            {
                // The walk continues below installed packages too. An uninstalled package reached
                // only through an installed one is still added.
                BuildUninstalledDependencies(dependency, packages);

                if (!dependency.IsClassInstalled && !FeaturesToInstall.Contains(dependency.Name))
                {
                    FeaturesToInstall.Add(dependency.Name);
                }
            }
        }

        private void BuildWebFeaturesToDeploy(ICollection<Package> packages, ICollection<Package> selectedAuthPackages)
        {
            WebFeaturesToDeploy.Clear();  

            if (selectedAuthPackages == null || selectedAuthPackages.Count == 0
               || packages == null || packages.Count == 0)
            {
                return;
            }

            foreach (Package selectedPackage in selectedAuthPackages)
            {
                // Only dependencies are collected here; the selected packages' own class IDs go to
                // the auth list instead.
                BuildDeployDependencies(selectedPackage, packages);
            }
        }

        private void BuildDeployDependencies(Package package, IEnumerable<Package> packages)
        {
            IList<string> featuresToDeploy = package.Dependencies;
            if(featuresToDeploy.Count == 0)
            {
                return;
            }
            // Matches dependencies case-insensitively by class ID and excludes the auth-service
            // and web-application classes. Their subtrees are therefore never walked.
            IEnumerable<Package> dependencies = featuresToDeploy.Select(dep => packages.FirstOrDefault(p => string.Compare(p.FeatureClassId, dep, true) == 0)).
                                                                 Where(pkg => pkg != null 
                                                                              && string.Compare(pkg.FeatureClassId, AuthServiceFeatureClassId, true) != 0 
                                                                              && string.Compare(pkg.FeatureClassId, WebApplicationFeatureClassId, true) != 0);
            foreach (Package dependency in dependencies)
            {
                // Recursing first places deeper dependencies earlier in the deploy list.
                BuildDeployDependencies(dependency, packages);
                Logger.TraceInfo(string.Format("Dependency: {0}, {1}", dependency.Name, dependency.FeatureClassId));
                // Stores FeatureClassId, not Name. The duplicate check is an exact, case-sensitive
                // string match.
                if (!WebFeaturesToDeploy.Contains(dependency.FeatureClassId))
                {
                    WebFeaturesToDeploy.Add(dependency.FeatureClassId);
                }                
            }
        }

        private void BuildAuthFeaturesToDeploy(ICollection<Package> packages, ICollection<Package> selectedAuthPackages)
        {
            AuthFeaturesToDeploy.Clear();

            if (selectedAuthPackages == null || selectedAuthPackages.Count == 0
                || packages == null || packages.Count == 0)
            {
                return;
            }

            // One class ID per selected package, in selection order, with no duplicate check.
            AuthFeaturesToDeploy.AddRange(selectedAuthPackages.Select(p => p.FeatureClassId));
        }

        #endregion Private Methods
    }
}
