using System.Collections.Generic;
using System.Management.Automation.Runspaces;

namespace Obrotro.Velbelia.PowerShell
{
    /// <summary>
    /// This class assists execution of PowerShell commands in VelbeliaPowerShell.
    /// </summary>
    public class VelbeliaPSCommand
    {
        /// <summary>
        /// Each command keeps the shell it was created on, so Execute always runs on that shell.
        /// </summary>
        readonly VelbeliaPowerShell _shell;


        public VelbeliaPSCommand(VelbeliaPowerShell shell, string commandName)
        {
            _shell = shell;
            Name = commandName;
            // Parameter names are unique per command. Because this is a Dictionary, With throws if
            // the same name is added twice.
            Parameters = new Dictionary<string, object>();
            UpstreamCommand = null;
        }


        /// <summary>
        /// The name of the command to execute.
        /// </summary>
        public string Name { get; private set; }


        /// <summary>
        /// The parameters of the command to set.
        /// </summary>
        public Dictionary<string, object> Parameters { get; private set; }


        /// <summary>
        /// Gets the data from another VelbeliaPSCommand object that will enter this command structure, or null.
        /// Similar to pipelining in PowerShell using the pipe character "|".
        /// </summary>
        public VelbeliaPSCommand UpstreamCommand { get; private set; }


        /// <summary>
        /// Adds a parameter to a VelbeliaPSCommand object.
        /// </summary>
        /// <param name="parameterName">The name of the parameter that the command is expecting.</param>
        /// <param name="parameterValue">The value assigned to the parameter.</param>
        /// <returns>The VelbeliaPSCommand with the parameter added, to facilitate chaining.</returns>
        public VelbeliaPSCommand With(string parameterName, object parameterValue)
        {
            // This modifies the command in place and returns it, which lets several With calls be
            // chained.
            Parameters.Add(parameterName, parameterValue);
            return this;
        }


        /// <summary>
        /// Pipelines the current command structure to another command, determining the other command as the output of this command structure.
        /// </summary>
        /// <param name="newCommandName">The name of the command to pipe this command structure to.</param>
        /// <returns>The new VelbeliaPSCommand that is piped with this command structure.</returns>
        public VelbeliaPSCommand PipeTo(string newCommandName)
        {
            // The new command becomes the end of the chain and refers back to this one. Executing
            // it runs the whole chain, starting from the first upstream command.
            VelbeliaPSCommand newCmd = new VelbeliaPSCommand(_shell, newCommandName);
            newCmd.UpstreamCommand = this;
            return newCmd;
        }


        /// <summary>
        /// Executes the command structure contained in this object using the assigned VelbeliaPowerShell instance.
        /// This will also trigger execution of any upstream commands contained in this command structure.
        /// </summary>
        /// <returns>The results from the execution.</returns>
        public VelbeliaPSResult Execute()
        {
            return _shell.ExecuteCommand(this);
        }
    }
}
