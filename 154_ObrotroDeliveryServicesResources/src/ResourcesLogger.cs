namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    using System;
    using System.Configuration;
    using Obrotro.DeliveryServices.GatewayIdentification;
    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Logging.Common;

    /// <summary>
    ///     Provides a series of convenience methods for logging and the associated event identifiers.
    /// </summary>
    [LoggingConstantsClass]
    public static class ResourcesLogger
    {
        /// <summary>
        ///     The category for log entries.
        /// </summary>
        [LoggingCategory("Resources")]
        internal const short Category = 2001;

        /// <summary>
        ///     SIDs not found for groups code.
        /// </summary>
        internal const short SidsNotFoundForGroupsCode = 1;

        /// <summary>
        ///     No farms returned group SIDs code.
        /// </summary>
        internal const short NoFarmsReturnedGroupSidsCode = 2;

        /// <summary>
        ///     No groups specified for farm.
        /// </summary>
        internal const short NoGroupsSpecifiedForFarmCode = 3;

        /// <summary>
        ///     SIDs not found for groups using AD code.
        /// </summary>
        internal const short SidsNotFoundForGroupsUsingAdCode = 4;

        /// <summary>
        ///     No farms available code.
        /// </summary>
        internal const short NoFarmsAvailableCode = 5;

        /// <summary>
        ///     The current route does not contain all required data tokens.
        /// </summary>
        internal const short MissingRouteDataTokensCode = 6;

        /// <summary>
        ///     A code that represents an invalid or missing configuration file section.
        /// </summary>
        internal const short InvalidOrMissingConfigurationSectionCode = 7;

        /// <summary>
        ///     A code that represents an invalid or missing configuration file element entry.
        /// </summary>
        internal const short InvalidOrMissingConfigurationSectionEntryCode = 8;

        /// <summary>
        ///     A code that represents an invalid or missing configuration file attribute entry.
        /// </summary>
        internal const short InvalidOrMissingConfigurationElementEntryCode = 9;

        /// <summary>
        ///     INdicates that the Resources Manager could not be found..
        /// </summary>
        internal const short MissingResourcesManagerEntryCode = 10;

        /// <summary>
        ///     INdicates that the Wing Manager could not be located.
        /// </summary>
        internal const short MissingWingManagerEntryCode = 11;

        /// <summary>
        ///     Could not access data source.
        /// </summary>
        internal const short ProblemAccessingDataSourceCode = 12;

        /// <summary>
        ///     Missing SIDs claim in token
        /// </summary>
        internal const short MissingSidsClaimInTokenCode = 13;

        /// <summary>
        ///     Problem occurs creating a subscription manager factory
        /// </summary>
        internal const short ProblemCreatingSubscriptionManagerFactoryCode = 14;

        /// <summary>
        ///     No valid subscriptions configuration was found
        /// </summary>
        internal const short InvalidOrMissingSubscriptionsConfigurationSectionCode = 15;

        /// <summary>
        ///     Farm group filter factory is missing.
        /// </summary>
        internal const short MissingFarmGroupFilterFactoryCode = 16;

        /// <summary>
        ///     INdicates that the Wing Manager is not available.
        /// </summary>
        internal const short MissingWingManagerCode = 17;

        /// <summary>
        ///     A code that indicates that the requested resource id matches multiple aggregated resources.
        /// </summary>
        internal const short MultipleResourcesForIdCode = 18;

        /// <summary>
        ///     A code that indicates that Wing is not licensed to process the request.
        /// </summary>
        internal const short WingNotLicensedForRequestCode = 19;

        /// <summary>
        ///     A code that indicates that the session id matches multiple aggregated sessions.
        /// </summary>
        internal const short MultipleSessionsForIdCode = 20;

        /// <summary>
        ///     A code that indicates that the gateway claims are inconsistent.
        /// </summary>
        internal const short GatewayClaimsInconsistentIdCode = 23;

        /// <summary>
        ///     A code that indicates that aggregations are inconsistent across gateways.
        /// </summary>
        internal const short ConflictingAggregationsCode = 26;

        /// <summary>
        ///     A code that indicates that multiple optimal gateways found for farm.
        /// </summary>
        internal const short MultipleOptimalGatewaysFoundForFarmIdCode = 30;

        /// <summary>
        ///     A code that indicates that optimal gateway must have at least one hostname.
        /// </summary>
        internal const short OptimalGatewayMustHaveAtLeastOneHostnameIdCode = 31;

        /// <summary>
        ///     A code that indicates that optimal gateway must have at least two STA URLs.
        /// </summary>
        internal const short OptimalGatewayMustHaveAtLeastTwoStaURLsIdCode = 32;

        /// <summary>
        ///     Logs a message the specified in Log description.
        /// </summary>
        /// <param name="sectionName">The name of the missing configuration section.</param>
        public static void LogInvalidOrMissingConfigurationSectionError(string sectionName)
        {
            string logDescription = ResourcesLocaliser.InvalidOrMissingConfigurationSection(sectionName);
            // Every method here pairs one event code from this class with Category 2001 and a
            // fixed severity. Changing a code or a severity changes how existing log entries are
            // identified and filtered.
            Logger.LogMessage(InvalidOrMissingConfigurationSectionCode, Category, MessageType.Error, null, logDescription);
        }

        /// <summary>
        ///     Logs a message the specified in Log description.
        /// </summary>
        /// <param name="sectionName">The name of the configuration section.</param>
        /// <param name="entryName">The name of the key or attribute that could not be found.</param>
        public static void LogInvalidOrMissingConfigurationSectionEntryError(string sectionName, string entryName)
        {
            string logDescription = ResourcesLocaliser.InvalidOrMissingConfigurationSectionEntry(sectionName, entryName);
            // Logged as an Error with no exception attached. Only the formatted section and entry
            // names describe the problem.
            Logger.LogMessage(InvalidOrMissingConfigurationSectionEntryCode, Category, MessageType.Error, null, logDescription);
        }

        /// <summary>
        ///     Logs a message the specified in Log description.
        /// </summary>
        /// <param name="element">The configuration element containing the missing entry.</param>
        /// <param name="attributeName">The name of the missing attribute.</param>
        public static void LogInvalidOrMissingConfigurationElementAttributeError(ConfigurationElement element, string attributeName)
        {
            string logDescription = ResourcesLocaliser.InvalidOrMissingConfigurationElementAttribute(element, attributeName);
            // The element is dereferenced by the localiser to read its source and line, so callers
            // must pass a non-null element.
            Logger.LogMessage(InvalidOrMissingConfigurationElementEntryCode, Category, MessageType.Error, null, logDescription);
        }

        /// <summary>
        ///     Logs a message the specified in Log description.
        /// </summary>
        public static void LogInvalidOrMissingSubscriptionsConfiguration()
        {
            string logDescription = ResourcesLocaliser.InvalidOrMissingSubscriptionsConfiguration();
            // This message takes no arguments, so the resource text is logged as it stands.
            Logger.LogMessage(InvalidOrMissingSubscriptionsConfigurationSectionCode, Category, MessageType.Error, null, logDescription);
        }

        /// <summary>
        ///     Logs a message the specified in Log description.
        /// </summary>
        /// <param name="dataTokenNames">One or more data token names that are missing.</param>
        public static void LogMissingRouteDataTokensError(params string[] dataTokenNames)
        {
            // Because of params, callers can list token names inline. Calling with no names logs
            // "[]".
            string logDescription = ResourcesLocaliser.MissingRouteDataTokens(dataTokenNames);
            Logger.LogMessage(MissingRouteDataTokensCode, Category, MessageType.Error, null, logDescription);
        }

        /// <summary>
        ///     Logs a message the specified in Log description.
        /// </summary>
        /// <param name="name">The name of the missing entry.</param>
        public static void LogMissingResourcesManagerEntryError(string name)
        {
            string logDescription = ResourcesLocaliser.MissingResourcesManagerEntry(name);
            Logger.LogMessage(MissingResourcesManagerEntryCode, Category, MessageType.Error, null, logDescription);
        }

        /// <summary>
        ///     Logs a message the specified in Log description.
        /// </summary>
        /// <param name="name">The name of the missing entry.</param>
        public static void LogMissingWingManagerError(string name)
        {
            string logDescription = ResourcesLocaliser.MissingWingManagerEntry(name);
            Logger.LogMessage(MissingWingManagerEntryCode, Category, MessageType.Error, null, logDescription);
        }

        /// <summary>
        ///     Logs message that indicates that no groups were found for the specified farm.
        /// </summary>
        /// <param name="farmName">Name of farm.</param>
        public static void LogNoGroupsSpecifiedForFarmWarning(string farmName)
        {
            string logDescription = ResourcesLocaliser.NoGroupsSpecifiedForFarm(farmName);
            // This is a Warning rather than an Error. A farm with no groups is reported but is not
            // treated as a failure here.
            Logger.LogMessage(NoGroupsSpecifiedForFarmCode, Category, MessageType.Warning, null, logDescription);
        }

        /// <summary>
        ///     Logs message tha indicates that the farm group filter is missing.
        /// </summary>
        public static void LogMissingFarmGroupFilterFactory()
        {
            string logDescription = ResourcesLocaliser.MissingFarmGroupFilterFactory();
            // A missing filter factory is logged at Warning level.
            Logger.LogMessage(MissingFarmGroupFilterFactoryCode, Category, MessageType.Warning, null, logDescription);
        }

        /// <summary>
        ///     Logs a message that indicates that the Wing Manager is not available.
        /// </summary>
        public static void LogMissingWingManager()
        {
            string logDescription = ResourcesLocaliser.MissingWingManager();
            // Uses code 17, which is distinct from code 11 for a missing Wing Manager entry, so
            // the two cases can be told apart in the log.
            Logger.LogMessage(MissingWingManagerCode, Category, MessageType.Warning, null, logDescription);
        }

        /// <summary>
        ///     Logs a message that indicates that Wing is not licensed to process the request.
        /// </summary>
        public static void LogWingNotLicensedForRequest()
        {
            string logDescription = ResourcesLocaliser.WingNotLicensedForRequest();
            // The licensing refusal is logged as a Warning with no arguments.
            Logger.LogMessage(WingNotLicensedForRequestCode, Category, MessageType.Warning, null, logDescription);
        }

        /// <summary>
        ///     Logs message that indicates that access to the database threw an exception.
        /// </summary>
        /// <param name="providerName">Name of the provider.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="exception">Exception.</param>
        public static void LogProblemAccessingDataSourceWarning(string providerName, string connectionString, Exception exception)
        {
            string logDescription = ResourcesLocaliser.ProblemAccessingDataSource(providerName, connectionString);
            // The description includes the provider name and the redacted connection string.
            Logger.LogMessage(ProblemAccessingDataSourceCode, Category, MessageType.Warning, null, logDescription);
        }

        /// <summary>
        ///     Logs message that indicates to the user that a problem occurred creating a SubscriptionManagerFactory.
        /// </summary>
        /// <param name="exception">Exception.</param>
        public static void LogSubscriptionManagerFactoryCreationFailure(Exception exception)
        {
            string logDescription = ResourcesLocaliser.ProblemCreatingSubscriptionManagerFactory();
            // The exception is passed to the logger along with the description, so its details are
            // recorded with the entry.
            Logger.LogMessage(ProblemCreatingSubscriptionManagerFactoryCode, Category, MessageType.Error, exception, logDescription);
        }

        /// <summary>
        ///     Logs message that indicates that no farms are available possibly due to farm group service failure.
        /// </summary>
        /// <param name="exception">Exception.</param>
        public static void LogNoFarmsAvailableError(Exception exception)
        {
            string logDescription = ResourcesLocaliser.NoFarmsAvailable();
            // Logged as an Error with the exception attached.
            Logger.LogMessage(NoFarmsAvailableCode, Category, MessageType.Error, exception, logDescription);
        }

        /// <summary>
        ///     Logs message that indicates that SIDs not found for groups.
        /// </summary>
        /// <param name="groupNames">Array of group names</param>
        public static void LogSidsNotFoundForGroupsWarning(params string[] groupNames)
        {
            string logDescription = ResourcesLocaliser.SidsNotFoundForGroup(groupNames);
            // The group names are formatted as a bracketed list. With no names, the list shows as
            // "[]".
            Logger.LogMessage(SidsNotFoundForGroupsCode, Category, MessageType.Warning, null, logDescription);
        }

        /// <summary>
        ///     Logs message for the case where no farms returned group SIDs.
        /// </summary>
        /// <param name="exception">Exception</param>
        public static void LogNoFarmsReturnedGroupSidsError(Exception exception)
        {
            string logDescription = ResourcesLocaliser.NoFarmsReturnedGroupSids();
            // The exception is attached to the Error entry.
            Logger.LogMessage(NoFarmsReturnedGroupSidsCode, Category, MessageType.Error, exception, logDescription);
        }

        /// <summary>
        ///     Logs message for the case where the token was missing the SIDs claim.
        /// </summary>
        public static void LogMissingSidsClaimInTokenError()
        {
            string logDescription = ResourcesLocaliser.MissingSidsClaimInToken();
            // No arguments and no exception. The event code alone marks the missing claim.
            Logger.LogMessage(MissingSidsClaimInTokenCode, Category, MessageType.Error, null, logDescription);
        }

        /// <summary>
        ///     Logs message that indicates that SIDs not found for groups using active directory.
        /// </summary>
        /// <param name="groupNames">Array of group names</param>
        public static void LogSidsNotFoundForGroupsUsingActiveDirectoryError(params string[] groupNames)
        {
            string logDescription = ResourcesLocaliser.SidsNotFoundForGroupsUsingActiveDirectory(groupNames);
            // Logged as an Error, whereas the non-directory SID lookup above uses Warning.
            Logger.LogMessage(SidsNotFoundForGroupsUsingAdCode, Category, MessageType.Error, null, logDescription);
        }

        /// <summary>
        ///     Logs a message for multiple resources sharing the specified id.
        /// </summary>
        /// <param name="id">The resource id.</param>
        public static void LogMultipleResourcesForId(string id)
        {
            string logDescription = ResourcesLocaliser.MultipleResourcesForId(id);
            // Duplicate resource ids are logged as a Warning. A null id shows as "?".
            Logger.LogMessage(MultipleResourcesForIdCode, Category, MessageType.Warning, null, logDescription);
        }

        /// <summary>
        ///     Logs a message for multiple sessions sharing the specified id.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        public static void LogMultipleSessionsForId(string sessionId)
        {
            string logDescription = ResourcesLocaliser.MultipleSessionsForId(sessionId);
            // Duplicate session ids are logged as a Warning. A null id shows as "?".
            Logger.LogMessage(MultipleSessionsForIdCode, Category, MessageType.Warning, null, logDescription);
        }

        /// <summary>
        ///     Logs a message for inconsistent claims
        /// </summary>
        /// <param name="storeName">The store in use.</param>
        /// <param name="gwNames">The configured gateways.</param>
        /// <param name="requestContext">The request context.</param>
        /// <param name="tokenContext">The token context.</param>
        public static void LogTokenClaimsInconsistent(string storeName, string[] gwNames, GatewayContext requestContext, GatewayContext tokenContext)
        {
            // Each selector returns null for a null context, so a missing request or token context
            // is logged with empty fields instead of throwing.
            Func<GatewayContext, string> r = ctx => ctx == null ? null : ctx.RemoteAddress;
            Func<GatewayContext, string> via = ctx => ctx == null ? null : ctx.ObrotroVia;
            Func<GatewayContext, string> gw = ctx => ctx == null ? null : ctx.ObrotroGateway;
            Func<GatewayContext, string> fof = ctx => ctx == null ? null : ctx.ForwardedFor;
            // The same four selectors are applied first to the request context and then to the
            // token context. This gives the request-then-token order the localiser expects.
            string logDescription = ResourcesLocaliser.LogTokenClaimsInconsistent(storeName, gwNames, r(requestContext), via(requestContext), gw(requestContext), fof(requestContext), r(tokenContext), via(tokenContext), gw(tokenContext), fof(tokenContext));
            // Uses code 23. The codes here are not contiguous, so new entries must avoid reusing
            // any value already declared.
            Logger.LogMessage(GatewayClaimsInconsistentIdCode, Category, MessageType.Warning, null, logDescription);
        }

        /// <summary>
        ///     Logs a message that indicates that multiple optimal gateways were found for farm.
        /// </summary>
        /// <param name="farmName">Name of farm.</param>
        public static void LogMultipleOptimalGatewaysFoundForFarm(string farmName)
        {
            string logDescription = ResourcesLocaliser.OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForFarm(farmName);
            // Multiple optimal gateways for one farm is logged as an Error.
            Logger.LogMessage(MultipleOptimalGatewaysFoundForFarmIdCode, Category, MessageType.Error, null, logDescription);
        }

        /// <summary>
        ///     Logs a message that indicates that the optimal gateway must have at least one hostname.
        /// </summary>
        /// <param name="gatewayName">Gateway name.</param>
        public static void LogOptimalGatewayMustHaveAtLeastOneHostname(string gatewayName)
        {
            string logDescription = ResourcesLocaliser.OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastOneHostname(gatewayName);
            // Logged as an Error, naming the gateway that has no hostname.
            Logger.LogMessage(OptimalGatewayMustHaveAtLeastOneHostnameIdCode, Category, MessageType.Error, null, logDescription);
        }

        /// <summary>
        ///     Logs a message that indicates that the optimal gateway must have at least two STA URLs.
        /// </summary>
        /// <param name="gatewayName">Gateway name.</param>
        public static void LogOptimalGatewayMustHaveAtLeastTwoStaURLs(string gatewayName)
        {
            string logDescription = ResourcesLocaliser.OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastTwoStaURLs(gatewayName);
            // Logged as an Error, naming the gateway with fewer than two STA URLs.
            Logger.LogMessage(OptimalGatewayMustHaveAtLeastTwoStaURLsIdCode, Category, MessageType.Error, null, logDescription);
        }
    }
}
