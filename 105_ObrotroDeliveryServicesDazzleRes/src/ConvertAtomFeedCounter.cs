/*
 * Defines the timing counter for Atom feed generation in the controller's category; its static
 * method gives the installer creation data under the same constant name.
 */
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.DazzleResources.Web.PerformanceCounters
{
    public class ConvertAtomFeedCounter : AverageRateTotalCounterStopWatch
    {
        /// <summary>
        /// The base gets the category and counter name constants that the installer also registers.
        /// </summary>
        public ConvertAtomFeedCounter()
            : base(CounterConstants.Category, CounterConstants.ListGenerateAtomFeed, true)
        {
        }

        public static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(CounterConstants.ListGenerateAtomFeed);
        }
    }
}
