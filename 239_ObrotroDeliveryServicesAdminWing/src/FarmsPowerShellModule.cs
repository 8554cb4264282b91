using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Wing.PowerShell
{
    /// <summary>
    /// FarmsPowerShellModule defines Farms PowerShell module properties
    /// </summary>
    public class FarmsPowerShellModule : PowerShellModule
    {
        /// <summary>
        /// constant for module name.
        /// </summary>
        public const string ModuleName  = "FarmsModule";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commandRunnerFactory">command runner factory</param>
        public FarmsPowerShellModule(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            this.Name = ModuleName;
            // The path is relative and uses a Windows backslash separator, so the module file must
            // sit under a Cmdlets folder wherever the base class resolves it.
            this.ModuleFile = @"Cmdlets\FarmsModule.psm1";
        }
    }
}
