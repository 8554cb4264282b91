using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Security;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Support
{
    /// <summary>
    /// Custom UI implementation required by PowerShell runtime.
    /// </summary>
    [Localizable(false)]
    public class PowerShellHostUI : PSHostUserInterface
    {
        private static readonly TraceSwitch powerShellTraceSwitch = new TraceSwitch("PowerShellTraceSwitch", "PowerShell Host UI Trace Switch",
                                                       "Verbose");
        private readonly PowerShellRawUI rawUI = new PowerShellRawUI();

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <returns>Never returns; always throws <see cref="NotSupportedException"/>.</returns>
        public override string ReadLine()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <returns>Never returns; always throws <see cref="NotSupportedException"/>.</returns>
        public override SecureString ReadLineAsSecureString()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes a string to the status thread.
        /// </summary>
        /// <param name="value">The string to write.</param>
        public override void Write(string value)
        {
            if (powerShellTraceSwitch.TraceInfo)
            {
                Logger.TraceInfo("PowerShell:" + value);
            }
        }

        /// <summary>
        /// Writes a string with the specified foreground and background colors to the status thread.
        /// </summary>
        /// <param name="foregroundColor">The foreground color of the string.</param>
        /// <param name="backgroundColor">The background color of the string.</param>
        /// <param name="value">The string to write.</param>
        public override void Write(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value)
        {
            // Status doesn't differentiate colors, and we don't use the windows
            // black background for details.
            Write(value);
        }

        /// <summary>
        /// Writes a line of characters to the status thread.
        /// </summary>
        /// <param name="value">The string to write.</param>
        public override void WriteLine(string value)
        {
            Write(value);
        }

        /// <summary>
        /// Writes a line of characters to the trace log as an error.
        /// </summary>
        /// <param name="value">String to error output.</param>
        public override void WriteErrorLine(string value)
        {
            if (powerShellTraceSwitch.TraceError)
            {
                Logger.TraceError("PowerShellError:" + value);
            }
        }
        
        /// <summary>
        /// Writes a debug message to the status thread.
        /// </summary>
        /// <param name="message">Message to write.</param>
        public override void WriteDebugLine(string message)
        {
            Write(message);
        }


        /// <summary>
        /// Used to display progress records cmdlets produce.
        /// </summary>
        /// <param name="sourceId">The process id.</param>
        /// <param name="record">The progress record.</param>
        public override void WriteProgress(long sourceId, ProgressRecord record)
        {
            CurrentProgressRecord = record;
        }

        /// <summary>
        /// Gets the current progress record.
        /// </summary>
        public ProgressRecord CurrentProgressRecord { get; protected set; }

        /// <summary>
        /// Writes a verbose message to the status thread.
        /// </summary>
        /// <param name="message">Message to write.</param>
        public override void WriteVerboseLine(string message)
        {
            if (powerShellTraceSwitch.TraceVerbose)
            {
                Logger.TraceInfo("PowerShell:" + message);
            }
            
        }

        /// <summary>
        /// Writes a warning verbose message to the status thread.
        /// </summary>
        /// <param name="message">Message to write.</param>
        public override void WriteWarningLine(string message)
        {
            if (powerShellTraceSwitch.TraceWarning)
            {
                Logger.TraceWarning("PowerShell:" + message);
            }
        }
        
        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <param name="caption">Prompt caption.</param>
        /// <param name="message">Prompt message.</param>
        /// <param name="descriptions">The field descriptions.</param>
        public override Dictionary<string, PSObject> Prompt(string caption, string message,
            Collection<FieldDescription> descriptions)
        {
            throw new NotSupportedException("Prompt");
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <param name="caption">Prompt caption.</param>
        /// <param name="message">Prompt message.</param>
        /// <param name="userName">User name.</param>
        /// <param name="targetName">Target name.</param>
        public override PSCredential PromptForCredential(string caption, string message, string userName,
                                                         string targetName)
        {
            throw new NotSupportedException("PromptForCredential");
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <param name="caption">Prompt caption.</param>
        /// <param name="message">Prompt message.</param>
        /// <param name="userName">User name.</param>
        /// <param name="targetName">Target name.</param>
        /// <param name="allowedCredentialTypes">The allowed credential types.</param>
        /// <param name="options">The credential options.</param>
        public override PSCredential PromptForCredential(string caption, string message, string userName,
                                                         string targetName,
                                                         PSCredentialTypes allowedCredentialTypes,
                                                         PSCredentialUIOptions options)
        {
            throw new NotSupportedException("PromptForCredential");
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <param name="caption">Prompt caption.</param>
        /// <param name="message">Prompt message.</param>
        /// <param name="choices">The choices.</param>
        /// <param name="defaultChoice">The default choice.</param>
        public override int PromptForChoice(string caption, string message, Collection<ChoiceDescription> choices,
                                            int defaultChoice)
        {
            throw new NotSupportedException("PromptForChoice");
        }

        /// <summary>
        /// Gets the the PowerShell Raw User Interface <see cref="PowerShellRawUI"/>.
        /// </summary>
        public override PSHostRawUserInterface RawUI
        {
            get { return rawUI; }
        }
    }
}
