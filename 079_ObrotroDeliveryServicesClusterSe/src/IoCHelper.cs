/*
 * Builds the process-wide Unity container once, guarded by a static lock and a static flag, and
 * registers the PowerShell module providers, business-logic types, client proxy factory and
 * ServiceController that the service layer later resolves through IoC. The order of steps matters.
 * The command runner factory is resolved and given its folder before any module is registered.
 * Several singletons are then resolved eagerly, so their constructors run during setup rather than
 * on the first request.
 */
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.ClusterService.ClientProxy;
using Obrotro.DeliveryServices.ClusterService.PowerShell;
using Obrotro.DeliveryServices.ClusterService.PowerShell.Interfaces;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.PowerShell.Command.Runner;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.ClusterService.Service
{
	#region IoCHelper

	/// <summary>
	/// Handles IoC setup
	/// </summary>
	public class IoCHelper
	{
		/// <summary>
		/// Static, so the lock serializes SetupIoC across every IoCHelper instance, not just the
		/// one returned by Instance.
		/// </summary>
		private static readonly object SetupLock = new object();
		private static IoCHelper instance;
		/// <summary>
		/// Static and set only after every registration has succeeded; if any step throws, it stays
		/// false and the next call replaces the container and starts over.
		/// </summary>
		private static bool isSetup;

		public IoCHelper() { }
		/// <summary>
		/// Returns singleton
		/// </summary>
		public static IoCHelper Instance
		{
			get
			{
				Logger.TraceVerbose("[IoCHelper::Instance] Get");
				// Creates the object on first access; the public constructor still allows other
				// instances, but they all share the static lock and flag.
				return instance ?? (instance = new IoCHelper());
			}
		}

		/// <summary>
		/// Create and populate IoC container, ensure only once execution
		/// </summary>
		public void SetupIoC()
		{
			lock (SetupLock)
			{
				if (isSetup)
				{
					// Already set up. This shouldn't normally happen, so log it anyway
					Logger.TraceVerbose("[IoCHelper::SetupIoC] IoC container already populated");
					return;
				}

				Logger.TraceVerbose("[IoCHelper::SetupIoC] Populating the IoC container");

				// A fresh container replaces whatever IoC held before, so every registration below
				// goes into this one.
				IoC.SetContainer(new UnityContainer());

				IoC.RegisterType<ICommandRunnerFactory, CommandRunnerFactory>(new ContainerControlledLifetimeManager());

				// Resolving right away creates the singleton now, so Folder, read from the
				// InstallDir administration property, is set on the same instance that every later
				// resolve returns.
				var commandRunnerFactory = IoC.Resolve<ICommandRunnerFactory>();
				commandRunnerFactory.Folder = (string)StoreFrontRegistry.GetAdministrationProperty("InstallDir");
				IoC.RegisterType<IPowerShellModuleProvider, Admin.Utils.PowerShell.UtilsPowerShellModule>(
					"UtilsModule", new ContainerControlledLifetimeManager());

				// Instantiate module immediately so imported functions are registered
				// ReSharper disable once RedundantAssignment
				var adminPowerShellModule = IoC.Resolve<IPowerShellModuleProvider>("UtilsModule");

				IoC.RegisterType<IPowerShellModuleProvider, ClusterConfigurationBL>(
					"ClusterConfigModule", new ContainerControlledLifetimeManager());
				IoC.RegisterType<Admin.Utils.PowerShell.Interfaces.IUtilitiesBL, Admin.Utils.PowerShell.UtilitiesBL>(new ContainerControlledLifetimeManager());
				IoC.RegisterType<Admin.Utils.PowerShell.Interfaces.ICertificateBL, Admin.Utils.PowerShell.CertificateBL>(new ContainerControlledLifetimeManager());
				IoC.RegisterType<IClusterConfigurationBL, ClusterConfigurationBL>(new ContainerControlledLifetimeManager());
				IoC.RegisterType<IPowerShellModuleProvider, ConfigurationReplicationServicePowerShellModule>(
					"ConfigurationReplicationModule", new ContainerControlledLifetimeManager());

				IoC.RegisterInstance<IClientProxyFactory>(new ClientProxyFactory());
				IoC.RegisterInstance<ServiceHelper>(new ServiceHelper());

				// These resolves run the constructors inside the lock, so that work is done before
				// isSetup is set.
				IoC.Resolve<IPowerShellModuleProvider>("ClusterConfigModule");
				IoC.Resolve<IPowerShellModuleProvider>("ConfigurationReplicationModule");
				IoC.Resolve<IClusterConfigurationBL>();

				// Registered as an existing object, so every IoC.Resolve<ServiceController>()
				// returns this same instance.
				IoC.RegisterInstance<ServiceController>(new ServiceController());
				// Mark the setup to avoid populating multiple times
				isSetup = true;
			}
		}
	}

	#endregion
}
