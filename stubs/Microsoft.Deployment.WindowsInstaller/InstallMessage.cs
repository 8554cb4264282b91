// Stand-in: the kinds of message a custom action sends to Windows Installer (the values of
// INSTALLMESSAGE).
namespace Microsoft.Deployment.WindowsInstaller
{
    public enum InstallMessage
    {
        FatalExit = 0x00000000,
        Error = 0x01000000,
        Warning = 0x02000000,
        User = 0x03000000,
        Info = 0x04000000,
        ActionStart = 0x08000000,
        ActionData = 0x09000000,
        Progress = 0x0A000000,
        CommonData = 0x0B000000
    }
}
