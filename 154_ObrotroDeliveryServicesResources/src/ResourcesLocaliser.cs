namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    using System.Configuration;
    using System.Text.RegularExpressions;
    using Obrotro.DeliveryServices.GatewayIdentification;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.Properties;

    /// <summary>
    ///     Contains all of the localisable resources strings used in this component.
    /// </summary>
    public static class ResourcesLocaliser
    {
        /// <summary>
        ///     Gets message that indicates the Resources Subsystem could not find a valid configuration file entry.
        /// </summary>
        /// <param name="sectionName">The name of the configuration section.</param>
        /// <returns>Error message.</returns>
        public static string InvalidOrMissingConfigurationSection(string sectionName)
        {
            // Resource texts are composite format strings. An index in the text above the number
            // of arguments passed here makes string.Format throw FormatException. Keep the
            // placeholders in the .resx in step with each call in this class.
            return string.Format(Resources.MissingOrInvalidConfigurationSection, sectionName);
        }

        /// <summary>
        ///     Gets message that indicates the Resources Subsystem could not find a valid configuration file entry.
        /// </summary>
        /// <param name="sectionName">The name of the configuration section.</param>
        /// <param name="entryName">The name of the missing or invalid key or attribute.</param>
        /// <returns>Error message.</returns>
        public static string InvalidOrMissingConfigurationSectionEntry(string sectionName, string entryName)
        {
            // {0} is the section and {1} is the entry. The resource text relies on this argument
            // order.
            return string.Format(Resources.MissingConfigurationSectionEntry, sectionName, entryName);
        }

        /// <summary>
        ///     Gets message that indicates the Resources Subsystem could not find a valid configuration file entry.
        /// </summary>
        /// <param name="element">The element from which to extract the configuration source.</param>
        /// <param name="attributeName">The name of the missing or invalid attribute.</param>
        /// <returns>Error message.</returns>
        public static string InvalidOrMissingConfigurationElementAttribute(ConfigurationElement element, string attributeName)
        {
            // Source and LineNumber come from the file the element was read from. The element must
            // not be null, or this line throws before any message is built.
            string source = element.ElementInformation.Source;
            int lineNumber = element.ElementInformation.LineNumber;

            // Placeholders are {0} source file, {1} line number, {2} attribute name. Reordering
            // these arguments changes the meaning of the logged text without any error.
            return string.Format(Resources.MissingConfigurationElementEntry, source, lineNumber, attributeName);
        }

        /// <summary>
        ///     Gets message that indicates the Resources Subsystem could not find a valid subscription section configuration file entry.
        /// </summary>
        /// <returns>Error message.</returns>
        public static string InvalidOrMissingSubscriptionsConfiguration()
        {
            return Resources.MissingOrInvalidSubscriptionsConfiguration;
        }

        /// <summary>
        ///     Gets message that indicates the Resources Subsystem could not find a valid configuration file entry.
        /// </summary>
        /// <param name="dataTokenNames">One or more data token names that are missing.</param>
        /// <returns>Error message.</returns>
        public static string MissingRouteDataTokens(string[] dataTokenNames)
        {
            // A null array becomes "[]" through ToArrayString, so a call with no token names still
            // formats.
            return string.Format(Resources.MissingRouteDataTokens, ToArrayString(dataTokenNames));
        }

        /// <summary>
        ///     Gets message that indicates the Resources Subsystem could not find a valid Resources Manager configuration file entry.
        /// </summary>
        /// <param name="name">The name of the entry.</param>
        /// <returns>Error message.</returns>
        public static string MissingResourcesManagerEntry(string name)
        {
            return string.Format(Resources.MissingResourcesManagerEntry, name);
        }

        /// <summary>
        ///     Gets message that indicates the Resources Subsystem could not find a valid Wing Manager configuration file entry.
        /// </summary>
        /// <param name="name">The name of the entry.</param>
        /// <returns>Error message.</returns>
        public static string MissingWingManagerEntry(string name)
        {
            return string.Format(Resources.MissingWingManagerEntry, name);
        }

        /// <summary>
        ///     Gets message that indicates that no groups were found for the specified farm.
        /// </summary>
        /// <param name="farmName">Name of farm.</param>
        /// <returns>Error message.</returns>
        public static string NoGroupsSpecifiedForFarm(string farmName)
        {
            return string.Format(Resources.NoGroupsSpecifiedForFarm, farmName);
        }

        /// <summary>
        ///     Gets message that indicates that the data source could not be accessed.
        /// </summary>
        /// <returns>Error message.</returns>
        public static string ProblemAccessingDataSource(string providerName, string connectionString)
        {
            // The connection string is passed through RedactSecrets before it reaches the message,
            // so password values are not written to the log. A null connection string stays null,
            // and string.Format renders it as empty.
            return string.Format(Resources.ProblemAccessingDataSource, providerName, RedactSecrets(connectionString));
        }

        /// <summary>
        ///     Reads message that indicates that a problem occurred creating a SubscriptionManagerFactory.
        /// </summary>
        /// <returns>Error message.</returns>
        public static string ProblemCreatingSubscriptionManagerFactory()
        {
            return Resources.ProblemCreatingSubscriptionManagerFactory;
        }

        /// <summary>
        ///     Gets message that indicates that SIDs not found for groups
        /// </summary>
        /// <param name="groupNames">Array of group names</param>
        /// <returns>Error message.</returns>
        public static string SidsNotFoundForGroupsUsingActiveDirectory(string[] groupNames)
        {
            return string.Format(Resources.SidsNotFoundForGroupsUsingAD, ToArrayString(groupNames));
        }

        /// <summary>
        ///     Gets message for the case where the token was missing the SIDs claim.
        /// </summary>
        /// <returns>Error message.</returns>
        public static string MissingSidsClaimInToken()
        {
            return Resources.MissingSidsClaimInToken;
        }

        /// <summary>
        ///     Gets message that indicates that aggregation groups are conflicting across gateways.
        /// </summary>
        /// <param name="problemFarms">Farm names formatted as for logging.</param>
        /// <returns>Error message.</returns>
        public static string ConflictingAggregationGroups(string problemFarms)
        {
            return string.Format(Resources.ConflictingAggregationGroups, problemFarms);
        }

        /// <summary>
        ///     Gets message for the case where no farms returned group SIDs.
        /// </summary>
        /// <returns>Error message.</returns>
        public static string NoFarmsReturnedGroupSids()
        {
            return Resources.NoFarmsReturnedGroupSids;
        }

        /// <summary>
        ///     Gets message for the case where no farms are available possibly due to farm group service failure.
        /// </summary>
        /// <returns>Error message.</returns>
        public static string NoFarmsAvailable()
        {
            return Resources.NoFarmsAvailable;
        }

        /// <summary>
        ///     Gets message that indicates that SIDs not found for groups.
        /// </summary>
        /// <param name="groupNames">Array of group names</param>
        /// <returns>Error message.</returns>
        public static string SidsNotFoundForGroup(string[] groupNames)
        {
            return string.Format(Resources.SidsNotFoundForGroups, ToArrayString(groupNames));
        }

        /// <summary>
        ///     Gets message that indicates farm group filter factory is missing.
        /// </summary>
        /// <returns>Error message.</returns>
        public static string MissingFarmGroupFilterFactory()
        {
            return Resources.MissingFarmGroupFilterFactory;
        }

        /// <summary>
        ///     Gets message that indicates Wing Manager is not available.
        /// </summary>
        /// <returns>Error message.</returns>
        public static string MissingWingManager()
        {
            return Resources.MissingWingManager;
        }

        /// <summary>
        ///     Gets message that indicates Wing is not licensed to process the request.
        /// </summary>
        /// <returns>Error message.</returns>
        public static string WingNotLicensedForRequest()
        {
            return Resources.WingNotLicensedForRequest;
        }

        /// <summary>
        ///     Gets message for multiple resources sharing the specified id.
        /// </summary>
        /// <param name="id">The resource id.</param>
        /// <returns>The message.</returns>
        public static string MultipleResourcesForId(string id)
        {
            // A null id is shown as "?" so the message still marks where the id belongs rather
            // than leaving a blank.
            return string.Format(Resources.MultipleResourcesForId, id ?? "?");
        }

        /// <summary>
        ///     Gets message for multiple sessions sharing the specified id.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>The message.</returns>
        public static string MultipleSessionsForId(string sessionId)
        {
            // Same "?" substitution as for resource ids, applied to a null session id.
            return string.Format(Resources.MultipleSessionsForId, sessionId ?? "?");
        }

        /// <summary>
        ///     Gets message for indicating that gateway was setup but header was not send
        /// </summary>
        /// <param name="storeName">The Store</param>
        /// <param name="xObrotroGateway">The X-Obrotro-Gateway header</param>
        /// <returns>The message.</returns>
        public static string GatewayRequestedButNoneConfigured(string storeName, string xObrotroGateway)
        {
            // Only the store name gets the "?" default. A null header value is rendered as empty
            // text by string.Format.
            storeName = storeName ?? "?";
            return string.Format(Resources.GatewayRequestedButNoneConfigured, storeName, xObrotroGateway);
        }

        /// <summary>
        ///     Gets message that indicates that X-Obrotro-Via header was not send from Gateway.
        /// </summary>
        /// <param name="storeName">The store name.</param>
        /// <param name="remoteAddr">The remote addr.</param>
        /// <param name="xObrotroVia">The x obrotro via.</param>
        /// <param name="xObrotroGateway">The x obrotro gateway.</param>
        /// <param name="xForwardedFor">The x forwarded for.</param>
        /// <returns>Error message.</returns>
        public static string InvalidXObrotroViaHeader(string storeName, string remoteAddr, string xObrotroVia, string xObrotroGateway, string xForwardedFor)
        {
            // The store name defaults to "?". The header and address values are logged as
            // received, and null ones appear empty.
            storeName = storeName ?? "?";
            return string.Format(Resources.InvalidXObrotroViaHeader, storeName, remoteAddr, xObrotroVia, xObrotroGateway, xForwardedFor);
        }

        /// <summary>
        ///     Gets message for wrongly signed assertions
        /// </summary>
        /// <param name="storeName">The current store.</param>
        /// <param name="gwNames">The gw names.</param>
        /// <param name="requestRemoteAddress">The request remote address.</param>
        /// <param name="requestObrotroVia">The request obrotro via.</param>
        /// <param name="requestObrotroGateway">The request obrotro gateway.</param>
        /// <param name="requestForwardedFor">For of.</param>
        /// <param name="tokenRemoteAddress">The access token remote address.</param>
        /// <param name="tokenObrotroVia">The via token.</param>
        /// <param name="tokenObrotroGateway">The gateway token.</param>
        /// <param name="tokenForwardedFor">The for of token.</param>
        /// <returns>The error message.</returns>
        public static string LogTokenClaimsInconsistent(string storeName, string[] gwNames, string requestRemoteAddress, string requestObrotroVia, string requestObrotroGateway, string requestForwardedFor, string tokenRemoteAddress, string tokenObrotroVia, string tokenObrotroGateway, string tokenForwardedFor)
        {
            // The store name defaults to "?" as in the other gateway messages.
            storeName = storeName ?? "?";
            // Arguments {2} to {5} are the request values and {6} to {9} are the token values,
            // each in the order remote address, via, gateway, forwarded-for. The resource text
            // depends on this pairing to show the two side by side.
            return string.Format(Resources.TokenClaimsInconsistent, storeName, ToArrayString(gwNames), requestRemoteAddress, requestObrotroVia, requestObrotroGateway, requestForwardedFor, tokenRemoteAddress, tokenObrotroVia, tokenObrotroGateway, tokenForwardedFor);
        }

        /// <summary>
        ///     Gets message for the case where a gateway could not be identified.
        /// </summary>
        /// <param name="storeName">The store in use</param>
        /// <param name="gatewayNames">The gateway names configured</param>
        /// <param name="remoteAddr">The remoteAddress</param>
        /// <param name="xObrotroVia">The XObrotroVia token</param>
        /// <param name="xObrotroGateway">The XObrotroGateway token</param>
        /// <param name="xForwardedFor">The XForwardedFor token</param>
        /// <param name="error">Any error that describes the error more.</param>
        /// <returns>The error description to be logged indicated a gateway could not be identified</returns>
        public static string GatewayIdentificationError(string storeName, string[] gatewayNames, string remoteAddr, string xObrotroVia, string xObrotroGateway, string xForwardedFor, string error)
        {
            storeName = storeName ?? "?";
            // Gateway names go through ToArrayString, so a null list is logged as "[]". The error
            // text is the last placeholder, {6}.
            return string.Format(Resources.GatewayIdentificationError, storeName, ToArrayString(gatewayNames), remoteAddr, xObrotroVia, xObrotroGateway, xForwardedFor, error);
        }

        /// <summary>
        ///     Gets message that indicates that multiple optimal gateways were found for farm.
        /// </summary>
        /// <param name="farmName">Name of farm.</param>
        /// <returns>Error message.</returns>
        public static string OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForFarm(string farmName)
        {
            return string.Format(Resources.OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForFarm, farmName);
        }

        /// <summary>
        ///     Gets message that indicates that the optimal gateway must have at least one hostname.
        /// </summary>
        /// <param name="gatewayName">Gateway name.</param>
        /// <returns>Error message.</returns>
        public static string OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastOneHostname(string gatewayName)
        {
            return string.Format(Resources.OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastOneHostname, gatewayName);
        }

        /// <summary>
        ///     Gets message that indicates that the optimal gateway must have at least two STA URLs.
        /// </summary>
        /// <param name="gatewayName">Gateway name.</param>
        /// <returns>Error message.</returns>
        public static string OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastTwoStaURLs(string gatewayName)
        {
            return string.Format(Resources.OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastTwoStaURLs, gatewayName);
        }

        /// <summary>
        ///     Formats an array of values as a bracketed, comma separated list.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>The formatted list.</returns>
        private static string ToArrayString(string[] values)
        {
            // A null array is treated as empty. For example, {"a", "b"} gives "[a, b]" and null
            // gives "[]". Null elements inside the array become empty entries.
            return "[" + string.Join(", ", values ?? new string[0]) + "]";
        }

        /// <summary>
        ///     Hides password values in a connection string.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>The connection string without password values.</returns>
        private static string RedactSecrets(string connectionString)
        {
            // The match is case-insensitive and covers both "password" and "pwd", allowing spaces
            // around "=". The key and "=" are kept through $1, and the value up to the next ';' or
            // the end is replaced. For example, "Server=s;Pwd = x1;" becomes "Server=s;Pwd =
            // ***;". A null input returns null instead of calling Regex.Replace.
            return connectionString == null ? null : Regex.Replace(connectionString, @"((?:password|pwd)\s*=\s*)[^;]*", "$1***", RegexOptions.IgnoreCase);
        }
    }
}
