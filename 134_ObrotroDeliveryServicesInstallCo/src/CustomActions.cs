/*
 * Supplies Windows Installer custom actions that pass the product version to deferred actions, run
 * a shared configuration controller through the pre-install, snapshot, install, post-install,
 * removal and cleanup steps, and turn its progress events into installer progress messages.
 * PopulateCustomActionData has to run first so that each deferred action finds a Version entry in
 * its CustomActionData. The pre-install step captures a registry value and stores it in an XML
 * file under the common application data folder. The post-install step reads that value back and
 * writes it to the registry, so these two steps must run in that order. The controller and the
 * persisted store are both created lazily and held in static fields.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.InstallController;
using Obrotro.DeliveryServices.InstallController.Configuration;
using Obrotro.DeliveryServices.InstallController.Constants;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;

namespace Obrotro.DeliveryServices.InstallControllerCustomAction
{
    using System.ComponentModel;

    /// <summary>
    /// Define Custom Actions to be used by InstallController
    /// </summary>
    [Localizable(false)]
    public class CustomActions
    {
        #region Constants
        /// <summary>
        /// Key under which the product version travels in each CustomActionData string;
        /// GetVersionFromData reads it back under the same key.
        /// </summary>
        private const string VersionKey = "Version";

        /// <summary>
        /// Key of the persisted entry that carries the serialised registry values from the
        /// pre-install step to the post-install step.
        /// </summary>
        private const string RegDataKey = "RegistryData";
        #endregion

        #region Properties
        /// <summary>
        /// The only entry in the lookup that GetPreservedRegistryValues hands to the controller, so
        /// it is the one registry value carried across the install.
        /// </summary>
        private static readonly PreserveRegistryLookupEntry preserveOneTimeEnabled =
            new PreserveRegistryLookupEntry("SOFTWARE\\Obrotro\\DeliveryServicesManagement\\Plugins\\OneTimeConfiguration",
                "IsEnabled");

        /// <summary>
        /// Folder under the common application data directory; it holds the persisted data file and
        /// is also passed to the configuration controller.
        /// </summary>
        private static readonly string backupLocationRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obrotro", "Storefront Install");
        private static readonly string dictionaryDataPath = Path.Combine(backupLocationRoot, "CustomActionData.dict");

        private static PersistentCustomActionData persitentDictionary;

        private static PersistentCustomActionData PersistedData
        {
            // Created on first use, and the constructor loads any file already at
            // dictionaryDataPath. Data saved by the pre-install step can therefore be found by the
            // post-install step even when this store object is new.
            get { return persitentDictionary ?? (persitentDictionary = new PersistentCustomActionData(dictionaryDataPath)); }
        }

        /// <summary>
        /// the config
        /// </summary>
        
        private static ConfigurationController installConfiguration;

        private static ConfigurationController GetConfigurationController(Session session)
        {
            // Later calls reuse the controller built with the session passed on the first call in
            // this process.
            return installConfiguration ?? (installConfiguration = new ConfigurationController(backupLocationRoot, session));
        }
        #endregion

        #region MSI Methods

        [CustomAction]
        public static ActionResult PopulateCustomActionData(Session session)
        {
            // Hide cancel button during actions not using the progress bar.
            CustomActionHideCancel(session);

            // With ProductVersion 3.5.0, the data holds one pair, Version=3.5.0.
            var data = new CustomActionData {{VersionKey, session["ProductVersion"]}};

            // A deferred action sees only the property named after itself as its CustomActionData,
            // so the same string is copied to each action name listed here.
            session["ConfigurePreInstallConfiguration"] = data.ToString();
            session["ConfigurePostInstallConfiguration"] = data.ToString();

            session["SnapshotConfiguration"] = data.ToString();
            session["RemoveConfiguredFeatures"] = data.ToString();
            session["ConfigureInstallation"] = data.ToString();

            session["UpgradeCertificateGeneration"] = data.ToString();

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult ConfigurationCleanUp(Session session)
        {
            session.Log("Begin ConfigurationCleanUp");
            var controller = GetConfigurationController(session);
            // Snapshots older than this version constant are deleted before the store file and the
            // registry trees are removed.
            controller.DeleteSnapshotsOlderThan(InstallConstants.Zeus3StoreFrontSnapshotVersion, true);

            // clean up any stored data
            PersistedData.Clear();

            // remove our registry settings.
            RegistryKey platform = Registry.LocalMachine.OpenSubKey(StoreFrontRegistry.PlatformRegistryKeyPath);

            // OpenSubKey serves only as an existence test, because DeleteSubKeyTree throws for a
            // missing key; each tree is deleted only when it is found.
            if (platform != null)
            {
                Registry.LocalMachine.DeleteSubKeyTree(StoreFrontRegistry.PlatformRegistryKeyPath);
            }

            RegistryKey admin = Registry.LocalMachine.OpenSubKey(StoreFrontRegistry.AdminRegistryKeyPath);

            if (admin != null)
            {
                Registry.LocalMachine.DeleteSubKeyTree(StoreFrontRegistry.AdminRegistryKeyPath);
            }

            session.Log("Begin ConfigurationCleanUp");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult RollbackConfigurationCleanUp(Session session)
        {
            // Rollback only drops the persisted data file; snapshots and registry trees are left
            // as they are.
            session.Log("Begin RollbackConfigurationCleanUp");

            // clean up any stored data
            PersistedData.Clear();

            session.Log("Begin RollbackConfigurationCleanUp");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult ConfigurePreInstallConfiguration(Session session)
        {
            session.Log("Begin ConfigurePreInstallConfiguration");

            try
            {
                var controller = GetConfigurationController(session);
                controller.NotifyProgress += (sender, args) => HandleProgressNotification(args);
                // The version comes from this action's own CustomActionData, which
                // PopulateCustomActionData filled.
                controller.ConfigurePreInstallConfiguration(GetVersionFromData(session.CustomActionData));

                // Captures the registry values to carry across the install as one XML string.
                string serialisedValue = GetPreservedRegistryValues(controller);

                // An empty result stores nothing, and the post-install step then skips the
                // write-back.
                if (!string.IsNullOrEmpty(serialisedValue))
                {
                    PersistedData.Add(RegDataKey, serialisedValue);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown, so the installer fails the action
                // instead of seeing success.
                session.Log(string.Format("ConfigurePreInstallConfiguration: {0}", ex));

                // up from here, we need to cancel everything to tell the user something went wrong.
                throw;
            }

            session.Log("End ConfigurePreInstallConfiguration");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult ConfigurePostInstallConfiguration(Session session)
        {
            session.Log("Begin ConfigurePostInstallConfiguration");

            try
            {
                var controller = GetConfigurationController(session);
                controller.NotifyProgress += (sender, args) => HandleProgressNotification(args);
                controller.ConfigurePostInstallConfiguration(GetVersionFromData(session.CustomActionData));

                // The string indexer returns an empty string when the key was never stored, for
                // example when the pre-install step captured nothing.
                string serialisedValue = PersistedData[RegDataKey];

                if (!string.IsNullOrEmpty(serialisedValue))
                {
                    string value = serialisedValue;

                    // The value is copied out first because Clear empties the store and deletes
                    // its file before the values are written back.
                    PersistedData.Clear();

                    // Deserialises the XML captured before install and has the controller write
                    // those values to the registry.
                    WritePreservedRegistryValues(controller, value);
                }
            }
            catch (Exception ex)
            {
                session.Log(string.Format("ConfigurePostInstallConfiguration: {0}", ex));

                throw;
            }

            session.Log("End ConfigurePostInstallConfiguration");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult SnapshotConfiguration(Session session)
        {
            session.Log("Begin SnapshotConfiguration");

            var controller = GetConfigurationController(session);
            controller.NotifyProgress += (sender, args) => HandleProgressNotification(args);
            // The snapshot is tagged with the version taken from this action's CustomActionData.
            controller.CreateVersionSnapshot(GetVersionFromData(session.CustomActionData));

            session.Log("End SnapshotConfiguration");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult RemoveConfiguredFeatures(Session session)
        {
            session.Log("Begin RemoveConfiguredFeatures");

            var controller = GetConfigurationController(session);
            controller.NotifyProgress += (sender, args) => HandleProgressNotification(args);
            controller.RemoveConfiguredFeatures(false);

            session.Log("End RemoveConfiguredFeatures");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult RemoveInstalledClasses(Session session)
        {
            session.Log("Begin RemoveConfiguredFeatures");

            var controller = GetConfigurationController(session);
            controller.NotifyProgress += (sender, args) => HandleProgressNotification(args);
            controller.RemoveInstalledClasses(false);

            session.Log("End RemoveInstalledClasses");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult ConfigureInstallation(Session session)
        {
            session.Log("Begin ConfigureInstallation");

            var controller = GetConfigurationController(session);
            controller.NotifyProgress += (sender, args) => HandleProgressNotification(args);
            controller.ConfigureInstallation(GetVersionFromData(session.CustomActionData));

            session.Log("End ConfigureInstallation");
            return ActionResult.Success;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The Version constructor throws on text that isn't a dotted number; for example "3.5.0"
        /// gives Major 3, Minor 5 and Build 0.
        /// </summary>
        private static Version GetVersionFromData(CustomActionData data)
        {
            return new Version(data[VersionKey]);
        }

        private static string GetPreservedRegistryValues(ConfigurationController controller)
        {
            // The collection initializer adds the shared entry, and the controller then fills in
            // its current registry value.
            PreserveRegistryLookup valuesToPreserve = new PreserveRegistryLookup
                                                      {
                                                          preserveOneTimeEnabled
                                                      };

            // Populate registry values for plugin.
            controller.PopulateRegistryValuesToPreserve(valuesToPreserve);

            // Serialized values are returned to final method to persist and write to registry.
            return valuesToPreserve.GetSerializedList();
        }

        private static void WritePreservedRegistryValues(ConfigurationController controller, string serialisedValues)
        {
            if (!string.IsNullOrEmpty(serialisedValues))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof (PreserveRegistryLookup));
                StringReader readerSerialnum = new StringReader(serialisedValues);
                // DTD processing is prohibited and no resolver is set, so the reader never fetches
                // external content while parsing.
                XmlReader safeReader = XmlReader.Create(readerSerialnum, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });

                PreserveRegistryLookup values = (PreserveRegistryLookup) xmlSerializer.Deserialize(safeReader);
                controller.WriteRegistryValuesToPreserve(values);
            }
        }

        [CustomAction]
        public static ActionResult CustomActionHideCancel(Session session)
        {
            // Builds a two-field integer record and sends it as a CommonData message;
            // PopulateCustomActionData calls this to hide the Cancel button.
            Record record = new Record(2);
            record.SetInteger(1, 2);
            record.SetInteger(2, 0);

            session.Message(InstallMessage.CommonData, record);

            return ActionResult.Success;
        }

        /// <summary>
        /// A notification with CompletedProgress 0 and MaximumProgress 10 resets the bar to a total
        /// of 10. Each later notification sends a one-tick message.
        /// </summary>
        private static void HandleProgressNotification(ProgressArgs progressArgs)
        {
            // Defaults to one tick per custom action.
            if (progressArgs.CompletedProgress == 0)
            {
                ResetProgress(progressArgs.Session, progressArgs.MaximumProgress);
            }
            else
            {
                NumberOfTicksPerActionData(progressArgs.Session, 1);
            }
        }

        /// <summary>
        /// Resets the progress bar to the starting position.
        /// </summary>
        /// <param name="session">The current MSI session.</param>
        /// <param name="maximumTicks">The maximum tick increments.</param>
        private static void ResetProgress(Session session, int maximumTicks)
        {
            // Fields are set as strings. maximumTicks is formatted with the invariant culture so
            // the digits don't depend on the machine's locale; for example, 10 becomes "10".
            Record record = new Record(4);
            record[1] = "0";
            record[2] = maximumTicks.ToString(CultureInfo.InvariantCulture);
            record[3] = "0"; // no backwards.
            record[4] = "0";

            session.Message(InstallMessage.Progress, record);

            // as we are resetting the bar, we also need to reset the ticks per progress item.
            NumberOfTicksPerActionData(session, 1);
        }

        /// <summary>
        /// Sets the number of ticks per progress item.
        /// </summary>
        /// <param name="session">The current MSI session.</param>
        /// <param name="ticks">The number of ticks per item.</param>
        private static void NumberOfTicksPerActionData(Session session, int ticks)
        {
            // Sends a Progress message whose second field carries the tick count, formatted with
            // the invariant culture.
            Record record = new Record(3);
            record[1] = "2";
            record[2] = ticks.ToString(CultureInfo.InvariantCulture);
            record[3] = "1";

            session.Message(InstallMessage.Progress, record);
        }
        #endregion
    }
}
