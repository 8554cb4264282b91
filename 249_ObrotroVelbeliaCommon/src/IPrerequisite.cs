namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// How a missing prerequisite is handled.
    /// </summary>
    public enum PrerequisiteType
    {
        /// <summary>
        /// Can be automatically deployed in immaculate dependency ordering
        /// </summary>
        AutoDeploy,

        /// <summary>
        /// Silently ignored but user is informed when installation has completed or suspended
        /// </summary>
        Inform,

        /// <summary>
        /// User is informed to install and install is suspended
        /// </summary>
        UserTask,
        Auto,
        Deployed,
        EjectMediaDevice,
        Ignore,
        Install,
        NeedManualIntervention,
        Reboot,
        RebootRequired,
        RunScriptRequired,
        Unknown,
        UpdateRequired,
        Warning
    }

    /// <summary>
    /// A package that must be present before the product is installed.
    /// </summary>
    public interface IPrerequisite : IPackage
    {
        /// <summary>
        /// Gets a value indicating whether [must inform user].
        /// some prerequesites will have MustInformUser true 
        /// as they cannot be found near the authored product
        /// </summary>
        /// <value><c>true</c> if [must inform user]; otherwise, <c>false</c>.</value>
        bool MustInformUser { get; }

        /// <summary>
        /// Gets the state of the install that requires.
        /// States: AutoDeploy, Inform, UserTask
        /// </summary>
        /// <value>The state of the install that requires.</value>
        PrerequisiteType RequiredAction { get; }
    }
}
