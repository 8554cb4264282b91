/*
 * Stores which of the three online meeting products to include and how they are delivered. It
 * notifies bindings when an include flag changes, and because AtLeastOneProductIncluded is derived
 * from those flags, each flag change also notifies that property.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Stores.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    public class ObrotroOnlineViewModel : INotifyPropertyChanged
    {
        private bool includeGoToMeeting;
        private bool includeGoToWebinar;
        private bool includeGoToTraining;

        /// <summary>
        /// Every product starts included with the plugin delivery option, so
        /// AtLeastOneProductIncluded starts true.
        /// </summary>
        public ObrotroOnlineViewModel()
        {
            IncludeGoToMeeting = true;
            IncludeGoToWebinar = true;
            IncludeGoToTraining = true;
            Option = GoToMeetingOption.WithPlugin;
        }

        public bool IncludeGoToMeeting
        {
            get { return includeGoToMeeting; }
            set
            {
                // Setting the same value again raises no events, so bindings are only refreshed on
                // a real change.
                if (includeGoToMeeting != value)
                {
                    includeGoToMeeting = value;
                    // AtLeastOneProductIncluded has no setter to raise its own notification, so
                    // each flag setter raises it. Example: with only Webinar true, clearing
                    // Webinar makes it go from true to false.
                    OnPropertyChanged("AtLeastOneProductIncluded");
                    OnPropertyChanged("IncludeGoToMeeting");
                }
            }
        }

        public bool IncludeGoToWebinar
        {
            get { return includeGoToWebinar; }
            set
            {
                if (includeGoToWebinar != value)
                {
                    includeGoToWebinar = value;
                    OnPropertyChanged("AtLeastOneProductIncluded");
                    OnPropertyChanged("IncludeGoToWebinar");
                }
            }
        }

        public bool IncludeGoToTraining
        {
            get { return includeGoToTraining; }
            set
            {
                if (includeGoToTraining != value)
                {
                    includeGoToTraining = value;
                    OnPropertyChanged("AtLeastOneProductIncluded");
                    OnPropertyChanged("IncludeGoToTraining");
                }
            }
        }

        /// <summary>
        /// Recomputed on every read; false only when all three flags are false.
        /// </summary>
        public bool AtLeastOneProductIncluded
        {
            get { return IncludeGoToMeeting || IncludeGoToWebinar || IncludeGoToTraining; }
        }

        /// <summary>
        /// Auto-property without notification: changes to Option do not update bound controls.
        /// </summary>
        public GoToMeetingOption Option { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([Localizable(false)] string propertyName)
        {
            // Copying the handler to a local means a subscriber removed between the null check and
            // the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
