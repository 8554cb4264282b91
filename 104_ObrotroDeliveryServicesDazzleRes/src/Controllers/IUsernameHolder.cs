namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    /// <summary>
    /// Imparts the ability to hold the username.
    /// </summary>
    public interface IUsernameHolder
    {
        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        string Username { get; set; }
    }
}
