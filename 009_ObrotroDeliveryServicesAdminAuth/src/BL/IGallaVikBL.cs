using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Model;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Powershell.Commands;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.BL
{
    /// <summary>
    /// Business-logic access to the store's gateway sign-in settings, keyed by site details.
    /// </summary>
    public interface IGallaVikBL
    {
        /// <summary>
        /// Gets the GallaVik data model.
        /// </summary>
        DataModel DataModel { get; }

        /// <summary>
        /// Refreshes the GallaVik data model.
        /// </summary>
        DataModel RefreshDataModel(IISSiteDetails iisSiteDetails);

        /// <summary>
        /// Update the gateways
        /// </summary>
        void UpdateGateways(IISSiteDetails authLocation, List<ExtendedGatewayDTO> gateways);

        /// <summary>
        /// Sets the password required.
        /// </summary>
        /// <param name="iisSiteDetails"> </param>
        /// <param name="passwordRequired">if set to <c>true</c> [password required].</param>
        void SetPasswordRequired(IISSiteDetails iisSiteDetails, bool passwordRequired);
    }
}
