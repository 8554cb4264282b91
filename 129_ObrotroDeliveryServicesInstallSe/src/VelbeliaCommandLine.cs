/*
 * Reads command-line parameters that the Velbelia engine has placed in its property store under
 * "CommandLineArgs." keys, lowercasing each requested name to form the key. IsParameterSet and
 * GetParameter share GetPropertyStoreKey, so both see the same key for any casing of a name.
 */
using System;
using System.Collections.Generic;
using Obrotro.Velbelia.Common;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core
{
    public class VelbeliaCommandLine
    {
        #region Private Fields
        private IVelbeliaEngine _engine;
        private IDictionary<string,string> _propertyStore;
        #endregion
        #region Constructor for VelbeliaCommandLine
        /// <summary>
        /// Constructor for collecting settings for command line metacom install
        /// </summary>
        /// <param name="container"></param>
        public VelbeliaCommandLine(IUnityContainer container)
        {
            _engine = container.Resolve<IVelbeliaEngine>();
            // Only this dictionary reference is kept; lookups go through it rather than asking the
            // engine again.
            _propertyStore = _engine.PropertyStore;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Get Parameter setting from property store
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetParameter(string name)
        {
            if (IsParameterSet(name))
            {
                
                string key = GetPropertyStoreKey(name);
                string prop = _propertyStore[key];
                // A value equal to the name itself, ignoring case, counts as no value:
                // "CommandLineArgs.quiet" holding "Quiet" returns an empty string. A missing key
                // also returns empty, so use IsParameterSet to tell the two apart.
                if (name.Equals(prop, StringComparison.InvariantCultureIgnoreCase))
                {
                    return string.Empty;
                }

                Console.WriteLine("Parameter {0} = {1}", name, prop);

                return prop;
            }

            return string.Empty;
        }

        /// <summary>
        /// is the parameter set
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsParameterSet(string name)
        {
            return _propertyStore.ContainsKey(GetPropertyStoreKey(name));
        }

        #endregion

        #region Private Methods
        private static string GetPropertyStoreKey(string name)
        {
            // ToLower uses the current culture; "Port" and "PORT" both become
            // "CommandLineArgs.port".
            return "CommandLineArgs." + name.ToLower();
        }
        #endregion
    }
}
