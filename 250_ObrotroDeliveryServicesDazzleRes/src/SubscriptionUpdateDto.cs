/*
 * Request body for changing a subscription. It has updateType and updateDataMode attributes, a
 * data list of properties, and optional clientName and clientAddress elements. As an
 * IClientParameters it reports no device id. IsValid accepts a missing property list; otherwise it
 * requires every key to be non-empty and unique regardless of case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [XmlRoot("subscriptionupdate", Namespace = "http://obrotro.com/delivery-services/2-0/subscriptions")]
    public class SubscriptionUpdateDto : IClientParameters
    {
        private const string RootElement = "subscriptionupdate";

        /// <summary>
        /// Non-nullable enum attributes are always written. Unset values are Subscribe and Merge,
        /// the first member of each enum.
        /// </summary>
        [XmlAttribute("updateType")]
        public SubscriptionUpdateTypeDto UpdateType { get; set; }

        [XmlAttribute("updateDataMode")]
        public DataUpdateModeDto UpdateDataMode { get; set; }

        [XmlArrayItem("property")]
        [XmlArray("data", Order = 1)]
        public List<SubscriptionPropertyDto> Properties { get; set; }

        [XmlIgnore]
        public bool ShouldSerializeProperties
        {
            get
            {
                if (Properties != null)
                    return true;

                return false;
            }
        }

        [XmlElement(ElementName = "clientName", Order = 2)]
        public string ClientName { get; set; }

        /// <summary>
        /// XmlSerializer follows this XxxSpecified pattern, so clientName is written only when
        /// ClientName is non-null. ClientAddressSpecified works the same way.
        /// </summary>
        [XmlIgnore]
        public bool ClientNameSpecified
        {
            get
            {
                if (ClientName != null)
                    return true;

                return false;
            }
        }

        [XmlElement(ElementName = "clientAddress", Order = 3)]
        public string ClientAddress { get; set; }

        [XmlIgnore]
        public bool ClientAddressSpecified
        {
            get
            {
                if (ClientAddress != null)
                    return true;

                return false;
            }
        }

        [XmlIgnore]
        public string DeviceId { get { return null; } }


        public bool IsValid()
        {
            return HasValidProperties();
        }

        private static bool HasDuplicates<T>(IEnumerable<T> values)
        {
            // Groups equal values with the default comparer. An empty sequence has no groups, so
            // it has no duplicates.
            return (values.GroupBy(entry => entry).Any(group => group.Count() > 1));
        }

        /// <summary>
        /// The &amp;&amp; runs the empty-key check first, so ToUpperInvariant is reached only when
        /// every key is non-null. Example: keys Color and COLOR both become COLOR, form one group
        /// of two, and fail. SubscriptionPropertiesDto.IsValid compares keys ordinally and would
        /// accept them.
        /// </summary>
        private bool HasValidProperties()
        {
            if (this.Properties == null)
                // This means that no properties were added, so this check should return true
                // since no duplicate names were found
                return true;

            // Check to verify that each entry has a name\key specified
            return !(this.Properties.Any(prop => String.IsNullOrEmpty(prop.PropertyKey)))
                   // Check to see that there are no duplicates
                   && !HasDuplicates(
                       this.Properties.Select(property => property.PropertyKey.ToUpperInvariant()));
        }
    }
}
