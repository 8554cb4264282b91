using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Configuration;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
using Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo.Properties;
using Obrotro.DeliveryServices.Logging;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo {
	/// <summary>
	/// This class creates a new instance of <see cref="ISubscriptionsManagerFactory"/>.
	/// 
	/// Returns an ADO-based Subscriptions manager if the appropriate config section is found and specifies it,
	/// and its datasource is accessible.  If ADO-based subscriptions are specified but not accessible, it
	/// returns the 'unavailable' subscription manager.  If it is specified as disabled, it returns the 'disabled'
	/// subscription manager.
	/// 
	/// The ADO manager is specified by creating a 'obrotro.deliveryservices/dazzleSubscriptions' configuration
	/// section which defines 'type' as this AdoSubscriptionsFactoryFactory, and also specifies a key for the appropriate
	/// connection string entry in the ConnectionStrings section, and an IdGenerator.
	/// 
	/// A monitoring subscriptions manager is also wrapped around the created manager.
	/// </summary>
	public class AdoSubscriptionsFactoryFactory : ISubscriptionsManagerFactoryFactory {
		/// <summary>
		/// This is the section name *within* the configuration file used by this Dazzle Resource.
		/// </summary>
		public static readonly string DefaultSectionName = "obrotro.deliveryservices/dazzleSubscriptions";
		/// <summary>
		/// The section name used by ConnectionStrings.
		/// </summary>
		private const string ConnectionStringsSectionName = "connectionStrings";
		/// <summary>
		/// Shared by every instance, so trace output from all factories goes to the same tracer.
		/// </summary>
		private static readonly Tracer Tracer = TraceHelper.Tracer;
		private readonly string sectionName;

		public AdoSubscriptionsFactoryFactory() : this(DefaultSectionName) { }

		/// <summary>
		/// An empty section name is rejected the same way as null, so a blank name fails here
		/// rather than at lookup time.
		/// </summary>
		public AdoSubscriptionsFactoryFactory(string sectionName) {
			if (String.IsNullOrEmpty(sectionName)) {
				throw new ArgumentNullException("sectionName");
			}
			this.sectionName = sectionName;
		}

		/// <summary>
		/// This is set by the factory used to create this instance.
		/// </summary>
		public IIdGenerator IdGenerator { get; set; }

		/// <summary>
		/// Both sections are read before any manager is built. A missing or mistyped section throws
		/// from GetConfigurationSection, outside the try below, so it is logged only once.
		/// </summary>
		public ISubscriptionsManagerFactory Create()
		{
			SubscriptionsConfiguration section =
				GetConfigurationSection<SubscriptionsConfiguration>(sectionName);
			ConnectionStringsSection connectionStrings =
				GetConfigurationSection<ConnectionStringsSection>(ConnectionStringsSectionName);

			// Anything thrown by the manager factory constructor, including its argument checks,
			// is logged and rethrown as a ConfigurationErrorsException naming the section, with
			// the original kept as the inner exception.
			try {
				return new AdoSubscriptionsManagerFactory(
					section.Enabled,
					section.ConnectionStringKey,
					connectionStrings,
					IdGenerator);
			} catch (Exception exception) {
				// A null IdGenerator is the likely cause when the constructor throws, so it gets
				// its own trace line before the generic failure is logged.
				if (IdGenerator == null) {
					Tracer.WriteError("Missing IdGenerator in subscriptions configuration");
				}
				SubscriptionAdoLogger.LogSubscriptionManagerFactoryCreationFailure(exception);
				throw new ConfigurationErrorsException(
					String.Format(Resources.SubscriptionsManagerSectionParserError, sectionName),
					exception);
			}
		}

		/// <summary>
		/// The section is looked up by name and cast with "as". A missing section and a section of
		/// the wrong type both return null here and are reported as the same configuration error.
		/// </summary>
		protected static T GetConfigurationSection<T>(string sectionName) where T : class {
			ConfigurationSection section = ConfigurationUtil.GetSection(sectionName);
			T typedSection = section as T;
			if (typedSection == null) {
				SubscriptionAdoLogger.LogInvalidOrMissingConfigurationSectionError(sectionName);
				throw new ConfigurationErrorsException(
					String.Format(Resources.SubscriptionsManagerSectionParserError, sectionName));
			}
			return typedSection;
		}
	}
}
