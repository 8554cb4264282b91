// Stand-in for the Windows PowerShell hosting API: the error that ends a pipeline whose command
// PowerShell reports as CmdletInvocationException.
namespace System.Management.Automation
{
    public class CmdletInvocationException : RuntimeException
    {
        public CmdletInvocationException(string message) : base(message)
        {
        }
    }
}
