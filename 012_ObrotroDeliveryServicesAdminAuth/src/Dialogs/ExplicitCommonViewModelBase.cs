/*
 * Base class for the explicit-common dialog view models. It keeps the business-logic object passed
 * in at construction and a data model that subclasses fill in their SetExplicitCommonModel
 * override. The action handlers call that override before showing the dialog.
 */
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs
{
    public abstract class ExplicitCommonViewModelBase : DialogViewModelBase
    {
        protected IExplicitCommonBL ExplicitCommonBL { get; private set; }
        protected ExplicitCommonModel DataModel { get; set; }

        public abstract void SetExplicitCommonModel(ExplicitCommonModel explicitCommonModel);

        protected ExplicitCommonViewModelBase(IExplicitCommonBL explicitBL, IMessageBoxProvider messageBoxProvider)
                : base(messageBoxProvider)
        {
            // Stored as given with no null check; the designer view model passes null here.
            ExplicitCommonBL = explicitBL;
        }

    }
}
