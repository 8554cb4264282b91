/*
 * Holds the category name and the per-operation counter names, which the counter classes and the
 * installer must share exactly.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters
{
    public class PerformanceCounterConstants
    {
        /// <summary>
        /// The installer also uses this as the category help text.
        /// </summary>
        public const string Category = "Obrotro Resources Common";

        public const string FindAllResourcesCounterName = "Find all resources";

        public const string FindResourceByIdCounterName = "Find resource by id";

        public const string IcaLaunchCounterName = "ICA Launch";

        public const string RadeLaunchCounterName = "Rade Launch";

        public const string FindSessionByIdCounterName = "Find session by id";
    }
}
