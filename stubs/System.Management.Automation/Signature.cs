// Stand-in for the Windows PowerShell hosting API: the Authenticode signature of a file, as
// Get-AuthenticodeSignature reports it.
namespace System.Management.Automation
{
    public sealed class Signature
    {
        internal Signature(SignatureStatus status, string statusMessage)
        {
            Status = status;
            StatusMessage = statusMessage;
        }

        public SignatureStatus Status { get; private set; }

        public string StatusMessage { get; private set; }
    }
}
