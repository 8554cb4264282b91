namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// The HMAC settings, by the name of the use they serve (e.g. "logoffTicket").
    /// </summary>
    public interface IHmacSettingsCollection : IDictionary<string, IHmacSettings>
    {
    }
}
