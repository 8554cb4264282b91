using System;

namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// Represents the MPS session state name
    /// </summary>
    public static class MPSSessionState
    {
        /// <summary>
        /// Active session state
        /// </summary>
        public static readonly String ACTIVE = "Active";

        /// <summary>
        /// Active-Preserve session state
        /// </summary>
        public static readonly String ACTIVEPRESERVE = "Active-Preserve";

        /// <summary>
        /// Disconnected session state
        /// </summary>
        public static readonly String DISCONNECTED = "Disconnected";
    }
}
