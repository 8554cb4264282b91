using System.Collections.Generic;
using System.Linq;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Registration
{
    /// <summary>
    /// A class that is responsible for writing registration data to the 
    /// Windows Registry.
    /// </summary>
    internal class RegistrationWriter
    {
        /// <summary>
        /// The IRegistry service.
        /// </summary>
        private IRegistry _registry;

        /// <summary>
        /// Writes registration data to the Windows Registry.
        /// </summary>
        /// <param name="path">The registry path to which the data should be written.</param>
        /// <param name="data">The data to be written.</param>
        public void WriteData(string path, Dictionary<string, string> data)
        {
            foreach (var item in data)
            {
                // Values are written one at a time, so a failure partway through leaves a partly
                // written key.
                Registry.SetValue<string>(path, item.Key, ToString(item.Value));
            }
        }

        private string ToString(string str)
        {
            // A null value is stored as the text "<null>", so readers get that string back rather
            // than null.
            return str ?? "<null>";
        }

        /// <summary>
        /// Removes registration data from the Windows Registry.
        /// </summary>
        /// <param name="path">The registry path from which the data should be removed.</param>
        public void RemoveData(string path)
        {
            // Checking first makes removing a key that is already gone a no-op.
            if (Registry.KeyExists(path))
            {
                Registry.DeleteKey(path);
            }
        }

        /// <summary>
        /// Gets registration data from the Windows Registry.
        /// </summary>
        /// <param name="path">The registry path at which the data is stored.</param>
        /// <returns>Data from the Windows Registry.</returns>
        public Dictionary<string, string> GetData(string path)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();

            // A missing key returns an empty dictionary rather than failing.
            if (Registry.KeyExists(path))
            {
                foreach (var item in Registry.GetValues(path))
                {
                    // Add throws if the same name appears twice. A null value would throw on
                    // ToString.
                    data.Add(item.Key, item.Value.ToString());
                }
            }

            return data;
        }

        /// <summary>
        /// Gets the Registry.
        /// </summary>
        private IRegistry Registry
        {
            get
            {
                if (_registry == null)
                {
                    _registry = ServiceLocator.GetService<IRegistry>();
                }

                return _registry;
            }
        }
    }
}
