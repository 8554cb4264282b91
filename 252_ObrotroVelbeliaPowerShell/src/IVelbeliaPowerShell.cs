using System;
using System.Management.Automation;

namespace Obrotro.Velbelia.PowerShell
{
    /// <summary>
    /// VelbeliaServerManager depends on this interface rather than on the concrete shell, so a
    /// different shell implementation can be supplied to it.
    /// </summary>
    public interface IVelbeliaPowerShell : IDisposable
    {
        /// <summary>
        /// Generates a command that can be execute by the shell.
        /// </summary>
        /// <param name="commandName">The name of the command to run.</param>
        /// <returns>The generated PowerShell command object.</returns>
        VelbeliaPSCommand Command(string commandName);


        /// <summary>
        /// Executes a command in the VelbeliaPowerShell shell.
        /// </summary>
        /// <param name="command">The VelbeliaPSCommand object containing the command to run and the parameters to send to it.</param>
        /// <returns>The results from PowerShell, formatted for easier access. See VelbeliaPSResult for more information.</returns>
        VelbeliaPSResult ExecuteCommand(VelbeliaPSCommand command);


        /// <summary>
        /// Gets or sets a method to handle progress changes from a running PowerShell command.
        /// </summary>
        Action<int, string> ProgressChanged { get; set; }


        /// <summary>
        /// Indirectly handles progress changes from PowerShell to the ProgressChanged event handler.
        /// </summary>
        /// <param name="record">The ProgressRecord that has the details of the pending action.</param>
        void SetProgress(ProgressRecord record);
    }
}
