/*
 * Removes an account's right to listen on an HTTP URL prefix by calling
 * HttpUtils.RemoveAccessToUrlPrefix, the same call AddUrlPrefixAccessStep makes when it rolls
 * back. The constructor rejects a null or empty prefix or account.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Http;


namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Http
{
    /// <summary>
    /// Removes the permission for an account to listen on a given http URL prefix (see the create step) 
    /// </summary>
    public class RemoveUrlPrefixAccessStep : DeploymentStep
    {

        #region properties
        protected string UrlPrefix;
        protected string Account;
        #endregion properties

        #region constructor
        public RemoveUrlPrefixAccessStep(string urlPrefix, string account)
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
        }
        #endregion constructor

        #region DeploymentStep Members

        public override void Execute(System.Collections.Generic.IDictionary<string, object> notUsed)
        {
            System.Diagnostics.Trace.WriteLine("RemoveUrlPrefixAccessStep:Execute starts");
            System.Diagnostics.Trace.WriteLine(string.Format("Attempt to remove access to {0} for {1}", UrlPrefix, Account));
            // Any exception from HttpUtils passes straight out of Execute, since nothing here
            // catches it.
            HttpUtils.RemoveAccessToUrlPrefix(UrlPrefix, Account);
            System.Diagnostics.Trace.WriteLine("RemoveUrlPrefixAccessStep:Execute ends");
        }

        /// <summary>
        /// Nothing is restored on rollback: removed access stays removed, as the step keeps no
        /// record of what existed before Execute.
        /// </summary>
        public override void RollBack()
        {
            System.Diagnostics.Trace.WriteLine("RemoveUrlPrefixAccessStep:Rollback...Nothing to do here");
        }

        #endregion

    }
}
