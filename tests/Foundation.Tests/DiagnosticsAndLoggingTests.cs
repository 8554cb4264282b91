/*
 * Checks the tracer manager and the configured logger. The tracer tests attach a listener that
 * records each WriteLine, write at several levels, and detach the listener in finally so a failed
 * assertion does not leave it attached to the static manager. The logger test writes a
 * configuration that names a text-file consumer, logs one message three times, and reads the file
 * back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Logging;
using Obrotro.DeliveryServices.Logging.Common;
using Xunit;

namespace Foundation.Tests
{
    public class DiagnosticsAndLoggingTests
    {
        /// <summary>
        /// Records only WriteLine messages. Write is ignored, so text written without a line break
        /// stays out of the checks.
        /// </summary>
        private class CollectingListener : TraceListener
        {
            public readonly System.Collections.Generic.List<string> Lines = new System.Collections.Generic.List<string>();
            public override void Write(string message) { }
            public override void WriteLine(string message) { Lines.Add(message); }
        }

        [Fact]
        public void TracerWritesToAnAttachedListenerAtItsLevel()
        {
            // The same name returns the same tracer object, so the level set next applies wherever
            // that name is used.
            var tracer = TracerManager.GetTracer("Obrotro.DeliveryServices.Tests");
            Assert.Same(tracer, TracerManager.GetTracer("Obrotro.DeliveryServices.Tests"));
            // At Warning the error passes and the verbose line is filtered out; the format
            // argument is applied, giving disk C full.
            tracer.Switch.Level = SourceLevels.Warning;
            var listener = new CollectingListener();
            TracerManager.AttachTraceListener(listener);
            try
            {
                tracer.WriteError("disk {0} full", "C");
                tracer.WriteVerbose("not shown");
            }
            finally
            {
                TracerManager.DetachTraceListener(listener);
            }

            Assert.Equal(new[] { "disk C full" }, listener.Lines);
        }

        [Fact]
        public void TracerWritesBracesLiterallyWhenGivenNoArguments()
        {
            // A separate tracer name keeps this level apart from the Warning level set in the
            // other tracer test.
            var tracer = TracerManager.GetTracer("Obrotro.DeliveryServices.Tests.Braces");
            tracer.Switch.Level = SourceLevels.All;
            var listener = new CollectingListener();
            TracerManager.AttachTraceListener(listener);
            try
            {
                // Each message holds braces but no arguments, and at all four levels the test
                // expects the text back exactly as written.
                tracer.WriteInformation("settings {url} read");
                tracer.WriteWarning("settings {url} stale");
                tracer.WriteError("settings {url} missing");
                tracer.WriteVerbose("settings {url} checked");
            }
            finally
            {
                TracerManager.DetachTraceListener(listener);
            }

            Assert.Equal(new[] { "settings {url} read", "settings {url} stale", "settings {url} missing", "settings {url} checked" }, listener.Lines);
        }

        [Fact]
        public void LoggerFromConfigurationWritesEntriesAndSuppressesRepeats()
        {
            // A new file name for each run keeps older entries out of the count, and finally
            // deletes the file.
            var logFile = Path.Combine(Path.GetTempPath(), "foundation-tests-" + Guid.NewGuid() + ".log");
            TestConfiguration.Load("logging",
                "<section name=\"logger\" type=\"Obrotro.DeliveryServices.Logging.LoggerConfigurationSection, Obrotro.DeliveryServices.Logging\"/>" +
                "<section name=\"textFileLogger\" type=\"Obrotro.DeliveryServices.Logging.TextFileLoggerConfigSection, Obrotro.DeliveryServices.Logging\"/>",
                "<logger duplicateLimit=\"2\"><logConsumers><add name=\"file\" factory=\"Obrotro.DeliveryServices.Logging.TextFileLoggerFactory, Obrotro.DeliveryServices.Logging\" section=\"textFileLogger\"/></logConsumers></logger>" +
                "<textFileLogger fileName=\"" + logFile + "\"/>");
            try
            {
                // With duplicateLimit 2, three identical messages give two written entries, and
                // the file also gets a line saying suppression started for this message.
                var logger = new LoggerConfigurationParser("logger").CreateLogger();
                for (var i = 0; i < 3; i++)
                {
                    logger.LogMessage(7, 3, MessageType.Warning, null, "Farm unreachable");
                }

                var lines = File.ReadAllLines(logFile);
                // Entries are matched by the ids between spaces and by the text at the end of the
                // line, so the count takes in only the written entries.
                Assert.Equal(2, lines.Count(l => l.Contains(" 7 3 ") && l.EndsWith("Farm unreachable")));
                Assert.Contains(lines, l => l.Contains("Log suppression for 3 7 Farm unreachable started"));
            }
            finally
            {
                File.Delete(logFile);
            }
        }
    }
}
