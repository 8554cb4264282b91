using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Security;
using System.Collections.Generic;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.CustomSandbox
{
    /// <summary>
    /// -----------------------------------------------------------------------------
    /// Project: ManagedDllLoader
    /// Module: ManagedDllLoader
    /// 
    /// Provides for the loading and execution of a .Net assembly, typically within a
    /// sandboxed AppDomain.  Type and method names are used in place of
    /// interfaces to minimize the need for a common assembly.
    /// </summary>
    /// -----------------------------------------------------------------------------
    public class ManagedDllLoader : MarshalByRefObject
    {
        /// <summary>
        /// The loaded assembly.
        /// </summary>
        private Assembly assembly;

        /// <summary>
        /// Load the user supplied managed assembly.
        /// </summary>
        /// <param name="fullName">The name of the file.</param>
        public void LoadAssembly(string fullName)
        {
            // Loading happens once per loader; later calls are ignored even when they pass a
            // different file.
            if (assembly == null)
            {
                // Resolved to an absolute path so the existence check and the error message both
                // refer to the exact file.
                fullName = Path.GetFullPath(fullName);
                if (!File.Exists(fullName))
                {
                    var sb = new StringBuilder("ManagedDllLoader::LoadAssembly() user supplied assembly file that does not exist.");
                    sb.AppendLine(); sb.Append("Non-existent Assembly Supplied:"); sb.Append(fullName);
                    throw new VelbeliaException(sb.ToString(), new FileNotFoundException());
                }
                try
                {
                    AssemblyName an = AssemblyName.GetAssemblyName(fullName);
                    // Loading by AssemblyName rather than by path puts the assembly in the normal
                    // load context, so its dependencies resolve by the usual probing rules.
                    assembly = System.Reflection.Assembly.Load(an);
                }
                catch (FileNotFoundException e)
                {
                    throw new VelbeliaException("ManagedDllLoader::LoadAssembly() could not find the assembly file or one of its dependencies.", e);
                }
                catch (BadImageFormatException e)
                {
                    var sb = new StringBuilder();
                    sb.Append("ManagedDllLoader::LoadAssembly() could not load the assembly or one of its dependencies, ");
                    sb.Append("most likely because of conflicting target platforms (x86 vs. x64).");
                    sb.AppendLine(); sb.Append("Assembly Supplied:"); sb.Append(fullName);
                    throw new VelbeliaException(sb.ToString(), e);
                }
            }
        }

        /// <summary>
        /// Call a publically available static method on a specified type
        /// </summary>
        /// <param name="typeName">The full type name on which to call the method</param>
        /// <param name="methodName">The name of the static method</param>
        /// <param name="methodParams">The parameters for the method</param>
        /// <returns>An object of any type that represents the return type of the
        /// method specified (or null)</returns>
        public object CallStaticMethod(string typeName, string methodName, Dictionary<string, object> methodParams)
        {
            object returnValue = null;

            StringBuilder sb = new StringBuilder();

            // Both names are required; when both are empty, only the type name is reported.
            if (string.IsNullOrEmpty(typeName) || string.IsNullOrEmpty(methodName))
            {
                if (string.IsNullOrEmpty(typeName))
                {
                    sb.AppendLine("ManagedDllLoader::CallStaticMethod passed empty type name");
                }
                else
                {
                    sb.AppendLine("ManagedDllLoader::CallStaticMethod passed empty method name");
                }

                // Every method here assumes LoadAssembly succeeded first; otherwise this field is
                // null and the call fails before any message is built.
                sb.Append("\tAssembly:  "); sb.AppendLine(this.assembly.FullName);

                throw new VelbeliaException(sb.ToString());
            }

            Type type = this.assembly.GetType(typeName);
            if (type == null)
            {
                sb.AppendLine("ManagedDllLoader:  The specified type was not found.");
                sb.Append("\tAssembly:  "); sb.AppendLine(this.assembly.FullName);
                sb.Append("\tType:  "); sb.AppendLine(typeName);

                throw new VelbeliaException(sb.ToString());
            }

            // Only public static methods are found, and an overloaded name makes this lookup throw
            // an ambiguous-match exception.
            MethodInfo method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
            if (method == null)
            {
                sb.AppendLine("ManagedDllLoader:  The specified method was not found.");
                sb.Append("\tAssembly:  "); sb.AppendLine(this.assembly.FullName);
                sb.Append("\tType:  "); sb.AppendLine(type.FullName);
                sb.Append("\tMethod:  "); sb.AppendLine(methodName);

                throw new VelbeliaException(sb.ToString());
            }

            List<string> foundParams = new List<string>();
            ParameterInfo[] resultParams = method.GetParameters();

            // allocate memory space for method parameters
            object[] parameters = new object[resultParams.Length];

            if (methodParams != null)
            {
                // build each parameter and add it to our list
                for (int i = 0; i < resultParams.Length; i++)
                {
                    // Parameters are matched by name, not position, so dictionary order does not
                    // matter. Names missing from the dictionary are left as null; for a value-type
                    // parameter Invoke then throws.
                    if (methodParams.ContainsKey(resultParams[i].Name))
                    {
                        parameters[i] = methodParams[resultParams[i].Name];
                        foundParams.Add(resultParams[i].Name);
                    }
                }

                // make sure every supplied parameter exists in the method's signature
                foreach (string key in methodParams.Keys)
                {
                    if (!foundParams.Contains(key))
                    {
                        sb.AppendLine("ManagedDllLoader:  The specified parameter was not found in the method's signature.");
                        sb.Append("\tParam:  "); sb.AppendLine(key);
                        sb.Append("\tValue:  "); sb.AppendLine(methodParams[key] == null ? "null" : methodParams[key].ToString());
                        sb.Append("\tMethod:  "); sb.AppendLine(method.ToString());

                        throw new VelbeliaException(sb.ToString());
                    }
                }
            }

            // Exceptions raised by the called method arrive wrapped in a
            // TargetInvocationException.
            returnValue = method.Invoke(null, parameters);

            return returnValue;
        }

        /// <summary>
        /// Create an instance of a type within the loaded assembly.
        /// </summary>
        /// <param name="typeName">The name of the type.</param>
        /// <param name="bindings">The typical bindings of object construction.</param>
        /// <param name="constructorParams">Parameters to an existing constructor.</param>
        /// <returns>The new instance of the object.</returns>
        public MarshalByRefObject CreateInstance(string typeName, BindingFlags bindings, object[] constructorParams)
        {
            // The cast requires the type to derive from MarshalByRefObject, so callers in another
            // application domain get a proxy rather than a copy.
            MarshalByRefObject instance = (MarshalByRefObject)this.assembly.CreateInstance(typeName, false, bindings, null, constructorParams, null, null);
            // A null result means no type with that name exists in the assembly.
            if (instance == null)
            {
                throw new NotImplementedException();
            }
            return instance;
        }
    }
}
