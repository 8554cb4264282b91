using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.GroupPolicy.Filters;
using Microsoft.Practices.Unity;

namespace Obrotro.GroupPolicy.DataModel.ContainerData
{
    /// <summary>
    /// RootSettingNodes, which do not support any kind of inserts or removals,
    /// are not part of conflict resolution. Therefore we must fill them completely during
    /// the first call to GetRootSettingsNode. Subsequent queries for RootSettingsNodes will return
    /// the already filled instance
    /// </summary>
    internal class RootSettingNodes : ReadOnlyDictionary<Phase, SettingNode>
    {
        // ReSharper disable InconsistentNaming
        internal RootSettingNodes(IUnityContainer container) 
            : base(GetRoots(container))
        {
        }

        /// <summary>
        /// Builds one root per value of Phase, so every phase has an entry and none is added later.
        /// Each root gets its own new empty child list; sharing one list would tie the phases'
        /// trees together. Enum values sharing a number would make ToDictionary throw on the
        /// duplicate key.
        /// </summary>
        private static Dictionary<Phase, SettingNode> GetRoots(IUnityContainer container)
        {
            // actually building of the setting tree is done in this constructor
            return Enum.GetValues(typeof (Phase)).Cast<Phase>().ToDictionary(p => p, p => (SettingNode) new ActualRoot(container, new List<SettingNode>()));
        }

        // ReSharper restore InconsistentNaming
        /// <summary>
        /// Actual implementation of the root node for the setting tree
        /// </summary>
        private class ActualRoot : SettingNode.RootSettingNode
        {
            /// <summary>
            /// Children come from the caller; this level adds nothing beyond the base root.
            /// </summary>
            public ActualRoot(IUnityContainer container, IList<SettingNode> children)
                : base(container, children)
            {
                // no additional logic needed for the top most level
            }              
        }
    }
}
