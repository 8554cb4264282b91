#region Using Directives

using System;
using System.Collections.Generic;

using com.obrotro.wing.types;

using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Models;
using Obrotro.DeliveryServices.ServiceLocator;

using WorkflowAPI = Obrotro.DeliveryServices.DazzleResources.Workflow;
using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;

#endregion

namespace Obrotro.DeliveryServices.Workflow.NFuse
{
    /// <summary>
    /// Workflow NFuse Resource Updater
    /// </summary>
    public class SubscriptionUpdater
    {
        #region Public Properties, Indexers

        /// <summary>
        /// Returns the enabled flag from the SubscriptionsManager
        /// </summary>
        public static bool Enabled
        {
            get
            {
                // The manager is created and disposed on every read, so each access asks the store
                // again rather than caching the flag.
                ISubscriptionsManagerFactory managerFactory = ServiceLocation.GetInstance<ISubscriptionsManagerFactory>();
                using (ISubscriptionsManager manager = managerFactory.Create())
                {
                    return manager.Enabled;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Update the existing subscription
        /// </summary>
        /// <param name="existingSubscription">Subscription which is currently stored by the subscription runner manager</param>
        /// <param name="updateSubscription">Subscription data as requested by a client</param>
        /// <returns>Result of the update attempt</returns>
        public static NFuseUpdateResult Update(SubscriptionInfo existingSubscription, SubscriptionState updateSubscription)
        {
            if (updateSubscription == null)
            {
                TraceHelper.Tracer.WriteError("Update: Missing subscription update data");
                throw new ArgumentNullException("updateSubscription");
            }

            if (existingSubscription == null)
            {
                TraceHelper.Tracer.WriteError("Update: Missing subscription data");
                throw new ArgumentNullException("existingSubscription");
            }

            // Work on a copy so the stored subscription's own property collection is left
            // untouched until the update is saved.
            Dictionary<string, List<string>> existingSubscriptionProperties = existingSubscription.Properties.ToDictionary(); // Copy values

            // Update the response reason to the one that was received by the NFuse process
            if (existingSubscriptionProperties.ContainsKey("SubscriptionResponseReason"))
            {
                // Any earlier reason is replaced, not appended, so the property always holds
                // exactly one value: the latest status message from the workflow.
                existingSubscriptionProperties["SubscriptionResponseReason"] = new List<string>() { updateSubscription.StatusMessage };
            }
            else
            {
                existingSubscriptionProperties.Add("SubscriptionResponseReason", new List<string>() { updateSubscription.StatusMessage });
            }
            // The reason is written into the new properties before the status check, but when the
            // status is unchanged these properties are discarded and nothing is persisted.
            SubscriptionProperties properties = new SubscriptionProperties(existingSubscriptionProperties);

            string status = updateSubscription.Status;
            // Returning Complete here means a repeated response with the same status never reaches
            // the store, even if its message differs.
            if (status == existingSubscription.Status)
            {
                // there is no change in status hence return complete
                return new NFuseUpdateResult(SubscriptionUpdateResult.Complete);
            }

            // Create a new state based on the existing one (only the status and the properties change)
            SubscriptionInfo newState = new SubscriptionInfo
            {
                SubscriptionId = existingSubscription.SubscriptionId,
                Status = status,
                Properties = properties,
                ResourceId = existingSubscription.ResourceId
            };

            // A fresh manager is created per update and disposed at the end of the block, so
            // changes are only kept if SaveChanges runs inside it.
            ISubscriptionsManagerFactory subscriptionsManagerFactory = ServiceLocation.GetInstance<ISubscriptionsManagerFactory>();
            using (ISubscriptionsManager subscriptionsManager = subscriptionsManagerFactory.Create())
            {
                SubscriptionUpdateData subscriptionUpdateData;
                SubscriptionUpdateResult updateResult;

                // Create the data for the update (merged with the stored properties)
                subscriptionUpdateData = new SubscriptionUpdateData
                {
                    Status = newState.Status,
                    Merge = true,
                    Properties = newState.Properties
                };

                // A data conflict is rethrown as a workflow conflict so the caller can tell it
                // apart; every other error is swallowed and reported as Failed with no new state.
                try
                {
                    // On Failed the result still carries newState even though the store was not
                    // changed; callers must check the result before relying on it.
                    updateResult = UpdateSubscription(subscriptionsManager, existingSubscription, subscriptionUpdateData);
                    return new NFuseUpdateResult(updateResult, newState);
                }
                catch (SubscriptionsDataConflictException ex)
                {
                    TraceHelper.Tracer.WriteError("Update: subscription update resulted in conflict, {0}", ex);
                    throw new WorkflowAPI.WorkflowConflictException() { Reason = ConflictReasons.GeneralDataStoreConflict };
                }
                catch (Exception ex)
                {
                    TraceHelper.Tracer.WriteError("Update: subscription update failed, {0}", ex);
                    return new NFuseUpdateResult(SubscriptionUpdateResult.Failed);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Updates the subscription, this change range from NFuse responding to the subscription request or when the ASM checks to determine if it can be activated
        /// </summary>
        /// <param name="subscriptionsManager">SubscriptionsManager instance</param>
        /// <param name="subscription">Initial subscription data</param>
        /// <param name="updateData">Updated subscription data</param>
        /// <returns>Success on success, Failed othewise</returns>
        private static SubscriptionUpdateResult UpdateSubscription(ISubscriptionsManager subscriptionsManager, SubscriptionInfo subscription, SubscriptionUpdateData updateData)
        {
            // Only Successful counts; any other operation result is treated as a failure and no
            // changes are saved.
            OperationResult operationResult = subscriptionsManager.UpdateSubscription(subscription.SubscriptionId, updateData);
            if (operationResult != OperationResult.Successful)
            {
                // The level check avoids formatting the message when error tracing is off.
                if (TraceHelper.Tracer.TraceError)
                {
                    TraceHelper.Tracer.WriteError("Update: subscription update failed for '{0}' from {1} to {2}", subscription.SubscriptionId, subscription.Status, updateData.Status);
                }

                return SubscriptionUpdateResult.Failed;
            }

            // Changes are saved only after a successful update call, so a failed update leaves
            // nothing pending to persist.
            subscriptionsManager.SaveChanges();
            if (TraceHelper.Tracer.TraceInfo)
            {
                TraceHelper.Tracer.WriteInformation("Update: subscription updated for '{0}' from {1} to {2}", subscription.SubscriptionId, subscription.Status, updateData.Status);
            }

            return SubscriptionUpdateResult.Success;
        }

        #endregion
    }

}
