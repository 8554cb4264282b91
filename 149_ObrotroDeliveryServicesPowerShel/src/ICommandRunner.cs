/*
 * Declares one operation that executes a given PowerShell command object.
 */
namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    public interface ICommandRunner
    {
        void RunCommand(IPowerShellCommand command);
    }
}
