// Stand-in for the Windows PowerShell hosting API: makes the runspace a host runs pipelines in.
using System.Management.Automation.Host;

namespace System.Management.Automation.Runspaces
{
    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace(PSHost host)
        {
            return new Runspace(host);
        }

        public static Runspace CreateRunspace(PSHost host, InitialSessionState initialSessionState)
        {
            return new Runspace(host);
        }
    }
}
