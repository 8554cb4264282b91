using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Obrotro.DeliveryServices.CoreUtilities;
using LockingHelpers = Obrotro.DeliveryServices.CoreUtilities.LockingHelpers;

namespace Obrotro.DeliveryServices.Diagnostics
{
    /// <summary>
    ///     Tracer Manager class.  Provides mechanisms for grouping, managing, and attaching trace listeners
    /// </summary>
    [Localizable(false)]
    public static class TracerManager
    {
        #region Constants

        private const string SystemDiagnosticsSectionName = "system.diagnostics";
        private const string SourcesCollectionName = "sources";
        private const string NameAttributeName = "name";

        #endregion

        #region Static Variables

        public static readonly string OBROTRO_PREFIX = "Obrotro.DeliveryServices.";

        // This dictionary is meant to cache all the tracer for each watcher ensuring that all watchers
        // within this group use the same consistent tracer 

        // NOTE: it's static, it's shared among all users of this class
        private static readonly Dictionary<string, Tracer> tracers;

        // thread sync objects
        private static readonly ReaderWriterLockSlim readerWriterLock = new ReaderWriterLockSlim();

        #endregion

        #region Static Functions

        static TracerManager()
        {
            // Initialize all trace sources from config file
            tracers = ParseTraceSourceNamesFromConfig().ToDictionary(name => name, name => new Tracer(name),
                StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        ///     Gets the tracer.
        /// </summary>
        /// <param name="tracerName">Name of the tracer.</param>
        /// <returns>Tracer.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// </exception>
        public static Tracer GetTracer(string tracerName)
        {
            // Empty names are rejected too, reported as ArgumentNullException.
            if (string.IsNullOrEmpty(tracerName))
            {
                throw new ArgumentNullException("tracerName");
            }

            // Acquire lock and get a tracer instance
            using (var readLocker = new LockingHelpers.ReadLocker(readerWriterLock))
            {
                // Fast path under a shared read lock for names already cached.
                readLocker.EnterReadLock();
                var tracer = tracers.GetOrDefault(tracerName);
                if (tracer != null)
                {
                    return tracer;
                }
            }

            // Between releasing the read lock and taking the write lock another thread may add the
            // same name, so GetOrCreate must check again rather than add blindly.
            using (var readLocker = new LockingHelpers.WriteLocker(readerWriterLock))
            {
                readLocker.EnterWriteLock();
                // Cache the tracer
                return tracers.GetOrCreate(tracerName, () => new Tracer(tracerName));
            }
        }

        /// <summary>
        ///     Gets the tracers.
        /// </summary>
        /// <value>The tracers.</value>
        public static List<Tracer> Tracers
        {
            get
            {
                using (var readLocker = new LockingHelpers.ReadLocker(readerWriterLock))
                {
                    readLocker.EnterReadLock();
                    // Returns a snapshot copy, so callers can iterate without holding the lock
                    // while other threads add tracers.
                    return tracers.Values.Where(tr => tr != null).ToList();
                }
            }
        }

        /// <summary>
        ///     Attaches the trace listener.
        /// </summary>
        /// <param name="listener">The listener.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public static void AttachTraceListener(TraceListener listener)
        {
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }

            // Iterate through all the tracers and attach the listeners
            foreach (Tracer tracer in Tracers)
            {
                var listeners = tracer.Listeners;
                // Contains check keeps one listener from being added twice to the same source,
                // which would duplicate each line.
                if (listeners != null && (!listeners.Contains(listener)))
                // remember to avoid exception when trying to delete/add item not in the collection!!
                {
                    listeners.Add(listener);
                }
            }
        }

        /// <summary>
        ///     Detaches the trace listener.
        /// </summary>
        /// <param name="listener">The listener.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public static void DetachTraceListener(TraceListener listener)
        {
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }

            // Detach the listener from all tracers
            foreach (Tracer tracer in Tracers)
            {
                var listeners = tracer.Listeners;
                // Remove only when present; listeners never attached are skipped quietly.
                if (listeners != null && (listeners.Contains(listener)))
                // remember to avoid exception when trying to delete/add item not in the collection!!
                {
                    listeners.Remove(listener);
                }
            }
        }

        /// <summary>
        ///     Parses the trace source names from config.
        /// </summary>
        /// <returns>IEnumerable{System.String}.</returns>
        private static IEnumerable<string> ParseTraceSourceNamesFromConfig()
        {
            var systemDiagnosticsSection =
                ConfigurationManager.GetSection(SystemDiagnosticsSectionName) as ConfigurationSection;
            // Missing config yields an empty list, so the manager starts with no tracers and
            // creates them on demand.
            if (systemDiagnosticsSection == null)
            {
                Trace.TraceWarning(
                    "TraceManager.AddTraceSourcesFromConfig() Failed to find system.diagnostics configuration section");
                return new List<string>();
            }

            // Read through ElementInformation because the system.diagnostics section type is not
            // public.
            var sourcesProperty = systemDiagnosticsSection.ElementInformation.Properties[SourcesCollectionName];
            if (sourcesProperty == null)
            {
                Trace.TraceWarning("TraceManager.AddTraceSourcesFromConfig() Failed to find system.diagnostics/sources");
                return new List<string>();
            }

            var sourcesCollection = sourcesProperty.Value as ConfigurationElementCollection;
            if (sourcesCollection == null)
            {
                Trace.TraceWarning("TraceManager.AddTraceSourcesFromConfig() Failed to find sources collection");
                return new List<string>();
            }

            // Invalid entries become null and are dropped; duplicate names would make ToDictionary
            // throw in the static constructor.
            var sourceNames =
                sourcesCollection.Cast<ConfigurationElement>()
                    .Select(ParseSourceNameFromConfig)
                    .Where(name => name != null)
                    .ToList();

            return sourceNames;
        }

        /// <summary>
        ///     Parses the name of the source from config.
        /// </summary>
        /// <param name="sourceElement">The source element.</param>
        /// <returns>System.String.</returns>
        private static string ParseSourceNameFromConfig(ConfigurationElement sourceElement)
        {
            if (sourceElement == null)
            {
                Trace.TraceWarning("TraceManager.AddTraceSourceFromConfig() Source element was null, ignore...");
                return null;
            }

            var nameProperty = sourceElement.ElementInformation.Properties[NameAttributeName];
            if (nameProperty == null)
            {
                Trace.TraceWarning("TraceManager.AddTraceSourceFromConfig() Name Property was null, ignore...");
                return null;
            }

            var name = nameProperty.Value as string;
            // Empty names are skipped like missing ones.
            if (string.IsNullOrEmpty(name))
            {
                Trace.TraceWarning("TraceManager.AddTraceSourceFromConfig() Name was null, ignore...");
                return null;
            }

            return name;
        }

        #endregion
    }
}
