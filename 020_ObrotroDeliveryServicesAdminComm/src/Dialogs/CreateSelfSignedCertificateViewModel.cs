/*
 * View model for a dialog that creates a self-signed certificate from a friendly name the user
 * enters. It overrides three DialogViewModelBase hooks. ValidateInternal requires a non-empty
 * name. SaveChangesInternal asks the certificate service for a new certificate and keeps it.
 * SaveChangesCompletedInternal passes the stored certificate to ChangeCertificateViewModel. That
 * property must be assigned by the caller before saving completes, or an InvalidOperationException
 * is thrown.
 */
using System;
using Obrotro.DeliveryServices.Admin.Common.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Common.Dialogs
{
    /// <summary>
    /// Receives the newly created certificate once saving completes.
    /// </summary>
    public interface IChangeCertificateViewModel
    {
        void AddSelfSignedCertificate( ICertificate selfSignedCertificate );
    }

    public class CreateSelfSignedCertificateViewModel : DialogViewModelBase
    {
        string friendlyName;
        protected IUtilitiesBL UtilitiesBL { get; set; }
        protected ICertificateBL CertificateBL { get; set; }
        public IChangeCertificateViewModel ChangeCertificateViewModel { get; set; }


        public string FriendlyName
        {
            get { return friendlyName; }
            set
            {
                // PropertyChanged is raised only when the value actually differs, so assigning the
                // same name again sends no notification to bindings.
                if( friendlyName != value )
                {
                    friendlyName = value;
                    InvokePropertyChanged( "FriendlyName" );
                }
            }
        }
        public CreateSelfSignedCertificateViewModel( IMessageBoxProvider messageBoxProvider )
            : base( messageBoxProvider )
        {
            // Both services are resolved from the IoC container rather than passed in, so they
            // must be registered before this view model is constructed.
            CertificateBL = IoC.Resolve<ICertificateBL>();
            UtilitiesBL = IoC.Resolve<IUtilitiesBL>();
            WindowTitle = Resources.CreateSelfSignedCertificateDialog_Create_Self_Signed_Certificate;
        }

        protected override void SaveChangesInternal()
        {
            SavedCertificate = CertificateBL.CreateCertificate( FriendlyName );

            // A null result counts as failure. IsBusy is cleared before throwing so that the busy
            // state is not left set.
            if( SavedCertificate == null )
            {
                IsBusy = false;
                throw new Exception( Resources.CreateSelfSignedCertificateViewModel_SaveChangesInternal_No_certificate_created );
            }
        }

        protected override void ValidateInternal()
        {
            //Need a valid friendly name to proceed
            if( string.IsNullOrEmpty( FriendlyName ) )
            {
                IsValid = false;
                InvalidReason = Resources.CreateSelfSignedCertificateViewModel_ValidateInternal_You_must_specify_a_friendly_name_before_you_can_continue_;
                return;
            }

            IsValid = true;
        }

        protected override void SaveChangesCompletedInternal()
        {
            SaveSelfSignedCertificateAndCloseDialog( SavedCertificate );
        }

        /// <summary>
        /// Carries the certificate from SaveChangesInternal to SaveChangesCompletedInternal; it
        /// stays null if creation returned nothing.
        /// </summary>
        ICertificate SavedCertificate { get; set; }

        void SaveSelfSignedCertificateAndCloseDialog( ICertificate certificate )
        {
            // With no receiver there is nowhere to hand the certificate, so this throws. As in
            // SaveChangesInternal, IsBusy is reset first.
            if( ChangeCertificateViewModel == null )
            {
                IsBusy = false;
                throw new InvalidOperationException( Resources.CreateSelfSignedCertificateViewModel_Error_NoChangeCertificateViewModel );
            }
            ChangeCertificateViewModel.AddSelfSignedCertificate( certificate );
        }
    }
}
