/*
 * One named property of a subscription: a non-empty key, serialized as the "key" XML attribute,
 * and a list of non-null strings, serialized as repeated "value" elements. Clone gives a copy with
 * its own list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    [Serializable]
    public class SubscriptionProperty : ICloneable
    {
        private const string KeyAttribute = "key";
        private const string ValueElement = "value";

        private string key;
        private List<string> values;

        [XmlAttribute(KeyAttribute)]
        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                // Empty is rejected the same way as null; in both cases the exception is
                // ArgumentNullException with the parameter name "value".
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException(ValueElement);

                key = value;
            }
        }

        [XmlElement(ValueElement)]
        public List<string> Values
        {
            get
            {
                return values;
            }

            set
            {
                // A single null string inside the list rejects the whole assignment.
                if (value == null || value.Any(v => v == null))
                    throw new ArgumentOutOfRangeException(ValueElement);

                values = value;
            }
        }

        public object Clone()
        {
            // The values field is set directly, bypassing its checks, so a property whose Values
            // was never set clones with null Values. Key goes through its setter, so cloning a
            // property that has no key throws.
            return new SubscriptionProperty
            {
                Key = Key,
                values = Values == null ? null : new List<string>(Values)
            };
        }
    }
}
