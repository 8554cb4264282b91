using System;

namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// Type names match the NamespacePrefix.MPS suffixes in MPSNamespacePrefix: App, Doc, Session,
    /// CurrentSessions and Desktop. These are const, so a change needs every assembly that uses
    /// them rebuilt.
    /// </summary>
    public static class MPSResourceType
    {
        /// <summary>
        /// MPS resource type for application
        /// </summary>
        public const String APPLICATION = "Obrotro.MPS.Application";

        /// <summary>
        /// MPS resource type for document
        /// </summary>
        public const String DOCUMENT = "Obrotro.MPS.Document";

        /// <summary>
        /// MPS resource type for session
        /// </summary>
        public const String SESSION = "Obrotro.MPS.Session";

        /// <summary>
        /// MPS resource type for current sessions
        /// </summary>
        public const String CURRENT_SESSIONS = "Obrotro.MPS.CurrentSessions";

        /// <summary>
        /// MPS resource type for desktop
        /// </summary>
        public const String DESKTOP = "Obrotro.MPS.Desktop";
    }

}
