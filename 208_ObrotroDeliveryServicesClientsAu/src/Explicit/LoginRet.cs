/*
 * Bundles what a login step returns: the state reached, the forms response and its type, the
 * postback and cancel URLs, any token response and a challenge. Being a struct, it is copied on
 * assignment.
 */
using System.Xml;

using Obrotro.DeliveryServicesClients.Utilities;

using Obrotro.DeliveryServices.Security.Messages;

namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    public struct LoginRet
    {
        public ExplicitState State { get; set; }
        public string FormsResponseType { get; set; }
        public RequestTokenResponse TokenResponse { get; set; }
        public string PostBackUrl { get; set; }
        public string CancelPostBackUrl { get; set; }
        public XmlDocument FormsResponse { get; set; }
        public ObneZoChallenge Challenge { get; set; }
    }
}
