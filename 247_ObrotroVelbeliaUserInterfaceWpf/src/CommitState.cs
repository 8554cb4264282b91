namespace Obrotro.Velbelia.UserInterface.Wpf
{
    /// <summary>
    /// Identifies the possible states of the installation process
    /// </summary>
    public enum CommitState
    {
        /// <summary>
        /// MainWindow asks for confirmation on close only in NotStarted and Installing.
        /// </summary>
        NotStarted,
        Installing,
        Success,
        Failure
    };

    /// <summary>
    /// Identifies supported mode 
    /// </summary>
    public enum CommitMode
    {
        NotSpecified,
        Install,
        /// <summary>
        /// ProgressItemModel shows NotInstalled packages as uninstalled in this mode.
        /// </summary>
        Uninstall,
        Upgrade
    }

}
