/*
 * Drives the installer engine in this process. CreateEngine copies the media into the test's
 * folder, points the Windows Installer root there, seeds the properties of a silent command line
 * and adds the extensions with the setup's user interface last. The tests then run the engine,
 * build the screens' models on a Unity container, and check engine properties, files under the
 * folder, and the models' events and state. The environment variable and the registry are shared
 * by the whole process, which is why the assembly turns test parallelization off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Microsoft.Win32;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Install.ServerSetup;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;
using Obrotro.DeliveryServices.Install.ServerSetup.UserInterface;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Config;
using Obrotro.Velbelia.Core;
using Obrotro.Velbelia.Detection;
using Obrotro.Velbelia.MediaLocator;
using Obrotro.Velbelia.Registration;
using Obrotro.Velbelia.Resource;
using Obrotro.Velbelia.Workflow;
using Obrotro.Velbelia.XenApp.Interfaces;
using Xunit;

namespace Setup.Tests
{
    /// <summary>
    /// The installer engine in this process with the server setup's extensions (as its program
    /// folder's configuration lists them), and the setup screens' models on it, registered as the
    /// setup's Main registers them for its window.
    /// </summary>
    public class ServerSetupTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a folder of its own for the
        /// media copy, the installer root and INSTALLDIR.
        /// </summary>
        private readonly string _folder = TestEnvironment.NewFolder();

        /// <summary>
        /// Only the folder is removed here; the registry key of the registry search test is deleted
        /// inside that test.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ModelsShowTheEnginesRolesAndInstallTheSelectedRoleThroughIt()
        {
            SetupUserInterface setup;
            Engine engine = CreateEngine("install", out setup);
            var provider = new VelbeliaInstallProvider(setup);
            var progress = new List<double>();
            int completed = 0;
            // Each status change is stored as the part done, Value over Total; the list only needs
            // to be non-empty.
            provider.InstallStatusChanged += (sender, e) => progress.Add(e.Value / e.Total);
            // Counts Completed events during the silent run, which must report at least once.
            provider.Completed += (sender, e) => completed++;

            // The silent install of the edition's default roles reports through the setup's context.
            engine.Run();

            Assert.Equal(0, engine.ExitCode);
            Assert.True(completed > 0);
            Assert.NotEmpty(progress);
            // A fresh machine has no platform key yet, and the registry helper records that as its
            // failure text.
            Assert.Equal("Registry key 'HKEY_LOCAL_MACHINE\\SOFTWARE\\Obrotro\\DeliveryServices' not found", engine.PropertyStore["RegistryHelper.Failure"]);
            Assert.Equal("False", engine.PropertyStore["UpgradeTasks.SubscriptionsRequireMigration"]);
            Assert.Equal("1", engine.PropertyStore["FilesystemFolder.Result"]);

            // The same registrations as the setup's Main makes; the command line object is itself
            // built on the container.
            var container = new UnityContainer();
            IVelbeliaContext context = setup;
            container.RegisterInstance(context);
            container.RegisterInstance(context.Engine);
            container.RegisterInstance(context.GetRoleProvider());
            container.RegisterInstance(typeof(VelbeliaCommandLine), new VelbeliaCommandLine(container));
            container.RegisterInstance<IInstallProvider>(provider);
            var model = new InstallModel(container);
            var commandLine = container.Resolve<VelbeliaCommandLine>();

            Assert.True(commandLine.IsParameterSet("Silent"));
            Assert.Equal(string.Empty, commandLine.GetParameter("install"));
            Assert.False(commandLine.IsParameterSet("noconsole"));
            Assert.Equal(InstallMode.RoleBased, model.Mode);
            Assert.Equal("Install", engine.PropertyStore["InstallMode"]);
            Assert.Equal("Standard", model.Editions.Single().Id);

            // Selecting the single edition fills the role groups and the roles in the order
            // checked below.
            model.SelectEdition(model.Editions[0]);
            Assert.Equal("ServerRoles", model.RoleGroups.Single().Id);
            Assert.Equal(new[] { "DeliveryServicesRole", "ReceiverRole", "MonitoringRole" }, model.Roles.Select(role => role.Id));

            // The commit page: the role selected is installed by the engine's install sequence. (The
            // screens' models are made after it: Mono's dispatcher runs only the first call that
            // another thread hands it, so they would wait on the install's worker thread.)
            IRole receiver = model.Roles.Single(role => role.Id == "ReceiverRole");
            // Enable returns true when the role can be marked for install.
            Assert.True(receiver.Enable());
            // A second Completed handler releases the wait; the counting handler stays attached.
            // The 60 second bound makes a stuck install fail the test instead of hanging it.
            var done = new ManualResetEvent(false);
            provider.Completed += (sender, e) => done.Set();
            provider.BeginInstall(model.Roles);
            Assert.True(done.WaitOne(60000));

            Assert.True(provider.InstallSucceeded);
            // The products file lives under the installer root that CreateEngine set through
            // WINDOWS_INSTALLER_ROOT.
            Assert.Contains("Obrotro Receiver Client Packages", File.ReadAllText(Path.Combine(_folder, "msi", "products")));
            // Each role is wrapped as the screen wraps it, to read its installed and selected
            // state after the install.
            var roles = model.Roles.ToDictionary(role => role.Id, role => new RoleViewModel(role, model));
            Assert.True(roles["DeliveryServicesRole"].IsInstalled && roles["ReceiverRole"].IsInstalled && roles["ReceiverRole"].IsSelected);
            Assert.Equal(new[] { "Delivery Services core", "Management console" }, roles["DeliveryServicesRole"].SelectedFeatures.Select(feature => feature.DisplayName));
            Assert.Empty(roles["DeliveryServicesRole"].MissingPrerequisites);
            Assert.False(roles["MonitoringRole"].IsSelected || roles["MonitoringRole"].IsFullyIntegrated);
            engine.Shutdown();
        }

        [Fact]
        public void AnErrorRaisedWhileTheInstallStartsIsNotReportedAsSuccess()
        {
            // The context raises its error synchronously, so InstallSucceeded can be read right
            // after BeginInstall with no wait.
            var provider = new VelbeliaInstallProvider(new FailingContext());

            provider.BeginInstall(null);

            Assert.False(provider.InstallSucceeded);

            // The SDK setup's model on such a context is no longer installing.
            var context = new FailingContext();
            // The same object is registered as context and as package provider, and it offers no
            // packages.
            var container = new UnityContainer();
            container.RegisterInstance<IVelbeliaContext>(context);
            container.RegisterInstance<IPackageProvider>(context);
            var model = new Obrotro.XenApp.SdkSetup.UserInterface.InstallModel(container);

            model.InstallAsync();

            Assert.False(model.Installing);
        }

        [Fact]
        public void SdkSetupModelInstallsTheEnabledPackagesThroughTheContext()
        {
            SetupUserInterface setup;
            // Naming ReceiverRole adds it to the default roles, so it is among the packages
            // checked below.
            Engine engine = CreateEngine("ReceiverRole", out setup);
            engine.Run();
            // As the SDK setup's start registers them for its window.
            var container = new UnityContainer();
            IVelbeliaContext context = setup;
            container.RegisterInstance(context);
            container.RegisterInstance<IPackageProvider>(context.GetPackageProvider());
            var model = new Obrotro.XenApp.SdkSetup.UserInterface.InstallModel(container);
            var done = new ManualResetEvent(false);
            bool succeeded = false;
            // Only InstallCompleted sets succeeded; InstallFailed just releases the wait, so a
            // failure shows in the assertion.
            model.InstallCompleted += (sender, e) => { succeeded = true; done.Set(); };
            model.InstallFailed += (sender, e) => done.Set();

            // Fills Packages from the context's package provider.
            model.SelectPackages();
            Assert.Contains(model.Packages, package => package.Id == "ReceiverRole");
            Assert.DoesNotContain(model.Packages, package => package.Id == "MonitoringRole");
            model.InstallAsync();
            Assert.True(done.WaitOne(60000));

            Assert.True(succeeded);
            Assert.False(model.Installing);
            engine.Shutdown();
        }

        [Fact]
        public void RegistrySearchWithoutValueNameFindsAnExistingKey()
        {
            // A unique key name keeps a leftover key from an earlier run from matching. The key is
            // made empty: the search has no value name, so the key's existence alone counts.
            string key = "SetupTests" + Guid.NewGuid().ToString("N");
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\" + key).Close();
            var engine = new Engine();
            var document = new XmlDocument();
            document.LoadXml("<RegistrySearch xmlns='" + DetectionExtension.VelbeliaNamespace + "' Id='K' Hive='LocalMachine' Path='SOFTWARE' Key='" + key + "'><ResultProperty>KeyFound</ResultProperty></RegistrySearch>");
            var search = new RegistrySearch(engine, document.DocumentElement.CreateNavigator(), new LocalDetectionRegistry());

            // The search object is run twice; the second run must read the registry again rather
            // than reuse the first result.
            search.Execute();
            Assert.Equal("1", engine.PropertyStore["KeyFound"]);
            Assert.True(search.IsPresent);

            // Once the key is gone, a later run no longer finds it.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\" + key);
            search.Execute();
            Assert.Equal("0", engine.PropertyStore["KeyFound"]);
            Assert.False(search.IsPresent);
            engine.Shutdown();
        }

        [Fact]
        public void PropertiesThatReferToEachOtherStopTheFullEvaluation()
        {
            var engine = new Engine();
            // Each property refers to the other, so full evaluation could recurse without end.
            engine.PropertyStore["Left"] = "[Right]";
            engine.PropertyStore["Right"] = "[Left]";

            // Run on a task so that a hang is bounded. Wait wraps the thrown exception in an
            // AggregateException; if the ten seconds pass instead, Wait returns false and
            // Assert.Throws fails.
            var evaluation = System.Threading.Tasks.Task.Run(() => Expression.FullyEvaluateString("[Left]"));
            var error = Assert.Throws<AggregateException>(() => evaluation.Wait(TimeSpan.FromSeconds(10)));
            Assert.IsType<VelbeliaException>(error.InnerException);
            engine.Shutdown();
        }

        /// <summary>
        /// The engine with the extensions of the setup's program folder, on a copy of the media, as
        /// a silent install starts it (/install, or /install:role adds that role to the defaults).
        /// </summary>
        private Engine CreateEngine(string install, out SetupUserInterface setup)
        {
            // The engine works on a copy of the media inside the test folder.
            string media = TestEnvironment.CopyMedia(_folder);
            // Set before the engine is made; the variable is process-wide.
            Environment.SetEnvironmentVariable("WINDOWS_INSTALLER_ROOT", Path.Combine(_folder, "msi"));
            var engine = new Engine();
            engine.PropertyStore["DVDRoot"] = media;
            engine.PropertyStore["CommandLineArgs.silent"] = "silent";
            engine.PropertyStore["CommandLineArgs.install"] = install;
            // The chained assignment gives the command-line property and the engine property the
            // same folder.
            engine.PropertyStore["CommandLineArgs.Properties.INSTALLDIR"] = engine.PropertyStore["INSTALLDIR"] = Path.Combine(_folder, "DeliveryServices");
            setup = new SetupUserInterface();
            // The configuration file is added only after every extension is in.
            foreach (VelbeliaExtension extension in new VelbeliaExtension[] { new ConfigExtension(), new ResourceExtension(), new MediaLocatorExtension(), new SetupPackageExtension(), new DetectionExtension(), new RegistrationExtension(), new WorkflowExtension(), setup })
            {
                engine.AddExtension(extension);
            }
            engine.AddConfigFile(Path.Combine(media, "Velbelia", "Setup.xml"));
            return engine;
        }

        /// <summary>
        /// The detection registry on Mono's registry: Mono has no OpenRemoteBaseKey, so the hive is
        /// opened on this machine and its keys are read through the setup's DetectionRegistry.
        /// </summary>
        private sealed class LocalDetectionRegistry : IDetectionRegistry
        {
            /// <summary>
            /// OpenRemoteBaseKey sets Hive on the DetectionRegistry it returns, not on this object.
            /// </summary>
            public RegistryHive Hive { get; set; }

            public IDetectionRegistry OpenRemoteBaseKey(RegistryHive hive)
            {
                // Opens the hive of this machine in the default view and wraps it in the setup's
                // DetectionRegistry, which reads the keys and values.
                return new DetectionRegistry { Hive = hive, RegKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default) };
            }

            /// <summary>
            /// The machine name is ignored; the hive is always opened locally.
            /// </summary>
            public IDetectionRegistry OpenRemoteBaseKey(RegistryHive hive, string machineName) { return OpenRemoteBaseKey(hive); }
            /// <summary>
            /// A new instance of this class, so later opens are local too.
            /// </summary>
            public IDetectionRegistry GetNewDetectionRegistry() { return new LocalDetectionRegistry(); }
            /// <summary>
            /// Reads on this object itself throw; keys and values are reached through the
            /// DetectionRegistry that OpenRemoteBaseKey returns.
            /// </summary>
            public IDetectionRegistry OpenSubKey(string path) { throw new NotSupportedException(); }
            public string[] GetSubKeyNames() { throw new NotSupportedException(); }
            public object GetValue(string name) { throw new NotSupportedException(); }
            public object GetValue(string name, object defaultValue) { throw new NotSupportedException(); }
            /// <summary>
            /// Nothing to close: this object holds no key.
            /// </summary>
            public void Close() { }
        }
    }
}
