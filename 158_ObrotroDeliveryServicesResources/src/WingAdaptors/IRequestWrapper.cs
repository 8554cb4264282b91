namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    using System.Collections.Generic;
    using com.obrotro.wing.core;

    /// <summary>
    /// Contract for the current request's context. RADESessionUrl is null outside a gateway
    /// context, so callers must handle null. The two farm-name lookups take the aggregation group
    /// the user logged into and return farm names, with the primary-name list kept separate from
    /// the full list.
    /// </summary>
    public interface IRequestWrapper
    {
        /// <summary>
        /// Gets the StoreFront's Provider.
        /// </summary>
        IProvider Engine { get; }

        /// <summary>
        /// Gets a value indicating whether the client connected to the receiver via a smartcard connection.
        /// </summary>
        bool IsSmartcard { get; }

        /// <summary>
        /// Gets a value indicating whether the client connected to the receiver via a passthrough connection.
        /// </summary>
        bool IsPassthrough { get; }

        /// <summary>
        /// Gets the StoreFront's WING Context.
        /// </summary>
        Context Context { get; }

        /// <summary>
        /// Gets the RADE Session URL if in Obrotro Gateway context; else, null value.
        /// </summary>
        string RADESessionUrl { get; }

        /// <summary>
        /// Retrieves list of aggregation group farm naems.
        /// </summary>
        /// <param name="aggregationGroup">Aggregation group the user has logged into.</param>
        /// <returns>List of farm names.</returns>
        List<string> GetAggregationFarmNames(string aggregationGroup);

        /// <summary>
        /// Retrieves list of aggregation group primary farm names.
        /// </summary>
        /// <param name="aggregationGroup">Aggregation group the user has logged into.</param>
        /// <returns>list of farmName.</returns>
        List<string> GetAggregationPrimaryFarmNames(string aggregationGroup);
    }
}
