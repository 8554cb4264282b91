/*
 * A plain string-keyed dictionary of HMAC settings, using the default case-sensitive key
 * comparison.
 */
namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Abstractions
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;

    public class HmacSettingsCollectionBase : Dictionary<string, IHmacSettings>, IHmacSettingsCollection
    {
    }
}
