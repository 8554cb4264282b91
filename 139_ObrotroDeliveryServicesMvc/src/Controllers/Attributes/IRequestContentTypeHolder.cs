namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes {
    /// Contract that Attributes classes will need to support if they handle Content Type logic for the Action in a Controller
    public interface IRequestContentTypeHolder
    {
        /// Gets or sets RequestContentType
        string RequestContentType { get; set; }
    }
}
