/*
 * Workflow step that does no work and always reports Success; it only reads an optional Condition
 * child and then moves the navigator back to the ExitSequence element.
 */
using Obrotro.Velbelia.Common;
using System.Xml.XPath;

namespace Obrotro.Velbelia.Workflow
{
    public class ExitSequence : WorkflowItem
    {
        public const string XmlSignature = "x:ExitSequence";

        public override ExecutionResult Execute()
        {
            return ExecutionResult.Success;
        }

        public override void ParseConfiguration(System.Xml.XPath.XPathNavigator navigator)
        {
            if (navigator.MoveToChild("Condition", "http://www.obrotro.com/velbelia/velbelia-1.0"))
            {
                this.Condition = navigator.Value;
                navigator.MoveToParent();
            }
        }
    }
}
