/*
 * Categories for log entries. Near-synonyms such as Warning and Warn still have distinct values.
 */
namespace Obrotro.Velbelia.Common
{
    public enum LogCategory
    {
        Debug,
        Error,
        Warning,
        Information,
        ExtensionError,
        EventInfo,
        FlowControl,
        General,
        Info,
        Installer,
        Log,
        Status,
        Trace,
        Verbose,
        Warn
    }
}
