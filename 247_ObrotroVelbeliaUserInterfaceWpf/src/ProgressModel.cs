/*
 * Drives a progress bar running from 0 to Total (100) for a list of packages. Each package is
 * worth Total divided by the count. Packages not in NotInstalled at construction are counted at
 * once, and the rest raise a ceiling, currentMaxAllowed, as their InstallState changes. A
 * background loop started by StartTicking creeps Progress toward that ceiling between package
 * events. Stop ends the loop and fills the bar.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows.Threading;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.UserInterface.Wpf
{
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "EXPERIENCE: Created by XAML")]
    public class ProgressModel : ViewModelBase
    {
        //_packages contains the list of packages, needs to be installed/uninstalled
        private IList<IPackage> _packages;

        //_installingPackages is list of packages currently in install progress
        private IList<IPackage> _installingPackages;

        /// <summary>
        /// Step added per 50 ms tick, about 3.8 per second. With four packages, a 25-point share
        /// takes roughly 6.6 seconds to creep across.
        /// </summary>
        private double smallIncrement = .19;
        /// <summary>
        /// Share of Total per package; 100 over 4 packages gives 25.
        /// </summary>
        private double packageIncrement;
        /// <summary>
        /// Ceiling the ticker creeps toward, raised by one share for each counted package.
        /// </summary>
        private double currentMaxAllowed = 0;
        /// <summary>
        /// Set by Stop and read by the ticker loop to end it.
        /// </summary>
        private bool shutdown = false;
        /// <summary>
        /// Keeps StartTicking from starting a second worker.
        /// </summary>
        private bool started = false;

        public ProgressModel(IList<IPackage> packages)
        {
            _packages = packages;
            _installingPackages = new List<IPackage>();
            Total = 100;
            //if there are packages in list, packageIncrement is given equal increment for each package in the list
            if (_packages.Count > 0)
            {
                // Total is a double, so the share is not rounded: 3 packages give 33.33 each.
                packageIncrement = Total / packages.Count;

                foreach (var package in _packages)
                {
                    // Packages already past NotInstalled, such as AlreadyInstalled, count as done
                    // immediately and are not watched.
                    if (package.InstallState != PackageState.NotInstalled)
                    {
                        currentMaxAllowed += packageIncrement;
                        Progress = currentMaxAllowed;
                    }
                    else
                    {
                        package.PropertyChanged += new PropertyChangedEventHandler(
                            delegate(object sender, PropertyChangedEventArgs e)
                                {
                                    if (e.PropertyName == "InstallState")
                                    {
                                        var pac = (IPackage) sender;

                                        // Dispatcher.Invoke runs the update on the dispatcher
                                        // thread and waits for it. InstallPending raises the
                                        // ceiling and records the package without moving Progress,
                                        // leaving the ticker to creep up. Any other state snaps
                                        // Progress to the ceiling, adding the share first only for
                                        // a package never recorded as pending. Trace with 4
                                        // packages, one already installed: start at 25; B goes
                                        // pending and the ceiling becomes 50; B succeeds and
                                        // Progress is 50; C jumps straight to NotRequired, so
                                        // ceiling and Progress become 75.
                                        Dispatcher.Invoke(new Action(
                                                              () =>
                                                                  {
                                                                      if (pac.InstallState == PackageState.InstallPending)
                                                                      {
                                                                          currentMaxAllowed += packageIncrement;
                                                                          _installingPackages.Add(pac);
                                                                      }
                                                                      else
                                                                      {
                                                                          if (!_installingPackages.Contains(pac))
                                                                          {
                                                                              currentMaxAllowed += packageIncrement;
                                                                          }
                                                                          Progress = currentMaxAllowed;
                                                                      }
                                                                  }));
                                    }
                                });
                    }
                }
            }
            else
            {
                // An empty list shows a full bar at once.
                Progress = Total;
            }
        }

        //Progress keeps track of the current progress of installation
        public double Progress
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        public double Total
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        public void Stop()
        {
            // The loop sees shutdown on its next pass, after at most one more sleep.
            shutdown = true;
            Progress = Total;
        }

        //Background worker thread advances the progress bar by 0.19 every 50 ms.
        public void StartTicking()
        {
            // Repeat calls return here, so only one worker runs.
            if (started)
            {
                return;
            }
            started = true;
            System.ComponentModel.BackgroundWorker progressWorker = new System.ComponentModel.BackgroundWorker();
            progressWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((sender, e) =>
                {
                    while (!shutdown)
                    {
                        double newProgress = Progress + smallIncrement;
                        // A step is applied only while it stays below the ceiling, so ticking
                        // alone never reaches the last counted share. At a ceiling of 50 it stops
                        // just under 50 until a package event snaps it.
                        if (newProgress < currentMaxAllowed)
                        {
                            Dispatcher.Invoke(new Action(() => Progress = newProgress));
                        }
                        Thread.Sleep(50);
                    }
                });
            progressWorker.RunWorkerAsync();
        }
    }
}
