namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    /// <summary>
    /// The names of the parameters that the store hands to the factories of its provider chains.
    /// </summary>
    public static class ProviderChainKeys
    {
        /// <summary>
        /// The user's equivalent farm sets (IEnumerable of EquivalentFarmSetElement), for the aggregator.
        /// </summary>
        public const string EquivalentFarmSetsKey = "Obrotro.DeliveryServices.EquivalentFarmSets";
    }
}
