/*
 * Typed view over the engine's string property dictionary. It gives the UI an install mode and a
 * licence document path, and falls back to defaults when a key is absent or its value is null.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.UserInterface.Wpf.DataModel
{
    public class VelbeliaPropertyStore
    {
        private IDictionary<string, string> _store;

        public VelbeliaPropertyStore(IUnityContainer container)
        {
            // Registers itself on construction, so later resolves of VelbeliaPropertyStore return this
            // same instance.
            container.RegisterInstance<VelbeliaPropertyStore>(this);
            var engine = container.Resolve<IVelbeliaEngine>();
            _store = engine.PropertyStore;
        }

        public CommitMode Mode
        {
            get 
            {
                CommitMode defaultValue = CommitMode.Install;
                // A stored value that does not parse as a CommitMode, such as "xyz", makes
                // Enum.Parse throw, and the getter then returns Install instead of failing.
                return this.GetProperty<CommitMode>("InstallMode", defaultValue, (str) =>
                {
                    try
                    {
                        return (CommitMode)Enum.Parse(typeof(CommitMode), str);
                    }
                    catch { }
                    return defaultValue;
                });
            }
            set 
            {

                // The value is written as the enum name, which is the form the getter parses back.
                _store["InstallMode"] = value.ToString();
            }
        }

        public string EulaPath
        {
            get
            {
                return this.GetProperty<string>("EulaPath", "EULA.rtf", (x) => { return x; });
            }
        }

        private T GetProperty<T>(string name, T defaultValue, Func<string, T> convert)
        {
            string rawValue;
            // A missing key and a null value both yield the default; any other value goes through
            // the converter.
            if (_store.TryGetValue(name, out rawValue))
            {
                if(rawValue != null)
                    return convert(rawValue);
            }
            return defaultValue;
        }
    }
}
