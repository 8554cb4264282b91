/*
 * A log consumer that appends each event as one line of text to a file. It opens and closes the
 * file for every line, under a per-instance lock. Lines are written when the instance is
 * constructed, for each received event, and when it is finalized.
 */
using System;
using System.IO;
using System.Text;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Logging.Interfaces;

namespace Obrotro.DeliveryServices.Logging
{
    public class TextFileLogger : ILogConsumer
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;
        private readonly string fileName;
        private readonly object lockObject = new object();
        /// <summary>
        /// The fields are timestamp, event id, category, message type and message, in that order.
        /// </summary>
        private const string LogMessageFormat = "{0} {1} {2} {3} {4}";

        public TextFileLogger(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentOutOfRangeException("fileName");
            }
            this.fileName = fileName;
            WriteLogMessage("Initialised " + SystemTime.Now);
        }

        ~TextFileLogger()
        {
            WriteLogMessage("Closed " + SystemTime.Now);
        }

        public void LogMessageReceived(object sender, LogEvent ev)
        {
            WriteLogMessage(String.Format(
                LogMessageFormat,
                SystemTime.Now,
                ev.Id,
                ev.Category,
                ev.Type,
                ev.Message));
        }

        private void WriteLogMessage(string message)
        {
            // Access to the file is threadsafe
            lock (this.lockObject)
            {
                try
                {
                    // FileMode.Append creates the file if needed and writes at its end.
                    // FileShare.Read lets others read the log while it is open for writing.
                    using (var stream = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.Read, 2048))
                    {
                        using (TextWriter sw = new StreamWriter(stream, Encoding.UTF8))
                        {
                            sw.WriteLine(message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are traced and swallowed, so LogMessageReceived does not throw on
                    // I/O errors and LoggerImpl counts the delivery as successful.
                    Tracer.WriteInformation("Failed to write log message: {0}", ex);
                }
            }
        }
    }
}
