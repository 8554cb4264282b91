namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    /// <summary>
    /// Whether a store offers one meeting application, and how.
    /// </summary>
    public class GenericApplicationOptions
    {
        public bool Enabled { get; set; }

        public GoToMeetingOption DeliveryOption { get; set; }
    }
}
