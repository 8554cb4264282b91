using System;
using System.ComponentModel;
using System.Globalization;
using System.Management.Automation.Host;
using System.Threading;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Support;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Support
{
    /// <summary>
    /// Custom host implementation required by PowerShell runtime.
    /// </summary>
    [Localizable(false)]
    internal class PowerShellHost : PSHost
    {
        private static readonly Guid INSTANCE_ID = Guid.NewGuid();
        private readonly CultureInfo originalCultureInfo = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo originalUICultureInfo = Thread.CurrentThread.CurrentUICulture;
        private readonly PowerShellHostUI hostUserInterface = new PowerShellHostUI();

        /// <summary>
        /// This method does not do anything.
        /// </summary>
        /// <param name="exitCode">Exit code of the application.</param>
        public override void SetShouldExit(int exitCode)
        {
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        public override void EnterNestedPrompt()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        public override void ExitNestedPrompt()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method does not do anything.
        /// </summary>
        public override void NotifyBeginApplication()
        {
            return;
        }

        /// <summary>
        /// This method does not do anything.
        /// </summary>
        public override void NotifyEndApplication()
        {
            return;
        }

        /// <summary>
        /// Gets the name of the host.
        /// </summary>
        public override string Name
        {
            get { return "Delivery Services Admin Console Host"; }
        }

        /// <summary>
        /// Gets the version of the host.
        /// </summary>
        public override Version Version
        {
            get { return new Version(0, 0, 1, 0); }
        }

        /// <summary>
        /// Gets the instance id of the host.
        /// </summary>
        public override Guid InstanceId
        {
            get { return INSTANCE_ID; }
        }


        /// <summary>
        /// Gets the <see cref="PowerShellHostUI">PowerShell host user interface</see>.
        /// </summary>
        public override PSHostUserInterface UI
        {
            get { return hostUserInterface; }
        }

        /// <summary>
        /// Gets the current culture info.
        /// </summary>
        public override CultureInfo CurrentCulture
        {
            get { return originalCultureInfo; }
        }

        /// <summary>
        /// Gets the current UI culture Info.
        /// </summary>
        public override CultureInfo CurrentUICulture
        {
            get { return originalUICultureInfo; }
        }
    }
}
