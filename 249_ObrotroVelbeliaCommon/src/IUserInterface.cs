/*
 * Contract for a user interface that shows step and overall progress with status text. It can be
 * closed or shut down, and it raises events for cancel and install requests.
 */
using System;

namespace Obrotro.Velbelia.Common
{
    public interface IUserInterface
    {
        void ReportProgress(Object sender, string status, double progress, double total);
        void ReportOverallProgress(Object sender, string status, double progress, double total);

        long TotalProgress { get; set; }
        long CurrentProgress { get; set; }
        string StatusInformation { get; set; }

        void CloseWindow();
        void Shutdown();

        event EventHandler OnCancelRequested;
        event EventHandler OnInstallRequested;
    }
}
