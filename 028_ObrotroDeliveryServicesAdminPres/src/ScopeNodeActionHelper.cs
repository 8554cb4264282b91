using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Presentation.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.ManagementConsole;
using System;

namespace Obrotro.DeliveryServices.Admin.Presentation
{

    /// <summary>
    /// Provides helper methods for Actions
    /// </summary>
    public static class ScopeNodeActionHelper
    {
        /// <summary>
        /// Creates an action for an action pane
        /// </summary>
        /// <param name="id">The unique ID of the action</param>
        /// <param name="displayName">The name</param>        
        /// <param name="description">The description</param>
        /// <param name="callback">The action</param>
        /// <returns>A newly created ActionsPaneItemWrapper</returns>
        public static ActionsPaneItemWrapper CreateAction(string id, string displayName, string description, SyncAction.SyncActionEventHandler callback)
        {
            return CreateAction(id, displayName, description, null, callback);
        }

        /// <summary>
        /// Creates an action for an action pane
        /// </summary>
        /// <param name="id">The unique ID of the action</param>
        /// <param name="displayName">The name</param>        
        /// <param name="description">The description</param>
        /// <param name="tag">The task tag</param>
        /// <param name="callback">The action</param>
        /// <returns>A newly created ActionsPaneItemWrapper</returns>
        public static ActionsPaneItemWrapper CreateAction(string id, string displayName, string description, object tag, SyncAction.SyncActionEventHandler callback)
        {
            return CreateAction(id, displayName, description, null, false, tag, callback);
        }

        /// <summary>
        /// Creates an action for an action pane
        /// </summary>
        /// <param name="id">The unique ID of the action</param>
        /// <param name="displayName">The name</param>        
        /// <param name="description">The description</param>
        /// <param name="insertRelativeToId">ID of the action to insert relative to</param>
        /// <param name="insertBefore">false to insert after insertRelativeToId, true to insert before insertRelativeToId</param>
        /// <param name="tag">The task tag</param>
        /// <param name="callback">The action</param>
        /// <returns>a newly created ActionsPaneItemWrapper</returns>
        public static ActionsPaneItemWrapper CreateAction(string id, string displayName, string description, 
            string insertRelativeToId, bool insertBefore, object tag, SyncAction.SyncActionEventHandler callback)
        {
            // An empty id also throws, though the exception type names only null.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }

            // -1 is passed as the image index, so the action is created with no icon.
            var action = new SyncAction(displayName, description, -1, tag);
            // The handler is attached here; a null callback simply leaves the action with no
            // handler.
            action.Triggered += callback;

            // just for extra info in a trace log
            if (string.IsNullOrEmpty(insertRelativeToId))
            {
                // With no relative id the item is appended, which is what the trace records.
                Logger.TraceInfo(string.Format("CreateAction: {0}, {1}, {2} (append)", id, displayName, description));
            }
            else
            {
                string insertBefOrAfter = insertBefore ? "before" : "after";                
                Logger.TraceInfo(string.Format("CreateAction: {0}, {1}, {2} ({3} {4})", id, displayName, description, insertBefOrAfter, insertRelativeToId));
            }

            return new ActionsPaneItemWrapper(id, action, insertRelativeToId, insertBefore);
        }

        /// <summary>
        /// Create an action separator for an actions pane
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>a newly created ActionsPaneItemWrapper containing an ActionSeparator</returns>
        public static ActionsPaneItemWrapper CreateActionSeparator(string id)
        {
            // No relative id, so the separator is placed by append order.
            return new ActionsPaneItemWrapper(id, new ActionSeparator());
        }

        /// <summary>
        /// Create an action separator for an actions pane
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="insertRelativeToId">ID of the action to insert relative to</param>
        /// <param name="insertBefore">false to insert after insertRelativeToId, true to insert before insertRelativeToId</param>
        /// <returns>a newly created ActionsPaneItemWrapper containing an ActionSeparator</returns>
        public static ActionsPaneItemWrapper CreateActionSeparator(string id, string insertRelativeToId, bool insertBefore)
        {
            return new ActionsPaneItemWrapper(id, new ActionSeparator(), insertRelativeToId, insertBefore);
        }

        /// <summary>
        /// Adds the extenedd actions into the base list according to insertion rules
        /// </summary>
        /// <param name="actions">The base actions</param>
        /// <param name="extensionActions">The actions to insert</param>
        /// <returns>The aggregated list of actions</returns>
        public static IList<ActionsPaneItemWrapper> AggregateActions(IList<ActionsPaneItemWrapper> actions, IList<ActionsPaneItemWrapper> extensionActions)
        {
            // Extension items are merged using their insertRelativeToId and insertBefore values.
            return OrderedListHelper.AggregateLists(actions, extensionActions);
        }
    }

}
