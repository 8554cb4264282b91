/*
 * Supplies the NFuse-specific settings for the inherited XmlMarshall: the DTD file name, the root
 * document name and the table of element tags. The marshalling logic lives in the base class, and
 * these values reach it only through the three overrides. Beyond what the constructors hand to the
 * base, this class keeps only static, shared data.
 */
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    public sealed class NFuseProtocolMarshaller : com.obrotro.xml.rt.XmlMarshall
    {
        private static readonly string DTD = "NFuse.dtd";
        private static readonly string DocumentName = "NFuseProtocol";

        /// <summary>
        /// The trailing numbers record each tag's position, from 0 to 82. Inserting or removing an
        /// entry shifts every later position, so the numbers must then be renumbered. The table
        /// mixes message-level tags, such as the Request and Response pairs, with nested element
        /// tags such as ID and CGPAddress.
        /// </summary>
        private static readonly string[] XmlTag = {
			"ResponseSubscriptionStatus", // 0
			"MPSError", // 1
			"Status", // 2
			"RequestSubscriptionStatus", // 3
			"Credentials", // 4
			"Domain", // 5
			"Password", // 6
			"ID", // 7
			"ResponseSubscriptionEvent", // 8
			"RequestSubscriptionEvent", // 9
			"ResponseAccountInfo", // 10
			"AccountInfo", // 11
			"RequestAccountInfo", // 12
			"ResponseError", // 13
			"ResponseUserInfo", // 14
			"UserIdentityInfo", // 15
			"RequestUserInfo", // 16
			"ResponseValidateCredentials", // 17
			"RequestValidateCredentials", // 18
			"ResponseCapabilities", // 19
			"CapabilityId", // 20
			"RequestCapabilities", // 21
			"ResponseDesktopAssignment", // 22
			"RequestDesktopAssignment", // 23
			"SessionContext", // 24
			"SessionContextEntry", // 25
			"ClientCookie", // 26
			"ClientAddress", // 27
			"Name", // 28
			"SessionName", // 29
			"HostId", // 30
			"ResponseDisconnectUserSessions", // 31
			"RequestDisconnectUserSessions", // 32
			"AppDataSet", // 33
			"AppData", // 34
			"Permissions", // 35
			"DataType", // 36
			"IconData", // 37
			"Details", // 38
			"DesktopInfo", // 39
			"IconInfo", // 40
			"IconType", // 41
			"FileType", // 42
			"ContentSettings", // 43
			"NamedValue", // 44
			"AppInStartmenu", // 45
			"AppOnDesktop", // 46
			"Settings", // 47
			"Encryption", // 48
			"VideoType", // 49
			"SoundType", // 50
			"Scope", // 51
			"Tickets", // 52
			"Ticket", // 53
			"ResponseLogoffUserSessions", // 54
			"RequestLogoffUserSessions", // 55
			"ResponseReconnectSessionData", // 56
			"RequestReconnectSessionData", // 57
			"ResponseTicket", // 58
			"RequestTicket", // 59
			"TicketType", // 60
			"ResponseLaunchRef", // 61
			"RequestLaunchRef", // 62
			"ResponseAddress", // 63
			"CGPAddress", // 64
			"SSLRelayAddress", // 65
			"ServerAddress", // 66
			"RequestAddress", // 67
			"SessionSettings", // 68
			"ResponseServerFarmData", // 69
			"ServerFarmData", // 70
			"RequestServerFarmData", // 71
			"ResponseServerData", // 72
			"ServerData", // 73
			"RequestServerData", // 74
			"ResponseDiscSessionData", // 75
			"RequestDiscSessionData", // 76
			"ResponseAppData", // 77
			"RequestAppData", // 78
			"Group", // 79
			"DesiredIconData", // 80
			"ResponseProtocolInfo", // 81
			"RequestProtocolInfo", // 82
        };

        /// <summary>
        /// Passes the major and minor send version straight to the base constructor; this class
        /// neither checks nor stores them.
        /// </summary>
        public NFuseProtocolMarshaller(int sendVersionMajor, int sendVersionMinor) :
                        base(sendVersionMajor, sendVersionMinor)
        {
        }

        /// <summary>
        /// Leaves version setup to the base class's parameterless constructor.
        /// </summary>
        public NFuseProtocolMarshaller() { }

        public override string getDTDName()
        {
            return DTD;
        }

        public override string getDocumentName()
        {
            return DocumentName;
        }

        /// <summary>
        /// Returns the shared static array itself, not a copy, so a caller that writes into it
        /// changes the tag table for every marshaller instance.
        /// </summary>
        public override string[] getXmlTags()
        {
            return XmlTag;
        }
    }
}
