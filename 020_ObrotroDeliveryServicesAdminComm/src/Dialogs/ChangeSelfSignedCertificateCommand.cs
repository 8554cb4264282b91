/*
 * WPF command that opens a modal dialog for creating a self-signed certificate and hands it the
 * caller's certificate view model.
 */
using System;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Common.Dialogs
{
    public class ChangeSelfSignedCertificateCommand: System.Windows.Input.ICommand 
    {
     public event EventHandler CanExecuteChanged;

     private readonly IChangeCertificateViewModel changeCertificateViewModel;

        public ChangeSelfSignedCertificateCommand(IChangeCertificateViewModel changeCertificateViewModel)
        {
            this.changeCertificateViewModel = changeCertificateViewModel;
        }

        public void Execute(object parameter)
        {
            // The using block disposes the dialog host as soon as ShowDialog returns, so each
            // Execute creates, shows and releases its own dialog.
            using (var createCertificate = new Presentation.Dialogs.MMCDialogHost<CreateSelfSignedCertificateDialog, CreateSelfSignedCertificateViewModel>())
            {
                // Assigned before ShowDialog so the dialog's view model already holds this
                // reference while the modal dialog runs.
                createCertificate.ViewModel.ChangeCertificateViewModel = changeCertificateViewModel;
                createCertificate.ShowDialog();
            }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }
    }
}
