using System.ComponentModel;

namespace Obrotro.DeliveryServices.PowerShell.Command.Runner.Events
{
    /// <summary>
    /// Contains the PowerShell command details
    /// </summary>
    public class PowerShellCommandExecutionDetails
    {
        /// <summary>
        /// Gets or sets the command name.
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// Gets or sets the command parameters
        /// </summary>
        public string Parameters { get; set; }

        /// <summary>
        /// Returns a string representation of the object.
        /// </summary>
        [Localizable(false)]
        public override string ToString()
        {
            // Used for tracing. A null Command or Parameters formats as empty text.
            return string.Format("Command: {0} {1}", Command, Parameters);
        }
    }
}
