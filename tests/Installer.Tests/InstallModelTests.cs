using System;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.UserInterface.Wpf;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The installer's presentation model over a context that fails while its install starts.
    /// </summary>
    public class InstallModelTests
    {
        [Fact]
        public void AnErrorRaisedWhileTheInstallStartsEndsInstalling()
        {
            var context = new FailingContext();
            var container = new UnityContainer();
            container.RegisterInstance<IVelbeliaContext>(context);
            container.RegisterInstance<IPackageProvider>(context);
            var model = new InstallModel(container);

            model.InstallAsync();

            Assert.False(model.Installing);
        }

        private sealed class FailingContext : IVelbeliaContext, IPackageProvider
        {
            public event EventHandler OnShutdown;
            public event EventHandler<VelbeliaErrorEventArgs> OnError;
            public event EventHandler<VelbeliaMessageBoxEventArgs> OnMessageBox;
            public event EventHandler<InstallStatusEventArgs> OnStatusChanged;
            public event EventHandler OnRebootPending;
            public IVelbeliaEngine Engine { get { return null; } }
            public void BeginInstall() { OnError(this, new VelbeliaErrorEventArgs("The install could not start.")); }
            public void Cancel() { }
            public IDialogInfoProvider GetDialogProvider() { return null; }
            public IPackageProvider GetPackageProvider() { return this; }
            public IEnumerable<IPackage> GetPackagesWhere(Predicate<IPackage> theyMatch) { return new IPackage[0]; }
            public void Refresh() { }
        }
    }
}
