using System.Xml.XPath;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// A prerequisite that is met when another package of the configuration, named by the Role
    /// attribute, is installed.
    /// </summary>
    internal class RolePrerequisite : PrerequisiteBase
    {
        public RolePrerequisite(IVelbeliaEngine engine, XPathNavigator node, CreationMethod createMethod) :
            base(engine, node, createMethod)
        {
            Role = node.GetAttribute("Role", string.Empty);
            RequiredAction = PrerequisiteType.Install;
        }

        public string Role { get; private set; }

        public override bool CanEnable()
        {
            return true;
        }

        public override bool CanDisable()
        {
            return true;
        }

        public override bool Enable()
        {
            IsEnabled = true;
            return true;
        }

        public override bool Disable()
        {
            IsEnabled = false;
            return true;
        }
    }
}
