/*
 * Package backed by an ExeInfo, which supplies its install state and uninstall data. Once
 * InstallState becomes Installed, the handler asks ExeInfo to query the uninstall string, which
 * UninstallString and ToDictionary then expose.
 */
namespace Obrotro.Velbelia.Package
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.XPath;
    using Obrotro.Velbelia.Common;

    public class ExePackage : BasicPackage
    {
        public ExePackage(IVelbeliaEngine engine, XPathNavigator node, CreationMethod createMethod)
            : base(engine, node, createMethod)
        {
            // ExeInfo reads node after BasicPackage's constructor, which works on clones or moves
            // node back, leaving it on the package element.
            Info = new ExeInfo(node);
            this.PropertyChanged += new PropertyChangedEventHandler(
                delegate(object sender, PropertyChangedEventArgs e)
                {
                    // The uninstall string is expected to be available
                    // only after the exe package is installed.
                    if (e.PropertyName == "InstallState" && InstallState == PackageState.Installed)
                    {
                        var info = Info as ExeInfo;
                        info.QueryUninstallString();
                    }
                }
            );
        }

        public override void RefreshState()
        {
            // A refresh during Installing or Uninstalling is ignored, so detection cannot
            // overwrite the in-progress state that PackageEventing set.
            if ((InstallState == PackageState.Installing) ||
                (InstallState == PackageState.Uninstalling))
                return;
            InstallState = ((ExeInfo)Info).GetPackageState();
        }

        public string UninstallKey { get { return ((ExeInfo)Info).UninstallKey; } }

        public string UninstallString { get { return ((ExeInfo)Info).UninstallString; } }

        public override Dictionary<string, string> ToDictionary()
        {
            Dictionary<string, string> result = base.ToDictionary();
            // The key is added only once an uninstall string is known.
            if (!string.IsNullOrEmpty(UninstallString))
            {
                result.Add("UninstallString", UninstallString);
            }
            return result;
        }
    }
}
