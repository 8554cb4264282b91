/*
 * Represents a named property with a list of string values, serialized as a propertyId attribute
 * plus one repeated value element per item. Equality is by value: two instances match when their
 * names are equal and their lists hold equal items in the same order, and the hash code is built
 * to agree with that. Clone builds a new instance from the name and the list passed through
 * CloneList.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class PropertyDto : ICloneable
    {
        private const string ValueElement = "value";
        private const string NameAttribute = "propertyId";

        [XmlAttribute(NameAttribute)]
        public string Name { get; set; }

        [XmlElement(ElementName = ValueElement)]
        public List<string> Values { get; set; }

        public object Clone()
        {
            return new PropertyDto
            {
                Name = Name,
                Values = Values.CloneList()
            };
        }

        /// <summary>
        /// The order of values matters, so ["a","b"] and ["b","a"] are not equal, and a null list
        /// equals only another null list.
        /// </summary>
        public bool Equals(PropertyDto other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return EqualsOrBothNull(other.Name, Name) && CollectionEquals(other.Values, Values);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Because this check requires the exact type, an instance of a subclass never equals a
            // PropertyDto through this overload.
            if (obj.GetType() != typeof(PropertyDto))
            {
                return false;
            }
            return Equals((PropertyDto)obj);
        }

        private static bool EqualsOrBothNull(object obj1, object obj2)
        {
            if (obj1 == null && obj2 == null)
            {
                return true;
            }
            else if (obj1 == null || obj2 == null)
            {
                return false;
            }

            return Equals(obj1, obj2);
        }

        /// <summary>
        /// Compares the counts first and then walks both lists by index, returning false at the
        /// first mismatch; for example, lists of 2 and 3 items fail on the count alone, without any
        /// item being compared.
        /// </summary>
        private static bool CollectionEquals<T>(IList<T> collection1, IList<T> collection2)
        {
            if (collection1 == null && collection2 == null)
            {
                return true;
            }
            else if (collection1 == null || collection2 == null)
            {
                return false;
            }

            int count1 = collection1.Count;
            int count2 = collection2.Count;

            if (count1 != count2)
            {
                return false;
            }

            for (int i = 0; i < count1; i++)
            {
                if (!collection1[i].Equals(collection2[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Hashes the name and the list items in order, so two equal properties with separate but
        /// matching lists hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int valuesHash = 0;
                if (Values != null)
                {
                    foreach (string value in Values)
                    {
                        // For Values ["a","b"] this gives (hash("a") * 397) ^ hash("b"), because
                        // the starting value 0 times 397 is 0; unchecked lets the multiplication
                        // wrap around.
                        valuesHash = (valuesHash * 397) ^ (value != null ? value.GetHashCode() : 0);
                    }
                }
                return ((Name != null ? Name.GetHashCode() : 0) * 397) ^ valuesHash;
            }
        }
    }
}
