// Stand-in for PowerShell's PSCmdlet (System.Management.Automation) in Mono programs: the base class of
// the cmdlets whose classes a program loads to call their static helpers in process (the console's
// authentication business logic works out a protocol update with 015's Get-DSAuthPackagesUpdate
// cmdlet class). Cmdlets themselves run in pwsh, which has the real one.
namespace System.Management.Automation
{
    public abstract class PSCmdlet
    {
        protected virtual void ProcessRecord()
        {
        }
    }
}
