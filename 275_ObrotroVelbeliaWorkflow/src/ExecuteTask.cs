/*
 * Workflow step that runs a program described by a Task element. The program is either an
 * executable started through an ExeRunner created in a separate AppDomain, or a static method of a
 * managed assembly loaded into this process. An Execute element names its Task by Id.
 * ParseConfiguration finds that Task anywhere in the configuration and reads its attributes into
 * the properties, then reads the Execute element's own Condition and Param children, adding the
 * Params to MethodParameters. Execute picks the path from OperationType and records the
 * executable's exit code in the engine's property store under Tasks.LastExitCode.
 */
namespace Obrotro.Velbelia.Workflow
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.ComponentModel;
    using System.Reflection;
    using System.Security.Policy;
    using Obrotro.Velbelia.Common;
    using Obrotro.Velbelia.CustomSandbox;
    using System.Xml;
    using System.Xml.XPath;

    public class ExecuteTask : WorkflowItem
    {
        #region Class members

        public const string XmlSignature = "x:Execute[@Task]";
        /// <summary>
        /// Property store key that other steps can read; the exit code is kept there as a decimal
        /// string.
        /// </summary>
        private const string LastExitCodeKey = "Tasks.LastExitCode";
        private const string velbeliaNamespace = "http://www.obrotro.com/velbelia/velbelia-1.0";
        /// <summary>
        /// Maps the x prefix to the velbelia namespace for the XPath queries in this class; it is
        /// built in the constructor from the configuration's name table.
        /// </summary>
        private System.Xml.XmlNamespaceManager namespaceManager;

        #endregion

        #region public properties
       
        public System.Xml.XmlNamespaceManager NamespaceManager
        {
            get { return namespaceManager; }
            set { namespaceManager = value; }
        }

        public ExecuteTask(Common.IVelbeliaEngine engine)
            : base(engine)
        {
            this.MethodParameters = new Dictionary<string, object>();
            // The engine is put into MethodParameters under the key "engine", so a managed method
            // receives it beside any Param values.
            this.MethodParameters.Add("engine", engine);
            if (engine != null && engine.Configuration != null)
            {
                namespaceManager = new XmlNamespaceManager(engine.Configuration.NameTable);
                namespaceManager.AddNamespace("x", velbeliaNamespace);
            }
            else
            {
                StringBuilder sb = new StringBuilder("ExecuteTask object construction requires a non-null engine referece");
                sb.Append(" or a non-null engine configuation.");
                // Without an engine or configuration the object is still built, but
                // namespaceManager stays null and only a log entry records it.
                VelbeliaLog.Instance.Write(sb.ToString());
            }
        }

        public string Task { get; set; }

        public string Binary { get; set; }

        public string ExeCmdLine { get; set; }

        public string DllEntry { get; set; }

        public string ClassName { get; set; }

        public string MethodName { get; set; }

        public string Return { get; set; }

        public bool Silent { get; set; }

        public Dictionary<string, Object> MethodParameters { get; private set; }

        public TaskType OperationType { get; set; }

        /// <summary>
        /// Looks up a Task element by its Id attribute anywhere in the configuration and parses it.
        /// A null or empty Id, or an Id with no matching Task, raises VelbeliaException. Unlike
        /// ParseConfiguration, it neither sets Id nor reads Condition or Param children.
        /// </summary>
        public void ParseConfigurationById(string taskId)
        {
            if (string.IsNullOrEmpty(taskId))
            {
                throw new Common.VelbeliaException("Task ID cannot be null.", new ArgumentException());
            }

            string selectExpression = "//x:Task[@Id='" + taskId + "']";
            XPathNavigator elmNav = base.Engine.Configuration.CreateNavigator().SelectSingleNode(selectExpression, namespaceManager);

            if (elmNav == null)
            {
                throw new Common.VelbeliaException("Task with ID = '" + taskId + "' does not exist.", new ArgumentException());
            }

            ParseElementTask(elmNav);
        }

        #endregion

        #region Xml parsing methods
        
        public override void ParseConfiguration(System.Xml.XPath.XPathNavigator navigator)
        {
            StringBuilder sb = new StringBuilder();

            XPathNavigator nav = navigator.Clone();
            XPathNavigator global;

            // The signature demands a Task attribute, so a node that passes this check always
            // takes the branch below.
            XPathExpression signature = nav.Compile(XmlSignature);
            signature.SetContext(namespaceManager);

            if (!nav.Matches(signature))
            {
                throw new Common.VelbeliaException("ExecuteTask:  Error trying to parse an element that does not match the signature.");
            }

            if (nav.MoveToAttribute("Task", string.Empty))
            {
                // We have a task reference
                sb.Append("//x:Task[@Id=\"");
                // Example: Task="setup" yields the query //x:Task[@Id="setup"], which is run from
                // the document root so the Task may sit anywhere in the configuration.
                sb.Append(nav.Value);
                sb.Append("\"]");

                // Move the clone to the Root
                global = nav.Clone();
                global.MoveToRoot();

                // select the global element
                global = global.SelectSingleNode(sb.ToString(), namespaceManager);

                // Parse the global element
                this.ParseElementTask(global);

                // nav is still on the Task attribute here, so the step's Id becomes the referenced
                // Task's Id.
                Id = nav.Value;

                // Back to the "ExecuteTask" node
                nav.MoveToParent();
            }

            // We have finished parsing the "Task" reference
            // Parse the rest ot the execute task config
            if (nav.MoveToFirstChild())
            {
                do
                {
                    // Whitespace, comments and other non-element children are skipped; continue
                    // jumps to the MoveToNext condition.
                    if (nav.NodeType != XPathNodeType.Element)
                        continue;

                    switch (nav.Name)
                    {
                        case "Condition":              
                            Condition = nav.InnerXml;
                            break;
                        case "Param":
                            this.ParseElementParam(nav);
                            break;
                        default:
                            // Any child element other than Condition or Param aborts parsing.
                            throw new NotSupportedException("ExecuteTask:  Unsupported element '" + nav.Name + "'.");
                    }
                } while (nav.MoveToNext());
            }            
        }

        /// <summary>
        /// Adds one Param child to MethodParameters. Its Id attribute is the key, and its trimmed
        /// inner text is the value: converted to int if possible, else to bool, else kept as a
        /// string.
        /// </summary>
        private void ParseElementParam(XPathNavigator xmlNode)
        {
            System.Text.StringBuilder sb = new StringBuilder();
            XPathNavigator currentNode = xmlNode.Clone();

            string key = null;
            object vlue = null;

            // this method is expected to parse a 'Param' element
            if (currentNode.Name != "Param")
            {
                throw new Common.VelbeliaException("ExecuteTask:  Error while trying to parse an element that is not a Param.");
            }

            // Parse the attributes
            if (currentNode.MoveToFirstAttribute())
            {                
                do
                {
                    switch (currentNode.Name)
                    {
                        case "Id":
                            key = currentNode.Value;
                            break;
                        default:
                            // Id is the only attribute a Param may carry.
                            throw new NotSupportedException("ExecuteTask:  Unsupported Param attribute '" + currentNode.Name + "'.");
                    }
                } while (currentNode.MoveToNextAttribute());

                // we are back to the Param node again.
                currentNode.MoveToParent();
            }            

            // Parse the value to the right type. param can be of string, int or boolean
            string strValue = currentNode.InnerXml.Trim();

            int intValue;
            bool boolValue;
            // Integers are tried before booleans. For example, "42" becomes int 42 and "0" stays
            // int 0 rather than false. "TRUE" becomes bool true because bool.TryParse ignores
            // case, and "yes" stays the string "yes".
            if(int.TryParse(strValue, out intValue))
            {
                vlue = intValue;
            } 
            else if (bool.TryParse(strValue, out boolValue))
            {
                vlue = boolValue;
            }
            else
            {
                vlue = strValue;
            }

            // A Param without an Id attribute, or with an empty one, is rejected here.
            if (string.IsNullOrEmpty(key) || vlue == null)
            {
                sb.AppendLine("ExecuteTask:  The Param's Id attribute should not be empty.");
                throw new Common.VelbeliaException(sb.ToString());
            }

            // Add throws on a duplicate key, so two Params with the same Id, or a Param with Id
            // "engine", fail parsing.
            this.MethodParameters.Add(key, vlue);
        }

        /// <summary>
        /// Resets the defaults, then reads a Task element's attributes into the properties; an
        /// unknown attribute throws NotSupportedException.
        /// </summary>
        private void ParseElementTask(XPathNavigator xmlNode)
        {
            XPathNavigator nav = xmlNode.Clone();

            // this method is expected to parse a 'Task' element
            if (nav.Name != "Task")
            {
                throw new Common.VelbeliaException("ExecuteTask:  Error while trying to parse an element that is not a Task.");
            }

            // defaults
            this.OperationType = TaskType.Exe;
            // These defaults apply to any attribute the Task omits: an executable, run
            // synchronously with its exit code checked, in silent mode.
            this.Return = "syncCheck";
            this.Silent = true;

            // Parse the attributes
            if (nav.MoveToFirstAttribute())
            {
                do
                {
                    switch (nav.Name)
                    {
                        case "Id":
                            this.Task = nav.Value;
                            break;
                        case "Source":
                            this.Binary = nav.Value;
                            break;
                        case "Return":
                            this.Return = nav.Value;
                            break;
                        case "ExeCmdLine":
                            this.ExeCmdLine = nav.Value;
                            break;
                        case "Silent":
                            // Only "no", in any letter case, turns silent mode off; any other
                            // value, including "false", leaves it on.
                            if (string.Compare(nav.Value, "no", true) == 0)
                                Silent = false;
                            else
                                Silent = true;
                            break;
                        case "Class":
                            this.ClassName = nav.Value;
                            // A Class attribute alone switches the task to a managed DLL call,
                            // whatever order the attributes come in.
                            this.OperationType = TaskType.ManagedDll;
                            break;
                        case "Method":
                            this.MethodName = nav.Value;
                            break;
                        default:
                            throw new NotSupportedException("ExecuteTask:  Unsupported Task attribute '" + nav.Name + "'.");
                    }
                } while (nav.MoveToNextAttribute());
            }
        }
        #endregion

        /// <summary>
        /// Each catch block rethrows. A returned Error therefore comes only from an OperationType
        /// other than Exe or ManagedDll; otherwise the method returns Success or throws.
        /// </summary>
        public override ExecutionResult Execute()
        {
            ExecutionResult result = ExecutionResult.Success;

            try
            {
                switch (OperationType)
                {
                    case TaskType.Exe:
                        // Default this to zero
                        this.StoreExitCode(0);
                        ExecuteExe();
                        break;                    
                    case TaskType.ManagedDll:
                        ExecuteManagedDll();
                        break;
                    default:
                        return ExecutionResult.Error;
                }
            }
            catch (Obrotro.Velbelia.CustomSandbox.VelbeliaExeRunnerException velbeliaEx)
            {
                VelbeliaLog.Instance.Write(
                    LogCategory.Error,
                    "[Workflow] Task ID = {0}. Exit code = {1}. ",
                    this.Id,
                    velbeliaEx.ProcessExitCode);

                // Overwrites the 0 stored before ExecuteExe, so later steps can read the failing
                // process's code.
                this.StoreExitCode(velbeliaEx.ProcessExitCode);
                result = ExecutionResult.Error;
                LogException(velbeliaEx);
                throw;
            }
            catch (Common.VelbeliaException velbeliaEx)
            {
                result = ExecutionResult.Error;
                LogException(velbeliaEx);
                throw;
            }
            catch (Win32Exception winEx)
            {
                result = ExecutionResult.Error;
                LogException(winEx);
                // Win32Exception is wrapped so callers see a VelbeliaException naming the task;
                // exception types not caught here propagate without being logged.
                throw new Obrotro.Velbelia.Common.VelbeliaException("Fatal error while executing task: " + Id, winEx);
            }

            return result;
        }

        private void LogException(Exception ex)
        {
            VelbeliaLog.Instance.Write(LogCategory.Debug, "Fatal error while executing task: " + Id + "\r\n" + ex.ToString());
        }

        private void StoreExitCode(int exitCode)
        {
            // Writes to the engine's shared store, so each executable run replaces the previous
            // run's code.
            base.Engine.PropertyStore[ExecuteTask.LastExitCodeKey] = exitCode.ToString();
        }

        /// <summary>
        /// Binary is passed to the loader as written, without expression evaluation, unlike the
        /// executable path in ExecuteExe.
        /// </summary>
        private void ExecuteManagedDll()
        {
            // Managed DLLs get run inside our process.
            ManagedDllLoader loader = new ManagedDllLoader();

            // Load the dll
            loader.LoadAssembly(this.Binary);

            // Invoke the entry/main
            loader.CallStaticMethod(this.ClassName, this.MethodName, MethodParameters);
        }

        AssemblyName sandboxAssemblyName;
        AppDomain appDomain;

        private void ExecuteExe()
        {
            // The sandbox assembly is located by a relative file name, and a new AppDomain is
            // created on every call; both are kept in fields.
            sandboxAssemblyName = AssemblyName.GetAssemblyName("Velbelia.CustomSandbox.dll");
            appDomain = AppDomain.CreateDomain("CustomSandbox");

            CustomSandbox.ExeRunner runner  = 
                (CustomSandbox.ExeRunner) appDomain.CreateInstanceAndUnwrap(
                    sandboxAssemblyName.FullName,
                    "Obrotro.Velbelia.CustomSandbox.ExeRunner");

            runner.FileName = Expression.EvaluateString(Binary);
            runner.Arguments = Expression.EvaluateString(ExeCmdLine);
            runner.Silent = Silent;

            // Return is matched case-sensitively, and an unknown value throws before the process
            // is started.
            switch (Return)
            {
                case "asyncIgnore":
                    runner.ReturnType = ReturnType.AsyncIgnore;
                    break;
                case "syncCheck":
                    runner.ReturnType = ReturnType.SyncCheck;
                    break;
                case "syncIgnore":
                    runner.ReturnType = ReturnType.SyncIgnore;
                    break;
                default:
                    throw new NotSupportedException("ExecuteTask:  Unsupported Return value '" + Return + "'.");
            }

            runner.Start();
        }
    }
}
