/*
 * Manages authentication service sites through command objects. Most public methods build one
 * command, create a new runner from the inherited CommandRunnerFactory, run it, and then read the
 * result from the command's own properties. Summaries get their status messages rebuilt after each
 * read. Protocol changes are published to subscribers through an event aggregator resolved from
 * IoC, and a failure there is only logged. Package selection is worked out by comparing package
 * feature class ids with the protocols already deployed, and app-controller farms are turned into
 * server URIs for the token validation service.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.Model.Events;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Cmdlets;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell
{
    using System.Security.Cryptography.X509Certificates;
    using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;

    /// <summary>
    /// Implements both IAuthenticationBL and ITokenCertificateBL in one class, so callers using
    /// either interface reach the same command-running code and the same PowerShell module set up
    /// in the constructor.
    /// </summary>
    public class AuthenticationBL : PowerShellModule, IAuthenticationBL, ITokenCertificateBL
    {
        #region constructors/destructors

        /// <summary>
        /// The factory goes to the base class and is used from there as CommandRunnerFactory. Name
        /// and ModuleFile pick the module that the base class is set up with, and the module path
        /// is relative and uses a Windows separator.
        /// </summary>
        public AuthenticationBL(ICommandRunnerFactory commandRunnerFactory) : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed AuthenticationBL");
            Name = "AuthenticationModule";
            ModuleFile = "Cmdlets\\AuthenticationModule.psm1";
        }

        #endregion

        #region public functions

        /// <summary>
        /// Runs a single command for all sites, then edits each summary in place and returns the
        /// same list object the command filled. Null entries are skipped and stay in the returned
        /// list.
        /// </summary>
        public IList<AuthenticationSiteSummary> GetSummaries()
        {
            Logger.TraceInfo("[AuthenticationBL::GetSummaries] Get all authentication service summaries");

            GetAuthServicesSummaryCommand getAuthServicesSummaryCommand = new GetAuthServicesSummaryCommand();
            var commandRunner = CommandRunnerFactory.Create();
            commandRunner.RunCommand(getAuthServicesSummaryCommand);
            foreach (AuthenticationSiteSummary summary in getAuthServicesSummaryCommand.Summaries)
            {
                if (summary != null)
                {
                    // Clearing first leaves each summary with exactly its default messages plus at
                    // most one warning, whatever the command put there.
                    summary.StatusMessages.Clear();
                    summary.StatusMessages.AddRange(summary.GetDefaultStatusMessages());
                    // If no protocols available show status message
                    if (!summary.Protocols.Any(p => p.Enabled))
                    {
                        // Any is false both when every protocol is disabled and when Protocols is
                        // empty, so a site with no protocols at all also gets this warning.
                        summary.StatusMessages.Add(new StatusMessage()
                            {
                                StatusType = StatusType.Warning,
                                Text = Properties.Resources.AuthenticationBL_No_auth_protocols_enabled
                            });
                    }
                }
            }

            return getAuthServicesSummaryCommand.Summaries;
        }

        /// <summary>
        /// Same status-message rebuild as GetSummaries, but for one site chosen by IIS site id and
        /// virtual path. If the command yields no summary, null is returned without any rebuild.
        /// </summary>
        public AuthenticationSiteSummary GetSummary(long siteId, string virtualPath)
        {
            Logger.TraceInfo(Properties.Resources.AuthenticationBL_GetSummary);

            GetAuthenticationServiceSummaryCommand getAuthenticationServiceSummaryCommand = new GetAuthenticationServiceSummaryCommand(siteId, virtualPath);
            var commandRunner = CommandRunnerFactory.Create();
            commandRunner.RunCommand(getAuthenticationServiceSummaryCommand);
            AuthenticationSiteSummary summary = getAuthenticationServiceSummaryCommand.Summary;
            if (summary != null)
            {
                summary.StatusMessages.Clear();
                summary.StatusMessages.AddRange(summary.GetDefaultStatusMessages());
                // If no protocols available show status message
                if (!summary.Protocols.Any(p => p.Enabled))
                {
                    summary.StatusMessages.Add(new StatusMessage()
                        {
                            StatusType = StatusType.Warning,
                            Text = Properties.Resources.AuthenticationBL_No_auth_protocols_enabled
                        });
                }
            }
            return summary;
        }

        /// <summary>
        /// Nothing is read back from the command, so the method returns as soon as RunCommand
        /// returns.
        /// </summary>
        public void CreateSite(CreateAuthenticationSiteInfo createAuthenticationSiteInfo)
        {
            Logger.Info(Properties.Resources.AuthenticationBL_CreateSite_Creating_the_Authentication_Service);
            CreateAuthenticationServiceCommand createAuthenticationServiceCommand = new CreateAuthenticationServiceCommand(createAuthenticationSiteInfo);
            var commandRunner =  CommandRunnerFactory.Create();
            commandRunner.RunCommand(createAuthenticationServiceCommand);
        }

        /// <summary>
        /// The site to remove is identified only by its IIS details, which are passed unchanged to
        /// the command.
        /// </summary>
        public void RemoveService(IISSiteDetails iisSiteDetails)
        {
            Logger.Info(Properties.Resources.AuthenticationBL_RemoveService_Removing_the_Authentication_Service);
            RemoveAuthenticationSeviceCommand removeAuthenticationServiceCommand = new RemoveAuthenticationSeviceCommand(iisSiteDetails);
            var commandRunner =  CommandRunnerFactory.Create();
            commandRunner.RunCommand(removeAuthenticationServiceCommand);
        }

        #region TokenValidation

        /// <summary>
        /// Replaces the certificate the service uses for its tokens on the given site.
        /// </summary>
        public void UpdateServiceTokenCertificate(IISSiteDetails iisSiteDetails, ICertificate certificate)
        {
            Logger.Info(Properties.Resources.AuthenticationBL_UpdateServiceTokenCertificate_Updating_the_Certificate_for_the_Authenticaiton_service);
            UpdateAuthenticationCertificate updateAuthenticationCertificateCommand = new UpdateAuthenticationCertificate(iisSiteDetails, certificate);
            var commandRunner =  CommandRunnerFactory.Create();
            commandRunner.RunCommand(updateAuthenticationCertificateCommand);
        }

        #endregion

        #region RelyingPartyCertificate

        /// <summary>
        /// The relying party and the certificate id both travel with the certificate, so the
        /// command can file it under that party.
        /// </summary>
        public void AddRelyingPartyCertificate(IISSiteDetails iisSiteDetails, string relyingPartyId, string certificateId, ICertificate certificate)
        {
            Logger.Info(Properties.Resources.AuthenticationBL_AddRelyingPartyCertificate_Add_relying_party_Certificate);
            AddAuthenticationRelyingPartyCertificate command = new AddAuthenticationRelyingPartyCertificate(iisSiteDetails, relyingPartyId, certificateId, certificate);
            var commandRunner =  CommandRunnerFactory.Create();
            commandRunner.RunCommand(command);
        }

        /// <summary>
        /// Unlike the add call, only ids are passed here, and the command finds the certificate by
        /// relying party and certificate id.
        /// </summary>
        public void RemoveRelyingPartyCertificate(IISSiteDetails iisSiteDetails, string relyingPartyId, string certificateId)
        {
            Logger.TraceInfo(Properties.Resources.AuthenticationBL_RemoveRelyingPartyCertificate);
            RemoveAuthenticationRelyingPartyCertificate removeAuthenticationRelyingPartyCertificate = new RemoveAuthenticationRelyingPartyCertificate(iisSiteDetails, relyingPartyId, certificateId);
            var commandRunner =  CommandRunnerFactory.Create();
            commandRunner.RunCommand(removeAuthenticationRelyingPartyCertificate);
        }

        /// <summary>
        /// No relying party id is taken here, so the certificate to replace is found by
        /// certificateId alone.
        /// </summary>
        public void UpdateRelyingPartyCertificate(IISSiteDetails iisSiteDetails, string certificateId, ICertificate certificate)
        {
            Logger.Info(Properties.Resources.AuthenticationBL_UpdateRelyingPartyCertificate_Updating_a_relying_party_Certificate);
            UpdateAuthenticationRelyingPartyCertificate command = new UpdateAuthenticationRelyingPartyCertificate(iisSiteDetails, certificateId, certificate);
            var commandRunner =  CommandRunnerFactory.Create();
            commandRunner.RunCommand(command);
        }
        #endregion

        /// <summary>
        /// Returns whatever Url the command set, which may be null if the command set nothing.
        /// </summary>
        public string GetTokenIssuerUrl(IISSiteDetails iisSiteDetails)
        {
            Logger.TraceInfo(Properties.Resources.AuthenticationBL_GetTokenIssuerUrl);
            GetAuthenticationTokenIssuerUrlCommand command = new GetAuthenticationTokenIssuerUrlCommand(iisSiteDetails);
            var commandRunner = CommandRunnerFactory.Create();
            commandRunner.RunCommand(command);
            return command.Url;
        }

        #region Packages

        /// <summary>
        /// Returns the command's Packages list itself, not a copy.
        /// </summary>
        public IList<Package> GetPackages()
        {
            Logger.TraceInfo(Properties.Resources.AuthenticationBL_GetPackages);
            GetAuthPackagesCommand command = new GetAuthPackagesCommand();
            var commandRunner = CommandRunnerFactory.Create();
            commandRunner.RunCommand(command);
            return command.Packages;
        }

        /// <summary>
        /// The command returns the resulting protocol list in command.Protocols, and that list is
        /// what gets published.
        /// </summary>
        public void UpdateProtocolEnabled(IISSiteDetails iisSiteDetails, string protocolChoice, bool enabled)
        {
            Logger.TraceInfo(Properties.Resources.AuthenticationBL_UpdateProtocolEnabled);
            UpdateProtocolEnabledCommand command = new UpdateProtocolEnabledCommand(iisSiteDetails, protocolChoice, enabled);
            var commandRunner = CommandRunnerFactory.Create();
            commandRunner.RunCommand(command);
            // The change is already applied by this point, so a failure to resolve or publish is
            // logged instead of thrown, and subscribers then are simply not told.
            try
            {
                // Post the updated list so subscribers can update their views
                IEventAggregator eventManager = IoC.Resolve<IEventAggregator>();
                eventManager.GetEvent<DeployedProtocolsChangedEvent>().Publish(command.Protocols);
            }
            catch (Exception e)
            {
                Logger.TraceError(string.Format(Properties.Resources.AuthenticationBL_Failed_to_get_event_aggregator_Format, e));
            }
        }

        /// <summary>
        /// Compares the packages the caller wants against what is deployed now and runs the deploy
        /// command only when something differs. When nothing changed it returns early, with no
        /// command run and no event published.
        /// </summary>
        public void UpdateDeployedProtocols(IISSiteDetails iisSiteDetails, IList<Package> updatedPackages)
        {
            IList<AuthenticationProtocol> currentDeployedProtocols = GetProtocols(iisSiteDetails);

            GetAuthPackagesUpdateResult updateResult = GetAuthPackagesUpdate.GetProtocolUpdates(updatedPackages, currentDeployedProtocols);

            if (updateResult.HavePackagesChanged == false)
            {
                Logger.TraceInfo(Properties.Resources.AuthenticationBL_UpdateProtocolsDeployed_NothingToBeDone);
                return;
            }

            Logger.TraceInfo(Properties.Resources.AuthenticationBL_UpdateProtocolsDeployed);
            // The five lists come straight from the diff, in this order: auth features to retract,
            // web features to retract, feature classes to install, web features to deploy, auth
            // features to deploy.
            UpdateProtocolsDeployedCommand updateProtocolsCommand = new UpdateProtocolsDeployedCommand(iisSiteDetails,
                                                                                                       updateResult.AuthFeaturesToRetract,
                                                                                                       updateResult.WebFeaturesToRetract,
                                                                                                       updateResult.FeatureClassesToInstall,
                                                                                                       updateResult.WebFeaturesToDeploy,
                                                                                                       updateResult.AuthFeaturesToDeploy);
            var commandRunner = CommandRunnerFactory.Create();
            commandRunner.RunCommand(updateProtocolsCommand);
            try
            {
                // Post the updated list so subscribers can update their views
                IEventAggregator eventManager = IoC.Resolve<IEventAggregator>();
                eventManager.GetEvent<DeployedProtocolsChangedEvent>().Publish(updateProtocolsCommand.Protocols);
            }
            catch (Exception e)
            {
                Logger.TraceError(string.Format(Properties.Resources.AuthenticationBL_Failed_to_get_event_aggregator_Format, e));
            }
        }

        /// <summary>
        /// Used by both UpdateDeployedProtocols and GetUpdatedPackages, and its result may be null,
        /// which GetUpdatedPackages checks for.
        /// </summary>
        public IList<AuthenticationProtocol> GetProtocols(IISSiteDetails iisSiteDetails)
        {
            GetProtocolsCommand command = new GetProtocolsCommand(iisSiteDetails);
            var commandRunner = CommandRunnerFactory.Create();
            commandRunner.RunCommand(command);
            return command.Protocols;
        }

        public IList<Package> GetUpdatedPackages(IISSiteDetails iisSiteDetails)
        {
            // Only the list is copied; the Package objects are the ones GetPackages returned, so
            // setting IsSelected below changes those objects.
            List<Package> updatedPackages = new List<Package>(GetPackages());
            IList<AuthenticationProtocol> deployedProtocols = GetProtocols(iisSiteDetails);

            // With no deployed protocols, the packages come back with IsSelected as it was.
            if (deployedProtocols == null)
            {
                return updatedPackages;
            }

            // Only AuthenticationPackage entries are touched, and other package types pass through
            // unchanged. Each one is set as well as cleared: a package with feature class X
            // becomes selected if some deployed protocol has X, and unselected otherwise.
            foreach (AuthenticationPackage authPackage in updatedPackages.OfType<AuthenticationPackage>())
            {
                authPackage.IsSelected = (deployedProtocols.Any(IsProtocolFeatureClass(authPackage)));
            }

            return updatedPackages;
        }

        #endregion

        #region Token Validation Service

        /// <summary>
        /// Builds the list of app-controller server URIs and hands it to a single command. A null
        /// farmsets gives an empty farm list, and the command still runs with no URIs.
        /// </summary>
        public void UpdateTokenValidationServicesForAppController(IISSiteDetails iisSiteDetails, IList<Farmset> farmsets)
        {
            // Flattens every farmset into its farms and keeps only those of type AppController.
            // The farmset in the anonymous pair is dropped by the final Select.
            IEnumerable<FarmSettings> farms = farmsets == null ? new List<FarmSettings>() : farmsets.SelectMany(farmset => farmset.Farms, (farmset, farm) => new {farmset, farm}).Where(p => p.farm.FarmType == FarmType.AppController).Select(p => p.farm);

            // SSL relay farms get a warning naming the farm and are then left out of the URI list
            // by the next loop.
            foreach (var farm in farms.Where(FarmUsesSsl()))
            {
                Logger.TraceWarning(string.Format(Resources.AuthenticationBL_AppControllerFarmDoesnotSupportSSLRelay, farm.FarmName));
            }

            List<Uri> uris = new List<Uri>();

            // This filter is the exact complement of FarmUsesSsl, so each farm lands in exactly
            // one of the two loops.
            foreach (var farm in farms.Where(FarmDoesNotUseSsl()))
            {
                string scheme = string.Format("{0}{1}", farm.TransportType == XmlServiceTransport.Https ? Uri.UriSchemeHttps : Uri.UriSchemeHttp, Uri.SchemeDelimiter);
                var farm1 = farm;
                uris.AddRange(farm.Servers.Select(server => new Uri(string.Format("{0}{1}:{2}", scheme, server, farm1.Port))));
            }

            // Distinct removes duplicates, such as the same server and port listed under two
            // farms, before the list is passed on.
            UpdateTokenValidationServicesForAppControllerCommand updateTokenValidationServicesForAppControllerCommand = new UpdateTokenValidationServicesForAppControllerCommand(iisSiteDetails, uris.Distinct().ToList());
            var commandRunner = CommandRunnerFactory.Create();
            commandRunner.RunCommand(updateTokenValidationServicesForAppControllerCommand);
        }

        /// <summary>
        /// Returns a predicate matching protocols whose feature class id equals that of the
        /// package; it is used with Any in GetUpdatedPackages.
        /// </summary>
        private static Func<AuthenticationProtocol, bool> IsProtocolFeatureClass(AuthenticationPackage authPackage)
        {
            return p => p.FeatureClassId == authPackage.FeatureClassId;
        }

        private static Func<FarmSettings, bool> FarmDoesNotUseSsl()
        {
            return farm => farm.TransportType != XmlServiceTransport.SslRelay;
        }

        /// <summary>
        /// Counterpart of FarmDoesNotUseSsl, used only to pick out the farms that get a warning.
        /// </summary>
        private static Func<FarmSettings, bool> FarmUsesSsl()
        {
            return farmSetting => farmSetting.TransportType == XmlServiceTransport.SslRelay;
        }

        #endregion

        #endregion
    }
}
