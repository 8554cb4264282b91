// Stand-in for the Windows PowerShell hosting API: a field that a host prompts the user for. No member is called;
// the type is here because a host's user interface names it in the members it overrides.
namespace System.Management.Automation.Host
{
    public class FieldDescription
    {
    }
}
