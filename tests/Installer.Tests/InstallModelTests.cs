using Microsoft.Practices.Unity;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.UserInterface.Wpf;
using Setup.Tests;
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
    }
}
