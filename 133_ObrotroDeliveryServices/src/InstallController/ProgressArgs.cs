/*
 * Carries one progress report for an event: completed work out of a maximum, plus the Windows
 * Installer Session it belongs to; every value stays settable.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;

namespace Obrotro.DeliveryServices.InstallController
{
    public class ProgressArgs : EventArgs
    {
        public int MaximumProgress { get; set; }
        public int CompletedProgress { get; set; }
        public Session Session { get; set; }
    
        public ProgressArgs(int maximumProgress, int completedProgress, Session session)
        {
            MaximumProgress = maximumProgress;
            CompletedProgress = completedProgress;
            Session = session;
        }
    }
}
