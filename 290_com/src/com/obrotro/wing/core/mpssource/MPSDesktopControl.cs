using System;
using com.obrotro.wing;

namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// Provides operations for mpsdesktop resources related to power off and assignment.
    /// </summary>
    public interface MPSDesktopControl : Behavior
    {
        /// <summary>
        /// Power-off and assignment apply to desktop resources; DesktopCanPowerOff on the resource
        /// marks which ones allow power-off.
        /// </summary>
        void powerOff(Context env);

        /// <summary>
        /// Returns the assignment result as a string.
        /// </summary>
        String assign(Context env);
    }
}
