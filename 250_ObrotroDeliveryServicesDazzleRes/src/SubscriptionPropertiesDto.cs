using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    /// <summary>
    /// Unlike the other DTOs, each property sits directly under data here, so this class can stand
    /// as the data element itself.
    /// </summary>
    [Serializable]
    [XmlRoot("data", Namespace = "http://obrotro.com/delivery-services/2-0/subscriptions")]
    public class SubscriptionPropertiesDto
    {
        [XmlElement("property")]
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

        /// <summary>
        /// Keys are compared case-sensitively here, so "A" and "a" both pass. SubscriptionUpdateDto
        /// instead rejects such keys as duplicates.
        /// </summary>
        public bool IsValid()
        {
            if (Properties != null)
            {
                // Keeping track of the property keys added so far
                var properties = new Dictionary<string, bool>(StringComparer.Ordinal);

                foreach (var subscriptionPropertyDto in Properties)
                {
                    // A Property is invalid if the key or values are null
                    // or
                    // A Property is invalid if there is already a property with that given key
                    if (subscriptionPropertyDto.PropertyKey == null || subscriptionPropertyDto.Values == null
                        || subscriptionPropertyDto.Values.Contains(null) || properties.ContainsKey(subscriptionPropertyDto.PropertyKey))
                        return false;

                    // The bool value is never read; the dictionary only acts as a set of keys seen
                    // so far.
                    properties.Add(subscriptionPropertyDto.PropertyKey, false);
                }
            }
            return true;
        }
    }
}
