using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.IIS;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell
{
    /// <summary>
    /// IIS operations implemented using PowerShell.
    /// </summary>
    public class IISBL : IiisBL
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commandRunnerFactory">ICommandRunnerFactory instance <see cref="ICommandRunnerFactory"/></param>
        public IISBL(ICommandRunnerFactory commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed IISBL");
            CommandRunnerFactory = commandRunnerFactory;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the commandRunnerFactory used for creating a command runner.
        /// </summary>
        protected ICommandRunnerFactory CommandRunnerFactory { get; set; }

        #endregion

        #region Methods


        /// <summary>
        /// Gets the list of iis website names.
        /// </summary>
        /// <returns>A List of web site names <see cref="IISSite"/>.</returns>
        public IList<IISSite> GetWebSites()
        {
            Logger.TraceInfo("Getting list of IIS Web Sites.");
            var getWebsites = new GetWebsitesCommand();

            ICommandRunner runner = CommandRunnerFactory.Create();
            runner.RunCommand(getWebsites);

            return getWebsites.WebSites;
        }

        /// <summary>
        /// Checks if we can install in a particular virtual path.
        /// </summary>
        /// <param name="siteDetails">The site details <see cref="IISSiteDetails"/> containing the web site and virtual path.</param>
        /// <returns>Whether we can install delivery services or not as a boolean flag.</returns>
        public bool GetCanInstallServiceToSite(IISSiteDetails siteDetails)
        {
            Logger.TraceInfo("Checking if we can install in a particular virtual path.");
            var getCanInstallServiceToSite = new GetCanInstallServiceToSiteCommand(siteDetails);

            ICommandRunner runner = CommandRunnerFactory.Create();
            runner.RunCommand(getCanInstallServiceToSite);

            return getCanInstallServiceToSite.CanInstall;
        } 

        #endregion
    }
}
