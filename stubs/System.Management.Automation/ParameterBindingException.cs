// Stand-in for the Windows PowerShell hosting API: the error that ends a pipeline whose command
// PowerShell reports as ParameterBindingException.
namespace System.Management.Automation
{
    public class ParameterBindingException : RuntimeException
    {
        public ParameterBindingException(string message) : base(message)
        {
        }
    }
}
