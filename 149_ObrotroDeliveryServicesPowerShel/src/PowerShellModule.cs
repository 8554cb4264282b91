/*
 * Ties a module's file location to a command runner factory and offers helpers that run commands
 * and return their raw output. The constructor registers the instance with the factory, and
 * subclasses supply Name and ModuleFile. GetModulePath resolves the module file under the
 * factory's folder or under the running assembly's folder. Each RunCommand call gets a runner from
 * the factory and executes the command; the text-based overloads wrap the text in a private
 * command that keeps the output collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Management.Automation;
using System.Reflection;
using Obrotro.DeliveryServices.CoreUtilities;


namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    public class PowerShellModule : IPowerShellModuleProvider
    {
        protected PowerShellModule(ICommandRunnerFactory commandRunnerFactory)
        {
            CommandRunnerFactory = commandRunnerFactory;
            // Registration runs before the subclass constructor body, so at this point the factory
            // sees Name and ModuleFile still unset.
            CommandRunnerFactory.RegisterModule(this);
        }

        protected ICommandRunnerFactory CommandRunnerFactory { get; set; }
        public string ModuleFile { get; protected set; }
        public string Name { get; protected set; }

        public virtual string GetModulePath()
        {
            string thisModuleFolder = CommandRunnerFactory.Folder;
            // For example, Folder "C:\Mods" with ModuleFile @"Cmdlets\M.psm1" gives
            // "C:\Mods\Cmdlets\M.psm1"; a null or empty Folder switches to the assembly directory
            // instead.
            if (string.IsNullOrEmpty(thisModuleFolder))
            {
                string thisAssembly = Assembly.GetExecutingAssembly().Location;
                thisModuleFolder = Path.GetDirectoryName(thisAssembly);
                // GetDirectoryName returns null for a root path, and that case is reported as a
                // missing file named after the assembly location.
                if (thisModuleFolder == null)
                {
                    throw new FileNotFoundException(thisAssembly);
                }
            }

            // ModuleFile must be set by the subclass. Path.Combine throws on null.
            // ModuleFile is written with Windows separators, such as @"Cmdlets\Module.psm1".
            return Path.Combine(thisModuleFolder, ModuleFile.Replace('\\', Path.DirectorySeparatorChar));
        }

        public void RunCommand(IPowerShellCommand command)
        {
            // A runner is requested on every call through the overload without forceNewRunspace.
            CommandRunnerFactory.Create().RunCommand(command);
        }

        public Collection<PSObject> RunCommand([Localizable(false)]string commandText, Dictionary<string, object> parameters)
        {
            PowerShellCommandWithResults command = new PowerShellCommandWithResults(commandText, parameters);
            RunCommand(command);
            // Results stays null when the output is null, empty or starts with null, because
            // SetResult then never calls ExtractResults.
            return command.Results;
        }

        public PSObject RunCommandSingleResult([Localizable(false)]string commandText, Dictionary<string, object> parameters)
        {
            Collection<PSObject> allResults = RunCommand(commandText, parameters);
            // Returns the first output object or null; with the wrapper used above, output that is
            // empty or starts with null arrives here as a null collection.
            return CollectionUtils.IsNullOrEmpty<PSObject>(allResults) ? null : allResults[0];
        }

        /// <summary>
        /// Private command that keeps the whole output collection for the helpers above. Parameters
        /// are copied into its own dictionary, and a null dictionary throws.
        /// </summary>
        class PowerShellCommandWithResults : PowerShellCommandWithResultsBase
        {
            public PowerShellCommandWithResults(string commandText, Dictionary<string, object> parameters)
            {
                CommandText = commandText;
                foreach (KeyValuePair<string, object> keyValuePair in parameters)
                {
                    Parameters.Add(keyValuePair.Key, keyValuePair.Value);
                }
            }

            public Collection<PSObject> Results { get; private set; }

            protected override void ExtractResults(Collection<PSObject> results)
            {
                Results = results;
            }
        }
    }
}
