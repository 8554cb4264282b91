/*
 * Sets out how an install over a set of roles is run: callers subscribe to status, completion,
 * error and reboot events, call BeginInstall, may Cancel, and read InstallSucceeded.
 */
using System;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.XenApp.Interfaces;
using System.Collections.ObjectModel;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core
{
    public interface IInstallProvider
    {
        event EventHandler<InstallStatusEventArgs> InstallStatusChanged;
        event EventHandler Completed;
        event EventHandler Error;
        event EventHandler RebootRequested;
        void BeginInstall(ObservableCollection<IRole> roles);
        void Cancel();
        bool InstallSucceeded
        {
            get; 
        }
    }
}
