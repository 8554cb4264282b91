using System;
using System.Linq;

namespace com.obrotro.wi.config
{
    /// <summary>
    /// A client that the site deploys to launch resources, named as in the LaunchClients setting.
    /// </summary>
    public sealed class MPSClientType
    {
        public static readonly MPSClientType LOCAL_ICA = new MPSClientType(ConfigurationKeys.LaunchClients_ICALocal);
        public static readonly MPSClientType JAVA_ICA = new MPSClientType(ConfigurationKeys.LaunchClients_ICAJava);
        public static readonly MPSClientType EMBEDDED_RDP = new MPSClientType(ConfigurationKeys.LaunchClients_RDPEmbedded);

        private static readonly MPSClientType[] AllInstances = { LOCAL_ICA, JAVA_ICA, EMBEDDED_RDP };

        private readonly string name;

        private MPSClientType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// The client of that name, in any case, or null.
        /// </summary>
        public static MPSClientType fromString(string str)
        {
            return AllInstances.FirstOrDefault(type => type.name.Equals(str, StringComparison.OrdinalIgnoreCase));
        }
    }
}
