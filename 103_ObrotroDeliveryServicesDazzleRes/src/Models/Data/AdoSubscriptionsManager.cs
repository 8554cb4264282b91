using System;
using System.Collections.Generic;
using System.Data;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Transactions;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.DazzleResources.Subscription;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Models;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data;
using Obrotro.DeliveryServices.Logging;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo.Models.Data
{
    /// <summary>
    ///     A subscription manager backed by a generic data source using ADO.
    /// </summary>
    public class AdoSubscriptionsManager : ISubscriptionsManager, IDisposable
    {
        /// <summary>
        /// Upper limit, in characters, for the serialized subscription properties XML stored as a
        /// subscription's metadata.
        /// </summary>
        private const int MaximumAllowedPropertiesSize = 4096;

        /// <summary>
        ///     The entity connection string built from the provided a the base connectionstring and provider name
        /// </summary>
        private const string EntityConnectionStringFormat =
            "metadata=res://*/Models.Data.Subscription.csdl|"
            + "res://*/Models.Data.Subscription.ssdl|"
            + "res://*/Models.Data.Subscription.msl;"
            + "provider connection string=\"{0}\";"
            + "provider={1}";

        /// <summary>
        /// Size passed to the id generator when creating a new subscription reference.
        /// </summary>
        private const int SubscriptionRefSize = 32;

        /// <summary>
        ///     The tracer used by this class.
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Writes the properties XML on one line without an XML declaration, which keeps the stored
        /// metadata short against the size limit.
        /// </summary>
        private static readonly XmlWriterSettings SubscriptionPropertiesXmlWriterSettings = new XmlWriterSettings
        {
            Indent = false,
            NewLineChars = string.Empty,
            CloseOutput = false,
            OmitXmlDeclaration = true
        };

        /// <summary>
        /// Shared serializer instance, created once for the SubscriptionProperties type.
        /// </summary>
        private static readonly XmlSerializer SubscriptionPropertiesXmlSerializer =
            new XmlSerializer(typeof(SubscriptionProperties));

        /// <summary>
        ///     The connection string for the subscriptions data source.
        /// </summary>
        private readonly string connectionString;

        /// <summary>
        ///     The provider name for the subscriptions data source.
        /// </summary>
        private readonly string providerName;

        /// <summary>
        ///     The id generator
        /// </summary>
        private readonly IIdGenerator idGenerator;

        /// <summary>
        ///     Handle to underlying ADO subscriptions data context.
        /// </summary>
        private readonly SubscriptionEntities data;

        /// <summary>
        ///     Major version number. Initialized when the transactional context is opened.
        /// </summary>
        private int majorVersion;

        /// <summary>
        ///     Minor version number. Initialized when the transactional context is opened.
        /// </summary>
        private int minorVersion;

        /// <summary>
        ///     Represents the active transaction, if any.
        /// </summary>
        private TransactionScope transaction;

        /// <summary>
        ///     Initializes a new instance of the <see cref="AdoSubscriptionsManager" /> class.
        /// </summary>
        /// <param name="idGenerator">The id generator</param>
        /// <param name="connectionString">The connection string to use (for example TestDatabaseConnectionString).</param>
        /// <param name="providerName">The provider name to use (for example sqlClient).</param>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="idGenerator" />
        ///     is null.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <paramref name="connectionString" />
        ///     or
        ///     <paramref name="providerName" />
        ///     is null or empty.
        /// </exception>
        [SuppressMessage(
            "Microsoft.Globalization",
            "CA1303:Do not pass literals as localized parameters",
            MessageId = "com.obrotro.dazzledx.model.subscription.manager.ado.AdoSubscriptionsManager.traceverbose(System.String,System.Object[])",
            Justification = "No need to localize this tracing")]
        public AdoSubscriptionsManager(IIdGenerator idGenerator, string connectionString, string providerName)
        {
            if (idGenerator == null)
            {
                throw new ArgumentNullException("idGenerator");
            }

            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentOutOfRangeException("connectionString");
            }

            if (string.IsNullOrEmpty(providerName))
            {
                throw new ArgumentOutOfRangeException("providerName");
            }

            this.idGenerator = idGenerator;
            this.connectionString = connectionString;
            this.providerName = providerName;

            // The data context and the first transaction scope are created here and held until
            // Dispose. Every later operation runs inside this scope or a replacement opened by
            // CreateTransaction.
            data = CreateData();
            transaction = CreateTransaction();

            try
            {
                // Reading the schema version is the first database access, so it also shows
                // whether the data source can be reached. On failure the scope and context are
                // released here, because the caller never gets an instance to dispose.
                ReadVersion();
            }
            catch (EntityException ex)
            {
                transaction.Dispose();
                data.Dispose();

                throw CreateDataSourceUnavailableException(ex);
            }
        }

        private void ReadVersion()
        {
            // With no schema detail row, both version numbers stay zero.
            var schemaDetail = data.SchemaDetail.FirstOrDefault();
            if (schemaDetail != null)
            {
                majorVersion = schemaDetail.MajorVersion;
                minorVersion = schemaDetail.MinorVersion;
            }
        }


        /// <summary>
        ///     Flag indicating whether or not sync with subscriptions on the server are enabled (temporal coupling) for
        ///     this
        ///     manager. ADO supports this.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        ///     Save any pending changes recorded by this manager to the underlying data source.
        /// </summary>
        /// <exception cref="SubscriptionsDataSourceException">Problem accessing the data source.</exception>
        public void SaveChanges()
        {
            try
            {
                SavePendingDbChanges();

                // Complete only marks the scope to commit; the commit happens when the scope is
                // disposed. After this the scope cannot take further work until a new one is
                // created.
                transaction.Complete();
            }
            catch (EntityException entityException)
            {
                throw CreateDataSourceException(entityException);
            }
        }

        /// <summary>
        ///     Dispose of resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // The scope is disposed before the context, so the transaction commits if it was
                // completed and rolls back otherwise.
                transaction.Dispose();

                data.Dispose();
            }
            catch (EntityException ex)
            {
                throw CreateDataSourceException(ex);
            }
        }

        /// <summary>
        ///     Get the subscriptions for a user by user name.
        /// </summary>
        /// <param name="userName">User name of user to get subscriptions for.</param>
        /// <returns>
        ///     Subscriptions for the user with userName.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="userName" /> is null or empty.</exception>
        /// <exception cref="SubscriptionsDataSourceException">Problem accessing the data source.</exception>
        public List<SubscriptionInfo> GetSubscriptions(string userName)
        {
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentOutOfRangeException("userName");
            }

            try
            {
                var subscriptions = data.Subscription.Where(s => s.User.Username.Equals(userName)).ToList();

                return ConvertToInfos(subscriptions);
            }
            catch (EntityException entityException)
            {
                throw CreateDataSourceException(entityException);
            }
        }

        /// <summary>
        ///     Get the subscriptions by the subscription ids.
        /// </summary>
        /// <param name="subscriptionIds">An IEnumerable containing all the ids of the subscriptions to be returned.</param>
        /// <returns>
        ///     A collection of subscriptions which has given ids.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="subscriptionIds" /> is null.</exception>
        /// <exception cref="SubscriptionsDataSourceException">Problem accessing the data source.</exception>
        public List<SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds)
        {
            if (subscriptionIds == null)
            {
                throw new ArgumentNullException("subscriptionIds");
            }

            try
            {
                var subscriptions =
                    this.data.Subscription.Where(
                        BuildInExpression((Subscription s) => s.SubscriptionRef, subscriptionIds)).ToList();

                return ConvertToInfos(subscriptions);
            }
            catch (EntityException entityException)
            {
                throw CreateDataSourceException(entityException);
            }
        }

        private void CleanDatabase()
        {
            this.DeleteEntities(this.data.SchemaDetail);
            this.DeleteEntities(this.data.User);
            this.DeleteEntities(this.data.Subscription);
        }

        private void DeleteEntities<T>(IEnumerable<T> entities)
        {
            foreach (var userSchemaDetail in entities)
            {
                this.data.DeleteObject(userSchemaDetail);
            }
        }

        /// <summary>
        ///     Import all the data from a dictionary with userNames as key and a list of <see cref="SubscriptionInfo" /> as values
        /// </summary>
        /// <param name="usersSubscriptions">
        ///     The dictionary containing users and their subscriptions
        ///     (subscriptions are imported for each user).
        /// </param>
        /// <param name="exportedSchemaDetails">The schema details</param>
        /// <param name="importType">
        ///     The import type (Merge subscriptions with existing on the server or replace all
        ///     subscriptions on the server with the imported one).
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     An unsupported <see cref="ImportType" /> is supplied in
        ///     <paramref name="importType" />
        /// </exception>
        public void ImportUsersSubscriptionsAndSchemaDetails(
            Dictionary<string, List<SubscriptionInfo>> usersSubscriptions,
            SchemaDetailsInfo exportedSchemaDetails,
            ImportType importType)
        {
            switch (importType)
            {
                case ImportType.Merge:
                    // Merge keeps existing users and subscriptions and only drops the stored
                    // schema detail, which the imported one replaces at the end.
                    var userSchemaDetail = this.data.SchemaDetail.FirstOrDefault();
                    
                    //at most one entity exists (Database must only contain one (or no) entries in SchemaTable)
                    if (userSchemaDetail != null)
                    {
                        this.data.DeleteObject(userSchemaDetail);
                    }

                                      
                    break;

                case ImportType.Replace:
                    // Replace removes the schema detail, all users and all subscriptions; the rows
                    // are only marked deleted here and removed by the save below.
                    this.CleanDatabase();

                    break;

                default:
                    throw new ArgumentOutOfRangeException("importType");
            }

            // The merge or replace deletions are saved before the import adds rows, so that under
            // Replace the old users and subscriptions are gone before users of the same name are
            // recreated.
            this.data.SaveChanges();

            foreach (var userSubscriptions in usersSubscriptions)
            {
                var name = userSubscriptions.Key;

                // Users are created before their subscriptions because CreateDbSubscription throws
                // when the user row is missing. A user with an empty subscription list is still
                // created, so exported users without subscriptions survive a round trip.
                EnsureUserExists(name);

                foreach (var subscriptionInfo in userSubscriptions.Value)
                {
                    // A subscription already held by the user for the same resource id is skipped,
                    // because AddSubscription returns null instead of adding a duplicate. Each
                    // imported subscription gets a newly generated reference, not its exported id.
                    AddSubscription(
                        name,
                        subscriptionInfo.ResourceId,
                        subscriptionInfo.Status,
                        subscriptionInfo.Properties);
                }
            }

            {
                if (exportedSchemaDetails != null)
                {
                    var exportedSubscriptionInfo =
                        SchemaDetail.CreateSchemaDetail(exportedSchemaDetails.VersionMajor, exportedSchemaDetails.VersionMinor);
                    exportedSubscriptionInfo.Details = exportedSchemaDetails.Details;

                    this.data.AddToSchemaDetail(exportedSubscriptionInfo);
                }

                SaveChanges();
                // Once the schema detail is saved and the scope completed, the scope is disposed
                // and a fresh one opened so the manager still has a live transaction for later
                // calls and for Dispose.
                transaction.Dispose();
                transaction = CreateTransaction();
            }
        }

        public int GetSubscriptionsCount()
        {
            return this.data.Subscription.Count();
        }

        /// <summary>
        /// Exports all the user subscriptions.
        /// </summary>
        public IEnumerable<SubscriptionInfoWithUserName> ExportUsersSubscriptions()
        {
            // The Include of User loads each subscription's user in the same query. Results are
            // yielded lazily, so the query runs only while the caller enumerates.
            foreach (Subscription sub in this.data.Subscription.Include("User"))
            {
                var subscriptionInfo = new SubscriptionInfoWithUserName(ConvertToInfo(sub), sub.User.Username);
                yield return subscriptionInfo;
            }
        }

        /// <summary>
        /// Exports all the user, subscriptions and schemaDetails from database
        /// Returns a dictionary with users subscriptions (as key the user and the value
        /// is a list with all its subscriptions) and a SchemaDetailsInfo 
        /// </summary>
        /// <param name="usersSubscriptions">
        /// The users subscriptions dictionary export with the
        /// username as key and the user's list of subscriptions as value.
        /// </param>
        /// <param name="schemaDetails">The schema details</param>
        public void ExportUsersSubscriptionsAndSchemaDetails(out Dictionary<string, List<SubscriptionInfo>> usersSubscriptions, out SchemaDetailsInfo schemaDetails)
            {
            usersSubscriptions = new Dictionary<string, List<SubscriptionInfo>>();
            schemaDetails = null;

            try
            {    
                // Every user gets a list first, so users without subscriptions still appear in the
                // export with an empty list.
                foreach (var user in this.data.User)
                {
                    usersSubscriptions[user.Username] = new List<SubscriptionInfo>();
                }

                foreach (Subscription sub in this.data.Subscription.Include("User"))
                {
                    // The Include of User loads the user with each subscription. The key always
                    // exists because every user was added to the dictionary above.
                    usersSubscriptions[sub.User.Username].Add(ConvertToInfo(sub));
                }

                {
                    ObjectQuery<SchemaDetail> schemaDetailsObjectQuery = this.data.SchemaDetail;
                    var schemaDetail = schemaDetailsObjectQuery.FirstOrDefault();

                    schemaDetails = ConvertToSchemaDetailsInfo(schemaDetail);
                }
            }
            catch (EntityException ex)
            {
                throw CreateDataSourceException(ex);
            }
        }

        private static Expression<Func<TElement, bool>> BuildInExpression<TElement, TValue>(
            Expression<Func<TElement, TValue>> valueSelector,
            IEnumerable<TValue> values)
        {
            if (valueSelector == null)
            {
                throw new ArgumentNullException("valueSelector");
            }

            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            // An empty id list yields a lambda that always returns false, so the query returns no
            // rows instead of failing on Aggregate over an empty sequence.
            if (!values.Any())
            {
                var pa = Expression.Parameter(typeof(TElement), "e");
                return Expression.Lambda<Func<TElement, bool>>(Expression.Constant(false, typeof(bool)), pa);
            }

            // Each value becomes a typed constant compared against the selector body, giving a
            // predicate the entity provider can translate to SQL instead of calling Contains on a
            // local collection.
            var equals = values.Select(value => (Expression)Expression.Equal(valueSelector.Body,
                Expression.Constant(value, typeof(TValue))));
            // Chains the equality tests with Or, so ids {"a","b","c"} give ((ref == "a") | (ref ==
            // "b")) | (ref == "c"). The selector's body and parameter are reused so the whole
            // predicate shares one lambda parameter.
            var body = equals.Aggregate(Expression.Or);
            var parameter = valueSelector.Parameters.Single();
            return Expression.Lambda<Func<TElement, bool>>(body, parameter);
        }


        /// <summary>
        ///     Get the subscription for a given user and resource id.
        ///     Returns SubscriptionInfo if found otherwise returns null.
        /// </summary>
        /// <param name="userName">
        ///     User name of user to get subsrciption for.
        /// </param>
        /// <param name="resourceId">
        ///     The resource id.
        /// </param>
        /// <returns>
        ///     <see cref="SubscriptionInfo" /> if found otherwise returns null.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <paramref name="userName" />
        ///     is null or empty.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <paramref name="resourceId" />
        ///     is null or empty.
        /// </exception>
        /// <exception cref="SubscriptionsDataSourceException">Problem accessing the data source.</exception>
        public SubscriptionInfo GetSubscription(string userName, string resourceId)
        {
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentOutOfRangeException("userName");
            }
            if (string.IsNullOrEmpty(resourceId))
            {
                throw new ArgumentOutOfRangeException("resourceId");
            }

            try
            {
                return ConvertToInfo(GetDbSubscription(userName, resourceId));
            }
            catch (EntityException entityException)
            {
                throw CreateDataSourceException(entityException);
            }
        }

        /// <summary>
        ///     Add a subscription for a given user and resource id.
        /// </summary>
        /// <param name="userName">
        ///     User name of user to add subsrciption for.
        /// </param>
        /// <param name="resourceId">
        ///     The resource id.
        /// </param>
        /// <param name="status">status</param>
        /// <param name="properties">Additional properties for the subscription (may be null)</param>
        /// <returns>
        ///     <see cref="SubscriptionInfo" />
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <paramref name="userName" />
        ///     is null or empty.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <paramref name="resourceId" />
        ///     is null or empty.
        /// </exception>
        /// <exception cref="SubscriptionsDataSourceException">Problem accessing the data source.</exception>
        /// <exception cref="SubscriptionConflictReasonException">Reason specified in the ConflictReason property.</exception>
        public SubscriptionInfo AddSubscription(
            string userName,
            string resourceId,
            string status,
            SubscriptionProperties properties)
        {
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentOutOfRangeException("userName");
            }
            if (string.IsNullOrEmpty(resourceId))
            {
                throw new ArgumentOutOfRangeException("resourceId");
            }

            try
            {
                // An existing subscription for the same user and resource id makes this return
                // null, and nothing is written.
                var existingSubscription = GetDbSubscription(userName, resourceId);
                if (existingSubscription != null)
                {
                    return null;
                }

                EnsureUserExists(userName);

                // Each new subscription gets a generated reference requested with size 32. That
                // reference is the SubscriptionId returned to callers and used by the id-based
                // lookups.
                var subscriptionRef = this.idGenerator.GenerateId(SubscriptionRefSize);

                // The properties are serialized before anything is written, so properties over the
                // size limit throw a conflict exception without creating the subscription.
                var metaData = SerializeMetaData(properties);

                CreateDbSubscription(userName, resourceId, subscriptionRef, status, metaData);

                // The subscription is read back after saving so the returned info holds what was
                // actually stored.
                return ConvertToInfo(GetDbSubscription(userName, resourceId));
            }
            catch (EntityException entityException)
            {
                throw CreateDataSourceException(entityException);
            }
        }

        private void EnsureUserExists(string userName)
        {
            var userEntity = GetDbUser(userName);
            if (userEntity == null)
            {
                // Create the user ourselves
                try
                {
                    CreateDbUser(userName);

                    // SaveChanges completes the current scope; a completed scope cannot take
                    // further work, which is why it is disposed and replaced below.
                    SaveChanges();

                    // The user row is committed in its own scope before the subscription is
                    // written, so a later failure when adding the subscription does not roll back
                    // the new user.
                    transaction.Dispose();
                }
                catch (UpdateException updateException)
                {
                    // We're assuming we got here because another request created
                    // the user we were trying to create. There's no reasonable
                    // way to confirm the cause of the exception. Defensive
                    // coding would step through the exception and see if it
                    // was not really an existing user. We are betting that
                    // this will be a rare case.
                    // Trace warning only.
                    TraceHelper.Tracer.WriteInformation(
                        "Ignoring error on creating user '{0}' (assume it was created in a different transaction) : {1}",
                        userName,
                        updateException.ToString());

                    transaction.Dispose();
                }

                // A new scope is opened whether creation succeeded or failed, so the manager
                // always holds a live transaction after this method even though the previous one
                // was disposed.
                transaction = CreateTransaction();
            }
        }

        /// <summary>
        ///     Removes the subscription given by a userName and a resource id.
        /// </summary>
        /// <param name="userName">User name of the user with the given resource id.</param>
        /// <param name="resourceId">The resource id.</param>
        /// <returns>
        ///     <see cref="Interfaces.OperationResult.OperationSuccessful" /> if successfully otherwise
        ///     <see cref="Interfaces.OperationResult.InstanceDoesNotExist" />.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <paramref name="userName" />
        ///     is null or empty.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <paramref name="resourceId" />
        ///     is null or empty.
        /// </exception>
        /// <exception cref="SubscriptionsDataSourceException">Problem accessing the data source.</exception>
        public OperationResult RemoveSubscription(string userName, string resourceId)
        {
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentOutOfRangeException("userName");
            }
            if (string.IsNullOrEmpty(resourceId))
            {
                throw new ArgumentOutOfRangeException("resourceId");
            }

            try
            {
                var existingSubscription = GetDbSubscription(userName, resourceId);
                if (existingSubscription == null)
                {
                    return OperationResult.InstanceDoesNotExist;
                }

                // delete it
                data.DeleteObject(existingSubscription);
                SavePendingDbChanges();

                return OperationResult.OperationSuccessful;
            }
            catch (EntityException entityException)
            {
                throw CreateDataSourceException(entityException);
            }
        }

        /// <summary>
        ///     Update a subscription given by a userName and a resource id.
        /// </summary>
        /// <param name="userName">User name of the user with the given resource id.</param>
        /// <param name="resourceId">The resource id.</param>
        /// <param name="updateData">Node containing new data.</param>
        /// <returns>
        ///     <see cref="Interfaces.OperationResult.OperationSuccessful" /> if successfully otherwise an error key
        ///     describing the error.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <paramref name="userName" />
        ///     is null or empty.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <paramref name="resourceId" />
        ///     is null or empty.
        /// </exception>
        /// <exception cref="SubscriptionsDataSourceException">Problem accessing the data source.</exception>
        public OperationResult UpdateSubscription(string userName, string resourceId, SubscriptionUpdateData updateData)
        {
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentOutOfRangeException("userName");
            }
            if (string.IsNullOrEmpty(resourceId))
            {
                throw new ArgumentOutOfRangeException("resourceId");
            }

            try
            {
                return UpdateSubscription(GetDbSubscription(userName, resourceId), updateData);
            }
            catch (EntityException entityException)
            {
                throw CreateDataSourceException(entityException);
            }
        }

        /// <summary>
        ///     Update a subscription given by a subscription id.
        /// </summary>
        /// <param name="subscriptionId">The subscription id.</param>
        /// <param name="updateData">Node containing new data.</param>
        /// <returns>
        ///     <see cref="Interfaces.OperationResult.OperationSuccessful" /> if successfully otherwise an error description.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <paramref name="subscriptionId" />
        ///     is null or empty.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="updateData" />
        ///     is null.
        /// </exception>
        /// <exception cref="SubscriptionsDataSourceException">Problem accessing the data source.</exception>
        public OperationResult UpdateSubscription(string subscriptionId, SubscriptionUpdateData updateData)
        {
            if (string.IsNullOrEmpty(subscriptionId))
            {
                throw new ArgumentOutOfRangeException("subscriptionId");
            }
            if (updateData == null)
            {
                throw new ArgumentNullException("updateData");
            }

            try
            {
                return UpdateSubscription(GetDbSubscription(subscriptionId), updateData);
            }
            catch (EntityException entityException)
            {
                throw CreateDataSourceException(entityException);
            }
        }

        /// <summary>
        ///     Update a subscription given by a db subscription
        /// </summary>
        /// <param name="subscription">Subscription entity</param>
        /// <param name="updateData">Node containing new data.</param>
        /// <returns>
        ///     <see cref="Interfaces.OperationResult.OperationSuccessful" /> if successfully otherwise an error description.
        /// </returns>
        private OperationResult UpdateSubscription(Subscription subscription, SubscriptionUpdateData updateData)
        {
            // validate subscription
            if (subscription == null)
            {
                // A missing subscription is reported as a result rather than an exception.
                return OperationResult.InstanceDoesNotExist;
            }

            // update status
            if (updateData.Status != null)
            {
                subscription.Status = AdoSubscriptionStatusConverter.ConvertStatusToInt(updateData.Status);
            }

            // update properties
            if (updateData.Properties != null)
            {
                subscription.Metadata = GetNewMetaData(subscription.Metadata, updateData.Properties, updateData.Merge);
            }

            SavePendingDbChanges();

            return OperationResult.OperationSuccessful;
        }

        /// <summary>
        ///     Returns the metadata containing all new properties and values.
        /// </summary>
        /// <param name="originalMetaData">The original metadata.</param>
        /// <param name="updateProperties">The properties to update the metadata with.</param>
        /// <param name="merge">
        ///     If true merge values of all properties with given keys
        ///     otherwise reset the values for the given keys.
        /// </param>
        /// <returns>Metadata with updated values.</returns>
        private static string GetNewMetaData(
            string originalMetaData,
            SubscriptionProperties updateProperties,
            bool merge)
        {
            // Merge loads the stored properties and adds the new ones to them; without merge the
            // stored properties are replaced entirely.
            if (merge)
            {
                // Create union of properties and values
                var resultProperties = DeserializeMetaData(originalMetaData);
                resultProperties.AddProperties(updateProperties.Properties);

                return SerializeMetaData(resultProperties);
            }

            return SerializeMetaData(updateProperties);
        }

        /// <summary>
        ///     Serializes properties metadata
        /// </summary>
        /// <param name="properties">
        ///     SubscriptionProperties
        /// </param>
        /// <returns>
        ///     The serialized metadata.
        /// </returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "0",
            Justification = "We allow null arguments, null collections are not allowed"),
        SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "1",
            Justification = "We allow null arguments, null collections are not allowed")]
        public static string SerializeMetaData(SubscriptionProperties properties)
        {
            var text = string.Empty;
            using (var stringWriter = new StringWriter())
            {
                using (var writer = XmlWriter.Create(stringWriter, SubscriptionPropertiesXmlWriterSettings))
                {
                    // Null properties serialize as an empty SubscriptionProperties element, so
                    // stored metadata is never empty text for a subscription written here.
                    var serializedProperties = properties ?? new SubscriptionProperties();

                    // Properties with a null entry, an empty key or no values are left out. A new
                    // collection is built only when at least one property must be dropped.
                    if (!IsNullOrEmpty(serializedProperties.Properties)
                        && !serializedProperties.Properties.All(ShouldBeWrittenToDatabase))
                    {
                        serializedProperties =
                            new SubscriptionProperties(
                                serializedProperties.Properties.Where(ShouldBeWrittenToDatabase));
                    }

                    SubscriptionPropertiesXmlSerializer.Serialize(writer, serializedProperties);
                }

                text = stringWriter.ToString();
            }

            // The limit applies to the serialized XML text in characters, not to the number of
            // properties; going over it throws a conflict with the reason
            // PropertiesSizeLimitExceeded.
            if (text.Length > MaximumAllowedPropertiesSize)
            {
                Tracer.WriteVerbose(
                    "Serialized metadata {0} characters exceeds limit of {1}",
                    text.Length,
                    MaximumAllowedPropertiesSize);

                SubscriptionLogger.LogDataConflictPropertiesTooLarge(text.Length, MaximumAllowedPropertiesSize);

                throw new SubscriptionConflictReasonException(ConflictReasons.PropertiesSizeLimitExceeded);
            }

            return text;
        }

        private static bool ShouldBeWrittenToDatabase(SubscriptionProperty property)
        {
            return property != null && !string.IsNullOrEmpty(property.Key) && !IsNullOrEmpty(property.Values);
        }

        private static bool IsNullOrEmpty<T>(IEnumerable<T> values)
        {
            return values == null || !values.Any();
        }

        /// <summary>
        ///     Deserializes properties metadata.
        /// </summary>
        /// <param name="metadata">
        ///     The serialized metadata.
        /// </param>
        /// <returns>
        ///     SubscriptionProperties
        /// </returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "0",
            Justification = "String length is checked via string.IsNullOrEmpty"),
        SuppressMessage(
            "Microsoft.Reliability",
            "CA2000:Dispose objects before losing scope",
            MessageId = "stringReader",
            Justification = "Stringreader is disposed via using"),
        SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            Justification = "Contract is that metadata is never null")]
        public static SubscriptionProperties DeserializeMetaData(string metadata)
        {
            // Null or empty metadata gives an empty SubscriptionProperties, so callers such as the
            // merge path always get an object to add to.
            if (string.IsNullOrEmpty(metadata))
            {
                return new SubscriptionProperties();
            }

            using (var stringReader = new StringReader(metadata))
            {
                return SubscriptionPropertiesXmlSerializer.Deserialize(stringReader) as SubscriptionProperties;
            }
        }

        /// <summary>
        /// Create a new transaction scope using the default timeout.
        /// The isolation level is set to read committed.
        /// </summary>
        /// <returns>
        /// A new transaction scope.
        /// </returns>
        [SuppressMessage(
            "Microsoft.Reliability", 
            "CA2000:Dispose objects before losing scope", 
            Justification = "The transaction scope is shared by several methods and disposed by this manager.")]
        private static TransactionScope CreateTransaction()
        {
            // NOTE High server load on database in conjunction with usage of TransactionScopeOption.RequiresNew may lead to time outs
            // NOTE TransactionScopeOption.Required does not guarantee to create a new transaction. According to msdn:
            //      "Transaction is created with settings that you specify when you create a TransactionScope object"
            const TransactionScopeOption ScopeOption = TransactionScopeOption.RequiresNew;
            const System.Transactions.IsolationLevel IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;

            var options = new TransactionOptions
            {
                IsolationLevel = IsolationLevel
            };

            // RequiresNew always starts a separate transaction, even when the caller has an
            // ambient one, so each scope of this manager commits or rolls back on its own.
            return new TransactionScope(ScopeOption, options);
        }

        private void SavePendingDbChanges()
        {
            try
            {
                // Optimistic concurrency failures are turned into a data conflict exception so
                // callers can retry. Other failures pass through to the EntityException handling
                // of the public methods.
                data.SaveChanges();
            }
            catch (OptimisticConcurrencyException optimisticConcurrencyException)
            {
                Tracer.TraceInformation("data update failed due to optimistic locking {0}", optimisticConcurrencyException);

                throw new SubscriptionsDataConflictException("data out of sync, please try again", optimisticConcurrencyException);
            }
        }

        private User GetDbUser(string userName)
        {
            return this.data.User.FirstOrDefault(u => u.Username.Equals(userName));
        }

        private void CreateDbUser(string userName)
        {
            var user = new User { Username = userName };
            data.AddToUser(user);

            SavePendingDbChanges();
        }

        private Subscription GetDbSubscription(string subscriptionRef)
        {
            return data.Subscription.FirstOrDefault(s => s.SubscriptionRef.Equals(subscriptionRef));
        }

        private Subscription GetDbSubscription(string userName, string resourceId)
        {
            return data.Subscription.FirstOrDefault(
                s => s.ResourceId.Equals(resourceId) && s.User.Username.Equals(userName));
        }

        private void CreateDbSubscription(
            string userName,
            string resourceId,
            string subscriptionRef,
            string status,
            string metadata)
        {
            var user = GetDbUser(userName);

            if (user == null)
            {
                // The user is expected to exist already, because AddSubscription and the import
                // call EnsureUserExists first.
                throw new SubscriptionsDataConflictException("Missing user for name: " + userName);
            }

            var subscription = new Subscription
            {
                ResourceId = resourceId,
                SubscriptionRef = subscriptionRef,
                User = user,
                Status = AdoSubscriptionStatusConverter.ConvertStatusToInt(status),
                Metadata = metadata
            };

            data.AddToSubscription(subscription);

            SavePendingDbChanges();
        }

        private SubscriptionEntities CreateData()
        {
            try
            {
                // The caller's connection string is embedded in quotes inside the entity
                // connection string, next to the model metadata resources and the provider name.
                string entityConnectionString = string.Format(
                    EntityConnectionStringFormat,
                    connectionString,
                    providerName);

                Tracer.WriteVerbose("Entity connection string: '{0}'", HidePasswords(entityConnectionString));

                return new SubscriptionEntities(entityConnectionString);
            }
            catch (EntityException entityException)
            {
                throw CreateDataSourceException(entityException);
            }
        }

        private SubscriptionsDataSourceException CreateDataSourceUnavailableException(Exception exception)
        {
            var safeConnectionString = HidePasswords(connectionString);

            Tracer.WriteError(
                "Data source unavailable with connectionString='{0}'\r\n and providerName='{1}'\r\nError:{2}",
                safeConnectionString,
                providerName,
                exception);

            SubscriptionLogger.LogDataSourceUnavailable(safeConnectionString, providerName, exception);

            return new SubscriptionsDataSourceUnavailableException("Error accessing data source", exception);
        }

        private SubscriptionsDataSourceException CreateDataSourceException(Exception exception)
        {
            var safeConnectionString = HidePasswords(connectionString);

            Tracer.WriteError(
                "Error accessing data source with connectionString='{0}'\r\n and providerName='{1}'\r\nError:{2}",
                safeConnectionString,
                providerName,
                exception);

            SubscriptionLogger.LogDataSourceError(safeConnectionString, providerName, exception);

            return new SubscriptionsDataSourceException("Error accessing data source", exception);
        }

        /// <summary>
        ///     Replaces password values in a connection string so that it can be written to logs.
        /// </summary>
        /// <param name="value">The connection string.</param>
        /// <returns>The connection string without password values.</returns>
        private static string HidePasswords(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Masks everything after "password=" or "pwd=" (any case, spaces around "=" allowed)
            // up to the next ';' or quote, so "Server=x;Pwd=abc;" is logged as
            // "Server=x;Pwd=*****;". The quote stop keeps the masking inside the quoted provider
            // connection string of the entity connection string.
            return Regex.Replace(value, @"(password|pwd)\s*=\s*[^;""]*", "$1=*****", RegexOptions.IgnoreCase);
        }

        private static List<SubscriptionInfo> ConvertToInfos(IEnumerable<Subscription> subscriptions)
        {
            if (subscriptions == null)
            {
                return new List<SubscriptionInfo>();
            }

            // Null results of the conversion are dropped, so the list holds only converted
            // subscriptions.
            return subscriptions.Select(ConvertToInfo).Where(s => s != null).ToList();
        }

        /// <summary>
        ///     Converts a subscription to a subsription info
        /// </summary>
        /// <param name="subscription">The subscription</param>
        /// <returns>The subscription info</returns>
        private static SubscriptionInfo ConvertToInfo(Subscription subscription)
        {
            if (subscription == null)
            {
                return null;
            }

            return new SubscriptionInfo
            {
                ResourceId = subscription.ResourceId,
                SubscriptionId = subscription.SubscriptionRef,
                Status = AdoSubscriptionStatusConverter.ConvertStatusFromInt(subscription.Status),
                Properties = DeserializeMetaData(subscription.Metadata)
            };
        }

        /// <summary>
        ///     Converts database schema details to SchemaDetailsInfo
        /// </summary>
        /// <param name="schemaDetails">The schema details</param>
        /// <returns>The schema details info</returns>
        private static SchemaDetailsInfo ConvertToSchemaDetailsInfo(SchemaDetail schemaDetails)
        {
            // Returns null when the database holds no schema detail row, so an export can return
            // null schema details.
            if (schemaDetails == null)
            {
                return null;
            }

            return new SchemaDetailsInfo
            {
                VersionMajor = schemaDetails.MajorVersion,
                VersionMinor = schemaDetails.MinorVersion,
                Details = schemaDetails.Details
            };
        }
    }
}
