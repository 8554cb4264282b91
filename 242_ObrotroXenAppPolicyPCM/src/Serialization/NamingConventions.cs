namespace Obrotro.GroupPolicy.Utilities.Serialization
{
    /// <summary>
    /// The names under which a policy setting's state is serialized, so that a stored state can
    /// be compared with the enum value it came from.
    /// </summary>
    public enum NamingConventions
    {
        /// <summary>
        /// A state of the State kind (NotConfigured, Enabled, Disabled).
        /// </summary>
        State,

        /// <summary>
        /// A state of the StateDefault kind (NotConfigured, Enabled, UseDefault).
        /// </summary>
        StateDefault
    }
}
