using System.Collections.Generic;
using System.Globalization;

namespace Obrotro.DeliveryServices.Localisation.Interfaces
{
    /// <summary>
    /// Creates localisers for a user's cultures or locale names.
    /// </summary>
    public interface ILocaliserFactory
    {
        ILocaliser Create(IEnumerable<CultureInfo> cultures);

        ILocaliser Create(IEnumerable<string> locales);

        ILocaliser Create(string locale);

        ILocaliser Create(CultureInfo culture);
    }
}
