// Stand-in for the Windows PowerShell hosting API: a user name and password that a host prompts
// for. No member is called; the type is here because a host's user interface names it in the
// members it overrides.
namespace System.Management.Automation
{
    public class PSCredential
    {
    }
}
