/*
 * Queries the engine for session resources and runs disconnect or log-off on them. FindSessions
 * and FindSessionById build a query from SessionParameters and run it through
 * ExecuteFindResourcesWing, then wrap or filter the results. Disconnect and log-off instead
 * enumerate a separate current-sessions query. They call the session control of each result and
 * fold the per-session outcomes into one SessionResult status. An I/O failure from the engine
 * during any query reaches callers as FarmUnavailableException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssource;

using InternalAPI.MPSSourceApi;

using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.SessionParameters;
using Obrotro.DeliveryServices.ResourcesCommon.Models.SessionState;
using Obrotro.DeliveryServices.ResourcesCommon.Models.SessionResult;
using Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters;
using Obrotro.DeliveryServices.WING.Adaptors;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public static class SessionUtilities
    {
        #region Consts and Fields

        private static readonly Tracer Tracer = TraceHelper.Tracer;

        #endregion

        #region Methods

        /// <summary>
        /// The converter is checked before anything else, so a null converter throws before any
        /// query is sent. The enumeration status is mapped to the model's enumeration type through
        /// ResourceUtilities.
        /// </summary>
        public static SessionState FindSessions(
            IRequestWrapper request,
            SessionParameters sessionParams,
            Func<SessionResourceWrapper, Session> convertResourceWrapperToSession)
        {
            if (convertResourceWrapperToSession == null)
            {
                throw new ArgumentNullException("convertResourceWrapperToSession");
            }

            var queryResult = FindSessions(request, sessionParams);
            // This query is deferred. The wrappers are built only when the Select below is
            // materialised by ToList, so each session resource is wrapped and converted exactly
            // once inside this call.
            var sessionWrappers = from session in queryResult.Resources
                                  select new SessionResourceWrapper(session);
            return new SessionState
            {
                Sessions = sessionWrappers.Select(convertResourceWrapperToSession).ToList(),
                EnumerationType = ResourceUtilities.ToEnumerationType(queryResult.Status)
            };
        }

        /// <summary>
        /// Uses the same rules as BuildEnumerateSessionsQuery and returns the raw engine result,
        /// with its status, without wrapping.
        /// </summary>
        public static QueryResult FindSessions(IRequestWrapper request, SessionParameters sessionParams)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (sessionParams == null)
            {
                throw new ArgumentNullException("sessionParams");
            }
            QueryResult qResult = EnumerateSessions(request, sessionParams);
            return qResult;
        }

        public static SessionResult DisconnectSessions(IRequestWrapper request, SessionParameters sessionParams)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (sessionParams == null)
            {
                throw new ArgumentNullException("sessionParams");
            }

            // The lambda adapts the session-control method to the shared runner. The operation
            // name is used only in trace messages.
            return RunSessionControlOperationForEachSession(
                request,
                sessionParams,
                "DisconnectSessions",
                (sessionControl, context, tickets) => sessionControl.DisconnectSessions(context, tickets));
        }

        public static SessionResult LogOffSessions(IRequestWrapper request, SessionParameters sessionParams)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (sessionParams == null)
            {
                throw new ArgumentNullException("sessionParams");
            }

            return RunSessionControlOperationForEachSession(
                request,
                sessionParams,
                "LogOffSessions",
                (sessionControl, context, tickets) => sessionControl.LogoffSessions(context, tickets));
        }

        /// <summary>
        /// The wrappers built here are plain ResourceWrapper instances, so their Id is the
        /// resource's own id. The match is an exact string comparison. When several sessions share
        /// the id, this is logged and the first is still returned. When none match, the result is
        /// null.
        /// </summary>
        public static ResourceWrapper FindSessionById(
            IRequestWrapper request,
            string id,
            SessionParameters sessionParams)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            
            if (sessionParams == null)
            {
                throw new ArgumentNullException("sessionParams");
            }

            QueryResult queryResult;
            // The counter's scope covers only the engine query, not the filtering that follows.
            using (new FindSessionByIdCounter())
            {
                queryResult = ExecuteFindResourcesWing(request, BuildEnumerateSessionsQuery(sessionParams));
            }

            var sessions = queryResult.Resources.
                Select(resource => new ResourceWrapper(resource)).
                Where(rw => rw.Id == id).
                ToList();

            if (sessions.Count > 1)
            {
                ResourcesLogger.LogMultipleSessionsForId(id);
            }

            return sessions.FirstOrDefault();
        }

        /// <summary>
        /// Sessions come from the current-sessions query, not from the filtered enumeration query.
        /// Every session is tried even after earlier failures, and only the failure count decides
        /// the result.
        /// </summary>
        private static SessionResult RunSessionControlOperationForEachSession(
            IRequestWrapper request,
            SessionParameters sessionParams,
            string operationName,
            Func<MPSSessionControl, Context, IList<Ticket>, bool> sessionControlOperation)
        {
            QueryResult queryResult = EnumerateCurrentSessions(request, sessionParams);
            List<Resource> sessions = queryResult.Resources;

            var failedSessionsCount = 0;
            foreach (var session in sessions)
            {
                var result = RunSessionControlOperationOnSession(
                    request.Context,
                    sessionParams.Tickets,
                    session,
                    operationName,
                    sessionControlOperation);
                if (!result)
                {
                    failedSessionsCount++;
                }
            }

            // Worked cases, with 3 sessions: 0 failures gives Success, 3 failures give
            // CompleteFailure, and 1 failure gives PartialFailure. An empty session list leaves
            // the count at 0, so it reports Success.
            var noSessionFailure = failedSessionsCount == 0;
            var allSessionFailure = sessions.Count == failedSessionsCount && failedSessionsCount > 0;
            var status = noSessionFailure
                             ? SessionResultStatus.Success
                             : allSessionFailure
                                   ? SessionResultStatus.CompleteFailure
                                   : SessionResultStatus.PartialFailure;
            return new SessionResult { Status = status };
        }

        private static bool RunSessionControlOperationOnSession(
            Context context,
            IList<Ticket> tickets,
            Resource session,
            string operationName,
            Func<MPSSessionControl, Context, IList<Ticket>, bool> sessionControlOperation)
        {
            var sessionId = session.GetId();
            MPSSessionControl sessionControl = session.GetSessionControl();
            // A session without session control is skipped and returned as success, so it never
            // moves the status towards failure.
            if (sessionControl == null)
            {
                Tracer.WriteInformation("Session control not available for session {1}. Ignored.", operationName, sessionId);
                return true;
            }

            bool success = true;
            // Only AccessTokenException and SourceIOException are turned into a failed result
            // here. Any other exception leaves this method and ends the loop in the caller, so the
            // remaining sessions get no operation.
            try
            {
                var r = sessionControlOperation(sessionControl, context, tickets);
                // A false return from the control operation counts as a failure, just like the two
                // caught exceptions.
                if (r == false)
                {
                    success = false; 
                    Tracer.WriteInformation("Unsupported Error in executing {0} on the session {1}.", operationName, sessionId);                    
                }
            }
            catch (AccessTokenException e)
            {
                success = false;
                Tracer.WriteInformation("Authorization Error in executing {0} on the session {1}.", operationName, sessionId, e);
            }
            catch (SourceIOException e)
            {
                success = false;
                Tracer.WriteInformation("Error in executing {0} on the session {1}.", operationName, sessionId, e);
            }

            return success;
        }

        private static QueryResult EnumerateSessions(IRequestWrapper request, SessionParameters sessionParams)
        {
            return ExecuteFindResourcesWing(request, BuildEnumerateSessionsQuery(sessionParams));
        }

        private static QueryResult EnumerateCurrentSessions(IRequestWrapper request, SessionParameters sessionParams)
        {
            return ExecuteFindResourcesWing(request, BuildEnumerateCurrentSessionsQuery(sessionParams));
        }

        /// <summary>
        /// A SourceIOException from the engine is logged as no farms being available. It is then
        /// rethrown wrapped in FarmUnavailableException. Other exceptions pass through unchanged.
        /// </summary>
        private static QueryResult ExecuteFindResourcesWing(IRequestWrapper request, Query query)
        {
            try
            {
                return request.Engine.findResources(query, request.Context);
            }
            catch (SourceIOException e)
            {
                ResourcesLogger.LogNoFarmsAvailableError(e);
                throw new FarmUnavailableException("Error performing query: ", e);
            }
        }

        /// <summary>
        /// Starts with one rule on the session resource type and adds one rule for each enabled
        /// filter. For example, IncludeActiveSessions false and AppSessionsOnly true give three
        /// rules: session type, disconnected state, and application session resource type.
        /// </summary>
        private static Query BuildEnumerateSessionsQuery(SessionParameters sessionParams)
        {
            var query = new Query();

            // It seems like MPS resource type queries are implicitly subsumed by the inheritance of session types from Obrotro.MPS.Session. But, we want
            // to display all the sessions of all types.
            query.Rules.Add(new QueryRule("Obrotro.ResourceType", QueryOperator.EXACTLY_MATCHING, "Obrotro.MPS.Session"));

            if (!sessionParams.IncludeActiveSessions)
            {
                query.Rules.Add(new QueryRule("Obrotro.MPS.SessionState", QueryOperator.EXACTLY_MATCHING, MPSSessionState.DISCONNECTED));
            }

            if (sessionParams.AppSessionsOnly)
            {
                query.Rules.Add(new QueryRule("Obrotro.MPS.SessionResourceType", QueryOperator.EXACTLY_MATCHING, "Obrotro.MPS.Application"));
            }

            return query;
        }

        /// <summary>
        /// A single rule selects the current-sessions resource type. The IncludeActiveSessions and
        /// AppSessionsOnly flags do not shape this query. Only the tickets from SessionParameters
        /// are used later, by the control operations.
        /// </summary>
        private static Query BuildEnumerateCurrentSessionsQuery(SessionParameters sessionParams)
        {
            return new Query { Rules = { new QueryRule("Obrotro.ResourceType", QueryOperator.EXACTLY_MATCHING, "Obrotro.MPS.CurrentSessions") } };
        }

        #endregion
    }
}
