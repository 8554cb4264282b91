/*
 * Contract for adding and loading configuration files, processing them for a culture, and exposing
 * an XmlDocument as Configuration.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Xml;

namespace Obrotro.Velbelia.Common
{
    public interface IExtensionCfgProvider
    {
        XmlDocument Configuration { get; }

        void AddConfigFile(String configFileName);

        void LoadConfigFiles();
        void ProcessConfiguration(CultureInfo culture);
    };
}
