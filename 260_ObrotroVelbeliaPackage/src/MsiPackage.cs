/*
 * Package backed by MsiInfo, which decides its install state and supplies the product code,
 * version and upgrade code for ToDictionary. Those codes stay null until MsiInfo has read them
 * during a refresh.
 */
namespace Obrotro.Velbelia.Package
{
    using System.Collections.Generic;
    using System.Xml.XPath;
    using Obrotro.Velbelia.Common;
    using Obrotro.Velbelia.Package.WindowsInstaller;

    public class MsiPackage : BasicPackage
    {
        private IInstaller _installer;

        public MsiPackage(IVelbeliaEngine engine, XPathNavigator node, CreationMethod createMethod)
            : base(engine, node, createMethod)
        {
            // node is still on the package element here, which MsiInfo's constructor needs to read
            // Source.
            Info = new MsiInfo(node);
        }

        public override void RefreshState()
        {
            // A refresh during Installing or Uninstalling is ignored, so detection cannot
            // overwrite the in-progress state.
            if ((InstallState == PackageState.Installing) ||
                (InstallState == PackageState.Uninstalling))
                return;
            InstallState = ((MsiInfo)Info).GetPackageState();
        }

        public override Dictionary<string, string> ToDictionary()
        {
            Dictionary<string, string> result = base.ToDictionary();
            // Each code is added only when it is non-empty.
            AddItem(result, "ProductCode", ProductCode);
            AddItem(result, "ProductVersion", ProductVersion);
            AddItem(result, "UpgradeCode", UpgradeCode);
            return result;
        }

        private void AddItem(Dictionary<string, string> result, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                result.Add(name, value);
            }
        }

        public string ProductCode { get { return ((MsiInfo)Info).ProductCode; } }
        public string ProductVersion { get { return ((MsiInfo)Info).ProductVersion; } }
        public string UpgradeCode { get { return ((MsiInfo)Info).UpgradeCode; } }

        private IInstaller Installer
        {
            get
            {
                // Resolved from ServiceLocator on the first read and cached; a null result is
                // looked up again on the next read.
                if (_installer == null)
                {
                    _installer = ServiceLocator.GetService<IInstaller>();
                }
                return _installer;
            }
        }
    }
}
