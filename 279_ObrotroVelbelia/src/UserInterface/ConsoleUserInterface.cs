/*
 * Console user interface for unattended runs. Overall progress prints the status and a whole
 * percent, but only when that percent changes. Per-item progress goes to the log at debug level.
 * Initialize, HandleEvent and CloseWindow have no work to do in this mode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.UserInterface
{
    /// <summary>
    /// The user interface of a silent run: the workflow's overall progress and status go to the
    /// console, each item's progress to the log.
    /// </summary>
    [ExtensionInfo(ExtensionType.UserInterface)]
    internal class ConsoleUserInterface : VelbeliaExtension, IUserInterface
    {
        /// <summary>
        /// Starts at -1 so the first overall report always prints, since a percent computed from
        /// non-negative progress is never -1.
        /// </summary>
        private int _lastPercent = -1;

        public event EventHandler OnCancelRequested;

        public event EventHandler OnInstallRequested;

        public long TotalProgress { get; set; }

        public long CurrentProgress { get; set; }

        public string StatusInformation { get; set; }

        public override void Initialize()
        {
        }

        public override void HandleEvent(string eventName, Dictionary<string, object> eventArgs)
        {
        }

        public void ReportProgress(object sender, string status, double progress, double total)
        {
            VelbeliaLog.Instance.Write(LogCategory.Debug, "[UI] {0}: {1} {2}/{3}", sender, status, progress, total);
        }

        public void ReportOverallProgress(object sender, string status, double progress, double total)
        {
            StatusInformation = status;
            // Truncates to a whole percent: for example, 37.5 of 150 gives 25. A total of zero or
            // less yields 0 instead of dividing by zero.
            int percent = total > 0 ? (int)(100 * progress / total) : 0;
            // Reports within the same whole percent print nothing, so the console gets one line
            // per percent step, while StatusInformation still takes every status.
            if (percent != _lastPercent)
            {
                _lastPercent = percent;
                Console.WriteLine(string.Format(CultureInfo.CurrentCulture, "{0} {1}%", status, percent));
            }
        }

        public void CloseWindow()
        {
        }

        public void Shutdown()
        {
            VelbeliaLog.Instance.Write(LogCategory.Debug, "[UI] Shutdown.");
        }
    }
}
