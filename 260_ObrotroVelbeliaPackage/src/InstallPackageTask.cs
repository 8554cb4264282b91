/*
 * Workflow step that installs one configured package together with its requirements that are not
 * yet installed. ParseConfiguration must run first: it validates the element, takes the Package
 * attribute as the Id, looks the package up, reads an optional Condition and wires counter updates
 * to the UI extension. Execute then checks conditions and builds an ordered working set with
 * requirements ahead of the packages that need them. It creates one handler per entry and installs
 * the entries in order, stopping at the first failure and skipping the rest. Results that need a
 * reboot are broadcast as engine events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    public class InstallPackageTask : WorkflowItem
    {
        public const string XmlSignature = "x:InstallPackage";
        public const string XmlnsPrefix = "x";

        /* private members */
        private IPackage _package;
        /// <summary>
        /// Holds packages in install order, each one once; _handlers gets an entry whenever a
        /// package is added, so the lookups in Install find one.
        /// </summary>
        private ArrayList _workingSet = new ArrayList();
        private Dictionary<IPackage, IPackageHandler> _handlers = new Dictionary<IPackage, IPackageHandler>();
        private IPackageFactory _pkFactory;
        private IHandlerFactory _hFactory;
        private IPackageEventing _events;
        /// <summary>
        /// Found in the constructor and dereferenced by the progress callback that
        /// ParseConfigurationInternal wires up.
        /// </summary>
        private IUserInterface uiExtension;

        private InstallPackageTask() { }

        public InstallPackageTask(IVelbeliaEngine engine, IPackageFactory pkFactory, IHandlerFactory hFactory)
            : base(engine)
        {
            TotalTicks = 100;

            uiExtension = (IUserInterface)Engine.FindExtensionByType(ExtensionType.UserInterface);

            _pkFactory = pkFactory;
            _hFactory = hFactory;

            _events = ServiceLocator.GetService<IPackageEventing>();
        }

        /// <summary>
        /// _package is set by ParseConfigurationInternal, so configuration must have been parsed.
        /// The base condition, the package's enabled flag and the package's own Condition must all
        /// be true.
        /// </summary>
        public override bool EvaluateCondition()
        {
            return base.EvaluateCondition() && _package.IsEnabled && ConditionIsTrue(_package);
        }

        public override ExecutionResult Execute()
        {
            if (!EvaluateCondition())
            {
                // A false condition is reported as a skip but still returns Succeeded, so the
                // workflow goes on.
                _events.OnPackageSkipped(_package, "The condition on {0} or one of its dependencies is false.", _package.Id);
                return ExecutionResult.Succeeded;
            }
            // Fills _workingSet with requirements first and the package last, creating a handler
            // for each new entry.
            GetWorkingSet(_package);
            if (!Install(_workingSet))
            {
                return ExecutionResult.Failed;
            }
            return ExecutionResult.Succeeded;
        }

        /// <summary>
        /// Runs handlers in working-set order. A package that is disabled, has a false condition or
        /// has a requirement that is not Installed is skipped without failing. A result of Failed,
        /// Skipped or NotSpecified sets success to false, records the handler's exit code with the
        /// engine and breaks the loop. For example, in the set [A, B, C] with B failing, the loop
        /// breaks with i = 1, and j starts at 2, so only C is skipped.
        /// </summary>
        private bool Install(ArrayList installSet)
        {
            var success = true;
            int i = 0;
            for (; i < installSet.Count; i++)
            {
                var pk = (IPackage)installSet[i];
                var handler = _handlers[pk];

                if (InstallAllowed(pk))
                {
                    var result = handler.Install();
                    switch (result)
                    {
                        case InstallResult.Failed:
                        case InstallResult.Skipped:
                        case InstallResult.NotSpecified:
                            success = false;
                            Engine.SetExitCode(handler.ExitCode, "Installation of " + pk.Id + " failed.");
                            break;
                        default:
                            // Both reboot results count as success: a schedule_reboot event is
                            // broadcast and the loop goes on to the next package.
                            if (result == InstallResult.SuccessRebootRequired ||
                                result == InstallResult.SuccessRebootRequested)
                            {
                                SendRebootEvent("schedule_reboot",
                                    "The installation of {0} will require a reboot to complete.",
                                    pk.DisplayName);
                            }
                            break;

                    }
                }
                else
                {
                    handler.Skip();
                }
                if (!success)
                {
                    break;
                }
            }
            // skip everything else
            for (int j = ++i; j < installSet.Count; j++)
            {
                var pk = (IPackage)installSet[j];
                _handlers[pk].Skip();
            }
            return success;
        }

        /// <summary>
        /// The reason is formatted from the arguments, but the Package entry is the task's main
        /// package even when the reboot comes from one of its requirements.
        /// </summary>
        private void SendRebootEvent(string eventId, string reason, params object[] args)
        {
            var rebootEventArgs = new Dictionary<string, object>
                            {{"Reason", string.Format(reason, args)}, {"Package", this._package}};

            // send on reboot schedule event
            Engine.BroadcastEvent(eventId, rebootEventArgs);
        }

        /// <summary>
        /// Because every entry in Requires must already be Installed, a requirement that was
        /// skipped earlier in the set stops its dependents from installing.
        /// </summary>
        private static bool InstallAllowed(IPackage package)
        {
            return package.IsEnabled && ConditionIsTrue(package)
                   && NoOutstandingRequirements(package);
        }

        private static bool ConditionIsTrue(IPackage package)
        {
            // A null or empty Condition means no restriction.
            return string.IsNullOrEmpty(package.Condition) || Expression.EvaluateCondition(package.Condition);
        }

        private static bool NoOutstandingRequirements(IPackage package)
        {
            foreach (IPackage req in package.Requires)
            {
                if (req.InstallState != PackageState.Installed)
                {
                    return false;
                }
            }
            return true;
        }

        #region WorkflowItem Members

        public override void ParseConfiguration(XPathNavigator navigator)
        {
            ParseConfigurationInternal(navigator, InstallPackageTask.XmlSignature);
        }

        /// <summary>
        /// The Package attribute becomes this task's Id and must name a package the factory knows,
        /// otherwise a VelbeliaException is thrown.
        /// </summary>
        protected void ParseConfigurationInternal(XPathNavigator navigator, string xmlSignature)
        {
            // Throws ArgumentNullException for a null navigator and VelbeliaException when the
            // node does not match the signature.
            ValidateXmlNode(navigator, xmlSignature);

            // The clone is handed to GetCondition, which moves it, so the caller's navigator keeps
            // its position.
            XPathNavigator navCopy = navigator.Clone();

            // Parse the Package = attribute
            this.Id = navCopy.GetAttribute("Package", String.Empty);
            // Depends on the Id set just above; throws VelbeliaException if the factory has no
            // package with that Id.
            _package = RetrievePackage();

            // Parse a <Condition/> element, if it exists.
            GetCondition(navCopy);

            // Each counter update forwards the current progress and total to the UI extension with
            // the text "Installing...".
            Counter.OnUpdate += () => uiExtension.ReportProgress(this, "Installing...", this.Counter.Progress, this.Counter.Total);
        }

        private static void ValidateXmlNode(XPathNavigator navigator, string xmlSignature)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Cannot initialize an install task with null.");
            }

            if (!CanHandleElement(navigator, xmlSignature))
            {
                var message = string.Format(CultureInfo.CurrentCulture, "Don't know how to handle <{0}>.", navigator.Name);
                throw new VelbeliaException(message);
            }
        }

        #endregion

        /// <summary>
        /// Walks depth-first, visiting requirements that are not yet Installed before adding the
        /// package itself. For example, if A requires B, B requires C and none is installed, the
        /// list becomes C, B, A. Installed requirements and their own requirements are not visited,
        /// and a package reached twice is added only once.
        /// </summary>
        private void GetWorkingSet(IPackage package)
        {
            foreach (IPackage dependent in package.Requires)
            {
                if (dependent.InstallState != PackageState.Installed)
                {
                    GetWorkingSet(dependent);
                }
            }

            if (!_workingSet.Contains(package))
            {
                _workingSet.Add(package);
                _handlers[package] = NewHandler(package);
            }
        }

        private IPackageHandler NewHandler(IPackage package)
        {
            IPackageHandler handler = _hFactory.CreateHandler(package);
            // Attaches each handler's counter to this task's counter.
            Counter.AddCounter(handler.Counter);
            return handler;
        }

        #region XML Parsing Methods
        /// <summary>
        /// Matches the node against an XPath like "x:InstallPackage", with the prefix x bound to
        /// the Velbelia namespace.
        /// </summary>
        protected static bool CanHandleElement(XPathNavigator node, string signature)
        {
            // The expression is compiled against the node and then given a namespace manager that
            // maps prefix x to the Velbelia namespace; without that context the prefix in the
            // signature would not resolve.
            XPathExpression nodeMatch = node.Compile(signature);
            var xnm = new XmlNamespaceManager(node.NameTable);

            xnm.AddNamespace(XmlnsPrefix, XmlConstants.VelbeliaNamespace);

            nodeMatch.SetContext(xnm);

            return node.Matches(nodeMatch);
        }

        /// <summary>
        /// Retrieves the condition from this element, if it exists, and sets it. 
        /// If it doesn't, sets it to null.
        /// </summary>
        protected void GetCondition(XPathNavigator node)
        {
            // Takes the inner XML of the Condition child and then moves back to the parent. When
            // there is no such child, Condition is left as it was.
            if (node.HasChildren && node.MoveToChild("Condition", XmlConstants.VelbeliaNamespace))
            {
                this.Condition = node.InnerXml;
                node.MoveToParent();
            }
        }

        /// <summary>
        /// Retrieves the package with this Id from the package manager.
        /// </summary>
        protected IPackage  RetrievePackage()
        {
            if (!_pkFactory.Exists(this.Id))
            {
                var message = string.Format(
                    CultureInfo.CurrentCulture,
                    "An install task was created for a package with Id {0}, but no such package is defined (Bad 'Package' attribute?).",
                    this.Id);
                throw new VelbeliaException(message);
            }
            return _pkFactory.GetPackage(Id);
        }

        #endregion
    }
}
