using System;
using System.Linq;

namespace com.obrotro.wing.platform
{
    /// <summary>
    /// Loads the classes that WING configuration names (provider, aggregator and transformer factories).
    /// </summary>
    public static class Platform
    {
        /// <summary>
        /// The type of the given name: assembly qualified, or the full name of a type in an assembly
        /// already loaded.
        /// </summary>
        /// <exception cref="TypeLoadException">No such type can be found.</exception>
        public static Type LoadClass(string name)
        {
            Type type = Type.GetType(name, false)
                ?? AppDomain.CurrentDomain.GetAssemblies()
                       .Select(assembly => assembly.GetType(name, false))
                       .FirstOrDefault(found => found != null);
            if (type == null)
            {
                throw new TypeLoadException(string.Format("The class '{0}' could not be loaded.", name));
            }
            return type;
        }
    }
}
