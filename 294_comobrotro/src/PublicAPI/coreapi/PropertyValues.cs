using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PublicAPI.coreapi
{
    /// <summary>
    /// Named properties of a resource, each with its list of values.
    /// </summary>
    public class PropertyValues : IEnumerable<KeyValuePair<string, List<string>>>
    {
        private readonly Dictionary<string, List<string>> properties;

        public PropertyValues(Dictionary<string, List<string>> properties)
        {
            this.properties = properties.ToDictionary(p => p.Key, p => new List<string>(p.Value));
        }

        /// <summary>
        /// A copy of the properties; changing it leaves these unchanged.
        /// </summary>
        public Dictionary<string, List<string>> ToDictionary()
        {
            return properties.ToDictionary(p => p.Key, p => new List<string>(p.Value));
        }

        public IEnumerable<string> GetPropertyNames()
        {
            return properties.Keys;
        }

        /// <summary>
        /// The values of the named property; none for a name the resource does not have.
        /// </summary>
        public IEnumerable<string> GetPropertyValues(string name)
        {
            List<string> values;
            return properties.TryGetValue(name, out values) ? values : Enumerable.Empty<string>();
        }

        public IEnumerable<KeyValuePair<string, List<string>>> GetProperties(Func<KeyValuePair<string, List<string>>, bool> predicate)
        {
            return properties.Where(predicate);
        }

        public IEnumerator<KeyValuePair<string, List<string>>> GetEnumerator()
        {
            return properties.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
