using System.Xml.Schema;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// Selects which credential formats are accepted; All admits UPN and domain-username forms.
    /// </summary>
    public enum WingCredentialFormat
    {
        All,
        UPN,
        DomainUsername,

        // The names the resources web request wrappers use for the same formats.
        None = All,
        Upn = UPN
    }
}
