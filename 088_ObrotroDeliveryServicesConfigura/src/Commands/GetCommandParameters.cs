/*
 * Asks Get-DSCmdletParameters for the parameters of the named cmdlet and collects the string form
 * of each returned object into CmdletParameters.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands
{
    public class GetCommandParameters : PowerShellCommandBase, IPowerShellCommand
    {
        public GetCommandParameters(string cmdletName)
        {
            BuildParameters(cmdletName);
        }

        public List<string> CmdletParameters { get; private set; }

        private void BuildParameters(string cmdletName)
        {
            this.Parameters.Add("cmdletName", cmdletName);
        }

        public string CommandText
        {
            get { return "Get-DSCmdletParameters"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            // A fresh list is built on each call, so an empty result gives an empty list rather
            // than null or entries left from an earlier run.
            this.CmdletParameters = new List<string>();
            foreach (PSObject obj in results)
            {
                this.CmdletParameters.Add(obj.ToString());
            }
        }
    }
}
