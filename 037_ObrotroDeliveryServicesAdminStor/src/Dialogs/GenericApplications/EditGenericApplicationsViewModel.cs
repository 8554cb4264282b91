/*
 * Loads a store's on/off flags for three online meeting apps into an ObrotroOnlineViewModel and
 * writes them back through IStoresBL. SetStore must run before saving: it records the store in the
 * base class and copies each app's Enabled flag, plus one delivery option, into that view model.
 * SaveChangesInternal builds a fresh GenericApplicationsOptions from the three helper methods. It
 * passes that object, with the store's IIS site details, to UpdateGenericApplications.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.GenericApplications
{
    using CreateStore.ViewModels;
    using Model;
    using PowerShell.Interfaces;
    using Presentation.Dialogs;
    using Presentation.Dialogs.CustomMessageBox;
    using Properties;
    using Utils;
    using Utils.Logging;

    /// <summary>
    /// Dialog for choosing which online meeting apps a store includes. All three apps share the
    /// single delivery option in ObrotroOnlineViewModel.
    /// </summary>
    public class EditGenericApplicationsViewModel : StoreViewModelBase
    {
        /// <summary>
        /// Convenience constructor that resolves the business layer from the IoC container.
        /// </summary>
        public EditGenericApplicationsViewModel(IMessageBoxProvider messageBoxProvider) : this(IoC.Resolve<IStoresBL>(), messageBoxProvider)
        {
        }

        public EditGenericApplicationsViewModel(IStoresBL storesBL, IMessageBoxProvider messageBoxProvider) : base(storesBL, messageBoxProvider)
        {
            this.ObrotroOnlineViewModel = new ObrotroOnlineViewModel();
            this.Title = null;
        }

        public ObrotroOnlineViewModel ObrotroOnlineViewModel { get; set; }

        public override void SetStore(StoreSiteSummary store)
        {
            base.SetStore(store);
            this.ObrotroOnlineViewModel.IncludeGoToMeeting = store.GenericApplicationsOptions.GoToMeeting.Enabled;
            this.ObrotroOnlineViewModel.IncludeGoToTraining = store.GenericApplicationsOptions.GoToTraining.Enabled;
            this.ObrotroOnlineViewModel.IncludeGoToWebinar = store.GenericApplicationsOptions.GoToWebinar.Enabled;
            // Only GoToMeeting's delivery option is read, and on save all three apps receive this
            // single value.
            this.ObrotroOnlineViewModel.Option = store.GenericApplicationsOptions.GoToMeeting.DeliveryOption;
        }

        protected override void SaveChangesInternal()
        {
            Logger.TraceInfo("EditGenericApplicationsViewModel.SaveChanges");

            var genericApplicationOptions = new GenericApplicationsOptions
                {
                    GoToMeeting = this.GetGoToMeetingOption(),
                    GoToTraining = this.GetGoToTrainingOption(),
                    GoToWebinar = this.GetGoToWebinarOption()
                };

            // StoreSummary comes from SetStore. If SetStore was never called, StoreSummary is null
            // and this line throws a NullReferenceException.
            this.StoresBL.UpdateGenericApplications(this.StoreSummary.IISSiteDetails, genericApplicationOptions);
        }

        /// <summary>
        /// Each of the three builders pairs one app's Include flag with the same Option, so the
        /// saved apps can differ only in Enabled.
        /// </summary>
        private GenericApplicationOptions GetGoToMeetingOption()
        {
            return new GenericApplicationOptions
            {
                Enabled = this.ObrotroOnlineViewModel.IncludeGoToMeeting,
                DeliveryOption = this.ObrotroOnlineViewModel.Option
            };
        }

        private GenericApplicationOptions GetGoToWebinarOption()
        {
            return new GenericApplicationOptions
            {
                Enabled = this.ObrotroOnlineViewModel.IncludeGoToWebinar,
                DeliveryOption = this.ObrotroOnlineViewModel.Option
            };
        }

        private GenericApplicationOptions GetGoToTrainingOption()
        {
            return new GenericApplicationOptions
            {
                Enabled = this.ObrotroOnlineViewModel.IncludeGoToTraining,
                DeliveryOption = this.ObrotroOnlineViewModel.Option
            };
        }
    }
}
