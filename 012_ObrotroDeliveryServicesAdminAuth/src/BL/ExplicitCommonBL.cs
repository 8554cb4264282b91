using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.PowerShell.Commands;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Properties;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL
{
    using System.Collections.Generic;
    using Obrotro.DeliveryServices.Admin.Utils;

    /// <summary>
    /// Business logic for retrieving meta information from PowerShell
    /// </summary>
    public class ExplicitCommonBL : Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.PowerShellModule, IExplicitCommonBL
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commandRunnerFactory">Factory for creating command runners.</param>
        public ExplicitCommonBL(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            Logger.TraceInfo(Resources.ExplicitCommonBL_Constructed);
            Name = "ExplicitCommonModule";
            // The module path is relative. The PowerShellModule base is given this name and file
            // to load the cmdlets that the commands below run.
            ModuleFile = @"Cmdlets\ExplicitCommonModule.psm1";
            // Stays null until the first refresh, and callers treat null as "not loaded yet".
            DataModel = null;
        }

        /// <summary>
        /// Returns the most recently retrieved data model
        /// </summary>
        /// <returns>The Explicit Common data model</returns>
        public ExplicitCommonModel DataModel { get; protected set; }

        /// <summary>
        ///  Refreshes data model (PowerShell call) with new information.
        /// </summary>
        /// <param name="iisSiteDetails">Contains site name, Path and protocols.</param>
        /// <returns>The refreshed Explicit Common data model.</returns>
        public ExplicitCommonModel RefreshExplicitDataModel(IISSiteDetails iisSiteDetails)
        {
            Logger.Info(Resources.ExplicitCommonBL_Get_Data_Model);

            // Runs the query command synchronously, then caches its result. Any exception from the
            // runner propagates and leaves the previous cache in place.
            var cmd = new GetExplicitCommonDataModelCommand(iisSiteDetails);
            CommandRunnerFactory.Create().RunCommand(cmd);

            // Callers either read DataModel or use this return value. Both hold the same object.
            this.DataModel = cmd.DataModel;

            return cmd.DataModel;
        }


        /// <summary>
        /// Updates the passwords options.
        /// </summary>
        /// <param name="iisSiteDetails">Site Details</param>
        /// <param name="authenticationPasswordOptions">Password options to update</param>
        public void UpdatePasswordOptions(IISSiteDetails iisSiteDetails, PasswordOptions authenticationPasswordOptions)
        {
            // Both arguments are required. The options object is passed straight to the update
            // command.
            if (iisSiteDetails == null)
            {
                throw new ArgumentNullException("iisSiteDetails");
            }
            if (authenticationPasswordOptions == null)
            {
                throw new ArgumentNullException("authenticationPasswordOptions");
            }
            Logger.Info(Resources.ExplicitCommonBL_Update_Password_Options);
            var cmd = new UpdatePasswordOptionsCommand(iisSiteDetails, authenticationPasswordOptions);
            CommandRunnerFactory.Create().RunCommand(cmd);
        }

        /// <summary>
        /// Updates the domains.
        /// </summary>
        public void UpdateDomains(IISSiteDetails iisSiteDetails, List<string> domains, string defaultDomain)
        {
            // A null domain list is rejected, but an empty list is accepted. The domains dialog
            // sends an empty list and an empty default when any domain is allowed. defaultDomain
            // is passed on without a check.
            if (iisSiteDetails == null)
            {
                throw new ArgumentNullException("iisSiteDetails");
            }
            if (domains == null)
            {
                throw new ArgumentNullException("domains");
            }
            Logger.Info(Resources.ExplicitCommonBL_Update_Domains);
            var cmd = new UpdateDomainsCommand(iisSiteDetails, domains, defaultDomain);
            CommandRunnerFactory.Create().RunCommand(cmd);
            return;
        }

    }
}
