/*
 * Builds MPS namespace prefixes by appending a suffix to NamespacePrefix.MPS during type
 * initialization. Because they are static readonly rather than const, they pick up that value at
 * run time.
 */
using System;

namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// Constants for Namespaces representing attribute that starts with Obrotro.MPS
    /// </summary>
    public static class MPSNamespacePrefix
    {

        public static readonly String APP = NamespacePrefix.MPS + "App";

        public static readonly String DOC = NamespacePrefix.MPS + "Doc";

        public static readonly String SESSION = NamespacePrefix.MPS + "Session";

        public static readonly String CURRENT_SESSIONS = NamespacePrefix.MPS + "CurrentSessions";

        public static readonly String DESKTOP = NamespacePrefix.MPS + "Desktop";
    }
}
