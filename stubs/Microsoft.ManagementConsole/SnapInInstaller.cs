// Stand-in for the management console host: the installer base that registers a snap-in with the console.
using System.Configuration.Install;

namespace Microsoft.ManagementConsole
{
    public class SnapInInstaller : Installer
    {
    }
}
