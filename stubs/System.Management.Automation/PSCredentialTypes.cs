// Stand-in for the Windows PowerShell hosting API: options of a host's credential prompt. No value
// is used; the type is here because a host's user interface names it in the members it overrides.
namespace System.Management.Automation
{
    public enum PSCredentialTypes
    {
    }
}
