/*
 * Exposes the desktop-appliance certificate update as a business-layer call. It logs the step,
 * builds an UpdateAuthenticationCertificate command from the given id and certificate, and runs
 * that command through a runner obtained from the injected factory.
 */
using Obrotro.DeliveryServices.Admin.DesktopAppliance.PowerShell.Commands;
using Obrotro.DeliveryServices.Admin.DesktopAppliance.PowerShell.Properties;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.DesktopAppliance.PowerShell
{
    public class DesktopApplianceBL : PowerShellModule, IDesktopApplianceBL
    {
        public DesktopApplianceBL(ICommandRunnerFactory commandRunnerFactory) : base(commandRunnerFactory)
        {
            Name = "DesktopApplianceModule";
            ModuleFile = "Cmdlets\\DesktopApplianceModule.psm1";
        }

        public void UpdateAuthenticationCertificate(string authServiceTokenCertificateId, ICertificate authServiceTokenCertificate)
        {
            Logger.Info(Resources.DesktopApplianceBL_Updating_Authentication_Certificate); 

            // The log entry is written first, so it still appears when building the command
            // throws, for example on a null certificate.
            var cmd = new UpdateAuthenticationCertificate(authServiceTokenCertificateId, authServiceTokenCertificate);
            var commandRunner = CommandRunnerFactory.Create();
            commandRunner.RunCommand(cmd);
        }
    }
}
