using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Workflow
{
    /// <summary>
    /// WorkflowSequence extension - for parsing and interpreting
    /// a sequence of tasks and sequences.
    /// </summary>
    public class WorkflowSequence : WorkflowItem
    {
        /// <summary>
        /// Workflow objects constructor
        /// </summary>
        WorkflowSequence() { }

        /// <summary>
        /// Creates a sequence bound to the engine and the workflow extension.
        /// </summary>
        /// <param name="engine">The engine.</param>
        /// <param name="wfExtension">The workflow extension.</param>
        public WorkflowSequence(IVelbeliaEngine engine, WorkflowExtension wfExtension)
            : base(engine)
        {
            ParentExtension = wfExtension;
        }
        
        #region Data Members

        /// <summary>
        /// List of WorkflowItems that may call each other
        /// or themselves - the workflow sequence
        /// </summary>
        List<WorkflowItem> sequence = new List<WorkflowItem>();

        #endregion

        /// <summary>
        /// Data Xml Signature can be used by extension to
        /// match a node with the xml signature of a sequence.
        /// </summary>
        public const string XmlSignature = "x:Execute[@Sequence]";

        #region Properties

        /// <summary>
        /// Gets or sets the item at the specified index.
        /// </summary>
        public WorkflowItem this[int index]
        {
            // The index is passed straight to the list, so an index out of range throws
            // ArgumentOutOfRangeException.
            get { return sequence[index]; }
            set { sequence[index] = value; }
        }

        /// <summary>
        /// Gets or sets whether this sequence is the starting sequence for the workflow.
        /// </summary>
        /// <value>The is starting sequence value.</value>
        public bool IsStartingSequence
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the abort condition, which is evaluated prior
        /// to each subitem executing.
        /// </summary>
        public string AbortCondition
        {
            get;
            set;
        }
    
        /// <summary>
        /// Used to get a reference to the WorkflowExtension
        /// </summary>
        public WorkflowExtension ParentExtension { get; set; }
       

        #endregion

        /// <summary>
        /// Adds the specified WorkflowItem to the sequence.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Add(WorkflowItem item)
        {
            sequence.Add(item);
        }

        /// <summary>
        /// Runs the XML sequence
        /// </summary>
        /// <returns></returns>
        public override ExecutionResult Execute()
        {
            StringBuilder sb = new StringBuilder("Executing WorkflowSequence ");
            sb.Append(Id);
            sb.AppendFormat(" Is Starting Sequence:{0} Sequence Count:{1}", IsStartingSequence.ToString(), sequence.Count);    
            VelbeliaLog.Instance.Write(LogCategory.Debug, sb.ToString());

            // step through the sequence of tasks
            // evaluate the AbortCondition if it exists
            // if it evaluates to true, return Abort
            // if the condition on this sequence did not allow
            // this item to execute, it will skip it and move onto
            // the next item.
            if (EvaluateCondition())
            {
                for (int i = 0; i < sequence.Count; i++)
                {
                    // The abort condition is checked again before every child, so a property set
                    // by an earlier child can stop the rest of the sequence.
                    if (!string.IsNullOrEmpty(AbortCondition) && Obrotro.Velbelia.Common.Expression.EvaluateCondition(AbortCondition))
                    {
                        VelbeliaLog.Instance.Write(LogCategory.Debug, "Workflow sequence aborted. AbortCondition '{0}' evaluated true.", AbortCondition);
                        return ExecutionResult.Abort;
                    }

                    WorkflowItem task = sequence[i];

                    StringBuilder sb2 = new StringBuilder();
                    sb2.AppendFormat("WorkflowSequnce Evaluating item #{0} of {1}", i + 1, sequence.Count);
                    if (task.EvaluateCondition())
                    {
                        sb2.Append("- Id[");
                        sb2.Append(task.Id);
                        sb2.Append("], Type[");
                        sb2.Append(task.GetType().ToString());
                        sb2.Append("]");

                        VelbeliaLog.Instance.Write(LogCategory.Info, sb2.ToString());

                        // An ExitSequence whose condition holds ends the sequence with Abort and
                        // is never itself executed.
                        if (task is ExitSequence)
                        {
                            VelbeliaLog.Instance.Write(LogCategory.Debug, "Workflow sequence aborted. ExitSequence Condition '{0}' evaluated true.", task.Condition);
                            return ExecutionResult.Abort;
                        }
                        
                        // A child's result is only logged; a Failure does not stop the sequence.
                        ExecutionResult result = task.Execute();
                        VelbeliaLog.Instance.Write(LogCategory.Debug, "Executing WorkflowItem Id[{0}] Type[{1}] returned {2}", task.Id, task.GetType().ToString(), result.ToString("G"));
                       
                    }
                    else
                    {
                        sb2.Append("Conditional Evaluation resulted in skipping WorkflowItem - Id[");
                        sb2.Append(task.Id);
                        sb2.Append("], Type[");
                        sb2.Append(task.GetType().ToString());
                        sb2.Append("]");
                        VelbeliaLog.Instance.Write(LogCategory.Debug, sb2.ToString());
                    }

                    // Ticks are added for skipped children as well, so progress always reaches the
                    // same total. With children of 2 and 3 ticks, CurrentTick goes 2 then 5
                    // whether or not each one ran.
                    CurrentTick += task.TotalTicks;

                    // The mere presence of "UserExit" stops the run after the current child,
                    // whatever value it holds.
                    if (Engine.PropertyStore.ContainsKey("UserExit"))
                    {
                        VelbeliaLog.Instance.Write(LogCategory.Debug, "Shut down requested by user.");
                        return ExecutionResult.Abort;
                    }
                }
            }
            // The tick count is set to the total even when this sequence's own condition was
            // false, so a skipped sequence still counts as done.
            CurrentTick = TotalTicks;

            // Progress update UI
            IUserInterface ui = (IUserInterface)Engine.FindExtensionByType(ExtensionType.UserInterface);
            // Reached only when the sequence finishes without Abort; an aborted sequence does not
            // advance this count.
            ui.CurrentProgress++;

            return ExecutionResult.Success;
        }

        #region Methods for mapped xml execute (sequence)
        /// <summary>
        /// Parse sequence context and recursively parses
        /// subelements.  The recursive structure of the
        /// Sequence is reflected in the parsing.  Therefore
        /// more elements can be added by simply adding the
        /// Parse* and Execute method to each of the elements.
        /// </summary>
        /// <param name="navigator">The navigator.</param>
        public override void ParseConfiguration(XPathNavigator navigator)
        {
            // Cloned so that moving around the tree never shifts the caller's navigator, which is
            // still walking its own sibling list.
            XPathNavigator baseNavigator = navigator.Clone(); // don't mess with the original!!
            StringBuilder xPathBuilder = new StringBuilder();

            XPathExpression check = baseNavigator.Compile(XmlSignature);
            check.SetContext(WorkflowExtension.NamespaceManager);
            if (!baseNavigator.Matches(check))
            {
                StringBuilder errorMessage = new StringBuilder();
                errorMessage.AppendLine("WorkflowSequence:  The specified node does not match a WorkflowSequence's signature.");
                errorMessage.Append("\tNode:  ");
                errorMessage.AppendLine(baseNavigator.OuterXml);
                throw new VelbeliaException(errorMessage.ToString());
            }

            // Build the condition
            if (baseNavigator.HasChildren)
            {
                baseNavigator.MoveToFirstChild();
                do
                {
                    if (baseNavigator.NodeType == XPathNodeType.Element)
                    {
                        switch (baseNavigator.Name)
                        {
                            case "Condition":
                                // Conditions on the Execute element are set here first, which is
                                // why ParseElementExecuteSequence leaves Condition alone once it
                                // is set.
                                Condition = baseNavigator.InnerXml;
                                break;
                            case "AbortCondition":
                                AbortCondition = baseNavigator.InnerXml;
                                break;
                            default:
                                break;
                        }
                    }
                } while (baseNavigator.MoveToNext());
                baseNavigator.MoveToParent();
            }

            // Parse the ExecuteSequence node
            xPathBuilder.Append("//x:ExecuteSequence[@Id=\"");
            // If the Sequence attribute names no ExecuteSequence, SelectSingleNode returns null
            // and the next call fails on it.
            xPathBuilder.Append(baseNavigator.GetAttribute("Sequence", ""));
            xPathBuilder.Append("\"]");

            // The search starts at the root because "//" looks through the whole document, not
            // only this node's children.
            baseNavigator.MoveToRoot();
            baseNavigator = baseNavigator.SelectSingleNode(xPathBuilder.ToString(), WorkflowExtension.NamespaceManager);

            ParseElementExecuteSequence(baseNavigator);

            // Progress Update UI - hook the counter changed event to an anonymous method
            this.Counter.OnUpdate += delegate
            {
                IUserInterface ui = (IUserInterface)Engine.FindExtensionByType(ExtensionType.UserInterface);
                ui.ReportProgress(this, "Installing...", Counter.Progress, Counter.Total);
            };
        }

        /// <summary>
        /// Parses the configuration by id.
        /// </summary>
        /// <param name="sequenceId">The sequence id.</param>
        public void ParseConfigurationById(string sequenceId)
        {
            // Use xpath to find node with the given config Id
            string xPath = "//x:ExecuteSequence[@Id=\"" + sequenceId + "\"]";
            // If the Id matches nothing, node is null and parsing fails; an Id that holds a quote
            // character breaks the XPath expression.
            XPathNavigator node = Engine.Configuration.CreateNavigator().SelectSingleNode(xPath, WorkflowExtension.NamespaceManager);
            ParseElementExecuteSequence(node);
        }

        /// <summary>
        /// Parses the element execute sequence.
        /// </summary>
        /// <param name="xmlNode">The xml node.</param>
        /// <returns></returns>
        public WorkflowSequence ParseElementExecuteSequence(XPathNavigator xmlNode)
        {
            XPathNavigator navigator = xmlNode.Clone();  // don't mess with original!
            
            if (navigator.Name != "ExecuteSequence")
            {
                StringBuilder errorMessage = new StringBuilder();
                errorMessage.AppendLine("WorkflowSequence:  The specified node does not match an ExecuteSequence.");
                errorMessage.Append("\tNode:  ");
                errorMessage.AppendLine(navigator.OuterXml);
                throw new VelbeliaException(errorMessage.ToString());
            }

            // Extract state information from the attributes of the ExecuteSequence
            navigator.MoveToFirstAttribute();
            {
                do
                {                    
                    switch (navigator.Name)
                    {
                        case "Id":
                            Id = navigator.Value;
                            break;
                        case "IsStartingSequence":
                            // The attribute only has to be present; its value is not read, so
                            // IsStartingSequence="no" also sets true.
                            IsStartingSequence = true;
                            break;
                    }
                } while (navigator.MoveToNextAttribute());
            }
            // MoveToFirstAttribute fails and leaves the navigator on the element when there are no
            // attributes; the loop then reads the element's own name, and this move goes one level
            // too high.
            navigator.MoveToParent();   // move back from attribute axis

            // Create elements specified in the database. (e.g. Task, Sequence, etc ...)
            if (navigator.HasChildren)
            {
                navigator.MoveToFirstChild();
                do
                {
                    if (navigator.NodeType == XPathNodeType.Element)
                    {
                        string name = navigator.Name;
                        if ("Condition" == name)
                        {
                            // Only set when still null, so a Condition given on the referring
                            // Execute element takes precedence over one on the ExecuteSequence.
                            if (null  == Condition)
                            {
                                Condition = navigator.InnerXml;
                            }
                        }
                        else
                        {
                            WorkflowItem workflowItem = ParentExtension.GetWorkflowItem(navigator);
                            if (null == workflowItem)
                            {
                                StringBuilder errorMessage = new StringBuilder();
                                errorMessage.AppendLine("WorkflowSequence:  The specified node does not match the signature of any of the registered extensions.");
                                errorMessage.Append("\tNode:  ");
                                errorMessage.AppendLine(navigator.OuterXml);
                                throw new VelbeliaException(errorMessage.ToString());
                            }

                            // A child's counter is linked before that child parses, so any nested
                            // progress it later adds flows up to this sequence.
                            if (null != workflowItem.Counter)
                            {
                                Counter.AddCounter(workflowItem.Counter);
                            }
                            // Parsing a child sequence recurses into its ExecuteSequence, so a
                            // sequence that refers to itself, directly or through others, never
                            // finishes parsing.
                            workflowItem.ParseConfiguration(navigator);
                            Add(workflowItem);
                            // Added after the child parses, because only then does the child's
                            // tick total include its own children.
                            TotalTicks += workflowItem.TotalTicks;
                        }
                    }

                } while (navigator.MoveToNext());

                // Necessary to move back to parent after using MoveToFirstChild
                navigator.MoveToParent();
            }

            return this;
        }
        #endregion
    }
}
