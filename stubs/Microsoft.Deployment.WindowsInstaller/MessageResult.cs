// Stand-in: Windows Installer's answer to a message (the values of the message box results).
namespace Microsoft.Deployment.WindowsInstaller
{
    public enum MessageResult
    {
        Error = -1,
        None = 0,
        OK = 1,
        Cancel = 2
    }
}
