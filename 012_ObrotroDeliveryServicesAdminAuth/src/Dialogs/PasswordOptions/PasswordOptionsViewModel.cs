/*
 * View model for choosing when users may change their password. It copies the shared option list
 * for binding and sets the selection from a loaded ExplicitCommonModel in SetExplicitCommonModel.
 * On save it sends the chosen option through IExplicitCommonBL.UpdatePasswordOptions for the
 * model's IIS site. SetExplicitCommonModel has to run before SaveChangesInternal, because saving
 * reads both DataModel and SelectedPasswordChangeOption.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.PasswordOptions
{
    public class PasswordOptionsViewModel : ExplicitCommonViewModelBase
    {
        private PasswordChangeOptionType selectedPasswordChangeOption;

        public PasswordOptionsViewModel(IExplicitCommonBL explicitBL, IMessageBoxProvider messageBoxProvider)
            : base(explicitBL, messageBoxProvider)
        {
            // Each view model gets its own list, but the list holds the same shared option
            // instances, so the selection returned by ForPasswordChangeOptionType is one of the
            // bound items.
            PasswordChangeOptions = new List<PasswordChangeOptionType>();
            PasswordChangeOptions.AddRange(PasswordChangeOptionType.PasswordChangeOptions);
        }

        public List<PasswordChangeOptionType> PasswordChangeOptions { get; private set; }

        public PasswordChangeOptionType SelectedPasswordChangeOption
        {
            get { return selectedPasswordChangeOption; }
            set
            {
                // A null value is ignored and the current selection stays in place.
                if(value == null)
                {
                    return;
                }

                // Compares by Type only, so setting an entry with the same Type keeps the old
                // instance and raises no PropertyChanged.
                if(selectedPasswordChangeOption == null || selectedPasswordChangeOption.Type != value.Type)
                {
                    selectedPasswordChangeOption = value;
                    InvokePropertyChanged("SelectedPasswordChangeOption");
                }
            }
        }

        public override void SetExplicitCommonModel(ExplicitCommonModel explicitCommonModel)
        {
            if(explicitCommonModel == null)
            {
                throw new ArgumentNullException("explicitCommonModel");
            }

            DataModel = explicitCommonModel;
            SetPasswordChangeOptionType(explicitCommonModel.PasswordOptions.AllowUserToChangePassword);
        }

        private void SetPasswordChangeOptionType(PasswordChangeOption passwordChangeOption)
        {
            switch(passwordChangeOption)
            {
                case PasswordChangeOption.Always:
                    SelectedPasswordChangeOption = PasswordChangeOptionType.ForPasswordChangeOptionType(PasswordChangeOption.Always);
                    break;
                case PasswordChangeOption.ExpiredOnly:
                    SelectedPasswordChangeOption = PasswordChangeOptionType.ForPasswordChangeOptionType(PasswordChangeOption.ExpiredOnly);
                    break;
                case PasswordChangeOption.Never:
                    SelectedPasswordChangeOption = PasswordChangeOptionType.ForPasswordChangeOptionType(PasswordChangeOption.Never);
                    break;
                // Any value other than the three listed leaves the selection unchanged.
                default:
                    break;
            }
        }

        protected override void SaveChangesInternal()
        {
            Logger.TraceInfo("PasswordOptionsViewModel.SaveChanges");

            // Only AllowUserToChangePassword is set here. PasswordOptions derives
            // ShowPasswordExpiryWarning from it, so choosing Always also turns on the expiry
            // warning that the update command sends.
            var passwordOptions = new Models.PasswordOptions
            {
                AllowUserToChangePassword = SelectedPasswordChangeOption.Type
            };

            ExplicitCommonBL.UpdatePasswordOptions(DataModel.IisSiteDetails, passwordOptions);
        }
    }
}
