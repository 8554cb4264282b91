using System.Diagnostics.CodeAnalysis;

namespace com.obrotro.wing.core.mpssourceimpl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using com.obrotro.authentication.tokens;
    using com.obrotro.wing.types;
    using com.obrotro.wing.util;
    using com.obrotro.wing.core.xmlclient.util;
    using NFuseProtocol;
    using PublicAPI.Utilities;

    using Obrotro.DeliveryServices.CoreUtilities;

    /// <summary>
    /// Utility class for getting to and from tickets and tokens and the relevant caches.
    /// </summary>
    public class TicketCacheUtilities
    {
        #region Ticket Cache Retrieval

        /// <summary>
        /// Gets the ticket cache for the specified session.
        /// </summary>
        /// <returns>
        /// The per farm ticket cache, or null if the session state is not available.
        /// </returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "ticketCache", Justification = "This is a static method")]
        public static TicketCache GetTicketCacheForSession(UserEnvironmentAdaptor userEnvAdaptor, string farmName, AccessToken accessToken)
        {
            // The key includes the farm name, so each farm gets its own cache within one session.
            var sessionCacheKey = "Obrotro.MPSSource." + farmName + ".UserTicketCache";

            Dictionary<string, object> sessionState = null;
            try
            {
                // Session state may be absent for some requests; InvalidOperationException is
                // treated the same as null.
                sessionState = userEnvAdaptor.getSessionState();
            }
            catch (InvalidOperationException)
            {
                // No session state available.  This is normal, if session state is disabled in the integration layer for certain requests.
            }

            if (sessionState == null)
            {
                return null;
            }

            IValidityCache<AccessToken, object, TicketCache> ticketCache = null;
            // Locking the session dictionary makes the lookup and insert atomic, so concurrent
            // requests in one session cannot each create a separate cache.
            lock (sessionState)
            {
                // The as cast means a value of another type stored under this key is replaced
                // rather than causing an exception.
                ticketCache = sessionState.GetOrDefault(sessionCacheKey) as IValidityCache<AccessToken, object, TicketCache>;
                if (ticketCache == null)
                {
                    ticketCache = new WeakSynchronizedValidityCache<AccessToken, object, TicketCache>();
                    sessionState[sessionCacheKey] = ticketCache;
                }
            }

             // Called outside the lock; it depends on the synchronized cache for thread safety.
             // Each access token gets its own TicketCache.
             var perTokenTicketCache = ticketCache.GetOrAdd(accessToken, null, () => new TicketCache());

            return perTokenTicketCache;
        }

        /// <summary>
        /// Gets the ticket cache for the operation.
        /// </summary>
        /// <param name="context">The farm query inputs.</param>
        /// <returns>
        /// The ticket cache for the operation, or null if the operation cache is not available.
        /// </returns>
        public static TicketCache GetTicketCacheForOperation(Context context)
        {
            var operationCache = context.OperationCache;

            // Guard, Operation Cache can be null when we do submit a mpscontext that has no operation cache.
			if (operationCache == null)
			{
                return null;
            }

	        // Fixed key: there is one ticket cache per operation, shared by all farms queried in
	        // that operation.
	        var sessionCacheKey = "TicketCacheForOperationKey";

	        object ticketCacheObject;

			// There is no lock here, so this check-then-add is not atomic if the operation cache
			// is shared across threads.
			if (operationCache.TryGetValue(sessionCacheKey, out ticketCacheObject))
			{
				// Returns null if the key holds an object that is not a TicketCache.
				return ticketCacheObject as TicketCache;
			}

	        var ticketCache = new TicketCache();

			operationCache[sessionCacheKey] = ticketCache;
			
			return ticketCache;
        }

        #endregion

        #region TicketData <-> Ticket and NFuseProtocol.Ticket conversion functions

        /// <summary>
        /// This function takes a list of TicketData objects and quickly converts them into Ticket objects, for caller consumption.
        /// </summary>
        /// <param name="tickets">A list of TicketData objects.</param>
        /// <returns>
        /// Equivalent representation as <see cref="Ticket"/> object.
        /// </returns>
        public static List<Ticket> ConvertToTicketsList(List<TicketData> tickets)
        {
            // In case the passed in list of tickets is null, return an empty list rather than null to (hopefully) ease
            // value checking by consumers.  NOTE: if you change this behavior, you may run into trouble with the ticket cache.
            if (tickets == null)
            {
                return new List<Ticket>();
            }

            // Field by field copy; the order of the input list is preserved.
            return tickets.Select(
                ticketData =>
                new Ticket
                    {
                        Tag = ticketData.Tag,
                        Value = ticketData.Ticket,
                        FarmName = ticketData.FarmName,
                    }).ToList();
        }

        /// <summary>
        /// This function takes a list of TicketData objects and quickly converts them into an NFuseProtocol.Tickets
        /// object, for serialization.
        /// </summary>
        /// <param name="tickets">A list of TicketData objects.</param>
        /// <returns>
        /// Equivalent representation as <see cref="TTickets"/> object.
        /// </returns>
        public static TTickets ConvertToNFuseTickets(List<TicketData> tickets)
        {
            // Missing tickets in XML dtd land represented by empty list of tickets, which becomes null.
            if (tickets == null || tickets.Count == 0)
            {
                // An empty list and null give the same result, so callers never serialise an empty
                // ticket element.
                return null;
            }

            // FarmName is not carried into the protocol ticket; only the tag and value are.
            var ticketsArray = tickets.Select(t => new TTicket { tag = t.Tag, Ticket = t.Ticket }).ToArray();
            var cTickets = new TTickets { Ticket = ticketsArray };

            return cTickets;
        }
        #endregion
    }
}
