/*
 * Code-behind for the add/edit server dialog. It loads the XAML markup and then calls the base
 * dialog's InitializeViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs
{
    public partial class AddEditServerDialog : Presentation.Dialogs.MMCOkCancelDialog<AddEditServerDialogViewModel>
    {
        public AddEditServerDialog()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
