/*
 * Installer-wide identifiers: a fixed class Guid, plus name strings for the resources, the
 * database and the subscription data.
 */
using System;
namespace Obrotro.DeliveryServices.DazzleResources.Installer
{
	public static class DazzleResourcesConstants
	{
		/// <summary>
		/// This is static readonly rather than const because C# does not allow a Guid const.
		/// </summary>
		public static readonly Guid DAZZLE_RESOURCES_CLASS_ID = new Guid("5af80ac4-488f-43bb-a162-3cfef90ea5ff");

		public const string DAZZLE_RESOURCES_NOUN = "DSDazzleResources";

		public const string DAZZLE_DATABASE_NOUN = "DSDazzleDatabase";

		public const string SUBSCRIPTIONS_DATA = "SubscriptionsData";
	}
}
