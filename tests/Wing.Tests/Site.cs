/*
 * Gives the WING providers a fixed environment for tests: a constant requesting application name,
 * no resources or configuration values, and application attributes held in memory per instance.
 */
using System.Collections.Generic;
using System.IO;
using com.obrotro.wing;

namespace Wing.Tests
{
    /// <summary>
    /// The static environment that the store hands the WING providers: the requesting
    /// application and the application-wide attributes.
    /// </summary>
    public sealed class Site : StaticEnvironmentAdaptor
    {
        private readonly Dictionary<string, object> attributes = new Dictionary<string, object>();

        public string RequestingApplication { get { return "Wing.Tests"; } }

        public string[] listResourcePath(string root, string path) { return new string[0]; }

        public Stream getResourceStream(string root, string path) { return null; }

        public string getConfigurationValue(string key) { return null; }

        public object getApplicationAttribute(string name)
        {
            object value;
            // An unset name reads back as null rather than throwing, as the dictionary indexer
            // would.
            return attributes.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// Setting a name again replaces its earlier value.
        /// </summary>
        public void setApplicationAttribute(string name, object value) { attributes[name] = value; }
    }
}
