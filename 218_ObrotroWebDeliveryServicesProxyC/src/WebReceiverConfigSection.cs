/*
 * Defines the root configuration section, which holds required server and client settings. It also
 * adds a consistency check for rules that span several elements, which no single element's schema
 * can express. CheckConfigurationConsistency reads both settings objects, so it needs a loaded
 * section. It throws ConfigurationErrorsException at the first broken rule: at least one of the
 * apps and desktops views must be shown, the default view must be apps or desktops, and enabled
 * app shortcuts need at least one trusted or gateway URL.
 */
using System;
using System.Configuration;
using Obrotro.Web.DeliveryServicesProxy.Config.Server;
using Obrotro.Web.DeliveryServicesProxy.Config.Client;

namespace Obrotro.Web.DeliveryServicesProxy.Config
{
    public class WebReceiverConfigSection : ConfigurationSection
    {
        private const string ServerSettingsAttribute = "serverSettings";
        /// <summary>
        /// This name is public, so other code can refer to it, while the server settings name stays
        /// private.
        /// </summary>
        public const string ClientSettingsAttribute = "clientSettings";

        [ConfigurationProperty(ServerSettingsAttribute, IsRequired = true)]
        public ServerSettings ServerSettings
        {
            get { return (ServerSettings)this[ServerSettingsAttribute]; }
            set { this[ServerSettingsAttribute] = value; }
        }

        [ConfigurationProperty(ClientSettingsAttribute, IsRequired = true)]
        public ClientSettings ClientSettings
        {
            get { return (ClientSettings)this[ClientSettingsAttribute]; }
            set { this[ClientSettingsAttribute] = value; }
        }
        
        public void CheckConfigurationConsistency()
        {
            UiViews uiViews = ClientSettings.UserInterface.UiViews;
            if (!uiViews.ShowAppsView && !uiViews.ShowDesktopsView)
            {
                throw new ConfigurationErrorsException("The attributes \"showAppsView\" and \"showDesktopsView\" of the uiViews element must not both have the value false.");
            }
            // The comparison ignores letter case, so "Desktops" passes while "all" throws.
            if (!uiViews.DefaultView.Equals("apps", StringComparison.OrdinalIgnoreCase) && !uiViews.DefaultView.Equals("desktops", StringComparison.OrdinalIgnoreCase))
            {
                throw new ConfigurationErrorsException("The attribute defaultView of the uiViews element must be either \"apps\" or \"desktops\".");
            }

            // The Client qualifier selects the client-side type, because the server settings
            // expose their own AppShortcuts with the URL lists.
            Client.AppShortcuts appShortcuts = ClientSettings.UserInterface.AppShortcuts;
            if (appShortcuts.Enabled)
            {
                UrlsElement appShortcutsTrustedUrls = ServerSettings.AppShortcuts.TrustedUrls;
                UrlsElement appShortcutsGatewayUrls = ServerSettings.AppShortcuts.GatewayUrls;
                // Either list alone is enough: zero trusted URLs with one gateway URL passes, and
                // only both counts at zero throw.
                if (appShortcutsTrustedUrls.Urls.Count == 0 && appShortcutsGatewayUrls.Urls.Count == 0)
                {
                    throw new ConfigurationErrorsException("App shortcuts are enabled but no trusted URLs or gateway URLs are configured.");
                }
            }
        }
    }
}
