/*
 * Deployment step that installs the base roaming service under the selected IIS site at
 * /Obrotro/Roaming, by running the Install-DSRoamingFeature PowerShell cmdlet with a certificate.
 * At construction it gets a thumbprint from the first store instance's config, or from the first
 * certificate with a private key, and picks the matching certificate from the store. If none
 * matches, construction ends early and Execute later logs and skips the install. Otherwise the
 * runner and cmdlet are prepared, and Execute reloads the framework controller around the cmdlet
 * run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.PowerShell.Command.Runner;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Trace = System.Diagnostics.Trace;

namespace Obrotro.DeliveryServices.RoamingFeature.Installer.AccountsUpgrade
{
    public class InstallBaseAccountsServiceStep : DeploymentStep
    {
        private const string RoamingVirtualPath = "/Obrotro/Roaming";
        /// <summary>
        /// XPath to the thumb attribute of the first add entry under the certificates list in a
        /// store's config.
        /// </summary>
        private const string StoreCertificatePath = "/configuration/obrotro.deliveryservices/certificateManager/certificates/add[1]/@thumb";
        private ICommandRunner CmdRunner { get; set; }
        private PowerShellCommandNoResultBase InstallDsRoamingCmd { get; set; }
        private Guid OldRoamingInstanceid { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public InstallBaseAccountsServiceStep(Guid oldInstanceId)
        {
            this.OldRoamingInstanceid = oldInstanceId;

            Trace.WriteLine("RoamingFeatureInstance::InstallBaseAccountsServiceStep: Creating new step");
            // something went very very wrong
            var installDir = StoreFrontRegistry.GetAdministrationProperty("InstallDir") as string;
            // A missing or non-string install directory throws, so no step object is created.
            if (installDir == null)
            {
                throw new Exception("Unable to locate Administration Console installation directory.");
            }

            IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;

            // We are installing under the same web site as auth because we want it to appear
            // as part of the SF web application.
            var selectedWebsiteId = frameworkController.GetFrameworkProperty("SelectedIISWebSiteId");
            var hostBaseUrl = frameworkController.GetFrameworkProperty("HostBaseUrl");

            // True only when the host base URL's scheme is https; the Uri constructor throws for a
            // relative or malformed URL.
            var useHttps = new Uri(hostBaseUrl).Scheme == Uri.UriSchemeHttps;

            // We need the certificate store in order to get the store certificate
            var stores = new CertificateStoreBase();

            // The target thumbprint comes from GetStoreThumbPrint and is compared by string
            // equality; certificates with a null thumbprint are skipped.
            var certificate = stores.Certificates.FirstOrDefault(cert => cert.Thumbprint != null && cert.Thumbprint.Equals(GetStoreThumbPrint(frameworkController)));

            if (certificate == null)
            {
                Trace.WriteLine(string.Format("RoamingFeatureInstance::InstallBaseAccountsServiceStep: Unable to find a suitable store certificate."));
                // Returning early leaves CmdRunner and InstallDsRoamingCmd null, so Execute then
                // skips the install.
                return;
            }

            Trace.WriteLine(string.Format("RoamingFeatureInstance::InstallBaseAccountsServiceStep: Using certificate {0} - {1} for base instance.", certificate.FriendlyName, certificate.Thumbprint));

            var cmdletFolder = Path.Combine(installDir, "Cmdlets");
            var commandRunnerFactory = new CommandRunnerFactory();

            new UtilsPowerShellModule(commandRunnerFactory, Path.Combine(cmdletFolder, "UtilsModule.psm1"));
            new RoamingPowerShellModule(commandRunnerFactory, Path.Combine(cmdletFolder, "RoamingRecordsModule.psm1"));

            CmdRunner = commandRunnerFactory.Create(true);

            // AllowedAudience gets the same value as HostBaseUrl, and the chosen certificate
            // object is passed as is to the cmdlet.
            var installDsRoamingParams = new Dictionary<string, dynamic>
                {
                    { "SiteId", selectedWebsiteId },
                    { "VirtualPath", RoamingVirtualPath },
                    { "HostBaseUrl", hostBaseUrl },
                    { "AllowedAudience", hostBaseUrl },
                    { "UseHttps", useHttps },
                    { "Certificate", certificate }
                };

            this.InstallDsRoamingCmd = new PowerShellCommandNoResultBase("Install-DSRoamingFeature", installDsRoamingParams);
        }

        /// <summary>
        /// Reads the thumbprint from the first store instance's live config. If the XPath yields
        /// null, it falls back to the first store certificate with a private key, and stays null if
        /// there is none. With no store instances it returns an empty string.
        /// </summary>
        private string GetStoreThumbPrint(IFrameworkController frameworkController)
        {
            var dazzleInstances = AccountsUpgradeUtilities.GetStoreInstances(frameworkController);
            var thumbPrint = string.Empty;

            if (dazzleInstances.Count > 0)
            {
                // Only the first store in the controller's order is consulted, even when there are
                // several.
                var xmlDoc = AccountsUpgradeUtilities.GetCurrentConfig(dazzleInstances[0]);
                thumbPrint = xmlDoc.SelectText(StoreCertificatePath);

                if (thumbPrint == null)
                {
                    var stores = new CertificateStoreBase();
                    var certificate = stores.Certificates.FirstOrDefault(cert => cert.HasPrivateKey);

                    if (certificate != null)
                    {
                        thumbPrint = certificate.Thumbprint;
                    }
                }
            }

            return thumbPrint;
        }

        public override void Execute(IDictionary<string, dynamic> propertyBag)
        {
            Trace.WriteLine("RoamingFeatureInstance::InstallBaseAccountsServiceStep: Executing step");

            // CmdRunner is null only when the constructor returned early because no certificate
            // was found.
            if (this.CmdRunner == null)
            {
                Trace.WriteLine("RoamingFeatureInstance::InstallBaseAccountsServiceStep: No store certificate available, skipping install.");
                return;
            }

            IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;
            // Reloading before and after the cmdlet refreshes the controller's state from what the
            // cmdlet left behind.
            frameworkController.Load();
            this.CmdRunner.RunCommand(this.InstallDsRoamingCmd);
            frameworkController.Load();

            // reload the stale framework controller into the registry
            DSRegistry.GetRegistry().FrameworkController.Load();

            Trace.WriteLine("RoamingFeatureInstance::RoamingFeatureUpgrade: Completed default install of required Roaming components");
        }

        /// <summary>
        /// Empty: a rollback after this step leaves the installed service in place.
        /// </summary>
        public override void RollBack()
        {
        }

        public override void CheckPrerequisites()
        {
        }

        #region Modules
        public class UtilsPowerShellModule : PowerShellModule
        {
            /// <summary>
            /// Name and path are fixed per module; GetModulePath returns the .psm1 path passed in,
            /// built under the install directory's Cmdlets folder.
            /// </summary>
            public UtilsPowerShellModule(ICommandRunnerFactory factory, string path) : base(factory)
            {
                Name = "UtilsModule";
                ModuleFile = path;
            }

            public override string GetModulePath()
            {
                return ModuleFile;
            }
        }

        public class RoamingPowerShellModule : PowerShellModule
        {
            public RoamingPowerShellModule(ICommandRunnerFactory factory, string path) : base(factory)
            {
                Name = "RoamingRecordsModule";
                ModuleFile = path;
            }

            public override string GetModulePath()
            {
                return ModuleFile;
            }
        }
        #endregion Modules
    }
}
