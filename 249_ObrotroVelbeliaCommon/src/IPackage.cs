/*
 * Defines package states, requested actions and results, along with the package contract. The
 * contract exposes identity, condition and display text, enabled and excluded flags, links to
 * required, excluded and dependent packages, and constraints. Several PackageState names are
 * aliases that share a value with an earlier member. For example, Successful equals Installed, so
 * a switch cannot list both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Obrotro.Velbelia.Common
{
    public enum PackageState
    {
        // ReSharper disable InconsistentNaming
        NotInstalled,
        Failed,
        Installing,
        Installed,
        Skipped,
        SkippedForReboot,
        Suspended,
        Uninstalling,
        Upgradable,
        Obsolete,
        InstalledNewerVersion,
        RebootRequired,
        Broken,
        Unknown,
        InstallSuccess,
        NotRequired,
        UpdateAvailable,
        PartiallyInstalled,
        Missing,
        NotNeeded,
        Ineligible,
        Excluded,
        InstallPaused,
        // Names that other versions of the packages and screens use for the states above.
        AlreadyInstalled = Installed,
        Successful = Installed,
        Uninstalled = NotInstalled,
        ReadyUpgrade = Upgradable,
        LaterVersionInstalled = InstalledNewerVersion,
        InstallFailed = Failed,
        InstallationFailed = Failed,
        RebootPending = SkippedForReboot,
        InstallPending = Installing,
        UninstallPending = Uninstalling
        // ReSharper restore InconsistentNaming
    }

    public enum PackageAction
    {
        // ReSharper disable InconsistentNaming
        NoAction,
        Install,
        Upgrade,
        Uninstall,
        // ReSharper restore InconsistentNaming
    }

    public enum PackageResult
    {
        // ReSharper disable InconsistentNaming
        NoResult,
        Failed,
        Skipped,
        SkippedForReboot,
        Succeeded,
        Suspended
        // ReSharper restore InconsistentNaming
    }

    /// <summary>
    /// Inherits INotifyPropertyChanged, so listeners can follow changes to members such as
    /// InstallState.
    /// </summary>
    public interface IPackage : System.ComponentModel.INotifyPropertyChanged
    {
        string Id { get; }
        string DisplayName { get; }
        string Condition { get; }
        string HelpText { get; }
        string Notes { get; }
        bool IsEnabled { get; }
        bool IsExcluded { get; }

        Collection<IPackage> Requires { get; }
        Collection<IPackage> Excludes { get; }
        Collection<IPackage> Dependents { get; }
        Collection<PackageConstraint> Constraints { get; }
        bool CanEnable();
        bool Enable();
        bool CanDisable();
        bool Disable();
        void AddDependent(IPackage p);
        void AddExclusion(IPackage p);
        void RefreshState();
        /// <summary>
        /// Unlike the other properties it is settable, so callers can record a new state directly.
        /// </summary>
        PackageState InstallState { get; set; }
        Dictionary<string, string> ToDictionary();
    }
}
