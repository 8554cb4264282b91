using System;
using System.Xml;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Text;
using System.Diagnostics;

using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Workflow
{
    /// <summary>
    /// Workflow extension specifically for VELBELIA controller
    /// Parses the workflow configuration and creates all
    /// workflow items.
    /// </summary>
    [ExtensionInfoAttribute(ExtensionType.Workflow)]
    public class WorkflowExtension : VelbeliaExtension, IConfigValidator, IRunnableExtension, ITaskProvider
    {
        #region IConfigValidator interface implementation
        /// <summary>
        /// No checks are made here, so any configuration passes this validation step.
        /// </summary>
        public void ValidateConfigXml()
        {
        }
        #endregion

        #region Data Members

        public const string VelbeliaNamespace = "http://www.obrotro.com/velbelia/velbelia-1.0";

        private const string RebootPendingKey = "RebootPending";
        private const string RebootPendingReasonKey = "RebootPending.Reason";

        /// <summary>
        /// Maps each XPath signature to the provider that builds items for it. Keys are unique; a
        /// second registration of the same signature throws instead of replacing the first.
        /// </summary>
        private Dictionary<string, ITaskProvider> xPathExpTypeMapping = new Dictionary<string, ITaskProvider>();
        private WorkflowSequence startingSequence = null;
        private IUserInterface uiExtension = null;

        #endregion

        /// <summary>
        /// Gets or sets the XML namespace manager.
        /// </summary>
        /// <value>The namespace manager.</value>
        public static XmlNamespaceManager NamespaceManager { get; set; }

        /// <summary>
        /// Adds a workflow item provider.
        /// </summary>
        /// <param name="xPathExpression">The x path expression.</param>
        /// <param name="parentExtension">The parent extension.</param>
        public void AddWorkflowItemProvider(string xPathExpression, ITaskProvider parentExtension)
        {
            if (string.IsNullOrEmpty(xPathExpression))
            {
                throw new VelbeliaException("Workflow:  AddWorkflowItemProvider was called with "
                                        + "empty or null xPathExpression parameter.");                
            }
            if (null == parentExtension)
            {
                throw new VelbeliaException("Workflow:  AddWorkflowItemProvider was called with null "
                                        + "parentExtension parameter.");
            }

            // Duplicate signatures are rejected so that a node can never be routed to two
            // different providers without notice.
            if (!xPathExpTypeMapping.ContainsKey(xPathExpression))
            {
                xPathExpTypeMapping.Add(xPathExpression, parentExtension);
                VelbeliaLog.Instance.Write(LogCategory.Debug,
                              "Workflow:  AddWorkflowItemProvider(xPathExpression={0}, parentExtension={1})",
                              xPathExpression, parentExtension.GetType().Name);
            }
            else
            {
                StringBuilder errorMessage = new StringBuilder();
                errorMessage.AppendLine("Workflow:  Tried to associate more than one extension "
                                        + "with the same signature:");
                errorMessage.Append("\tSignature:  ");
                errorMessage.AppendLine(xPathExpression);
                errorMessage.Append("\tExtension1:  ");
                errorMessage.AppendLine(xPathExpTypeMapping[xPathExpression].GetType().Name);
                errorMessage.Append("\tExtension2:  ");
                errorMessage.AppendLine(parentExtension.GetType().Name);
                throw new VelbeliaException(errorMessage.ToString());
            }
            
        }

        /// <summary>
        /// Gets the workflow item.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>A runnable WorkflowItem object, whose type depends on the XML (node)</returns>
        /// <exception cref="VelbeliaException">
        /// Throws when the node does not match any one of the registered extensions' signature
        /// </exception>
        public WorkflowItem GetWorkflowItem(XPathNavigator node)
        {
            // Every registered signature is tested against the node. Exactly one must match: zero
            // matches throws below, and a second match throws at once, so the result never depends
            // on dictionary order.
            ITaskProvider extensionProvider = null;
            XPathExpression nodeToProvider = null;
            foreach (KeyValuePair<string, ITaskProvider> item in xPathExpTypeMapping)
            {
                // Compile and SetContext run for every signature on every node, because the
                // prefixed names in the signatures need the shared namespace manager to resolve.
                XPathExpression providerToNode = node.Compile(item.Key);
                providerToNode.SetContext(NamespaceManager);
                bool matches = node.Matches(providerToNode);

                if (matches)
                {
                    if (null == extensionProvider)
                    {
                        extensionProvider = item.Value;
                        nodeToProvider = providerToNode;
                    }
                    else
                    {
                        StringBuilder errorMessage = new StringBuilder();
                        errorMessage.AppendLine("Workflow:  The node matches more than one "
                                                + "WorkflowItem's signature:");
                        errorMessage.Append("\tNode:  ");
                        errorMessage.AppendLine(node.OuterXml);
                        throw new VelbeliaException(errorMessage.ToString());
                    }
                }
            }
            // Here nodeToProvider and extensionProvider are either both set or both null, so this
            // one check covers both.
            if (null == nodeToProvider)
            {
                StringBuilder errorMessage = new StringBuilder();
                errorMessage.AppendLine("Workflow:  The node does not match any of the "
                                        + "mapped WorkflowItem signatures:");
                errorMessage.AppendLine("\tNode:  ");
                errorMessage.AppendLine(node.OuterXml);
                throw new VelbeliaException(errorMessage.ToString());
            }

            // The provider is handed the signature text, not the node. Its CreateWorkflowItem
            // switches on that exact string, so a registered key and its case label must be
            // spelled the same.
            return extensionProvider.CreateWorkflowItem(nodeToProvider.Expression);
        }

        #region VelbeliaExtension methods
        #region IRunnableExtension Members
        /// <summary>
        /// Initialize workflow extension - gets UI extension so that it
        /// make the correct UI calls when running.
        /// </summary>
        public override void Initialize()
        {
            // Initialize XmlNamespaceManager from the XmlDocument's NameTable
            NamespaceManager = new XmlNamespaceManager(Engine.Configuration.NameTable);
            // The "x" prefix is what every signature and XPath query in the workflow uses.
            // Initialize must run before any parsing, or NamespaceManager is null.
            NamespaceManager.AddNamespace("x", VelbeliaNamespace);

            // Run and the progress handlers call into this field, so a user interface extension
            // must exist once Run starts.
            uiExtension = (IUserInterface)Engine.FindExtensionByType(ExtensionType.UserInterface);
        }

        /// <summary>
        /// Handle the velbelia event specified in the eventName parameter.
        /// If there are arguments associated with the event, they will be in the dict eventArgs.
        /// </summary>
        public override void HandleEvent(string eventName, Dictionary<string, object> eventArgs)
        {
            switch (eventName)
            {
                case "execute":
                    // if eventArgs has an Id value, we can get the node and execute it
                    if (eventArgs != null && eventArgs.ContainsKey("Id") && eventArgs["Id"] is string)
                    {
                        // The outcome is written back into the same dictionary, so the caller
                        // reads eventArgs["Result"] after the broadcast returns.
                        string id = (string)eventArgs["Id"];
                        eventArgs["Result"] = ExecuteItemWithId(id);
                    }
                    break;
                // Other extensions are notifying that they have identified the
                // need for a reboot.
                case "schedule_reboot":
                    {
                        string reason = string.Empty;
                        if (eventArgs != null && eventArgs.ContainsKey("Reason"))
                        {
                            // A Reason that is present but not a string makes this cast throw.
                            reason = (string)eventArgs["Reason"];
                        }

                        // The pending flag, its reason and exit code 3010 are set together, so the
                        // property store and the exit code agree.
                        Engine.PropertyStore[RebootPendingKey] = "1";
                        Engine.PropertyStore[RebootPendingReasonKey] = reason;
                        Engine.SetExitCode(3010, reason);
                    }
                    break;
                case "suppress_reboot":
                    // Only a pending reboot exit code is cleared; any other exit code, such as a
                    // failure, is left as it is.
                    if (Engine.ExitCode == 3010)
                    {
                        string reason = string.Empty;
                        if (eventArgs != null && eventArgs.ContainsKey("Reason"))
                        {
                            reason = (string)eventArgs["Reason"];
                        }
                        // The reason key keeps its old value; only the flag and the exit code are
                        // reset.
                        Engine.PropertyStore[RebootPendingKey] = "0";
                        Engine.SetExitCode(0, reason);
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Runs this workflow, after all tasks are registered
        /// and successfully parsed, run the first "starting" sequence.
        /// </summary>
        public void Run()
        {
            VelbeliaLog.Instance.Write(LogCategory.Info, "Workflow Extension Registering All Extension Tasks");
            // Registration must come before parsing, because parsing looks up each child node's
            // provider in the mapping filled here.
            RegisterAllExtensionTasks();

            VelbeliaLog.Instance.Write(LogCategory.Info, "Workflow Extension Parsing the install configuration to initialize/instantiate objects related to workflow");
            ParseConfiguration();
            
            // Because this runs after ParseConfiguration, startingSequence is non-null here; a
            // missing starting sequence throws before this point.
            ExecutionResult result = startingSequence.Execute();

            VelbeliaLog.Instance.Write(LogCategory.Debug, "WorkflowExtension::Run() - Execution Result From Starting Sequence was {0}", result.ToString("G"));
            if (ExecutionResult.Abort == result)
            {
                // Abort execution, send out an event to notify everyone
                Engine.BroadcastEvent("user_canceled", null);
            }
            // The user interface is shut down whatever the result, Success or Abort.
            uiExtension.Shutdown();
        }
        #endregion

        #region IExtensionTaskProvider (Workflow) methods
        /// <summary>
        /// Finds the tasks for the workflow extension.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, ITaskProvider> FindTasks()
        {
            // Each key must match a case label in CreateWorkflowItem word for word, or the
            // registered signature yields a null item.
            Dictionary<string, ITaskProvider> taskMapping = new Dictionary<string, ITaskProvider>();
            taskMapping.Add("x:Execute[@Sequence]", this);
            taskMapping.Add("x:Execute[@Task]", this);
            taskMapping.Add("x:SetProperty", this);
            taskMapping.Add("x:BroadcastEvent", this);
            taskMapping.Add("x:CopyFolder", this);
            taskMapping.Add("x:MessageBox", this);
            taskMapping.Add("x:ExitSequence", this);
            taskMapping.Add("x:SetExitCode", this);
            return taskMapping;
        }

        /// <summary>
        /// Creates the workflow item.
        /// </summary>
        /// <param name="xmlSignature">The XML signature.</param>
        /// <returns></returns>
        public WorkflowItem CreateWorkflowItem(string xmlSignature)
        {
            WorkflowItem workflowObject = null;

            // Signatures with no case give null, and ParseElementExecuteSequence treats a null
            // item as an error.
            switch (xmlSignature)
            {
                case "x:Execute[@Sequence]":
                    workflowObject = new WorkflowSequence(Engine, this);
                    break;
                case "x:Execute[@Task]":
                    workflowObject = new ExecuteTask(Engine);
                    break;
                case "x:SetProperty":
                    workflowObject = new SetPropertyTask(Engine);
                    break;
                case "x:BroadcastEvent":
                    workflowObject = new BroadcastEventTask(Engine);
                    break;
                case "x:CopyFolder":
                    workflowObject = new CopyFolderTask(Engine);
                    break;
                case "x:MessageBox":
                    workflowObject = new MessageBoxTask(Engine);
                    break;
                case "x:ExitSequence":
                    workflowObject = new ExitSequence();
                    break;
                case "x:SetExitCode":
                    workflowObject = new SetExitCode(Engine);
                    break;
                default:
                    break;
            }

            if (null != workflowObject)
            {
                // Set the parent extension for the workflow item
                workflowObject.ParentExtension = this;
            }

            return workflowObject;
        }

        /// <summary>
        /// Executes the item with id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public ExecutionResult ExecuteItemWithId(string id)
        {
            // Use xpath to find node with the given config Id
            string xPath = "//*[@Id='" + id + "']";
            // A node found this way only counts when its name is "Task" or "ExecuteSequence"; any
            // other element, or no match, gives Failure.
            XPathNavigator node = Engine.Configuration.CreateNavigator().SelectSingleNode(xPath, NamespaceManager);

            if (null != node)
            {
                // The name is compared without a prefix, so the element's qualified name must be
                // exactly one of these words.
                switch (node.Name)
                {
                    case "Task":
                        return ExecuteTaskWithId(id);
                    case "ExecuteSequence":
                        return ExecuteSequenceWithId(id);
                    default:
                        break;
                }
            }
            return ExecutionResult.Failure;
        }

        /// <summary>
        /// Executes the task with id.
        /// </summary>
        /// <param name="taskId">The task id.</param>
        /// <returns></returns>
        public ExecutionResult ExecuteTaskWithId(string taskId)
        {
            ExecuteTask task = new ExecuteTask(Engine);
            task.ParseConfigurationById(taskId);
            return task.Execute();
        }

        /// <summary>
        /// Executes the sequence with id.
        /// </summary>
        /// <param name="sequenceId">The sequence id.</param>
        /// <returns></returns>
        public ExecutionResult ExecuteSequenceWithId(string sequenceId)
        {
            WorkflowSequence sequence = new WorkflowSequence(Engine, this);
            sequence.ParseConfigurationById(sequenceId);
            return sequence.Execute();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Parses the configuration.
        /// </summary>
        void ParseConfiguration()
        {       
            // Find the starting sequence in order to parse the configuration
            XmlDocument config = Engine.Configuration;
            XPathNavigator navigator = config.CreateNavigator();

            // Find the starting ExecuteSequence for the installation - required
            navigator = navigator.SelectSingleNode("//x:ExecuteSequence[@IsStartingSequence=\"yes\"]", NamespaceManager);
            if (null == navigator)
            {
                throw new VelbeliaException("Workflow:  Could not find the starting ExecuteSequence element.");               
            }
            startingSequence = new WorkflowSequence(Engine, this);            
            startingSequence.ParseElementExecuteSequence(navigator);

            // Progress Update UI - hook the counter changed event to an anonymous method
            startingSequence.Counter.OnUpdate += delegate
            {
                uiExtension.ReportOverallProgress(startingSequence, "Installing...",
                                                  startingSequence.Counter.Progress, startingSequence.Counter.Total);
            };
        }

        /// <summary>
        /// Registers all extension tasks.
        /// </summary>
        void RegisterAllExtensionTasks()
        {
            // Providers are registered in the engine's extension order. Because duplicates throw,
            // two extensions that claim the same signature stop Run, whatever the order.
            foreach (VelbeliaExtension extension in Engine.ExtensionList)
            {
                if (extension is ITaskProvider)
                {
                    ITaskProvider extensionTask = extension as ITaskProvider;
                    Dictionary<string, ITaskProvider> tasks = extensionTask.FindTasks();
                    foreach (KeyValuePair<string, ITaskProvider> task in tasks)
                    {
                        AddWorkflowItemProvider(task.Key, task.Value);
                    }
                }
            }
        }
        #endregion
    }
}
