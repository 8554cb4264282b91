/*
 * Describes a named module and how to find its file on disk.
 */
namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    public interface IPowerShellModuleProvider
    {
        string Name { get; }
        string ModuleFile { get; }

        string GetModulePath();
    }
}
