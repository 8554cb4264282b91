// Stand-in for the Windows PowerShell hosting API: the program that hosts a runspace; a pipeline
// reports the progress of its commands to the host's user interface.
namespace System.Management.Automation.Host
{
    public abstract class PSHost
    {
        public abstract string Name { get; }

        public abstract PSHostUserInterface UI { get; }
    }
}
