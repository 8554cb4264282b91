using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Model;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Powershell.Commands;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Properties;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.BL
{
    /// <summary>
    /// Business logic
    /// </summary>
    public class GallaVikBL : PowerShellModule, IGallaVikBL
    {
        /// <summary>
        /// Data model
        /// </summary>
        /// <value>
        /// Managing the data model
        /// </value>
        public DataModel DataModel { get; protected set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commandRunnerFactory">Object for creating the command runner.</param>
        public GallaVikBL(ICommandRunnerFactory commandRunnerFactory) 
            : base(commandRunnerFactory)
        {
            // The business layer takes its name and script path from the PowerShell module that
            // its commands load.
            Logger.TraceInfo(Resources.GallaVikBL_Constructed);

            Name = "GallaVikModule";
            ModuleFile = @"Cmdlets\GallaVikModule.psm1";

            // Null marks a model not loaded yet; callers test for null and call RefreshDataModel
            // before they use it.
            this.DataModel = null;
        }

        /// <summary>
        /// Get the obrotro-ag-basic data model and store it.
        /// </summary>
        /// <param name="iisSiteDetails">IIS location for obrotro-ag-basic site.</param>
        /// <returns>
        /// The data model object.
        /// </returns>
        public DataModel RefreshDataModel(IISSiteDetails iisSiteDetails)
        {
            Logger.Info(Resources.GallaVikBL_Get_Data_Model);
            // Runs the command and keeps whatever it returns, null included, as the cached model,
            // so the cache always holds the latest read.
            var cmd = new GetGallaVikDataModelCommand(iisSiteDetails);
            CommandRunnerFactory.Create().RunCommand(cmd);

            this.DataModel = cmd.DataModel;

            return cmd.DataModel;
        }

        /// <summary>
        /// Update the PasswordRequired flag for the site.
        /// </summary>
        /// <param name="iisSiteDetails">IIS site location.</param>
        /// <param name="passwordRequired">The new value of the PasswordRequired flag.</param>
        public void SetPasswordRequired(IISSiteDetails iisSiteDetails, bool passwordRequired)
        {
            Logger.Info(Resources.GallaVikBL_Update_PasswordRequired);
            // Leaves the cached DataModel unchanged; callers must call RefreshDataModel afterwards
            // to see the new flag.
            CommandRunnerFactory.Create().RunCommand(new UpdatePasswordRequiredCommand(iisSiteDetails, passwordRequired));
        }

        /// <summary>
        /// Push a set of gateway config out to obrotro-ag-basic.
        /// </summary>
        /// <param name="authLocation">IIS location for the gateway site to update.</param>
        /// <param name="gateways">The gateways.</param>
        public void UpdateGateways(IISSiteDetails authLocation, List<ExtendedGatewayDTO> gateways)
        {
            Logger.Info(Resources.GallaVikBL_Update_Gateways);
            // The command takes base GatewayDTO items, so the extended list is cast down; a null
            // list throws here.
            CommandRunnerFactory.Create().RunCommand(new UpdateGatewaysCommand(authLocation, gateways.Cast<GatewayDTO>().ToList()));
        }
    }
}
