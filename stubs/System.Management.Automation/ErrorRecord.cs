// Stand-in for the Windows PowerShell hosting API: an error that a command reported, with its
// exception, where it happened and the text PowerShell shows for it.
namespace System.Management.Automation
{
    public class ErrorRecord
    {
        private readonly string message;

        internal ErrorRecord(Exception exception, InvocationInfo invocationInfo, string message)
        {
            Exception = exception;
            InvocationInfo = invocationInfo;
            this.message = message;
        }

        public Exception Exception { get; private set; }

        public InvocationInfo InvocationInfo { get; private set; }

        public override string ToString()
        {
            return message;
        }
    }
}
