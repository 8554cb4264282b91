using System;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    /// <summary>
    /// A configuration collection that flattens itself into a list of strings.
    /// </summary>
    public interface IDictionaryArrayProvider
    {
        String[] ToArray();
    }
}
