/*
 * Extends Package with selection, display and protocol-choice settings for one authentication
 * method.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.Model
{
    public class AuthenticationPackage : Package
    {
        public bool IsSelected { get; set; }
        public bool Display { get; set; }
        public string ProtocolDisplayName { get; set; }
        public int DisplayOrder { get; set; }
        public string ProtocolChoice { get; set; }        
    }
}
