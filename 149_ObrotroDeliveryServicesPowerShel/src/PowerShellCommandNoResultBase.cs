/*
 * Provides a ready-made command whose output is discarded: the constructor copies the given
 * parameters into the shared dictionary, and SetResult ignores whatever the runner passes back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;


namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    public class PowerShellCommandNoResultBase : PowerShellCommandBase, IPowerShellCommand
    {
        public PowerShellCommandNoResultBase(string commandText, IEnumerable<KeyValuePair<string, object>> parameters)
        {
            CommandText = commandText;
            // Dictionary.Add throws on a repeated key, so a sequence with duplicate names fails
            // construction, and a null sequence throws as well.
            foreach (KeyValuePair<string, object> keyValuePair in parameters)
            {
                Parameters.Add(keyValuePair.Key, keyValuePair.Value);
            }
        }

        /// <summary>
        /// Lets subclasses set CommandText and fill Parameters themselves.
        /// </summary>
        protected PowerShellCommandNoResultBase()
        {
        }

        public string CommandText { get; protected set; }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
