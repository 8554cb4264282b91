namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// The error that a view shows in place of its data when refreshing it failed.
    /// </summary>
    public class RefreshErrorViewModel
    {
        public string ErrorDescription { get; set; }
    }
}
