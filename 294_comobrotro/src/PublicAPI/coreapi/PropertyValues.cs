using System.Collections.Generic;
using System.Linq;

namespace PublicAPI.coreapi
{
    /// <summary>
    /// Named properties of a resource, each with its list of values.
    /// </summary>
    public class PropertyValues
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
    }
}
