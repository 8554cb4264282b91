/*
 * Defines a deployment step that creates an IIS application pool under a given Windows account.
 * The constructor checks its inputs, and CheckPrerequisites stops the step if a pool of that name
 * already exists. Execute then asks the IIS manager to create the pool with the account's name and
 * password.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Principal;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
    /// <summary>
    /// Creates an IIS application pool that runs as the account.
    /// </summary>
    public class CreateAppPoolStep : DeploymentStep
    {
        public CreateAppPoolStep(IIISManager iisManager, string appPoolName, NTAccount account, string password)
        {
            if (iisManager == null)
            {
                throw new System.ArgumentNullException("iisManager");
            }
            // The password is not checked and may be null or empty; only the pool name and the
            // account are required.
            if (string.IsNullOrEmpty(appPoolName))
            {
                throw new System.ArgumentNullException("appPoolName");
            }
            if (account == null)
            {
                throw new System.ArgumentNullException("account");
            }
            IISManager = iisManager;
            AppPoolName = appPoolName;
            Account = account;
            Password = password;
        }

        protected IIISManager IISManager { get; set; }
        protected string AppPoolName { get; set; }
        protected NTAccount Account { get; set; }
        protected string Password { get; set; }

        public override void CheckPrerequisites()
        {
            if (IISManager.FindAppPool(AppPoolName) != null)
            {
                throw new AppPoolAlreadyExistsException { AppPoolName = AppPoolName };
            }
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine(string.Format("CreateAppPoolStep: creating {0} for {1}", AppPoolName, Account.Value));
            if (IISManager.CreateAppPool(AppPoolName, Account.Value, Password) == null)
            {
                throw new AppPoolCreationFailedException { AppPoolName = AppPoolName };
            }
        }
    }
}
