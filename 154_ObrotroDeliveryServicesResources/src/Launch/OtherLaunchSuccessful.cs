/*
 * A successful launch result: a read-only list of addresses and a ticket built from a value and
 * its fragments.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    public class OtherLaunchSuccessful
    {
        public OtherLaunchSuccessful( string ticket, OtherDetailTicketFragments fragments, IEnumerable<OtherDetailAddress> addresses )
        {
            // ToList copies the addresses, so later changes to the caller's sequence do not reach
            // this list; a null sequence throws.
            Addresses = new ReadOnlyCollection<OtherDetailAddress>( addresses.ToList() );

            Ticket = new OtherDetailTicket( ticket, fragments );
        }

        public ReadOnlyCollection<OtherDetailAddress> Addresses { get; private set; }

        public OtherDetailTicket Ticket { get; private set; }
    }
}
