using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using com.obrotro.wing.platform;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.util
{
    /// <summary>
    /// Provides a handle to a single started log. To stop the log, call <see cref="PerfLog.close"/>, to
    /// get the current log called this handle, call <see cref="PerfLog.ToString"/>.
    /// When done, the log should be closed, otherwise memory leaks will occur.
    /// </summary>
    public sealed class PerfLog
    {
        private PerfTimer timer;
        private readonly string name;
        private readonly DateTime startTime;
        private readonly int startIdx;

        internal PerfLog(PerfTimer timer, string name)
        {
            this.timer = timer;
            this.name = name;
            // The start time and the start index together mark which entries belong to this log.
            this.startTime = SystemTime.Now;
            // Entries recorded before this log opened are left out of its output.
            startIdx = timer.registerNewLog();
        }

        /// <summary>
        /// Not a C# finalizer, so it only runs if it is called directly.
        /// </summary>
        private void finalize()
        {
            close();
        }

        /// <summary>
        /// Fetches the time in milliseconds since the opening of this log. You must
        /// not call this method after the log has been closed. 
        /// </summary>
        /// <returns>The time since the opening of this log in milliseconds.</returns>
        /// <exception cref="InvalidOperationException">If the log has been closed.</exception>
        public long elapsed()
        {
            if(timer == null) throw new InvalidOperationException("Attempt to use closed performance log");
            return (long)(SystemTime.Now - startTime).TotalMilliseconds;
        }

        /// <summary>
        /// Closes this log. Calling this more than once on the closed log does nothing,
        /// as does calling on logs that are already closed. After calling, you must not
        /// use the log again.
        /// </summary>
        public void close()
        {
            if(timer != null)
            {
                // Once the last open log closes, the next record call on the thread clears the
                // shared entries.
                timer.unregisterLog();
                timer = null;
            }
        }

        /// <summary>
        /// The string value of this log is the time in milliseconds since the log was started,
        /// along with the amount of time (in milliseconds) spent up until the calling of each
        /// <see cref="PerfTimer.record"/>.
        /// </summary>
        public override string ToString()
        {
            if(timer == null) throw new InvalidOperationException("Attempt to use closed performance log");
            string s = "PerfLog - " + name + ": e=" + elapsed() + Environment.NewLine;
            s += timer.renderLog(startTime, startIdx);
            return s;
        }
    }

    /// <summary>
    /// This class provides simple performance timing of execution paths (per request).
    /// To have records kept, you must first start a log for that thread, using the <see cref="PerfTimer.startLog"/>
    /// static method. Whilst a thread has a log registered, calls to
    /// <see cref="PerfTimer.record"/> will be recorded. At any point the log can be retrieved by the log
    /// <see cref="PerfLog.ToString"/> method, or closed by calling <see cref="PerfLog.close"/>.
    /// Stacked logs are supported, in that you can have multiple logs started before the first is closed.
    /// The <see cref="PerfTimer.record"/> function does nothing if there
    /// are no started logs on the thread.
    ///
    /// Sample use of logs:
    /// PerfLog log = PerfTimer.startLog("SOME_LOG");
    /// while(condition)
    /// {
    ///       doSomething();
    ///       PerfTimer.record("ABC");
    ///       doSomethingElse();
    ///       PerfTimer.record("DEF");
    /// }
    /// log.close();
    /// </summary>
    public sealed class PerfTimer
    {
        /// <summary>
        /// One entry list per thread; nested logs share it and each keeps its own start index.
        /// </summary>
        private readonly List<Entry> times = new List<Entry>();

        private static readonly ThreadLocalSlot slot;

        static PerfTimer()
        {
            // Each thread gets its own timer through the slot, so record calls never mix entries
            // between threads.
            slot = new ThreadLocalSlot();
        }

        private PerfTimer()
        {
        }

        public static PerfLog startLog(string name)
        {
            return new PerfLog(current(), name);
        }

        public static void record(string label)
        {
            current().DoRecord(label);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal int registerNewLog()
        {
            // Returns the current count, so a new log sees only entries added after it opened.
            numLogs++;
            return times.Count;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal void unregisterLog()
        {
            numLogs--;
        }

        internal string renderLog(DateTime startTime, int startIdx)
        {
            string s = Environment.NewLine;
            string log = "";
            DateTime last = startTime;
            foreach(Entry e in times.Where((el, idx) => idx >= startIdx))
            {
                // d is the time in milliseconds since the previous entry, and t is the time since
                // the log started.
                log += string.Format("  {0}:d={1},t={2}{3}", e.Label, (long)(e.Time - last).TotalMilliseconds,
                                     (long)(e.Time - startTime).TotalMilliseconds, s);
                last = e.Time;
            }
            return log;
        }

        private void DoRecord(string label)
        {
            // Entries are stored only while a log is open; the first call after all logs close
            // empties the list.
            if(numLogs > 0) times.Add(new Entry(label, SystemTime.Now));
            else if(times.Count > 0) times.Clear();
        }

        private static PerfTimer current()
        {
            var tt = (PerfTimer) slot.getData();
            if(tt == null)
            {
                tt = new PerfTimer();
                slot.setData(tt);
            }
            return tt;
        }

        #region Nested type: Entry

        private class Entry
        {
            public string Label { get; private set; }
            public DateTime Time { get; private set; }

            public Entry(string label, DateTime time)
            {
                Label = label;
                Time = time;
            }
        }

        #endregion

        /// <summary>
        /// Count of logs still open on this thread.
        /// </summary>
        private int numLogs;
    }
}
