/*
 * Runs one pwsh script through a FrameworkHost. The script loads the command runner assemblies,
 * defines a PowerShell class that implements the runner's command interface, and drives a runner
 * built by the factory. A command that succeeds gets its output back through SetResult, and a
 * command that fails reaches the script as an exception. Each test class instance owns a fresh
 * host and deletes the host's temporary folder on disposal.
 */
using System;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The PowerShell command runner inside PowerShell 7, as the admin console and services use it.
    /// </summary>
    public class CommandRunnerTests : IDisposable
    {
        private readonly FrameworkHost host = new FrameworkHost();

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void RunnerReturnsResultsAndWrapsErrors()
        {
            // Measure-Object over the single value 5 reports Count 1. The catch is needed because
            // Pwsh stops on errors and fails the test on any error output. InnerException steps
            // past PowerShell's own wrapper around the .NET method call and reaches the runner's
            // exception.
            string output = host.Pwsh(@"
Add-Type -Path ./Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.dll, ./Obrotro.DeliveryServices.PowerShell.Command.Runner.dll
Invoke-Expression @'
class ProbeCommand : Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.IPowerShellCommand {
    [string] $CommandText
    [System.Collections.Generic.Dictionary[string, object]] $Parameters = [System.Collections.Generic.Dictionary[string, object]]::new()
    [string] $ParametersText = ''
    [object] $Results
    ProbeCommand([string] $text) { $this.CommandText = $text }
    [void] SetResult([System.Collections.ObjectModel.Collection[psobject]] $results) { $this.Results = $results }
}
'@
$runner = [Obrotro.DeliveryServices.PowerShell.Command.Runner.CommandRunnerFactory]::new().Create()
$measure = [ProbeCommand]::new('Measure-Object'); $measure.Parameters['InputObject'] = 5
$runner.RunCommand($measure)
'count:' + $measure.Results[0].Count
$missing = [ProbeCommand]::new('Get-Item'); $missing.Parameters['Path'] = '/no/such/path'
try { $runner.RunCommand($missing) } catch { 'error:' + $_.Exception.InnerException.GetType().Name }");

            Assert.Contains("count:1", output);
            Assert.Contains("error:PowerShellExecutionException", output);
        }
    }
}
