using System;
using System.Collections.Generic;

namespace com.obrotro.wing.core.simpleaggregator
{
    /// <summary>
    /// The caller supplies how a single provider is queried; the cursor decides which providers are
    /// visited.
    /// </summary>
    public interface IFarmCursor
    {
        IEnumerable<EnumerationResultEx> GetResults(Func<IProvider, EnumerationResultEx> farmQuerier);
    }
}
