// Stand-in for the Windows PowerShell hosting API: the error that ends a pipeline, with the error
// record that PowerShell made of it.
namespace System.Management.Automation
{
    public class RuntimeException : Exception
    {
        private ErrorRecord errorRecord;

        public RuntimeException(string message) : base(message)
        {
        }

        public ErrorRecord ErrorRecord
        {
            get { return errorRecord ?? (errorRecord = new ErrorRecord(this, null, Message)); }
            internal set { errorRecord = value; }
        }
    }
}
