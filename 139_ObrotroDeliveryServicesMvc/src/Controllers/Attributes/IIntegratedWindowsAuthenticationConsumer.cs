using System.Security.Principal;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes {
    /// <summary>
    /// Interface which classes must implement if they will receive an Identity for a call in to a controller's method.
    /// </summary>
    public interface IIntegratedWindowsAuthenticationConsumer
    {
        /// <summary>
        /// Retrieves the RequestUserIdentity
        /// </summary>
        /// <remarks>This is the same as the currently authenticated user, unless user impersonation has been enabled.</remarks>
        WindowsIdentity RequestUserIdentity { get; set; }
    }
}
