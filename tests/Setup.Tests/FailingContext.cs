/*
 * Stands in for an installer context whose install fails at once: it is its own package provider,
 * offers no packages, has no engine or dialog provider, and its BeginInstall reports an error
 * instead of starting anything.
 */
using System;
using System.Collections.Generic;
using Obrotro.Velbelia.Common;

namespace Setup.Tests
{
    /// <summary>
    /// A context without packages that raises its error while its install starts.
    /// </summary>
    internal sealed class FailingContext : IVelbeliaContext, IPackageProvider
    {
        public event EventHandler OnShutdown;
        public event EventHandler<VelbeliaErrorEventArgs> OnError;
        public event EventHandler<VelbeliaMessageBoxEventArgs> OnMessageBox;
        public event EventHandler<InstallStatusEventArgs> OnStatusChanged;
        public event EventHandler OnRebootPending;
        public IVelbeliaEngine Engine { get { return null; } }
        /// <summary>
        /// The error is raised on the caller's thread, so any subscriber has handled it before
        /// BeginInstall returns.
        /// </summary>
        public void BeginInstall() { OnError(this, new VelbeliaErrorEventArgs("The install could not start.")); }
        public void Cancel() { }
        public IDialogInfoProvider GetDialogProvider() { return null; }
        public IPackageProvider GetPackageProvider() { return this; }
        public IEnumerable<IPackage> GetPackagesWhere(Predicate<IPackage> theyMatch) { return new IPackage[0]; }
        public void Refresh() { }
    }
}
