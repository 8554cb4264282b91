// Stand-in for the management console host: the items of a node's or a view's actions pane. Trigger
// runs an action as the console does when the user clicks it.
using System.Collections.Generic;

namespace Microsoft.ManagementConsole
{
    public abstract class ActionsPaneItem
    {
    }

    public class ActionSeparator : ActionsPaneItem
    {
    }

    public class SyncActionEventArgs
    {
        internal SyncActionEventArgs(SyncStatus status)
        {
            Status = status;
        }

        public SyncStatus Status { get; private set; }
    }

    public class SyncAction : ActionsPaneItem
    {
        public delegate void SyncActionEventHandler(object sender, SyncActionEventArgs e);

        public SyncAction(string displayName, string description, int imageIndex, object tag)
        {
            DisplayName = displayName;
            Description = description;
            ImageIndex = imageIndex;
            Tag = tag;
        }

        public event SyncActionEventHandler Triggered;

        public string DisplayName { get; set; }
        public string Description { get; set; }
        public int ImageIndex { get; set; }
        public object Tag { get; set; }

        public void Trigger()
        {
            if (Triggered != null)
            {
                Triggered(this, new SyncActionEventArgs(new SyncStatus()));
            }
        }
    }

    public class ActionsPaneItemCollection : List<ActionsPaneItem>
    {
    }
}
