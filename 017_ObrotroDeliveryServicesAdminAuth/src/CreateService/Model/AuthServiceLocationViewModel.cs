/*
 * Specializes the shared service location view model for an authentication service. It supplies
 * its title, description, service name template and virtual folder template from resources. It
 * also adds an Exists flag that notifies bindings when it changes.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Common.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.CreateService.Model
{
    public class AuthServiceLocationViewModel : ServiceLocationViewModel
    {
        public AuthServiceLocationViewModel(IUtilitiesBL utilitiesBL, IiisBL iisBL) : base(utilitiesBL, iisBL)
        {
            TitleText = Resources.AuthServiceLocationViewModel_AuthServiceLocationViewModel_Define_Authentication_Service;
            DescriptionText = Resources.AuthServiceLocationViewModel_AuthServiceLocationViewModel_An_authentication_service_is_required_to_grant_users_access_to_the_stores;
        }

        private bool exists;
        public bool Exists
        {
            get { return this.exists; }
            set
            {
                // The equality check keeps repeated assignments of the same value from raising
                // PropertyChanged.
                if (this.exists != value)
                {
                    this.exists = value;
                    this.OnPropertyChanged("Exists");
                }
            }
        }

        /// <summary>
        /// Both template overrides return resource strings, so their text is changed in the
        /// resource file, not here.
        /// </summary>
        protected override string ServiceNameTemplate
        {
            get { return Resources.AuthServiceLocationViewModel_AuthServiceLocationViewModel_Auth_Service; }
        }

        protected override string VirtualFolderTemplate
        {
            get { return Resources.AuthServiceLocationViewModel_AuthVirtualFolderTempate; }
        }
    }
}
