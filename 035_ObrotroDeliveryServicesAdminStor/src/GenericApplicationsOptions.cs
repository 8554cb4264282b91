namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    /// <summary>
    /// The meeting applications that a store offers.
    /// </summary>
    public class GenericApplicationsOptions
    {
        public GenericApplicationOptions GoToMeeting { get; set; }

        public GenericApplicationOptions GoToTraining { get; set; }

        public GenericApplicationOptions GoToWebinar { get; set; }

        /// <summary>
        /// Whether the store offers any of the three applications.
        /// </summary>
        public bool HasEnabledApplications
        {
            get
            {
                return IsEnabled(GoToMeeting) || IsEnabled(GoToTraining) || IsEnabled(GoToWebinar);
            }
        }

        private static bool IsEnabled(GenericApplicationOptions options)
        {
            return options != null && options.Enabled;
        }

    }
}
