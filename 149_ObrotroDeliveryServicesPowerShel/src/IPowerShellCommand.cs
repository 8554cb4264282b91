/*
 * Describes a command a runner can execute: its text, its named parameters, a printable parameter
 * string, and a callback that receives the output objects.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;


namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    [Localizable(false)]
    public interface IPowerShellCommand
    {
        string CommandText { get; }
        Dictionary<string, object> Parameters { get; }
        string ParametersText { get; }
        void SetResult(Collection<PSObject> results);
    }
}
