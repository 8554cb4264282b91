/*
 * Works out, for a PowerShell call, which authentication features must be deployed, retracted or
 * installed so that the deployed authentication methods match a required set. ProcessRecord parses
 * the deployed methods into protocols and converts the available package objects through
 * GetAuthPackagesCommand.ToAuthPackage. It marks each authentication package as selected only if
 * its protocol choice is in RequiredMethods, then passes both lists to GetProtocolUpdates. That
 * method sorts packages into deploy, retract and install lists using the small predicate factories
 * at the end of the class, and orders the install and web feature lists through
 * FeatureDependencyHelper. The result is written to the pipeline as one
 * GetAuthPackagesUpdateResult.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Cmdlets
{
    [Cmdlet(VerbsCommon.Get, "DSAuthPackagesUpdate", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class GetAuthPackagesUpdate : PSCmdlet
    {
        public static readonly string CommandName = "Get-DSAuthPackagesUpdate"; 
        private const string AuthenticationProtocols = "DSAuthPackagesUpdate";


        [Parameter(Mandatory = true)]
        public Collection<PSObject> AvailablePackages { get; set; }
        [Parameter(Mandatory = true)]
        public Collection<string> RequiredMethods { get; set; }
        [Parameter(Mandatory = true)]
        public Collection<PSObject> DeployedAuthMethods { get; set; }

        /// <summary>
        /// Any exception thrown while building the update is reported as a non-terminating error
        /// whose error id is the exception's full type name, so nothing is written to the output in
        /// that case.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                var authProtocols = DeployedAuthMethods.ToArray();
                var protocolInstalled = ProtocolsParser.Parse(authProtocols);

                var packages = AvailablePackages.Select(GetAuthPackagesCommand.ToAuthPackage).ToList();
                //set selected
                var authPackages = packages.OfType<AuthenticationPackage>().ToList();
                foreach (var authPackage in authPackages)
                {
                    // Selection is overwritten from RequiredMethods, replacing any
                    // SelectedByDefault value set by ToAuthPackage; the match is exact string
                    // equality on ProtocolChoice.
                    var isSelected = RequiredMethods.Contains(authPackage.ProtocolChoice);
                    authPackage.IsSelected = isSelected;
                }

                // When no package matched, an error is written but processing continues, so a
                // result is still produced in which every authentication package whose feature
                // class is deployed is retracted.
                if(!authPackages.Any(ap=>ap.IsSelected))
                {
                    WriteError(new ErrorRecord(new Exception("No specified authentication methods found"), "", ErrorCategory.InvalidArgument, null));
                }

                var result = GetProtocolUpdates(packages, protocolInstalled);

                WriteObject(result);
            }
            catch(Exception e)
            {
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        /// <summary>
        /// Public and static so it can run on lists built elsewhere; it reads IsSelected,
        /// IsClassInstalled, FeatureClassId, Name and Dependencies of the packages, and only
        /// FeatureClassId of the protocols.
        /// </summary>
        public static GetAuthPackagesUpdateResult GetProtocolUpdates(IList<Package> availablePackages,
            IList<AuthenticationProtocol> protocols)
        {
            var featureClassesToInstall = new List<Package>();
            var featuresToRetract = new List<string>();
            var featuresToDeploy = new List<string>();
            var webFeaturesToRetract = new List<string>();
            var webFeaturesToDeploy = new List<string>();

            //authenticationpackage do not have dependencies, just do a linq cast
            var requiredPackages =
                availablePackages.OfType<AuthenticationPackage>()
                    .Where(authPackage => authPackage.IsSelected)
                    .Cast<Package>()
                    .ToList();

            var allAuthentcationPackages = availablePackages.OfType<AuthenticationPackage>().ToList();
            foreach (var authPackage in allAuthentcationPackages)
            {
                // An unselected package whose feature class appears among the deployed protocols
                // is retracted, together with those of its dependencies that no selected package
                // still needs.
                if (!authPackage.IsSelected && protocols.Any(IsProtocolFeatureClass(authPackage)))
                {
                    featuresToRetract.Add(authPackage.FeatureClassId);
                    var webFeatures = authPackage.Dependencies.Where(HasDependency(requiredPackages));
                    webFeaturesToRetract.AddRange(webFeatures);
                }

                // Only selected packages that are not already deployed go further. For example, if
                // A is selected and not deployed and B is unselected but deployed, A goes to the
                // deploy list and B to the retract list, while a selected, already deployed
                // package produces no change.
                if (!authPackage.IsSelected || protocols.Any(IsProtocolFeatureClass(authPackage))) continue;
                featuresToDeploy.Add(authPackage.FeatureClassId);
                //add if not installed
                if(!authPackage.IsClassInstalled)
                    featureClassesToInstall.Add(authPackage);
                foreach (var dependency in authPackage.Dependencies)
                {
                    // Dependencies equal to this fixed identifier, in any letter case, are neither
                    // installed nor added to the web features to deploy; HasDependency excludes
                    // the same identifier from retraction.
                    if (string.Compare(dependency, "f6187c57-9ed1-4169-9c81-bfd94c9b1123", StringComparison.OrdinalIgnoreCase) == 0) continue;
                    var packageToInstall = availablePackages.FirstOrDefault(PackageNotInstalled(dependency));
                    // PackageNotInstalled yields null when the dependency is already installed or
                    // is not among the available packages; a package is added only once, matched
                    // by Name, even if several selected packages depend on it.
                    if (packageToInstall != null && !featureClassesToInstall.Any(fc=>fc.Name.Equals(packageToInstall.Name)))
                    {
                        featureClassesToInstall.Add(packageToInstall);
                    }
                    if(!webFeaturesToDeploy.Contains(dependency))
                        webFeaturesToDeploy.Add(dependency);
                }
            }

            //ensure ordering of what we'll be returning

            var frameworkController = DSRegistry.GetRegistry().FrameworkController;

            //order for install, so you will install base package first and so on

            var guidList = featureClassesToInstall.Select(fc => new Guid(fc.FeatureClassId)).ToList();
            // Feature class identifiers must parse as Guids here, or the Guid constructor throws;
            // the helper returns them in install order and they are mapped back to packages below.
            var fcsToInstall = FeatureDependencyHelper.GetClassInstallOrder(frameworkController, guidList).ToList();
            // Maps ordered Guids back to packages through Guid.ToString(), which is lowercase, so
            // the identifiers are compared without regard to case.
            featureClassesToInstall = fcsToInstall.Select(guid=>availablePackages.First(pkg=>string.Equals(pkg.FeatureClassId, guid.ToString(), StringComparison.OrdinalIgnoreCase))).ToList();

            //order for deployment, you will enable only the last dependencies first, all the way to the base package
            guidList = webFeaturesToRetract.Select(guid => new Guid(guid)).ToList();
            // Retraction uses the uninstall order and deployment the install order; the strings
            // come back in Guid.ToString() form, lowercase with hyphens, whatever the case of the
            // input.
            webFeaturesToRetract = FeatureDependencyHelper.GetClassUninstallOrder(frameworkController, guidList)
                .Select(guid => guid.ToString()).ToList();

            guidList = webFeaturesToDeploy.Select(guid => new Guid(guid)).ToList();
            webFeaturesToDeploy = FeatureDependencyHelper.GetClassInstallOrder(frameworkController, guidList).Select(guid => guid.ToString()).ToList();



            return new GetAuthPackagesUpdateResult
            {
                AuthFeaturesToDeploy = featuresToDeploy,
                WebFeaturesToDeploy = webFeaturesToDeploy,
                FeatureClassesToInstall = featureClassesToInstall.Select(fc=>fc.Name).ToList(),
                AuthFeaturesToRetract = featuresToRetract,
                WebFeaturesToRetract = webFeaturesToRetract
            };
        }

        /// <summary>
        /// Builds the filter for retracting a dependency: it is kept only if no selected package
        /// lists it among its Dependencies and it is not the fixed identifier. For example, if
        /// retracted B depends on X and Y and selected A depends on Y, only X is retracted.
        /// </summary>
        private static Func<string, bool> HasDependency(IEnumerable<Package> requiredProtocols)
        {
            return dependency =>
            {
                var requiredPackageDependencies =
                    requiredProtocols.Any(
                        req => req.Dependencies.Contains(dependency));

                var isProxyServiceClass = string.Compare(dependency,
                    "f6187c57-9ed1-4169-9c81-bfd94c9b1123",
                    StringComparison.OrdinalIgnoreCase) == 0;

                return !requiredPackageDependencies && !isProxyServiceClass;
            };
        }

        /// <summary>
        /// Matches a package whose FeatureClassId equals the dependency, ignoring case, and whose
        /// feature class is not yet installed.
        /// </summary>
        private static Func<Package, bool> PackageNotInstalled(string dep)
        {
            return p => string.Compare(p.FeatureClassId, dep, StringComparison.OrdinalIgnoreCase) == 0 && !p.IsClassInstalled;
        }

        /// <summary>
        /// Unlike PackageNotInstalled, this compares feature class identifiers with ordinal,
        /// case-sensitive string equality.
        /// </summary>
        private static Func<AuthenticationProtocol, bool> IsProtocolFeatureClass(AuthenticationPackage authPackage)
        {
            return p =>
                p.FeatureClassId == authPackage.FeatureClassId;
        }
    }

    /// <summary>
    /// Holds the lists returned by GetProtocolUpdates. Each starts empty and is replaced through
    /// the object initializer there; all hold feature identifiers except FeatureClassesToInstall,
    /// which holds package names.
    /// </summary>
    public class GetAuthPackagesUpdateResult
    {
        public List<string> AuthFeaturesToRetract = new List<string>();
        public List<string> WebFeaturesToRetract = new List<string>();
        public List<string> FeatureClassesToInstall = new List<string>();
        public List<string> WebFeaturesToDeploy = new List<string>();
        public List<string> AuthFeaturesToDeploy = new List<string>();
        /// <summary>
        /// True when any of the five lists has an entry; for example, one feature class to install
        /// and nothing else gives a count of one.
        /// </summary>
        public bool HavePackagesChanged
        {
            get
            {
                var numberOfChanges = FeatureClassesToInstall.Count + 
                    AuthFeaturesToRetract.Count +
                    AuthFeaturesToDeploy.Count +
                    WebFeaturesToRetract.Count + 
                    WebFeaturesToDeploy.Count;
                return numberOfChanges >0;
            }
        }
    }
}
