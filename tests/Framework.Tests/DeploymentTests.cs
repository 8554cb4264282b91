/*
 * Checks deployment steps and the IIS manager in process. A failing deployment has to undo the
 * steps that ran before it, an instance's deploy folder has to round-trip through backup and
 * restore, and IIS changes have to be visible to a manager created afterwards. Local groups and
 * IIS are pointed at folders under the host's temporary root through the LOCAL_GROUPS_ROOT and
 * IIS_ROOT environment variables. Static properties on IisManagerFactory choose the manager type
 * before Create. Private subclasses pass calls through to feature-instance methods and supply a
 * step that always throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// Deployment steps and the IIS manager as the framework runs them in process (under Mono).
    /// </summary>
    public class DeploymentTests : IDisposable
    {
        private readonly FrameworkHost host = new FrameworkHost();

        /// <summary>
        /// Environment variables are process-wide, so they are cleared here; otherwise a later test
        /// in the same process would still point at this test's deleted folder.
        /// </summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("LOCAL_GROUPS_ROOT", null);
            Environment.SetEnvironmentVariable("IIS_ROOT", null);
            host.Dispose();
        }

        [Fact]
        public void FailedDeploymentRollsBackTheStepsThatRan()
        {
            string template = Path.Combine(host.Root, "class", "template");
            Directory.CreateDirectory(template);
            File.WriteAllText(Path.Combine(template, "web.config"), "<configuration/>");
            string target = Path.Combine(host.Root, "deploy");
            string groups = Path.Combine(host.Root, "groups");
            Environment.SetEnvironmentVariable("LOCAL_GROUPS_ROOT", groups);
            // The group is created before the deployment runs, so the third step adds to an
            // existing group. The failing step's check reads the group's membership from a file of
            // the same name under the groups root.
            Obrotro.DeliveryServices.Framework.Utilities.LocalGroupManager.CreateGroup("StoreUsers", "Store users", false);
            var files = new FolderDTO { Name = "template", Files = new[] { new FileDTO { Name = "web.config" } } };

            // Steps run in list order: create the target folder, copy template/web.config into it,
            // add the built-in account to StoreUsers, then the failing step.
            var deployment = new FeatureDeployment
            {
                Steps =
                {
                    new CreateDirectoryStep(target),
                    new CopyTemplateFilesStep(Path.Combine(host.Root, "class"), files, target),
                    new AddBuiltinUsertoLocalGroupStep(@"NT AUTHORITY\NETWORK SERVICE", "StoreUsers"),
                    new FailingStep(() => File.Exists(Path.Combine(target, "web.config")) && File.ReadAllText(Path.Combine(groups, "StoreUsers")).Contains("NETWORK SERVICE"))
                }
            };

            // Execute lets the step's InvalidOperationException through. The flag shows that the
            // three earlier steps had run, and the missing target folder shows that their effects
            // were undone, down to the directory the first step created.
            Assert.Throws<InvalidOperationException>(() => deployment.Execute());
            Assert.True(((FailingStep)deployment.Steps[3]).SawEarlierSteps);
            Assert.False(Directory.Exists(target));
        }

        [Fact]
        public void InstanceFolderIsBackedUpAndRestored()
        {
            string deploy = Path.Combine(host.Root, "deploy");
            Directory.CreateDirectory(Path.Combine(deploy, "App_Data"));
            File.WriteAllText(Path.Combine(deploy, "App_Data", "settings.xml"), "v1");
            var instance = new ConfigurableFeatureInstanceBase(Guid.NewGuid(), Guid.NewGuid(), Guid.Empty,
                new InstanceProperties(new Dictionary<string, string> { { ConfigurableFeatureInstanceBase.DeployFolderKey, deploy } }), true, null);
            // The backup path comes from the instance rather than from host.Root, so the finally
            // block deletes it explicitly whether or not the assertions pass.
            string backup = instance.GetInstanceBackupPath("1.0");
            try
            {
                // Each step runs in a deployment of its own. The backup is taken at version 1.0,
                // settings.xml is then changed to v2, and restoring the 1.0 backup has to bring
                // back v1.
                new FeatureDeployment { Steps = { new BackupDeployedInstanceStep(instance, new Version(1, 0)) } }.Execute();
                File.WriteAllText(Path.Combine(deploy, "App_Data", "settings.xml"), "v2");
                new FeatureDeployment { Steps = { new RestoreDeployedInstanceBackupStep(instance, new Version(1, 0)) } }.Execute();

                Assert.Equal("v1", File.ReadAllText(Path.Combine(deploy, "App_Data", "settings.xml")));
            }
            finally
            {
                if (Directory.Exists(backup))
                {
                    Directory.Delete(backup, true);
                }
            }
        }

        [Fact]
        public void ApplicationPoolsSitesAndApplicationsOfIis()
        {
            Environment.SetEnvironmentVariable("IIS_ROOT", Path.Combine(host.Root, "iis"));
            // The assembly path and type name are static, so they stay set for later Create calls
            // anywhere in this process.
            IisManagerFactory.AssemblyPath = Path.Combine(FrameworkHost.BinDirectory, "Obrotro.DeliveryServices.Web.IIS8.dll");
            IisManagerFactory.IisManagerType = "Obrotro.DeliveryServices.Web.IIS8.Impl.WebManager8";
            string folder = Path.Combine(host.Root, "store");

            IIISManager iis = IisManagerFactory.Create();
            // Single fails the test unless the IIS state starts with exactly one site.
            IWebSite site = iis.Sites.Single();
            IAppPool pool = iis.CreateAppPool("StorePool", @"IIS APPPOOL\StorePool", null);
            iis.SetApplicationPool(iis.CreateApplication(site, "/Store", folder), pool);
            iis.StopApplicationPool("StorePool");

            // A fresh manager reads back what the first one saved rather than its in-memory
            // objects. The lower-case pool name shows that pool lookup ignores case, and the
            // identity given as IIS APPPOOL\StorePool counts as an app pool identity.
            iis = IisManagerFactory.Create();
            IWebApplication application = iis.FindApplication(site.Id, "/Store");
            Assert.Equal("StorePool", application.AppPool);
            Assert.Equal(folder, application.Folder);
            Assert.True(iis.FindAppPool("storepool").IsAppPoolIdentity());
            Assert.False(iis.CheckIfVirtualPathIsFree(site.Id, "/Store"));

            // After DestroyApplication, yet another manager finds nothing at /Store, so removal is
            // saved as well.
            iis.DestroyApplication(application);
            Assert.Null(IisManagerFactory.Create().FindApplication(site.Id, "/Store"));
        }

        [Fact]
        public void WebFeaturesAddThePoolsConfiguredAccountToTheirGroups()
        {
            Environment.SetEnvironmentVariable("IIS_ROOT", Path.Combine(host.Root, "iis"));
            Environment.SetEnvironmentVariable("LOCAL_GROUPS_ROOT", Path.Combine(host.Root, "groups"));
            IisManagerFactory.AssemblyPath = Path.Combine(FrameworkHost.BinDirectory, "Obrotro.DeliveryServices.Web.IIS8.dll");
            IisManagerFactory.IisManagerType = "Obrotro.DeliveryServices.Web.IIS8.Impl.WebManager8";
            // The pool is created through ServerManager with a specific-user identity, outside the
            // framework's manager. The account the steps use can therefore only come from the
            // pool's own configuration.
            using (var manager = new Microsoft.Web.Administration.ServerManager())
            {
                var model = manager.ApplicationPools.Add("StorePool").ProcessModel;
                model.IdentityType = Microsoft.Web.Administration.ProcessModelIdentityType.SpecificUser;
                model.UserName = @"CORP\svc";
                manager.CommitChanges();
            }
            IIISManager iis = IisManagerFactory.Create();
            IWebSite site = iis.Sites.Single();
            iis.SetApplicationPool(iis.CreateApplication(site, "/Store", Path.Combine(host.Root, "store")), iis.FindAppPool("StorePool"));
            var deployer = new Obrotro.DeliveryServices.Framework.Web.Deployment.WebFeatureDeployer(
                new FeatureClass { DirectoryPath = host.Root, TemplateFiles = new FolderDTO { Name = "template" } }, site.Id, "/Store", host.Root);

            // AddSteps only fills the deployer's step list. The group is created afterwards, and
            // only the first AddBuiltinUsertoLocalGroupStep runs, alone and with a null property
            // bag.
            new ExplicitCore().AddSteps(deployer);
            Obrotro.DeliveryServices.Framework.Utilities.LocalGroupManager.CreateGroup("ObrotroCWServiceReadUsers", null, false);
            deployer.Steps.OfType<AddBuiltinUsertoLocalGroupStep>().First().Execute(null);

            // Both the group membership and GetAppPoolAccount give the pool's configured user, not
            // an IIS APPPOOL account.
            Assert.Contains(@"CORP\svc", Obrotro.DeliveryServices.Framework.Utilities.LocalGroupManager.GetMembers("ObrotroCWServiceReadUsers"));
            Assert.Equal(@"CORP\svc", new DazzleResources().AppPoolAccount(deployer));
        }

        /// <summary>
        /// Passes through to AddDeploymentSteps of the base feature instance so the test can call
        /// it with its own deployer.
        /// </summary>
        private class ExplicitCore : Obrotro.DeliveryServices.Authentication.Explicit.Core.ExplicitCoreFeatureInstance
        {
            public ExplicitCore()
                : base(Guid.NewGuid(), Guid.NewGuid(), Guid.Empty, new InstanceProperties(new Dictionary<string, string>()), false, null)
            {
            }

            public void AddSteps(Obrotro.DeliveryServices.Framework.Web.Deployment.WebFeatureDeployer deployer)
            {
                AddDeploymentSteps(deployer);
            }
        }

        /// <summary>
        /// Passes through to GetAppPoolAccount of the base feature instance for the same reason.
        /// </summary>
        private class DazzleResources : Obrotro.DeliveryServices.DazzleResources.Installer.DazzleResourcesFeatureInstance
        {
            public DazzleResources()
                : base(Guid.NewGuid(), Guid.NewGuid(), Guid.Empty, new InstanceProperties(new Dictionary<string, string>()), false, null)
            {
            }

            public string AppPoolAccount(Obrotro.DeliveryServices.Framework.Web.Deployment.WebFeatureDeployer deployer)
            {
                return GetAppPoolAccount(deployer);
            }
        }

        /// <summary>
        /// Records whether the earlier steps' effects are present at the moment it runs, which is
        /// before any rollback, then always throws so that the deployment fails.
        /// </summary>
        private class FailingStep : DeploymentStep
        {
            private readonly Func<bool> earlierStepsDone;

            public FailingStep(Func<bool> earlierStepsDone)
            {
                this.earlierStepsDone = earlierStepsDone;
            }

            public bool SawEarlierSteps { get; private set; }

            public override void Execute(IDictionary<string, object> propertyBag)
            {
                SawEarlierSteps = earlierStepsDone();
                throw new InvalidOperationException("step failed");
            }
        }
    }
}
