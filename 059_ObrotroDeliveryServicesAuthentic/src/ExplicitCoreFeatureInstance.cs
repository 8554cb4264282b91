using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Properties;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core
{
    /// <summary>
    /// Represents instance of the Explicit authentication (core) feature.
    /// </summary>
    public class ExplicitCoreFeatureInstance : WebFeatureInstance
    {
        /// <summary>
        /// These names are shared with the steps below that create the groups and add members, so a
        /// rename changes both at once.
        /// </summary>
        private const string CredentialWalletReadGroup = "ObrotroCWServiceReadUsers";
        private const string CredentialWalletWriteGroup = "ObrotroCWServiceWriteUsers";
        private const string DelegatedAuthenticatorAccessGroup = "ObrotroDelegatedAuthenticatorUsers";
        #region Constructors

        /// <summary>
        /// Creates an instance of the ExplicitCoreFeatureInstance class.
        /// </summary>
        /// <param name="id">Id of the feature.</param>
        /// <param name="classType">Runtime Class Id of the feature.</param>
        /// <param name="parent">Id of the parent feature.</param>
        /// <param name="data">Feature data provider.</param>
        /// <param name="isDeployed">Determines whether feature should be deployed.</param>
        /// <param name="additionalDependencies">Reference to list of additional feature dependencies.</param>
        public ExplicitCoreFeatureInstance(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
            :
                base(id, classType, parent, data, isDeployed, additionalDependencies)
        {
        }

        #endregion

        #region Public Methods

        #region Deployment related methods

        /// <summary>
        /// Adds feature specific steps to the deployment. Must be overriden.
        /// By default any WebFeatureInstance is initialized with default steps and this method should be called first to get
        /// all the default steps and only then additional feature specific steps can be added.
        /// Feature specific steps are usually added to the beginning of the collection (index = 0) through call to Steps.Insert.
        /// </summary>
        [Localizable(false)]
        protected override void AddDeploymentSteps(WebFeatureDeployer deployer)
        {
            // A null deployer adds no steps at all, not even the defaults.
            if (deployer != null)
            {
                // The steps list is replaced here, not appended to, so any steps set on the
                // deployer before this call are dropped; a null default set becomes an empty list
                // so the Add calls below never hit a null.
                deployer.Steps = deployer.GetDefaultDeploymentSteps() ?? new List<DeploymentStep>();

                // Create local Obrotro groups at build step
                System.Diagnostics.Trace.WriteLine(String.Format("Adding step to create Local Group: {0} [{1}]", CredentialWalletReadGroup, Resources.CWReadGroupDescription));
                // The group-creation steps are added before any early return below, so both
                // credential-wallet groups are created even when no app pool account can be found.
                deployer.Steps.Add(new CreateLocalGroupStep(CredentialWalletReadGroup, Resources.CWReadGroupDescription));
                System.Diagnostics.Trace.WriteLine(String.Format("Adding step to create Local Group: {0} [{1}]", CredentialWalletWriteGroup, Resources.CWWriteGroupDescription));
                deployer.Steps.Add(new CreateLocalGroupStep(CredentialWalletWriteGroup, Resources.CWWriteGroupDescription));

                IIISManager iisManager = deployer.IisManager;
                IWebApplication webApplication = deployer.WebApplication;

                // If no iis manager or web application then cannot get the AppPool so should not continue
                if (iisManager == null || webApplication == null) return;

                // The web application holds only the pool's name, so the pool object is looked up
                // to get its account or name.
                IAppPool appPool = iisManager.FindAppPool(webApplication.AppPool);

                // if cannot get the app pool then should not continue
                if (appPool == null) return;

                // get account info of the app pool
                string appPoolAccount;

                // On Windows major version 6 and later a pool set to its own identity runs under a
                // virtual "IIS APPPOOL\<pool name>" identity, so that name is built from the pool;
                // otherwise the account configured on the pool is used.
                if (Environment.OSVersion.Version.Major > 5 && appPool.IsAppPoolIdentity())
                {
                    // use the built in account
                    appPoolAccount = string.Format(@"IIS APPPOOL\{0}", appPool.Name);
                }
                else
                {
                    // use the specified account
                    appPoolAccount = appPool.Account.Value;
                }

                // if no account then shouldn't continue
                if (string.IsNullOrEmpty(appPoolAccount)) return;

                // Add user to read group step
                System.Diagnostics.Trace.WriteLine(String.Format("Adding step to add user {0} Local Group: {1}", appPoolAccount, CredentialWalletReadGroup));
                // These steps run after the create-group steps added above, so both
                // credential-wallet groups exist before the account is added to them.
                deployer.Steps.Add(new AddBuiltinUsertoLocalGroupStep(appPoolAccount, CredentialWalletReadGroup));

                // Add user to write group step
                System.Diagnostics.Trace.WriteLine(String.Format("Adding step to add user {0} Local Group: {1}", appPoolAccount, CredentialWalletWriteGroup));
                deployer.Steps.Add(new AddBuiltinUsertoLocalGroupStep(appPoolAccount, CredentialWalletWriteGroup));

                // Add user to DelegatedAuthenticators read group step
                System.Diagnostics.Trace.WriteLine(String.Format("Adding step to add user {0} Local Group: {1}", appPoolAccount, DelegatedAuthenticatorAccessGroup));
                // No step in this method creates this group, so it has to exist on the machine
                // before this step runs.
                deployer.Steps.Add(new AddBuiltinUsertoLocalGroupStep(appPoolAccount, DelegatedAuthenticatorAccessGroup));
            }
        }

        #endregion

        #endregion
    }
}
