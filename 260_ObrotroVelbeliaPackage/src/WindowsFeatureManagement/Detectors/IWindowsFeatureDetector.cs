/*
 * Contract for re-detecting the state of a batch of Windows Feature prerequisites.
 */
using System.Collections.Generic;

namespace Obrotro.Velbelia.Package.WindowsFeatureManagement.Detectors
{
    public interface IWindowsFeatureDetector
    {
        void Refresh(IEnumerable<WindowsFeaturePrerequisite> prerequisites);
    }
}
