/*
 * Installs a group of packages by creating one child handler per sub-package through the factory
 * and adding each child's progress counter to this handler's counter. Start runs the required
 * sub-packages first and stops at the first one that is not allowed or fails; in that case the
 * default and optional ones are skipped and the group is marked Failed. Otherwise every default
 * and optional sub-package is attempted even if others fail, and the group is marked Successful.
 * _handlers is filled once in the constructor and every install and skip path looks packages up in
 * it, so any package in the required, default or optional lists must also be in SubPackages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// Handler for multiple package
    /// </summary>
    public class MultiPackageHandler : PackageHandler
    {
        /// <summary>
        /// Fixed progress total for the whole group, whatever the number of sub-packages.
        /// </summary>
        const int MAX_TICKS = 1000;

        private IHandlerFactory _hFactory;
        private Dictionary<IPackage, IPackageHandler> _handlers = new Dictionary<IPackage, IPackageHandler>();
        /// <summary>
        /// An empty group has no child counters, so it must move its own counter when it finishes.
        /// </summary>
        private bool _empty;
        private int _ticksPerPackage = 1;

        public MultiPackageHandler(IPackageGroup group, IHandlerFactory hFactory)
        {
            _hFactory = hFactory;

            _empty = group.SubPackages.Count == 0;
            Package = group;
            Progress = 0;
            Total = MAX_TICKS;

            Counter.ProgressItem = group;

            if (!_empty)
            {
                // Integer division, so 4 sub-packages give 250 ticks each and 3 give 333.
                _ticksPerPackage = Total / group.SubPackages.Count;

                foreach (var item in group.SubPackages)
                {
                    _handlers[item] = GetPackageHandler(item);
                    Counter.AddCounter(_handlers[item].Counter);
                }
            }
            else
            {
                // With no children nothing else would give the counter a total, so it is set
                // directly here.
                Counter.SetProgress(0, 1);
            }
        }

        public IPackageGroup Package { get; protected set; }

        public override void Start()
        {
            if (!Package.IsEnabled)
            {
                SkipGroup();
                return;
            }

            // Required sub-packages get the negation, so they run with continueOnFail false and
            // stop at the first failure.
            var failOnFail = true;
            Package.InstallState = PackageState.InProgress;
            if (!InstallAll(Package.RequiredSubPackages, !failOnFail))
            {
                SkipAll(Package.DefaultSubPackages);
                SkipAll(Package.OptionalSubPackages);

                FailGroup();
            }
            else
            {
                InstallAll(Package.DefaultSubPackages, failOnFail);
                InstallAll(Package.OptionalSubPackages, failOnFail);

                PassGroup();
            }
        }

        private bool SkipAll(Collection<IPackage> packages)
        {
            foreach (var pack in packages)
            {
                IPackageHandler handler = _handlers[pack];
                handler.Skip();
            }
            return true;
        }

        private bool InstallAll(Collection<IPackage> packages, bool continueOnFail)
        {
            var success = true;
            int index;
            int limit = packages.Count;
            for (index = 0; index < limit; index++)
			{
                IPackage package = packages[index];
                var handler = _handlers[package];

                // Installing needs the package enabled, its condition met and all its requirements
                // already Successful.
                if (!InstallAllowed(package))
                {
                    handler.Skip();
                    
                    // The last failing or refused package sets ExitCode, so earlier codes are
                    // overwritten.
                    ExitCode = -1;
                    if (continueOnFail)
                    {
                        continue;
                    }
                    success = false;
                    break;
                }

                handler.Start();

                // Success is read from the package's InstallState after Start, not from a return
                // value.
                if (package.InstallState != PackageState.Successful)
                {
                    ExitCode = handler.ExitCode;
                    success = false;

                    if (!continueOnFail)
                    {
                        break;
                    }
                }
			}
            
            //
            // get rest of counters
            // note - we use index at end of above loop since we break out if fail
            //
            for (int i = index + 1; i < limit; i++)
            {
                // For example, with 5 packages and a break at index 1, this skips 2, 3 and 4;
                // without a break index equals limit and nothing is skipped.
                _handlers[packages[i]].Skip();
            }
            return success;
        }

        private static bool InstallAllowed(IPackage package)
        {
            return (package.IsEnabled && ConditionIsTrue(package) && NoOutstandingRequirements(package));
        }

        private static bool ConditionIsTrue(IPackage package)
        {
            // A null or empty condition counts as met.
            return string.IsNullOrEmpty(package.Condition) || Expression.EvaluateCondition(package.Condition);
        }

        private static bool NoOutstandingRequirements(IPackage package)
        {
            foreach (var requiredPackage in package.Requires)
            {
                // A Skipped, Failed or not-yet-run requirement blocks the package.
                if (requiredPackage.InstallState != PackageState.Successful)
                {
                    return false;
                }
            }
            return true;
        }

        public override void Skip()
        {
            SkipGroup();
        }

        private void SkipGroup()
        {
            foreach (var handler in _handlers.Values)
            {
                handler.Skip();
            }
            Package.InstallState = PackageState.Skipped;
            // Children skip themselves above; only an empty group must complete its own counter.
            if (_empty)
            {
                Counter.SetProgress(Counter.Total, Counter.Total);
            }

        }

        private void FailGroup()
        {
            Package.InstallState = PackageState.Failed;
            if (_empty)
            {
                Counter.SetProgress(Counter.Total, Counter.Total);
            }
        }

        private void PassGroup()
        {
            Package.InstallState = PackageState.Successful;
            if (_empty)
            {
                Counter.SetProgress(Counter.Total, Counter.Total);
            }
        }

        private IPackageHandler GetPackageHandler(IPackage package)
        {
            var handler = _hFactory.CreateHandler(package);
            return handler;
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
