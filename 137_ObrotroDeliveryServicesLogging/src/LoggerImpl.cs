/*
 * Delivers log messages to a list of consumers while holding back bursts of identical messages.
 * LogMessage is synchronized on the instance and finds or creates a LogRecord keyed by category,
 * event id and message text. ShouldLogMessage checks that record against the duplicate limit,
 * UpdateLogRecord advances or restarts its counters, and OnLogEvent fans the event out to every
 * consumer, falling back to the default event log. Suppression start and end notices go straight
 * to OnLogEvent, outside duplicate tracking. The record dictionary is touched only along
 * LogMessage's call path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Logging.Interfaces;

namespace Obrotro.DeliveryServices.Logging
{
    public class LoggerImpl : ILogger
    {
        /// <summary>
        /// Category and event ids for the suppression notices this class raises itself.
        /// </summary>
        public const ushort LogCategoryId = 8;
        public const ushort LogSupressionWarningId = 1;
        public const ushort LogSupressionInformationId = 2;
        private const int cleaningFrequency = 100;

        private readonly List<ILogConsumer> consumers;
        private readonly TimeSpan duplicateInterval;
        private readonly int duplicateLimit;
        /// <summary>
        /// This is a plain Dictionary, and LogMessage's lock is what keeps it consistent.
        /// </summary>
        private readonly IDictionary<string, LogRecord> logRecords = new Dictionary<string, LogRecord>();
        /// <summary>
        /// It is never reset, so once it passes cleaningFrequency every later update also runs a
        /// cleanup pass.
        /// </summary>
        private int logAttempts;
 
        public LoggerImpl(IEnumerable<ILogConsumer> logConsumers, TimeSpan duplicateInterval, int duplicateLimit)
        {
            // Copying enumerates any deferred query passed in, so the set of consumers is fixed at
            // construction.
            this.consumers = new List<ILogConsumer>(logConsumers);
            this.duplicateInterval = duplicateInterval;
            this.duplicateLimit = duplicateLimit;
        }

        public ReadOnlyCollection<ILogConsumer> Consumers
        {
            get 
            { 
                return new ReadOnlyCollection<ILogConsumer>(consumers);
            }
        }

        protected void OnLogEvent(LogEvent ev)
        {
            int numberOfSuccessfulLogs = 0;

            // Each consumer gets its own try block, so one failure does not stop delivery to the
            // rest.
            foreach (var consumer in this.consumers)
            {
                try
                {
                    consumer.LogMessageReceived(this, ev);
                    numberOfSuccessfulLogs++;
                }
                catch (Exception e)
                {
                    Trace.TraceError("Failed to log event for consumer {0} : {1}", consumer, e);
                    Logger.FailedToWriteToLog(e);
                }
            }

            // This is also true when the list is empty, so a logger with no consumers writes every
            // message to the default event log.
            if (numberOfSuccessfulLogs == 0)
            {
                // Fallback to default logger when none of the consumers could handle the log message.
                Logger.DefaultEventLog.LogMessage(ev.Id, ev.Category, ev.Type, null, ev.Message);
            }
        } 

        /// <summary>
        /// Builds the text appended to the caller's message. It starts with a newline, then adds
        /// the exception's assembly-qualified type name and its message. Each Data entry whose key
        /// and value are both non-null becomes a "key: value" line, followed by the stack trace and
        /// then the same block, built recursively, for the inner exception. A null exception gives
        /// an empty string.
        /// </summary>
        protected static string CreateExceptionMessage(Exception ex)
        {
            if (ex == null)
            {
                return string.Empty;
            }
            
            var exceptionMessage = new StringBuilder();
            exceptionMessage.Append(Environment.NewLine);
            
            // Append the type of exception
            exceptionMessage.Append(ex.GetType().AssemblyQualifiedName);
            exceptionMessage.Append(Environment.NewLine);

            // Append the exception message
            exceptionMessage.Append(ex.Message);
            exceptionMessage.Append(Environment.NewLine);

            // we need to append any extra data assigned to the exception object.
            // usually the key is a string that can be appended.
            // but to be safe we do != null check.
            if (ex.Data.Keys.Count > 0)
            {
                foreach (var key in ex.Data.Keys)
                {
                    if (key != null)
                    {
                        // we can just append it to the message.
                        // not going to try to parse the object.
                        // leave that upto the object in question.
                        var obj = ex.Data[key];
                        
                        if (obj != null)
                        {
                            exceptionMessage.Append(string.Format("{0}: {1}{2}", key, obj, Environment.NewLine));
                        }
                    }                    
                }
            }

            exceptionMessage.Append(ex.StackTrace);
            exceptionMessage.Append(Environment.NewLine);

            if (ex.InnerException != null)
            {
                exceptionMessage.Append(CreateExceptionMessage(ex.InnerException));
            }

            return exceptionMessage.ToString();
        }

        /// <summary>
        /// Synchronized locks on the instance, which serializes record lookup, counter updates and
        /// delivery.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void LogMessage(ushort eventId, ushort categoryId, MessageType severity, Exception ex, string localisedMessage)
        {
            // The exception is not part of the key, so one message with different exceptions still
            // counts as a duplicate.
            var logRecord = GetLogRecord(eventId, categoryId, localisedMessage);
            if (ShouldLogMessage(logRecord))
            {
                UpdateLogRecord(logRecord);
                var ev = new LogEvent(localisedMessage + CreateExceptionMessage(ex), severity, categoryId, eventId);
                OnLogEvent(ev);
            }
        }

        private LogRecord GetLogRecord(ushort eventId, ushort categoryId, string localisedMessage)
        {
            LogRecord rec;
            // For example, category 3, event 17 and message "Disk full" give the key "3:17:Disk
            // full".
            var key = categoryId + ":" + eventId + ":" + localisedMessage;
            if (!this.logRecords.TryGetValue(key, out rec))
            {
                rec = new LogRecord
                {
                    CategoryId = categoryId,
                    EventId = eventId,
                    Message = localisedMessage
                };

                this.logRecords[key] = rec;
            }

            return rec;
        }

        /// <summary>
        /// With a limit of 10 and a one-minute interval, the first 10 copies in the window are
        /// logged. The 11th is suppressed and raises the start warning, and later copies only
        /// increase SupressionCounter until a minute has passed since OldestMessageTime. The window
        /// is fixed at its first message rather than sliding.
        /// </summary>
        private bool ShouldLogMessage(LogRecord logRecord)
        {
            var shouldLog = true;
            if (logRecord.MessageCounter >= this.duplicateLimit
                && !DuplicationIntervalExpired(logRecord))
            {
                // Duplication limit reached, don't log the this message
                shouldLog = false;
                // Zero marks the first dropped copy of the current run, so the warning is raised
                // once per run.
                if (logRecord.SupressionCounter == 0)
                {
                    // Start suppressing messages
                    LogStartSuppression(logRecord);
                }

                logRecord.SupressionCounter++;
            }

            return shouldLog;
        }

        /// <summary>
        /// A new record starts its window now. An expired window sends the end notice with the
        /// dropped count, if any, and restarts the window at this message. Otherwise the copy is
        /// counted in the current window.
        /// </summary>
        private void UpdateLogRecord(LogRecord logRecord)
        {
            // first time logging record
            if (logRecord.MessageCounter == 0)
            {
                logRecord.MessageCounter++;
                logRecord.OldestMessageTime = SystemTime.Now;
            }

            // been awhile since logging this type of message
            else if (DuplicationIntervalExpired(logRecord))
            {
                if (logRecord.SupressionCounter > 0)
                {
                    // end suppression
                    LogEndSuppression(logRecord);
                    logRecord.SupressionCounter = 0;
                }

                // reset
                logRecord.MessageCounter = 1;
                logRecord.OldestMessageTime = SystemTime.Now;
            }
            else
            {
                logRecord.MessageCounter++;
            }

            // clean up log record list periodically
            this.logAttempts++;
            if (this.logAttempts > cleaningFrequency)
            {
                CleanLogRecords();
            }
        }

        /// <summary>
        /// Removes every record whose window has expired, using one timestamp for the whole pass.
        /// Keys are copied to an array first because the dictionary cannot change while the query
        /// enumerates it.
        /// </summary>
        private void CleanLogRecords()
        {
            var currentTime = SystemTime.Now;

            // old records that never get cleaned due to infrequent use are a memory leak
            var keysToRemove = (from v in logRecords
                                let k = v.Key
                                where DuplicationIntervalExpired(v.Value, currentTime)
                                select k).ToArray();

            foreach (var key in keysToRemove)
            {
                this.logRecords.Remove(key);
            }
        }

        private bool DuplicationIntervalExpired(LogRecord logRecord)
        {
            return DuplicationIntervalExpired(logRecord, SystemTime.Now);
        }

        /// <summary>
        /// A new record still holds the default OldestMessageTime and so counts as expired, but
        /// UpdateLogRecord handles it through the zero-counter branch first.
        /// </summary>
        private bool DuplicationIntervalExpired(LogRecord logRecord, DateTime currentTime)
        {
            var elapsedTimeSinceOldestMessage = currentTime - logRecord.OldestMessageTime;
            return elapsedTimeSinceOldestMessage >= this.duplicateInterval;
        }

        private void LogStartSuppression(LogRecord logRecord)
        {
            string suppressionMsg = String.Format(
                Properties.Resources.LogSuppressionWarning,
                logRecord.CategoryId,
                logRecord.EventId,
                logRecord.Message);

            var ev = new LogEvent(
                suppressionMsg,
                MessageType.Warning,
                LogCategoryId,
                LogSupressionWarningId);

            OnLogEvent(ev);
        }

        /// <summary>
        /// Works like the start notice but at information level, with SupressionCounter passed as
        /// an extra format argument.
        /// </summary>
        private void LogEndSuppression(LogRecord logRecord)
        {
            string suppressionMsg = String.Format(
                Properties.Resources.LogSuppressionInformation,
                logRecord.CategoryId,
                logRecord.EventId,
                logRecord.Message,
                logRecord.SupressionCounter);

            var ev = new LogEvent(
                suppressionMsg,
                MessageType.Information,
                LogCategoryId,
                LogSupressionInformationId);

            OnLogEvent(ev);
        }
    }

    /// <summary>
    /// MessageCounter counts logged copies in the current window, SupressionCounter counts copies
    /// dropped since suppression began, and OldestMessageTime marks where the window started.
    /// </summary>
    public class LogRecord
    {
        public ushort CategoryId { get; set; }

        public ushort EventId { get; set; }

        public String Message { get; set; }

        public int MessageCounter { get; set; }

        public int SupressionCounter { get; set; }

        public DateTime OldestMessageTime { get; set; }
    }
}
