/*
 * Carries an install status message with progress and total values as doubles, so a listener can
 * work out a fraction such as Progress / Total.
 */
using System;

namespace Obrotro.Velbelia.Common
{
    public class InstallStatusEventArgs : EventArgs
    {
        public InstallStatusEventArgs(string statusText, double progress, double total)
        {
            StatusText = statusText;
            Progress = progress;
            Total = total;
        }

        public string StatusText { get; set; }
        public double Progress { get; set; }
        public double Total { get; set; }
    }
}
