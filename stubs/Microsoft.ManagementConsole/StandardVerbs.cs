// Stand-in for the management console host: the console's standard verbs that a node enables.
using System;

namespace Microsoft.ManagementConsole
{
    [Flags]
    public enum StandardVerbs
    {
        None = 0,
        Refresh = 0x10,
        Print = 0x20,
    }
}
