// Stand-in for the management console host: a node of the console's scope tree with its child nodes,
// actions and views.
using System.Collections.Generic;

namespace Microsoft.ManagementConsole
{
    public class ScopeNodeCollection : List<ScopeNode>
    {
        private readonly ScopeNode owner;

        internal ScopeNodeCollection(ScopeNode owner)
        {
            this.owner = owner;
        }

        public new void Add(ScopeNode node)
        {
            node.Parent = owner;
            base.Add(node);
        }
    }

    public class ScopeNode
    {
        private readonly ScopeNodeCollection children;
        private readonly ActionsPaneItemCollection actionsPaneItems = new ActionsPaneItemCollection();
        private readonly ViewDescriptionCollection viewDescriptions = new ViewDescriptionCollection();
        private NamespaceSnapInBase snapIn;

        public ScopeNode()
            : this(false)
        {
        }

        public ScopeNode(bool hideExpandIcon)
        {
            HideExpandIcon = hideExpandIcon;
            children = new ScopeNodeCollection(this);
            snapIn = NamespaceSnapInBase.Current;
        }

        public bool HideExpandIcon { get; private set; }
        public string DisplayName { get; set; }
        public int ImageIndex { get; set; }
        public int SelectedImageIndex { get; set; }
        public StandardVerbs EnabledStandardVerbs { get; set; }
        public ScopeNode Parent { get; internal set; }

        public NamespaceSnapInBase SnapIn
        {
            get { return snapIn ?? (Parent != null ? Parent.SnapIn : null); }
            internal set { snapIn = value; }
        }

        public ScopeNodeCollection Children
        {
            get { return children; }
        }

        public ActionsPaneItemCollection ActionsPaneItems
        {
            get { return actionsPaneItems; }
        }

        public ViewDescriptionCollection ViewDescriptions
        {
            get { return viewDescriptions; }
        }

        /// <summary>
        /// Runs OnExpand synchronously on every call, while the console raises it once, when it
        /// first expands the node.
        /// </summary>
        public void Expand()
        {
            OnExpand(new AsyncStatus());
        }

        /// <summary>
        /// Calls OnRefresh whether or not EnabledStandardVerbs includes Refresh, which the console
        /// requires.
        /// </summary>
        public void Refresh()
        {
            OnRefresh(new AsyncStatus());
        }

        protected virtual void OnExpand(AsyncStatus status)
        {
        }

        protected virtual void OnRefresh(AsyncStatus status)
        {
        }
    }
}
