// Stand-in for the management console host: the attributes that describe a snap-in and its node types.
using System;

namespace Microsoft.ManagementConsole
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SnapInSettingsAttribute : Attribute
    {
        public SnapInSettingsAttribute(string snapInGuid)
        {
            SnapInGuid = new Guid(snapInGuid);
        }

        public Guid SnapInGuid { get; private set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string Vendor { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class PublishesNodeTypeAttribute : Attribute
    {
        public PublishesNodeTypeAttribute(string nodeType)
        {
            NodeType = new Guid(nodeType);
        }

        public Guid NodeType { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NodeTypeAttribute : Attribute
    {
        public NodeTypeAttribute(string nodeType)
        {
            NodeType = new Guid(nodeType);
        }

        public Guid NodeType { get; private set; }
    }
}
