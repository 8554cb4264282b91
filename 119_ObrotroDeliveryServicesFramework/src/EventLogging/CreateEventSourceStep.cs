using System;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions;
using System.Collections.Generic;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging
{
    /// <summary>
    /// Creates or assigns an event source and an event log using the log/source names provided
    /// </summary>
    public class CreateEventSourceStep : DeploymentStep
    {
#region consts

        /// <summary>
        /// By default we allow 20mb of log file (20480 kb)
        /// </summary>
        private const int DefaultMaximumKilobytes = 20480;
#endregion consts
#region constructor
        /// <summary>
        /// Initializes this with the details required
        /// to create either a new event source, or assign
        /// one to an existing log...
        /// </summary>
        /// <param name="logName"></param>
        /// <param name="sourceName"></param>
        public CreateEventSourceStep(
            string logName,
            string sourceName)
            : this(logName, sourceName, DefaultMaximumKilobytes)
        { }

        /// <summary>
        /// Initializes this with the details required
        /// to create either a new event source, or assign
        /// one to an existing log
        /// </summary>
        /// <param name="logName"></param>
        /// <param name="sourceName"></param>
        /// <param name="maximumKilobytes"></param>
        public CreateEventSourceStep(
            string logName,
            string sourceName,
            int maximumKilobytes)
        {
            if (String.IsNullOrEmpty(logName))
            {
                throw new ArgumentOutOfRangeException("logName");
            }
            if (String.IsNullOrEmpty(sourceName))
            {
                throw new ArgumentOutOfRangeException("sourceName");
            }
            // The size must be positive and a multiple of 64 KB; for example 1024 is accepted and
            // 1000 is rejected.
            if (maximumKilobytes <= 0 || maximumKilobytes % 64 != 0)
            {
                throw new ArgumentOutOfRangeException("maximumKilobytes");
            }

            LogName = logName;
            EventSourceName = sourceName;
            MaximumKilobytes = maximumKilobytes;
        }

#endregion constructor
#region properties

        /// <summary>
        /// The name of the log we are assigning source to
        /// </summary>
        public string LogName { get; private set; }

        /// <summary>
        /// The name of the source we are assigning/creating
        /// in this step
        /// </summary>
        public string EventSourceName { get; private set; }

        /// <summary>
        /// The maximum kilobytes for the log (if created)
        /// </summary>
        public int MaximumKilobytes { get; private set; }
#endregion properties
#region methods

        /// <summary>
        /// Creates an event source/log for the given details
        /// if the source does not already exist.
        /// If the source exists and a log has been assigned to it
        /// then the step will succeed if the assigned log matches the desired log
        /// - otherwise it will fail.
        /// </summary>
        /// <param name="propertyBag"></param>
        public override void Execute(System.Collections.Generic.IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine(string.Format("CreateEventSourceStep: Log: {0} Source: {1}", LogName, EventSourceName));

            // An existing source that points to the same log (compared ignoring case) is accepted
            // without change, so running the step again succeeds.
            if (EventLog.SourceExists(EventSourceName))
            {
                // we previously created the eventsource - if it's the right thing
                // i.e. it points the the right log - do nothing....
                // else throw an exception
                string actualLogName = EventLog.LogNameFromSourceName(EventSourceName, ".");

                // if the source exists but is assigned the 
                // wrong log name... fail
                if (string.Compare(actualLogName, LogName, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    Trace.WriteLine(string.Format("The given event source ({0}) exists but has a different log ({1}) from the existing one ({2}) ",
                                                    EventSourceName,
                                                    LogName,
                                                    actualLogName));
                    // A source bound to a different log is never moved. The step fails instead.
                    throw new InvalidEventLogNameException
                    {
                        ExistingSourceName = EventSourceName,
                        ExistingLogName = actualLogName,
                        GivenLogName = LogName
                    };
                }

                Trace.WriteLine(string.Format("Source: {0} already exists...do nothing", EventSourceName));
            }
            else
            {
                // either..
                // 1) we assign the source to an existing log
                // - in this case we dont resize the log...
                // 2) we get a new log - in this case we resize
                // the log after creating it...
                bool logAlreadyExists = EventLog.Exists(LogName);

                Trace.WriteLine(string.Format("Creating event source. Source is '{0}' Log is '{1}'", EventSourceName, LogName));
                EventLog.CreateEventSource(EventSourceName, LogName);

                // if we created the log then we need to resize it...
                if (logAlreadyExists == false)
                {
                    EventLog[] eventLogs = EventLog.GetEventLogs();
                    // we should only have the one log of this name
                    EventLog log = eventLogs.Where(
                        eventLog => LogName.Equals(eventLog.Log)).FirstOrDefault();

                    if (log != null)
                    {
                        Trace.WriteLine(string.Format("Resizing maximum log size to {0} kb", MaximumKilobytes));
                        log.MaximumKilobytes = MaximumKilobytes;
                    }
                    else
                    {
                        // Not finding the new log is only traced; the source has still been
                        // created.
                        Trace.WriteLine("Unable to find newly created log to set maximum log size");
                    }
                }
            }

            Trace.WriteLine("CreateEventSourceStep:Install ends");
        }
#endregion methods
    }
}
