/*
 * Code-behind for the generic applications edit dialog: the constructor loads the XAML content and
 * then calls the base dialog's InitializeViewModel, in that order.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.GenericApplications
{
    using Presentation.Dialogs;
    using System.Windows;
    using System.Windows.Controls;

    public partial class EditGenericApplicationsControl : MMCOkCancelDialog<EditGenericApplicationsViewModel>
    {
        public EditGenericApplicationsControl()
        {
            this.InitializeComponent();

            this.InitializeViewModel();
        }
    }
}
