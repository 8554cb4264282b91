/*
 * Turns a query's rules into a plan for fetching MPS data for one farm: which resource types to
 * request, how many results to keep, and how sessions are handled. inspectQuery starts from every
 * known resource type and narrows that set with each rule, while also tracking flags for ID
 * lookups, disconnected-only filters, aggregation groups and application sessions. If a farm rule
 * excludes this farm, it returns an empty instance, and the query yields nothing. Session-specific
 * settings are applied only when a session type is still needed and the query is not an ID lookup.
 * Instances can only be created inside this class, and their state does not change after
 * inspectQuery returns them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.core.mpssource;

namespace com.obrotro.wing.core.mpssourceimpl
{
    public sealed class QueryInspectionInfo
    {
        // Maps the namespace's well-known prefixes to the resource type which should be queried
        // by the QueryExecutor.  This speeds up retrieval of MPS data when only a few namespaces
        // are explored.
        private static readonly Dictionary<string, string> KNOWN_RESOURCE_PREFIXES = new Dictionary<string, string>();

        /// <summary>
        /// The declaration order matters: GetStricter compares these values numerically, so None
        /// &lt; Preferred &lt; Required.
        /// </summary>
        public enum PreserveActiveSessions
        {
            None,
            Preferred,
            Required
        }

        // Known resource types that may be displayed to the user.
        // Any other resource type that has yet to be returned may be removed from the final search result.
        private static readonly HashSet<string> DISPLAYABLE_RESOURCE_TYPES = new HashSet<string>()
        {
            "Obrotro.Folder",
            "Obrotro.MPS.Application",
            "Obrotro.MPS.Desktop",
            "Obrotro.MPS.Document"
        };

        /// <summary>
        /// The template rules with an empty value are used only through isSuperSet, to test whether
        /// an incoming rule falls under the attribute and operator they describe.
        /// </summary>
        private static readonly QueryRule FARM_RULE = new QueryRule("Obrotro.NameOfSource",
            QueryOperator.HAS_ANY_VALUE, "");

        private static readonly QueryRule DISPLAY_PATH_RULE = new QueryRule("Obrotro.DisplayPath",
            QueryOperator.HAS_ANY_VALUE, "");

        private static readonly QueryRule ID_RULE = new QueryRule("Obrotro.Id",
            QueryOperator.HAS_ANY_VALUE, "");

        private static readonly QueryRule AGGREGATED_ID_RULE = new QueryRule("Obrotro.AggregationId",
            QueryOperator.HAS_ANY_VALUE, "");

        private static readonly QueryRule DISCONNECTED_SESSION_RULE =
            new QueryRule("Obrotro.MPS.SessionState", QueryOperator.EQUALS, MPSSessionState.DISCONNECTED);

        // store this in a separate set so it can be removed if any of the query rules are
        // not for Obrotro.MPS.Session
        private HashSet<string> resourceTypesToRequest = new HashSet<string>();

        /// <summary>
        /// Used directly only for the farm-mismatch case. That instance keeps its defaults:
        /// MaxResults 0, an empty set of resource types, a null AggregationGroup and all flags
        /// false.
        /// </summary>
        private QueryInspectionInfo()
        {
        }

        static QueryInspectionInfo()
        {
            KNOWN_RESOURCE_PREFIXES[NamespacePrefix.FOLDER] = "Obrotro.Folder";
            KNOWN_RESOURCE_PREFIXES[MPSNamespacePrefix.APP] = "Obrotro.MPS.Application";
            KNOWN_RESOURCE_PREFIXES[MPSNamespacePrefix.CURRENT_SESSIONS] = "Obrotro.MPS.CurrentSessions";
            KNOWN_RESOURCE_PREFIXES[MPSNamespacePrefix.DESKTOP] = "Obrotro.MPS.Desktop";
            KNOWN_RESOURCE_PREFIXES[MPSNamespacePrefix.DOC] = "Obrotro.MPS.Document";
            KNOWN_RESOURCE_PREFIXES[MPSNamespacePrefix.SESSION] = "Obrotro.MPS.Session";
        }

        public HashSet<string> getResourceTypesToRequest()
        {
            return resourceTypesToRequest;
        }

        public int MaxResults { get; private set; }

        public bool ShouldRequestAllSessions { get; private set; }

        public PreserveActiveSessions PreserveActiveSessionBehavior { get; private set; }

        public bool IsAppSessionQuery { get; private set; }

        public string AggregationGroup { get; private set; }

        public bool IsGenericSessionQuery { get; private set; }

        public static QueryInspectionInfo inspectQuery(Query query, string farmName)
        {
            var isIdQuery = false;
            var isDisconnectedOnly = false;
            var preserveActiveSessions = PreserveActiveSessions.None;
            var isAppSession = false;
            string sessionGroup = string.Empty;
            var isAggregated = false;

            // The set starts with all six known types, and rules only shrink it by intersection;
            // they never add types back.
            var resourceTypesNeeded = new HashSet<string>(KNOWN_RESOURCE_PREFIXES.Values);

            foreach (var queryRule in query.Rules)
            {
                if (FARM_RULE.isSuperSet(queryRule))
                {
                    // A farm rule with null Values counts as naming no farms, so it also leads to
                    // the early empty result.
                    var desiredFarms = new HashSet<string>(queryRule.Values ?? Enumerable.Empty<string>());
                    if (!desiredFarms.Contains(farmName))
                    {
                        return new QueryInspectionInfo();
                    }
                }

                if (IsResourceTypeRule(queryRule))
                {
                    var requestedResourceTypes = new HashSet<string>(queryRule.Values ?? Enumerable.Empty<string>());
                    resourceTypesNeeded.IntersectWith(requestedResourceTypes);
                }

                if (ID_RULE.isSuperSet(queryRule))
                {
                    // If any requested ID begins with this farm's name, all known types are kept;
                    // otherwise the intersection empties the set.
                    var resourceTypesToIntersect = findResourceTypesFromFarms(queryRule.Values, farmName);
                    resourceTypesNeeded.IntersectWith(resourceTypesToIntersect);

                    isIdQuery = true;
                }

                if (AGGREGATED_ID_RULE.isSuperSet(queryRule))
                {
                    isIdQuery = true;
                }

                if (DISPLAY_PATH_RULE.isSuperSet(queryRule))
                {
                    // Session and CurrentSessions are not displayable, so a display-path rule
                    // drops both, and the later session handling is skipped.
                    resourceTypesNeeded.IntersectWith(DISPLAYABLE_RESOURCE_TYPES);
                }

                // The rule must be covered by the disconnected-state rule to limit the query to
                // disconnected sessions.
                if (DISCONNECTED_SESSION_RULE.isSuperSet(queryRule))
                {
                    isDisconnectedOnly = true;
                }

                if (queryRule.AttributeName == "Obrotro.AggregationGroup")
                {
                    // An aggregation group always forces Required, and only the first value
                    // becomes the group name.
                    preserveActiveSessions = GetStricter(preserveActiveSessions, PreserveActiveSessions.Required);
                    if (queryRule.Values != null && queryRule.Values.Any())
                    {
                        sessionGroup = queryRule.Values[0];
                    }

                    isAggregated = true;
                }
                else if (!isIdQuery && resourceTypesNeeded.Contains("Obrotro.MPS.Session"))
                {
                    preserveActiveSessions = GetStricter(preserveActiveSessions, PreserveActiveSessions.Preferred);
                }

                if (queryRule.AttributeName == "Obrotro.MPS.SessionResourceType" && queryRule.Values != null &&
                    queryRule.Values.Any())
                {
                    // Each matching rule overwrites this flag, so the last such rule decides it.
                    isAppSession = (queryRule.Values[0].Equals("Obrotro.MPS.Application"));
                }
            }

            // With SelectType ALL there is no practical limit; any other select type keeps just
            // one result.
            var qii = new QueryInspectionInfo {MaxResults = query.SelectType == Query.QuerySelectType.ALL ? int.MaxValue : 1};

			if (!isIdQuery && resourceTypesNeeded.Contains("Obrotro.MPS.Session"))
			{
				// this distinguishes queries for a generic session resource from queries for a
				// specific session resource identified by a primary ID
				qii.IsGenericSessionQuery = true;
				// don't request all sessions when filtering for disconnected sessions only, unless aggregated
				if (!isDisconnectedOnly || isAggregated) 
				{
					qii.ShouldRequestAllSessions = true;
				}

				qii.PreserveActiveSessionBehavior = preserveActiveSessions;
				qii.IsAppSessionQuery = isAppSession;
			}

            // Stays empty, not null, when no aggregation group rule carried a value.
            qii.AggregationGroup = sessionGroup;
            qii.resourceTypesToRequest = resourceTypesNeeded;

            return qii;
        }

        /// <summary>
        /// Returns whichever value is later in the enum; for example, Preferred and Required give
        /// Required.
        /// </summary>
        private static PreserveActiveSessions GetStricter(PreserveActiveSessions value1, PreserveActiveSessions value2)
        {
            return ((value1 > value2) ? value1 : value2);
        }

        private static bool IsResourceTypeRule(QueryRule qr)
        {
            // Only equality rules count; other operators on the resource type leave the set as it
            // is.
            return (qr.AttributeName == "Obrotro.ResourceType" &&
                    qr.QueryOperator == QueryOperator.EQUALS);
        }

        private static IEnumerable<string> findResourceTypesFromFarms(IEnumerable<string> requestedIds,
            string farmName)
        {
            // The match is a plain prefix test on each ID against the farm name.
            var isLocalFarm = requestedIds.Any(id => id.StartsWith(farmName));
            if (isLocalFarm)
            {
                return KNOWN_RESOURCE_PREFIXES.Values;
            }

            return new string[0];
        }
    }
}
