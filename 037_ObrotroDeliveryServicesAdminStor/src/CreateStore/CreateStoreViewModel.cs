/*
 * Wizard view model that holds the page view models for creating a store: service location,
 * delivery controllers and GoToMeeting.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore
{
    public class CreateStoreViewModel : WizardViewModelBase
    {
        public StoreServiceLocationViewModel ServiceLocation { get; set; }

        public DeliveryControllersViewModel DeliveryControllers { get; set; }

        public GoToMeetingViewModel GoToMeeting { get; set; }

        /// <summary>
        /// Runs the base teardown first, then drops the three page view models. They are null
        /// afterwards and must be set again before reuse.
        /// </summary>
        public override void TearDown()
        {
            Logger.TraceInfo("CreateStoreViewModel.TearDown");

            base.TearDown();

            this.ServiceLocation = null;
            this.DeliveryControllers = null;
            this.GoToMeeting = null;
        }
    }
}
