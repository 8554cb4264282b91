/*
 * Rewrites the auth service's config and each store instance's config after an accounts upgrade.
 * It draws on the roaming instance's current config and on settings read for the version being
 * upgraded from. Execute resolves the roaming, auth and store instances from the framework
 * controller, has AccountsUpgrade change the auth document, and saves it. It then does the same
 * for each store in turn. The original version given to the constructor selects which backed-up
 * config the old settings come from.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;

namespace Obrotro.DeliveryServices.RoamingFeature.Installer.AccountsUpgrade
{
    public class AccountsUpdatePostActionStep : DeploymentStep
    {
        private IFrameworkController FrameworkController { get; set; }
        private Version OriginalVersion { get; set; }

        // Instances of the feature
        private WebFeatureInstance RoamingInstance { get; set; }
        private WebFeatureInstance AuthInstance { get; set; }
        private List<WebFeatureInstance> StoreInstances { get; set; }

        public AccountsUpdatePostActionStep(IFrameworkController frameworkController, Version originalVersion)
        {
            this.FrameworkController = frameworkController;
            this.OriginalVersion = originalVersion;
        }

        public override void Execute(IDictionary<string, dynamic> propertyBag)
        {
            // Initialize the instance objects
            this.RoamingInstance = AccountsUpgradeUtilities.GetRoamingInstance(this.FrameworkController);
            this.StoreInstances = AccountsUpgradeUtilities.GetStoreInstances(this.FrameworkController);
            this.AuthInstance = AccountsUpgradeUtilities.GetAuthInstance(this.FrameworkController);

            var roamingConfig = AccountsUpgradeUtilities.GetCurrentConfig(this.RoamingInstance);
            var authConfig = AccountsUpgradeUtilities.GetCurrentConfig(this.AuthInstance);
            // authInfo carries the pre-upgrade auth config read for OriginalVersion, and the same
            // object is reused for every store below.
            var authInfo = AccountsUpgradeUtilities.GetAuthDetails(this.AuthInstance, this.OriginalVersion);
            
            // Changes authConfig in memory only; nothing is written until Save below, and the
            // roaming document is only read, never saved by this step.
            AccountsUpgrade.UpdateAuthForRoamingPostUpgrade(authConfig, authInfo, roamingConfig);

            var authConfigLocation = this.AuthInstance
                .FindConfigurableInstance()
                .ConfigLocation;

            authConfig.Save(authConfigLocation);

            foreach (var instance in this.StoreInstances)
            {
                var currentStoreConfig = AccountsUpgradeUtilities.GetCurrentConfig(instance);
                var originalStoreInfo = AccountsUpgradeUtilities.GetStoreDetails(instance, this.OriginalVersion);

                AccountsUpgrade.UpdateStoreForAccountsPostUpgrade(currentStoreConfig, originalStoreInfo, authInfo, roamingConfig);

                var currentStoreConfigLocation = instance.FindConfigurableInstance().ConfigLocation;

                currentStoreConfig.Save(currentStoreConfigLocation);
            }
        }
    }
}
