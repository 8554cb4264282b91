using System;
using System.IO;
using System.Xml;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Core;
using File = System.IO.File;

namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
	public class UpgradeTasks
	{
		// [PDE_BEG] Velbelia_UpgradeTasks_CheckForStoresNeedingSubscriptionMigration

		/// <summary>
		/// Does the framework require any subscription migration.
		/// </summary>
		public const string SubscriptionsRequireMigration = "UpgradeTasks.SubscriptionsRequireMigration";

		/// <summary>
		/// Upgrade code of the Msi to uninstall
		/// </summary>
		public const string MsiUpgradeCode = "UpgradeTasks.UpgradeCode";

		/// <summary>
		/// A version string to parse the framework record for.
		/// </summary>
		public const string RequiredByMsiVersionsOlderThan = "UpgradeTasks.RequiredByMsiVersionsOlderThan";

		/// <summary>
		/// Failure return property key.
		/// </summary>
		public const string FailurePropertyKey = "UpgradeTasks.Failure";

		/// <summary>
		/// Stores that for this version of Framework, all subscriptions modified need to be upgraded
		/// for the particular Msi version.
		/// </summary>
		/// <param name="engine">Trolley master engine providing DataStore access.</param>
		public static void CheckForStoresNeedingSubscriptionMigration(Engine engine)
		{
			bool needsMigration = false;
			try
			{
				const string fwFileRegKey = "HKEY_LOCAL_MACHINE\\Software\\Obrotro\\DeliveryServices\\FrameworkControllerData";
				string frameworkDir;

				// The returned failure is ignored; a null directory path covers both a missing key
				// and an unreadable value.
				RegistryHelper.GetValue(fwFileRegKey, "DirectoryPath", out frameworkDir);
				if (frameworkDir != null)
				{
					string xmlFile = Path.Combine(frameworkDir, "Framework.xml");

					// A missing or malformed Framework.xml throws inside IsMigrationRequired and
					// is caught below, giving false and setting the failure property.
					needsMigration = IsMigrationRequired(xmlFile);
				}
				else
				{
					VelbeliaLog.Instance.Write(
						LogCategory.Debug,
						"[UpgradeTasks::CheckForStoresNeedingSubscriptionMigration] No current installation, nothing to migrate");
				}

			}
			catch (Exception e)
			{
				VelbeliaLog.Instance.Write(
					LogCategory.Error,
					"[UpgradeTasks::CheckForStoresNeedingSubscriptionMigration] Exception caught attempting to check subscription migration status'{0}{1}",
					Environment.NewLine, e);

				engine.PropertyStore[FailurePropertyKey] = e.Message;
			}

			string needsMigrationText = needsMigration.ToString();
			// The result is written even after an exception, as "False", the text from
			// bool.ToString rather than "1" or "0".
			engine.PropertyStore[SubscriptionsRequireMigration] = needsMigrationText;
			VelbeliaLog.Instance.Write(
				LogCategory.Debug,
				"[UpgradeTasks::CheckForStoresNeedingSubscriptionMigration] Returning value: '{0}'. {1}",
				needsMigrationText, Environment.NewLine);
		}

		/// <summary>
		/// Check to see if the Framework.xml indicates that migration is required.
		/// </summary>
		/// <param name="xmlFileName">Path of the Framework.xml file.</param>
		/// <returns>True if any matching instance needs an update.</returns>
		internal static bool IsMigrationRequired(string xmlFileName)
		{
			bool needsMigration = false;

			XmlDocument xmlDoc = new XmlDocument();
			// The resolver is cleared so that loading the file never fetches external DTDs or
			// entities.
			xmlDoc.XmlResolver = null;

			xmlDoc.Load(xmlFileName);

			XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(xmlDoc.NameTable);
			xmlnsManager.AddNamespace("ds", "http://obrotro.com/delivery-services/2-0/framework/");

			// Only instances whose class element equals this GUID are checked; the namespace
			// prefix must match the one registered above or nothing is selected.
			var nodes = xmlDoc.SelectNodes("/ds:framework/ds:features/ds:instances/ds:instance[./ds:class='5af80ac4-488f-43bb-a162-3cfef90ea5ff']", xmlnsManager);

			if (nodes != null)
			{
				foreach (XmlNode node in nodes)
				{
					XmlNode needsUpdateValue = node.SelectSingleNode("ds:data/ds:item/ds:value[../ds:name='NeedsUpdate']", xmlnsManager);

					bool needsUpdate;
					// An item that is missing or not a boolean is ignored and does not count as
					// needing an update.
					if (needsUpdateValue != null && Boolean.TryParse(needsUpdateValue.InnerText, out needsUpdate))
					{
						// The result is true if any instance is true; a later false never resets
						// an earlier true.
						needsMigration = needsMigration ? true : needsUpdate;
					}
				}
			}
			return needsMigration;
		}

		// [PDE_END] Velbelia_UpgradeTasks_CheckForStoresNeedingSubscriptionMigration

		// [PDE_BEG] Velbelia_UpgradeTasks_SnapShotExistingConfiguration

		/// <param name="engine">Trolley master engine providing DataStore access.</param>
		public static void SnapShotExistingConfiguration(Engine engine)
		{
		}
		// [PDE_END] Velbelia_UpgradeTasks_SnapShotExistingConfiguration

		// [PDE_BEG] Velbelia_UpgradeTasks_RemoveConfiguredInstance

		/// <param name="engine">Trolley master engine providing DataStore access.</param>
		public static void RemoveConfiguredInstances(Engine engine)
		{
		}
		// [PDE_END] Velbelia_UpgradeTasks_RemoveConfiguredInstance

		// [PDE_BEG] Velbelia_UpgradeTasks_RemoveConfiguredClass

		/// <param name="engine">Trolley master engine providing DataStore access.</param>
		public static void RemoveConfiguredClasses(Engine engine)
		{
		}
		// [PDE_END] Velbelia_UpgradeTasks_RemoveConfiguredClass
	}
}
