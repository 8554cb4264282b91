/*
 * Asks PowerShell whether a feature is installed by running a command with no parameters, then
 * reads back one boolean. The constructor adds no parameters, and SetResult copies the
 * FeatureInstalled member of the first returned object into installed.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    public class CheckHTML5InstalledCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Stays false until SetResult finds a result. A later call that returns nothing does not
        /// reset it.
        /// </summary>
        public bool installed;
        public CheckHTML5InstalledCommand() 
        {
            BuildParameters();
        }

        private void BuildParameters()
        {
        }

        public string CommandText
        {
            get
            {
                return "CheckHTML5Installed";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            this.installed = PowerShellObjectUtils.GetBoolMemberValue(results[0], "FeatureInstalled");
        }
    }
}
