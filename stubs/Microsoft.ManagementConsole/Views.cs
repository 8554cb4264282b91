// Stand-in for the management console host: the descriptions of a node's views, and the views that the
// console makes from them when a node is selected.
using System;
using System.Collections.Generic;

namespace Microsoft.ManagementConsole
{
    public abstract class ViewDescription
    {
        public string DisplayName { get; set; }
        public Type ViewType { get; set; }
    }

    public class FormViewDescription : ViewDescription
    {
        public Type ControlType { get; set; }
    }

    public enum MessageViewIcon
    {
        None = 0,
        Error = 1,
    }

    public class MessageViewDescription : ViewDescription
    {
        public MessageViewDescription(string title, string bodyText, MessageViewIcon iconId)
        {
            Title = title;
            BodyText = bodyText;
            IconId = iconId;
        }

        public string Title { get; private set; }
        public string BodyText { get; private set; }
        public MessageViewIcon IconId { get; private set; }
    }

    public class ViewDescriptionCollection : List<ViewDescription>
    {
        public int DefaultIndex { get; set; }
    }

    public class SelectionData
    {
        private readonly ActionsPaneItemCollection actionsPaneItems = new ActionsPaneItemCollection();

        public string DisplayName { get; set; }
        public object SelectionObject { get; private set; }

        public ActionsPaneItemCollection ActionsPaneItems
        {
            get { return actionsPaneItems; }
        }

        public void BeginUpdates()
        {
        }

        public void EndUpdates()
        {
        }

        /// <summary>
        /// Only the selection object is kept; the multi-selection flag, help topic and shared data
        /// are ignored here, where the console uses them.
        /// </summary>
        public void Update(object selectionObject, bool multiSelection, object helpTopic, object sharedData)
        {
            SelectionObject = selectionObject;
        }

        public void Clear()
        {
            SelectionObject = null;
            DisplayName = null;
        }
    }

    public abstract class View
    {
        private readonly SelectionData selectionData = new SelectionData();

        public ScopeNode ScopeNode { get; internal set; }

        // The snap-in of the node that the view shows.
        public NamespaceSnapInBase SnapIn
        {
            get { return ScopeNode == null ? null : ScopeNode.SnapIn; }
        }


        public SelectionData SelectionData
        {
            get { return selectionData; }
        }

        /// <summary>
        /// Only points this view at the node; the console instead moves its scope-tree selection
        /// there and shows that node's own view.
        /// </summary>
        public void SelectScopeNode(ScopeNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            ScopeNode = node;
        }

        protected virtual void OnInitialize(AsyncStatus status)
        {
        }

        protected virtual void OnShow()
        {
        }
    }

    public interface IFormViewControl
    {
        void Initialize(FormView view);
    }

    public class FormView : View
    {
    }
}
