/*
 * Holds client-deployment settings as plain getter/setter pairs over private fields, plus an
 * ordered list of enabled client types. Field initializers give the defaults: the client wizard
 * and AG client detection are on, the install caption is AUTO, Java fallback is NONE, and legacy
 * support, Java package customization and upgrade at login are off. The enabled-client list starts
 * empty and grows through addEnabledClient, which rejects null and skips duplicates.
 * getDefaultClient reads the list's first entry, so the order in which clients are added decides
 * the default.
 */
using System.Collections.Generic;
using com.obrotro.wi.config.auth;
using com.obrotro.wi.types;

namespace com.obrotro.wi.config
{
    public class ClientDeploymentConfiguration
    {
        public ClientDeploymentConfiguration()
        {
            this.legacyClientSupportEnabled = false;
        }

        private bool legacyClientSupportEnabled;
        private bool enableClientWizardAuto = true;
        private bool enableClientDetectionForAG = true;
        private InstallCaptionState showInstallCaption = InstallCaptionState.AUTO;
        private string clientDefaultUrl = "http://www.clientvendor.example/download";
        /// <summary>
        /// Insertion order matters here, because the first entry is treated as the default client.
        /// </summary>
        private readonly List<MPSClientType> enabledClients = new List<MPSClientType>();
        private bool allowCustomizeJavaPackages = false;
        private JavaFallbackMode javaFallbackMode = JavaFallbackMode.NONE;

        private bool upgradeClientsAtLogin = false;

        public bool getLegacyClientSupportEnabled()
        {
            return this.legacyClientSupportEnabled;
        }

        public void setLegacyClientSupportEnabled(bool supportEnabled)
        {
            this.legacyClientSupportEnabled = supportEnabled;
        }

        public bool getEnableClientWizardAuto()
        {
            return enableClientWizardAuto;
        }

        public void setEnableClientWizardAuto(bool enable)
        {
            enableClientWizardAuto = enable;
        }

        public bool getClientDetectionForAGEnabled()
        {
            return enableClientDetectionForAG;
        }

        public void setClientDetectionForAGEnabled(bool value)
        {
            enableClientDetectionForAG = value;
        }

        public bool getAllowCustomizeJavaPackages()
        {
            return allowCustomizeJavaPackages;
        }

        public void setAllowCustomizeJavaPackages(bool value)
        {
            this.allowCustomizeJavaPackages = value;
        }

        public InstallCaptionState getShowInstallCaption()
        {
            return showInstallCaption;
        }

        public void setShowInstallCaption(InstallCaptionState d)
        {
            showInstallCaption = d;
        }

        /// <summary>
        /// Returns the first enabled client, or null when none has been added. For example, adding
        /// A and then B makes A the default.
        /// </summary>
        public MPSClientType getDefaultClient()
        {
            MPSClientType t = null;
            if (enabledClients.Count > 0)
            {
                t = enabledClients[0];
            }
            return t;
        }

        public string getClientDefaultUrl()
        {
            return clientDefaultUrl;
        }

        public void setClientDefaultUrl(string value)
        {
            this.clientDefaultUrl = value;
        }

        /// <summary>
        /// Returns the stored list itself, not a copy. Items added directly to it skip the null and
        /// duplicate checks in addEnabledClient.
        /// </summary>
        public List<MPSClientType> getEnabledClients()
        {
            return enabledClients;
        }

        /// <summary>
        /// A null argument throws ArgumentException instead of returning false. Membership uses
        /// List.Contains, so it depends on MPSClientType's Equals.
        /// </summary>
        public bool isEnabledClient(MPSClientType clientType)
        {
            if (clientType == null)
            {
                throw new System.ArgumentException("Cannot have null client");
            }

            return enabledClients.Contains(clientType);
        }

        /// <summary>
        /// Duplicates are ignored, so a client keeps the position of its first add. For example,
        /// adding A, B and then A again leaves [A, B], and A stays the default.
        /// </summary>
        public void addEnabledClient(MPSClientType clientType)
        {
            if (clientType == null)
            {
                throw new System.ArgumentException("Cannot have null client");
            }
            if (!isEnabledClient(clientType))
            {
                enabledClients.Add(clientType);
            }
        }

        public JavaFallbackMode getJavaFallbackMode()
        {
            return javaFallbackMode;
        }

        public void setJavaFallbackMode(JavaFallbackMode value)
        {
            this.javaFallbackMode = value;
        }

        public bool isUpgradeClientsAtLogin()
        {
            return upgradeClientsAtLogin;
        }

        public void setUpgradeClientsAtLogin(bool value)
        {
            this.upgradeClientsAtLogin = value;
        }
    }
}
