/*
 * Holds the registry key paths and value names under which the admin console and its plugins keep
 * their settings. It also has one helper that reads the help URL from the console's root key,
 * through an IRegistryHelper taken from the IoC container.
 */
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Registry;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces
{
    public static class AdminConsoleRegistry
    {
        #region Registry Keys

        public const string AdminConsoleRootNodeName = "Root";

        public const string RegistryKey = @"SOFTWARE\Obrotro\DeliveryServicesManagement";
        public const string PluginsKey = @"SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins";
        /// <summary>
        /// The {0} placeholder takes a plugin name through string.Format, which gives that plugin's
        /// own key under PluginsKey.
        /// </summary>
        public const string PluginKeyFormat = @"SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins\{0}";

        public const string PluginExtensionsKeyFormat = @"SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins\{0}\Extensions";
        /// <summary>
        /// This constant and the next one also hold a {0} placeholder, so they must be formatted
        /// with a plugin name before use.
        /// </summary>
        public const string PluginViewExtensionsKey = @"SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins\{0}\ViewExtensions";
        public const string PluginWizardExtensionsKey = @"SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins\{0}\WizardExtensions";

        #endregion Registry Keys

        #region Registry Values

        public const string PluginOrderHintValueName = "OrderingHint";

        public const string HelpUrlValueName = "AdminConsoleHelpUrl";
        public const string PluginIsFirstUseValueName = "IsFirstUsePlugin";

        public const string PluginSupportsInitialConfigModeValueName = "SupportsInitialConfigMode";
        public const string PluginIsEnabledValueName = "IsEnabled";

        public const string PluginParentValueName = "Parent";
        public const string PluginDependentUponValueName = "DependentUpon";

        public const string PluginInstallDirValueName = "InstallDir";
        public const string RalveVanSideBySideValueName = "RalveVanSideBySide";

        #endregion Registry Values

        #region Methods

        public static string GetHelpUrlFromRegistry()
        {
            // The helper is resolved on every call, so its IoC registration must exist before the
            // first call.
            IRegistryHelper registryHelper = IoC.Resolve<IRegistryHelper>();
            return registryHelper.GetStringFromLocalMachine(RegistryKey, HelpUrlValueName);
        }
        #endregion
    }
}
