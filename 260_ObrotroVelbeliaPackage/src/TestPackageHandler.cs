using System;
using System.Threading;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// The test package handler. Used to perform fake operations on packages that are
    /// not meant to be installed.
    /// </summary>
    public partial class TestPackageHandler : PackageHandler
    {
        /// <summary>
        /// Creates a new <see cref="TestPackageHandler"/> instance.
        /// </summary>
        /// <param name="package"></param>
        public TestPackageHandler(IBasicPackage package)
        {
            Package = package;
            // Progress runs from 0 to 100; Install and Uninstall step it by ten, ten times, to
            // reach the total.
            Progress = 0;
            Total = 100;
            Counter.ProgressItem = package;
            Counter.SetProgress(0, 100);
        }

        /// <summary>
        /// Gets the package to operate on.
        /// </summary>
        public IBasicPackage Package { get; private set; }

        /// <summary>
        /// Runs the test package install.
        /// </summary>
        public override InstallResult Install()
        {
            if (!Package.IsEnabled)
            {
                // Disabled packages are marked Skipped and their progress is filled to the total,
                // so an overall progress display still completes.
                Skip();
                return InstallResult.Skipped;
            }

            // Ten steps of 50 ms take about half a second, simulating work without touching the
            // system.
            for (int i = 0; i < 10; i++)
            {
                Thread.Sleep(50);
                // The step adds to whatever the counter already holds, so a handler that is run
                // twice would push progress past 100.
                Counter.SetProgress(Counter.Progress + 10, 100);
            }

            Package.InstallState = PackageState.Installed;

            return InstallResult.Success;
        }

        /// <summary>
        /// Skips the test package install.
        /// </summary>
        public override void Skip()
        {
            // Setting progress equal to total marks this package's share of the progress as
            // complete.
            Counter.SetProgress(Counter.Total, Counter.Total);
            Package.InstallState = PackageState.Skipped;
        }

        /// <summary>
        /// Runs the test package uninstall.
        /// </summary>
        public override InstallResult Uninstall()
        {
            if (!Package.IsEnabled)
            {
                Skip();
                return InstallResult.Skipped;
            }

            // Same simulated timing as Install: ten steps of 10 out of 100 with a 50 ms pause
            // each.
            for (int i = 0; i < 10; i++)
            {
                Thread.Sleep(50);
                Counter.SetProgress(Counter.Progress + 10, 100);
            }

            Package.InstallState = PackageState.Uninstalled;

            return InstallResult.Success;
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
