using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.Utils;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell
{
    /// <summary>
    /// PowerShell utilities module containing operations for:
    /// * Host Base Uri editing
    /// * Plugin status (enabled/disabled) checking
    /// </summary>
    public class UtilitiesBL : IUtilitiesBL
    {
        /// <summary>
        /// Gets ot sets the ServerInfo instance used for setting/getting server.
        /// </summary>
        protected ServerInfo ServerInfo { get; set; }

        /// <summary>
        /// Public constructor that invokes the base constructor.
        /// </summary>
        /// <param name="commandRunnerFactory"><see cref="ICommandRunnerFactory"/></param>
        public UtilitiesBL(ICommandRunnerFactory commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed UtilitiesBL");
            CommandRunnerFactory = commandRunnerFactory;  
        }

        /// <summary>
        /// Gets or sets the commandRunnerFactory used for creating a command runner.
        /// </summary>
        protected ICommandRunnerFactory CommandRunnerFactory { get; set; }

        /// <summary>
        /// Gets a list of web applications in iis.
        /// </summary>
        /// <returns>A list of <see cref="IISSiteDetails"/>.</returns>
        public IList<IISSiteDetails> GetDeliveryServicesWebApplications()
        {
            Logger.TraceInfo("Getting delivery services web applications.");
            var getWebApplications = new GetInstalledWebApplicationsCommand();

            ICommandRunner webAppsRunner = CommandRunnerFactory.Create();
            webAppsRunner.RunCommand(getWebApplications);
            return getWebApplications.WebApplications;
        }


        /// <summary>
        /// Gets whether the site knows both the IIS Web Site Id and the base host URI.
        /// </summary>
        /// <returns><c>true</c> if the site knows the IIS Site Id and the Base uri.</returns>
        public bool IsSiteConfigured()
        {
            Logger.TraceInfo("Checking for site configuration: IIS Web Site Id and Host Base Uri.");
            var siteConfigurationCommand = new GetSiteIsConfiguredCommand();

            ICommandRunner runner = CommandRunnerFactory.Create();
            runner.RunCommand(siteConfigurationCommand);

            return siteConfigurationCommand.IsSiteConfigured;
        }

        /// <summary>
        /// Gets the site's host base uri
        /// </summary>
        /// <param name="hostBaseUri">The host base uri (got as an out parameter).</param>
        /// <param name="siteId">The IIS web site id.</param>
        public void GetBaseHostUri(out string hostBaseUri, out long siteId)
        {
            Logger.TraceInfo("Getting Host Base Uri from framework controller property bag.");
            var getHostBaseUrlCommand = new GetHostBaseUrlCommand();

            ICommandRunner runner = CommandRunnerFactory.Create();
            runner.RunCommand(getHostBaseUrlCommand);
            hostBaseUri = getHostBaseUrlCommand.HostBaseUrl;
            siteId = getHostBaseUrlCommand.SiteId;
        }

        /// <summary>
        /// Sets the site's host base  uri
        /// </summary>
        /// <param name="uri">The uri to be set.</param>
        /// <param name="siteId">The IIS Web Site Id.</param>
        public void SetBaseHostUri(string uri, long siteId)
        {
            Logger.TraceInfo("Setting Base Uri in framework controller property bag.");
            if (string.IsNullOrEmpty(uri))
            {
                throw new ArgumentOutOfRangeException("uri");
            }

            if (siteId < 0)
            {
                throw new ArgumentOutOfRangeException("siteId");
            }
            var setHostBaseUrlCommand = new SetHostBaseUrlCommand(uri, siteId);

            ICommandRunner runner = CommandRunnerFactory.Create();
            runner.RunCommand(setHostBaseUrlCommand);
        }

        /// <summary>
        /// Gets the suggested host base uri.
        /// </summary>
        /// <param name="siteId">The IIS web site id.</param>
        /// <returns>The suggested host base uri <see cref="ISuggestedHostBaseUriProvider"/> </returns>
        public string GetSuggestedBaseHostUri(long siteId)
        {
            Logger.TraceInfo("Getting suggested base host uri.");

            var getSuggestedUriCommand = new GetSuggestedHostBaseUrlCommand(siteId);

            ICommandRunner runner = CommandRunnerFactory.Create();
            runner.RunCommand(getSuggestedUriCommand);

            return getSuggestedUriCommand.SuggestedHostBaseUrl;
        }
        
        /// <summary>
        /// Gets whether the plugin is enabled or not.
        /// </summary>
        /// <param name="pluginName">The plugin type name.</param>
        /// <returns><c>true</c> if the plugin is enabled.</returns>
        public bool GetPluginEnabledStatus(string pluginName)
        {
            Logger.TraceInfo("Getting plugin enabled status from registry.");

            if (string.IsNullOrEmpty(pluginName))
            {
                throw new ArgumentOutOfRangeException("pluginName");
            }

            var getPluginEnabledStatusCommand = new GetPluginEnabledStatusCommand(pluginName);

            ICommandRunner runner = CommandRunnerFactory.Create();
            runner.RunCommand(getPluginEnabledStatusCommand);

            return getPluginEnabledStatusCommand.PluginStatus;
        }

        /// <summary>
        /// Sets the plugin enabled status.
        /// </summary>
        /// <param name="pluginName">The plugin name.</param>
        /// <param name="isEnabled">Enabled/Disabled.</param>
        public void SetPluginEnabledStatus(string pluginName, bool isEnabled)
        {
            Logger.TraceInfo("Setting plugin enabled status in registry.");

            if (string.IsNullOrEmpty(pluginName))
            {
                throw new ArgumentOutOfRangeException("pluginName");
            }

            var setPluginEnabledStatusCommand = new SetPluginEnabledStatusCommand(pluginName, isEnabled);

            ICommandRunner runner = CommandRunnerFactory.Create();
            runner.RunCommand(setPluginEnabledStatusCommand);
        }

        /// <summary>
        /// Removes the host base url value property from the prop bag.
        /// </summary>
        public void RemoveBaseHostUri()
        {
            Logger.TraceInfo("Removing the base host uri property from the framework controller's property bag.");
            var removeHostBaseUrlCommand = new RemoveHostBaseUrlCommand();

            ICommandRunner runner = CommandRunnerFactory.Create();
            runner.RunCommand(removeHostBaseUrlCommand);
        }

        /// <summary>
        /// Gets the local server info.
        /// </summary>
        public ServerInfo LocalServer
        {
            get { return ServerInfo ?? (ServerInfo = new ServerInfo()); }
        }
    }
}
