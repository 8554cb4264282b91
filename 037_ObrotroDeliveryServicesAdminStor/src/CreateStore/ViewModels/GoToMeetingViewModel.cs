/*
 * Holds the choices for the online meeting applications as a wizard page model. It is always
 * valid, and it creates its own ObrotroOnlineViewModel with all three products included.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    public class GoToMeetingViewModel : WizardPageViewModelBase
    {
        public GoToMeetingViewModel() : base()
        {
            // Setting IsValid here means this page never blocks navigation, whatever the user
            // chooses.
            IsValid = true;
            ObrotroOnlineViewModel = new ObrotroOnlineViewModel
            {
                IncludeGoToMeeting = true,
                IncludeGoToWebinar = true,
                IncludeGoToTraining = true
            };
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageObrotroOnline_DisplayName; }
        }

        public ObrotroOnlineViewModel ObrotroOnlineViewModel { get; private set; }

        public System.Windows.Input.ICommand ShowGoToMeetingUrlCommand
        {
            get
            {
                // A new command object is returned on every read; it carries no state, so this
                // costs nothing beyond the allocation.
                return new ShowGoToMeetingUrlCommand();
            }
        }
        public override void OnShow()
        {}
    }
}
