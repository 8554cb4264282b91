/*
 * Asks the Wing engine for sessions in an aggregation group whose state is active or disconnected.
 * It either tests one farm or lists the farms that have any such session. Both public methods
 * build the same three-rule query, run it through ExecuteFindResourcesWing and read only the
 * returned resources.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssource;
using TraceHelper = Obrotro.DeliveryServices.WING.Adaptors.TraceHelper;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public static class MultiSiteUtilities
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        public static bool SessionExistsForAggregatedFarm( IRequestWrapper request, string aggregationGroup, string farmName)
        {
            Query query = BuildEnumerateAggregationSessionsQuery(Query.QuerySelectType.RESOURCE, aggregationGroup);
            // Narrows the shared query to sessions whose source name equals farmName; the method
            // returns true only when such a session comes back.
            query.Rules.Add(new QueryRule("Obrotro.NameOfSource", QueryOperator.EQUALS, farmName));

            QueryResult result = ExecuteFindResourcesWing(request, query);

            return (!result.Resources.IsNullOrEmpty());
        }

        public static List<string> FindAggregatedFarmsWithActiveSessions(IRequestWrapper request, string aggregationGroup)
        {
            // Uses the same query as SessionExistsForAggregatedFarm, but without the farm rule and
            // with the STRING select type.
            Query enumerateSessionsQuery = BuildEnumerateAggregationSessionsQuery(Query.QuerySelectType.STRING, aggregationGroup);
            QueryResult results = ExecuteFindResourcesWing(request, enumerateSessionsQuery);

            if (results.Resources.IsNullOrEmpty())
            {
                return new List<string>();
            }

            // Distinct uses ordinal string equality, so sessions from FarmA, FarmA and FarmB give
            // the list FarmA, FarmB.
            List<string> farmsWithActiveSessions = results.Resources.Select(res => res.GetNameOfSource()).Distinct().ToList();
            return farmsWithActiveSessions;
        }

        private static Query BuildEnumerateAggregationSessionsQuery(Query.QuerySelectType selectType, string aggregationGroup)
        {
            QueryRule typeRule = new QueryRule("Obrotro.ResourceType", QueryOperator.EQUALS, "Obrotro.MPS.Session");
            // The state rule is given both MPSSessionState values in one array.
            QueryRule statusRule = new QueryRule(
                "Obrotro.MPS.SessionState",
                QueryOperator.EQUALS,
                new[] { MPSSessionState.ACTIVE, MPSSessionState.DISCONNECTED });
            QueryRule groupRule = new QueryRule(
                "Obrotro.AggregationGroup",
                QueryOperator.EQUALS,
                aggregationGroup);

            return new Query(selectType, Query.QuerySourceSelectorType.ALL, new[] { typeRule, statusRule, groupRule });
        }

        /// <summary>
        /// A SourceIOException is logged and rethrown as FarmUnavailableException, with the
        /// original as the inner exception. Other exceptions pass through unchanged.
        /// </summary>
        private static QueryResult ExecuteFindResourcesWing(IRequestWrapper request, Query query)
        {
            try
            {
                return request.Engine.findResources(query, request.Context);
            }
            catch (SourceIOException ex)
            {
                ResourcesLogger.LogNoFarmsAvailableError(ex);
                throw new FarmUnavailableException("Error performing query: ", ex);
            }
        }
    }
}
