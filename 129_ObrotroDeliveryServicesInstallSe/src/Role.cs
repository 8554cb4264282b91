using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Package;
using Obrotro.Velbelia.XenApp.Interfaces;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core
{
    /// <summary>
    /// A &lt;Role&gt; of the install configuration: a package group of features (required,
    /// default and optional as the group lists them) whose required packages that are
    /// prerequisites are the role's prerequisites. IsInformational="true" marks a role that this
    /// setup only names.
    /// </summary>
    public class Role : PackageGroup, IRole
    {
        public Role(IVelbeliaEngine engine, XPathNavigator node, CreationMethod create)
            : base(engine, node, create)
        {
            XPathNavigator attribute = node.Clone();
            IsInformational = attribute.MoveToAttribute("IsInformational", string.Empty) && attribute.ValueAsBoolean;
        }

        public IEnumerable<IFeature> Features
        {
            get { return SubPackages.OfType<IFeature>(); }
        }

        public IEnumerable<IFeature> OptionalFeatures
        {
            get { return OptionalSubPackages.OfType<IFeature>(); }
        }

        public IEnumerable<IFeature> DefaultFeatures
        {
            get { return DefaultSubPackages.OfType<IFeature>(); }
        }

        public IEnumerable<IFeature> RequiredFeatures
        {
            get { return RequiredSubPackages.OfType<IFeature>(); }
        }

        public IEnumerable<IPrerequisite> Prerequisites
        {
            get { return Requires.OfType<IPrerequisite>(); }
        }

        public bool IsInformational { get; private set; }
    }
}
