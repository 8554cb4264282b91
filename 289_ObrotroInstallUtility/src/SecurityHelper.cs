/*
 * Stores "Yes" or "No" under IsAdministrator, depending on whether the current Windows identity is
 * in the built-in Administrators role.
 */
using System.Security.Principal;

using Obrotro.Velbelia.Common;

namespace Obrotro.Install.Utility
{
    public class SecurityHelper
    {
        private const string adminProperty = "IsAdministrator";
        private const string trueValue = "Yes";
        private const string falseValue = "No";

        public static void GetIsAdministrator(IVelbeliaEngine engine)
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            // This checks the process token, so under UAC an administrator account running
            // unelevated usually gets false.
            bool result = principal.IsInRole(WindowsBuiltInRole.Administrator);
            if (result)
            {
                engine.PropertyStore[adminProperty] = trueValue;
            }
            else
            {
                engine.PropertyStore[adminProperty] = falseValue;
            }
        }
    }
}
