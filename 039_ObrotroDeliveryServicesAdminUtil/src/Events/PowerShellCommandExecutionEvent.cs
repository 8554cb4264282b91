using System;
using System.ComponentModel;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Events
{
    /// <summary>
    /// This class is describing the powershell event data when a command is executed,
    /// powershell module send this event.
    /// </summary>
    public class PowerShellCommandExecutionDetails
    {
        /// <summary>
        /// Empty Cotr used for serialization.
        /// </summary>
        public PowerShellCommandExecutionDetails()
        {

        }

        /// <summary>
        /// Gets or sets the Command name.
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// Gets or sets the parameters that was passed to the Command.
        /// </summary>
        public string Parameters { get; set; }


        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>The parameters and command as string.</returns>
        [Localizable(false)]
        public override string ToString()
        {
            return String.Format("Command: {0} {1}", Command, Parameters);
        }
    }

    /// <summary>
    /// Powershell command executed on runner.
    /// </summary>
    public class PowerShellCommandExecutionEvent : CompositePresentationEvent<PowerShellCommandExecutionDetails>
    {
    }
}
