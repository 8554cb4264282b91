// Stand-in for the Windows PowerShell hosting API: the state of an Authenticode signature.
namespace System.Management.Automation
{
    public enum SignatureStatus
    {
        Valid,
        UnknownError,
        NotSigned,
        HashMismatch,
        NotTrusted,
        NotSupportedFileFormat,
        Incompatible
    }
}
