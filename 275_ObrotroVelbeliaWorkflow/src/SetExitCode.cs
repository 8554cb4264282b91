/*
 * Workflow step that hands a fixed exit code and a reason to the engine's SetExitCode. The code is
 * parsed once from the ExitCode attribute, while the Reason text is evaluated as an expression on
 * every run.
 */
namespace Obrotro.Velbelia.Workflow
{
    using System;
    using System.Xml.XPath;
    using Obrotro.Velbelia.Common;

    public class SetExitCode : WorkflowItem
    {
        public const string XmlSignature = "x:SetExitCode";

        public SetExitCode(IVelbeliaEngine engine)
            : base(engine)
        {
            this.ExitCode = 0;
            this.Reason = string.Empty;
        }

        public int ExitCode { get; set; }

        public string Reason { get; set; }

        public override ExecutionResult Execute()
        {
            base.Engine.SetExitCode(this.ExitCode, Expression.EvaluateString(this.Reason));
            return ExecutionResult.Success;
        }

        public override void ParseConfiguration(XPathNavigator navigator)
        {
            string reason = navigator.GetAttribute("Reason", string.Empty);

            if (reason == null)
            {
                reason = string.Empty;
            }

            string exitCodeValue = navigator.GetAttribute("ExitCode", string.Empty);
            int value = 0;
            // A missing ExitCode attribute reads as an empty string and fails here like any
            // non-integer. For example, "3" gives 3, "-1" gives -1, and "abc" throws
            // ArgumentException.
            if (!Int32.TryParse(exitCodeValue, out value))
            {
                throw new ArgumentException("The 'ExitCode' attribute of a <SetExitCode /> element must be a valid integer.");
            }

            if (navigator.MoveToChild("Condition", "http://www.obrotro.com/velbelia/velbelia-1.0"))
            {
                this.Condition = navigator.Value;
                navigator.MoveToParent();
            }

            // Assigned last, so a failed parse leaves the earlier values untouched; after
            // construction these are 0 and an empty reason.
            this.Reason = reason;
            this.ExitCode = value;
        }
    }
}
