namespace Obrotro.DeliveryServices.Install.ServerSetup.Core
{
    /// <summary>
    /// Values are explicit, and zero is the default for an unset field.
    /// </summary>
    public enum InstallMode
    {
        NotSpecified = 0,
        Express = 1,
        RoleBased = 2,
        Resumed = 3,
        SingleUpgrade = 4,
        Uninstall = 5,
        UninstallRoles = 6,
        Configure = 7,
        // The name another version of the screens uses for the mode above.
        ManageServer = RoleBased
    }
}
