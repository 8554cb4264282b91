/*
 * Holds a ticket value together with its username, password and domain fragments, all fixed at
 * construction.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    public class OtherDetailTicket
    {
        /// <summary>
        /// Wraps the three strings in a fragments object and chains to the main constructor.
        /// </summary>
        public OtherDetailTicket( string ticket, string username, string password, string domain )
            : this( ticket, new OtherDetailTicketFragments( username, password, domain ) )
        {
        }

        public OtherDetailTicket( string value, OtherDetailTicketFragments fragments )
        {
            Value = value;
            Fragments = fragments;
        }

        public OtherDetailTicketFragments Fragments { get; private set; }

        public string Value { private set; get; }
    }

    /// <summary>
    /// Username, password and domain, set only by the constructor and never checked for null or
    /// empty values.
    /// </summary>
    public class OtherDetailTicketFragments
    {
        public OtherDetailTicketFragments( string username, string password, string domain )
        {
            Username = username;
            Password = password;
            Domain = domain;
        }

        public string Username { private set; get; }
        public string Password { private set; get; }
        public string Domain { private set; get; }
    }
}
