/*
 * Wraps a package defined by a nested Package element so that it can act as a prerequisite. The
 * constructor builds the inner package through the supplied creation method and marks that
 * package's Id as a prerequisite in the engine property store. It also hooks a PackageSelectMgr,
 * whose Enabled and Disabled events set IsEnabled. Enable and disable queries and requests go to
 * that selector, while the IBasicPackage members read and write the inner package directly.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// Prerequisite that wraps a real installable package: enable/disable state is driven by a
    /// PackageSelectMgr, and the IBasicPackage members forward to the wrapped package built
    /// from the nested &lt;Package&gt; element.
    /// </summary>
    internal class DeployablePrerequisite : PrerequisiteBase, IBasicPackage
    {
        private PackageSelectMgr _selector;
        private List<IPackage> _dependents = new List<IPackage>();

        /// <summary>
        /// Assigned once in the constructor from the creation method's result; the explicit cast
        /// there throws if that result is not an IBasicPackage, and every forwarding member below
        /// depends on it.
        /// </summary>
        private IBasicPackage _internalPackage;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeployablePrerequisite"/> class.
        /// </summary>
        public DeployablePrerequisite(IVelbeliaEngine engine, XPathNavigator node, CreationMethod createMethod) :
            base(engine, node, createMethod)
        {
            // The selector receives this object; when it raises Enabled or Disabled, the two
            // handlers below keep IsEnabled in step.
            _selector = new PackageSelectMgr(this, false);
            _selector.Enabled += (sender, args) => { this.IsEnabled = true; };
            _selector.Disabled += (sender, args) => { this.IsEnabled = false; };

            // Create the internal package object.
            _internalPackage = (IBasicPackage)createMethod(GetPackageElement(node), engine);

            // Let the install know this is a prereq.
            this.Engine.PropertyStore[PackagePropertyKeys.IsPrerequisite(_internalPackage.Id)] = "1";

            // Change required action, since it is verified on startup.
            RequiredAction = PrerequisiteType.Unknown;
        }

        /// <summary>
        /// Returns a clone positioned on the Package child in the Velbelia namespace, so
        /// construction fails with ArgumentException when the Prerequisite element has none.
        /// </summary>
        private static XPathNavigator GetPackageElement(XPathNavigator node)
        {
            // MoveToChild repositions the navigator it is called on, so working on a clone leaves
            // the caller's node, which the base constructor also received, unchanged.
            var packageElement = node.Clone();
            if (packageElement.MoveToChild("Package", XmlConstants.VelbeliaNamespace))
            {
                return packageElement;
            }
            throw new ArgumentException("The given <Prerequisite> had type 'package' but no <Package> was found.");
        }

        #region Prerequisite & IPackage Members

        /// <summary>
        /// All four toggle methods hand the decision to the selector; any resulting change to
        /// IsEnabled arrives through the event handlers wired in the constructor.
        /// </summary>
        public override bool CanEnable()
        {
            return _selector.CanEnable();
        }

        public override bool CanDisable()
        {
            return _selector.CanDisable();
        }

        public override bool Enable()
        {
            return _selector.Enable();
        }

        public override bool Disable()
        {
            return _selector.Disable();
        }

        #endregion

        /// <summary>
        /// Exposes a single key, Installed, whose value is "1" when InstallState is Installed and
        /// the zero literal otherwise.
        /// </summary>
        public override Dictionary<string, string> ToDictionary()
        {
            return new Dictionary<string, string>()
            {
                {"Installed", this.InstallState == PackageState.Installed ? "1" : " 0"},
            };
        }
        #region IBasicPackage Members

        public bool HideInARP
        {
            get { return _internalPackage.HideInARP; }
        }

        /// <summary>
        /// Path is the only forwarded member with a setter; writes go to the inner package, so both
        /// objects report the same value.
        /// </summary>
        public string Path
        {
            get
            {
                return _internalPackage.Path;
            }
            set
            {
                _internalPackage.Path = value;
            }
        }

        public string CommandLine
        {
            get { return _internalPackage.CommandLine; }
        }

        public string GetProperty(string propName)
        {
            return _internalPackage.GetProperty(propName);
        }

        public void SetProperty(string propName, string propValue)
        {
            _internalPackage.SetProperty(propName, propValue);
        }

        public PackageType PType
        {
            get { return _internalPackage.PType; }
        }

        public Dictionary<string, string> PropertyHelp
        {
            get { return _internalPackage.PropertyHelp; }
        }

        #endregion
    }
}
