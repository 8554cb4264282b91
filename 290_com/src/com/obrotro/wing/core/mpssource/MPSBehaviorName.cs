using System;

namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// class contains constants for various MPS protocol behaviors.
    /// </summary>
    public static class MPSBehaviorName
    {
        /// <summary>
        /// Behavior keys share the "Obrotro.MPS." form of attribute names but are looked up
        /// separately through getBehavior and setBehavior.
        /// </summary>
        public static readonly String LAUNCH = "Obrotro.MPS.Launch";

        public static readonly String SESSION_CONTROL = "Obrotro.MPS.SessionControl";

        public static readonly String DESKTOP_CONTROL = "Obrotro.MPS.DesktopControl";

        public static readonly String WORKFLOW = "Obrotro.MPS.Workflow";
    }
}
