using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// A task for uninstalling an installed package.  The package
    /// chosen for uninstall is determined by the "Package" attribute
    /// of the &lt;Uninstall /&gt; element.
    /// </summary>
    public class UninstallPackageTask : WorkflowItem
    {
        #region Properties

        /// <summary>
        /// Identifies if a node is an <see cref="UninstallPackageTask" />.
        /// </summary>
        public const string XmlSignature = "x:Uninstall";

        /// <summary>
        /// Defines the element name used in the configuration files.
        /// </summary>
        public const string ElementName = "Uninstall";

        /// <summary>
        /// Defines the namespace prefix used in the configuration files.
        /// </summary>
        public const string XmlnsPrefix = "x";

        #endregion

        #region Fields
        /// <summary>
        /// The <see cref="IPackageProvider" /> instance for this task.
        /// </summary>
        private IPackageProvider _provider;

        /// <summary>
        /// The <see cref="IPackageEventing" /> instance for this task.
        /// </summary>
        private IPackageEventing _events;

        /// <summary>
        /// The <see cref="IPackage"/> to uninstall.
        /// </summary>
        private IPackage _package;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the Uninstall class.
        /// </summary>
        /// <param name="engine">The <see cref="IVelbeliaEngine" /> which
        /// provides services to this instance.</param>
        public UninstallPackageTask(IVelbeliaEngine engine)
            : base(engine)
        {
            // Both services are resolved once at construction, before ParseConfiguration runs, so
            // they must already be registered with the ServiceLocator.
            _provider = ServiceLocator.GetService<IPackageProvider>();
            _events = ServiceLocator.GetService<IPackageEventing>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Executes the task.
        /// </summary>
        /// <returns>The execution result.</returns>
        public override ExecutionResult Execute()
        {
            // A false condition is not an error: the package is reported as skipped and the
            // workflow carries on with Success.
            if (!EvaluateCondition())
            {
                // _package is set only by ParseConfiguration, so Execute must not run before the
                // configuration has been parsed.
                _events.OnPackageSkipped(_package, "{0} not selected or an uninstall condition was not satisfied.", _package.Id);
                return ExecutionResult.Success;
            }

            if (!Uninstall(_package))
            {
                return ExecutionResult.Failure;
            }

            return ExecutionResult.Success;
        }

        /// <summary>
        /// Performs the actual uninstall procedure.
        /// </summary>
        /// <param name="package">The <see cref="IPackage"/> to uninstall.</param>
        private bool Uninstall(IPackage package)
        {
            // A new handler is created for every uninstall, so it holds no state from earlier
            // runs.
            IHandlerFactory f = ServiceLocator.GetService<IHandlerFactory>();

            IPackageHandler h = f.CreateHandler(package);

            InstallResult result = h.Uninstall();

            // Skipped and NotSpecified count as failures here, unlike the condition skip in
            // Execute, because the uninstall was requested but did not take place.
            if (result == InstallResult.Failed || result == InstallResult.NotSpecified || result == InstallResult.Skipped)
            {
                // The handler's exit code becomes the engine exit code, with a system error
                // message as the reason; for example, exit code 5 gives the Win32 text for that
                // code.
                this.Engine.SetExitCode(h.ExitCode, GetReason(h.ExitCode));
                return false;
            }

            // Both reboot results still count as success; the reboot is only scheduled through a
            // broadcast event.
            if (result == InstallResult.SuccessRebootRequired || result == InstallResult.SuccessRebootRequested)
            {
                // The message text says "installation" even though this path runs an uninstall.
                this.SendRebootEvent("schedule_reboot", "The installation of {0} will require a reboot to complete.", package.DisplayName);
            }
            
            return true;
        }

        /// <summary>
        /// Sends a broadcast event to scheulde a reboot.
        /// </summary>
        private void SendRebootEvent(string eventId, string reason, params object[] args)
        {
            var rebootEventArgs = new Dictionary<string, object>()
            {
                { "Reason", string.Format(reason, args) },
                { "Package", _package }
            };
            this.Engine.BroadcastEvent(eventId, rebootEventArgs);
        }

        /// <summary>
        /// Parses the exit code and gets a user-friendly reason from it.
        /// </summary>
        /// <param name="exitCode">The error code to parse.</param>
        /// <returns>The reason as a user-friendly string.</returns>
        private string GetReason(int exitCode)
        {
            // Win32Exception converts the code to the system's message text for that error number.
            Win32Exception ex = new Win32Exception(exitCode);
            return ex.Message;
        }

        /// <summary>
        /// Parses the supplied configuration.
        /// </summary>
        /// <param name="navigator">The <see cref="XPathNavigator" /> which contains
        /// the configuration.</param>
        public override void ParseConfiguration(XPathNavigator navigator)
        {
            // Validation runs first so that a null or wrong element is rejected before any
            // attributes are read.
            ValidateNode(navigator);
            GetPackage(navigator);
        }

        /// <summary>
        /// Ensures we have created a valid node with our instance.
        /// </summary>
        /// <param name="navigator">The <see cref="XPathNavigator" /> which contains
        /// the configuration.</param>
        private void ValidateNode(XPathNavigator navigator)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Cannot create an Uninstall task from a null configuration.");
            }

            // The comparison uses the qualified Name, so the element must be written without a
            // prefix for this check to pass.
            if (navigator.Name != UninstallPackageTask.ElementName)
            {
                throw new ArgumentException("An Uninstall task can only be created from an <Uninstall /> element.", "navigator");
            }
        }

        /// <summary>
        /// Gets the package to uninstall.
        /// </summary>
        /// <param name="navigator">The <see cref="XPathNavigator" /> which contains
        /// the configuration.</param>
        private void GetPackage(XPathNavigator navigator)
        {
            string id = navigator.GetAttribute("Package", string.Empty);

            // Unlike SelectPackageTask, an unknown id fails at parse time with an exception
            // instead of at execution.
            IPackage pk = _provider.GetPackagesWhere(o => o.Id.Equals(id, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            if (pk == null)
            {
                throw new ArgumentException("Could not create the Uninstall task. Package ID " + id + " is invalid.", "navigator");
            }

            _package = pk;
        }
        #endregion
    }

}
