using System;
using System.Collections.Generic;
using System.Reflection;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.Properties;
using Obrotro.DeliveryServices.Admin.Exceptions;

namespace Obrotro.DeliveryServices.Admin.Utils.Types
{
    public class AssemblyHelper : IAssemblyHelper
    {
        /// <summary>
        /// Reads an assembly from a file and creates objects of all types marked with the provided attribute.
        /// </summary>
        /// <typeparam name="TA">Attribute</typeparam>
        /// <typeparam name="TO">Object type</typeparam>
        /// <param name="assemblyPath">Path to assembly file</param>
        /// <param name="predicate">A predicate to evaluate each attributed type before creating an instance. Pass null to bypass the predicate.</param>
        /// <exception cref="AssemblyLoadException"></exception>
        public IList<TO> GetAttributedObjectsFromAssembly<TA,TO>(string assemblyPath, Predicate<Type> predicate) where TO : class where TA : Attribute
        {
            // If any step fails, objects already made are dropped and only the exception comes
            // out.
            IList<TO> results = new List<TO>();
            

            try
            {
                Logger.TraceInfo(string.Format("Loading assembly '{0}'", assemblyPath));
                Assembly assembly = Assembly.LoadFrom(assemblyPath);

                // Only public types are scanned.
                var types = assembly.GetExportedTypes();
                foreach (Type type in types)
                {
                    // Inherited attributes are not counted, so a subclass needs the attribute
                    // itself.
                    object[] attributes = type.GetCustomAttributes(typeof(TA), false);
                    if (attributes.Length == 0) continue;
                    
                    if(predicate == null || predicate(type))
                    {
                        Logger.TraceInfo(string.Format("Adding object of type '{0}'", type.FullName));
                        // The type needs a public parameterless constructor. If it has none, the
                        // whole load fails with AssemblyLoadException.
                        var obj = Activator.CreateInstance(type) as TO;

                        // Types that are not TO are traced and skipped, not treated as an error.
                        if (obj == null)
                        {
                            Logger.TraceError(string.Format("Object of type '{0}' not castable to type '{1}'", type.FullName, typeof(TO).FullName));
                            continue;
                        }

                        results.Add(obj);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.TraceException(e, string.Format("Unable to load type from '{0}'", assemblyPath));
                throw new AssemblyLoadException(string.Format(Resources.AssemblyHelper_Error_loading_assembly, assemblyPath), e);
            }

            return results;
        }
    }
}
