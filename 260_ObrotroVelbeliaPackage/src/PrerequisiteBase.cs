using System.Xml.XPath;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// A package that stands for something the product needs before it is installed. The
    /// concrete prerequisites decide how it is enabled and what RequiredAction they take.
    /// </summary>
    internal abstract class PrerequisiteBase : PackageBase, IPrerequisite
    {
        static PrerequisiteBase()
        {
            KnownElements.Add("Prerequisite");
        }

        protected PrerequisiteBase(IVelbeliaEngine engine, XPathNavigator node, CreationMethod createMethod)
            : base(engine, node, createMethod)
        {
            ParseXml(node.Clone());
            ParseRequiredPackages(node.Clone(), createMethod);
            ParseExcludes(node.Clone(), createMethod);
            IsEnabled = IsEnabledByDefault(node.Clone());
        }

        /// <summary>
        /// A prerequisite that can only be reported, not deployed, has to be shown to the user.
        /// </summary>
        public bool MustInformUser
        {
            get { return RequiredAction == PrerequisiteType.Warning; }
        }

        public PrerequisiteType RequiredAction { get; protected set; }
    }
}
