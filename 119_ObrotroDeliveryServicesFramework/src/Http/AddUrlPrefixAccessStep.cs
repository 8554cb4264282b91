using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Http;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Http
{
    /// <summary>
    /// Adds a permission to an account to create a listener on a given
    /// http URL - this means we dont have to be an administrator to create things 
    /// on a port.. so long as we exactly match the url we were given....
    /// </summary>
    public class AddUrlPrefixAccessStep : DeploymentStep
    {

        #region properties
        protected string UrlPrefix;

        protected string Account;

        /// <summary>
        /// Used to protect against accidentally removing creation if the step isnt used to create it
        /// </summary>
        protected bool AddedHere;
        #endregion properties

        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public AddUrlPrefixAccessStep(string urlPrefix, string account)
        {
            if (String.IsNullOrEmpty(urlPrefix))
            {
                throw new ArgumentNullException("urlPrefix");
            }
            if (String.IsNullOrEmpty(account))
            {
                throw new ArgumentNullException("account");
            }
            UrlPrefix = urlPrefix;
            Account = account;
            AddedHere = false;
        }
        #endregion constructor

        #region DeploymentStep Members

        public override void Execute(System.Collections.Generic.IDictionary<string, object> notUsed)
        {
            System.Diagnostics.Trace.WriteLine("AddUrlPrefixAccessStep:Execute starts");

            System.Diagnostics.Trace.WriteLine(string.Format("Attempt to grant access to {0} to {1}", UrlPrefix, Account));
            HttpUtils.AddAccessToUrlPrefix(UrlPrefix, Account);
            AddedHere = true; // only if we didnt throw an exception

            System.Diagnostics.Trace.WriteLine("AddUrlPrefixAccessStep:Execute ends");
        }

        public override void RollBack()
        {
            System.Diagnostics.Trace.WriteLine("AddUrlPrefixAccessStep:Rollback...");
            // if already created here, the rollback deletes it
            if (AddedHere)
            {
                // Not wrapped in a try block; an exception here propagates out of the rollback.
                HttpUtils.RemoveAccessToUrlPrefix(UrlPrefix, Account);
            }
            else
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Account: {0} was not granted access to Url Prefix: {1} in this step. Do nothing...",
                                                                Account, UrlPrefix));
            }
            System.Diagnostics.Trace.WriteLine("...AddUrlPrefixAccessStep:Rollback ends");
        }

        #endregion

    }
}
