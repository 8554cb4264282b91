/*
 * Exception types for authentication: one wraps a parser message, the other stores the requested
 * protocol in Data and builds its message from that value.
 */
namespace Obrotro.DeliveryServicesClients.Authentication.Exceptions
{
    public class FormsParserException : System.Exception
    {
        public FormsParserException(string message) : base(message)
        {
        }
    }

    public class ProtocolNotAvailableException : System.Exception
    {
        public ProtocolNotAvailableException(string protocol)
        {
            Protocol = protocol;
        }

        public string Protocol
        {
            get
            {
                return Data["Protocol"] as string;
            }
            set
            {
                Data["Protocol"] = value;
            }
        }

        public override string Message
        {
            get
            {
                // For protocol "X" this reads "...is:X"; a Protocol missing from Data reads back
                // as null, so the text ends at the colon.
                return "Invalid protocol exception. The requested protocol is:" + Protocol;
            }
        }
    }
}
