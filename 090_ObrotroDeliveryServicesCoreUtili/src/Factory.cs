using System;
using System.Diagnostics;
using System.Reflection;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Creates a T by type name. Both properties are read on each Create call, so they can be
    /// changed between calls.
    /// </summary>
    public class Factory<T> where T : class
    {
        /// <summary>
        /// If the type is not in the current assembly, this must be set to the location of the assembly containing the type
        /// </summary>
        public string AssemblyPath { get; set; }

        /// <summary>
        /// The full name of the type to create
        /// </summary>
        public string Typename { get; set; }

        /// <summary>
        /// Get the type and create an instance of it
        /// </summary>
        /// <param name="parameters">Optional parameters to pass to the type's constructor</param>
        public T Create(object[] parameters)
        {
            Trace.WriteLine(string.Format("Factory::Create: {0} at path: {1}", Typename, AssemblyPath));
            if (string.IsNullOrEmpty(Typename))
            {
                // The message only names the property that is missing.
                throw new Exception("Typename");
            }

            Type t;
            // Type.GetType with a plain full name searches the calling assembly and mscorlib. An
            // assembly-qualified name lets it load the type from elsewhere.
            if (string.IsNullOrEmpty(AssemblyPath))
            {
                // Try to load it normally (will only work if the object being created is within this assembly)
                t = Type.GetType(Typename);               
            }
            else
            {
                // Load the dll object at the specified path
                var assembly = Assembly.LoadFrom(AssemblyPath);
                // Get a reference to the type that the config specifies
                t = assembly.GetType(Typename);
            }
            // An unresolved type gives null rather than an exception, so callers must check the
            // result.
            if (t == null)
            {
                Trace.WriteLine("Factory::Create Type is null. Returning null");
                return null;
            }
            
            // Null or empty parameters select the parameterless constructor. A found type that is
            // not a T yields null through 'as'. A missing matching constructor throws
            // MissingMethodException.
            Trace.WriteLine(string.Format("Factory::Create Type loaded is: {0}", t.AssemblyQualifiedName));

            // Instantiate a class of this type and return it
            return (parameters != null) && (parameters.Length > 0) 
                ? Activator.CreateInstance(t, parameters) as T
                : Activator.CreateInstance(t) as T;
        }
    }
}
