/*
 * Builds the subscriptions manager for each caller from settings checked once in the constructor.
 * When the feature is disabled, Create returns one shared disabled manager. Otherwise each call
 * wraps a new ADO-backed manager in a MonitoringSubscriptionManager. If building that manager
 * throws a SubscriptionsManagerException, the failure is traced and logged, and the shared
 * unavailable manager is returned instead.
 */
using System;
using System.Configuration;
using System.Web;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo;
using Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo.Models.Data;
using Obrotro.DeliveryServices.DazzleResources.Subscription.PerformanceCounters;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data;
using Obrotro.DeliveryServices.DazzleResources.Subscription;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    public class AdoSubscriptionsManagerFactory : ISubscriptionsManagerFactory
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Both fallback managers are static, so every factory instance and every Create call hands
        /// out the same two objects rather than building new ones.
        /// </summary>
        private static readonly ISubscriptionsManager disabledSubscriptionsManager = new MonitoringSubscriptionManager(new DisabledSubscriptionsManager());
        private static readonly ISubscriptionsManager unavailableSubscriptionsManager = new MonitoringSubscriptionManager(new UnavailableSubscriptionsManager());

        public AdoSubscriptionsManagerFactory(bool enabled, string connectionStringKey, ConnectionStringsSection connectionStrings, IIdGenerator idGenerator)
        {
            // All three arguments are checked before Enabled is looked at, so a disabled factory
            // still needs a non-empty key, a section and a generator.
            if (string.IsNullOrEmpty(connectionStringKey))
            {
                throw new ArgumentNullException("connectionStringKey");
            }
            if (connectionStrings == null)
            {
                throw new ArgumentNullException("connectionStrings");
            }
            if (idGenerator == null)
            {
                throw new ArgumentNullException("idGenerator");
            }

            Enabled = enabled;
            // When disabled, ConnectionString, ProviderName and IdGenerator stay null; Create
            // never reaches GetAdoSubscriptionManager in that case, so they are not read.
            if (Enabled)
            {
                ConnectionStringSettings connectionStringSettings = GetConnectionStringSettings(connectionStrings, connectionStringKey);
                if (connectionStringSettings == null)
                {
                    // A key with no matching entry fails here, at construction, rather than on a
                    // later Create call.
                    throw new ArgumentOutOfRangeException("connectionStringKey");
                }
                ConnectionString = connectionStringSettings.ConnectionString;
                ProviderName = connectionStringSettings.ProviderName;

                IdGenerator = idGenerator;
            }
        }

        private bool Enabled { get; set; }

        private string ConnectionString { get; set; }

        private string ProviderName { get; set; }

        private IIdGenerator IdGenerator { get; set; }

        public ISubscriptionsManager Create()
        {
            if (!Enabled)
                return disabledSubscriptionsManager;

            return GetAdoSubscriptionManager();
        }

        private ISubscriptionsManager GetAdoSubscriptionManager()
        {
            try
            {
                // Any SubscriptionsManagerException thrown while the ADO manager is being built is
                // caught below. Exceptions of other types reach the caller of Create.
                return new MonitoringSubscriptionManager(
                    new AdoSubscriptionsManager(IdGenerator, ConnectionString, ProviderName));
            }
            catch (SubscriptionsDataSourceUnavailableException ex)
            {
                // The connection string goes through MaskConnectionString before it is written to
                // the trace or the log.
                var connectionString = SubscriptionAdoLogger.MaskConnectionString(ConnectionString);
                Tracer.WriteWarning("Data source unavailable using connection string '{0}' and provider '{1}': {2}", connectionString, ProviderName, ex);
                ResourcesLogger.LogProblemAccessingDataSourceWarning(ProviderName, connectionString, ex);
                // This clause comes before the general one, so the data-source-unavailable case
                // gets its own trace message.
                return unavailableSubscriptionsManager;
            }
            catch (SubscriptionsManagerException ex)
            {
                var connectionString = SubscriptionAdoLogger.MaskConnectionString(ConnectionString);
                Tracer.WriteWarning("Problem accessing data source using connection string '{0}' and provider '{1}': {2}", connectionString, ProviderName, ex);
                ResourcesLogger.LogProblemAccessingDataSourceWarning(ProviderName, connectionString, ex);
            }
            // Reached only after a general manager error; callers then get the unavailable manager.
            return unavailableSubscriptionsManager;
        }

        private static ConnectionStringSettings GetConnectionStringSettings(ConnectionStringsSection section, string name)
        {
            // The section's indexer gives null for an unknown name; this method only logs it, and
            // the constructor turns it into an exception.
            var connectionStringSetting = section.ConnectionStrings[name];
            if (connectionStringSetting == null)
            {
                Tracer.WriteInformation("No entry in ConnectionStrings with name: {0}", name);
            }
            return connectionStringSetting;
        }
    }
}
