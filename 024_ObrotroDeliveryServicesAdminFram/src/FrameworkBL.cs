namespace Obrotro.DeliveryServices.Admin.Framework.PowerShell
{
    using Obrotro.DeliveryServices.Admin.Framework.PowerShell.Commands;
    using Obrotro.DeliveryServices.Admin.Framework.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    /// <summary>
    /// Represents the class with PowerShell functions for Admin framework.
    /// </summary>
    public class FrameworkBL : PowerShellModule, IFrameworkBL
    {
        /// <summary>
        /// Loads its cmdlets from the module file set below; each call creates a fresh runner from
        /// the factory.
        /// </summary>
        public FrameworkBL(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed FrameworkBL");
            this.Name = "FrameworkModule";
            // Relative path; the Get and Set command names used by this class must be exported by
            // this module.
            this.ModuleFile = @"Cmdlets\FrameworkModule.psm1";
        }

        /// <summary>
        /// Gets the operation mode of an admin console.
        /// </summary>
        /// <returns>The operation mode of an admin console.</returns>
        public OperationMode GetAdminConsoleOperationMode()
        {
            Logger.TraceInfo("Getting Admin Console Mode.");

            GetAdminConsoleOperationModeCommand command = new GetAdminConsoleOperationModeCommand();

            // Each call creates a new runner, so no session state is shared between calls.
            CommandRunnerFactory.Create().RunCommand(command);

            // The runner is expected to call SetResult before this read; if it did not, the
            // property's default is returned.
            return command.AdminConsoleOperationMode;
        }

        /// <summary>
        /// Sets the operation mode of an admin console.
        /// </summary>
        /// <param name="mode">The operation mode of an admin console.</param>
        public void SetAdminConsoleOperationMode(OperationMode mode)
        {
            Logger.TraceInfo("Setting Admin Console Mode.");

            SetAdminConsoleOperationModeCommand command = new SetAdminConsoleOperationModeCommand(mode);

            // Nothing is read back, so whether the new mode took effect is only known by calling
            // the getter.
            CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>
        /// Gets a flag indicating whether an admin console is enabled.
        /// </summary>
        /// <returns>The flag indicating whether an admin console is enabled.</returns>
        public bool GetAdminConsoleIsEnabled()
        {
            Logger.TraceInfo("Getting Admin Console IsEnabled.");

            GetAdminConsoleIsEnabledCommand command = new GetAdminConsoleIsEnabledCommand();

            CommandRunnerFactory.Create().RunCommand(command);

            // Returns false only when the script answered with a parsable false; an empty answer
            // still gives true, but no answer at all leaves false.
            return command.AdminConsoleIsEnabled;
        }

        /// <summary>
        /// Sets a flag indicating whether an admin console is enabled.
        /// </summary>
        /// <param name="isEnabled">The flag indicating whether an admin console is enabled.</param>
        public void SetAdminConsoleIsEnabled(bool isEnabled)
        {
            Logger.TraceInfo("Setting Admin Console IsEnabled.");

            SetAdminConsoleIsEnabledCommand command = new SetAdminConsoleIsEnabledCommand(isEnabled);

            // Nothing is read back, so whether the new setting took effect is only known by
            // calling the getter.
            CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>
        /// Gets a flag indicating whether it is RalveVan side-by-side deployment.
        /// </summary>
        /// <returns>The flag indicating whether it is RalveVan side-by-side deployment.</returns>
        public bool GetIsRalveVanSideBySideDeployment()
        {
            Logger.TraceInfo("Getting Is RalveVan Side-By-Side Deployment.");

            GetIsRalveVanSideBySideDeploymentCommand command = new GetIsRalveVanSideBySideDeploymentCommand();

            CommandRunnerFactory.Create().RunCommand(command);

            // Returns false both for a real false and for a missing or unparsable answer.
            return command.IsRalveVanSideBySideDeployment;
        }

        /// <summary>
        /// Sets a flag indicating whether it is RalveVan side-by-side deployment.
        /// </summary>
        /// <param name="isRalveVanSideBySideDeployment">The flag indicating whether it is RalveVan side-by-side deployment.</param>
        public void SetIsRalveVanSideBySideDeployment(bool isRalveVanSideBySideDeployment)
        {
            Logger.TraceInfo("Setting Is RalveVan Side-By-Side Deployment.");

            SetIsRalveVanSideBySideDeploymentCommand command = new SetIsRalveVanSideBySideDeploymentCommand(isRalveVanSideBySideDeployment);

            // Nothing is read back, so whether the new setting took effect is only known by
            // calling the getter.
            CommandRunnerFactory.Create().RunCommand(command);
        }
    }
}
