using System.Linq;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// This task is used to enable a package to be installed in the
    /// <see cref="InstallPackageTask" />. Enabling a package ensures
    /// that it is enabled and marked for installation, and the package
    /// can then be targeted by the <see cref="InstallPackageTask" />.
    /// </summary>
    /// <seealso cref="InstallPackageTask"/>
    internal class SelectPackageTask : WorkflowItem
    {
        #region Properties

        /// <summary>
        /// Identifies if a node is a <see cref="SelectPackageTask" />.
        /// </summary>
        public const string XmlSignature = "x:SelectPackage";

        /// <summary>
        /// Defines the namespace prefix used in the configuration files.
        /// </summary>
        public const string XmlnsPrefix = "x";
        #endregion

        #region Fields
        /// <summary>
        /// The <see cref="IPackageProvider" /> which is used to retreive
        /// the packages which are enabled.
        /// </summary>
        private IPackageProvider _provider;

        /// <summary>
        /// The id of the package to enable.
        /// </summary>
        private string _id;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the SelectPackageTask class.
        /// </summary>
        /// <param name="provider">The <see cref="IPackageProvider" /> to
        /// use to retreive the packages which are targeted.</param>
        public SelectPackageTask(IPackageProvider provider)
        {
            _provider = provider;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Performs the required operation.
        /// </summary>
        /// <returns>The result of the execution of the task.</returns>
        public override ExecutionResult Execute()
        {
            // Failure is the default, so an empty id, an unknown package or a refused Enable all
            // report Failure without throwing.
            ExecutionResult result = ExecutionResult.Failure;
            if (!string.IsNullOrEmpty(_id))
            {
                // Ids match case-insensitively and only the first match is used, so duplicate ids
                // resolve to whichever the provider returns first.
                IPackage package = _provider.GetPackagesWhere(p => p.Id.Equals(_id, System.StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                if (package != null)
                {
                    result = package.Enable() ? ExecutionResult.Success : ExecutionResult.Failure;
                }
            }
            return result;
        }

        /// <summary>
        /// Parses the configuration from the supplied navigator.
        /// </summary>
        /// <param name="navigator">The <see cref="XPathNavigator" /> which contains
        /// the task configuration.</param>
        public override void ParseConfiguration(XPathNavigator navigator)
        {
            // GetAttribute returns an empty string when the Id attribute is absent, which Execute
            // then treats as a failure rather than an error at parse time.
            _id = navigator.GetAttribute("Id", string.Empty);

            // The clone is moved instead of the original navigator, so the caller's position is
            // left unchanged.
            XPathNavigator condition = navigator.Clone();
            // The Condition child is looked up by namespace URI, so a Condition element in any
            // other namespace is ignored and no condition is set.
            if (condition.MoveToChild("Condition", "http://www.obrotro.com/velbelia/velbelia-1.0"))
            {
                Condition = condition.Value;
            }
        }
        #endregion
    }
}
