/*
 * Read-only view of progress and status, with events for window closing, UI shutdown, errors, and
 * each package starting, finishing or failing.
 */
using System;

namespace Obrotro.Velbelia.Common
{
    public interface IUserInterfaceUpdate
    {
        long TotalProgress { get; }

        long CurrentProgress { get; }

        string StatusInformation { get; }

        event EventHandler ClosedWindow;
        event EventHandler ShutdownUI;
        event EventHandler<VelbeliaErrorEventArgs> VelbeliaError;

        event EventHandler<PackageEventArgs> PackageStarted;
        event EventHandler<PackageEventArgs> PackageFinished;
        event EventHandler<PackageEventArgs> PackageFailed;
    }
}
