/*
 * Code-behind for the generate-security-keys dialog. It builds its XAML controls and then sets up
 * GenerateSecurityKeysViewModel through the MMCOkCancelDialog base.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Common.Dialogs
{
    /// <summary>
    /// Interaction logic for GenerateSecurityKeysControl.xaml
    /// </summary>
    public partial class GenerateSecurityKeysControl : MMCOkCancelDialog<GenerateSecurityKeysViewModel>
    {
        public GenerateSecurityKeysControl()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
