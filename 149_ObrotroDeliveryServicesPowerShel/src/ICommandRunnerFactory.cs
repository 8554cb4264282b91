/*
 * Declares a disposable factory that creates command runners, reports PowerShell usability checks,
 * and records module providers and a base folder.
 */
using System;

namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    public interface ICommandRunnerFactory : IDisposable
    {
        /// <summary>
        /// PowerShellModule.GetModulePath resolves module files under this folder, or under the
        /// assembly folder when it is null or empty.
        /// </summary>
        string Folder { get; set; }

        bool CheckPowerShellUsability();
        bool CheckPowerShellUsability(string psPath);

        bool IsUsableProcessExecutionPolicy { get; }
        bool CanVerifySigningBlock { get; }

        ICommandRunner Create();
        ICommandRunner Create(bool forceNewRunspace);

        void RegisterModule(IPowerShellModuleProvider module);
    }
}
