using System.Collections.Generic;
using System.Globalization;

namespace Obrotro.DeliveryServices.Localisation.Interfaces
{
    /// <summary>
    /// A store of localised strings, searched in the order of the cultures given.
    /// </summary>
    public interface ILocalisedResourceProvider
    {
        bool TryGetString(IEnumerable<CultureInfo> cultures, string key, out string localisedString);
    }
}
