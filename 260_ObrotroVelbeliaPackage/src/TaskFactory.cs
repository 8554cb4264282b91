using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// The implementation of the <see cref="ITaskFactory" /> required
    /// for the standard set of VELBELIA operations.
    /// </summary>
    public class TaskFactory : ITaskFactory
    {
        #region Fields

        /// <summary>
        /// The <see cref="IVelbeliaEngine" /> for this instance.
        /// </summary>
        private IVelbeliaEngine _engine;

        /// <summary>
        /// The <see cref="IPackageFactory" /> for this instance.
        /// </summary>
        private IPackageFactory _pFactory;

        /// <summary>
        /// The <see cref="IHandlerFactory" /> for this instance.
        /// </summary>
        private IHandlerFactory _hFactory;

        /// <summary>
        /// The known signatures.
        /// </summary>
        private List<string> _knownSignatures;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the TaskFactory class.
        /// </summary>
        /// <param name="engine">The <see cref="IVelbeliaEngine" /> to use.</param>
        /// <param name="pFactory">The <see cref="IPackageFactory" /> to use.</param>
        /// <param name="hFactory">The <see cref="IHandlerFactory" /> to use.</param>
        public TaskFactory(IVelbeliaEngine engine, IPackageFactory pFactory, IHandlerFactory hFactory)
        {
            _engine = engine;
            _pFactory = pFactory;
            _hFactory = hFactory;
            // The order here is the order KnownSignatures reports; each entry must match a case in
            // CreateWorkflowItem or a listed signature would yield null.
            _knownSignatures = new List<string>();
            _knownSignatures.Add("x:InstallPackage");
            _knownSignatures.Add("x:InstallPackageGroup");
            _knownSignatures.Add(SelectPackageTask.XmlSignature);
            _knownSignatures.Add(UninstallPackageTask.XmlSignature);
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the known signatures for this factory.
        /// </summary>
        public Collection<string> KnownSignatures
        {
            get
            {
                // A new collection is returned on each call, so callers cannot add to or remove
                // from the factory's own list.
                return new Collection<string>(_knownSignatures);
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Creates the specified <see cref="WorkflowItem" /> or returns null
        /// if this instance cannot create it.
        /// </summary>
        /// <param name="xmlSignature">The signature of the XML element to create
        /// the <see cref="WorkflowItem" /> from.</param>
        /// <returns>The <see cref="WorkflowItem" /> or null.</returns>
        public WorkflowItem CreateWorkflowItem(string xmlSignature)
        {
            // The match is exact and case-sensitive on the prefixed name, so any prefix other than
            // "x" falls through to null.
            switch (xmlSignature)
            {
                case "x:InstallPackage":
                    return new InstallPackageTask(_engine, _pFactory, _hFactory);
                case "x:InstallPackageGroup":
                    return new InstallPackageGroupTask(_engine, _pFactory, _hFactory);
                case SelectPackageTask.XmlSignature:
                    // The cast throws InvalidCastException if the registered package provider
                    // extension does not implement IPackageProvider.
                    return new SelectPackageTask((IPackageProvider)_engine.FindExtensionByType(ExtensionType.PackageProvider));
                case UninstallPackageTask.XmlSignature:
                    return new UninstallPackageTask(_engine);
            }
            // Null tells the caller this factory does not handle the signature, letting another
            // factory be tried.
            return null;
        }
        #endregion
    }
}
