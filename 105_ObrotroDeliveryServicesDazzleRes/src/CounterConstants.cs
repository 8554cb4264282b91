/*
 * Holds the category name and counter names shared by the counter classes and the installer; each
 * counter class passes one of these both to its base and to its creation data.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Web.PerformanceCounters
{
    public static class CounterConstants
    {
        /// <summary>
        /// Changing a value here changes what the installer registers and what the counter classes
        /// use, so both stay in step.
        /// </summary>
        public const string Category = "Obrotro Dazzle Resources Controller";

        public const string ListBodyCounter = "List Whole Body";
        public const string ListWithoutAutoProvisionBodyCounter = "ListWithoutAutoProvision Whole Body";
        public const string ListConvertResources = "List Convert Resources";
        public const string ListGenerateAtomFeed = "List Generate Atom Feed";

        public const string UpdateResourcesImageCacheCounter = "Update Resources Image Cache";
        public const string ResourceImageCounter = "Image Response Whole Body";
        public const string ListSessionsBodyCounter = "List Sessions Whole Body";
    }
}
