/*
 * Carries an authentication package and whether it is installed; the constructor sets both once,
 * and UpdateProtocolsFormViewModel reads them.
 */
using System;
using Obrotro.DeliveryServices.Admin.Authentication.Model;

namespace Obrotro.DeliveryServices.Admin.Authentication.CreateService.Model
{
    public class AuthenticationMethodModifiedArgs : EventArgs
    {
        public AuthenticationPackage AuthenticationPackage { get; private set; }

        public bool Installed { get; private set; }

        public AuthenticationMethodModifiedArgs(AuthenticationPackage item, bool installed)
        {
            this.AuthenticationPackage = item;
            this.Installed = installed;
        }
    }
}
