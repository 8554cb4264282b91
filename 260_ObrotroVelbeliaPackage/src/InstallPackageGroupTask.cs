/*
 * Install task for an InstallPackageGroup element; it reuses all of InstallPackageTask and changes
 * only the element name that its configuration must match.
 */
using System.Xml.XPath;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    public class InstallPackageGroupTask : InstallPackageTask
    {
        /// <summary>
        /// Hides the base constant; ParseConfiguration passes this one explicitly to the shared
        /// parser.
        /// </summary>
        public new const string XmlSignature = "x:InstallPackageGroup";

        public InstallPackageGroupTask(IVelbeliaEngine engine, IPackageFactory pFactory, IHandlerFactory hFactory) : 
            base(engine, pFactory, hFactory)
        { }

        public override void ParseConfiguration(XPathNavigator navigator)
        {
            ParseConfigurationInternal(navigator, InstallPackageGroupTask.XmlSignature);
        }
    }
}
