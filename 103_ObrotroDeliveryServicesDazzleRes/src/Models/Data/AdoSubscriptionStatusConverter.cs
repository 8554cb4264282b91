/*
 * Maps subscription status text to stored integers and back through a private enum whose
 * declaration order fixes the numbers, Unsubscribed 0 through SubscribedPendingUnsubscribe 6.
 */
using System;
using Obrotro.DeliveryServices.DazzleResources.Subscription;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo.Models.Data {
	public static class AdoSubscriptionStatusConverter {
		private enum OldSubscriptionStatus {
			Unsubscribed,
			Subscribed,
			Pending,
			Approved,
			Denied,
			PendingUnsubscribe,
			SubscribedPendingUnsubscribe
		}

		public static int ConvertStatusToInt(string status) {
			// A null status is parsed as an empty string, with Pending (2) passed as the fallback.
			return (int)EnumParser<OldSubscriptionStatus>.Parse(status ?? "", OldSubscriptionStatus.Pending);
		}

		public static string ConvertStatusFromInt(int status) {
			return EnumParser<OldSubscriptionStatus>.Format((OldSubscriptionStatus)status).ToLowerInvariant();
		}
	}
}
