using System.Configuration;

namespace Obrotro.Velbelia.Core
{
    /// <summary>
    /// The engine's section of the program's configuration file: which assembly implements each
    /// extension type, and which installation configuration files to load.
    /// &lt;velbelia&gt;&lt;extensions&gt;&lt;add type="Workflow" location="X.dll"/&gt;&lt;/extensions&gt;
    /// &lt;installConfigFiles&gt;&lt;add name="Setup" location="[DVDRoot]/Setup.xml"/&gt;&lt;/installConfigFiles&gt;&lt;/velbelia&gt;
    /// </summary>
    internal class VelbeliaSection : ConfigurationSection
    {
        public const string SectionName = "velbelia";

        [ConfigurationProperty("extensions", IsDefaultCollection = false)]
        public ExtensionElementCollection Extensions
        {
            get { return (ExtensionElementCollection)base["extensions"]; }
        }

        [ConfigurationProperty("installConfigFiles", IsDefaultCollection = false)]
        public InstallConfigFileElementCollection InstallConfigFiles
        {
            get { return (InstallConfigFileElementCollection)base["installConfigFiles"]; }
        }
    }
}
