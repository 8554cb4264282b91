using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    /// <summary>
    /// Decides which subscription states allow a resource to launch.
    /// </summary>
    public static class SubscriptionUtilities
    {
        /// <summary>
        /// A null subscription is never launchable.
        /// </summary>
        public static bool IsLaunchable(SubscriptionInfo subscription)
        {
            return ((subscription != null) && IsLaunchable(subscription.Status));
        }

        /// <summary>
        /// Determines whether a subscription of the given status is launchable.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns>
        ///   <c>true</c> if the subscription of the given status is launchable; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsLaunchable(string status)
        {
            // Unknown or empty status strings convert to Pending and so are not launchable;
            // Installed cannot be reached from a string.
            return IsLaunchable(SubscriptionDataUtilities.ConvertStatusStringToDto(status));
        }

        /// <summary>
        /// Determines whether the specified subscription is launchable.
        /// </summary>
        /// <param name="subscription">The subscription.</param>
        /// <returns>
        ///   <c>true</c> if the specified subscription is launchable; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsLaunchable(SubscriptionDto subscription)
        {
            return ((subscription != null) && IsLaunchable(subscription.Status));
        }

        /// <summary>
        /// Determines whether a subscription of the given status is launchable.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns>
        ///   <c>true</c> if the subscription of the given status is launchable; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsLaunchable(SubscriptionStatusDto status)
        {
            // Only Subscribed and Installed launch; Pending, Approved, Denied, Unsubscribed and
            // any other value do not.
            switch (status)
            {
                case SubscriptionStatusDto.Subscribed:
                case SubscriptionStatusDto.Installed:
                    return true;

                default:
                    return false;
            }
        }
    }
}
