/*
 * Contract for the object that starts or cancels an installation and exposes the engine and the
 * dialog and package providers. It raises shutdown, error, message-box, status and reboot-pending
 * events.
 */
using System;
using System.Resources;

namespace Obrotro.Velbelia.Common
{
    public interface IVelbeliaContext
    {
        void BeginInstall();
        void Cancel();
        IVelbeliaEngine Engine { get; }

        IDialogInfoProvider GetDialogProvider();
        IPackageProvider GetPackageProvider();

        event EventHandler OnShutdown;
        event EventHandler<VelbeliaErrorEventArgs> OnError;
        event EventHandler<VelbeliaMessageBoxEventArgs> OnMessageBox;
        event EventHandler<InstallStatusEventArgs> OnStatusChanged;
        event EventHandler OnRebootPending;
    };
}
