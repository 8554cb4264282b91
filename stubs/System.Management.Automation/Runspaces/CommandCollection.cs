// Stand-in for the Windows PowerShell hosting API: the commands of a pipeline, first to last.
using System.Collections.ObjectModel;

namespace System.Management.Automation.Runspaces
{
    public class CommandCollection : Collection<Command>
    {
        public void AddScript(string scriptContents)
        {
            Add(new Command(scriptContents, true));
        }
    }
}
