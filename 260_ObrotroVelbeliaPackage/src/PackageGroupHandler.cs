/*
 * Runs a group of packages by handing each member to its own handler, created by a factory, and
 * combining their results. The constructor builds one handler per subpackage, stores it by package
 * and adds its counter to the group's counter. Install runs the required members first and stops
 * at the first failure or required reboot, then tries the default and optional members while
 * tolerating failures. Uninstall walks all members and leaves alone any that other strict groups
 * still need. Both use the same rules for combining results, and the On helpers raise the group's
 * event and fill its counter.
 */
using Obrotro.Velbelia.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace Obrotro.Velbelia.Package
{
    public class PackageGroupHandler : PackageHandler
    {
        /// <summary>
        /// The tick total that is split evenly across the members.
        /// </summary>
        private const int MAX_TICKS = 1000;
        /// <summary>
        /// initializes a new instance of PackageGroupHandler
        /// </summary>
        /// <param name="group">the package group handled by this instance.</param>
        /// <param name="hFactory">the factory creating the handlers of the subpackages.</param>
        public PackageGroupHandler(IPackageGroup group, IHandlerFactory hFactory)
        {
            _hFactory = hFactory;
            // An empty group gets no handlers.
            _empty = (group.SubPackages.Count == 0);
            _provider = ServiceLocator.GetService<IPackageProvider>();
            Package = group;
            Progress = 0;
            Total = MAX_TICKS;
            Counter.ProgressItem = group;

            if (!_empty)
            {
                // This is integer division. Example: 3 members get 333 ticks each, with 1 tick
                // left over.
                _ticksPerPackage = Total / group.SubPackages.Count;
                foreach (var package in group.SubPackages)
                {
                    var handler = GetPackageHandler(package);
                    _handlers[package] = handler;
                    // Adding each child's counter lets the group's progress follow its members.
                    Counter.AddCounter(handler.Counter);
                }
            }
            else
            {
                // For an empty group, progress is set to 0 out of 1.
                Counter.SetProgress(0, 1);
            }
        }

        IHandlerFactory _hFactory;
        bool _empty;
        IPackageProvider _provider;
        /// <summary>
        /// max number of progress bar ticks per package
        /// </summary>
        int _ticksPerPackage = 1;

        /// <summary>
        /// Gets the package associated with this handler.
        /// </summary>
        public IPackageGroup Package { get; protected set;}

        /// <summary>
        /// Dictionary of Packages to Handler
        /// </summary>
        Dictionary<IPackage, IPackageHandler> _handlers = new Dictionary<IPackage, IPackageHandler>();

        #region IHandler Members

        /// <summary>
        /// Installs all the packages associated with this class.
        /// </summary>
        public override InstallResult Install()
        {
            #region IsEnabled Condition
            // For a disabled group, every child handler is skipped and the group reports itself as
            // skipped.
            if (!Package.IsEnabled)
            {
                OnSkipped();
                return InstallResult.Skipped;
            }
            #endregion
            var packageGroup = this.Package;

            Events.OnPackageInstalling(Package, String.Empty);
            // Required members stop at the first failure. The group returns only this result, so
            // failures among default or optional members never change it.
            var result = InstallAll(packageGroup.RequiredSubPackages, false);
            if (result == InstallResult.Failed)
            {
                // After a required failure the remaining members are skipped, so none of them runs
                // later.
                SkipAll(packageGroup.DefaultSubPackages);
                SkipAll(packageGroup.OptionalSubPackages);
                OnFailed();
            }
            else
            {
                if (result == InstallResult.SuccessRebootRequired)
                {
                    // don't bother continuing if we require a reboot.
                    // we need to skip any packages in this group, so the main handler
                    // for this group won't try to run them.
                    SkipAll(packageGroup.DefaultSubPackages);
                    SkipAll(packageGroup.OptionalSubPackages);
                    OnSuccess();
                }
                else
                {
                    // Default and optional members continue past failures, and their results are
                    // discarded; the group still reports success.
                    InstallAll(packageGroup.DefaultSubPackages, true);
                    InstallAll(packageGroup.OptionalSubPackages, true);
                    OnSuccess();
                }
            }
            return result;
        }

        private bool SkipAll(Collection<IPackage> packages)
        {
            for (int i = 0; i < packages.Count; i++)
            {
                var package = packages[i];
                var handler = _handlers[package];
                handler.Skip();
            }
            return true;
        }

        private InstallResult InstallAll(Collection<IPackage> packages, bool continueOnFail)
        {
            // Walks the list in order. A package installs only if its condition and requirements
            // hold at that moment, so an earlier member can satisfy a later member's Requires.
            int pcount = packages.Count;
            int i; int j;
            InstallResult result = InstallResult.NotSpecified;
            InstallResult[] pckResults = new InstallResult[pcount];
            for (i = 0; i < pcount; i++)
            {
                var package = packages[i];
                var handler = _handlers[package];
                if (!InstallAllowed(package))
                {
                    handler.Skip();
                    pckResults[i] = InstallResult.Skipped;
                    // A package that may not install counts as skipped, which the final tally
                    // treats like a failure, and it sets ExitCode to -1.
                    ExitCode = -1;
                    if (continueOnFail == false) 
                    {
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }
                pckResults[i] = handler.Install();

                if (pckResults[i] != InstallResult.Success && 
                    pckResults[i] != InstallResult.SuccessRebootRequested && 
                    pckResults[i] != InstallResult.SuccessRebootRequired)
                {
                    // The group's ExitCode takes the code of the last failing child.
                    ExitCode = handler.ExitCode;
                    if (continueOnFail == false) 
                    {
                        break; // we failed and failures are critical, so skip all remaining subpackages.
                    }
                    else
                    {
                        continue;
                    }
                }

                // A required reboot ends the walk even in continue mode, and the remaining members
                // are then skipped.
                if (pckResults[i] == InstallResult.SuccessRebootRequired)
                {
                    break;
                }
            }

            // Skip any remaining packages
            for (j = i = i + 1; j < pcount; j++)
            {
                var p = packages[j];
                _handlers[p].Skip();
                pckResults[j] = InstallResult.Skipped;
            }

            // The order of precedence is reboot required, then failed or skipped, then reboot
            // requested, then success. Example: Success, SuccessRebootRequested and Skipped
            // combine to Failed. An empty list gives Success.
            if (pckResults.Contains(InstallResult.SuccessRebootRequired))
            {
                result = InstallResult.SuccessRebootRequired;
            }
            else if (pckResults.Contains(InstallResult.Failed) || pckResults.Contains(InstallResult.Skipped))
            {
                result = InstallResult.Failed;
            }
            else if (pckResults.Contains(InstallResult.SuccessRebootRequested))
            {
                result = InstallResult.SuccessRebootRequested;
            }
            else
            {
                result = InstallResult.Success;
            }

            return result;
        }

        public override InstallResult Uninstall()
        {
            var packageIsEnabled = Package.IsEnabled;
            if (!packageIsEnabled)
            {
                // A disabled group still uninstalls its default and optional members, continuing
                // past failures. It leaves the required members alone and raises no group events.
                var toSkip = Package.DefaultSubPackages.Concat(Package.OptionalSubPackages).ToList();
                return UninstallAll(toSkip, true);
            }
            Events.OnPackageUninstalling(Package, String.Empty);
            // Every member is tried, and the group fails if any member's uninstall failed.
            var result = UninstallAll(Package.SubPackages, true);
            if (result == InstallResult.Failed)
            {
                OnFailed();
            }
            else
            {
                OnUninstallSuccess();
            }
            return result;
        }

        private InstallResult UninstallAll(IList<IPackage> packages, bool continueOnFailure)
        {
            int i = 0;
            int cnt = packages.Count;
            InstallResult result = InstallResult.Success;
            InstallResult[] pckResults = new InstallResult[packages.Count];
            for (i = 0; i < cnt; i++)
            {
                var package = packages[i];
                var handler = _handlers[package];

                // A member that is not installed counts as success without its handler being
                // called.
                if (package.InstallState == PackageState.NotInstalled)
                {
                    pckResults[i] = InstallResult.Success;
                    continue;
                }
                // A member still needed elsewhere is skipped but counted as success, so it does
                // not fail the group.
                if (StillInUse(package))
                {
                    handler.Skip();
                    pckResults[i] = InstallResult.Success;
                    continue;
                }
                pckResults[i] = handler.Uninstall();
                if (pckResults[i] != InstallResult.Success && 
                    pckResults[i] != InstallResult.SuccessRebootRequested && 
                    pckResults[i] != InstallResult.SuccessRebootRequired)
                {
                    ExitCode = handler.ExitCode;
                    if (continueOnFailure == false) 
                    {
                        break; // we failed and failures are critical, so skip all remaining subpackages.
                    }
                    else
                    {
                        continue;
                    }
                }

                if (pckResults[i] == InstallResult.SuccessRebootRequired)
                {
                    break;
                }
            }

            // Skip any remaining packages
            for (int j = i = i + 1; j < cnt; j++)
            {
                var p = packages[j];
                _handlers[p].Skip();
                pckResults[j] = InstallResult.Skipped;
            }

            if (pckResults.Contains(InstallResult.SuccessRebootRequired))
            {
                result = InstallResult.SuccessRebootRequired;
            }
            else if (pckResults.Contains(InstallResult.Failed) || pckResults.Contains(InstallResult.Skipped))
            {
                result = InstallResult.Failed;
            }
            else if (pckResults.Contains(InstallResult.SuccessRebootRequested))
            {
                result = InstallResult.SuccessRebootRequested;
            }
            else
            {
                result = InstallResult.Success;
            }

            return result;
        }

        private bool StillInUse(IPackage package)
        {
            // A member counts as in use when some dependent is installed, is not enabled, and is a
            // strict group that lists it as required. This group itself is excluded from the
            // check.
            foreach (var currentParent in package.Dependents)
            {
                if(currentParent.InstallState != PackageState.NotInstalled && !currentParent.IsEnabled && IsDemandingParent(currentParent, package)
                   && (currentParent != this.Package))
                {
                    VelbeliaLog.Instance.Write(LogCategory.Info, "{0} is still required by {1}", package.Id, currentParent.Id);
                    return true;
                }
            }
            return false;
        }

        private static bool IsDemandingParent(IPackage parent, IPackage child)
        {            
            // Only groups can demand a child, so a plain package returns false.
            var currentGroup = parent as IPackageGroup;
            if (currentGroup == null)
            {
                return false;
            }
            return (currentGroup.IsStrict && currentGroup.RequiredSubPackages.Contains(child));
        }

        private static bool InstallAllowed(IPackage package)
        {
            return package.IsEnabled && ConditionIsTrue(package) && NoOutstandingRequirements(package);
        }

        private static bool ConditionIsTrue(IPackage package)
        {
            // A null or empty condition means no condition, so the package may install.
            return string.IsNullOrEmpty(package.Condition) || Expression.EvaluateCondition(package.Condition);
        }

        private static bool NoOutstandingRequirements(IPackage package)
        {
            foreach (var subPackage in package.Requires)
            {
                // Any required package that is not in the Installed state blocks the install. An
                // empty Requires list allows it.
                if (subPackage.InstallState != PackageState.Installed)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Skips the package setup.
        /// </summary>
        public override void Skip()
        {
            OnSkipped();
        }
        #endregion
        #region private members
        private void OnSkipped()
        {
            // This skips every child handler, including those of required members.
            foreach (var subPackage in _handlers.Values)
            {
                subPackage.Skip();
            }
            Events.OnPackageSkipped(Package, string.Empty);
            Counter.SetProgress(Counter.Total, Counter.Total);
        }

        private void OnFailed()
        {
            OnFailed("An error occurred while updating one of {0}'s subcomponents.", Package.DisplayName);
        }

        private void OnFailed(string message, params object[] args)
        {
            Events.OnPackageFailed(Package, message, args);
            Counter.SetProgress(Counter.Total, Counter.Total);
        }

        private void OnSuccess()
        {
            Events.OnPackageInstalled(Package, "{0} was installed successfully", Package.DisplayName);
            Counter.SetProgress(Counter.Total, Counter.Total);
        }

        private void OnUninstallSuccess()
        {
            Events.OnPackageUninstalled(Package, "{0} was uninstalled successfully.", Package.DisplayName);
            Counter.SetProgress(Counter.Total, Counter.Total);
        }

        #endregion
        private IPackageHandler GetPackageHandler(IPackage package)
        {
            // The factory chooses the handler type for each package, and this group works with it
            // only through the IPackageHandler interface.
            var handler = _hFactory.CreateHandler(package);
            return handler;
        }

        /// <summary>
        /// Validation always passes.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }
    }
}
