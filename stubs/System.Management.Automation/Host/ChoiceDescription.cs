// Stand-in for the Windows PowerShell hosting API: one choice that a host offers the user. No member is called;
// the type is here because a host's user interface names it in the members it overrides.
namespace System.Management.Automation.Host
{
    public class ChoiceDescription
    {
    }
}
