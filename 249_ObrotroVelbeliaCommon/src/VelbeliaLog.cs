using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// A specialized logging object to use in VELBELIA
    /// </summary>
    public sealed class VelbeliaLog : IDisposable
    {
        /// <summary>
        /// The event log source constant.
        /// </summary>
        private const string EventLogSource = "Obrotro Extensible Meta-Installer";

        /// <summary>
        /// The log category for the Windows event log.
        /// </summary>
        private const string EventLogCategory = "WinError";

        /// <summary>
        /// Private instance of the VelbeliaLog.
        /// </summary>
        private static volatile VelbeliaLog _instance;

        /// <summary tag="synchronized">
        /// Private Syncronize Root object 
        /// </summary>
        private static object _syncRoot = new Object();

        /// <summary>
        /// Both default paths are computed once, when the type initializes, so the timestamp in the
        /// file name is fixed from then on. LogPath is compared with these fields to tell whether
        /// it is still a default.
        /// </summary>
        private static readonly string DefaultSystemLogPath = Path.Combine(GetSystemTempPath(), GetLogFileName());
        private static readonly string DefaultUserLogPath = Path.Combine(GetUserTempPath(), GetLogFileName());

        // Log Path
        private string _logPath;

        // Whether the log is kept in the system temp folder.
        private bool _useSystemTemp = false;

        // Whether log mirroring is enabled.
        private bool _useMirroring = false;

        // The helper class for creating and deleting file system links.
        private FileSystemLinkHelper _fileLinker;

        // LogWriter object from Enterprise Library.
        private LogWriter _writer;

        // FlatTextFileListener object from Enterprise Library.
        private FlatFileTraceListener _logFileListener;

        // Main and Default logSource objecting from Enterprise Library.
        private LogSource _mainLogSource;

        // Dictionary of managed thread ids to a boolean indicating whether logging is disabled.
        //
        // This is used to temporarily disable logging on a particular thread.
        private Dictionary<int, bool> _loggingDisabled = new Dictionary<int, bool>();

        /// <summary>
        /// Every file listener created on a path change shares this formatter, so the line layout
        /// stays the same across files.
        /// </summary>
        private TextFormatter _flatFormatter = new TextFormatter("[{timestamp(local)}][{processId}][{severity}] {message}");

        // Flag to detect redundant calls.
        private bool _disposed;

        /// <summary>
        /// The public accessor for the singleton instance of VelbeliaLog.
        /// </summary>
        public static VelbeliaLog Instance
        {
            get
            {
                // Double-checked locking. Because _instance is volatile, a second thread cannot
                // see a partly built object.
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new VelbeliaLog();
                        }
                    }
                }

                return _instance;
            }
        }

        private VelbeliaLog()
        {
            // Used only for event log entries.
            TextFormatter formatter = new TextFormatter("Timestamp: {timestamp(local)}{newline}Category:{category}{newline}Message:{message}{newline}");

            // Logging starts in user temp. UseSystemDefaultPath moves the log only while the path
            // still equals one of the defaults.
            _logPath = DefaultUserLogPath;

            // Create our Main LogSource with the default log file listener enabled  
            _logFileListener = new FlatFileTraceListener(_logPath, _flatFormatter);
            // SourceLevels.All lets every severity reach the file, including Verbose from Debug.
            _mainLogSource = new LogSource("MainLogSource", SourceLevels.All);
            _mainLogSource.Listeners.Add(_logFileListener);

            // Create Event Source for the EventLog
            LogSource eventLogSource = new LogSource("Error", SourceLevels.Warning);
            // Only Warning, Error and Critical entries pass this source into the Windows event
            // log.
            eventLogSource.Listeners.Add(new FormattedEventLogTraceListener(EventLogSource, formatter));

            // Create Empty (Null) Log Source
            LogSource emptyLogSource = new LogSource("Empty");

            // Create Log Sources map
            IDictionary<string, LogSource> logSources = new Dictionary<string, LogSource>();
            // All four LogCategory names route to the same file source.
            logSources.Add("Error", _mainLogSource);
            logSources.Add("Debug", _mainLogSource);
            logSources.Add("Information", _mainLogSource);
            logSources.Add("Warning", _mainLogSource);
            // Every Write also adds this category, so each entry is offered to the event log
            // source, which then filters by severity.
            logSources.Add(EventLogCategory, eventLogSource);


            // Create the LogWriter
            _writer = new LogWriter(
                new List<Microsoft.Practices.EnterpriseLibrary.Logging.Filters.ILogFilter>(),
                logSources,
                emptyLogSource,
                emptyLogSource,
                _mainLogSource,
                "Error",
                true,
                true);
            
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Takes the same lock as Write and the property setters, so disposal cannot interleave
        /// with a write or a path switch.
        /// </summary>
        private void Dispose(bool disposing)
        {
            lock (_syncRoot)
            {
                // Check to see if Dispose has already been called.
                if (!_disposed)
                {
                    // If disposing equals true, dispose all managed
                    // and unmanaged resources.
                    if (disposing)
                    {
                        // Dispose managed resources.
                        if (_writer != null)
                        {
                            // _writer is left null once disposed.
                            _writer.Dispose();
                            _writer = null;
                        }

                        if (_logFileListener != null)
                        {
                            _logFileListener.Dispose();
                        }

                       if (_mainLogSource != null)
                        {
                            _mainLogSource.Dispose();
                        }


                    }

                    // Note disposing has been done.
                    _disposed = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the destination for the created log file. 
        /// </summary>
        public string LogPath
        {
            get
            {
                string path;
                lock (_syncRoot)
                {
                    path = _logPath;
                }

                return path;
            }
            set
            {
                lock (_syncRoot)
                {
                    _logPath = value;
                    // Runs under the lock so a concurrent Write never sees the source between the
                    // old listener's removal and the new one's addition.
                    ChangeLogPath();
                }
            }
        }

        /// <summary>
        /// Switches the log file listener to the current log path.
        /// </summary>
        private void ChangeLogPath()
        {
            // The new listener is built before the old one is removed. The old listener leaves the
            // source here but is not disposed.
            FlatFileTraceListener flatFileTraceListener = new FlatFileTraceListener(_logPath, _flatFormatter);
            _mainLogSource.Listeners.Remove(_logFileListener);
            _mainLogSource.Listeners.Add(flatFileTraceListener);
            _logFileListener = flatFileTraceListener;
        }

        private FileSystemLinkHelper FileLinker
        {
            get
            {
                // Created on first use, only when mirroring or provisioning asks for it.
                if (_fileLinker == null)
                {
                    _fileLinker = new FileSystemLinkHelper();
                }

                return _fileLinker;
            }
        }

        /// <summary>
        /// VelbeliaLog stores log files in the user directory by default.  This method/property causes log files to be created in the system temp folder instead.
        /// Typically used for a system level install or whenever running under SYSTEM user.
        /// </summary>
        /// <remarks>
        /// Writing files to the %WINDIR%\Temp path requires permissions to write to that directory.  Note that normal apps running under a user
        /// will typically use a %TEMP% directory that is in the user's profile (C:\Users\{username}\AppData\Local\Temp) to avoid this issue.
        /// </remarks>
        public bool UseSystemDefaultPath
        {
            get
            {
                bool useSystemDefaultPath;
                lock (_syncRoot)
                {
                    useSystemDefaultPath = _useSystemTemp;
                }
                return useSystemDefaultPath;
            }
            set
            {
                lock (_syncRoot)
                {
                    // Nothing moves unless the flag actually changes. Only a path equal to the
                    // other default is swapped, so a path set through LogPath is kept. Example:
                    // setting true while at DefaultUserLogPath moves the log to
                    // DefaultSystemLogPath.
                    if (Set(ref _useSystemTemp, value))
                    {
                        if (_useSystemTemp &&
                            _logPath.Equals(DefaultUserLogPath, StringComparison.CurrentCultureIgnoreCase))
                        {
                            _logPath = DefaultSystemLogPath;
                            ChangeLogPath();
                        }
                        else if (
                            !_useSystemTemp && _logPath.Equals(DefaultSystemLogPath, StringComparison.CurrentCultureIgnoreCase)
                            )
                        {
                            _logPath = DefaultUserLogPath;
                            ChangeLogPath();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Create a log file in the temp path and in the active log location to allow finding logs located in a different place.
        /// This method only supported before actual log file is created.
        /// </summary>
        /// <remarks>
        /// If the system doesn't support file links, no mirrored file is created.
        /// </remarks>
        public bool UseLogMirroring
        {
            get
            {
                bool useLogMirroring;
                lock (_syncRoot)
                {
                    useLogMirroring = _useMirroring;
                }
                return useLogMirroring;
            }
            set
            {
                string linkFailure = string.Empty, linkPath = string.Empty;
                lock (_syncRoot)
                {
                    if (Set(ref _useMirroring, value))
                    {
                        if (!_useMirroring)
                        {
                            // Turning mirroring off after it was on throws. Setting false while it
                            // is already false changes nothing, because Set returns false.
                            throw new InvalidOperationException("VelbeliaLog does not currently support reverting log mirroring.");
                        }

                        // A link is made only for the system default path. Mirroring a log that is
                        // already in user temp would map it onto its own path.
                        if (_logPath.Equals(DefaultSystemLogPath, StringComparison.CurrentCultureIgnoreCase) && FileLinker.IsSupported)
                        {
                            try
                            {
                                linkPath = GetMirroredPath(_logPath);
                                FileLinker.CreateLinkToFile(linkPath, _logPath);
                            }
                            catch (Exception e)
                            {
                                // The failure is recorded, not rethrown, and mirroring stays
                                // enabled.
                                linkFailure = e.Message;
                            }
                        }
                    }
                }
                // Log the failure but do it after releasing the lock.
                if (!string.IsNullOrEmpty(linkFailure))
                {
                    this.Write(LogCategory.Information, "[VelbeliaLog] Failed to create a link for the log file (Link={0} Target={1}). {2}", linkPath, _logPath, linkFailure);
                }
            }
        }
        /// <summary>
        /// Update a property and return whether it changed or not.
        /// </summary>
        /// <remarks>
        /// This should be used when calling a function when the setting changes.  
        /// That is different from a case when the new value must be conditionally computed.
        /// </remarks>
        private static bool Set<T>(ref T property, T newValue)
        {
            // Uses Equals on the current value, so a null reference-type property would throw.
            // Callers here pass bools.
            if (!property.Equals(newValue))
            {
                property = newValue;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Create a managed log file in the VelbeliaLog directory with the given file name.
        /// </summary>
        /// <param name="fileName">The name of the file to create.</param>
        /// <returns>The path to the created file.</returns>
        /// <remarks>
        /// In many cases, this is used to create a log in order to capture any log output that is not created by VelbeliaLog such
        /// as an external exe which logs directly to it own log file.
        /// </remarks>
        public string ProvisionLogFile(string fileName)
        {
            // Example: with LogPath C:\Windows\Temp\x.log and fileName setup.log, this returns
            // C:\Windows\Temp\setup.log. Only the path is produced; the file is not created.
            string filePath = Path.Combine(Path.GetDirectoryName(this.LogPath), fileName);

            // if mirroring is enabled and supported, create a file that points back to the real location
            if (this.UseLogMirroring && FileLinker.IsSupported)
            {
                string linkPath = GetMirroredPath(filePath);
                try
                {
                    // The link may point at a file that does not exist yet.
                    FileLinker.CreateLinkToFile(linkPath, filePath);
                }
                catch (Exception e)
                {
                    VelbeliaLog.Instance.Write(LogCategory.Information, "[VelbeliaLog] Failed to create a link for the log file (Link={0} Target={1}). {2}", linkPath, filePath, e.Message);
                }
            }

            return filePath;
        }

        /// <summary>
        /// If true, logging is disabled on the current thread.
        /// </summary>
        public bool LoggingDisabled
        {
            get
            {
                int threadId;
                bool loggingDisabled;

                lock (_syncRoot)
                {
                    threadId = Thread.CurrentThread.ManagedThreadId;
                    // Threads that never set the flag log by default. Entries are never removed,
                    // so a later thread that reuses a managed id inherits the flag.
                    loggingDisabled = _loggingDisabled.ContainsKey(threadId) && _loggingDisabled[threadId];
                }

                return loggingDisabled;
            }
        	set 
            {
                lock (_syncRoot)
                {
                    int threadId = Thread.CurrentThread.ManagedThreadId;
                    // Written before the flag is stored. Disabling therefore records the change,
                    // while re-enabling records nothing because Write still sees logging as
                    // disabled.
                    Write(LogCategory.Information, "Setting LoggingDisabled on thread [" + threadId + "][" + Thread.CurrentThread.Name + "] to " + value + ".");
                    _loggingDisabled[threadId] = value;
                }
            }
        }

        /// <summary>
        /// Writes a simple value to the log.
        /// </summary>
        /// <param name="message">The message string</param>
        public void Write(string message)
        {
            // Untyped messages go out as Error, so they also reach the event log.
            Write(LogCategory.Error, message);
        }

        /// <summary>
        /// Writes a simple formatted value to the log
        /// </summary>
        /// <param name="category">The category of this write</param>
        /// <param name="message">A simple message to log</param>
        public void Write(LogCategory category, string message)
        {
            // Checked before the entry is built, so a disabled thread pays only for the locked
            // lookup.
            if (LoggingDisabled)
            {
                return;
            }

            LogEntry logEntry = new LogEntry();
        	string categoryName = category.ToString("G");
        	logEntry.Categories.Add(categoryName);
            logEntry.Categories.Add(EventLogCategory);
            logEntry.Message = message;

            // Error maps to Error, Information to Information, Debug to Verbose. Any other
            // category maps to Warning, which also reaches the event log.
            if (category == LogCategory.Error)
            {
                logEntry.Severity = TraceEventType.Error;
            }
            else if (category == LogCategory.Information)
            {
                logEntry.Severity = TraceEventType.Information;
            }
            else if (category == LogCategory.Debug)
            {
                logEntry.Severity = TraceEventType.Verbose;
            }
            else
            {
                logEntry.Severity = TraceEventType.Warning;
            }

            logEntry.Priority = 1;

            lock (_syncRoot)
            {
                // Serialized with path and flag changes so listeners cannot be swapped in the
                // middle of a write.
                _writer.Write(logEntry);
            }

        }

        /// <summary>
        /// Format the message and write it to the log.
        /// </summary>
        /// <param name="format">Format pattern to apply to messageArgs.</param>
        /// <param name="category">The category of this write</param>
        /// <param name="messageArgs">The arguments to be applied to the format patten format.</param>
        public void Write(LogCategory category, string format, params object[] messageArgs)
        {
            // Invariant culture keeps numbers and dates in the log independent of the user's
            // locale. A placeholder with no matching argument throws FormatException.
            string message = string.Format(CultureInfo.InvariantCulture, format, messageArgs);
            Write(category, message);
        }

        /// <summary>
        /// Gets the SystemTempPath for this logging instance
        /// </summary>
        /// <returns>Static Path to Common Temp Folder</returns>
        /// <remarks>
        /// This is not part of the public API because such a thing already exists throughout .NET and Win32.  
        /// Meaning the Win32 Temp path and C# Path.GetTempPath() both access the %TEMP% environment variable
        /// which is expected to point to a directory where the current process has write access.
        /// For system installments, where we need write access to %WINDIR%\temp in some cases, we need this
        /// specialized path function.
        /// </remarks>
        private static string GetSystemTempPath()
        {
            // Without WINDIR (no Windows folder on this system) the system temp folder is used.
            string windowsFolder = Environment.GetEnvironmentVariable("WINDIR");
            return string.IsNullOrEmpty(windowsFolder) ? Path.GetTempPath() : Path.Combine(windowsFolder, "Temp");
        }
        private static string GetUserTempPath()
        {
            return Path.GetTempPath();
        }
        private static string GetMirroredPath(string path)
        {
            string tempDir = Path.GetTempPath().TrimEnd('\\');
            string directoryToReplace = Path.GetDirectoryName(path).TrimEnd('\\');
            return path.Replace(directoryToReplace, tempDir);
        }

        /// <summary>
        /// Create a file name suitable for the log name.
        /// </summary>
        private static string GetLogFileName()
        {
            StringBuilder sb = new StringBuilder();
            DateTime now = DateTime.Now;
            sb.Append(@"Obrotro-");
            sb.Append(Process.GetCurrentProcess().ProcessName);
            sb.Append(@"-");
            // The "u" pattern formats local time as given, with a Z suffix and no conversion. Its
            // colons are not allowed in Windows file names.
            sb.Append(now.ToString("u", CultureInfo.InvariantCulture));
            sb.Append(@".log");
            // Every colon in the name becomes an underscore.
            sb.Replace(':', '_');
            return sb.ToString();
        }
    }
}
