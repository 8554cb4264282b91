// Stand-in: the result a custom action gives back to Windows Installer.
namespace Microsoft.Deployment.WindowsInstaller
{
    public enum ActionResult
    {
        Success,
        UserExit,
        Failure,
        NotExecuted,
        SkipRemainingActions
    }
}
