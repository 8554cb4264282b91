using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace Obrotro.Management.Automation
{
    /// <summary>
    /// Builds the PowerShell command for one cmdlet call and reads that cmdlet's output back as T.
    /// </summary>
    public interface ICommandGenerator<T>
    {
        Command Command { get; }

        IEnumerable<T> ParseResult(IEnumerable<PSObject> results);
    }
}
