// Stand-in for the Windows PowerShell hosting API: the host's raw console (window, cursor, keys). No member is called;
// the type is here because a host's user interface names it in the members it overrides.
namespace System.Management.Automation.Host
{
    public abstract class PSHostRawUserInterface
    {
    }
}
