// Stand-in for the Windows PowerShell hosting API: the commands that a PowerShell object runs.
using System.Management.Automation.Runspaces;

namespace System.Management.Automation
{
    public sealed class PSCommand
    {
        internal PSCommand()
        {
            Commands = new CommandCollection();
        }

        public CommandCollection Commands { get; private set; }
    }
}
