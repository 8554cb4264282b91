/*
 * Extends LaunchResult with ICA file text and a ticket list; both stay null until set.
 */
using System.Collections.Generic;
using com.obrotro.wing;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    public class IcaLaunchSuccessful : LaunchResult
    {
        public string IcaFile
        {
            get;
            set;
        }

        public List<Ticket> LogonTickets
        {
            get;
            set;
        }
    }
}
