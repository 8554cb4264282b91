using System.Collections.Generic;

namespace Obrotro.GroupPolicy.Gui
{
    /// <summary>
    /// The resources (strings, images) that the host console hands to the views, by name.
    /// </summary>
    public class HostResources
    {
        private readonly IDictionary<string, object> _resources;

        public HostResources(IDictionary<string, object> resources)
        {
            _resources = resources ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// The resource of that name, or null when the host has none.
        /// </summary>
        public object this[string name]
        {
            get
            {
                object value;
                return _resources.TryGetValue(name, out value) ? value : null;
            }
        }
    }
}
