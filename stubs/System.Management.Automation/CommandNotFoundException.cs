// Stand-in for the Windows PowerShell hosting API: the error that ends a pipeline whose command
// PowerShell reports as CommandNotFoundException.
namespace System.Management.Automation
{
    public class CommandNotFoundException : RuntimeException
    {
        public CommandNotFoundException(string message) : base(message)
        {
        }
    }
}
