using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell
{
    /// <summary>
    /// PowerShell module containing utils related commands.
    /// </summary>
    public class UtilsPowerShellModule : PowerShellModule
    {
        /// <summary>
        /// Name for the Utility matching bundle.
        /// </summary>
        public const string ModuleName = "UtilsModule";

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="commandRunnerFactory">The CommandRunnerFactory <see cref="ICommandRunnerFactory"/> instance to be used.</param>
        public UtilsPowerShellModule(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed UtilsPowerShell");
            Name = ModuleName;
            ModuleFile = @"Cmdlets\UtilsModule.psm1";
        }

        #endregion
    }
}
