/*
 * Mutable holder for a ticket string with its tag, farm name and expiry time.
 */
using System;

namespace com.obrotro.wing.core.xmlclient.util
{
    public class TicketData
    {
        public String Ticket { get; set; }
        public String Tag { get; set; }
        public String FarmName { get; set; }
        public DateTime ExpiryTime { get; set; }
    }
}
