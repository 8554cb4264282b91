/*
 * Code-behind for a dialog that hosts CreateSelfSignedCertificateViewModel through the generic
 * MMCOkCancelDialog base. The constructor loads the XAML-defined controls and then calls the
 * base's InitializeViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Common.Dialogs
{
    /// <summary>
    /// Interaction logic for CreateSelfSignedCertificateDialog.xaml
    /// </summary>
    public partial class CreateSelfSignedCertificateDialog : MMCOkCancelDialog<CreateSelfSignedCertificateViewModel>
    {
        public CreateSelfSignedCertificateDialog()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
