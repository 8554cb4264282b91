namespace Obrotro.GroupPolicy.Schema.GpoDescriptors
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// IDescriptor interface.
    /// </summary>
    public interface IDescriptor
    {
        /// <summary>
        /// Gets Machine Policy or null if not supported.
        /// </summary>
        /// <returns>Machine Policy</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This is a method call that should be on machine but runtime doesn't support methods or parameters for just this method mixed with properties. This allows arguments to be passed to be done only at processing time where properties only get called once at load time.")]
        object GetMachineGpo();

        /// <summary>
        /// Gets Machine Type or null if not supported.
        /// </summary>
        /// <returns>Machine Type.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This is a method call that should be on machine but runtime doesn't support methods or parameters for just this method mixed with properties. This allows arguments to be passed to be done only at processing time where properties only get called once at load time.")]
        object GetMachineType();

        /// <summary>
        /// Gets User Policy or null if not supported.
        /// </summary>
        /// <returns>User Policy.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This is a method call that should be on user but runtime doesn't support methods or parameters for just this method mixed with properties. This allows arguments to be passed to be done only at processing time where properties only get called once at load time.")]
        object GetUserGpo();

        /// <summary>
        /// Gets User Type or null if not supported.
        /// </summary>
        /// <returns>User Type.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This is a method call that should be on user but runtime doesn't support methods or parameters for just this method mixed with properties. This allows arguments to be passed to be done only at processing time where properties only get called once at load time.")]
        object GetUserType();
    }
}
