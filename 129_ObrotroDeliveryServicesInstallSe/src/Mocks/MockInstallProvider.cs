/*
 * Simulates a role installation for testing without installing anything. BeginInstall runs a
 * background loop over the enabled roles, raising InstallStatusChanged with a growing percentage
 * and sleeping between roles. The constructor flags pick the outcome: success, an Error event or a
 * RebootRequested event. Completed is raised once the loop ends, whichever way it ended.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Obrotro.Velbelia.XenApp.Interfaces;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core.Mocks
{
	public class MockInstallProvider : IInstallProvider
    {
        public event EventHandler<InstallStatusEventArgs> InstallStatusChanged;
		public event EventHandler Completed;
        public event EventHandler Error;
        public event EventHandler RebootRequested;

        /// <summary>
        /// Replaced on each BeginInstall call; Cancel works on this field, so it needs BeginInstall
        /// to have run first.
        /// </summary>
        private BackgroundWorker _worker;
        /// <summary>
        /// When false, the first enabled role triggers the error path and no progress is reported.
        /// </summary>
        private bool _installSucceeds;
        /// <summary>
        /// When true and installs succeed, the first enabled role raises RebootRequested and the
        /// loop stops.
        /// </summary>
        private bool _reboot;

        public MockInstallProvider()
            : this(true, false)
        {
        }

        public MockInstallProvider(bool installSucceeds, bool reboot)
        {
            _installSucceeds = installSucceeds;
            _reboot = reboot;
        }

		public void BeginInstall(ObservableCollection<IRole> roles)
        {
            _worker = new BackgroundWorker();
            _worker.DoWork += (sender, e) =>
            {
                var enabledRoles = roles.Where(r => r.IsEnabled).ToList();
                var roleCount = enabledRoles.Count;
                // With 3 enabled roles this is 100 / 2 = 50, so reported values run 0, 50, 100.
                double valuePerRole = roleCount == 0 ? 100d : 100d / (roleCount - 1);

                bool first = true;
                // One args instance is shared by every status event, so Value accumulates across
                // roles.
                InstallStatusEventArgs args = new InstallStatusEventArgs();
                // Reset on each run; only the error path sets it back to false.
                InstallSucceeded = true;
                foreach (var role in enabledRoles)
                {
                    if (!role.IsEnabled)
                    {
                        continue;
                    }

                    args.Text = String.Format("Installing {0}...", role.DisplayName);
                    if (first)
                    {
                        args.Value = 0;
                    }
                    else
                    {
                        args.Value += valuePerRole;
                    }

                    if (!_installSucceeds)
                    {
                        InstallSucceeded = false;
                        OnError();
                        break;
                    }

                    if (_reboot)
                    {
                        OnRebootRequested();
                        break;
                    }

                    // Update the value
                    role_PropertyChanged(this, args);
                    first = false;

                    // Gives listeners a visible delay between status updates.
                    System.Threading.Thread.Sleep(3000);
                }
            };

			// Runs after DoWork returns, including after an error or reboot break, so Completed
			// always follows those events.
			_worker.RunWorkerCompleted += (sender, e) => {
				OnCompleted();
			};

			_worker.WorkerSupportsCancellation = true;
            _worker.RunWorkerAsync();
        }

        public bool InstallSucceeded { get; private set; }

        public void Cancel()
        {
            _worker.CancelAsync();
        }

        /// <summary>
        /// Fixed values; real progress is reported only through InstallStatusChanged.
        /// </summary>
        public long CurrentProgress
        {
            get { return 0; }
        }

        public long TotalProgress
        {
            get { return 100; }
        }

        void role_PropertyChanged(object sender, InstallStatusEventArgs e)
        {
            if (InstallStatusChanged != null)
            {
                InstallStatusChanged(sender, e);
            }
        }

        private void OnCompleted()
        {
            if (Completed != null)
            {
                Completed(this, new EventArgs());
            }
        }

        private void OnError()
        {
            // Cancellation is requested before listeners hear about the error.
            Cancel();
            if (Error != null)
            {
                Error(this, new EventArgs());
            }
        }

        private void OnRebootRequested()
        {
            if (RebootRequested != null)
            {
                RebootRequested(this, new EventArgs());
            }
        }
    }
}
