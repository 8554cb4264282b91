using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    /// <summary>
    /// A configuration object that flattens itself into name-value strings.
    /// </summary>
    public interface IDictionaryProvider
    {
        IDictionary<String, String> ToDictionary();
    }
}
