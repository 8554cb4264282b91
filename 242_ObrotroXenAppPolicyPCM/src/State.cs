using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Serialization;

namespace Obrotro.XenAppPolicy.PCM
{
    /// <summary>
    /// This enum clearly defines three states in which a configurable setting may exist.
    /// Remember to always use the name State for a setting of type State.
    /// Also, the value NotConfigured must always be equal to 0
    /// The status of a setting must be serialized using TypeConverters.State and NamingConventions.State ! (for all Policy Settings 
    /// in PcmDataContractSerializationSettings.cs) because the need of the comparison while executing. 
    /// </summary>
    [TypeConverter(typeof(EnumConverter)), SerializingAs(NamingConventions.State)]
    public enum State
    {
        /// <summary>
        /// A setting which state is NotConfigured will not be applied and its configuration will neither
        /// be read nor save.
        /// </summary>
        NotConfigured = 0,

        /// <summary>
        /// A setting which has its status equal to Enabled will be applied if used in a policy as
        /// a policy setting, as a filter or as a loopback processing mode.
        /// </summary>
        Enabled = 1,

        /// <summary>
        /// A setting which has its status equal to Diasbled will be applied if used in a policy as
        /// a policy setting, as a filter or as a loopback processing mode.
        /// </summary>
        Disabled = 2,
    }
}
