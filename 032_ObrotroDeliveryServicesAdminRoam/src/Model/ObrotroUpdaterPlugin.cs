/*
 * Defines a fixed catalogue of four updater plugins. Each has a Guid identity, a display name and,
 * for all except the online plugin, an info text, all read from Resources. The static Guid fields
 * let other code, such as the plugin-checking logic in ManageReceiverUpdatesViewModel, recognise
 * particular plugins by Id without searching this list.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Properties;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Model
{
    /// <remarks>
    /// this class holds static data about the plugins
    /// </remarks>
    public class ObrotroUpdaterPlugin
    {
        /// <summary>
        /// Private setters mean entries can only be built inside this class through the object
        /// initializers below, so Id, Name and InfoText cannot be changed once the list is created.
        /// </summary>
        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public string InfoText { get; private set; }

        /// <summary>
        /// The Guid constructor parses the string when the type is initialized. Parsing ignores
        /// letter case, so the mixed casing across these fields does not affect equality, which
        /// compares the 128-bit value.
        /// </summary>
        public static readonly Guid OnlinePluginGuid = new Guid("A9852000-047D-11DD-95FF-0800200C9A66");
        public static readonly Guid OfflinePluginGuid = new Guid("2C882560-4469-4E65-9EBE-4A842840F273");
        public static readonly Guid SecureAccessPluginGuid = new Guid("b9852000-041d-11ff-25ff-0800400c9a66");
        public static readonly Guid HDXRealTimeMediaEnginePluginGuid = new Guid("DF0F00A4-BB7E-4af5-915F-F0A674B2264A");

        /// <summary>
        /// Static initializers run in textual order, so the Guid fields above are already assigned
        /// when this list is built. If this field were moved above them, each entry's Id would be
        /// Guid.Empty. Because the field is readonly, the reference cannot be reassigned, but the
        /// List's contents are not fixed by that.
        /// </summary>
        public static readonly List<ObrotroUpdaterPlugin> Plugins = new List<ObrotroUpdaterPlugin>
                                                {
                                                    new ObrotroUpdaterPlugin
                                                        {
                                                            // The online entry sets no InfoText, so that
                                                            // property stays null for it. It is the only one of
                                                            // the four entries without info text.
                                                            Id = OnlinePluginGuid,
                                                            Name =
                                                                Resources
                                                                .ManageReceiverUpdates_ObrotroUpdater_OnlinePlugin_Description_Text
                                                        },
                                                    new ObrotroUpdaterPlugin
                                                        {
                                                            Id = OfflinePluginGuid,
                                                            Name =
                                                                Resources
                                                                .ManageReceiverUpdates_ObrotroUpdater_OfflinePlugin_Description_Text
                                                                ,
                                                            InfoText =
                                                                Resources
                                                                .ManageReceiverUpdates_ObrotroUpdater_OfflinePlugin_Info_Text
                                                        },
                                                    new ObrotroUpdaterPlugin
                                                        {
                                                            Id = SecureAccessPluginGuid,
                                                            Name =
                                                                Resources
                                                                .ManageReceiverUpdates_ObrotroUpdater_SecureAccessPlugin_Description_Text
                                                                ,
                                                            InfoText =
                                                                Resources
                                                                .ManageReceiverUpdates_ObrotroUpdater_SecureAccessPlugin_Info_Text
                                                        },
                                                    new ObrotroUpdaterPlugin
                                                        {
                                                            Id = HDXRealTimeMediaEnginePluginGuid,
                                                            Name =
                                                                Resources
                                                                .ManageReceiverUpdates_ObrotroUpdater_HDXRealTimeEnginePlugin_Description_Text
                                                                ,
                                                            InfoText =
                                                                Resources
                                                                .ManageReceiverUpdates_ObrotroUpdater_HDXRealTimeEnginePlugin_Info_Text
                                                        }
                                                };
    }
}
