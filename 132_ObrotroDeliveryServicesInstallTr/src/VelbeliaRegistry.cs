using System;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Core;

namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
	/// <summary>
	/// Static helper methods for registry access.
	/// </summary>
	public static class VelbeliaRegistry
	{
		// [PDE_BEG] Velbelia_VelbeliaRegistry_DeleteUninstallEntry

		/// <summary>
		/// The name of the feature for which it's uninstall entry is to be deleted.
		/// </summary>
		public const string FeatureNamePropertyKey = "VelbeliaRegistry.FeatureName";

		/// <summary>
		/// The name of the feature's uninstall entry.
		/// </summary>
		public const string UninstallEntryPropertyKey = "ARPKey";

		/// <summary>
		/// Failure return property key.
		/// </summary>
		public const string FailurePropertyKey = "VelbeliaRegistry.Failure";

		/// <summary>
		/// Register: root of roles set.
		/// </summary>
		private const string RolesKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Obrotro\Roles";

		/// <summary>
		/// Register: root of roles uninstall set.
		/// </summary>
		private const string UninstallKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

		/// <summary>
		/// Delete an Uninstall entry from the registry.
		/// </summary>
		/// <param name="engine">Trolley master engine providing DataStore access.</param>
		public static void DeleteUninstallEntry(Engine engine)
		{
			string uninstallEntryName = engine.PropertyStore[UninstallEntryPropertyKey];
			// The entry name comes from the shared "ARPKey" property rather than a key prefixed
			// with this class name, so it must be set by the surrounding installer flow.
			string uninstallEntry = UninstallKey + "\\" + uninstallEntryName;

			IRegistry reg = Velbelia.Common.ServiceLocator.GetService<IRegistry>();
			// An entry that is already gone counts as success, so running this step again during
			// uninstall is harmless.
			if (!reg.KeyExists(uninstallEntry))
			{
				VelbeliaLog.Instance.Write(
					LogCategory.Debug,
					"[VelbeliaRegistry::DeleteUninstallEntry] The VELBELIA uninstall entry was already removed.");
				return;
			}

			try
			{
				reg.DeleteKey(uninstallEntry);
			}
			catch (Exception e)
			{
				VelbeliaLog.Instance.Write(
					LogCategory.Error,
					"[VelbeliaRegistry::DeleteUninstallEntry] Exception caught attempting to delete VELBELIA uninstall entry '{0}':{1}{2}{3}{4}",
					uninstallEntry, Environment.NewLine, e.Message, Environment.NewLine, e.StackTrace);
				// A failed delete only records a failure; it does not stop the workflow.
				engine.PropertyStore[FailurePropertyKey] = e.Message;
			}
		}

		// [PDE_END] Velbelia_VelbeliaRegistry_DeleteUninstallEntry

		// [PDE_BEG] Velbelia_VelbeliaRegistry_DeleteFeatureEntry

		/// <summary>
		/// Delete the VELBELIA feature entry
		/// </summary>
		/// <param name="engine">Trolley master engine providing DataStore access.</param>
		public static void DeleteFeatureEntry(Engine engine)
		{
			string featureName = engine.PropertyStore[FeatureNamePropertyKey];
			// An empty feature name would point at the Roles root itself, which the existence
			// check does not rule out.
			string reg = RolesKey + "\\" + featureName;
			IRegistry regReg = Velbelia.Common.ServiceLocator.GetService<IRegistry>();
			// A missing feature key is logged at Debug and treated as already removed, and no
			// failure is set.
			if (!regReg.KeyExists(reg))
			{
				VelbeliaLog.Instance.Write(
					LogCategory.Debug,
					"[VelbeliaRegistry::DeleteFeatureEntry] The VELBELIA feature could not be found: '{0}'",
					featureName);
				return;
			}

			try
			{
				regReg.DeleteKey(reg);
			}
			catch (Exception e)
			{
				VelbeliaLog.Instance.Write(
					LogCategory.Error,
					"[VelbeliaRegistry::DeleteFeatureEntry] Exception caught attempting to delete VELBELIA feature entry '{0}':{1}{2}{3}{4}",
					reg, Environment.NewLine, e.Message, Environment.NewLine, e.StackTrace);
				engine.PropertyStore[FailurePropertyKey] = e.Message;
			}


		}

		// [PDE_END] Velbelia_VelbeliaRegistry_DeleteFeatureEntry

	}
}
