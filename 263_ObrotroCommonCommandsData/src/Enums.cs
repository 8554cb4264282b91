/*
 * Declares the enumerations for icon kinds, configuration-log tasks and items, trace levels and
 * data types, and trace session state.
 */
using System;

namespace Obrotro.Common.Commands.Data
{
    public enum ApplicationIconType
    {
        Unknown = 0,
        ServerInstalled = 1,
        ServerDesktop = 2,
        Content = 3,
        StreamedToServer = 4,
        StreamedToClient = 5,
        StreamedToClientOrInstalled = 6,
        StreamedToClientOrStreamedToServer = 7
    }

    public enum LogTaskType
    {
        None = 0,
        /// <summary>
        /// Members after None take implicit values, so Created is 1, Modified 2, Removed 3 and
        /// Cleared 4.
        /// </summary>
        Created, 
        Modified,
        Removed,
        Cleared
    }

    public enum LogItemType
    {
        /// <summary>
        /// Because None is -1, an unset LogItemType field holds 0, which is Application, not None.
        /// </summary>
        None = -1,
        Application = 0,
        Farm = 4,
        FileAssociation = 5,
        Folder = 6,
        Server = 9,
        ServerGroup = 10,
        User = 11,
        Policy = 12,
        LoadManager = 14,
        PrinterDriver = 17,
        Database = 18,
        Zone = 19,
        ConfigurationLog = 99
    }

    [FlagsAttribute]
    public enum TraceDataLevels
    {
        /// <summary>
        /// Critical is zero, so it is the value with no bits set rather than a bit that combines
        /// with the others.
        /// </summary>
        Critical = 0,
        Standard = 1,
        Detail = 4,
        All = 16
    }

    [FlagsAttribute]
    public enum TraceDataTypes
    {
        /// <summary>
        /// Each member is a distinct bit, so Errors | Information is 3.
        /// </summary>
        Errors = 1,
        Information = 2,
        ModuleSettings = 4,
        EntriesExits = 8
    }

    public enum TraceSessionState
    {
        Running = 0,
        Complete = 1,
        CopyPending = 2
    }
}
