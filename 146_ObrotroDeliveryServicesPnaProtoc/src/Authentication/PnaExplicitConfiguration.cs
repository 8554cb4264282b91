using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Authentication
{
    /// <summary>
    /// How the PNA site authenticates explicit credentials: whether an expired password may be
    /// changed, whether account errors are hidden behind a plain failure, and whether the account's
    /// SIDs must be read.
    /// </summary>
    public class PnaExplicitConfiguration
    {
        public ChangePasswordAllowedValue AllowUserPasswordChange { get; set; }

        public bool HideAccountErrors { get; set; }

        public bool RequireAccountSIDs { get; set; }
    }
}
