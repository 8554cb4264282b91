/*
 * Holds a store's display record for a roaming configuration page in a public settable property,
 * and passes the message box provider straight to the RoamingViewModelBase constructor.
 */
using System.Windows;

using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Roaming.Common.ViewModels;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Model;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.ViewModels
{   
    public class StoreCfgExportProvFileViewModel : RoamingViewModelBase
    {
        /// <summary>
        /// The caller sets this before use, because nothing in this class assigns it.
        /// </summary>
        public StoreDisplayDTO storeDisplayDTO
        {
            get;
            set;
        }

        protected override void SaveChangesInternal()
        {
        }

        public StoreCfgExportProvFileViewModel(
                                               IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
        }
    }
}
