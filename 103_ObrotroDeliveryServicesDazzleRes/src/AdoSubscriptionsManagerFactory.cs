/*
 * Picks which subscriptions manager to hand out, based on settings fixed in the constructor. A
 * disabled configuration yields a shared disabled manager. A missing connection string entry, or a
 * data source failure while building, yields a shared unavailable manager. Otherwise each Create
 * call builds a new ADO-backed manager wrapped in MonitoringSubscriptionManager. The constructor
 * resolves the connection string once, and Create only reads that stored state.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.DazzleResources.Subscription;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data;
using Obrotro.DeliveryServices.DazzleResources.Subscription.PerformanceCounters;
using Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo.Models.Data;
using Obrotro.DeliveryServices.Logging;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo {
	public class AdoSubscriptionsManagerFactory : ISubscriptionsManagerFactory {
		private static readonly Tracer Tracer = TraceHelper.Tracer;
		/// <summary>
		/// These two managers are static, so every factory instance returns the same wrapped
		/// objects for the disabled and unavailable cases.
		/// </summary>
		private static readonly ISubscriptionsManager DisabledSubscriptionsManager =
			new MonitoringSubscriptionManager(new DisabledSubscriptionsManager());
		private static readonly ISubscriptionsManager UnavailableSubscriptionsManager =
			new MonitoringSubscriptionManager(new UnavailableSubscriptionsManager());
		private bool Enabled { get; set; }
		private string ConnectionString { get; set; }
		private string ProviderName { get; set; }
		private IIdGenerator IdGenerator { get; set; }

		/// <summary>
		/// All three arguments are checked even when enabled is false, so a disabled configuration
		/// still needs a key, a section and a generator.
		/// </summary>
		public AdoSubscriptionsManagerFactory(bool enabled, string connectionStringKey, ConnectionStringsSection connectionStrings, IIdGenerator idGenerator) {
			if (String.IsNullOrEmpty(connectionStringKey)) {
				throw new ArgumentNullException("connectionStringKey");
			}
			if (connectionStrings == null) {
				throw new ArgumentNullException("connectionStrings");
			}
			if (idGenerator == null) {
				throw new ArgumentNullException("idGenerator");
			}

			Enabled = enabled;

			// When disabled, ConnectionString, ProviderName and IdGenerator stay null; Create
			// returns before reading them.
			if (Enabled) {
				var connectionStringSettings = GetConnectionStringSettings(connectionStrings, connectionStringKey);

				// A key with no matching entry leaves ConnectionString null, which
				// GetAdoSubscriptionManager later turns into the unavailable manager instead of
				// throwing here.
				if (connectionStringSettings != null) {
					ConnectionString = connectionStringSettings.ConnectionString;
					ProviderName = connectionStringSettings.ProviderName;
				}
				IdGenerator = idGenerator;
			}
		}

		public ISubscriptionsManager Create() {
			if (!Enabled) {
				return DisabledSubscriptionsManager;
			}
			return GetAdoSubscriptionManager();
		}


		private ISubscriptionsManager GetAdoSubscriptionManager()
		{
			if (ConnectionString == null) {
				Tracer.WriteError("No connection string defined for AdoSubscriptionsManager - unable to operate");
				return UnavailableSubscriptionsManager;
			}

			// Every call constructs a fresh AdoSubscriptionsManager; the traced messages use the
			// masked connection string, and exceptions other than the two caught types propagate
			// to the caller.
			try {
				return new MonitoringSubscriptionManager(
					new AdoSubscriptionsManager(IdGenerator, ConnectionString, ProviderName));
			} catch (SubscriptionsDataSourceUnavailableException exception) {
				Tracer.WriteWarning(
					"Data source unavailable using connection string '{0}' and provider '{1}': {2}", SubscriptionAdoLogger.MaskConnectionString(ConnectionString),
					ProviderName, exception);
				SubscriptionAdoLogger.LogProblemAccessingDataSourceWarning(ProviderName, ConnectionString, exception);
				return UnavailableSubscriptionsManager;
			} catch (SubscriptionsManagerException exception) {
				Tracer.WriteWarning(
					"Problem accessing data source using connection string '{0}' and provider '{1}': {2}", SubscriptionAdoLogger.MaskConnectionString(ConnectionString),
					ProviderName, exception);
				SubscriptionAdoLogger.LogProblemAccessingDataSourceWarning(ProviderName, ConnectionString, exception);
			}
			// Reached only after the second catch, so both caught failure kinds end with the
			// unavailable manager.
			return UnavailableSubscriptionsManager;
		}

		private static ConnectionStringSettings GetConnectionStringSettings(ConnectionStringsSection section, string name) {
			// The collection indexer returns null for an unknown name rather than throwing.
			var connectionStringSettings = section.ConnectionStrings[name];
			if (connectionStringSettings == null) {
				Tracer.WriteInformation("No entry in ConnectionStrings with name: {0}", name);
				return null;
			}
			return connectionStringSettings;
		}
	}
}
