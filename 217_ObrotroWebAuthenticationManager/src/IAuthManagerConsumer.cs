/*
 * Marks a controller that AuthManagerConsumerAttribute fills with the session's AuthManager before
 * each action runs.
 */
namespace Obrotro.Web.AuthenticationManager
{
    public interface IAuthManagerConsumer
    {
        /// <summary>
        /// Set by the filter before each action; the filter throws if the controller lacks this
        /// interface.
        /// </summary>
        AuthManager AuthManager { get; set; }
    }
}
