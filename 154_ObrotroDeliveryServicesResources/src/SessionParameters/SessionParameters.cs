/*
 * Carries session query options: two flags and a ticket list that stays null until assigned.
 */
using System.Collections.Generic;
using com.obrotro.wing;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.SessionParameters
{
    public class SessionParameters
    {
        public bool IncludeActiveSessions { get; set; }
        public List<Ticket> Tickets { get; set; }
        public bool AppSessionsOnly { get; set; }
    }
}
