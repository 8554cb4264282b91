using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo.Models.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.SubscriptionsManagement.Client;
using Obrotro.DeliveryServices.SubscriptionsManagement.Commands.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Obrotro.DeliveryServices.SubscriptionsManagement.Commands
{
    public class SubscriptionsController
    {
        /// <summary>
        ///     <para> Need an endpoint for the Subscriptions Management service to allow serialization of
        ///         the <see cref="SubscriptionInfo" /> types when written to / read from the stream. </para>
        /// </summary>
        public const string SubscriptionsManagementServiceEndpointAddress =
            "net.pipe://localhost/Obrotro/SubscriptionsManagement";

        /// <summary>
        ///     1 gigabyte
        /// </summary>
        public const long MaxReceivedMessageSize = 1073741824;

        public const int DefaultChunkSize = 100;

        /// <summary>
        ///     Regular reporting on the progress of an upgrade procedure.
        ///     i.e. every 200 updates, call back to <see cref="reportProgressAction" />.
        /// </summary>
        private const int UpdateReportingFrequency = 200;

        /// <summary>
        ///     Prefix of old resource id values from MPS.
        /// </summary>
        /// <remarks>
        ///     Old resource ids have the following format: Obrotro.MPS.45af88.Apps/Word.
        ///     We remove everything from the old id, namely Obrotro.MPS.45af88.
        /// </remarks>
        private const string OldResourcePrefix = "Obrotro.MPS.";

        private static readonly Guid DazzleResourcesClass = new Guid("5af80ac4-488f-43bb-a162-3cfef90ea5ff");

        /// <summary>
        ///     Import a stream of <paramref name="subscriptions" /> into the Datastore for the Store with name <paramref name="storeName" />.
        /// </summary>
        /// <remarks>
        ///     A version of the method used <c>yield return</c> to efficiently stream the data back to the caller, however because
        ///     this method has a first pass then it needs to just buffer the list of subscriptions from the DAL's Add operation
        ///     (i.e. 100 at a time) and pass that on to the service call.
        /// </remarks>
        /// <param name="storeName">Store Friendly Name</param>
        /// <param name="subscriptions">Subscriptions to import.</param>
        /// <param name="chunkSize">How many subscriptions to move at any one time.</param>
        public void ImportSubscriptions(string storeName, IEnumerable<SubscriptionInfoWithUserName> subscriptions, int chunkSize = DefaultChunkSize)
        {
            // Throws NullReferenceException when no store has this friendly name, since
            // FindStoreInfoForStore returns null and ServiceRef is read directly.
            string storeReference = FindStoreInfoForStore(storeName).ServiceRef;
            using (SubscriptionsManagementClientProxy subscriptionsManagementClient = GetServiceClient())
            {
                // Holds at most chunkSize items, so each service call carries one chunk rather
                // than the whole sequence; a lazy source is read only as far as the current chunk.
                var upgradeBuffer = new List<SubscriptionInfoWithUserName>(chunkSize);
                foreach (SubscriptionInfoWithUserName subscription in subscriptions)
                {
                    upgradeBuffer.Add(subscription);
                    // A chunkSize of zero or less never matches the count, so everything is sent
                    // in the single trailing call below.
                    if (upgradeBuffer.Count == chunkSize)
                    {
                        subscriptionsManagementClient.AddOrUpdateSubscriptions(storeReference, upgradeBuffer);
                        // The list is cleared and reused after each send, so it must not be kept
                        // by the proxy after the call returns.
                        upgradeBuffer.Clear();
                    }
                }
                // Sends the last partial chunk; with 250 items and a chunk size of 100 this sends
                // 50 after two full calls.
                if (upgradeBuffer.Count > 0)
                {
                    subscriptionsManagementClient.AddOrUpdateSubscriptions(storeReference, upgradeBuffer);
                }
            }
        }

        /// <summary>
        ///     Export all the subscriptions from the Store store with name <paramref name="storeName" />.
        /// </summary>
        /// <remarks>
        ///     This method first retrieves all subscription keys from the Subscriptions Management Service using the fast stream operation,
        ///     then it batches back the subscription objects by <paramref name="chunkSize" /> and passes them
        ///     to the <see paramref="export" /> action.
        ///     The <paramref name="export" /> action will be called with as many subscriptions at a time as <paramref name="chunkSize" />.
        ///     This is done to ensure we are not in the position of attempting to load hundreds of thousands of subscription objects
        ///     into memory at the same time as calling the service at 100% throughput (which should be stream based).
        /// </remarks>
        /// <param name="storeName">Store Friendly Name</param>
        /// <param name="export">Action to call for each <paramref name="chunkSize" /> of subscriptions retrieved.</param>
        /// <param name="reportProgressAction">Callback for updated progress numbers</param>
        /// <param name="chunkSize">How many subscriptions to move at any one time.</param>
        public void ExportSubscriptions(
            string storeName, Action<SubscriptionInfoWithUserName> export,
            Action<int> reportProgressAction = null, int chunkSize = DefaultChunkSize)
        {
            // An empty store name is rejected here with the same exception as a null one.
            if (String.IsNullOrEmpty(storeName))
                throw new ArgumentNullException("storeName");
            if (export == null)
                throw new ArgumentNullException("export");

            string storeReference = FindStoreInfoForStore(storeName).ServiceRef;
            using (SubscriptionsManagementClientProxy subscriptionsManagementClient = GetServiceClient())
            {
                // The count is only used to return early on an empty store; progress below is
                // measured against the number of keys actually read.
                int totalSubscriptions = subscriptionsManagementClient.GetSubscriptionsCount(storeReference);
                if (totalSubscriptions == 0)
                {
                    Trace.WriteLine("There are no entries to export.");
                    return;
                }

                // all keys in the store as a list of string subscription keys
                List<string> allSubsKeyList = GetSubscriptionKeys(storeReference, subscriptionsManagementClient);

                // The keys can be empty even when the count was not, so this guards separately.
                if (allSubsKeyList.Count == 0)
                    return;

                int subsKeysRead = 0;

                // buffer for keys
                var readBuffer = new List<string>(chunkSize);
                foreach (string subKey in allSubsKeyList)
                {
                    readBuffer.Add(subKey);
                    if (readBuffer.Count == chunkSize)
                    {
                        // retrieve the actual subscription objects
                        IEnumerable<SubscriptionInfoWithUserName> mpsSubscriptions = subscriptionsManagementClient.GetSubscriptionsByKeys(storeReference, readBuffer);

                        // Progress counts whole chunks only, so with 250 keys and a chunk size of
                        // 100 the reports are 40 and then 80.
                        subsKeysRead += chunkSize;
                        if (reportProgressAction != null)
                        {
                            // The division is done in double so the percentage is not truncated to
                            // zero by integer division before multiplying.
                            reportProgressAction((int)((subsKeysRead / (double)allSubsKeyList.Count) * 100));
                        }

                        // export the actual subscription objects
                        foreach (SubscriptionInfoWithUserName subscription in mpsSubscriptions)
                        {
                            export(subscription);
                        }
                        readBuffer.Clear();
                    }
                }

                // deal with the last un-full batch of subscriptions
                if (readBuffer.Count > 0)
                {
                    // retrieve the actual subscription objects
                    IEnumerable<SubscriptionInfoWithUserName> mpsSubscriptions =
                        subscriptionsManagementClient.GetSubscriptionsByKeys(storeReference, readBuffer);

                    // export the actual subscription objects
                    foreach (SubscriptionInfoWithUserName subscription in mpsSubscriptions)
                    {
                        export(subscription);
                    }
                }

                // done!
                if (reportProgressAction != null) reportProgressAction(DefaultChunkSize);
            }
        }

        /// <summary>
        /// Reads the whole key stream into memory before any subscription is fetched, so the stream
        /// is closed before the chunked calls begin.
        /// </summary>
        private static List<string> GetSubscriptionKeys(string serviceRef, SubscriptionsManagementClientProxy serviceClient)
        {
            // all keys in the store as a stream
            using (Stream readStream = serviceClient.GetAllSubscriptionsKeys(serviceRef))
            {
                // read all subscription keys from the remote stream
                var allSubsKeyList = new List<string>();
                using (var reader = new StreamReader(readStream))
                {
                    string key;
                    // Reading stops at the end of the stream or on a null line, and each line is
                    // taken as one key, blank lines included.
                    while (!reader.EndOfStream && (key = reader.ReadLine()) != null)
                    {
                        allSubsKeyList.Add(key);
                    }
                }
                return allSubsKeyList;
            }
        }

        /// <summary>
        /// Like the import, this throws NullReferenceException if the store name is not found.
        /// </summary>
        public void MarkSubscriptionsDeleted(string storeName)
        {
            string storeReference = FindStoreInfoForStore(storeName).ServiceRef;
            using (SubscriptionsManagementClientProxy subscriptionsManagementClient = GetServiceClient())
            {
                // all keys in the store as a list of string subscription keys
                List<string> allSubsKeyList = GetSubscriptionKeys(storeReference, subscriptionsManagementClient);
                // break it up into chunks of 150 since SQL server only allows 2100 parameters per statement
                foreach (IEnumerable<string> toDelete in allSubsKeyList.Chunk(150))
                {
                    // Each chunk is copied to a list because the service call takes a list, not a
                    // lazy sequence.
                    subscriptionsManagementClient.MarkSubscriptionsDeleted(storeReference, toDelete.ToList());
                }
            }
        }

        /// <summary>
        ///     Upgrade all subscriptions in the Store store with friendly name <paramref name="storeName" />.
        /// </summary>
        /// <param name="storeName">The store to upgrade</param>
        /// <param name="reportProgressAction">Function to invoke *after* ever upgrade step is complete.</param>
        /// <param name="alreadyUpgradedConfirmationAction">
        ///     Function to execute if the store has already been marked as upgraded. If this
        ///     operation is completed the store <b>will not</b> be marked as upgraded again.
        /// </param>
        /// <param name="chunkSize">How many subscriptions to move at any one time.</param>
        /// <returns>
        ///     <para>
        ///         <list type="bullet">
        ///             <item>
        ///                 <description><see cref="UpgradeResult.CouldNotFindStore" /> if no Store with that friendly name was found</description>
        ///             </item>
        ///             <item>
        ///                 <description><see cref="UpgradeResult.AlreadyMigrated" /> if the "NeedsUpdate" is set to "false" and the confirmation is declined.</description>
        ///             </item>
        ///             <item>
        ///                 <description><see cref="UpgradeResult.NoConnectionStringFound" /> if store doesn't contain a valid connection string to a database</description>
        ///             </item>
        ///             <item>
        ///                 <description><see cref="UpgradeResult.NoProviderNameFound" /> if store doesn't contain a valid provider name to a database</description>
        ///             </item>
        ///             <item>
        ///                 <description><see cref="UpgradeResult.Migrated" /> if store was migrated successfully</description>
        ///             </item>
        ///         </list>
        ///     </para>
        /// </returns>
        /// <exception cref="DatabaseConnectionException">If the connection to the database could not be set up.</exception>
        public UpgradeResult UpgradeSubscriptions(
            string storeName,
            Action<int> reportProgressAction = null,
            Func<bool> alreadyUpgradedConfirmationAction = null,
            int chunkSize = DefaultChunkSize)
        {
            StoreInfo storeInfo = FindStoreInfoForStore(storeName);
            // A missing store is reported as a result rather than thrown, unlike the import and
            // export methods.
            if (storeInfo == null)
            {
                return UpgradeResult.CouldNotFindStore;
            }

            IFeatureInstance dazzleResourcesInstance = storeInfo.DazzleResourcesInstance;

            // is this store already upgraded?
            if (!UpdateStatus.NeedsUpdate(dazzleResourcesInstance) && alreadyUpgradedConfirmationAction != null)
                if (!alreadyUpgradedConfirmationAction())
                {
                    return UpgradeResult.AlreadyMigrated;
                }

            // get the connection details out of the Store
            string connectionString;
            // The connection details come from the instance data; a missing key ends the upgrade
            // before any database is touched.
            if (!dazzleResourcesInstance.Data.TryGetValue("ConnectionString", out connectionString))
            {
                return UpgradeResult.NoConnectionStringFound;
            }
            string providerName;
            if (!dazzleResourcesInstance.Data.TryGetValue("ProviderName", out providerName))
            {
                return UpgradeResult.NoProviderNameFound;
            }
            AdoSubscriptionsManager subscriptionsManager;
            try
            {
                // Any failure while building the manager is turned into
                // DatabaseConnectionException so callers can tell connection problems apart from
                // other errors.
                subscriptionsManager = new AdoSubscriptionsManager(new CryptoServiceProviderRandomIdGenerator(),
                    connectionString, providerName);
            }
            catch (Exception ex)
            {
                string message = String.Format(Resources.DatabaseConnectionFailed, storeName, connectionString, providerName);
                // The trace line leaves out the connection string, while the exception message
                // passed up does include it.
                Trace.WriteLine(String.Format("[UpgradeSubscriptions] Could not connect to the database of Store {0} with provider {1}",
                    storeName, providerName));
                throw new DatabaseConnectionException(message, ex);
            }
            
            // A store with no subscriptions is still marked as upgraded below.
            int subscriptionsToUpgrade = subscriptionsManager.GetSubscriptionsCount();
            if (subscriptionsToUpgrade == 0)
            {
                Trace.WriteLine(
                    string.Format("[UpgradeSubscriptions] There are no existing subscriptions to be added to Store {0}",
                        storeName));
            }
            else
            {
                Trace.WriteLine(
                    string.Format("[UpgradeSubscriptions] There are {0} subscriptions to be added to Store {1}",
                        subscriptionsToUpgrade, storeName));

                // Nothing is read here; the subscriptions are pulled lazily while
                // ImportSubscriptions fills its chunks, so progress reports come during the
                // import.
                IEnumerable<SubscriptionInfoWithUserName> upgradedSubscriptions =
                    UpgradeSubscriptionsWithProgressReporting(subscriptionsManager.ExportUsersSubscriptions(),
                        subscriptionsToUpgrade, reportProgressAction);

                ImportSubscriptions(storeName, upgradedSubscriptions, chunkSize);
            }
            //done!
            UpdateStatus.MarkUpdated(storeName);

            return UpgradeResult.Migrated;
        }

        /// <summary>
        ///     Wrap the iterator <paramref name="subscriptions" /> with a method that reports
        ///     on the progress.
        /// </summary>
        /// <param name="subscriptions">List of subscriptions generator to wrap</param>
        /// <param name="totalSubscriptions">Total number of subscriptions, used for calculating progress.</param>
        /// <param name="reportProgressAction">
        ///     Function to invoke *after* ever upgrade step is complete, the percentage is provided as
        ///     the parameter.
        /// </param>
        /// <returns>
        ///     An iterator that reports on progress as it yields back <see cref="SubscriptionInfoWithUserName" />.
        /// </returns>
        private static IEnumerable<SubscriptionInfoWithUserName> UpgradeSubscriptionsWithProgressReporting(
            IEnumerable<SubscriptionInfoWithUserName> subscriptions, int totalSubscriptions, Action<int> reportProgressAction)
        {
            // count to provide regular reporting
            int readsSinceReportingProgress = 0;

            // total count for generating percentage
            int subscriptionsRead = 0;

            // Subscriptions whose resource id cannot be converted are counted for progress but
            // never yielded, so fewer may be imported than were counted.
            foreach (SubscriptionInfoWithUserName sub in subscriptions)
            {
                // regular tick to include the 'initialization' cost as well
                if (readsSinceReportingProgress++ == UpdateReportingFrequency && reportProgressAction != null)
                {
                    readsSinceReportingProgress = 0;
                    reportProgressAction(
                        (int)((subscriptionsRead / (double)totalSubscriptions) * 100));
                }
                subscriptionsRead++;
                // The resource id is rewritten on the source object itself before it is handed on.
                sub.ResourceId = UpgradeResourceId(sub.ResourceId);
                if (!String.IsNullOrEmpty(sub.ResourceId))
                {
                    yield return sub;
                }
            }
        }

        /// <summary>
        ///     Strip away the old resource id prefix, converting a valid old resource id to a new resource id.
        /// </summary>
        /// <remarks>
        ///     Old resource id format is String.Format("Obrotro.MPS.{0}.{1}", Guid.NewGuid().ToString().Substring(0, 6),
        ///     resourcePath);
        ///     New resource id format is String.Format("{0}.{1}", mpsType, resourcePath);
        /// </remarks>
        /// <returns>
        ///     <param name="oldResourceId">The old resource id to convert.</param>
        ///     <para>New valid Resource Id, or NULL if the original string was NULL or
        ///     isn't correctly formatted as a resource id.</para>
        /// </returns>
        public static string UpgradeResourceId(string oldResourceId)
        {
            // Null comes back for any id that cannot be converted, and callers drop such
            // subscriptions.
            if (String.IsNullOrEmpty(oldResourceId))
                return null;

            // contains 'Obrotro.MPS.' at the start?
            if (!oldResourceId.StartsWith(OldResourcePrefix, StringComparison.InvariantCultureIgnoreCase))
                return null;

            // strip away 'Obrotro.MPS.'
            string newResourceId = oldResourceId.Substring(OldResourcePrefix.Length);

            // strip away 45af88 in 'Obrotro.45af88.app1'
            int typeDot = newResourceId.IndexOf('.');
            // For "Obrotro.MPS.45af88.Apps/Word", the prefix is removed to leave
            // "45af88.Apps/Word" and then the part after the first dot, "Apps/Word"; with no dot
            // the result is null.
            newResourceId = typeDot < 0 ? null : newResourceId.Substring(typeDot + 1);
            Trace.WriteLine(String.Format("[UpgradeResourceId] Convert id {0} --> {1}", oldResourceId, newResourceId));
            return newResourceId;
        }

        private static SubscriptionsManagementClientProxy GetServiceClient()
        {
            // Streamed transfer with a 1 GB receive limit lets the key stream and large chunks
            // cross the named pipe without buffering the whole message.
            var subscriptionsManagementService = new NetNamedPipeBinding
            {
                TransferMode = TransferMode.Streamed,
                MaxReceivedMessageSize = MaxReceivedMessageSize
            };

            var client = new SubscriptionsManagementClientProxy(subscriptionsManagementService,
                new EndpointAddress(SubscriptionsManagementServiceEndpointAddress));

            return client;
        }

        private static WebApplicationInstance GetWebInstanceForDazzleResourcesInstance(IFrameworkController frameworkController, IFeatureInstance instance)
        {
            // This starts from the parent, so the instance itself is never returned even if it is
            // a web application instance.
            while (true)
            {
                instance = frameworkController.GetInstance(instance.ParentInstance);
                var webInstance = instance as WebApplicationInstance;
                if (webInstance != null)
                    return webInstance;
                // Reaching the root without finding a web application throws instead of returning
                // null.
                if (instance.ParentInstance == Guid.Empty)
                    instance = null;
                if (instance == null)
                    throw new Exception(Resources.WebApplicationForDazzleResourcesNotFound);
            }
        }

        private static StoreInfo GetStoreInfo(IFrameworkController frameworkController, IFeatureInstance instance)
        {
            while (instance != null)
            {
                // Walks up from the given instance until an ancestor of the resources class is
                // found; null means this instance lies under no store.
                if (instance.ClassType == DazzleResourcesClass)
                {
                    return new StoreInfo
                    {
                        DazzleResourcesInstance = instance,
                        WebApplicationInstance = GetWebInstanceForDazzleResourcesInstance(frameworkController, instance)
                    };
                }

                if (instance.ParentInstance == Guid.Empty)
                {
                    return null;
                }

                instance = frameworkController.GetInstance(instance.ParentInstance);
            }
            return null;
        }

        internal static StoreInfo FindStoreInfoForStore(string storeFriendlyName)
        {
            // The registry is closed right after the controller is taken, and the controller is
            // used afterwards.
            IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;
            DSRegistry.Close();

            foreach (IFeatureInstance instance in frameworkController.FeatureInstances)
            {
                StoreInfo storeInfo = GetStoreInfo(frameworkController, instance);
                if (storeInfo == null)
                    continue;

                // Store names are matched ordinally and ignoring case, and the first match in
                // instance order is returned.
                if (string.Equals(storeInfo.StoreFriendlyName, storeFriendlyName,
                    StringComparison.OrdinalIgnoreCase))
                    return storeInfo;
            }
            return null;
        }
    }

    internal class StoreInfo
    {
        public IFeatureInstance DazzleResourcesInstance { get; set; }
        public WebApplicationInstance WebApplicationInstance { get; set; }
        /// <summary>
        /// Both properties give null when no web application is attached, and such a store never
        /// matches a name lookup.
        /// </summary>
        public string ServiceRef { get { return WebApplicationInstance == null ? null : WebApplicationInstance.ServiceRef; } }
        public string StoreFriendlyName { get { return WebApplicationInstance == null ? null : WebApplicationInstance.ServiceFriendlyName; } }
    }

    public static class UpdateStatus
    {
        public const string UpdatePropertyKeyName = "NeedsUpdate";

        public static bool NeedsUpdate(IFeatureInstance storeWebApplicationInstance)
        {
            string keyValue;
            // A missing or null flag counts as already updated, which triggers the confirmation
            // when a callback is given.
            if (!storeWebApplicationInstance.Data.TryGetValue(UpdatePropertyKeyName, out keyValue))
                return false;
            if (keyValue == null)
                return false;
            // Convert.ToBoolean throws FormatException for text other than "true" or "false",
            // compared ignoring case.
            var needsUpdate = Convert.ToBoolean(keyValue);
            return needsUpdate;
        }

        public static void MarkUpdated(string storeName)
        {
            IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;
            // the instance whose config to write ...
            IFeatureInstance dazzleResourcesInstance = SubscriptionsController.FindStoreInfoForStore(storeName).DazzleResourcesInstance;
            DSRegistry.Close();

            // The flag is written as the string "false" so NeedsUpdate reads it back as false.
            dazzleResourcesInstance.Data[UpdatePropertyKeyName] = "false";
            frameworkController.Save();
        }
    }
}
