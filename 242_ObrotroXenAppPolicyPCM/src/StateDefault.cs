using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Serialization;

namespace Obrotro.XenAppPolicy.PCM
{
    /// <summary>
    /// This enum clearly defines three states in which a configurable setting may exist.
    /// Remember to always use the name StateDefault for a setting of type StateDefault.
    /// Also, the value NotConfigured must always be equal to 0
    /// The status of a setting must be serialized using TypeConverters.StateDefault and NamingConventions.StateDefault ! (for all Policy Settings 
    /// in PcmDataContractSerializationSettings.cs) because the need of the comparison while executing. 
    /// </summary>
    [TypeConverter(typeof(EnumConverter)), SerializingAs(NamingConventions.StateDefault)]
    public enum StateDefault
    {
        /// <summary>
        /// A setting which state is NotConfigured will not be applied and its configuration will neither
        /// be read nor save.
        /// </summary>
        NotConfigured = 0,

        /// <summary>
        /// A setting which has its status equal to Enabled will be applied if used in a policy as a policy setting, as a filter or as a loopback processing mode.
        /// </summary>
        Enabled = 1,

        /// <summary>
        /// A setting which has its status equal to UseDefault will be applied if used in a policy as a policy setting, as a filter or as a loopback processing mode.
        /// </summary>
        UseDefault = 2,
    }
}
