/*
 * WPF command that shows a certificate's properties for the stored window handle, and is enabled
 * only when a certificate was supplied.
 */
using System;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;


namespace Obrotro.DeliveryServices.Admin.Common.Dialogs
{
    public class DisplayCertificateCommand : System.Windows.Input.ICommand
    {
        public event EventHandler CanExecuteChanged;
        readonly ICertificate certificate;
        readonly IntPtr window;

        public DisplayCertificateCommand(ICertificate certificate,IntPtr window)
        {
            this.certificate = certificate;
            this.window = window;
        }

        public void Execute(object parameter)
        {
            // Repeats CanExecute's null test, since Execute can be called directly without
            // CanExecute being checked first.
            if(certificate != null)
                certificate.DisplayCertificateProperties(window);
        }

        public bool CanExecute(object parameter)
        {
            return certificate != null;
        }
    }
}
