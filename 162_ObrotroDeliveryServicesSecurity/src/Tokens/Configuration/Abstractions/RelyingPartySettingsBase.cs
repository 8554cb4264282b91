/*
 * Plain settings for one relying party: its id, an encipher id and two token lifetimes.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions
{
    using System;
    using System.Configuration;

    using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;

    public class RelyingPartySettingsBase : IRelyingPartySettings
    {
        public RelyingPartySettingsBase()
        {
            // Both lifetimes start at minus one minute, not zero. That negative value stays in
            // place unless configuration assigns another.
            this.DefaultLifetime = TimeSpan.FromMinutes(-1.0);
            this.MaxLifetime = TimeSpan.FromMinutes(-1.0);
        }

        public string Id { get; set; }

        public string EncipherId { get; set; }

        public TimeSpan DefaultLifetime { get; set; }

        public TimeSpan MaxLifetime { get; set; }
    }
}
