namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;

    /// <summary>
    /// The trusted token issuers, and the certificate that deciphers what they issue.
    /// </summary>
    public class TrustedIssuersSettingsBase : List<ITrustedIssuerSettings>, ITrustedIssuersSettings
    {
        public string DecipherId { get; set; }
    }
}
