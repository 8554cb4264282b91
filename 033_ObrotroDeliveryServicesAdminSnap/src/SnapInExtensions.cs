/*
 * Reads and sets console state on an MMC snap-in by casting it to AdminConsoleSnapIn; when the
 * cast fails, the getters fall back to fixed answers (false for PowerShell and side-by-side, true
 * for enabled) and the setter does nothing.
 */
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.SnapIn
{
    public static class SnapInExtensions
    {
        #region methods

        #region Management Console methods

        public static bool GetCanUsePowerShell(this NamespaceSnapInBase snapIn)
        {
            var adminConsoleSnapIn = snapIn as AdminConsoleSnapIn;

            // PowerShell counts as usable only when both PowerShell and signing-block verification
            // are available.
            return adminConsoleSnapIn != null &&
                (adminConsoleSnapIn.CanUsePowerShell &&
                adminConsoleSnapIn.CanVerifySigningBlock);
        }

        public static bool GetIsEnabled(this NamespaceSnapInBase snapIn)
        {
            var adminConsoleSnapIn = snapIn as AdminConsoleSnapIn;

            // Any other snap-in type counts as enabled, so callers still go on to set up child
            // nodes.
            return adminConsoleSnapIn == null || adminConsoleSnapIn.IsEnabled;
        }

        internal static void SetIsEnabled(this NamespaceSnapInBase snapIn, bool isEnabled)
        {
            var adminConsoleSnapIn = snapIn as AdminConsoleSnapIn;

            if (adminConsoleSnapIn != null)
            {
                adminConsoleSnapIn.IsEnabled = isEnabled;
            }
        }

        public static bool GetIsRalveVanSideBySideDeployment(this NamespaceSnapInBase snapIn)
        {
            var adminConsoleSnapIn = snapIn as AdminConsoleSnapIn;

            return adminConsoleSnapIn != null && adminConsoleSnapIn.IsRalveVanSideBySideDeployment;
        }
        #endregion

        #endregion
    }
}
