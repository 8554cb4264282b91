/*
 * Routes what PowerShell writes to the host into the command runner trace, with the trace level
 * set by the kind of output. Ordinary, verbose and warning text get a "PowerShell:" prefix, errors
 * get "PowerShellError:", and debug text goes out at verbose level as "PowerShellDebug:". Colours
 * and progress are dropped. Every read and prompt method throws NotSupportedException, so a script
 * that asks for input fails instead of waiting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Security;
using Obrotro.DeliveryServices.PowerShell.Command.Runner.Helpers;

namespace Obrotro.DeliveryServices.PowerShell.Command.Runner.Support {
    /// <summary>
    /// User interface of the command runner's host: output goes to the command runner trace, and
    /// nothing can be read or prompted for, as no user is there to answer.
    /// </summary>
    [Localizable(false)]
    internal class PowerShellHostUI : PSHostUserInterface {

        /// <summary>
        /// With no raw interface, anything that asks for window size, cursor or key reads gets
        /// null.
        /// </summary>
        public override PSHostRawUserInterface RawUI => null;

        public override string ReadLine() {
            // Throwing makes a read fail at once, since there is no console to block on.
            throw new NotSupportedException();
        }

        public override SecureString ReadLineAsSecureString() {
            throw new NotSupportedException();
        }

        public override void Write(string value) {
            CmdRunnerTraceHelper.Tracer.WriteInformation("PowerShell:{0}", value);
        }

        /// <summary>
        /// The colours are ignored, and the text goes out like any plain write.
        /// </summary>
        public override void Write(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value) {
            Write(value);
        }

        /// <summary>
        /// No newline is added, because each call already becomes one trace entry.
        /// </summary>
        public override void WriteLine(string value) {
            Write(value);
        }

        public override void WriteErrorLine(string value) {
            CmdRunnerTraceHelper.Tracer.WriteError("PowerShellError:{0}", value);
        }

        /// <summary>
        /// Debug text is traced at verbose level, with its own prefix to tell it apart.
        /// </summary>
        public override void WriteDebugLine(string message) {
            CmdRunnerTraceHelper.Tracer.WriteVerbose("PowerShellDebug:{0}", message);
        }

        /// <summary>
        /// Progress records are dropped with no trace entry.
        /// </summary>
        public override void WriteProgress(long sourceId, ProgressRecord record) { }

        public override void WriteVerboseLine(string message) {
            CmdRunnerTraceHelper.Tracer.WriteVerbose("PowerShell:{0}", message);
        }

        public override void WriteWarningLine(string message) {
            CmdRunnerTraceHelper.Tracer.WriteWarning("PowerShell:{0}", message);
        }

        public override Dictionary<string, PSObject> Prompt(string caption, string message, Collection<FieldDescription> descriptions) {
            throw new NotSupportedException();
        }

        public override PSCredential PromptForCredential(string caption, string message, string userName, string targetName) {
            throw new NotSupportedException();
        }

        public override PSCredential PromptForCredential(string caption, string message, string userName, string targetName,
                                                         PSCredentialTypes allowedCredentialTypes, PSCredentialUIOptions options) {
            throw new NotSupportedException();
        }

        public override int PromptForChoice(string caption, string message, Collection<ChoiceDescription> choices, int defaultChoice) {
            throw new NotSupportedException();
        }
    }
}
