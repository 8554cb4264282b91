/*
 * Obtains service address tickets from ticket data; dispose releases the client.
 */
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.xmlclient
{
    public interface STAClient
    {
         ServiceAddressTicket getTicket(STATicketData ticketData);
         void dispose();
    }
}
