/*
 * Shows the selected delivery controller in the shared farm dialog as read-only. It is enabled
 * only when the list itself is read-only and a controller is selected, which is exactly when the
 * edit command is disabled. The dialog hides its OK button and relabels Cancel as Close, so it can
 * only be dismissed.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands
{
    public class ViewDeliveryControllerCommand : CommandBase<DeliveryControllersViewModel>
    {
        public ViewDeliveryControllerCommand(DeliveryControllersViewModel viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        /// Mirrors the edit command's IsReadOnly test, so for a given selection only one of view
        /// and edit is enabled.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return (ViewModel.IsReadOnly && ViewModel.SelectedDeliveryController != null);
        }

        public override void Execute(object parameter)
        {
            using (var dialog = new Presentation.Dialogs.MMCDialogHost<EditServerFarmFormControl, EditServerFarmViewModel>())
            {
                dialog.ViewModel.SetFarms(ViewModel.DeliveryControllers, ViewModel.SelectedDeliveryController.Name);
                dialog.ViewModel.Farm = ViewModel.SelectedDeliveryController;
                dialog.ViewModel.IsReadOnly = true;
                dialog.ViewModel.IsAdding = false;
                dialog.ViewModel.WindowTitle = Resources.ManageServerFarms_ViewDialogTitle;
                dialog.ViewModel.OkButtonVisibility = Visibility.Collapsed;
                dialog.ViewModel.CancelText = Obrotro.Console.CommonControls.Properties.Resources.Button_Close;
                dialog.ShowDialog();
            }
        }
    }
}
