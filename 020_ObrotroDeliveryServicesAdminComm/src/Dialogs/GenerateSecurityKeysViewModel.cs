/*
 * View model for a dialog that generates new security keys. The constructor fills the dialog's
 * texts from resources. SetSummary picks an info message and icon from the expiry of the site's
 * service-token certificate. Validation shows a reauthentication warning and only passes if the
 * user confirms it. SaveChangesInternal is empty, so saving does no work in this class.
 */
using System;
using Obrotro.DeliveryServices.Admin.Common.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Common.Dialogs
{
    public class GenerateSecurityKeysViewModel : DialogViewModelBase
    {
        public GenerateSecurityKeysViewModel( IMessageBoxProvider messageBoxProvider )
            : base( messageBoxProvider )
        {
            WindowTitle = Resources.GenerateSecurityKeysControl_WindowTitle;
            Title = Resources.GenerateSecurityKeysControl_Title;
            Description = Resources.GenerateSecurityKeysControl_Description;
            OkText = Resources.GenerateSecurityKeysControl_OkText;
        }

        public void SetSummary( SiteSummaryBase summary )
        {
            // With no summary or no certificate, the window title is reused as a plain
            // informational message.
            if( summary == null || summary.ServiceTokenCertificate == null )
            {
                InfoMessageText = Resources.GenerateSecurityKeysControl_WindowTitle;
                InfoMessageIcon = Icon.Information;
                return;
            }
            // The expiry is compared with UtcNow. For example, an ExpiryDate one day in the past
            // selects the expired text and the Stop icon. A future date selects the
            // generate-before text and the exclamation icon.
            var expired = summary.ServiceTokenCertificate.ExpiryDate < DateTime.UtcNow;
            InfoMessageText = String.Format(expired ? Resources.GenerateSecurityKeysControl_Keys_Expired_On : Resources.GenerateSecurityKeysControl_Generate_Keys_Before, summary.ServiceTokenCertificate.ExpirationDateString);
            InfoMessageIcon = expired ? Icon.Stop : Icon.ExclamationMark;
        }

        protected override void ValidateInternal()
        {
            var result = MessageBoxProvider.Show(Resources.GenerateSecurityKeysControl_Reauthentication_Warning_Title, Resources.GenerateSecurityKeysControl_Reauthentication_Warning, Resources.GenerateSecurityKeysControl_WindowTitle, CustomMessageBoxButton.OKCancel, CustomMessageBoxIcon.Exclamation);
            // Any result other than OK, such as Cancel, marks the dialog invalid.
            IsValid = result == CustomMessageBoxResult.OK;
        }

        protected override void SaveChangesInternal() 
        {
        }
    }
}
