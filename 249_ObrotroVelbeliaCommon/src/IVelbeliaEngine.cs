/*
 * Contract for the engine. It holds registered extensions, the configuration XML, a string
 * property store and an exit code. It accepts config files and extensions, prints extension usage,
 * broadcasts named events with argument dictionaries, and runs and shuts down.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Resources;
using System.Xml;

namespace Obrotro.Velbelia.Common
{
    public interface IVelbeliaEngine
    {
        VelbeliaExtension FindExtensionByType(ExtensionType type);
        ReadOnlyCollection<VelbeliaExtension> ExtensionList { get; }
        XmlDocument Configuration { get; }
        IDictionary<string, string> PropertyStore { get; }
        int ExitCode { get; }
        void SetExitCode(int exitCode, string reason);

        // Events
        void BroadcastEvent(string eventName, Dictionary<string, object> eventArgs);

        // Actions
        void AddExtension(VelbeliaExtension extension);
        void AddConfigFile(String configFile);
        void PrintExtensionUsage();
        void Run();
        void Shutdown();
    };
}
