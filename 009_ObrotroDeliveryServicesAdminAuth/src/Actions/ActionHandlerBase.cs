using System;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Properties;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Actions
{
    // ReSharper disable InconsistentNaming
    public abstract class ActionHandlerBase
    {
        /// <summary>
        /// Store an instance of IGallaVikBL for obtaining the data model.
        /// Note that the presence of the data model instance doesn't imply that the
        /// data model has been loaded. That's the job of the caller to determine.
        /// </summary>
        protected IGallaVikBL GallaVikBL { get; private set; }

        protected AuthenticationNode AuthenticationScopeNode { get; set; }

        /// <summary>
        /// Resolves the business layer once per handler, so that every handler shares the singleton
        /// that the extension registers with a container-controlled lifetime.
        /// </summary>
        protected ActionHandlerBase(AuthenticationNode authenticationScopeNode)
        {
            AuthenticationScopeNode = authenticationScopeNode;
            GallaVikBL = IoC.Resolve<IGallaVikBL>();
        }

        /// <summary>
        /// Reloads the data model first and only then raises ExtensionChangedEvent, so that views
        /// which redraw on the event read the new settings.
        /// </summary>
        protected void Refresh()
        {
            if (GallaVikBL != null)
            {
                GallaVikBL.RefreshDataModel(AuthenticationScopeNode.AuthenticationSiteSummary.IISSiteDetails);
            }
            // A failure to publish is logged and swallowed, so a refresh still counts as done even
            // when the views are not told.
            try
            {
                var eventAggregator = IoC.Resolve<IEventAggregator>();
                eventAggregator.GetEvent<ExtensionChangedEvent>().Publish(new EventArgs());
            }
            catch (Exception ex)
            {
                Logger.TraceError(string.Format(Resources.Failed_to_publish_ExtensionChangedEvent, ex));
            }
        }

        public abstract ActionsPaneItemWrapper CreateItem(string insertRelativeToId, bool insertBefore, object tag);

        public abstract void HandleAction(object sender, SyncActionEventArgs e);
    }
}
