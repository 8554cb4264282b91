/*
 * Supplies a minimal PowerShell host that reports fixed identity values, hands out one
 * user-interface object per host, and reports the cultures of the thread that created it, while
 * refusing nested prompts and ignoring exit requests.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Management.Automation.Host;
using System.Threading;

namespace Obrotro.DeliveryServices.PowerShell.Command.Runner.Support {
    internal class PowerShellHost : PSHost {

        /// <summary>
        /// Captured when the host is constructed, so later culture changes on that thread do not
        /// change what CurrentCulture returns.
        /// </summary>
        private readonly CultureInfo originalCultureInfo = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo originalUICultureInfo = Thread.CurrentThread.CurrentUICulture;

        /// <summary>
        /// Static, so every host instance in the process reports the same InstanceId.
        /// </summary>
        private static readonly Guid Instanceid = Guid.NewGuid();
        private readonly PowerShellHostUI hostUserInterface = new PowerShellHostUI();

        public PowerShellHost() { }

        public override void SetShouldExit(int exitCode) { }

        /// <summary>
        /// Any caller asking for a nested prompt gets NotSupportedException.
        /// </summary>
        public override void EnterNestedPrompt() {
            throw new NotSupportedException();
        }

        public override void ExitNestedPrompt() {
            throw new NotSupportedException();
        }

        public override void NotifyBeginApplication() { }

        public override void NotifyEndApplication() { }

        [Localizable(false)]
        public override string Name => "Delivery Services PowerShell Host";


        public override Version Version => new Version(2, 0, 0, 0);


        public override Guid InstanceId => Instanceid;


        public override PSHostUserInterface UI => hostUserInterface;


        public override CultureInfo CurrentCulture => originalCultureInfo;


        public override CultureInfo CurrentUICulture => originalUICultureInfo;

    }
}
