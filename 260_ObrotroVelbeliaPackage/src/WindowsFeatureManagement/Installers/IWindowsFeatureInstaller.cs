/*
 * Contract for installing a batch of Windows Feature prerequisites and returning one result for
 * it.
 */
using System.Collections.Generic;

namespace Obrotro.Velbelia.Package.WindowsFeatureManagement.Installers
{
    public interface IWindowsFeatureInstaller
    {
        WindowsFeatureResult Install(IEnumerable<WindowsFeaturePrerequisite> prerequisites);
    }
}
