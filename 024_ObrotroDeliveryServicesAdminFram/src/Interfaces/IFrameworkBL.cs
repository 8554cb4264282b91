namespace Obrotro.DeliveryServices.Admin.Framework.PowerShell.Interfaces
{
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;

    /// <summary>
    /// The admin console's own state that the framework holds: its operation mode, whether it is
    /// enabled, and whether it is deployed side by side with the other product's console.
    /// </summary>
    public interface IFrameworkBL
    {
        OperationMode GetAdminConsoleOperationMode();

        void SetAdminConsoleOperationMode(OperationMode mode);

        void SetAdminConsoleIsEnabled(bool isEnabled);

        void SetIsRalveVanSideBySideDeployment(bool isRalveVanSideBySideDeployment);
    }
}
