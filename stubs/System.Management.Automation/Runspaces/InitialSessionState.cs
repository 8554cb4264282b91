// Stand-in for the Windows PowerShell hosting API: what a new runspace starts with. A runspace's
// PowerShell 7 process starts with its default session, which loads modules when their commands
// are first called, as CreateDefault2's session does.
namespace System.Management.Automation.Runspaces
{
    public class InitialSessionState
    {
        private InitialSessionState()
        {
        }

        public static InitialSessionState CreateDefault2()
        {
            return new InitialSessionState();
        }
    }
}
