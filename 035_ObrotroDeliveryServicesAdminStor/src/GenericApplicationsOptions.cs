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
    }
}
