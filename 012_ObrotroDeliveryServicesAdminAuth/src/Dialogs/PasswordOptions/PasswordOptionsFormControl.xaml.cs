/*
 * Code-behind for the WPF password-options form. The constructor loads the XAML-defined controls
 * with InitializeComponent and only afterwards calls InitializeViewModel, so view model setup runs
 * against controls that already exist.
 */
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.PasswordOptions
{
    /// <summary>
    /// Interaction logic for PasswordOptionsFormControl.xaml
    /// </summary>
    public partial class PasswordOptionsFormControl
    {
        public PasswordOptionsFormControl()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
