/*
 * Publish/subscribe event carrying an AuthenticationProtocol payload, with no members of its own.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.Authentication.Events
{
    public class AuthenticationMethodChangedNotificationEvent : CompositePresentationEvent<AuthenticationProtocol>
    {
    }
}
