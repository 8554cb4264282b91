/*
 * Holds a subscription's key/value-list properties and keeps their keys unique. Every constructor
 * assigns through the Properties setter, which rejects null and duplicate keys. AddProperty
 * replaces an entry by removing any entry with the same key before it appends. ToDictionary turns
 * the list into a key-to-values map. The copy constructor clones each property, while the other
 * constructors keep the caller's property objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public class SubscriptionProperties
    {
        /// <summary>
        /// Only assigned through the Properties setter, so after construction it is never null.
        /// </summary>
        private List<SubscriptionProperty> properties;

        public SubscriptionProperties()
        {
            Properties = new List<SubscriptionProperty>();
        }

        public SubscriptionProperties(SubscriptionProperties original)
        {
            if (original == null)
                throw new ArgumentNullException("original");

            // Deep copy through SubscriptionProperty.Clone, so later edits to one object's value
            // lists leave the original untouched.
            Properties = CloneProperties(original);
        }

        public SubscriptionProperties(IEnumerable<SubscriptionProperty> properties)
        {
            if (properties == null)
                throw new ArgumentNullException("properties");

            // ToList builds a new list, but the SubscriptionProperty objects inside it are still
            // the caller's.
            Properties = properties.ToList();
        }

        public SubscriptionProperties(Dictionary<string, List<string>> properties)
        {
            if (properties == null)
                throw new ArgumentNullException("properties");

            // Each list goes through the Values setter, so a null list or a null entry throws
            // ArgumentOutOfRangeException; the lists themselves are not copied.
            Properties = properties.Select(property => new SubscriptionProperty
                {
                    Key = property.Key,
                    Values = property.Value
                }).ToList();
        }

        [XmlElement("property")]
        public List<SubscriptionProperty> Properties
        {
            get
            {
                // Returns the stored list itself, not a copy, so items added through it do not
                // pass the setter's duplicate check.
                return properties;
            }
            set
            {
                if (value == null) 
                    throw new ArgumentNullException("value");

                // Keys are grouped by default string equality, so "Color" and "color" count as
                // distinct; keys a, b, a, b, a give the message "[a, b]".
                var keys = FindDuplicates(value.Select(v => v.Key));
                if (keys.Count > 0)
                {
                    string errorStr = "[" + string.Join(", ", keys.ToArray()) + "]";
                    throw new ArgumentException(errorStr, "value");
                }
                
                properties = value;
            }
        }

        public void AddProperty(SubscriptionProperty property)
        {
            if (property == null)
                throw new ArgumentNullException("property");

            // delete previous to enable updating
            RemoveProperty(property.Key);

            // Appended at the end, so an updated key moves to the last position.
            properties.Add(property);
        }

        public void AddProperties(IEnumerable<SubscriptionProperty> newProperties)
        {
            if (newProperties == null)
                throw new ArgumentNullException("newProperties");

            foreach (var property in newProperties)
            {
                AddProperty(property);
            }
        }

        public void RemoveProperty(string key)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            // Ordinal matching removes every entry with this key; a key that is absent is not an
            // error.
            properties.RemoveAll(prop => prop.Key.Equals(key, StringComparison.Ordinal));
        }

        public Dictionary<string, List<string>> ToDictionary()
        {
            var result = new Dictionary<string, List<string>>();
            foreach (var prop in Properties ?? new List<SubscriptionProperty>())
            {
                if (result.ContainsKey(prop.Key))
                {
                    // When a key repeats, the later entry overwrites the earlier one.
                    result[prop.Key] = prop.Values ?? new List<string>();
                }
                else
                {
                    // Null Values, as on a property whose Values was never set, become an empty
                    // list.
                    result.Add(prop.Key, prop.Values ?? new List<string>());
                }
            }

            return result;
        }

        private static List<T> FindDuplicates<T>(IEnumerable<T> values)
        {
            // Yields each value that occurs more than once, listed once, in order of first
            // appearance.
            return (from v in values ?? new List<T>()
                    group v by v
                    into @group
                    where @group.Count() > 1
                    select @group.Key).ToList();
        }

        private static List<SubscriptionProperty> CloneProperties(SubscriptionProperties original)
        {
            if (original.properties != null)
            {
                // The cast is needed because Clone returns object.
                return original.properties
                    .Select(property => (SubscriptionProperty) property.Clone())
                    .ToList();
            }

            return null;
        }
    }
}
