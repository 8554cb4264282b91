/*
 * Base class for the actions pane handlers on the authentication scope node. Each subclass builds
 * its pane item and handles the click, and all of them share a business-logic object resolved from
 * the IoC container plus a Refresh step. Refresh reloads the explicit data model for the node's
 * IIS site, then publishes ExtensionChangedEvent so other listeners can update. A failure to
 * publish is only traced, never thrown.
 */
using System;
using System.Net.NetworkInformation;
using Microsoft.ManagementConsole;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Actions
{
    public abstract class ActionHandlerBase
    {
        public abstract ActionsPaneItemWrapper CreateItem(string insertRelativeToId, bool insertBefore, object tag);
        public abstract void HandleAction(object sender, SyncActionEventArgs e);

        protected IExplicitCommonBL ExplicitCommonBL {get; private set;}
        protected AuthenticationNode AuthenticationScopeNode { get; set; }

        protected ActionHandlerBase(AuthenticationNode authenticationScopeNode)
        {
            AuthenticationScopeNode = authenticationScopeNode;     
            // Resolved once per handler instance; Refresh and the subclasses check it for null
            // before using it.
            ExplicitCommonBL = IoC.Resolve<IExplicitCommonBL>();           
        }
            
        protected void Refresh()
        {
            if (ExplicitCommonBL != null)
            {
                ExplicitCommonBL.RefreshExplicitDataModel(AuthenticationScopeNode.AuthenticationSiteSummary.IISSiteDetails);
            }

            try
            {
                // Publishing runs even when no model was reloaded. Any exception from resolving or
                // publishing is caught and traced, so the action itself does not fail.
                var eventAggregator = IoC.Resolve<Microsoft.Practices.Composite.Events.IEventAggregator>();
                eventAggregator.GetEvent<ExtensionChangedEvent>().Publish(new System.EventArgs());
            }

            catch (Exception ex)
            {
                Logger.TraceError(String.Format(Properties.Resources.Failed_to_publish_ExtensionChangedEvent, ex));
            }
        }
    }
}
