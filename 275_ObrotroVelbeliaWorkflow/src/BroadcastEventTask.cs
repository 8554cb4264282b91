/*
 * Workflow step that reads an event name and named parameters from a BroadcastEvent element and,
 * when run, passes them to the engine's BroadcastEvent. ParseConfiguration must run first. It
 * fills Id, EventName, EventParams and Condition, and Execute hands these on unchanged. Parameter
 * values are evaluated as expressions once, at parse time, not on each run.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml.XPath;

namespace Obrotro.Velbelia.Workflow
{
    public class BroadcastEventTask : Obrotro.Velbelia.Common.WorkflowItem
    {
        public const string XmlSignature = "x:BroadcastEvent";

        /// <summary>
        /// Leaves EventParams null; only the engine constructor creates the dictionary that
        /// ParseConfiguration writes into.
        /// </summary>
        private BroadcastEventTask()
        {
        }

        public BroadcastEventTask(Obrotro.Velbelia.Common.IVelbeliaEngine engine)
            : base(engine)
        {            
            EventParams = new Dictionary<string, object>();
        }

        /// <summary>
        /// Always reports Success; what the engine's listeners do with the event does not change
        /// the result.
        /// </summary>
        public override Obrotro.Velbelia.Common.ExecutionResult Execute()
        {
            base.Engine.BroadcastEvent(EventName, EventParams);
            
            return Common.ExecutionResult.Success;
        }

        public override void ParseConfiguration(XPathNavigator navigator)
        {
            // Works on a clone so the caller's navigator stays on the element it passed in.
            XPathNavigator xmlElement = navigator.Clone();

            XPathExpression signature = xmlElement.Compile(XmlSignature);
            signature.SetContext(WorkflowExtension.NamespaceManager);

            // The node must be a BroadcastEvent element in the namespace bound to the x prefix by
            // WorkflowExtension.NamespaceManager; anything else stops parsing, and the node's
            // markup goes into the exception message.
            if (!xmlElement.Matches(signature))
            {
                // Print a message and raise an exception
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("BroadcastEventTask:  The specified node does not match a BroadcastEvent task's signature.");
                sb.Append("\tNode:  ");
                sb.AppendLine(xmlElement.OuterXml);

                throw new Common.VelbeliaException(sb.ToString());
            }

            // BroadcastEvent element
            xmlElement.MoveToFirstAttribute();            
            do
            {
                // Only Id and Name are read; any other attribute is ignored rather than rejected.
                switch (xmlElement.Name)
                {
                    case "Id":
                        Id = xmlElement.Value;
                        break;
                    case "Name":
                        EventName = xmlElement.Value;
                        break;
                    default:                        
                        break;
                }
            } while (xmlElement.MoveToNextAttribute());
            xmlElement.MoveToParent();

            if (xmlElement.HasChildren)
            {
                xmlElement.MoveToFirstChild();

                // Get EventParam name/value pair(s)
                do
                {
                    // Names are compared as qualified names, so child elements match only when
                    // written without a prefix; text nodes, comments and unknown elements fall to
                    // the default case.
                    switch (xmlElement.Name)
                    {
                        case "Condition":                            
                            Condition = xmlElement.InnerXml;
                            break;
                        case "EventParam":
                            string paramName = xmlElement.GetAttribute("Name", string.Empty);
                            string paramValue = xmlElement.GetAttribute("Value", string.Empty);
                            if (!string.IsNullOrEmpty(paramName))
                            {
                                // The indexer lets a later EventParam with the same Name replace
                                // an earlier one, and one with an empty or missing Name is
                                // dropped. Example: Name="a" Value="1" followed by Name="a"
                                // Value="2" leaves only a, holding the evaluated "2".
                                EventParams[paramName] = Common.Expression.EvaluateString(paramValue);
                            }
                            break;
                        default:
                            break;
                    }
                } while (xmlElement.MoveToNext());
                xmlElement.MoveToParent();
            }

        }

        public string EventName { get; set; }

        public Dictionary<string, object> EventParams
        {
            get;
            set;
        }
    }
}
