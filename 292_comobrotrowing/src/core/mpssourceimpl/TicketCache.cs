using System;
using System.Collections.Generic;
using com.obrotro.wing.core.xmlclient.util;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.core.mpssourceimpl
{
    /// <summary>
    /// Holds issued tickets in insertion order; expired entries are dropped lazily on every read or
    /// store, never by a timer.
    /// </summary>
    public class TicketCache
    {
        private readonly List<TicketData> tickets = new List<TicketData>();
        
        /// <summary>
        /// Synchronized locks the instance, so reads, stores and the purge they run never
        /// interleave.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public List<TicketData> getTickets()
        {
            this.RemoveExpiredTickets();
            // Returns a copy so callers can iterate without holding the lock while later stores
            // modify the list.
            return new List<TicketData>(tickets);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void storeTicket(string ticketTag, string ticket, string farmName, TimeSpan ticketTtl)
        {
            this.RemoveExpiredTickets();
            var ticketData = new TicketData
                                 {
                                     Tag = ticketTag,
                                     Ticket = ticket,
                                     FarmName = farmName,
                                     ExpiryTime = SystemTime.Now + ticketTtl
                                 };
            // Duplicate tags are kept side by side; nothing here replaces an earlier ticket with
            // the same tag.
            tickets.Add(ticketData);
        }

        /// <summary>
        /// Assuming that TicketCache does not support retrieving time to live, the ticket is stored with the expiry time of DateTime.MaxValue (which means that the cached ticket should never expire.
        /// </summary>
        /// <param name="ticketTag">the ticket tag for which cached tickets need to be stored</param>
        /// <param name="ticket">the ticket to store in cache</param>
        /// <param name="farmName">the name of the farm</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void storeTicket(string ticketTag, string ticket, string farmName)
        {
            this.RemoveExpiredTickets();
            var ticketData = new TicketData
                                 {
                                     Tag = ticketTag,
                                     Ticket = ticket,
                                     FarmName = farmName,
                                     ExpiryTime = DateTime.MaxValue
                                 };
            tickets.Add(ticketData);
        }

        private void RemoveExpiredTickets()
        {
            DateTime currentTime = SystemTime.Now;
            // Strictly greater, so a ticket is still returned at the exact instant it expires.
            tickets.RemoveAll(
                (t) => currentTime > t.ExpiryTime);
        }
    }
}
