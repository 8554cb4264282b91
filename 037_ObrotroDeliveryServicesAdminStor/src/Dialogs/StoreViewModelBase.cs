/*
 * Base for store dialogs: it holds the IStoresBL used to save and the StoreSiteSummary being
 * edited. Derived classes override SetStore and call this version first, so StoreSummary is set
 * before they use it.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs
{
    using Model;
    using PowerShell.Interfaces;
    using Presentation.Dialogs;
    using Presentation.Dialogs.CustomMessageBox;

    public abstract class StoreViewModelBase : DialogViewModelBase
    {
        protected StoreViewModelBase(IStoresBL storesBL, IMessageBoxProvider messageBoxProvider) : base(messageBoxProvider)
        {
            this.StoresBL = storesBL;
        }

        protected IStoresBL StoresBL { get; set; }

        protected StoreSiteSummary StoreSummary { get; set; }

        public virtual void SetStore(StoreSiteSummary store)
        {
            this.StoreSummary = store;
        }
    }
}
