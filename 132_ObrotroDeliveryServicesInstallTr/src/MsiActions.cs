using System;
using System.Diagnostics;
using System.Linq;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Core;
using Microsoft.Deployment.WindowsInstaller;

namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
	/// <summary>
	/// Helper tasks for Msi installation / uninstall / upgrade
	/// </summary>
	public static class MsiActions
	{
		// [PDE_BEG] Install_Stage_Two_To_Five_Tasks_MigrateOldFramework_MsiActions_UninstallMsiUsingUpgradeCode

		/// <summary>
		/// Msi upgrade code property key.
		/// </summary>
		public const string MsiUpgradeCode = "MsiActions.UpgradeCode";

		/// <summary>
		/// Failure property key.
		/// </summary>
		public const string FailurePropertyKey = "MsiActions.Failure";

		/// <summary>
		/// Uninstall msi using upgrade code
		/// </summary>
		/// <param name="engine">Trolley master engine providing DataStore access.</param>
		public static void UninstallMsiUsingUpgradeCode(Engine engine)
		{
			var upgradeCode = engine.PropertyStore[MsiUpgradeCode];

			try
			{
				// A missing code is thrown into the catch block below so that it is reported
				// through the same failure property.
				if (string.IsNullOrEmpty(upgradeCode))
				{
					throw new Exception("No Msi upgrade code specified.");
				}
				// Only the first related product is removed; any other installed products with the
				// same upgrade code are left in place.
				var productToUninstall = ProductInstallation.GetRelatedProducts(upgradeCode).FirstOrDefault();
				if (productToUninstall != null)
				{
					VelbeliaLog.Instance.Write(
						LogCategory.Debug,
						"[MsiActions::UninstallMsiUsingUpgradeCode] Uninstalling Msi - Name: {0}, ProductCode '{1}'",
						productToUninstall.ProductName, productToUninstall.ProductCode);

					// Execute the msiexec.exe with the product code and /quiet option to silently uninstall it
					string arguments = String.Format("/uninstall {0} {1}", productToUninstall.ProductCode, "/quiet");

					// UseShellExecute is false, so msiexec is resolved from the process path and
					// no shell window appears.
					var processStartInfo = new ProcessStartInfo("msiexec", arguments)
					{
						WindowStyle = ProcessWindowStyle.Hidden,
						UseShellExecute = false,
					};

					Process process = Process.Start(processStartInfo);
					process.WaitForExit();
					// A failed or cancelled msiexec sets the failure through the catch below.
					ThrowIfMsiexecFailed(process.ExitCode);

					VelbeliaLog.Instance.Write(
						LogCategory.Debug,
						"[MsiActions::UninstallMsiUsingUpgradeCode] Uninstalled Msi - Name: {0}, ProductCode '{1}'",
						productToUninstall.ProductName, productToUninstall.ProductCode);

				}
			}
			catch (Exception e)
			{
				VelbeliaLog.Instance.Write(
					LogCategory.Error,
					"[MsiActions::UninstallMsiUsingUpgradeCode] Exception caught attempting to uninstall Msi '{0}{1}{2}{3}{4}",
					upgradeCode, Environment.NewLine, e.Message, Environment.NewLine, e.StackTrace);

				engine.PropertyStore[FailurePropertyKey] = e.Message;
			}
		}

		// [PDE_END] Install_Stage_Two_To_Five_Tasks_MigrateOldFramework_MsiActions_UninstallMsiUsingUpgradeCode

		// [PDE_BEG] Install_Stage_Two_To_Five_Tasks_MigrateOldFramework_MigrateReceiverInstallers_MsiActions_UninstallMsiUsingProductCode

		// [PDE_BEG] Velbelia_MsiActions_UninstallMsi

		/// <summary>
		/// Msi product code property key.
		/// </summary>
		public const string MsiProductCode = "MsiActions.MsiProductCode";

		/// <summary>
		/// Uninstall msi using product code
		/// </summary>
		/// <param name="engine">Trolley master engine providing DataStore access.</param>
		public static void UninstallMsiUsingProductCode(Engine engine)
		{
			var productCode = engine.PropertyStore[MsiProductCode];

			try
			{
				if (string.IsNullOrEmpty(productCode))
				{
					throw new Exception("No Msi upgrade code specified.");
				}
				// Product codes are compared with ordinal ==, so the configured code must match
				// MSI's braces and uppercase exactly.
				var productToUninstall = ProductInstallation.AllProducts.FirstOrDefault(prod => prod.ProductCode == productCode);
				// A product that is not installed is silently skipped and no failure is set.
				if (productToUninstall != null)
				{
					VelbeliaLog.Instance.Write(
						LogCategory.Debug,
						"[MsiActions::UninstallMsiUsingProductCode] Uninstalling Msi - Name: {0}, ProductCode '{1}'",
						productToUninstall.ProductName, productToUninstall.ProductCode);

					// Execute the msiexec.exe with the product code and /quiet option to silently uninstall it
					string arguments = String.Format("/uninstall {0} {1}", productToUninstall.ProductCode, "/quiet");

					var processStartInfo = new ProcessStartInfo("msiexec", arguments)
					{
						WindowStyle = ProcessWindowStyle.Hidden,
						UseShellExecute = false,
					};

					Process process = Process.Start(processStartInfo);
					process.WaitForExit();
					// A failed or cancelled msiexec sets the failure through the catch below.
					ThrowIfMsiexecFailed(process.ExitCode);

					VelbeliaLog.Instance.Write(
						LogCategory.Debug,
						"[MsiActions::UninstallMsiUsingProductCode] Uninstalled Msi - Name: {0}, ProductCode '{1}'",
						productToUninstall.ProductName, productToUninstall.ProductCode);

				}
			}
			catch (Exception e)
			{
				VelbeliaLog.Instance.Write(
					LogCategory.Error,
					"[MsiActions::UninstallMsiUsingProductCode] Exception caught attempting to uninstall Msi '{0}{1}{2}{3}{4}",
					productCode, Environment.NewLine, e.Message, Environment.NewLine, e.StackTrace);

				engine.PropertyStore[FailurePropertyKey] = e.Message;
			}
		}

		// [PDE_END] Velbelia_MsiActions_UninstallMsi

		/// <summary>
		/// Throws for an msiexec exit code that is a failure; 3010 and 1641 are successes that need
		/// (or started) a reboot.
		/// </summary>
		private static void ThrowIfMsiexecFailed(int exitCode)
		{
			if (exitCode != 0 && exitCode != 3010 && exitCode != 1641)
			{
				throw new Exception(String.Format("msiexec exited with code {0}.", exitCode));
			}
		}
	}
}
