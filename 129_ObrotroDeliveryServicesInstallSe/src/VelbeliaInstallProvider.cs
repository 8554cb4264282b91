/*
 * The constructor subscribes once to the context's error, shutdown, status and reboot-pending
 * events and re-raises each one as this provider's event. BeginInstall and Cancel pass straight
 * through to the context. InstallSucceeded is the state the two paths share: BeginInstall sets it,
 * and any later error clears it. Each event is raised only when it has a subscriber.
 */
using System;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.XenApp.Interfaces;
using System.Collections.ObjectModel;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core
{
    /// <summary>
    /// Adapts an IVelbeliaContext to IInstallProvider, turning engine callbacks into this provider's
    /// events raised with this as sender.
    /// </summary>
    public class VelbeliaInstallProvider : IInstallProvider
    {
        public event EventHandler<InstallStatusEventArgs> InstallStatusChanged;
        public event EventHandler Completed;
        public event EventHandler Error;
        public event EventHandler RebootRequested;

        private Velbelia.Common.IVelbeliaContext _context;

        public VelbeliaInstallProvider(Velbelia.Common.IVelbeliaContext context)
        {
            _context = context;
            _context.OnError += (sender, e) =>
            {
                OnError();
            };

            // Shutdown counts as completion whatever the progress or errors were, so Completed can
            // follow Error.
            _context.OnShutdown += (sender, e) =>
            {
                OnCompleted();
            };

            _context.OnStatusChanged += (sender, e) =>
            {
                // Status from any other sender is dropped. Everything is also dropped when nobody
                // listens to InstallStatusChanged, including the completion check below.
                if (sender == _context && InstallStatusChanged != null)
                {
                    InstallStatusEventArgs args = new InstallStatusEventArgs();
                    
                    args.Text = e.StatusText;
                    args.Value = e.Progress;
                    args.Total = e.Total;
                        
                    InstallStatusChanged(this, args);

                    // For example, Progress 5 of Total 5 raises Completed right after the status
                    // event, and a later shutdown raises it again.
                    if (e.Progress == e.Total)
                    {
                        OnCompleted();
                    }
                }
            };

            _context.OnRebootPending += (sender, args) =>
                {
                    if (RebootRequested != null)
                    {
                        RebootRequested(this, new EventArgs());
                    }
                };
        }

        public void BeginInstall(ObservableCollection<IRole> roles)
        {
            // Set before BeginInstall, so an error raised while BeginInstall is still running
            // clears it.
            InstallSucceeded = true;
            _context.BeginInstall();
        }

        public bool InstallSucceeded
        {
            get;
            private set;
        }

        public void Cancel()
        {
            _context.Cancel();
        }

        private void OnCompleted()
        {
            if (Completed != null)
            {
                Completed(this,new EventArgs()); 
            } 
        }

        private void OnError()
        {
            if (Error != null)
            {
                Error(this, new EventArgs());
            }
            // Cleared after the Error event, so handlers of Error still read the earlier value.
            InstallSucceeded = false;
        }
    }
}
