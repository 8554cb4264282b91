/*
 * Outcome of a Windows Feature install: whether it succeeded and whether a restart is needed, both
 * false by default.
 */
namespace Obrotro.Velbelia.Package.WindowsFeatureManagement
{
    public class WindowsFeatureResult
    {
        public WindowsFeatureResult()
        {
            RestartNeeded = false;
            Success = false;
        }

        public bool RestartNeeded
        { get; set; }

        public bool Success
        { get; set; }
    }
}
