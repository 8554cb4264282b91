/*
 * Chooses which farms farmQuerier runs against and in what order, yielding its results.
 */
using System;
using System.Collections.Generic;
using PublicAPI.coreapi;

namespace com.obrotro.wing.core.simpleaggregator
{
    public interface IFarmCursor
    {
        IEnumerable<EnumerationResultEx> GetResults(Func<IProvider, EnumerationResultEx> farmQuerier);
    }
}
