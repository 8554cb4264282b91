/*
 * Builds an ILogger from a named configuration section. The section is fetched and type-checked,
 * and each consumer entry is turned into an object. Entries that do not yield an ILogConsumer are
 * traced and dropped, and the rest go to LoggerImpl together with the section's duplicate interval
 * and limit.
 */
using System;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Logging.Interfaces;

namespace Obrotro.DeliveryServices.Logging
{
    public class LoggerConfigurationParser
    {
        private const string DefaultLoggerSection = "obrotro.deliveryservices/logger";

        private static readonly Tracer Tracer = TraceHelper.Tracer;

        private readonly string sectionName;

        public LoggerConfigurationParser() : this(DefaultLoggerSection)
        {
        }

        public LoggerConfigurationParser(string sectionName)
        {
            this.sectionName = sectionName;
        }

        public ILogger CreateLogger()
        {
            Tracer.WriteVerbose("[LoggerConfigurationParser::CreateLogger] Creating logger from {0}", this.sectionName);

            var loggerConfigSection = GetLoggerConfig(this.sectionName);

            // The query is deferred, so it runs when the LoggerImpl constructor copies it, and the
            // consumers are created at that point. If no entry yields a consumer, the logger has
            // none and sends every message to its fallback default event log.
            var consumers =
                from c in loggerConfigSection.LogConsumers.Entries()
                select CreateConsumer(c)
                into consumer
                where IsNotNull(consumer)
                select consumer;

            var logger = new LoggerImpl(consumers, loggerConfigSection.DuplicateInterval, loggerConfigSection.DuplicateLimit);

            return logger;
        }

        private static ILogConsumer CreateConsumer(Configuration.ObjectElement logConsumerObject)
        {
            // An object that does not implement ILogConsumer becomes null here instead of
            // throwing, and the query then filters it out.
            var logConsumer = logConsumerObject.CreateObject() as ILogConsumer;
            if (logConsumer == null)
            {
                Tracer.WriteError("[LoggerConfigurationParser::CreateConsumer] Failed to create log consumer");
            }
            else
            {
                Tracer.WriteVerbose("[LoggerConfigurationParser::CreateConsumer] Creating log consumer from {0}", logConsumer);
            }

            return logConsumer;
        }

        private static LoggerConfigurationSection GetLoggerConfig(string sectionName)
        {
            var section = ConfigurationUtil.GetSection(sectionName);

            var loggerConfigSection = section as LoggerConfigurationSection;
            // A missing section and a section of another type both end up here, because the cast
            // gives null in either case.
            if (loggerConfigSection == null)
            {
                throw new ConfigurationErrorsException(
                    String.Format(
                        Properties.Resources.ConfigurationSectionNotFoundFormat,
                        typeof(LoggerConfigurationSection).FullName,
                        sectionName));
            }

            return loggerConfigSection;
        }

        private static bool IsNotNull<T>(T item) where T : class 
        {
            return item != null;
        }
    }
}
